/*
 * Records the active document's active layer, read once at construction, as an untyped object.
 */
namespace NDO.Normal
{
    class CNormalContainerObject
    {
        
        private object m_LayerSet;

        public CNormalContainerObject()
        {
            // Read only here, so later active-layer changes leave this field unchanged.
            this.m_LayerSet = (object)UILibrary.EvvezoPSWrapper.App.ActiveDocument.ActiveLayer;
        }
    }
}
