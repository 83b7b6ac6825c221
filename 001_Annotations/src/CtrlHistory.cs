using System.Windows.Forms;

namespace Annotations
{
	public sealed partial class CtrlHistory : System.Windows.Forms.UserControl
	{
		private WatchNode node;
		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel;
		private ToolStrip toolStrip;
		private ToolStripButton toolStripButton1;
		private ToolStripSeparator toolStripSeparator;
		private ToolStripLabel toolStripLabel;
		private ToolStripComboBox tsbCombo;
		private TextBox textBox;
		private ToolStripButton toolStripButton2;

		/// <summary>
		/// Fills the encoding combo with every StringEncoding value and preselects one entry.
		/// </summary>
		public CtrlHistory()
		{
			InitializeComponent();

			// add all encodings to combo
			var enums = new EnumBindingList<StringEncoding>();
			foreach (EnumItem<StringEncoding> value in enums) {
				tsbCombo.Items.Add(value);
			}
			tsbCombo.SelectedItem = enums[ConstantTable.pz(2320)];
		}


		/// <summary>
		/// Assigning the same instance is ignored, so the view is only rebuilt when the node
		/// actually changes.
		/// </summary>
		public WatchNode Node {
			get {
				return node;
			}
			set {
				if ((object)node != (object)value) {
					node = value;
					UpdateView();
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
	}
}
