using System.Windows.Controls;
using NDO.AmbientOcclusion;

namespace NDO
{
    /// <summary>
    /// Edits an AmbientOcclusionObject: each slider hands its value on when released and the
    /// object renders.
    /// </summary>
    public partial class AmbientOcclusionView : UserControl
    {
        public AmbientOcclusionView()
        {
            InitializeComponent();
        }

        public AmbientOcclusionView(AmbientOcclusionObject _ambientOcclusionObject)
        {
            DataContext = _ambientOcclusionObject;
            InitializeComponent();
        }
    }
}
