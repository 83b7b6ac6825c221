/*
 * A user control for one WatchNode's history read settings and for the samples read back. Each
 * date picker, checkbox and the limit box writes straight into the node as it changes. UpdateView
 * copies the node's settings into the controls and lists its History in the grid. The Read button
 * raises HistoryRequested and then redraws, so the handler must have filled History before
 * returning for the new samples to appear.
 */
using System;
using System.Windows.Forms;

namespace Annotations
{
	public sealed partial class CtrlHistoryFilter : System.Windows.Forms.UserControl
	{
		private WatchNode node;
		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel;
		private CheckBox checkBox1;
		private CheckBox checkBox2;
		private DateTimePicker dtFrom;
		private DateTimePicker dtTo;
		private NumericUpDown nudLimit;
		private Button button1;
		private DataGridView dataGridView;
		private Panel grpDate;
		private TextBox textBox;
		private PictureBox pictureBox;
		private Label label;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
		private Button button2;

		/// <summary>Raised by the Read button: the handler fills the node's History, which the grid then lists.</summary>
		public event EventHandler<NodeEventArgs> HistoryRequested;

		public CtrlHistoryFilter()
		{
			InitializeComponent();

			var now = DateTime.Now;

			// The defaults cover the seven days up to now. They are replaced by the node's own
			// window once a node is set.
			dtFrom.Value = now.Subtract(TimeSpan.FromDays(7.0));
			dtTo.Value = now;

			nudLimit.Value = new decimal(ConstantTable.GetInt(3236));
			grpDate.Visible = ConstantTable.GetInt(3240) != 0;
		}

		public WatchNode Node {
			get {
				return node;
			}
			set {
				if (node != value) {
					node = value;
					UpdateView();
				}
			}
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			if (node != null) node.UseHistoryStartDate = checkBox1.Checked;
		}

		private void dtFrom_ValueChanged(object sender, EventArgs e)
		{
			if (node != null) node.HistoryStartDate = dtFrom.Value;
		}

		private void checkBox2_CheckedChanged(object sender, EventArgs e)
		{
			if (node != null) node.UseHistoryEndDate = checkBox2.Checked;
		}

		private void dtTo_ValueChanged(object sender, EventArgs e)
		{
			if (node != null) node.HistoryEndDate = dtTo.Value;
		}

		private void nudLimit_ValueChanged(object sender, EventArgs e)
		{
			if (node != null) node.HistoryLimit = (int)nudLimit.Value;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// node may still be null here, in which case the handler receives a NodeEventArgs
			// whose Node is null.
			HistoryRequested?.Invoke(this, new NodeEventArgs(node));
			UpdateView();
		}

		/// <summary>Shows the node's history window, limit, switches and read samples; the filter only for a node with history.</summary>
		private void UpdateView()
		{
			grpDate.Visible = node != null && node.HasHistory;
			// Rows are cleared before the null check, so an unset node leaves an empty grid.
			dataGridView.Rows.Clear();
			if (node == null) {
				return;
			}
			// These assignments raise the controls' change handlers, which write the same values
			// back into the node. The node's dates and limit must lie within the controls' allowed
			// ranges, because DateTimePicker and NumericUpDown throw on values outside them.
			dtFrom.Value = node.HistoryStartDate;
			dtTo.Value = node.HistoryEndDate;
			checkBox1.Checked = node.UseHistoryStartDate;
			checkBox2.Checked = node.UseHistoryEndDate;
			nudLimit.Value = node.HistoryLimit;
			// Each sample fills one row with its timestamp, value and status, in the grid's column
			// order.
			foreach (var sample in node.History) {
				dataGridView.Rows.Add(sample.Timestamp, sample.Value, sample.Status);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
