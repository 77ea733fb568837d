using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DDO
{
    /// <summary>
    /// A Win32 global (low-level) mouse and keyboard hook: it reports clicks and typed characters
    /// anywhere on the desktop, so the panel can follow what is done in Photoshop. The hook runs
    /// on the thread that calls Start, which must pump messages (a UI thread).
    /// </summary>
    public class UserActivityHook
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WH_MOUSE_LL = 14;

        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MOUSEWHEEL = 0x020A;

        private const byte VK_SHIFT = 0x10;
        private const byte VK_CONTROL = 0x11;
        private const byte VK_MENU = 0x12;
        private const byte VK_CAPITAL = 0x14;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MSLLHOOKSTRUCT
        {
            public POINT pt;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct KBDLLHOOKSTRUCT
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        [DllImport("user32.dll")]
        private static extern short GetKeyState(int vKey);

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        [DllImport("user32.dll")]
        private static extern int ToAscii(int uVirtKey, int uScanCode, byte[] lpbKeyState, byte[] lpwTransKey, int fuState);

        /// <summary>
        /// A mouse button went down or the wheel turned; Clicks is 1 for a button press, 0 for the
        /// wheel.
        /// </summary>
        public event MouseEventHandler OnMouseActivity;

        /// <summary>
        /// A key went down that gives a character (Ctrl+G gives U+0007).
        /// </summary>
        public event KeyPressEventHandler KeyPress;

        private IntPtr m_MouseHook = IntPtr.Zero;
        private IntPtr m_KeyboardHook = IntPtr.Zero;
        // Held in fields so the collector keeps the delegates Windows calls.
        private HookProc m_MouseProc;
        private HookProc m_KeyboardProc;

        ~UserActivityHook()
        {
            Stop();
        }

        /// <summary>
        /// Installs both hooks.
        /// </summary>
        public void Start()
        {
            IntPtr module = GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName);
            if (m_MouseHook == IntPtr.Zero)
            {
                m_MouseProc = MouseHookProc;
                m_MouseHook = SetWindowsHookEx(WH_MOUSE_LL, m_MouseProc, module, 0);
                if (m_MouseHook == IntPtr.Zero)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            if (m_KeyboardHook == IntPtr.Zero)
            {
                m_KeyboardProc = KeyboardHookProc;
                m_KeyboardHook = SetWindowsHookEx(WH_KEYBOARD_LL, m_KeyboardProc, module, 0);
                if (m_KeyboardHook == IntPtr.Zero)
                {
                    Stop();
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
        }

        /// <summary>
        /// Removes both hooks.
        /// </summary>
        public void Stop()
        {
            if (m_MouseHook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(m_MouseHook);
                m_MouseHook = IntPtr.Zero;
            }
            if (m_KeyboardHook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(m_KeyboardHook);
                m_KeyboardHook = IntPtr.Zero;
            }
        }

        private IntPtr MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && OnMouseActivity != null)
            {
                MSLLHOOKSTRUCT data = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT));
                MouseButtons button = MouseButtons.None;
                int clicks = 1;
                short delta = 0;
                switch ((int)wParam)
                {
                    case WM_LBUTTONDOWN:
                        button = MouseButtons.Left;
                        break;
                    case WM_RBUTTONDOWN:
                        button = MouseButtons.Right;
                        break;
                    case WM_MBUTTONDOWN:
                        button = MouseButtons.Middle;
                        break;
                    case WM_MOUSEWHEEL:
                        clicks = 0;
                        delta = (short)((data.mouseData >> 16) & 0xFFFF);
                        break;
                    default:
                        return CallNextHookEx(m_MouseHook, nCode, wParam, lParam);
                }
                OnMouseActivity(this, new MouseEventArgs(button, clicks, data.pt.x, data.pt.y, delta));
            }
            return CallNextHookEx(m_MouseHook, nCode, wParam, lParam);
        }

        private IntPtr KeyboardHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && KeyPress != null && ((int)wParam == WM_KEYDOWN || (int)wParam == WM_SYSKEYDOWN))
            {
                KBDLLHOOKSTRUCT data = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));
                // A low-level hook sees keys before the thread's keyboard state is updated, so the
                // modifier state is read from the desktop-wide key states.
                byte[] keyState = new byte[256];
                foreach (byte key in new[] { VK_SHIFT, VK_CONTROL, VK_MENU })
                {
                    if ((GetAsyncKeyState(key) & 0x8000) != 0)
                    {
                        keyState[key] = 0x80;
                    }
                }
                keyState[VK_CAPITAL] = (byte)(GetKeyState(VK_CAPITAL) & 0x01);
                byte[] character = new byte[2];
                if (ToAscii(data.vkCode, data.scanCode, keyState, character, data.flags) == 1)
                {
                    KeyPress(this, new KeyPressEventArgs((char)character[0]));
                }
            }
            return CallNextHookEx(m_KeyboardHook, nCode, wParam, lParam);
        }
    }
}
