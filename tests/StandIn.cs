/*
 * Prepares everything the download and market tests use and stops the server afterwards. The
 * constructor finds the repository root and copies the account from src/Config.xml. It writes that
 * config with its folder pointed at Saved, writes two APK files of random bytes, starts
 * stubs/market_stub.py on a free port and waits until that port accepts connections. Dispose kills
 * that process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Xml;

namespace FreeApkDownloader.Tests
{
    /// <summary>
    /// Starts stubs/market_stub.py for the account of the shipped Config.xml and a folder of two
    /// APK files, points the session at it, and writes Config.xml into the
    /// user profile.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// Each field gets its own new temporary folder; Saved ends in a slash because the tests
        /// append file names to it.
        /// </summary>
        public readonly string Apks = Folder(), Saved = Folder() + "/";
        public readonly string Email, Password;
        private readonly Process server;

        public StandIn()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Trimming the trailing slash makes GetDirectoryName step up one folder rather than
            // just drop the slash.
            while (!File.Exists(Path.Combine(root, "stubs/market_stub.py")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(root, "src/Config.xml"));
            Email = config.SelectSingleNode("config/u").InnerText;
            Password = config.SelectSingleNode("config/p").InnerText;
            config.SelectSingleNode("config/f").InnerText = Saved;
            // The Test target gives the tests a home of their own: Mono reads HOME once, at start.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/FreeApkDownloader";
            Directory.CreateDirectory(folder);
            config.Save(folder + "/Config.xml");

            // A fixed seed gives the same bytes on every run, and the two sizes yield the 0.29 and
            // 0.57 MB labels that the download tests expect.
            Random random = new Random(1);
            foreach (var apk in new[] { Tuple.Create("com.example.one", 300000), Tuple.Create("com.example.two", 600000) })
            {
                byte[] bytes = new byte[apk.Item2];
                random.NextBytes(bytes);
                File.WriteAllBytes(Path.Combine(Apks, apk.Item1 + ".apk"), bytes);
            }
            // Port 0 lets the system pick a free port, which is released again so the script can
            // bind it.
            TcpListener probe = new TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = Process.Start(new ProcessStartInfo("python3", $"\"{root}/stubs/market_stub.py\" {port} \"{Email}\" \"{Password}\" \"{Apks}\" 200000") { UseShellExecute = false });
            Environment.SetEnvironmentVariable("FREEAPK_MARKET_SERVER", "http://127.0.0.1:" + port);
            for (int tries = 0; ; tries++)
            {
                try
                {
                    // Retries every 100 ms; after 100 failures the filter no longer matches and
                    // the SocketException escapes the constructor.
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException) when (tries < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        private static string Folder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        public void Dispose()
        {
            server.Kill();
        }
    }
}
