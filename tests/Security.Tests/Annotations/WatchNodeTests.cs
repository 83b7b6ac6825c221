using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Annotations;
using Opc.UaFx;
using Xunit;

namespace Security.Tests.Annotations
{
    public class WatchNodeTests
    {
        [Fact]
        public void PropertyGridShowsTheNodeWithTypeLabels()
        {
            // Type 6 is the OPC UA id for Int32, which the Type label asserts below.
            var node = Ui.Variable("Speed", 6, 42, OpcAccessLevel.CurrentRead | OpcAccessLevel.HistoryRead, history: true);
            var form = new Form();
            var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = node };
            form.Controls.Add(grid);
            form.Show();
            Application.DoEvents();
            var root = grid.SelectedGridItem;
            while (root.Parent != null) {
                root = root.Parent;
            }
            // Properties sit one level down under their categories. Labels must be unique or
            // ToDictionary throws.
            var items = root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).ToDictionary(i => i.Label);
            form.Close();

            Assert.Equal(new[] { "AccessLevel", "Description", "HasHistory", "Image", "Name", "Status", "StatusDescription", "Type", "Value" }, items.Keys.OrderBy(k => k));
            Assert.Equal("Speed", items["Name"].Value);
            Assert.Equal(42, items["Value"].Value);
            Assert.True(items["Value"].PropertyDescriptor.Converter.CanConvertFrom(typeof(string))); // editable in the grid
            Assert.Equal(true, items["Status"].Value);
            Assert.Equal(true, items["HasHistory"].Value);
            Assert.Equal("Speed description", items["Description"].Value);
            var type = items["Type"].PropertyDescriptor.Converter;
            Assert.IsType<EnumStringConverter<VariantType>>(type);
            Assert.Equal("Int32", type.ConvertToString(items["Type"].Value));
            Assert.Equal(VariantType.ByteString, type.ConvertFromString("ByteString"));
        }

        [Fact]
        public void ByteStringReadsAsUtf8AndTakesTextAsBytes()
        {
            // Type 15 is ByteString. The non-ASCII text shows the bytes are read as UTF-8.
            var node = Ui.Variable("Label", 15, Encoding.UTF8.GetBytes("grüß"), OpcAccessLevel.CurrentReadOrWrite);
            Assert.Equal("grüß", node.Value);
            Assert.Empty(node.Nodes); // the bytes are not expanded like an array
            node.Value = "neu";
            Assert.Equal(Encoding.UTF8.GetBytes("neu"), node.RawValue);
        }

        [Fact]
        public void ArrayExpandsIntoIndexedChildren()
        {
            var node = Ui.Variable("Levels", 6, new[] { 10, 20, 30 }, OpcAccessLevel.CurrentReadOrWrite);
            Assert.Equal(1, node.Image.Tag); // the array icon
            Assert.Equal(3, node.Nodes.Count);
            var second = node.Nodes[1];
            // The element name is the parent's name, a table string, the index, then another table
            // string.
            Assert.Equal("Levels" + StringTable.GetString(10385) + 1 + StringTable.GetString(10390), second.Name);
            Assert.Equal(new[] { 1 }, second.Indexes.Values);
            Assert.Equal(20, second.RawValue);
            // Elements share the parent's server node, so a write targets that node with an index.
            Assert.Same(node.Node, second.Node);
            Assert.Equal(VariantType.Int32, second.Type);
            Assert.Equal(node.AccessLevel, second.AccessLevel);
        }

        [Fact]
        public void ArrayElementsShowTheStatusOfTheirParent()
        {
            var node = Ui.Variable("Levels", 6, new[] { 10, 20, 30 }, OpcAccessLevel.CurrentReadOrWrite);
            Assert.True(node.Status);
            Assert.All(node.Nodes, element => Assert.True(element.Status));
        }

        [Fact]
        public void ValueIsRefusedWithoutWriteAccess()
        {
            // Without the CurrentWrite bit the setter must throw.
            var node = Ui.Variable("Serial", 12, "SN-1", OpcAccessLevel.CurrentRead | OpcAccessLevel.HistoryRead);
            Assert.Equal(StringTable.GetString(10352), Assert.Throws<Exception>(() => node.Value = "SN-2").Message);
            Assert.Equal("SN-1", node.Value);
        }

        [Theory]
        [InlineData(OpcAccessLevel.CurrentWrite, 6, "42", 42)]
        [InlineData(OpcAccessLevel.CurrentReadOrWrite, 11, "2.5", 2.5)]
        public void ValueIsConvertedToTheNodeTypeWhenWritable(OpcAccessLevel access, int dataType, string entered, object expected)
        {
            // The cases show that CurrentWrite alone, without read access, is enough to write.
            var node = Ui.Variable("Setpoint", dataType, null, access);
            var changed = new List<string>();
            node.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            TypeDescriptor.GetProperties(node)["Value"].SetValue(node, entered);
            Assert.Equal(expected, node.RawValue);
            // Exactly one PropertyChanged is raised per write.
            Assert.Equal(new[] { StringTable.GetString(5109) }, changed);
        }

        [Fact]
        public void NodeKindsAndArgumentsComeFromTheServerNode()
        {
            // The argument's default value 5 becomes the child's Value.
            var method = Ui.Node("Reset", OpcNodeClass.Method, new OpcArgumentInfo("Counter", 6, 5, "Counter to reset"));
            Assert.Equal(VariantType.Method, method.Type);
            var argument = method.Nodes.Single();
            Assert.Equal(("Counter", "Counter to reset", VariantType.Int32, (object)5, true),
                (argument.Name, argument.Description, argument.Type, argument.Value, argument.Status));
            Assert.Same(method, argument.Parent);
            Assert.Equal(VariantType.Object, Ui.Node("Plant", OpcNodeClass.Object).Type);
            Assert.Equal(VariantType.File, Ui.Node("Log", OpcNodeClass.File).Type);
        }

        [Fact]
        public void NodeComparerOrdersByKindThenName()
        {
            // Access level 0 is enough here; only kind and name affect the order.
            var nodes = new List<WatchNode> {
                Ui.Variable("b", 6, 1, 0), Ui.Node("Log", OpcNodeClass.File), Ui.Node("Run", OpcNodeClass.Method),
                Ui.Variable("a", 12, "x", 0), Ui.Node("Zone", OpcNodeClass.Object), Ui.Node("Area", OpcNodeClass.Object)
            };
            nodes.Sort(new NodeComparer());
            Assert.Equal(new[] { "Area", "Zone", "Run", "Log", "a", "b" }, nodes.Select(n => n.Name));
            var comparer = new NodeComparer();
            Assert.Equal(0, comparer.Compare(nodes[0], nodes[0]));
            // A sum of 0 means null against a node and a node against null give opposite results,
            // or both 0.
            Assert.Equal(0, comparer.Compare(null, nodes[0]) + comparer.Compare(nodes[0], null));
        }

        [Fact]
        public void NodeListEventArgsHandsItsListToTheSubscriber()
        {
            var list = new List<WatchNode> { Ui.Node("Plant", OpcNodeClass.Object) };
            Assert.Same(list, new NodeListEventArgs(list).Nodes);
        }

        [Fact]
        public void GetAttributesYieldsAMembersAttributes()
        {
            var field = typeof(StringEncoding).GetField("Hex");
            Assert.Equal("Hex", ((EnumLabelAttribute)field.GetAttributes(false).Single()).Label);
            Assert.Equal("Hex", field.GetAttributes<EnumLabelAttribute>(false).Single().Label);
            Assert.Empty(field.GetAttributes<ObsoleteAttribute>(false));
            var none = AttributeEnumerators.GetAttributes(null, false); // an iterator: it throws when enumerated
            Assert.Throws<ArgumentNullException>(() => none.ToList());
        }
    }
}
