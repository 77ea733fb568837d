using System.ComponentModel;

namespace UILibrary
{
    /// <summary>
    /// One entry of a tool's layer list: a top-level layer or group of the active Photoshop
    /// document, with the material values the project file holds for it. The descriptor and
    /// reference are the ones the list was read with; the reference targets the layer in
    /// Photoshop.
    /// </summary>
    public partial class Layer : INotifyPropertyChanged
    {
        private object m_LayerDescriptor;
        private object m_LayerReference;
        private string m_LayerType;
        private string m_Name;
        private string m_DisplayName;
        private double m_Opacity;
        private double m_FillOpacity;
        private bool m_Visible;
        private string m_BlendMode;
        private string m_DocumentPath;
        private string m_GUID;
        private string m_MaterialID;
        private string m_MaterialAssetPath;
        private int m_TexelDensityOffset;
        private int m_Rotation;
        private int m_OffsetX;
        private int m_OffsetY;
        private double m_MaskIntensity;
        private string m_MaskBlendMode;
        private string m_IDMaskColorD;
        private string m_IDMaskColorS;
        private int m_ID;

        private int m_Length;
        private string m_LastLayerName;
        private string m_LastLayerOfLastLayerSetName;
        private string m_Solid;
        private string m_MapType;
        private bool m_bIsNormal;
        private bool m_IsInPaintMode;
        private bool m_IsInMaskPaintMode;

        private ERootType m_RootType;
        private string m_RootTypeImagePath;
        private string rootTypesPath = "img/icons/roottypes/RootType_";
        private string normalConversionPath = "img/icons/normalconversion/NormalConversion_";
        private string fileExtension = ".png";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <param name="_layerType">The layer's "layerSection" value: layerSectionStart for a
        /// group, layerSectionContent for a layer.</param>
        /// <param name="_documentPath">Folder of the document, ending with a separator.</param>
        /// <param name="_guid">The key in brackets at the end of the layer name, under which the
        /// project file stores the layer's material.</param>
        /// <param name="_materialID">The library material the layer shows.</param>
        /// <param name="_materialAssetPath">Thumbnail of that material.</param>
        public Layer(object _layerDescriptor, object _layerReference, string _layerType, string _name, string _displayName,
            double _opacity, double _fillOpacity, bool _visible, string _blendMode, string _documentPath, string _guid,
            string _materialID, string _materialAssetPath, int _texelDensityOffset, int _rotation, int _offsetX, int _offsetY,
            double _maskIntensity, string _maskBlendMode, string _idMaskColorD, string _idMaskColorS, int _layerID)
        {
            m_LayerDescriptor = _layerDescriptor;
            m_LayerReference = _layerReference;
            m_LayerType = _layerType;
            m_Name = _name;
            m_DisplayName = _displayName;
            m_Opacity = _opacity;
            m_FillOpacity = _fillOpacity;
            m_Visible = _visible;
            m_BlendMode = _blendMode;
            m_DocumentPath = _documentPath;
            m_GUID = _guid;
            m_MaterialID = _materialID;
            m_MaterialAssetPath = _materialAssetPath;
            m_TexelDensityOffset = _texelDensityOffset;
            m_Rotation = _rotation;
            m_OffsetX = _offsetX;
            m_OffsetY = _offsetY;
            m_MaskIntensity = _maskIntensity;
            m_MaskBlendMode = _maskBlendMode;
            m_IDMaskColorD = _idMaskColorD;
            m_IDMaskColorS = _idMaskColorS;
            m_ID = _layerID;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
