// Stands in for an OPC UA server: listens on 127.0.0.1 at the port given on the command line and serves the address
// space in nodes.txt beside it (browse, read, write, history read, endpoint discovery) over the line-based text
// protocol of stubs/Opc.UaFx's OpcClient. Written values are kept while it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OpcServer
{
    internal static class Program
    {
        private static readonly List<string[]> Nodes = new List<string[]>();   // id|parent|class|name|description|type|access|historizing|value
        private static readonly List<string[]> Arguments = new List<string[]>();
        private static readonly List<string[]> Samples = new List<string[]>();
        private static int port;

        private static void Main(string[] args)
        {
            port = int.Parse(args[0]);
            var file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nodes.txt");
            foreach (var line in File.ReadAllLines(file).Where(l => l.Length > 0 && l[0] != '#')) {
                var f = line.Split('|');
                (f[0] == "A" ? Arguments : f[0] == "H" ? Samples : Nodes).Add(f);
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            while (true) {
                var client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            Console.WriteLine("client connected");
            using (client) {
                var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
                try {
                    for (string line; (line = reader.ReadLine()) != null;) {
                        string answer;
                        try {
                            lock (Nodes) {
                                answer = Answer(line.Split('|'));
                            }
                        } catch (InvalidOperationException e) {
                            answer = "ERR|" + e.Message + "\n";
                        }
                        writer.Write(answer + ".\n");
                    }
                } catch (IOException) {
                }
            }
            Console.WriteLine("client gone");
        }

        private static string Answer(string[] request)
        {
            switch (request[0]) {
                case "ENDPOINTS":
                    return $"opc.tcp://127.0.0.1:{port}/|1|None\n";
                case "BROWSE":
                    return Lines(Nodes.Where(n => n[1] == request[1]).Select(Record));
                case "READ":
                    return Lines(new[] { Record(Find(request[1])) });
                case "ARGS":
                    return Lines(Arguments.Where(a => a[1] == request[1]).Select(a => a.Skip(2)));
                case "WRITE":
                    Write(Find(request[1]), request[2], string.Join("|", request.Skip(3)));
                    return "";
                case "HISTORY":
                    var samples = Samples.Where(s => s[1] == request[1]
                        && (request[2] == "" || Time(s[2]) >= Time(request[2])) && (request[3] == "" || Time(s[2]) <= Time(request[3])));
                    var limit = int.Parse(request[4]);
                    var type = Find(request[1])[5];
                    return Lines((limit > 0 ? samples.Take(limit) : samples).Select(s => new[] { s[2], type, s[3], s[4] }));
                default:
                    throw new InvalidOperationException("BadServiceUnsupported");
            }
        }

        private static void Write(string[] node, string index, string value)
        {
            if ((int.Parse("0" + node[6]) & 2) == 0) {
                throw new InvalidOperationException("BadNotWritable");
            }
            if (index.Length > 0) {
                var items = node[8].Split(';');
                var i = int.Parse(index);
                if (i >= items.Length) {
                    throw new InvalidOperationException("BadIndexRangeNoData");
                }
                items[i] = value;
                value = string.Join(";", items);
            }
            node[8] = value;
            Console.WriteLine("wrote " + node[0] + " = " + value);
        }

        // The client's node record: the node without its parent.
        private static IEnumerable<string> Record(string[] node) => node.Where((_, i) => i != 1);

        private static string[] Find(string id) => Nodes.FirstOrDefault(n => n[0] == id) ?? throw new InvalidOperationException("BadNodeIdUnknown");

        private static DateTime Time(string text) => DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);

        private static string Lines(IEnumerable<IEnumerable<string>> records) => string.Concat(records.Select(r => string.Join("|", r) + "\n"));
    }
}
