/*
 * Classifies how the active layer's bounds sit against the active document's width and height, all
 * reading through App.ActiveDocument. Bounds are treated as a four-element array of left, top,
 * right and bottom. A COMException while reading makes each method fall back to a neutral answer
 * (false, "within" or all-false flags) instead of throwing.
 */
using System;
using System.Data;

namespace NDO {
    public partial class PhotoshopCustomFunctions {

        public static bool IsSizeOfDocument() {
            try {
                Array bounds = App.ActiveDocument.ActiveLayer.Bounds as Array;
                double width = App.ActiveDocument.Width, height = App.ActiveDocument.Height;
                // The comparison is done on string forms, so a right edge of 800.0 matches a width
                // of 800 because both print as "800".
                if (bounds.GetValue(0).ToString() != "0" || bounds.GetValue(1).ToString() != "0" || bounds.GetValue(2).ToString() != width.ToString() || bounds.GetValue(3).ToString() != height.ToString()) {
                    return false;
                }
                return true;
            } catch (System.Runtime.InteropServices.COMException) {
                return false;
            }
        }

        public static string GetBoundsStringID(Array bounds) {
            try {
                double docX = App.ActiveDocument.Width, docY = App.ActiveDocument.Height;
                double left = (double)bounds.GetValue(0), top = (double)bounds.GetValue(1), right = (double)bounds.GetValue(2), bottom = (double)bounds.GetValue(3);
                // Overflow is checked before edge contact, so bounds (-10, 0, 500, 400) in a
                // 1000x800 document give "exceeds" even though the top touches zero.
                if (left < 0.0 || top < 0.0 || right > docX || bottom > docY) {
                    if (left < 0.0 && top < 0.0 && right > docX && bottom > docY) {
                        return "exceedsAll";
                    } else {
                        return "exceeds";
                    }
                } else if (left == 0.0 || top == 0.0 || right == docX || bottom == docY) {
                    if (left == 0.0 && top == 0.0 && right == docX && bottom == docY) {
                        return "matchesAll";
                    } else {
                        return "matches";
                    }
                } else {
                    return "within";
                }
            } catch (System.Runtime.InteropServices.COMException) {
                return "within";
            }
        }

        public static bool[] GetBoundsType()  {
            // Flags are indexed left, top, right, bottom, and each is true when that edge lies
            // outside the document.
            bool[] typeArray = new bool[4] { false, false, false, false };
            try {
                Array bounds = App.ActiveDocument.ActiveLayer.Bounds as Array;
                double docX = App.ActiveDocument.Width, docY = App.ActiveDocument.Height;
                double left = (double)bounds.GetValue(0), top = (double)bounds.GetValue(1), right = (double)bounds.GetValue(2), bottom = (double)bounds.GetValue(3);
                typeArray[0] = left < 0.0 ? true : false;
                typeArray[1] = top < 0.0 ? true : false;
                typeArray[2] = right > docX ? true : false;
                typeArray[3] = bottom > docY ? true : false;
               
            } catch (System.Runtime.InteropServices.COMException) {

            }
            return typeArray;
        }


    }
}
