/*
 * Classifies one Photoshop layer as an ERootType and builds the path of that type's image.
 * Traverse reads the layer's index and ID from the descriptor of m_LayerReference. For a group
 * start, it then steps down by index, collecting descriptors until it meets a nested group start
 * or an end marker. The name read just before that marker, and the number of content layers seen,
 * decide the type. For any other layer, it checks descriptor keys, then the active layer's bounds,
 * then the fill and path kind. m_LayerReference, m_LayerType and m_LayerDescriptor must be set
 * before it runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using UILibrary;
using NDO.Normal;

namespace NDO
{
    public partial class Layer
    {
        private void Traverse()
        {
            dynamic currentLayerRef;
            // CurLyrNum starts at this layer's index and later serves as the cursor that walks
            // down through the layers below it.
            int CurLyrNum = EvvezoPSWrapper.App.ExecuteActionGet(m_LayerReference).GetInteger((int)EvvezoPSWrapper.App.CharIDToTypeID("ItmI"));
            int LyrSctnID = (int)EvvezoPSWrapper.App.StringIDToTypeID("layerSection");
            // With a background layer, the index is lowered by one before it is stored in m_Index
            // and before the loop steps down from it.
            if (UILibrary.PhotoshopCustomFunctions.DocumentHasBackground()) CurLyrNum--;
            m_Index = CurLyrNum;
            m_ID = EvvezoPSWrapper.App.ExecuteActionGet(m_LayerReference).GetInteger((int)EvvezoPSWrapper.App.CharIDToTypeID("LyrI"));

            if (m_LayerType == "layerSectionStart")
            {
                int sectionLength = 0;
                // Descriptors are kept in visit order, and m_SectionIndex counts them.
                // Descriptor_RefNum[m_SectionIndex - 2] is therefore the descriptor read just
                // before the current one: on the third visit, m_SectionIndex is 3 and element 1 is
                // the second descriptor.
                List<dynamic> Descriptor_RefNum = new List<dynamic>();

                int m_SectionIndex = 0;
                bool traversedLayerGroup = false;
                while (!traversedLayerGroup)
                {
                    CurLyrNum = CurLyrNum - 1;
                    currentLayerRef = UILibrary.EvvezoPSWrapper.GetActionReference();
                    currentLayerRef.PutIndex((int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr "), CurLyrNum);
                    var descriptor = EvvezoPSWrapper.App.ExecuteActionGet(currentLayerRef);
                    Descriptor_RefNum.Add(descriptor);
                    m_SectionIndex++;

                    string layerType = EvvezoPSWrapper.App.TypeIDToStringID(descriptor.GetEnumerationValue(LyrSctnID));
                    // A nested group start ends the outer scan. The type begins as AlbedoColor,
                    // and the inner loop walks to the first end marker below it. m_Length and
                    // m_LastLayerName are not set on this path.
                    if (layerType == "layerSectionStart")
                    {
                        m_RootType = ERootType.AlbedoColor;
                        bool traversedSubLayerGroup = false;
                        while (!traversedSubLayerGroup)
                        {
                            CurLyrNum -= 1;
                            currentLayerRef = UILibrary.EvvezoPSWrapper.GetActionReference();
                            currentLayerRef.PutIndex((int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr "), CurLyrNum);
                            descriptor = EvvezoPSWrapper.App.ExecuteActionGet(currentLayerRef);
                            Descriptor_RefNum.Add(descriptor);
                            m_SectionIndex++;

                            string SubLayerType = EvvezoPSWrapper.App.TypeIDToStringID(descriptor.GetEnumerationValue(LyrSctnID));
                            if (SubLayerType == "layerSectionEnd")
                            {
                                // If the end marker directly follows the nested start, the name
                                // read here is the nested start's own name.
                                string subLastLayerName = Descriptor_RefNum[m_SectionIndex - 2].GetString((int)EvvezoPSWrapper.App.CharIDToTypeID("Nm  "));
                                if (subLastLayerName.Contains("rootType=["))
                                {
                                    m_RootType = ERootType.NormalMap;
                                }
                                else if (subLastLayerName.StartsWith("ao0"))
                                {
                                    m_RootType = ERootType.AmbientOcclusion;
                                }
                                traversedSubLayerGroup = true;
                            }
                        }
                        // Every nested-group outcome uses rootTypesPath, NormalMap included,
                        // unlike the direct end-marker case below.
                        m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                        traversedLayerGroup = true;
                    }
                    else if (layerType == "layerSectionContent")
                    {
                        // Only content layers met before the end marker are counted. The count
                        // becomes m_Length and chooses between AlbedoColor and NoneRoot.
                        sectionLength++;
                    }
                    else if (layerType == "layerSectionEnd")
                    {
                        // If the end marker is the first layer below the start, m_SectionIndex is
                        // 1, so index -1 throws and the catch sets NoneRoot.
                        try
                        {
                            m_LastLayerName = Descriptor_RefNum[m_SectionIndex - 2].GetString((int)EvvezoPSWrapper.App.CharIDToTypeID("Nm  "));
                            if (m_LastLayerName.Contains("rootType=["))
                            {
                                // The string GetRootProperty returns for "rootType" is parsed as
                                // an ERootType name. If Enum.Parse throws, the catch sets NoneRoot
                                // and m_bIsNormal stays unchanged.
                                m_RootType = (ERootType)Enum.Parse(typeof(ERootType), CNormalRoot.GetRootProperty(m_LastLayerName, "rootType"));
                                m_RootTypeImagePath = normalConversionPath + m_RootType.ToString() + fileExtension;
                                m_bIsNormal = true;
                            }
                            else if (m_LastLayerName.StartsWith("ao0"))
                            {
                                m_RootType = ERootType.OpacityMask;
                                m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                            }
                            else
                            {
                                // For example, a start, two content layers and an end give
                                // sectionLength 2, hence AlbedoColor. An empty group gives
                                // NoneRoot.
                                m_RootType = sectionLength > 0 ? ERootType.AlbedoColor : ERootType.NoneRoot;
                                m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                            }
                        }
                        catch (Exception)
                        {
                            m_RootType = ERootType.NoneRoot;
                            m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
                        }

                        m_Length = sectionLength;
                        traversedLayerGroup = true;
                    }

                }
            }
            else
            {
                m_RootType = ERootType.InvalidRoot;
                // Keys are tested in table order and the first one present wins, so a layer having
                // both keys becomes DiffuseNonPureColor.
                object[,] rootTypeMappings = new object[,] { { "adjustment", ERootType.DiffuseNonPureColor }, { "textKey", ERootType.New } };
                for (int i = 0; i < rootTypeMappings.GetLength(0); i++)
                {
                    if (m_LayerDescriptor.HasKey((int)EvvezoPSWrapper.App.StringIDToTypeID(rootTypeMappings[i, 0].ToString())))
                    {
                        m_RootType = (ERootType)rootTypeMappings[i, 1];
                        break;
                    }
                }

                // The fallback reads the bounds of the document's active layer, not of
                // m_LayerDescriptor. Any bounds string not listed leaves InvalidRoot.
                if (m_RootType == ERootType.InvalidRoot)
                {
                    switch (PhotoshopCustomFunctions.GetBoundsStringID(EvvezoPSWrapper.App.ActiveDocument.ActiveLayer.Bounds as Array))
                    {
                        case "exceeds":
                        case "matches":
                            m_RootType = ERootType.RawTexture;
                            break;
                        case "exceedsAll":
                        case "matchesAll":
                            m_RootType = ERootType.HiFreqNormal;
                            break;
                        case "within":
                            m_RootType = ERootType.SO_Mask;
                            break;
                        default:
                            break;
                    }
                }
                else if (m_RootType == ERootType.DiffuseNonPureColor)
                {
                    // Only solid fill layers are refined. Other layers with the adjustment key
                    // keep DiffuseNonPureColor.
                    if ((int)EvvezoPSWrapper.App.ActiveDocument.ActiveLayer.Kind == (int)EPsLayerKind.psSolidFillLayer)
                    {
                        bool isScatterDecal;
                        try
                        {
                            // The path item at index pathCount is checked. If the lookup throws a
                            // COM or argument exception, for instance when there are no paths, the
                            // layer is treated as HardSurface.
                            int pathCount = EvvezoPSWrapper.App.ActiveDocument.PathItems.Count;
                            isScatterDecal = (int)EvvezoPSWrapper.App.ActiveDocument.PathItems[pathCount].Kind == (int)EPsPathKind.psVectorMask;
                        }
                        catch (COMException) { isScatterDecal = false; }
                        catch (ArgumentException) { isScatterDecal = false; }

                        if (isScatterDecal)
                            m_RootType = ERootType.ScatterDecal;
                        else m_RootType = ERootType.HardSurface;
                    }
                }
                // The path is built for every non-group outcome, InvalidRoot included.
                m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;
            }
        }
    }
}
