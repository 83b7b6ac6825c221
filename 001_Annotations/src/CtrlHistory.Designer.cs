using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Annotations
{
    public sealed partial class CtrlHistory
    {
        private void InitializeComponent()
        {
            toolStrip = new ToolStrip();
            toolStripLabel = new ToolStripLabel("Encoding");
            tsbCombo = new ToolStripComboBox();
            textBox = new TextBox();

            tsbCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            tsbCombo.SelectedIndexChanged += tsbCombo_SelectedIndexChanged;
            toolStrip.Items.AddRange(new ToolStripItem[] { toolStripLabel, tsbCombo });
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Both;
            textBox.Font = new Font(FontFamily.GenericMonospace, 9f);
            textBox.Dock = DockStyle.Fill;

            Controls.Add(textBox);
            Controls.Add(toolStrip);
        }

        /// <summary>Shows the node's data (file content, else its history samples as lines) in its encoding.</summary>
        private void UpdateView()
        {
            if (node == null) {
                textBox.Text = string.Empty;
                return;
            }
            foreach (EnumItem<StringEncoding> item in tsbCombo.Items) {
                if (item.Value == node.FileViewMode) {
                    tsbCombo.SelectedItem = item;
                }
            }
            var data = node.FileData.Length > 0 ? node.FileData
                : Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, node.History.Select(h => $"{h.Timestamp:o} {h.Value}")));
            textBox.Text = node.FileViewMode == StringEncoding.Hex ? BitConverter.ToString(data).Replace('-', ' ') : Encoding.UTF8.GetString(data);
        }

        private void tsbCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (node != null) {
                node.FileViewMode = ((EnumItem<StringEncoding>)tsbCombo.SelectedItem).Value;
                UpdateView();
            }
        }
    }
}
