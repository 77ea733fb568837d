/*
 * Works out which ERootType the layer is and builds the path of the image shown for that type.
 * Sources are checked in a fixed order: the last layer set's last layer name, then the last
 * layer's name, then the layer type, then m_Length. The first name that is not null decides the
 * type. Any exception is swallowed, so fields assigned before the failure keep their new values
 * and the rest keep their old ones.
 */
using Microsoft.CSharp.RuntimeBinder;
using NDO.Normal;
using System.Linq;
using UILibrary;

namespace NDO {
    public partial class Layer {


        #region Private Functions

        public void GetRootType() {
            try {
                dynamic EvvezoPSApp = EvvezoPSWrapper.App;

                // When this name is set, m_LastLayerName is never looked at, even if it is also
                // set.
                if (m_LastLayerOfLastLayerSetName != null) {
                    if (m_LastLayerOfLastLayerSetName.Contains("rootType=[")) {
                        // Root type = normal conversion

                        m_RootType = ERootType.NormalConversion;
                        // Here every "rootType=[" name gets the generic NormalConversion image
                        // from rootTypesPath, unlike the last-layer branch below.
                        m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                    }
                    else if (m_LastLayerOfLastLayerSetName.StartsWith("ao0")) {
                        // Root type = AO

                        m_RootType = ERootType.AO;
                        m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                    }
                    else if (m_Length > 0) {
                        // Root type = Material

                        m_RootType = ERootType.Material;
                        m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                    }
                    else {
                        // Root type = Empty layer set

                        m_RootType = ERootType.EmptyLayerSet;
                        m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                    }
                }
                else if (m_LastLayerName != null) {
                    // The concrete type is read from the name's rootType property and parsed by
                    // member name. A value that names no ERootType member makes Enum.Parse throw,
                    // which the catch swallows. The image then comes from normalConversionPath
                    // instead of rootTypesPath.
                    if (m_LastLayerName.Contains("rootType=[")) {
                        // Root type = normal conversion
                        m_RootType = (ERootType)System.Enum.Parse(typeof(ERootType), CNormalRoot.GetRootProperty(m_LastLayerName, "rootType"));
                        m_RootTypeImagePath = normalConversionPath + m_RootType.ToString() + fileExtension;
                    }
                    else if (m_LastLayerName.StartsWith("ao0")) {
                        // Root type = AO
                        m_RootType = ERootType.AO;
                        m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                    }
                    else if (m_Length > 0) {
                        // Root type = Material
                        m_RootType = ERootType.Material;
                        m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                    }
                    else {
                        // Root type = Empty layer set
                        m_RootType = ERootType.EmptyLayerSet;
                        m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                    }
                }
                else if (m_LayerType == "layerSectionContent") {
                    // Root type = UDIM Picker or Random noise generator

                    m_RootType = ERootType.RootSimple;

                    // Descriptor keys are paired with the type each one signals. Order matters:
                    // "adjustment" is tested before "textKey", so a descriptor holding both
                    // becomes UDIMPicker.
                    object[][] Values = {
                            new object [] {"adjustment", ERootType.UDIMPicker },
                            new object [] {"textKey", ERootType.RNG }
                        };
                    for (int x = 0; x < Values.Length; x++) {
                        // Each key string is turned into a type ID through the app's
                        // StringIDToTypeID and cast to int before the descriptor lookup.
                        if (m_LayerDescriptor.HasKey((int)EvvezoPSApp.StringIDToTypeID(Values[x][0].ToString()))) {
                            m_RootType = (ERootType)Values[x][1];
                            break;
                        }
                    }
                    // If neither key was found, the type stays RootSimple from above.
                    m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                }
                else if (m_Length > 0) {
                    // Root type = Material

                    m_RootType = ERootType.Material;
                    m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                }
                else {
                    // Root type = Empty layer set

                    m_RootType = ERootType.EmptyLayerSet;
                    // With no names and another layer type, a positive m_Length gives Material,
                    // and zero or less gives EmptyLayerSet.
                    m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                }
            }
            catch {
            }
        }
        #endregion
    }
}
