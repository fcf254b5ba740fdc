/*
 * Opens the main form, checks its title, its menu, its group boxes and where the render control
 * sits, then closes it through Exit.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace VolVis.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainFormOpensWithItsGroupsAndExitClosesIt()
        {
            VolumeVisualisationForm form = Program.Start();

            Assert.Equal("Volume Visualisation", form.Text);
            Assert.Equal(new[] { "File" }, form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(item => item.Text));
            var groups = Descendants(form).OfType<GroupBox>().Select(group => group.Text).ToArray();
            // Sorted, so the order of the groups in the control tree does not matter.
            Assert.Equal(new[] { "Navigation", "Shader Parameters", "Transfer Function", "View" }, groups.OrderBy(text => text));
            Assert.Same(Program.Get(form, "panelOpenGL"), Program.RenderControl(form).Parent);

            ((ToolStripMenuItem)Program.Get(form, "exitToolStripMenuItem")).PerformClick();
            // Pumps pending messages so the close set off by the click has run before IsDisposed
            // is checked.
            Application.DoEvents();
            Assert.True(form.IsDisposed);
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
        }
    }
}
