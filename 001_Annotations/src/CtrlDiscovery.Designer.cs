using System.Windows.Forms;

namespace Annotations
{
    public sealed partial class CtrlDiscovery
    {
        private void InitializeComponent()
        {
            txtAddress = new TextBox();
            numPort = new NumericUpDown();
            button1 = new Button();
            listBox = new ListBox();
            button2 = new Button();
            label1 = new Label();

            txtAddress.SetBounds(8, 8, 160, 22);
            numPort.Maximum = 65535;
            numPort.SetBounds(174, 8, 70, 22);
            button1.Text = "Discover";
            button1.SetBounds(250, 7, 80, 24);
            button1.Click += button1_Click;
            listBox.SetBounds(8, 36, 322, 60);
            button2.Text = "Connect";
            button2.SetBounds(8, 100, 80, 24);
            button2.Click += button2_Click;
            label1.SetBounds(94, 104, 236, 20);

            Controls.AddRange(new Control[] { txtAddress, numPort, button1, listBox, button2, label1 });
            Height = 132;
        }
    }
}
