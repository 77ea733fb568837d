/*
 * Holds one layer's display state (name, type, opacity, fill opacity, visibility), either copied
 * from a descriptor and reference or built from a root type. A static main window is shared by
 * every instance, and constructors can bind it to the new layer.
 */
namespace NDO
{
    public partial class Layer
    {
        /// <summary>
        /// Must be assigned before any constructor runs with _setDataContext true, or the
        /// DataContext assignment throws a NullReferenceException.
        /// </summary>
        public static MainWindow mainWindow;

        private bool m_bIsNormal;          
        private bool m_bIsAmbientOcclusion;
        /// <summary>
        /// Declared dynamic, so member access on it is resolved only at runtime.
        /// </summary>
        private dynamic m_LayerDescriptor;
        private object m_LayerReference;
        private string m_Name;
        private double m_Opacity;
        private double m_FillOpacity;
        private bool m_Visible;
        private string m_LayerType;
        private int m_Index;
        private int m_ID;

        private int m_Length;
        private string m_LastLayerName;
        private string m_LastLayerOfLastLayerSetName;

        private string m_RootTypeImagePath;

        private UILibrary.ERootType m_RootType;
        private string rootTypesPath = "img/icons/roottypes/RootType_";
        private string normalConversionPath = "img/icons/normalconversion/NormalConversion_";
        private string fileExtension = ".png";


        public Layer(object _layerDescriptor, object _layerReference, string _layerType, string _name, double _opacity, double _fillOpacity, bool _visible, bool _setDataContext)
        {
            m_LayerDescriptor = _layerDescriptor;
            m_LayerReference = _layerReference;
            m_LayerType = _layerType;
            m_Name = _name;
            m_Opacity = _opacity;
            m_FillOpacity = _fillOpacity;
            m_Visible = _visible;
            if (_setDataContext)
            {
                mainWindow.DataContext = this;
            }
        }

        public Layer(UILibrary.ERootType _rootType, bool _setDataContext)
        {
            m_RootType = _rootType;
            // Field initializers run before this body, so for an enum member X this gives
            // img/icons/roottypes/RootType_X.png.
            m_RootTypeImagePath = rootTypesPath + _rootType.ToString() + fileExtension;
            m_LayerType = "";
            m_Name = _rootType.ToString();
            // Root-type layers start at 100.0 opacity and visible, while the descriptor and
            // reference stay null.
            m_Opacity = 100.0;
            m_FillOpacity = 100.0;
            m_Visible = true;
            if (_setDataContext)
            {
                mainWindow.DataContext = this;
            }
        }

        /// <summary>
        /// Unlike the other constructors, this one never changes the main window's DataContext.
        /// </summary>
        public Layer(UILibrary.ERootType _rootType,string name)
        {
            m_RootType = _rootType;
            m_RootTypeImagePath = rootTypesPath + _rootType.ToString() + fileExtension;
            m_LayerType = "";
            m_Name = name;
            m_Opacity = 100.0;
            m_FillOpacity = 100.0;
            m_Visible = true;
        }
    }
}
