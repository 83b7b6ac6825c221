using System;
using System.Windows.Forms;

namespace Annotations
{
    public sealed partial class CtrlHistoryFilter
    {
        /// <summary>Raised by the Read button: the handler fills the node's History, which the grid then lists.</summary>
        public event EventHandler<NodeEventArgs> HistoryRequested;

        private void InitializeComponent()
        {
            grpDate = new Panel();
            checkBox1 = new CheckBox();
            dtFrom = new DateTimePicker();
            checkBox2 = new CheckBox();
            dtTo = new DateTimePicker();
            nudLimit = new NumericUpDown();
            button1 = new Button();
            dataGridView = new DataGridView();

            checkBox1.Text = "From";
            checkBox1.SetBounds(4, 6, 60, 20);
            checkBox1.CheckedChanged += (s, e) => { if (node != null) node.UseHistoryStartDate = checkBox1.Checked; };
            dtFrom.Format = dtTo.Format = DateTimePickerFormat.Custom;
            dtFrom.CustomFormat = dtTo.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            dtFrom.SetBounds(66, 4, 160, 22);
            dtFrom.ValueChanged += (s, e) => { if (node != null) node.HistoryStartDate = dtFrom.Value; };
            checkBox2.Text = "To";
            checkBox2.SetBounds(236, 6, 50, 20);
            checkBox2.CheckedChanged += (s, e) => { if (node != null) node.UseHistoryEndDate = checkBox2.Checked; };
            dtTo.SetBounds(288, 4, 160, 22);
            dtTo.ValueChanged += (s, e) => { if (node != null) node.HistoryEndDate = dtTo.Value; };
            nudLimit.Maximum = 100000;
            nudLimit.SetBounds(66, 32, 80, 22);
            nudLimit.ValueChanged += (s, e) => { if (node != null) node.HistoryLimit = (int)nudLimit.Value; };
            button1.Text = "Read";
            button1.SetBounds(156, 31, 70, 24);
            button1.Click += (s, e) => {
                HistoryRequested?.Invoke(this, new NodeEventArgs(node));
                UpdateView();
            };
            grpDate.Controls.AddRange(new Control[] { checkBox1, dtFrom, checkBox2, dtTo, nudLimit, button1 });
            grpDate.Dock = DockStyle.Top;
            grpDate.Height = 60;
            dataGridView.Columns.Add("time", "Time");
            dataGridView.Columns.Add("value", "Value");
            dataGridView.Columns.Add("status", "Status");
            dataGridView.ReadOnly = true;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.Dock = DockStyle.Fill;

            Controls.Add(dataGridView);
            Controls.Add(grpDate);
        }

        /// <summary>Shows the node's history window, limit, switches and read samples; the filter only for a node with history.</summary>
        private void UpdateView()
        {
            grpDate.Visible = node != null && node.HasHistory;
            dataGridView.Rows.Clear();
            if (node == null) {
                return;
            }
            dtFrom.Value = node.HistoryStartDate;
            dtTo.Value = node.HistoryEndDate;
            checkBox1.Checked = node.UseHistoryStartDate;
            checkBox2.Checked = node.UseHistoryEndDate;
            nudLimit.Value = node.HistoryLimit;
            foreach (var sample in node.History) {
                dataGridView.Rows.Add(sample.Timestamp, sample.Value, sample.Status);
            }
        }
    }
}
