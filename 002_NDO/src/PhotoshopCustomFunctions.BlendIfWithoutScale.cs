/*
 * Sets the blend range of the currently targeted Photoshop layer for one channel. An outer
 * descriptor points at the layer and holds a layer descriptor. That layer descriptor carries a
 * blendRange list with one range descriptor, and App.ExecuteAction applies the whole "set" action.
 * The method returns true when the action runs and false when the COM call throws.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Drawing;
using System.Drawing.Imaging;
using UILibrary;

using UnityPropType = System.UInt32;
using UnityVector3 = System.Windows.Media.Media3D.Vector3D;
using UnityEuler = System.Windows.Media.Media3D.Vector3D;
using UnityColor4 = System.Windows.Media.Color;
using UnityQuaternion = System.Windows.Media.Media3D.Quaternion;


namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// The channel is resolved through StringIDToTypeID, so it must be a string ID Photoshop
        /// knows. Only COMException is caught; other exceptions reach the caller.
        /// </summary>
        public static Boolean BlendIf2(String channel, int srcBlackMin, int srcBlackMax, int srcWhiteMin, int srcWhiteMax,
            int destBlackMin, int destBlackMax, int destWhiteMin, int desaturate)
        {
            dynamic idPut = EvvezoPSWrapper.GetActionDescriptor();

            dynamic idnull = EvvezoPSWrapper.GetActionReference();
            // The ordinal/targetEnum pair selects the active layer rather than one found by name
            // or index.
            idnull.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            idPut.PutReference((int)App.StringIDToTypeID("null"), idnull);
            dynamic idBlnd = EvvezoPSWrapper.GetActionDescriptor();

            dynamic idBlnR = EvvezoPSWrapper.GetActionList();

            {
                dynamic idBlnr = EvvezoPSWrapper.GetActionDescriptor();
                dynamic idChnl = EvvezoPSWrapper.GetActionReference();

                idChnl.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID(channel));
                idBlnr.PutReference((int)App.StringIDToTypeID("channel"), idChnl);
                // Each value is written under both a string ID key and a four-character ID key.
                // With srcBlackMin 10 and srcWhiteMin 200, the keys srcBlackMin, Srcl, DstB and
                // Dstl all get 10, and srcWhiteMin, Srcm, DstW and Dstt all get 200.
                idBlnr.PutInteger((int)App.StringIDToTypeID("srcBlackMin"), (int)srcBlackMin);
                idBlnr.PutInteger((int)App.CharIDToTypeID("Srcl"), (int)srcBlackMin);
                idBlnr.PutInteger((int)App.StringIDToTypeID("srcWhiteMin"), (int)srcWhiteMin);
                idBlnr.PutInteger((int)App.CharIDToTypeID("Srcm"), (int)srcWhiteMin);
                idBlnr.PutInteger((int)App.CharIDToTypeID("DstB"), (int)srcBlackMin);
                idBlnr.PutInteger((int)App.CharIDToTypeID("Dstl"), (int)srcBlackMin);
                idBlnr.PutInteger((int)App.CharIDToTypeID("DstW"), (int)srcWhiteMin);
                idBlnr.PutInteger((int)App.CharIDToTypeID("Dstt"), (int)srcWhiteMin);
                // The list holds this one entry, so the action carries a range only for the given
                // channel.
                idBlnR.PutObject((int)App.StringIDToTypeID("blendRange"), idBlnr);
            }

            idBlnd.PutList((int)App.StringIDToTypeID("blendRange"), idBlnR);
            idPut.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("layer"), idBlnd);
            
            try
            {
                // psDisplayNoDialogs makes the action run without prompting the user.
                App.ExecuteAction((int)App.StringIDToTypeID("set"), (idPut), (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException E) { return false; }
        }
    }


}
