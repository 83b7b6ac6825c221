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

		/// <summary>
		/// Defaults the date range to the last seven days ending now.
		/// </summary>
		public CtrlHistoryFilter()
		{
			InitializeComponent();

			var now = DateTime.Now;

			dtFrom.Value = now.Subtract(TimeSpan.FromDays(7.0));
			dtTo.Value = now;

			nudLimit.Value = new decimal(ConstantTable.pz(3236));
			// Visibility of the date group is driven by a table value, treated as a flag.
			grpDate.Visible = ConstantTable.pz(3240) != 0;
		}

		public WatchNode Node {
			get {
				return node;
			}
			// Reference comparison: only a different instance triggers UpdateView.
			set {
				if ((object)node != (object)value) {
					node = value;
					UpdateView();
				}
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
