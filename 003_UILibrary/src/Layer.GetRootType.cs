using System;

namespace UILibrary
{
    public partial class Layer
    {
        /// <summary>
        /// Works out the layer's role from what the list read: the last layer of its last nested
        /// group, else its own last layer (a "rootType=[Name]" entry there names the type), else
        /// the kind of layer, else whether the group holds layers. Sets RootType and
        /// RootTypeImagePath; a failure keeps the values already set.
        /// </summary>
        public void GetRootType()
        {
            try
            {
                if (m_LastLayerOfLastLayerSetName != null)
                {
                    if (m_LastLayerOfLastLayerSetName.Contains("rootType=["))
                        SetRootType(ERootType.NormalConversion, rootTypesPath);
                    else if (m_LastLayerOfLastLayerSetName.StartsWith("ao0"))
                        SetRootType(ERootType.AO, rootTypesPath);
                    else if (m_Length > 0)
                        SetRootType(ERootType.Material, rootTypesPath);
                    else
                        SetRootType(ERootType.EmptyLayerSet, rootTypesPath);
                }
                else if (m_LastLayerName != null)
                {
                    if (m_LastLayerName.Contains("rootType=["))
                        SetRootType((ERootType)Enum.Parse(typeof(ERootType), GetRootProperty(m_LastLayerName, "rootType")), normalConversionPath);
                    else if (m_LastLayerName.StartsWith("ao0"))
                        SetRootType(ERootType.AO, rootTypesPath);
                    else if (m_Length > 0)
                        SetRootType(ERootType.Material, rootTypesPath);
                    else
                        SetRootType(ERootType.EmptyLayerSet, rootTypesPath);
                }
                else if (m_LayerType == "layerSectionContent")
                {
                    // The first key the layer holds decides; with neither it stays RootSimple.
                    ERootType rootType = ERootType.RootSimple;
                    dynamic app = EvvezoPSWrapper.App;
                    dynamic descriptor = m_LayerDescriptor;
                    if (descriptor.HasKey((int)app.StringIDToTypeID("adjustment")))
                        rootType = ERootType.UDIMPicker;
                    else if (descriptor.HasKey((int)app.StringIDToTypeID("textKey")))
                        rootType = ERootType.RNG;
                    SetRootType(rootType, rootTypesPath);
                }
                else if (m_Length > 0)
                    SetRootType(ERootType.Material, rootTypesPath);
                else
                    SetRootType(ERootType.EmptyLayerSet, rootTypesPath);
            }
            catch
            {
            }
        }

        private void SetRootType(ERootType rootType, string iconFolder)
        {
            m_RootType = rootType;
            m_RootTypeImagePath = iconFolder + rootType.ToString() + fileExtension;
            OnPropertyChanged("RootType");
            OnPropertyChanged("RootTypeImagePath");
        }

        /// <summary>
        /// The value stored under param in a layer name: "rootType=[Photograph]; gUID=[abc]; " and
        /// "gUID" give "abc".
        /// </summary>
        private static string GetRootProperty(string layerName, string param)
        {
            string key = param + "=[";
            string value = layerName.Substring(layerName.IndexOf(key) + key.Length);
            return value.Substring(0, value.IndexOf("]"));
        }
    }
}
