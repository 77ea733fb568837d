using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace UILibrary
{
    public partial class Layer
    {
        /// <summary>
        /// Selects this layer alone in Photoshop.
        /// </summary>
        public void MakeActive()
        {
            Select(null);
        }

        /// <summary>
        /// Adds this layer to Photoshop's layer selection (Ctrl-click).
        /// </summary>
        public void AddToSelected()
        {
            Select("addToSelection");
        }

        /// <summary>
        /// Extends Photoshop's layer selection up to this layer (Shift-click).
        /// </summary>
        public void AddToSelectedContinuous()
        {
            Select("addToSelectionContinuous");
        }

        /// <summary>
        /// Takes this layer out of Photoshop's layer selection.
        /// </summary>
        public void RemoveFromSelected()
        {
            Select("removeFromSelection");
        }

        private void Select(string selectionModifier)
        {
            dynamic app = EvvezoPSWrapper.App;
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            descriptor.PutReference((int)app.StringIDToTypeID("null"), m_LayerReference);
            if (selectionModifier != null)
            {
                descriptor.PutEnumerated((int)app.StringIDToTypeID("selectionModifier"), (int)app.StringIDToTypeID("selectionModifierType"),
                    (int)app.StringIDToTypeID(selectionModifier));
            }
            descriptor.PutBoolean((int)app.CharIDToTypeID("MkVs"), false);
            try
            {
                app.ExecuteAction((int)app.CharIDToTypeID("slct"), descriptor, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (COMException)
            {
                // A layer that is gone or hidden from selection leaves the selection as it is.
            }
        }

        private void SetName(string _name)
        {
            try
            {
                dynamic app = EvvezoPSWrapper.App;
                dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
                descriptor.PutReference((int)app.StringIDToTypeID("null"), m_LayerReference);
                dynamic renameDescriptor = EvvezoPSWrapper.GetActionDescriptor();
                renameDescriptor.PutString((int)app.StringIDToTypeID("name"), _name);
                descriptor.PutObject((int)app.StringIDToTypeID("to"), (int)app.StringIDToTypeID("layer"), renameDescriptor);
                app.ExecuteAction((int)app.StringIDToTypeID("set"), descriptor, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (COMException)
            {
            }
        }

        /// <summary>
        /// The fill colour held in the layer's descriptor, or "" when it is no solid-colour layer.
        /// </summary>
        private string ReadSolid()
        {
            try
            {
                dynamic app = EvvezoPSWrapper.App;
                dynamic descriptor = m_LayerDescriptor;
                int adjustment = (int)app.StringIDToTypeID("adjustment");
                if (descriptor == null || !descriptor.HasKey(adjustment))
                {
                    return "";
                }
                dynamic color = descriptor.GetList(adjustment).GetObjectValue(0).GetObjectValue((int)app.StringIDToTypeID("color"));
                int red = (int)Math.Round((double)color.GetDouble((int)app.StringIDToTypeID("red")));
                int green = (int)Math.Round((double)color.GetDouble((int)app.StringIDToTypeID("green")));
                int blue = (int)Math.Round((double)color.GetDouble((int)app.StringIDToTypeID("blue")));
                return "#FF" + PhotoshopCustomFunctions.RGBToHex(red, green, blue);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Sets the fill colour of this solid-colour layer, found by its ID, to a "#RRGGBB" or
        /// "#AARRGGBB" colour. Other text, and a layer that is no solid-colour layer, change
        /// nothing.
        /// </summary>
        private void ApplySolid(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return;
            }
            string digits = hex.TrimStart('#');
            if (digits.Length == 8)
            {
                digits = digits.Substring(2);
            }
            int rgb;
            if (digits.Length != 6 || !int.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
            {
                return;
            }
            try
            {
                dynamic app = EvvezoPSWrapper.App;
                dynamic reference = EvvezoPSWrapper.GetActionReference();
                reference.PutIdentifier((int)app.StringIDToTypeID("contentLayer"), m_ID);
                dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
                descriptor.PutReference((int)app.StringIDToTypeID("null"), reference);
                dynamic color = EvvezoPSWrapper.GetActionDescriptor();
                color.PutDouble((int)app.StringIDToTypeID("red"), (double)((rgb >> 16) & 0xFF));
                color.PutDouble((int)app.StringIDToTypeID("green"), (double)((rgb >> 8) & 0xFF));
                color.PutDouble((int)app.StringIDToTypeID("blue"), (double)(rgb & 0xFF));
                dynamic fill = EvvezoPSWrapper.GetActionDescriptor();
                fill.PutObject((int)app.StringIDToTypeID("color"), (int)app.StringIDToTypeID("RGBColor"), color);
                descriptor.PutObject((int)app.StringIDToTypeID("to"), (int)app.StringIDToTypeID("solidColorLayer"), fill);
                app.ExecuteAction((int)app.StringIDToTypeID("set"), descriptor, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (COMException)
            {
            }
        }
    }
}
