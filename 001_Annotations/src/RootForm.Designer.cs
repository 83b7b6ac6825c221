using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Annotations
{
    public sealed partial class RootForm
    {
        private void InitializeComponent()
        {
            components = new Container();
            toolStrip = new ToolStrip();
            toolStripButton11 = new ToolStripButton("About");
            var statusStrip = new StatusStrip();
            statusLabel = new ToolStripStatusLabel();
            splitContainer = new SplitContainer();
            discovery = new CtrlDiscovery();
            treeView = new TreeView();
            imageList = new ImageList(components);
            splitContainer2 = new SplitContainer();
            propertyGrid = new PropertyGrid();
            tabControl = new TabControl();
            tabPage1 = new TabPage("History");
            tabPage2 = new TabPage("History filter");
            tabPage3 = new TabPage("Watch list");
            history = new CtrlHistory();
            historyFilter = new CtrlHistoryFilter();
            dataGridViewProject = new DataGridView();
            bsProject = new BindingSource(components);

            toolStrip.Items.Add(toolStripButton11);
            toolStripButton11.Click += toolStripButton11_Click;
            statusStrip.Items.Add(statusLabel);
            // Icons in the order of the Tags WatchNode.Image gives them (ConstantTable 5920-5960).
            imageList.Images.AddRange(new[] { Icons.Default(), Icons.Array(), Icons.Method(),
                Icons.Object(), Icons.Source(), Icons.File() });
            treeView.ImageList = imageList;
            treeView.Dock = DockStyle.Fill;
            treeView.AfterSelect += treeView_AfterSelect;
            discovery.Dock = DockStyle.Top;
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.Size = new Size(1000, 650);
            splitContainer.SplitterDistance = 360;
            splitContainer.Panel1.Controls.Add(treeView);
            splitContainer.Panel1.Controls.Add(discovery);
            splitContainer.Panel2.Controls.Add(splitContainer2);
            splitContainer2.Dock = DockStyle.Fill;
            splitContainer2.Orientation = Orientation.Horizontal;
            splitContainer2.Size = new Size(636, 650);
            splitContainer2.SplitterDistance = 360;
            splitContainer2.Panel1.Controls.Add(propertyGrid);
            splitContainer2.Panel2.Controls.Add(tabControl);
            propertyGrid.Dock = DockStyle.Fill;
            tabControl.Dock = DockStyle.Fill;
            tabControl.TabPages.AddRange(new[] { tabPage1, tabPage2, tabPage3 });
            history.Dock = DockStyle.Fill;
            tabPage1.Controls.Add(history);
            historyFilter.Dock = DockStyle.Fill;
            tabPage2.Controls.Add(historyFilter);
            dataGridViewProject.Dock = DockStyle.Fill;
            dataGridViewProject.ReadOnly = true;
            dataGridViewProject.AllowUserToAddRows = false;
            dataGridViewProject.DataSource = bsProject;
            tabPage3.Controls.Add(dataGridViewProject);

            ClientSize = new Size(1000, 700);
            Controls.Add(splitContainer);
            Controls.Add(toolStrip);
            Controls.Add(statusStrip);
            Text = "OPC Node Watch";
        }
    }
}
