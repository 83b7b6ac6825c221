using System.Drawing;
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
    }
}
