// The platform project's part on this machine, as an Android head is on a phone: starts Forms on
// the headless platform stand-in, registers the app's platform services, points the API at the
// school's stand-in server and runs the app until it is closed.
using System;
using System.IO;
using System.Net.Sockets;
using Headless;
using JaldeRia.API;
using JaldeRia.Interfaces;
using JaldeRia.ViewsModel;
using SQLite;
using Xamarin.Forms;

namespace JaldeRia.Host
{
    public static class Program
    {
        public static int Main()
        {
            Setup();
            HeadlessPlatform.LoadApplication(HeadlessPlatform.Invoke(() => new App()));
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; HeadlessPlatform.Quit(); };
            HeadlessPlatform.WaitForQuit();
            return 0;
        }

        /// <summary>
        /// Settings: JALDERIA_API, the server's base address (default http://127.0.0.1:5080), and
        /// JALDERIA_DATA, the folder of the local database (default ./data).
        /// </summary>
        public static void Setup()
        {
            HeadlessPlatform.Init();

            string api = (Environment.GetEnvironmentVariable("JALDERIA_API") ?? "http://127.0.0.1:5080").TrimEnd('/');
            string data = Environment.GetEnvironmentVariable("JALDERIA_DATA") ?? "data";
            Directory.CreateDirectory(data);

            APIInformation.UrlAcessoEducacionalWeb = api + "/WebAPI/";
            APIInformation.UrlAcessoUnaEducacao = api + "/apicss";
            APIInformation.UrlAcessoLogotipo = api + "/logoescola/";
            APIInformation.UrlCareAtividades = api + "/care/atividades?";

            DependencyService.RegisterSingleton<ISQLite>(new LocalDatabase(Path.Combine(data, "jalderia.db3")));
            DependencyService.RegisterSingleton<IConnection>(new Connection(new Uri(api)));
            DependencyService.RegisterSingleton<IClipBoard>(new ClipBoard());
        }
    }

    public class LocalDatabase : ISQLite
    {
        readonly SQLiteConnection connection;

        public LocalDatabase(string path)
        {
            connection = new SQLiteConnection(path);
        }

        public SQLiteConnection GetConnection()
        {
            return connection;
        }
    }

    /// <summary>
    /// The app is online when the API's host and port accept a connection.
    /// </summary>
    public class Connection : IConnection
    {
        readonly Uri api;

        public Connection(Uri api)
        {
            this.api = api;
        }

        public void ValidarInternet()
        {
            bool online;
            using (var client = new TcpClient())
            {
                try
                {
                    online = client.ConnectAsync(api.Host, api.Port).Wait(TimeSpan.FromSeconds(2));
                }
                catch (AggregateException)
                {
                    online = false;
                }
            }
            LoginStatus.SaveErroConexao(!online);
        }

        public void CloseApplication()
        {
            HeadlessPlatform.Quit();
        }
    }

    public class ClipBoard : IClipBoard
    {
        public static string Text { get; private set; }

        public void Copiar(string selectedText)
        {
            Text = selectedText;
            HeadlessPlatform.Out.WriteLine("[clipboard] " + selectedText);
        }
    }
}
