using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace NotaDeEntrega.DA.Tests
{
    /// <summary>
    /// Job 10. The config's VersionEnsamblado is 1.0.0; each test serves its own version.txt on
    /// 127.0.0.1:80 (updates.example points there, see run.sh), or serves none.
    /// </summary>
    public class UpdateTests
    {
        static List<string> CheckUpdate(string serverVersion)
        {
            Process server = null;
            if (serverVersion != null)
            {
                // One temporary directory for each version; a later run reuses it, and
                // WriteAllText overwrites the file.
                string dir = Path.Combine(Path.GetTempPath(), "updates-" + serverVersion);
                Directory.CreateDirectory(Path.Combine(dir, "sistemas/NotasDeEntrega/cliente"));
                File.WriteAllText(Path.Combine(dir, "sistemas/NotasDeEntrega/cliente/version.txt"), serverVersion);
                server = Process.Start(new ProcessStartInfo("python3", "-m http.server 80 --bind 127.0.0.1 --directory " + dir) { UseShellExecute = false, RedirectStandardError = true });
                // Polls up to 50 times, 100 ms apart, about five seconds; if the port never opens,
                // the check runs anyway.
                for (int i = 0; i < 50 && !Listening(); i++)
                {
                    Thread.Sleep(100);
                }
            }
            try
            {
                return Boxes.Shown(() => SqlFactoryDA.getUpdateDA(JobsTests.Cs).CheckUpdate());
            }
            finally
            {
                // Runs even when the check throws, so port 80 is free again for the next test.
                if (server != null)
                {
                    server.Kill();
                    server.WaitForExit();
                }
            }
        }

        static bool Listening()
        {
            try
            {
                // A connection that opens and closes at once counts as listening.
                using (new TcpClient("127.0.0.1", 80)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void SameVersion_SaysNoUpdates()
        {
            Assert.Equal(new[] { "No hay actualizaciones disponibles" }, CheckUpdate("1.0.0"));
        }

        [Fact]
        public void OtherVersion_OffersIt_AndNotYesDoesNothing()
        {
            string box = Assert.Single(CheckUpdate("1.1.0"));
            Assert.Equal("Nueva versión disponible\n\n\n¿Actualizar a la versión 1.1.0?", box);
            // Closing the box without answering Yes leaves the configured version at 1.0.0.
            Assert.Equal("1.0.0", ConfigurationManager.AppSettings["VersionEnsamblado"]);
        }

        [Fact]
        public void NoServer_ShowsTheError()
        {
            Assert.Contains("ConnectFailure", Assert.Single(CheckUpdate(null)));
        }
    }
}
