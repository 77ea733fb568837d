/*
 * Computes once, when the type is first used, the ratio of WPF's 96 units per inch to the screen
 * DPI on each axis. At 120 DPI a factor is about 0.8, so 100 pixels equal 80 units.
 */
using System;
using System.Drawing;
using System.Windows;

namespace NDO.Rendering
{
    public class DPIWrapper
    {
        // Get a Graphics object.
        private static Graphics m_GraphicsObject = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);

        // Convert system DPI values to WPF's 96.0
        private static double m_DPIXFactor = 96.0F / m_GraphicsObject.DpiX;
        public static double DPIXFactor
        {
            get { return m_DPIXFactor; }
        }
        /// <summary>
        /// Static field initializers run in declaration order, so both factors depend on
        /// m_GraphicsObject being declared above them.
        /// </summary>
        private static double m_DPIYFactor = 96.0F / m_GraphicsObject.DpiY;
        public static double DPIYFactor
        {
            get { return m_DPIYFactor; }
        }
    }
}
