/*
 * Static helpers with no shared state for a WPF application. They place windows on monitors
 * through the Windows Forms Screen API, build paths from where the executing assembly lives, probe
 * write access, shut the application down through its dispatcher, and check for prerequisite
 * DirectX DLLs and the Visual C++ 2010 runtime. GetAssemblyExePath feeds GetDFile, ForAllUsers and
 * CheckWriteAccess, and GetApplicationBitDepth picks the folder or registry branch in both
 * prerequisite checks. The checks return a bool and set a Status string passed by ref.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace NDO
{
    public class CEHWindowUtils
    {
        public static void GlueToSameScreen(Window Master, Window Slave)
        {
            Screen MasterScreen = GetWindowScreen(Master);
            Screen SlaveScreen = GetWindowScreen(Slave);

            // Acts only when both windows resolve to a screen and the screens differ; the slave
            // then fills the master screen's full Bounds, including any taskbar area, not just its
            // WorkingArea.
            if (SlaveScreen != MasterScreen && SlaveScreen != null && MasterScreen != null)
            {
                Slave.Left = MasterScreen.Bounds.Left;
                Slave.Top = MasterScreen.Bounds.Top;
                Slave.Width = MasterScreen.Bounds.Width;
                Slave.Height = MasterScreen.Bounds.Height;
            }
        }
   

        public static Screen GetWindowScreen(Window CurrentWindow)
        {
            
            // Returns the first screen that either wholly contains the window or contains its
            // centre, and returns null when the window lies on none, for example when its centre
            // falls outside every working area.
            foreach (Screen CurrentScreen in Screen.AllScreens)
            {        
              
                // The rectangle is the window moved in by one pixel at the top and left; a window
                // at 0,0 sized 800x600 becomes X=1, Y=1, 799x599, still ending at 800,600.
                var WindowRectangle = new System.Drawing.Rectangle((int)CurrentWindow.Left + 1, (int)CurrentWindow.Top + 1, (int)CurrentWindow.Width - 1, (int)CurrentWindow.Height - 1);
                if (CurrentScreen.WorkingArea.Contains(WindowRectangle))
                        return CurrentScreen;
                else
                {
                    // Fallback for a window that straddles monitors or overlaps the taskbar: the
                    // centre of that 800x600 window, 400,300, decides which screen owns it.
                    if (CurrentScreen.WorkingArea.Contains((int)(CurrentWindow.Left + CurrentWindow.Width * 0.50f), (int)(CurrentWindow.Top + CurrentWindow.Height * 0.50f)))
                        return CurrentScreen;
                    continue;
                }
            }

            return null;
        }

        /// <summary>
        /// Reports the primary monitor size in pixels through the two ref arguments; the values
        /// passed in are ignored.
        /// </summary>
        public static void GetPrimaryScreenSize(ref int Width, ref int Height)
        {
            Width = SystemInformation.PrimaryMonitorSize.Width;
            Height = SystemInformation.PrimaryMonitorSize.Height;    
         }

        public static string GetDFile()
        {
            string ExecutingPath = GetAssemblyExePath();
            var CommonApp = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            string DFilePath = "";
            
            // A substring test: an executable directory anywhere beneath the common application
            // data folder selects the shared documents folder, otherwise the user's profile folder
            // is used; ForAllUsers makes the same test.
            if (ExecutingPath.Contains(CommonApp))
                DFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + "/{7FE16F2D-3565-4432-91C0-C1E96A2EB147}.dat";
            else
                DFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/{7FE16F2D-3565-4432-91C0-C1E96A2EB147}.dat";

            return DFilePath;
        }

        public static bool ForAllUsers()
        {
            string ExecutingPath = GetAssemblyExePath();
            var CommonApp = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            return ExecutingPath.Contains(CommonApp);
        }


        public static string GetAssemblyExePath()
        {
            // Directory of the executing assembly, with forward slashes turned into backslashes so
            // the Contains tests and backslash-joined paths use one separator.
            return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location).Replace("/", "\\");
        }

     
        public static bool CheckWriteAccess()
        {
            string path = GetAssemblyExePath();

            string Result = "";
            try
            {
                // Probes by writing a single zero byte to access.dat in the assembly directory;
                // any caught exception leaves a non-empty Result and so returns false, while other
                // exception types reach the caller.
                System.IO.File.WriteAllBytes(path + "\\access.dat", new Byte[1]{ 0});
            }
            catch (System.ArgumentException AE)
            {
                Result = AE.ToString();
            }
            catch (System.IO.DirectoryNotFoundException DNFE)
            {
                Result = DNFE.ToString();
            }
            catch (System.NotSupportedException NSE)
            {
                Result = NSE.ToString();
            }
            catch (System.IO.PathTooLongException PTLE)
            {
                Result = PTLE.ToString();
            }
            catch (System.UnauthorizedAccessException UAE)
            {
                Result = UAE.ToString();
            }
            catch (System.IO.IOException IOE)
            {
                Result = IOE.ToString();
            }
            return Result.Length == 0;
        }

        public static void ShutdownApplication(System.Windows.Threading.Dispatcher Dispatcher)
        {

            // Queues the shutdown on the dispatcher at Send priority and returns at once, so the
            // caller does not wait for the shutdown to run.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send,
                                   new System.Threading.ThreadStart(() =>
                                   {
                                       System.Windows.Application.Current.Shutdown();
                                   }
                                   ));
        }

        //
        // Test if system has required DirectX DLL's that are not part of the installer
        //
        public static bool CheckForDirectXComponents(ref string Status)
        {

            //
            // Determine DirectX Path
            string DirectXPath = "";
            // A 64-bit process looks in the System folder and a 32-bit one in SystemX86, so the
            // DLLs checked follow the process's own bitness.
            if(CEHWindowUtils.GetApplicationBitDepth() == 64)
                DirectXPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
            else
                DirectXPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.SystemX86);

            string[] DirectXFiles = { "d3dx9_24.dll",
                                      "d3dx9_25.dll",
                                      "d3dx9_26.dll",
                                      "d3dx9_27.dll",
                                      "d3dx9_28.dll", 
                                      "d3dx9_29.dll",
                                      "d3dx9_30.dll",
                                      "d3dx9_31.dll",
                                      "d3dx9_32.dll",
                                      "d3dx9_33.dll",
                                      "d3dx9_34.dll",
                                      "d3dx9_35.dll",
                                      "d3dx9_36.dll",
                                      "d3dx9_37.dll",
                                      "d3dx9_38.dll",
                                      "d3dx9_39.dll",
                                      "d3dx9_40.dll",
                                      "d3dx9_41.dll",
                                      "d3dx9_42.dll",
                                      "d3dx9_43.dll" };

            // Stops at the first missing file, so Status names only that one full path; Status is
            // cleared only when every listed DLL exists.
            for (int i = 0; i < DirectXFiles.Length; i++)
            {
                string FilePath = DirectXPath + "\\" + DirectXFiles[i];
                if (!System.IO.File.Exists(DirectXPath + "\\" + DirectXFiles[i]))
                {
                    Status = "Was unable to locate DirectX Component: " + FilePath;
                    return false;
                }
            }
           

            Status = "";
            return true;
        }

        //
        // Checks For Visual studio 2010 Runtime 
        //
        public static bool CheckForVisualStudio2010Runtime(ref string Status)
        {
            Microsoft.Win32.RegistryKey Key = null;
            Status = "";

            string Path = "SOFTWARE\\Microsoft\\VisualStudio\\10.0\\VC\\VCRedist";
            string Architecture = "";
            // The x64 or x86 subkey is chosen from the process bitness, not from SystemIs64Bit.
            if (CEHWindowUtils.GetApplicationBitDepth() == 64)
                Architecture = "\\x64";
            else
                Architecture = "\\x86";
            Path = Path + Architecture;

            Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Path);
            if (Key == null)
            {
                Status = "Failed to locate visual studio 2010 runtime (C++): " + Path;
                return false;
            }

            try
            {
                // A missing Installed value, or one that is not a 32-bit integer, makes this cast
                // throw, and the catch turns that into false with the exception text in Status;
                // any integer other than 1 returns false with the success message still set.
                int Installed = (int)Key.GetValue("Installed");
                Status = "Found valid visual studio 2010 runtime (C++)(" + Architecture + ")(" + Path + "): " + Key.Name;

                return (Installed == 1);
            }
            catch (System.Exception E)
            {
                Status = "(Exception): Failed to locate visual studio runtime 2010 from path(" + Architecture + "): " + Path + "\n\n" + E.ToString();
                return false;

            }
            finally
            {
                // Runs on every path past the null check, so the opened key is closed whether
                // reading the value succeeds or throws.
                Key.Close();
            }
        }
        //
        // Returns bit depth of executable
        //
        public static int GetApplicationBitDepth()
        {
            if (System.Environment.Is64BitProcess == false)
                return 32;
            else
                return 64;
        }

        //
        // Returns bit depths of OS
        //
        public static bool SystemIs64Bit()
        {
            return System.Environment.Is64BitOperatingSystem;
        }


    }
}
