namespace UILibrary
{
    public partial class Layer
    {
        public object Descriptor
        {
            get { return m_LayerDescriptor; }
        }

        public object Reference
        {
            get { return m_LayerReference; }
        }

        public string LayerType
        {
            get { return m_LayerType; }
        }

        public bool IsGroup
        {
            get { return m_LayerType == "layerSectionStart"; }
        }

        /// <summary>
        /// Setting it renames the layer in Photoshop.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                SetName(value);
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The name as shown: without the bracketed key, underscores as spaces.
        /// </summary>
        public string DisplayName
        {
            get { return m_DisplayName; }
            set
            {
                m_DisplayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        // The values a list row edits (opacity, density, intensity) are set locally; the handlers
        // send them to Photoshop.
        public double LayerOpacity
        {
            get { return m_Opacity; }
            set
            {
                m_Opacity = value;
                OnPropertyChanged("LayerOpacity");
            }
        }

        public double LayerFillOpacity
        {
            get { return m_FillOpacity; }
            set
            {
                m_FillOpacity = value;
                OnPropertyChanged("LayerFillOpacity");
            }
        }

        public bool Visible
        {
            get { return m_Visible; }
        }

        public string BlendMode
        {
            get { return m_BlendMode; }
        }

        public string DocumentPath
        {
            get { return m_DocumentPath; }
        }

        /// <summary>
        /// The key in brackets at the end of the layer name ("M12" for "Rusty_Metal [M12]"): the
        /// project file stores the layer's material under an element of that name, and its
        /// preview and custom mask files are named after it.
        /// </summary>
        public string GUID
        {
            get { return m_GUID; }
        }

        /// <summary>
        /// The library material the layer shows (the MaterialID attribute of its project entry).
        /// </summary>
        public string MaterialID
        {
            get { return m_MaterialID; }
        }

        public string MaterialAssetPath
        {
            get { return m_MaterialAssetPath; }
        }

        public int TexelDensityOffset
        {
            get { return m_TexelDensityOffset; }
            set
            {
                m_TexelDensityOffset = value;
                OnPropertyChanged("TexelDensityOffset");
            }
        }

        public int Rotation
        {
            get { return m_Rotation; }
            set
            {
                m_Rotation = value;
                OnPropertyChanged("Rotation");
            }
        }

        public int OffsetX
        {
            get { return m_OffsetX; }
        }

        public int OffsetY
        {
            get { return m_OffsetY; }
        }

        public double MaskIntensity
        {
            get { return m_MaskIntensity; }
            set
            {
                m_MaskIntensity = value;
                OnPropertyChanged("MaskIntensity");
            }
        }

        public string MaskBlendMode
        {
            get { return m_MaskBlendMode; }
        }

        public string IDMaskColorD
        {
            get { return m_IDMaskColorD; }
        }

        public string IDMaskColorS
        {
            get { return m_IDMaskColorS; }
        }

        public int ID
        {
            get { return m_ID; }
        }

        /// <summary>
        /// Number of layers in the group.
        /// </summary>
        public int Length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }

        public string LastLayerName
        {
            get { return m_LastLayerName; }
            set { m_LastLayerName = value; }
        }

        public string LastLayerOfLastLayerSetName
        {
            get { return m_LastLayerOfLastLayerSetName; }
            set { m_LastLayerOfLastLayerSetName = value; }
        }

        /// <summary>
        /// The map type of the document the layer is in ("Albedo", "Normal", ...).
        /// </summary>
        public string MapType
        {
            get { return m_MapType; }
            set
            {
                m_MapType = value;
                OnPropertyChanged("MapType");
            }
        }

        public bool IsNormal
        {
            get { return m_bIsNormal; }
            set
            {
                m_bIsNormal = value;
                OnPropertyChanged("IsNormal");
            }
        }

        /// <summary>
        /// True while the layer is the one painted in colour paint mode.
        /// </summary>
        public bool IsInPaintMode
        {
            get { return m_IsInPaintMode; }
            set
            {
                m_IsInPaintMode = value;
                OnPropertyChanged("IsInPaintMode");
            }
        }

        /// <summary>
        /// True while the layer's mask is the one painted.
        /// </summary>
        public bool IsInMaskPaintMode
        {
            get { return m_IsInMaskPaintMode; }
            set
            {
                m_IsInMaskPaintMode = value;
                OnPropertyChanged("IsInMaskPaintMode");
            }
        }

        /// <summary>
        /// The colour of a solid-colour fill layer as "#AARRGGBB" or "#RRGGBB", "" for other
        /// layers. Setting it applies the colour to the layer in Photoshop.
        /// </summary>
        public string Solid
        {
            get
            {
                if (m_Solid == null)
                {
                    m_Solid = ReadSolid();
                }
                return m_Solid;
            }
            set
            {
                m_Solid = value;
                ApplySolid(value);
                OnPropertyChanged("Solid");
            }
        }

        public ERootType RootType
        {
            get { return m_RootType; }
        }

        public string RootTypeImagePath
        {
            get { return m_RootTypeImagePath; }
        }
    }
}
