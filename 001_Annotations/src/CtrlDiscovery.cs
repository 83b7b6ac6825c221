using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Opc.UaFx;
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

		/// <summary>
		/// Builds the endpoint map and a fresh project, then seeds the address and port fields from
		/// the host and port of the project's URI.
		/// </summary>
		public CtrlDiscovery()
		{
			InitializeComponent();
			// Keys are kept as plain objects so any list item can map to its endpoint description.
			endpoints = new Dictionary<object, OpcEndpointDescription>();
			project = new WatchProject();

			txtAddress.Text = new Uri(InstanceHolder60.afy(project)).Host;
			numPort.Value = new Uri(InstanceHolder60.afy(project)).Port;
		}


		/// <summary>
		/// Raised with the chosen project once discovery completes.
		/// </summary>
		public event EventHandler<DiscoveryEventArgs> Discover;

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
