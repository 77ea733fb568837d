/*
 * Deletes Photoshop's current work path by building an action descriptor and running the "delete"
 * action with dialogs suppressed, returning false only when that throws a COMException. Every use
 * of App fetches the application object again from the wrapper; when none comes back and the
 * timeout flag is set, the first Photoshop process is asked to close its main window.
 */
using System;

using System.Runtime.InteropServices;
using UILibrary;


using System.Diagnostics;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Windows.Threading;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {


        private static dynamic App
        {
            get
            {
                dynamic result = null;

                result = EvvezoPSWrapper.GetCurrentApplicationObject();

                if (result == null && GlobalVars.pingPhotoshopTimeout == true)
                {
                    // Only the first process named Photoshop is closed, and the flag is cleared so
                    // a later null result does not close it again unless the flag is set once
                    // more.
                    Process[] Proc = Process.GetProcessesByName("Photoshop");

                    if (Proc.Length > 0)
                    {
                        Proc[0].CloseMainWindow();
                        GlobalVars.pingPhotoshopTimeout = false;
                    }
                }

                return result;
            }
        }




        /// <summary>
        /// Deletes current path in photoshop.
        /// </summary>
        /// <returns>Returns true if succesful, returns false if failed.</returns>
        public static bool DeleteWorkPath()
        {


            dynamic tempDesc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ourRef = EvvezoPSWrapper.GetActionReference();

            ourRef.PutProperty((int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("workPath"));
            // The "null" key of the descriptor holds the target of the action, here the work path
            // reference.
            tempDesc.PutReference((int)App.StringIDToTypeID("null"), ourRef);

            try
            {
                // Exception types other than COMException are not caught and reach the caller.
                App.ExecuteAction((int)App.StringIDToTypeID("delete"), tempDesc, (int)EPsDialogModes.psDisplayNoDialogs);


                return true;

            }
            catch (COMException Exception)
            {

                return false;

            }
        }


    }
}
