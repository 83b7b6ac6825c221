using System;
using System.Windows.Forms;
using Opc.UaFx;
using Opc.UaFx.Client;
using OpcWatch;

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

        /// <summary>Lists the endpoints the server at the address and port offers; a failure shows its message.</summary>
        private void button1_Click(object sender, EventArgs e)
        {
            listBox.Items.Clear();
            endpoints.Clear();
            label1.Text = string.Empty;
            try {
                foreach (var endpoint in OpcClient.DiscoverEndpoints(new UriBuilder("opc.tcp", txtAddress.Text, (int)numPort.Value).ToString())) {
                    var item = endpoint.ToString();
                    endpoints[item] = endpoint;
                    listBox.Items.Add(item);
                }
                listBox.SelectedIndex = listBox.Items.Count - 1;
            } catch (Exception ex) {
                label1.Text = ex.Message;
            }
        }

        /// <summary>Hands the chosen endpoint on as a project.</summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (listBox.SelectedItem == null) {
                return;
            }
            OpcEndpointDescription endpoint = endpoints[listBox.SelectedItem];
            project.Uri = endpoint.EndpointUrl;
            project.SecurityMode = (SecurityMode)endpoint.SecurityMode;
            Discover?.Invoke(this, new DiscoveryEventArgs(project));
            project = new WatchProject();
        }
    }
}
