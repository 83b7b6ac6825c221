using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using QuareLor;
using QuareLor.CBIOS;

namespace Security.Tests.QuareLor
{
    /// <summary>
    /// Starts a fresh stubs/CryptoboxServer (boxes BOX1 and SC01 from its boxes.txt) on a free
    /// 127.0.0.1 port for each test, and stops it after the test's Bellatra is disposed.
    /// </summary>
    public abstract class BoxServerTest : IDisposable
    {
        protected readonly int Port;
        protected readonly Bellatra Bellatra = new Bellatra();
        private readonly Process server;

        protected BoxServerTest()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var dir = Path.GetDirectoryName(typeof(BoxServerTest).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "Security.sln")))
                dir = Path.GetDirectoryName(dir);
            var exe = Path.Combine(dir, "stubs", "CryptoboxServer", "bin", "Debug", "net48", "CryptoboxServer.exe");
            server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            while (!server.StandardOutput.ReadLine().StartsWith("listening"))
            {
            }
        }

        /// <summary>
        /// A server console command ("add ...", "remove NAME"); returns its answer.
        /// </summary>
        protected string Server(string command)
        {
            server.StandardInput.WriteLine(command);
            return server.StandardOutput.ReadLine();
        }

        protected ICryptobox Open(string name, int appID = 0)
        {
            return Bellatra.OpenBox(new Uri("smartos://127.0.0.1:" + Port + "/" + name), appID);
        }

        public void Dispose()
        {
            Bellatra.Dispose();
            server.StandardInput.Close();
            if (!server.WaitForExit(5000))
                server.Kill();
        }
    }
}
