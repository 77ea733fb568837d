// Stand-in for Photoshop, the host program, which is not rebuilt: its type IDs.
using System.Collections.Generic;
using System.Linq;

namespace Photoshop
{
    public partial class Application
    {
        // Photoshop's terminology: string IDs that stand for a four-character ID have that ID's
        // value, so StringIDToTypeID("layer") == CharIDToTypeID("Lyr ").
        static readonly Dictionary<string, string> CharIDOfString = new Dictionary<string, string>
        {
            ["null"] = "null", ["layer"] = "Lyr ", ["name"] = "Nm  ", ["document"] = "Dcmn", ["ordinal"] = "Ordn",
            ["targetEnum"] = "Trgt", ["property"] = "Prpr", ["select"] = "slct", ["set"] = "setd", ["make"] = "Mk  ",
            ["delete"] = "Dlt ", ["duplicate"] = "Dplc", ["to"] = "T   ", ["itemIndex"] = "ItmI", ["layerID"] = "LyrI",
            ["numberOfLayers"] = "NmbL", ["background"] = "Bckg", ["documentID"] = "DocI", ["fileReference"] = "FilR",
            ["application"] = "capp", ["channel"] = "Chnl", ["forwardEnum"] = "Frwr", ["backwardEnum"] = "Bckw",
            ["back"] = "Back", ["front"] = "Frnt", ["makeVisible"] = "MkVs", ["red"] = "Rd  ", ["green"] = "Grn ",
            ["blue"] = "Bl  ", ["color"] = "Clr ", ["RGBColor"] = "RGBC", ["menuItemClass"] = "Mn  ",
            ["menuItemType"] = "MnIt", ["printSize"] = "PrnS", ["actualPixels"] = "ActP", ["zoomIn"] = "ZmIn",
            ["zoomOut"] = "ZmOt", ["horizontal"] = "Hrzn", ["vertical"] = "Vrtc", ["pixelsUnit"] = "#Pxl",
            ["percentUnit"] = "#Prc", ["angleUnit"] = "#Ang", ["opacity"] = "Opct", ["visible"] = "Vsbl",
            ["mode"] = "Md  ", ["blendMode"] = "BlnM", ["using"] = "Usng", ["playbackOptions"] = "PbkO",
            ["cachePrefs"] = "CchP", ["title"] = "Ttl ", ["width"] = "Wdth", ["height"] = "Hght", ["resolution"] = "Rslt",
            ["srcBlackMin"] = "SrcB", ["srcBlackMax"] = "Srcl", ["srcWhiteMin"] = "SrcW", ["srcWhiteMax"] = "Srcm",
            ["destBlackMin"] = "DstB", ["destBlackMax"] = "Dstl", ["destWhiteMin"] = "DstW", ["destWhiteMax"] = "Dstt",
        };
        static readonly Dictionary<string, int> StringIDs = new Dictionary<string, int>();
        static readonly Dictionary<int, string> StringOfID = new Dictionary<int, string>();
        // Runtime IDs lie far below any four-character ID ("    " is 0x20202020).
        static int nextStringID = 10000;

        public int CharIDToTypeID(string charID) => ID(charID);

        public int StringIDToTypeID(string stringID) => SID(stringID);

        public string TypeIDToStringID(int typeID) => Str(typeID);

        public string TypeIDToCharID(int typeID) => Chars(typeID);

        internal static string Chars(int typeID)
        {
            var chars = new[] { (char)((typeID >> 24) & 0xFF), (char)((typeID >> 16) & 0xFF), (char)((typeID >> 8) & 0xFF), (char)(typeID & 0xFF) };
            return chars.All(c => c >= ' ' && c < 127) ? new string(chars) : "";
        }

        internal static string Str(int typeID)
        {
            lock (StringIDs)
            {
                if (StringOfID.TryGetValue(typeID, out string name))
                    return name;
            }
            string charID = Chars(typeID);
            return CharIDOfString.FirstOrDefault(pair => pair.Value == charID).Key ?? "";
        }

        /// <summary>The four characters packed into an int, first character highest.</summary>
        internal static int ID(string charID)
        {
            if (charID == null || charID.Length != 4)
                throw Refuse("A char ID has four characters: " + charID);
            return charID[0] << 24 | charID[1] << 16 | charID[2] << 8 | charID[3];
        }

        internal static int SID(string stringID)
        {
            if (CharIDOfString.TryGetValue(stringID, out string charID))
                return ID(charID);
            lock (StringIDs)
            {
                if (!StringIDs.TryGetValue(stringID, out int id))
                {
                    StringIDs[stringID] = id = nextStringID++;
                    StringOfID[id] = stringID;
                }
                return id;
            }
        }
    }
}
