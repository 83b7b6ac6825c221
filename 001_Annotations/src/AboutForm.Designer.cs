using System.Drawing;
using System.Windows.Forms;

namespace Annotations
{
    internal sealed partial class AboutForm
    {
        private void InitializeComponent()
        {
            labelProductName = new Label();
            labelVersion = new Label();
            labelCopyright = new Label();
            labelCompanyName = new Label();
            textBoxDescription = new TextBox();
            okButton = new Button();

            var top = 12;
            foreach (var label in new[] { labelProductName, labelVersion, labelCopyright, labelCompanyName }) {
                label.SetBounds(12, top, 360, 20);
                top += 26;
            }
            textBoxDescription.Multiline = true;
            textBoxDescription.ReadOnly = true;
            textBoxDescription.SetBounds(12, 118, 360, 80);
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(297, 208, 75, 24);

            Controls.AddRange(new Control[] { labelProductName, labelVersion, labelCopyright, labelCompanyName, textBoxDescription, okButton });
            AcceptButton = okButton;
            ClientSize = new Size(384, 244);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
