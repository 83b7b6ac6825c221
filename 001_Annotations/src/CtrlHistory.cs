/*
 * A user control that shows a WatchNode's stored data as text, either decoded as UTF-8 or as hex
 * bytes. Setting Node redraws only when the node actually changes. Choosing an encoding in the
 * combo writes it back to the node's FileViewMode and redraws. The combo is filled from the
 * StringEncoding enum at construction.
 */
using System;
using System.Linq;
using System.Text;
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

		public CtrlHistory()
		{
			InitializeComponent();

			// add all encodings to combo
			var enums = new EnumBindingList<StringEncoding>();
			foreach (EnumItem<StringEncoding> value in enums) {
				tsbCombo.Items.Add(value);
			}
			tsbCombo.SelectedItem = enums[ConstantTable.GetInt(2320)];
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

		/// <summary>Shows the node's data (file content, else its history samples as lines) in its encoding.</summary>
		private void UpdateView()
		{
			if (node == null) {
				textBox.Text = string.Empty;
				return;
			}
			// Selecting a different item here raises SelectedIndexChanged, which writes the same
			// mode back and calls UpdateView again. That nested pass finds the item already
			// selected.
			foreach (EnumItem<StringEncoding> item in tsbCombo.Items) {
				if (item.Value == node.FileViewMode) {
					tsbCombo.SelectedItem = item;
				}
			}
			// File content wins when present. Otherwise each history sample becomes one line: its
			// round-trip ("o") timestamp, a space, then the value.
			var data = node.FileData.Length > 0 ? node.FileData
				: Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, node.History.Select(h => $"{h.Timestamp:o} {h.Value}")));
			// In Hex mode the bytes 0x41, 0x0A become "41 0A". Any other mode decodes the bytes as
			// UTF-8.
			textBox.Text = node.FileViewMode == StringEncoding.Hex ? BitConverter.ToString(data).Replace('-', ' ') : Encoding.UTF8.GetString(data);
		}

		private void tsbCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (node != null) {
				node.FileViewMode = ((EnumItem<StringEncoding>)tsbCombo.SelectedItem).Value;
				UpdateView();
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
