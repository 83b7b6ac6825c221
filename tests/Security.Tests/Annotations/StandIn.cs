using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Annotations;

namespace Security.Tests.Annotations
{
    /// <summary>Runs stubs/OpcServer on 127.0.0.1 at a free port and opens the window connected to it.</summary>
    internal sealed class StandIn : IDisposable
    {
        private readonly Process process;
        private readonly List<string> output = new List<string>();

        /// <summary>Serves stubs/OpcServer's own nodes.txt, or the nodes file given.</summary>
        internal StandIn(string nodes = null)
        {
            Port = FreePort();
            // The path runs from the test assembly's folder to the stub server's Debug build
            // output, which is started under mono.
            var exe = Path.Combine(Path.GetDirectoryName(typeof(StandIn).Assembly.Location), "../../../../../stubs/OpcServer/bin/Debug/net48/OpcServer.exe");
            // Output can only be redirected with UseShellExecute false. The server's printed lines
            // are what Count searches.
            process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {Port}" + (nodes == null ? "" : $" \"{nodes}\"")) { UseShellExecute = false, RedirectStandardOutput = true });
            // The handler runs on a pool thread, hence the lock. Data is null once the stream
            // ends, which Count skips.
            process.OutputDataReceived += (s, e) => { lock (output) { output.Add(e.Data); } };
            process.BeginOutputReadLine();
            // Waits up to 10 s for "listening", so the tests do not connect before the server has
            // bound its port.
            Ui.Pump(() => Count("listening") > 0, 10000);
        }

        internal int Port { get; }

        internal static int FreePort()
        {
            // Port 0 lets the system pick a free port. It is released again before the number is
            // returned.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal string Url => $"opc.tcp://127.0.0.1:{Port}/";

        internal int Count(string text)
        {
            lock (output) {
                return output.Count(l => l != null && l.StartsWith(text));
            }
        }

        /// <summary>Discovers and connects through the discovery control, as a user does.</summary>
        internal RootForm Open()
        {
            var form = new RootForm();
            form.Show();
            var discovery = Ui.Get<CtrlDiscovery>(form, "discovery");
            Ui.Get<NumericUpDown>(discovery, "numPort").Value = Port;
            Ui.Get<Button>(discovery, "button1").PerformClick();
            Ui.Get<Button>(discovery, "button2").PerformClick();
            return form;
        }

        /// <summary>
        /// Depth-first, in tree order; gives the first node with that text, or null when there is
        /// none.
        /// </summary>
        internal static TreeNode Find(TreeNodeCollection nodes, string name) =>
            nodes.Cast<TreeNode>().Select(n => n.Text == name ? n : Find(n.Nodes, name)).FirstOrDefault(n => n != null);

        public void Dispose()
        {
            // Waiting for exit makes sure the process is gone before the next test starts.
            process.Kill();
            process.WaitForExit();
        }
    }
}
