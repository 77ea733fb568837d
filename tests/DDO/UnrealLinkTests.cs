using System.IO;
using System.Net;
using System.Net.Sockets;
using DDO;
using Xunit;
using DDOSettings = DDO.Properties.Settings;

namespace Tests.DDO
{
    /// <summary>Cross-app mode with the Unreal Editor: the plug-in there is told over TCP to import
    /// the export folder. A listener on this machine stands for the plug-in.</summary>
    public class UnrealLinkTests : DDOTest
    {
        [Fact]
        public void ImportCommandReachesTheEditorPlugin()
        {
            var plugin = new TcpListener(IPAddress.Loopback, 0);
            plugin.Start();
            try
            {
                DDOSettings.Default.UnrealPort = ((IPEndPoint)plugin.LocalEndpoint).Port;
                var client = new EvvezoTCPClient();
                client.Start();
                client.SendMessage("Import " + Folder);

                using (var connection = plugin.AcceptTcpClient())
                using (var reader = new StreamReader(connection.GetStream()))
                {
                    Assert.Equal("Import " + Folder, reader.ReadLine());
                }
                client.Cleanup();
            }
            finally
            {
                plugin.Stop();
            }
        }

        [Fact]
        public void EditorThatDoesNotListenStopsNothing()
        {
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            DDOSettings.Default.UnrealPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();

            var client = new EvvezoTCPClient();
            client.Start();
            client.SendMessage("Import " + Folder);
            client.Cleanup();
        }
    }
}
