using System.IO;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// True for the map documents of a material, named "&lt;material&gt; [&lt;map&gt;].psd"
        /// (or .psb); false for the material's "_Mask" and "_IDs" documents and any other name.
        /// </summary>
        public static bool IsMaterialGroup(string documentName)
        {
            string name = Path.GetFileNameWithoutExtension(documentName);
            return name.LastIndexOf(" [") != -1 && name.EndsWith("]");
        }

        /// <summary>
        /// The name a document is listed under among its material's components: the text in
        /// brackets for a map document ("Rock [Albedo].psd" gives "Albedo"), else the text after the
        /// last "_" with its first letter capitalised ("Rock_Mask.psd" gives "Mask"). lowerCase
        /// gives it in lower case.
        /// </summary>
        public static string GetMaterialName(string fullName, bool lowerCase)
        {
            string documentName = Path.GetFileName(fullName);
            string name;
            if (IsMaterialGroup(documentName))
            {
                name = documentName.Substring(documentName.IndexOf("[") + 1);
                name = name.Substring(0, name.IndexOf("]"));
            }
            else
            {
                name = Path.GetFileNameWithoutExtension(documentName);
                name = name.Substring(name.LastIndexOf("_") + 1);
                if (name.Length > 0)
                {
                    name = name.Substring(0, 1).ToUpper() + name.Substring(1);
                }
            }
            return lowerCase ? name.ToLower() : name;
        }

        /// <summary>
        /// The map a document holds: the text inside the last brackets of its file name
        /// ("Rock [Normal].psd" gives "Normal"), or null when the name has no brackets. lowerCase
        /// gives it in lower case.
        /// </summary>
        public static string GetMapName(string fullName, bool lowerCase)
        {
            string name = Path.GetFileNameWithoutExtension(fullName);
            int open = name.LastIndexOf("[");
            int close = name.LastIndexOf("]");
            if (open == -1 || close < open)
            {
                return null;
            }
            name = name.Substring(open + 1, close - open - 1);
            return lowerCase ? name.ToLower() : name;
        }

        /// <summary>
        /// Opens the file, which brings its document to the front when it is open already.
        /// displayDialogs lets Photoshop show its open dialogs. Returns false if the open fails.
        /// </summary>
        public static bool OpenByName(string file, bool displayDialogs)
        {
            dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            actionDescriptor.PutPath((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), file);
            try
            {
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("open"), actionDescriptor,
                    (int)(displayDialogs ? EPsDialogModes.psDisplayAllDialogs : EPsDialogModes.psDisplayNoDialogs));
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
