/*
 * The main window, tying discovery, the node tree and the history views together. When discovery
 * raises Discover, a ProjectMonitor connects to the chosen project, is stored and made current,
 * and its node tree is built into treeView. The grid binds to the monitor's watched list.
 * Selecting a tree node feeds it to the property grid and both history controls. A history request
 * is read through the current monitor, and closing the form stops monitoring for each stored
 * project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using OpcWatch;

namespace Annotations
{
	public sealed partial class RootForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds the latest successfully connected project and its monitor. Until the first
		/// connect, Value is null, which historyFilter_HistoryRequested guards against with ?..
		/// </summary>
		protected KeyValuePair<WatchProject, ProjectMonitor> currentProject;
		/// <summary>
		/// Holds all connected monitors, so that OnClosing can stop each one.
		/// </summary>
		protected Dictionary<WatchProject, ProjectMonitor> projects;
		private bool initialized;
		private System.ComponentModel.IContainer components;
		private BindingSource bsProject;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
		private DataGridViewImageColumn dataGridViewImageColumn1;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn11;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn12;
		private ImageList imageList;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn13;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn14;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn15;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn16;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn17;
		private ToolStripButton toolStripButton1;
		private Label label1;
		private Panel panel1;
		private PropertyGrid propertyGrid;
		private ToolStripButton toolStripButton2;
		private ToolStripButton toolStripButton3;
		private ToolStrip toolStrip1;
		private ToolStripButton toolStripButton4;
		private ToolStripButton toolStripButton5;
		private ToolStripButton toolStripButton6;
		private ToolStripButton toolStripButton7;
		private ToolStripButton toolStripButton8;
		private ToolStripLabel toolStripLabel1;
		private ToolStrip toolStrip2;
		private ToolStripLabel toolStripLabel2;
		private ToolStripLabel toolStripLabel3;
		private ToolStripButton toolStripButton9;
		private ToolStripButton toolStripButton10;
		private ToolStripSeparator toolStripSeparator1;
		private System.Diagnostics.EventLog eventLog;
		protected TabControl tabControl;
		protected ToolStrip toolStrip;
		protected ToolStripStatusLabel statusLabel;
		public SplitContainer splitContainer;
		protected TreeView treeView;
		protected TableLayoutPanel tableLayoutPanel1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private TabPage tabPage3;
		protected TableLayoutPanel tableLayoutPanel2;
		protected TableLayoutPanel tableLayoutPanel3;
		protected ToolStripButton toolStripButton11;
		protected ToolStripButton toolStripButton12;
		protected CtrlDiscovery discovery;
		protected ToolStripButton toolStripButton13;
		private ToolStripButton toolStripButton14;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator3;
		private DataGridViewImageColumn dataGridViewImageColumn2;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn18;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn19;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn20;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn21;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn22;
		private DataGridView dataGridViewProject;
		private PictureBox pictureBox;
		private Panel panel2;
		private SplitContainer splitContainer2;
		private CtrlHistory history;
		private CtrlHistoryFilter historyFilter;
		private DataGridViewImageColumn dataGridViewImageColumn3;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn23;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn24;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn25;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn26;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn27;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn28;
		/// <summary>
		/// The lock is taken only around the writes to projects and currentProject in
		/// discovery_OnDiscover.
		/// </summary>
		private readonly object syncRoot = new object();

		public RootForm()
		{
			InitializeComponent();

			projects = new Dictionary<WatchProject, ProjectMonitor>();

			// This call must follow InitializeComponent, because it wires events on treeView and
			// historyFilter, which the designer creates.
			LoadSettings();

			discovery.Discover += discovery_OnDiscover;
		}

		/// <summary>No settings are stored yet; attaches the tree's drawing of an unfocused selection.</summary>
		private void LoadSettings()
		{
			treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
			// The handler is created once and cached in a static field, so every RootForm attaches
			// the same delegate.
			treeView.DrawNode += TreeNodeDrawing.DrawNodeHandler ?? (TreeNodeDrawing.DrawNodeHandler = TreeNodeDrawing.Instance.DrawNode);
			historyFilter.HistoryRequested += historyFilter_HistoryRequested;
			initialized = true;
		}

		/// <summary>Connects the chosen project, shows its nodes and starts watching them.</summary>
		private void discovery_OnDiscover(object sender, DiscoveryEventArgs e)
		{
			var monitor = new ProjectMonitor(e.Project);
			try {
				// A failed connect ends here: the message goes to the status bar and nothing is
				// stored or shown.
				monitor.Connect();
			} catch (Exception ex) {
				statusLabel.Text = ex.Message;
				return;
			}
			lock (syncRoot) {
				projects[e.Project] = monitor;
				currentProject = new KeyValuePair<WatchProject, ProjectMonitor>(e.Project, monitor);
			}
			// BeginInvoke queues the refresh onto the UI thread without waiting for it, so a
			// NodeChanged raised from another thread touches no control directly. The handler is
			// attached before StartMonitoring.
			monitor.NodeChanged += (s, a) => BeginInvoke((Action)(() => {
				propertyGrid.Refresh();
				bsProject.ResetBindings(false);
			}));
			// The tree shows only the newest project. Earlier monitors are not stopped here;
			// OnClosing stops them.
			treeView.Nodes.Clear();
			AddNodes(treeView.Nodes, e.Project.Nodes);
			bsProject.DataSource = monitor.Watched;
			statusLabel.Text = e.Project.Uri;
			// Monitoring starts last, once the handler, tree and binding are in place.
			monitor.StartMonitoring();
		}

		/// <summary>
		/// Recursively mirrors the WatchNode tree into TreeNodes. Each level is sorted with
		/// NodeComparer on a copy, so the project's own lists keep their order. Each TreeNode's Tag
		/// holds its WatchNode, and its image index comes from the int that the node's Image
		/// carries in its Tag.
		/// </summary>
		private static void AddNodes(TreeNodeCollection into, List<WatchNode> nodes)
		{
			var sorted = new List<WatchNode>(nodes);
			sorted.Sort(new NodeComparer());
			foreach (var node in sorted) {
				var item = into.Add(node.Name);
				item.Tag = node;
				item.ImageIndex = item.SelectedImageIndex = (int)node.Image.Tag;
				AddNodes(item.Nodes, node.Nodes);
			}
		}

		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// AddNodes sets Tag on every tree node, so each one carries its WatchNode.
			var node = (WatchNode)e.Node.Tag;
			propertyGrid.SelectedObject = node;
			history.Node = node;
			historyFilter.Node = node;
		}

		private void historyFilter_HistoryRequested(object sender, NodeEventArgs e)
		{
			currentProject.Value?.ReadHistory(e.Node);
			// Setting null first forces the Node setter to redraw, since it skips a value equal to
			// the current one.
			history.Node = null;
			history.Node = e.Node;
		}

		private void toolStripButton11_Click(object sender, EventArgs e)
		{
			// using disposes the modal dialog once ShowDialog returns.
			using (var about = new AboutForm()) {
				about.ShowDialog(this);
			}
		}

		protected event EventHandler<NodeEventArgs> NodeEvent;

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			foreach (ProjectMonitor monitor in projects.Values) {
				if (monitor != null) {
					monitor.StopMonitoring();
				}
			}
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

		/// <summary>
		/// An owner-draw handler that keeps the selected node visible while the tree lacks focus.
		/// It fills the node's bounds with a faint grey, draws a focus rectangle, then draws black
		/// text in the node's font or, if that is unset, the tree's font. Every other case falls
		/// back to default drawing.
		/// </summary>
		[Serializable]
		internal sealed class TreeNodeDrawing
		{
			public static DrawTreeNodeEventHandler DrawNodeHandler;
			public static readonly TreeNodeDrawing Instance = new TreeNodeDrawing();

			public TreeNodeDrawing()
			{
			}

			internal void DrawNode(object sender, DrawTreeNodeEventArgs e)
			{
				if (!e.Node.TreeView.Focused)
				{
					if (e.Node == e.Node.TreeView.SelectedNode)
					{
						Font nodeFont = e.Node.NodeFont;
						if (nodeFont == null)
						{
							nodeFont = e.Node.TreeView.Font;
						}
						// Alpha 16 of 255 gives a light translucent grey over the background.
						SolidBrush solidBrush = new SolidBrush(Color.FromArgb(16, 96, 96, 96));
						e.Graphics.FillRectangle(solidBrush, e.Bounds);
						solidBrush.Dispose();
						ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, SystemColors.HighlightText, SystemColors.Highlight);
						TextRenderer.DrawText(e.Graphics, e.Node.Text, nodeFont, e.Bounds, Color.Black, TextFormatFlags.GlyphOverhangPadding);
						return;
					}
				}
				e.DrawDefault = true;
			}
		}
	}
}
