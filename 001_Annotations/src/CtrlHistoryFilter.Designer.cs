using System.Windows.Forms;

namespace Annotations
{
    public sealed partial class CtrlHistoryFilter
    {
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
            checkBox1.CheckedChanged += checkBox1_CheckedChanged;
            dtFrom.Format = dtTo.Format = DateTimePickerFormat.Custom;
            dtFrom.CustomFormat = dtTo.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            dtFrom.SetBounds(66, 4, 160, 22);
            dtFrom.ValueChanged += dtFrom_ValueChanged;
            checkBox2.Text = "To";
            checkBox2.SetBounds(236, 6, 50, 20);
            checkBox2.CheckedChanged += checkBox2_CheckedChanged;
            dtTo.SetBounds(288, 4, 160, 22);
            dtTo.ValueChanged += dtTo_ValueChanged;
            nudLimit.Maximum = 100000;
            nudLimit.SetBounds(66, 32, 80, 22);
            nudLimit.ValueChanged += nudLimit_ValueChanged;
            button1.Text = "Read";
            button1.SetBounds(156, 31, 70, 24);
            button1.Click += button1_Click;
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
    }
}
