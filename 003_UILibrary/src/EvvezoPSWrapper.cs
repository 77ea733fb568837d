using System;
using Microsoft.VisualBasic;

namespace UILibrary
{
    /// <summary>
    /// The project's wrapper around Photoshop's COM automation objects. Each object is made
    /// late-bound by its ProgID, so every member hands back a dynamic.
    /// </summary>
    public static class EvvezoPSWrapper
    {
        /// <summary>
        /// The cached Photoshop Application; set to null after a restart so that App connects to
        /// the new process.
        /// </summary>
        public static dynamic m_App;

        public static dynamic App => m_App ?? (m_App = Interaction.CreateObject("Photoshop.Application"));

        /// <summary>
        /// The Application, or null while Photoshop does not answer.
        /// </summary>
        public static dynamic GetCurrentApplicationObject()
        {
            try
            {
                dynamic app = App;
                _ = app.Version;
                return app;
            }
            catch (Exception)
            {
                m_App = null;
                return null;
            }
        }

        /// <summary>
        /// Photoshop's major version number (for example 9 for CS2, 16 for CC 2015).
        /// </summary>
        public static int Version => int.Parse(((string)App.Version).Split('.')[0]);

        public static dynamic GetActionDescriptor() => Interaction.CreateObject("Photoshop.ActionDescriptor");

        public static dynamic GetActionReference() => Interaction.CreateObject("Photoshop.ActionReference");

        public static dynamic GetActionList() => Interaction.CreateObject("Photoshop.ActionList");

        public static dynamic GetPhotoshopSaveOptions() => Interaction.CreateObject("Photoshop.PhotoshopSaveOptions");

        public static string GetScriptRoot() => CommonFunctions.GetScriptRoot();
    }
}
