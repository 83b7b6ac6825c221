using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Annotations;
using Opc.UaFx;
using Opc.UaFx.Client;

namespace OpcWatch
{
    /// <summary>A server to watch: its endpoint and the nodes read from it.</summary>
    public sealed class WatchProject
    {
        public string Uri { get; set; } = "opc.tcp://127.0.0.1:4840/";
        public SecurityMode SecurityMode { get; set; }
        public List<WatchNode> Nodes { get; } = new List<WatchNode>();
    }

    /// <summary>
    /// Connects a project to its server, browses it, writes values edited on its nodes, reads history and polls the
    /// variables for changes until StopMonitoring.
    /// </summary>
    public sealed class ProjectMonitor
    {
        private readonly WatchProject project;
        private readonly ManualResetEvent stop = new ManualResetEvent(false);
        private OpcClient client;
        private Thread thread;

        public ProjectMonitor(WatchProject project)
        {
            this.project = project;
        }

        /// <summary>Raised on the monitor's thread when a polled value changed on the server.</summary>
        public event EventHandler<NodeEventArgs> NodeChanged;

        public int Interval { get; set; } = 250;

        /// <summary>The variable nodes that are polled.</summary>
        public List<WatchNode> Watched { get; } = new List<WatchNode>();

        public void Connect()
        {
            client = new OpcClient(project.Uri);
            client.Connect();
            Browse(null, null, project.Nodes);
        }

        public void StartMonitoring()
        {
            stop.Reset();
            thread = new Thread(() => {
                try {
                    while (!stop.WaitOne(Interval)) {
                        Poll();
                    }
                } catch (IOException) {
                    // the server went away: monitoring ends
                }
            }) { IsBackground = true };
            thread.Start();
        }

        public void StopMonitoring()
        {
            stop.Set();
            thread?.Join();
            client?.Disconnect();
        }

        /// <summary>Reads the node's stored samples within its history window and limit into node.History.</summary>
        public void ReadHistory(WatchNode node)
        {
            var values = client.ReadNodeHistory(node.Node.NodeId, node.UseHistoryStartDate ? node.HistoryStartDate : (DateTime?)null,
                node.UseHistoryEndDate ? node.HistoryEndDate : (DateTime?)null, node.HistoryLimit);
            node.History.Clear();
            node.History.AddRange(values);
        }

        private void Browse(WatchNode parent, string nodeId, List<WatchNode> into)
        {
            foreach (var info in client.BrowseNode(nodeId)) {
                var node = new WatchNode(parent, info);
                into.Add(node);
                Join(node);
                if (node.Type == VariantType.Object) {
                    Browse(node, info.NodeId, node.Nodes);
                } else if (info.Attribute(OpcAttribute.Value) != null && node.Type != VariantType.File) {
                    Watched.Add(node);
                }
            }
        }

        private void Join(WatchNode node)
        {
            node.PropertyChanged += Write;
            node.Nodes.ForEach(Join);
        }

        // A Value set on a node (or on an array element, at its Indexes) goes to the server.
        private void Write(object sender, PropertyChangedEventArgs e)
        {
            var node = (WatchNode)sender;
            if (e.PropertyName == StringTable.GetString(5109) && node.Node != null) {
                client.WriteNode(node.Node.NodeId, node.Indexes == null ? "" : string.Join(",", node.Indexes.Values), node.RawValue);
            }
        }

        private void Poll()
        {
            foreach (var node in Watched) {
                var value = client.ReadNode(node.Node.NodeId).Attribute(OpcAttribute.Value).Value.Value;
                if (!StructuralComparisons.StructuralEqualityComparer.Equals(node.RawValue, value)) {
                    node.ValueSave = value;
                    NodeChanged?.Invoke(this, new NodeEventArgs(node));
                }
            }
        }
    }
}
