/*
 * Lazily caches the wrapper's App object in a static dynamic field.
 */
namespace NDO
{
    internal partial class AdjustmentLayers
    {
        static dynamic m_App = null;
        static dynamic App
        {
            // If the wrapper returns null, the next access fetches it again.
            get { if (m_App == null) m_App = UILibrary.EvvezoPSWrapper.App; return m_App; }
        }
    }
}
