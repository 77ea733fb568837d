using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using UILibrary;

namespace DDO
{
    /// <summary>
    /// The link to the Unreal Editor plug-in (EvvezoPlugin), which listens for one-line text
    /// commands such as "Import &lt;folder&gt;". The editor's address comes from the UnrealHost and
    /// UnrealPort settings, this machine by default. A link that cannot be made is logged and
    /// retried with the next message; it never stops the caller.
    /// </summary>
    public class EvvezoTCPClient
    {
        private const int ConnectTimeoutMilliseconds = 2000;

        private TcpClient m_Client;
        private NetworkStream m_Stream;

        /// <summary>
        /// Connects to the plug-in, unless already connected.
        /// </summary>
        public void Start()
        {
            if (m_Client != null && m_Client.Connected)
            {
                return;
            }
            Cleanup();
            try
            {
                var client = new TcpClient();
                if (!client.ConnectAsync(Properties.Settings.Default.UnrealHost, Properties.Settings.Default.UnrealPort).Wait(ConnectTimeoutMilliseconds))
                {
                    client.Close();
                    throw new IOException("no answer within " + ConnectTimeoutMilliseconds + " ms");
                }
                m_Client = client;
                m_Stream = client.GetStream();
            }
            catch (Exception e)
            {
                CommonFunctions.Log("Unreal Editor plug-in not reached at " + Properties.Settings.Default.UnrealHost + ":" + Properties.Settings.Default.UnrealPort + ": " + (e.InnerException ?? e).Message);
            }
        }

        /// <summary>
        /// Sends one command line to the plug-in, connecting first if needed.
        /// </summary>
        public void SendMessage(string message)
        {
            Start();
            if (m_Stream == null)
            {
                return;
            }
            try
            {
                byte[] data = Encoding.UTF8.GetBytes(message + "\n");
                m_Stream.Write(data, 0, data.Length);
                m_Stream.Flush();
            }
            catch (Exception e)
            {
                CommonFunctions.Log("Message to the Unreal Editor plug-in not sent: " + e.Message);
                Cleanup();
            }
        }

        /// <summary>
        /// Closes the link.
        /// </summary>
        public void Cleanup()
        {
            m_Stream?.Close();
            m_Client?.Close();
            m_Stream = null;
            m_Client = null;
        }
    }
}
