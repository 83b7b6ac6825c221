// Stands in for the client side of the OPC UA client SDK that 001_Annotations uses: connects to stubs/OpcServer
// over TCP with a line-based text protocol ('|'-separated fields, answers end with a "." line, errors start "ERR|";
// values in OpcCodec's text form, in which no value holds a separator).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Opc.UaFx.Client
{
    public sealed class OpcClient : IDisposable
    {
        private readonly Uri serverAddress;
        private readonly object sync = new object();
        private TcpClient tcp;
        private StreamReader reader;
        private StreamWriter writer;

        public OpcClient(string serverAddress)
        {
            this.serverAddress = new Uri(serverAddress);
        }

        public static List<OpcEndpointDescription> DiscoverEndpoints(string discoveryUrl)
        {
            using (var client = new OpcClient(discoveryUrl)) {
                client.Connect();
                return client.Request("ENDPOINTS").Select(f => new OpcEndpointDescription(f[0], int.Parse(f[1]), f[2])).ToList();
            }
        }

        public void Connect()
        {
            tcp = new TcpClient(serverAddress.Host, serverAddress.Port);
            var stream = tcp.GetStream();
            reader = new StreamReader(stream, Encoding.UTF8);
            writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
        }

        public void Disconnect()
        {
            lock (sync) {
                tcp?.Close();
                tcp = null;
            }
        }

        public void Dispose() => Disconnect();

        /// <summary>The children of a node; null or "" browses the server's root.</summary>
        public List<OpcNodeInfo> BrowseNode(string nodeId) => Request("BROWSE|" + nodeId).Select(ToNode).ToList();

        public OpcNodeInfo ReadNode(string nodeId) => ToNode(Request("READ|" + nodeId).Single());

        /// <summary>Writes a value, or one element of an array value when indexRange is given.</summary>
        public void WriteNode(string nodeId, string indexRange, object value)
        {
            Request("WRITE|" + nodeId + "|" + indexRange + "|" + OpcCodec.Encode(value));
        }

        /// <summary>Stored samples between the optional bounds, at most limit of them (0: all).</summary>
        public List<OpcHistoryValue> ReadNodeHistory(string nodeId, DateTime? start, DateTime? end, int limit)
        {
            return Request(string.Join("|", "HISTORY", nodeId, Time(start), Time(end), limit))
                .Select(f => new OpcHistoryValue(DateTime.Parse(f[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind), OpcCodec.Decode(f[1], f[2]), f[3]))
                .ToList();
        }

        private static string Time(DateTime? time) => time?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);

        // Record: id|class|name|description|type|accessLevel|historizing|value
        private OpcNodeInfo ToNode(string[] f)
        {
            var node = new OpcNodeInfo(f[0]);
            var cls = (OpcNodeClass)Enum.Parse(typeof(OpcNodeClass), f[1]);
            node.SetAttribute(OpcAttribute.NodeClass, cls);
            node.SetAttribute(OpcAttribute.DisplayName, f[2]);
            node.SetAttribute(OpcAttribute.Description, f[3]);
            if (cls == OpcNodeClass.Variable) {
                node.SetAttribute(OpcAttribute.DataType, int.Parse(f[4].Replace("[]", "")));
                node.SetAttribute(OpcAttribute.AccessLevel, (OpcAccessLevel)int.Parse(f[5]));
                node.SetAttribute(OpcAttribute.Historizing, f[6] == "1");
                node.SetAttribute(OpcAttribute.Value, OpcCodec.Decode(f[4], f[7]));
            } else if (cls == OpcNodeClass.File) {
                node.SetAttribute(OpcAttribute.Value, Convert.FromBase64String(f[7]));
            } else if (cls == OpcNodeClass.Method) {
                // Argument record: name|type|description|default
                node.Arguments.AddRange(Request("ARGS|" + f[0]).Select(a => new OpcArgumentInfo(a[0], int.Parse(a[1]), OpcCodec.Decode(a[1], a[3]), a[2])));
            }
            return node;
        }

        private List<string[]> Request(string line)
        {
            lock (sync) {
                if (tcp == null) {
                    throw new InvalidOperationException("Not connected.");
                }
                writer.WriteLine(line);
                var records = new List<string[]>();
                string error = null;
                for (string answer; (answer = reader.ReadLine()) != ".";) {
                    if (answer == null) {
                        throw new IOException("Connection closed by the server.");
                    }
                    var fields = answer.Split('|');
                    if (fields[0] == "ERR") {
                        error = fields[1];
                    } else {
                        records.Add(fields);
                    }
                }
                // An "ERR" answer throws here, so ReadNode and WriteNode fail with an exception in
                // this stub. The library's ReadNode and WriteNode instead return a value or status
                // that carries the server's error.
                if (error != null) {
                    throw new InvalidOperationException(error);
                }
                return records;
            }
        }
    }
}
