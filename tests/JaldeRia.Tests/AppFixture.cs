using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JaldeRia.Tests
{
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }

    /// <summary>
    /// Starts the school API stand-in once, on a free port of this machine, and sets the host up
    /// against it as the host's own start does.
    /// </summary>
    public class AppFixture : IDisposable
    {
        readonly Process server;

        public AppFixture()
        {
            string dir = AppContext.BaseDirectory;
            // Walks up from the test output folder until it finds the solution file. If no folder
            // above holds it, GetDirectoryName returns null past the root and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "JaldeRia.sln")))
                dir = Path.GetDirectoryName(dir);
            // The configuration is the name of the output folder's parent, so a base directory of
            // bin/Debug/net10.0/ gives "Debug".
            string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            string serverDll = Path.Combine(dir, "stubs", "Server", "bin", configuration, "net10.0", "Server.dll");

            // Port 0 makes the system choose a free loopback port. The listener is stopped right
            // away so the server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var start = new ProcessStartInfo("dotnet", "\"" + serverDll + "\"") { RedirectStandardOutput = true };
            start.Environment["JALDERIA_PORT"] = port.ToString();
            server = Process.Start(start);
            // Reading and discarding the redirected output keeps the server from stalling once the
            // pipe buffer fills.
            server.OutputDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            // Polls at most 300 times with 100 ms between tries, about 30 seconds. If the server
            // never answers, the loop simply ends and setup goes on.
            for (int i = 0; i < 300 && !Answers(port); i++)
                Thread.Sleep(100);

            // A fresh folder name per run, so local data from earlier runs is not picked up.
            string data = Path.Combine(Path.GetTempPath(), "jalderia-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("JALDERIA_API", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("JALDERIA_DATA", data);
            Environment.SetEnvironmentVariable("JALDERIA_GPS_LAT", "-23.55");
            Environment.SetEnvironmentVariable("JALDERIA_GPS_LON", "-46.63");
            Host.Program.Setup();
        }

        static bool Answers(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // Passing true ends the whole process tree started by dotnet, not only the launcher.
            server.Kill(true);
        }
    }
}
