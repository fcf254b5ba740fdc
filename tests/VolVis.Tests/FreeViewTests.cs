/*
 * Drives the free 3D view through the form: a blank view while no volume is open, a raycast block
 * once one is, a changed image for each shader parameter, and a lit centre with 32-bit
 * framebuffers and after a resize.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace VolVis.Tests
{
    public class FreeViewTests
    {
        /// <summary>
        /// Setting Value raises no Scroll event, so the form's handler named after the bar is
        /// called by hand.
        /// </summary>
        private static void Move(TrackBar bar, int value)
        {
            bar.Value = value;
            Program.Call(bar.FindForm(), bar.Name + "_Scroll", bar, System.EventArgs.Empty);
        }

        [Fact]
        public void RaycastingDrawsTheVolumeAndEachShaderParameterChangesIt()
        {
            VolumeVisualisationForm form = Program.Start();
            VolumeRenderControl control = Program.RenderControl(form);
            try
            {
                int x = control.Width / 2, y = control.Height / 2;
                // With no volume OnRenderScene returns at once, leaving the centre black.
                Assert.Equal(new byte[] { 0, 0, 0 }, Program.Pixel(control, Program.Draw(control), x, y));

                // A faint block in the middle of the box, lit along its faces.
                form.OpenVolume(Program.WriteVolume(16, 16, 16, (i, j, k) => i > 3 && i < 12 && j > 3 && j < 12 && k > 3 && k < 12 ? 300 : 0));
                byte[] image = Program.Draw(control);
                Assert.True(Program.Pixel(control, image, x, y)[0] > 0);
                // The centre ray crosses the block of density 300; the pixel at (2, 2) lies
                // outside the box.
                Assert.Equal(new byte[] { 0, 0, 0 }, Program.Pixel(control, image, 2, 2));

                string[] names = { "threshold", "step", "specular", "interleave" };
                int n = 0;
                foreach (var change in new System.Action[] {
                    () => Move((TrackBar)Program.Get(form, "thresholdTrackBar"), 1000),
                    () => Move((TrackBar)Program.Get(form, "stepTrackBar"), 400),
                    () => Move((TrackBar)Program.Get(form, "specularTrackBar"), 10),
                    () => ((CheckBox)Program.Get(form, "interleaveCheckBox")).Checked = false })
                {
                    change();
                    byte[] changed = Program.Draw(control);
                    // Each change is compared with the image just before it, so every uniform must
                    // reach the shader; the message names the one that did not.
                    Assert.False(changed.SequenceEqual(image), names[n++]);
                    image = changed;
                }

                ((CheckBox)Program.Get(form, "use32BitFBOcheckBox")).Checked = true;
                Assert.True(Program.Pixel(control, Program.Draw(control), x, y)[0] > 0);

                // After a resize the box stays in the middle of the view.
                form.Width -= 100;
                Application.DoEvents();
                // The framebuffer textures are sized to the control, so the new centre ray still
                // finds the block.
                Assert.True(Program.Pixel(control, Program.Draw(control), control.Width / 2, control.Height / 2)[0] > 0);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
