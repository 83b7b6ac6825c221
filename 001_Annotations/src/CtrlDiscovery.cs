/*
 * A user control that asks an OPC UA server for its endpoints and hands the chosen one on. button1
 * builds an opc.tcp URI from the address box and the port. It lists each endpoint by its text and
 * keeps a map from that text back to the description. button2 copies the selected endpoint's URL
 * and security mode into the pending project and raises Discover with it. It then starts a fresh
 * project, so the one handed out is not changed later.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Opc.UaFx;
using Opc.UaFx.Client;
using OpcWatch;

namespace Annotations
{
	public sealed partial class CtrlDiscovery : System.Windows.Forms.UserControl
	{
		private Dictionary<object, OpcEndpointDescription> endpoints;
		private WatchProject project;
		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel;
		private ToolStrip toolStrip;
		private ToolStripButton toolStripButton1;
		private ToolStripButton toolStripButton2;
		private ToolStripProgressBar progressBar;
		private Label label1;
		private Panel panel1;
		private NumericUpDown numPort;
		private TextBox txtAddress;
		private Label label2;
		private Label label3;
		private Label label4;
		private Panel panel2;
		private ComboBox comboBox;
		private Label label5;
		private Label label6;
		private Panel panel3;
		private TextBox textBox1;
		private Label label7;
		private TextBox textBox2;
		private Label label8;
		private Panel panel4;
		private TextBox textBox3;
		private Label label9;
		private Panel panel5;
		private Label label10;
		private Button button1;
		private ListBox listBox;
		private ToolStripButton toolStripButton3;
		private Button button2;

		public CtrlDiscovery()
		{
			InitializeComponent();
			// The key is the endpoint's ToString text, which is also the list item. Two endpoints
			// with equal text both appear in the list, but the map keeps only the last.
			endpoints = new Dictionary<object, OpcEndpointDescription>();
			project = new WatchProject();

			// The address and port boxes start from the host and port of a new project's Uri.
			txtAddress.Text = new Uri(project.Uri).Host;
			numPort.Value = new Uri(project.Uri).Port;
		}


		public event EventHandler<DiscoveryEventArgs> Discover;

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
				// Selects the last endpoint. When none is found the index becomes -1, which clears
				// the selection.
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
			// The enum cast carries the numeric value over unchanged.
			project.SecurityMode = (SecurityMode)endpoint.SecurityMode;
			Discover?.Invoke(this, new DiscoveryEventArgs(project));
			// A new project replaces the one just handed to Discover's subscribers, so later
			// clicks do not alter theirs.
			project = new WatchProject();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
