using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Annotations;
using Opc.UaFx;
using Opc.UaFx.Client;
using OpcWatch;
using Xunit;

namespace Security.Tests.Annotations
{
    public class ServerJobTests
    {
        [Fact]
        public void DiscoveryListsTheEndpointsAndConnectKeepsTheProjectWithItsMonitor()
        {
            using (var server = new StandIn()) {
                var form = new RootForm();
                form.Show();
                var discovery = Ui.Get<CtrlDiscovery>(form, "discovery");
                Assert.Equal(("127.0.0.1", 4840m), (Ui.Get<TextBox>(discovery, "txtAddress").Text, Ui.Get<NumericUpDown>(discovery, "numPort").Value));
                WatchProject raised = null;
                discovery.Discover += (s, e) => raised = e.Project;

                Ui.Get<NumericUpDown>(discovery, "numPort").Value = server.Port;
                Ui.Get<Button>(discovery, "button1").PerformClick();
                var endpoints = Ui.Get<Dictionary<object, OpcEndpointDescription>>(discovery, "endpoints");
                Assert.Equal(server.Url, endpoints.Values.Single().EndpointUrl);
                // After discovery the single endpoint must already be selected, so button2 can
                // connect without the user picking one.
                Assert.Equal(endpoints.Keys.Single(), Ui.Get<ListBox>(discovery, "listBox").SelectedItem);

                Ui.Get<Button>(discovery, "button2").PerformClick();
                Assert.Equal((server.Url, SecurityMode.None), (raised.Uri, raised.SecurityMode));
                var projects = Ui.Get<Dictionary<WatchProject, ProjectMonitor>>(form, "projects");
                // Connecting must register a monitor for the raised project in the form's
                // projects.
                Assert.NotNull(projects[raised]);
                Assert.Equal("Plant", raised.Nodes.Single().Name);
                form.Close();
            }
        }

        [Fact]
        public void AnAddressWithNoServerGivesAMessage()
        {
            var form = new RootForm();
            form.Show();
            var discovery = Ui.Get<CtrlDiscovery>(form, "discovery");
            // FreePort's listener is already stopped, so nothing answers on this port. Discovery
            // fails, and the connect click that follows must not add a project.
            Ui.Get<NumericUpDown>(discovery, "numPort").Value = StandIn.FreePort();
            Ui.Get<Button>(discovery, "button1").PerformClick();
            Ui.Get<Button>(discovery, "button2").PerformClick();
            Assert.Empty(Ui.Get<ListBox>(discovery, "listBox").Items);
            Assert.NotEmpty(Ui.Get<Label>(discovery, "label1").Text);
            Assert.Empty(Ui.Get<Dictionary<WatchProject, ProjectMonitor>>(form, "projects"));
            form.Close();
        }

        [Fact]
        public void TreeShowsTheServerNodesInOrderWithKindIconsAndKeepsTheSelectionDrawn()
        {
            using (var server = new StandIn()) {
                var form = server.Open();
                var tree = Ui.Get<TreeView>(form, "treeView");
                var plant = tree.Nodes.Cast<TreeNode>().Single();
                // Children are ordered by kind (object, method, file, variable) and then by name,
                // as NodeComparer does.
                Assert.Equal(new[] { "Tank", "Reset", "Log", "Label", "Running", "Serial" }, plant.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { 3, 2, 5, 0, 0, 0 }, plant.Nodes.Cast<TreeNode>().Select(n => n.ImageIndex));
                Assert.Equal(1, StandIn.Find(tree.Nodes, "Levels").ImageIndex);
                Assert.Equal(new[] { "Counter", "Reason" }, StandIn.Find(tree.Nodes, "Reset").Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(TreeViewDrawMode.OwnerDrawText, tree.DrawMode);
                // The handler is called directly with built event args, so the test needs no real
                // paint cycle.
                Assert.NotNull(RootForm.TreeNodeDrawing.DrawNodeHandler);

                // unfocused: the selected node is drawn by the handler, the others by default
                tree.SelectedNode = plant;
                using (var bitmap = new Bitmap(200, 20))
                using (var graphics = Graphics.FromImage(bitmap)) {
                    var selected = new DrawTreeNodeEventArgs(graphics, plant, new Rectangle(0, 0, 200, 20), TreeNodeStates.Selected);
                    var other = new DrawTreeNodeEventArgs(graphics, plant.Nodes[0], new Rectangle(0, 0, 200, 20), 0);
                    RootForm.TreeNodeDrawing.DrawNodeHandler(tree, selected);
                    RootForm.TreeNodeDrawing.DrawNodeHandler(tree, other);
                    // The selected node is painted by the handler (DrawDefault false); the other
                    // falls back to default drawing.
                    Assert.Equal((false, true), (selected.DrawDefault, other.DrawDefault));
                }
                form.Close();
            }
        }

        [Fact]
        public void SelectingANodeShowsItInThePropertyGridAndBothHistoryControls()
        {
            using (var server = new StandIn()) {
                var form = server.Open();
                var tree = Ui.Get<TreeView>(form, "treeView");
                tree.SelectedNode = StandIn.Find(tree.Nodes, "Log");
                var node = (WatchNode)tree.SelectedNode.Tag;
                Assert.Same(node, Ui.Get<PropertyGrid>(form, "propertyGrid").SelectedObject);
                Assert.Same(node, Ui.Get<CtrlHistory>(form, "history").Node);
                Assert.Same(node, Ui.Get<CtrlHistoryFilter>(form, "historyFilter").Node);
                Assert.Equal("Started\n", Ui.Get<TextBox>(Ui.Get<CtrlHistory>(form, "history"), "textBox").Text);
                form.Close();
            }
        }

        [Fact]
        public void EditedValuesAreWrittenToTheServer()
        {
            using (var server = new StandIn()) {
                var form = server.Open();
                var tree = Ui.Get<TreeView>(form, "treeView");
                WatchNode Node(string name) => (WatchNode)StandIn.Find(tree.Nodes, name).Tag;
                // Setting through the TypeDescriptor goes the way the PropertyGrid does, so the
                // string "23.5" must be converted to the node's Double type.
                TypeDescriptor.GetProperties(typeof(WatchNode))["Value"].SetValue(Node("Setpoint"), "23.5");
                // Label is a ByteString, so this text reaches the server as UTF-8 bytes (see the
                // read below).
                Node("Label").Value = "Tank south";
                // Writing element 1 sends index "1", and the server replaces only that item of its
                // ';'-joined array. Items 0 and 2 stay 10 and 30.
                Node("Levels").Nodes[1].Value = "99";
                // Serial has no write access. The refusal must leave the server's value at
                // SN-0042.
                Assert.Equal(StringTable.GetString(10352), Assert.Throws<Exception>(() => Node("Serial").Value = "SN-1").Message);
                form.Close();

                // A separate client reads the values back, so the checks prove the server stored
                // them.
                using (var client = new OpcClient(server.Url)) {
                    client.Connect();
                    object Read(string id) => client.ReadNode(id).Attribute(OpcAttribute.Value).Value.Value;
                    Assert.Equal(23.5, Read("Plant.Tank.Setpoint"));
                    Assert.Equal("Tank south", System.Text.Encoding.UTF8.GetString((byte[])Read("Plant.Label")));
                    Assert.Equal(new[] { 10, 99, 30 }, Read("Plant.Tank.Levels"));
                    Assert.Equal("SN-0042", Read("Plant.Serial"));
                }
            }
        }

        [Fact]
        public void TextWithLineBreaksAndTheProtocolsSeparatorsReachesTheServerWhole()
        {
            var nodes = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".txt");
            // Fields are id|parent|class|name|description|type|access|historizing|value. Mode is
            // type 12 (String), access 3 (read and write), starting as "auto".
            System.IO.File.WriteAllText(nodes, "Plant||Object|Plant|||||\nPlant.Mode|Plant|Variable|Mode|Operating mode|12|3|0|auto\n");
            // This holds CR LF, '|', ';' and a literal "%3B". The last must come back as "%3B",
            // not ';', which holds only if '%' is escaped first.
            const string text = "first line\r\nsecond | line; 100%3B";
            using (var server = new StandIn(nodes)) {
                var form = server.Open();
                var mode = (WatchNode)StandIn.Find(Ui.Get<TreeView>(form, "treeView").Nodes, "Mode").Tag;
                TypeDescriptor.GetProperties(typeof(WatchNode))["Value"].SetValue(mode, text);
                using (var client = new OpcClient(server.Url)) {
                    client.Connect();
                    Assert.Equal(text, client.ReadNode("Plant.Mode").Attribute(OpcAttribute.Value).Value.Value);
                }
                form.Close();
            }
        }

        [Fact]
        public void MonitorShowsServerChangesUntilStopped()
        {
            using (var server = new StandIn())
            using (var other = new OpcClient(server.Url)) {
                var form = server.Open();
                other.Connect();
                var setpoint = (WatchNode)StandIn.Find(Ui.Get<TreeView>(form, "treeView").Nodes, "Setpoint").Tag;
                Ui.Get<TabControl>(form, "tabControl").SelectedIndex = 2;
                var rows = Ui.Get<DataGridView>(form, "dataGridViewProject").Rows.Cast<DataGridViewRow>();
                // The change comes from a second client, so the form can only learn of it through
                // its monitor.
                other.WriteNode("Plant.Tank.Setpoint", "", 30.5);
                // Pump gives up after 5 s without failing; the assertion after it reports a missed
                // update.
                Ui.Pump(() => 30.5.Equals(setpoint.RawValue));
                Assert.Equal(30.5, setpoint.Value);
                // The project grid row bound to the same node must show the new value too.
                Assert.Contains(rows, r => r.DataBoundItem == setpoint && 30.5.Equals(r.Cells["Value"].Value));
                var levels = (WatchNode)StandIn.Find(Ui.Get<TreeView>(form, "treeView").Nodes, "Levels").Tag;
                other.WriteNode("Plant.Tank.Levels", "2", 33);
                Ui.Pump(() => 33.Equals(levels.Nodes[2].RawValue));
                Assert.Equal(33, levels.Nodes[2].RawValue); // array elements follow too

                var monitor = Ui.Get<Dictionary<WatchProject, ProjectMonitor>>(form, "projects").Values.Single();
                monitor.StopMonitoring();
                other.WriteNode("Plant.Tank.Setpoint", "", 31.5);
                // The condition is never met, so this always waits the full second. That gives a
                // monitor still running time to pick up the write.
                Ui.Pump(() => false, 1000);
                Assert.Equal(30.5, setpoint.RawValue);
                form.Close();
            }
        }

        [Fact]
        public void HistoryFilterReadsTheStoredSamples()
        {
            using (var server = new StandIn()) {
                var form = server.Open();
                var tree = Ui.Get<TreeView>(form, "treeView");
                tree.SelectedNode = StandIn.Find(tree.Nodes, "Temperature");
                var filter = Ui.Get<CtrlHistoryFilter>(form, "historyFilter");
                Ui.Get<TabControl>(form, "tabControl").SelectedIndex = 1;
                Assert.True(Ui.Get<Panel>(filter, "grpDate").Visible);
                Ui.Get<CheckBox>(filter, "checkBox1").Checked = true;
                Ui.Get<DateTimePicker>(filter, "dtFrom").Value = new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc).ToLocalTime();
                Ui.Get<NumericUpDown>(filter, "nudLimit").Value = 2;
                Ui.Get<Button>(filter, "button1").PerformClick();

                var rows = Ui.Get<DataGridView>(filter, "dataGridView").Rows.Cast<DataGridViewRow>();
                Assert.Equal(new object[] { 20.25, 21.0 }, rows.Select(r => r.Cells[1].Value));
                Assert.Equal(new DateTime(2026, 12, 1, 9, 0, 0, DateTimeKind.Utc), rows.First().Cells[0].Value);
                var view = Ui.Get<CtrlHistory>(form, "history");
                Assert.Equal("2026-12-01T09:00:00.0000000Z 20.25\r\n2026-12-01T10:00:00.0000000Z 21".Replace("\r\n", Environment.NewLine), Ui.Get<TextBox>(view, "textBox").Text);
                form.Close();
            }
        }

        [Fact]
        public void ClosingTheWindowStopsEveryMonitorAndTheServerSeesTheClientGo()
        {
            using (var server = new StandIn()) {
                var form = server.Open();
                // Open makes two connections: discovery's, which closes, and the project's. The
                // first "client gone" is therefore the discovery's.
                Ui.Pump(() => server.Count("client gone") == 1); // the discovery's connection
                Assert.Equal(2, server.Count("client connected"));
                form.Close();
                // Closing the form must drop the project's connection, making the second "client
                // gone".
                Ui.Pump(() => server.Count("client gone") == 2);
                Assert.Equal(2, server.Count("client gone"));
            }
        }
    }
}
