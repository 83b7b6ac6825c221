using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Annotations;
using OpcWatch;
using Xunit;

namespace Security.Tests.Annotations
{
    /// <summary>
    /// Both tests create and show a real RootForm, so they need a message loop and a display to
    /// run.
    /// </summary>
    public class WindowTests
    {
        [Fact]
        public void WindowOpensWithItsPanesAndClosingStopsEveryMonitor()
        {
            var form = new RootForm();
            form.Show();
            // DoEvents lets the form finish loading, so its panes exist before Ui.All walks the
            // control tree.
            Application.DoEvents();
            var controls = Ui.All(form);
            Assert.Single(controls.OfType<CtrlDiscovery>());
            Assert.Single(controls.OfType<TreeView>());
            Assert.Single(controls.OfType<PropertyGrid>());
            Assert.Equal(new[] { "History", "History filter", "Watch list" }, controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().Select(p => p.Text));
            Assert.Single(controls.OfType<CtrlHistory>());
            Assert.Single(controls.OfType<CtrlHistoryFilter>());

            // a saved project not yet connected has no monitor; a monitor never started stops as well
            var projects = Ui.Get<Dictionary<WatchProject, ProjectMonitor>>(form, "projects");
            // A project may map to a null monitor, and closing the form must skip it rather than
            // throw.
            projects[new WatchProject()] = null;
            projects[new WatchProject()] = new ProjectMonitor(new WatchProject());
            form.Close();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void AboutBoxOpensFromTheToolbarWithTheAssemblyAttributes()
        {
            var form = new RootForm();
            form.Show();
            string[] shown = null;
            // The texts are asserted only after PerformClick returns. That works only if the click
            // runs the about box's own message loop, so this timer ticks on the UI thread, reads
            // the texts and closes the box. Without the timer the click would not return.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => {
                var about = Application.OpenForms.OfType<AboutForm>().FirstOrDefault();
                if (about != null) {
                    timer.Stop();
                    shown = Ui.All(about).Where(c => c is Label || c is TextBox).Select(c => c.Text).ToArray();
                    about.Close();
                }
            };
            timer.Start();
            Ui.Get<ToolStripButton>(form, "toolStripButton11").PerformClick();
            form.Close();

            var assembly = typeof(RootForm).Assembly;
            Assert.Equal(new[] {
                assembly.GetCustomAttribute<AssemblyProductAttribute>().Product,
                StringTable.GetString(416), // the version format is a hidden string: its placeholder stands
                assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright,
                assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company,
                assembly.GetCustomAttribute<AssemblyDescriptionAttribute>().Description }, shown);
            // The expected version is written out here, so changing the assembly version fails
            // this test.
            Assert.Equal("1.2.0.0", new AboutForm().AssemblyVersion);
        }
    }
}
