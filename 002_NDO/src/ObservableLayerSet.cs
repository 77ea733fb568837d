/*
 * Builds a collection of layers from the active Photoshop document by reading layer descriptors at
 * decreasing indices, starting from the active layer. It only does this when the active item opens
 * a layer group. While walking, it tracks how deeply groups are nested: direct-child content
 * layers are added right away, and each direct-child group becomes one Layer that is added once
 * its end marker is read. The walk stops at the end marker that closes the active group. Opacity
 * values are rescaled from percent to 0–255, and the application object is fetched lazily and then
 * cached.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using UILibrary;

namespace NDO
{
    class ObservableLayerSet : ObservableCollection<Layer>
    {
        private dynamic m_App;

        public ObservableLayerSet()
        {
            dynamic actionDescripor;
            int itemIndex = PhotoshopCustomFunctions.GetItemIndexOfActiveLayer();
            int layerSectionOpenMarker = (int)App.StringIDToTypeID("layerSection");
            int layerSectionComponents = 0;
            double opacity;
            double fillOpacity;
            bool visible;
            string name;

            // When the document has a background, the index is lowered by one before it is passed
            // to PutIndex.
            if (UILibrary.PhotoshopCustomFunctions.DocumentHasBackground())
            {
                itemIndex--;
            }

            //This is a workaround to grab the currently selected Layer/LayerSet
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();
            actionReference.PutIndex((int)App.CharIDToTypeID("Lyr "), itemIndex);
            actionDescripor = App.ExecuteActionGet(actionReference);

            // If the active item does not open a group, the constructor adds nothing and the
            // collection stays empty.
            if ((string)(App.TypeIDToStringID(
                actionDescripor.GetEnumerationValue(layerSectionOpenMarker))) == "layerSectionStart")
            {
                // A balance of 0 means the descriptor is a direct child of the active group. The
                // tracker counts content layers read while the balance is 1, so it restarts for
                // each child group.
                int layerSectionBalance = 0;
                int layerSectionTracker = 0;
                int layerSectionItemCount = 0;
                Layer layerSet = null;
                List<dynamic> descList = new List<dynamic>();
                int descIndex = 0;
                bool done = false;
                // Each descriptor is kept in descList so the end-marker branch can look back one
                // step. Because descIndex equals descList.Count after the add, descList[descIndex
                // - 2] is the descriptor read just before the current one.
                while (!done)
                {
                    itemIndex--;
                    actionReference = EvvezoPSWrapper.GetActionReference();
                    actionReference.PutIndex((int)App.CharIDToTypeID("Lyr "), itemIndex);
                    actionDescripor = App.ExecuteActionGet(actionReference);
                    descList.Add(actionDescripor);
                    descIndex++;
                    string layerType = App.TypeIDToStringID(
                        actionDescripor.GetEnumerationValue(layerSectionOpenMarker));
                    if (layerType == "layerSectionStart")
                    {
                        // A child group's Layer is created at its start marker but only added at
                        // its matching end marker, once its length and last layer are known.
                        if (layerSectionBalance == 0)
                        {
                            GetLayerProperties(
                                actionDescripor, out name, out opacity, out fillOpacity, out visible);
                            layerSet = new Layer(actionDescripor, actionReference,
                                layerType, name, opacity, fillOpacity, visible, false);
                        }
                        layerSectionBalance++;
                        layerSectionItemCount++;
                        layerSectionComponents++;
                    }
                    else if (layerType == "layerSectionContent")
                    {
                        if (layerSectionBalance == 0)
                        {
                            name = actionDescripor.GetString(
                                (int)App.CharIDToTypeID("Nm  "));

                            // Content layers named " ", "  " or "white" are skipped.
                            if (name != " " && name != "  " && name != "white")
                            {
                                GetLayerProperties(
                                    actionDescripor, out opacity, out fillOpacity, out visible);
                                Layer tempLayer = new Layer(actionDescripor, actionReference,
                                    layerType, name, opacity, fillOpacity, visible, false);
                                tempLayer.GetRootType();
                                this.Add(tempLayer);
                            }
                        }
                        else if (layerSectionBalance == 1)
                        {
                            layerSectionTracker++;
                        }
                        layerSectionComponents++;
                    }
                    else if (layerType == "layerSectionEnd")
                    {
                        // A balance of 2 means a group nested inside a child group is closing.
                        // Every such close overwrites the value, so the last nested group's final
                        // item wins.
                        if (layerSectionBalance == 2)
                        {
                            name = descList[descIndex - 2].GetString(
                                (int)App.CharIDToTypeID("Nm  "));
                            layerSet.LastLayerOfLastLayerSetName = name;
                        }
                        else if (layerSectionBalance == 1)
                        {
                            name = descList[descIndex - 2].GetString(
                                (int)App.CharIDToTypeID("Nm  "));
                            layerSet.LastLayerName = name;
                            layerSet.Length = layerSectionTracker;
                            layerSet.GetRootType();
                            this.Add(layerSet);
                            layerSectionTracker = 0;
                        }
                        else if (layerSectionBalance == 0)
                        {
                            done = true;
                        }
                        layerSectionBalance--;
                    }   
                }
            }
        }

        private void GetLayerProperties(dynamic _actionDescripor, out double _opacity, out double _fillOpacity, out bool _visible)
        {
            // For example, 50 percent gives 50 * 255 / 100 = 127.5, and Math.Round's default
            // half-to-even rounding makes that 128.
            _opacity =
                Math.Round((
                    ((((double)_actionDescripor.GetDouble(
                    (int)this.App.StringIDToTypeID("opacity"))) * 255) / 100)));
            _fillOpacity =
                Math.Round((
                    ((((double)_actionDescripor.GetDouble(
                    (int)this.App.StringIDToTypeID("fillOpacity"))) * 255) / 100)));
            _visible = ((bool)_actionDescripor.GetBoolean(
                    (int)this.App.StringIDToTypeID("visible")));
        }

        /// <summary>
        /// Reads the name with the same type ID the constructor uses, then reuses the three-value
        /// overload for the rest.
        /// </summary>
        private void GetLayerProperties(dynamic _actionDescripor, out string _name, out double _opacity, out double _fillOpacity, out bool _visible)
        {
            _name = _actionDescripor.GetString(
                    (int)App.CharIDToTypeID("Nm  "));
            GetLayerProperties(_actionDescripor, out _opacity, out _fillOpacity, out _visible);
        }

        private dynamic App
        {
            get
            {
 
                // The application object is fetched from the wrapper only on first use and is
                // cached for every later call.
                if (m_App == null)
                {
                    m_App = EvvezoPSWrapper.App;                      
                }

                return m_App;
            } 
        }
    }
}
