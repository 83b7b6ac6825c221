using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Annotations;
using Opc.UaFx;
using Xunit;

namespace Security.Tests.Annotations
{
    public class HistoryControlTests
    {
        [Fact]
        public void HistoryViewShowsTheNodeDataAsTextOrHex()
        {
            var view = new CtrlHistory();
            var combo = Ui.Get<ToolStripComboBox>(view, "tsbCombo");
            var text = Ui.Get<TextBox>(view, "textBox");
            Assert.Equal(new[] { "Text", "Hex" }, combo.Items.Cast<object>().Select(i => i.ToString()));
            Assert.Equal("Text", combo.SelectedItem.ToString());

            var node = Ui.Node("Log", OpcNodeClass.File);
            // The bytes of "AB\n" are 0x41, 0x42 and 0x0A, which is why the Hex view below must
            // read "41 42 0A".
            node.FileData = Encoding.UTF8.GetBytes("AB\n");
            view.Node = node;
            Assert.Equal("AB\n", text.Text);
            // Index 1 is "Hex" in the item list asserted above. The choice is stored on the node
            // as FileViewMode, not only in the combo.
            combo.SelectedIndex = 1;
            Assert.Equal(StringEncoding.Hex, node.FileViewMode);
            Assert.Equal("41 42 0A", text.Text);

            // Data type 11 is the OPC UA built-in id for Double, which matches the 1.5 value.
            var other = Ui.Variable("Temperature", 11, 1.5, OpcAccessLevel.CurrentRead);
            other.History.Add(new OpcHistoryValue(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), 20.5, "Good"));
            view.Node = other;
            Assert.Equal("Text", combo.SelectedItem.ToString()); // each node keeps its own encoding
            // Each history line is the timestamp in round-trip ("o") form, a space, then the
            // value.
            Assert.Equal("2026-01-02T03:04:05.0000000Z 20.5", text.Text);
            view.Node = null;
            Assert.Equal("", text.Text);
        }

        [Fact]
        public void HistoryFilterShowsTheWindowAndWritesChangesBack()
        {
            var filter = new CtrlHistoryFilter();
            var form = new Form();
            form.Controls.Add(filter);
            // The form must be shown, because WinForms reports Visible as false for any control
            // whose parent is not shown. Without it grpDate.Visible could never become true.
            form.Show();
            var grpDate = Ui.Get<Panel>(filter, "grpDate");
            var limit = Ui.Get<NumericUpDown>(filter, "nudLimit");
            var from = Ui.Get<DateTimePicker>(filter, "dtFrom");
            var useFrom = Ui.Get<CheckBox>(filter, "checkBox1");
            var useTo = Ui.Get<CheckBox>(filter, "checkBox2");
            Assert.False(grpDate.Visible);

            var node = Ui.Variable("Temperature", 11, 1.5, OpcAccessLevel.CurrentRead | OpcAccessLevel.HistoryRead, history: true);
            var start = new DateTime(2026, 12, 1, 10, 0, 0);
            node.HistoryStartDate = start;
            node.UseHistoryStartDate = true;
            node.HistoryLimit = 7;
            node.History.Add(new OpcHistoryValue(start, 20.5, "Good"));
            filter.Node = node;
            Assert.True(grpDate.Visible);
            // useTo stays false because UseHistoryEndDate was never set on the node.
            Assert.Equal((start, true, false, 7m), (from.Value, useFrom.Checked, useTo.Checked, limit.Value));
            Assert.Equal(1, Ui.Get<DataGridView>(filter, "dataGridView").Rows.Count);

            // The controls write back into the node at once; no button is pressed before the
            // check.
            limit.Value = 9;
            useTo.Checked = true;
            from.Value = start.AddDays(-1);
            Assert.Equal((9, true, start.AddDays(-1), true), (node.HistoryLimit, node.UseHistoryEndDate, node.HistoryStartDate, node.UseHistoryStartDate));

            // A node without history hides the date panel again.
            filter.Node = Ui.Variable("Serial", 12, "SN", OpcAccessLevel.CurrentRead);
            Assert.False(grpDate.Visible);
            form.Close();
        }
    }
}
