/*
 * Starts the application and checks the GL state its render control leaves behind: the control's
 * own context current, each of its three shader programs linked, a transfer texture made, and a
 * viewport that follows a resize. The form is closed in finally, so a failing assertion still
 * closes it.
 */
using System;
using Xunit;

namespace VolVis.Tests
{
    public class ContextTests
    {
        [Fact]
        public unsafe void StartMakesTheContextCurrentAndLinksTheThreePrograms()
        {
            VolumeVisualisationForm form = Program.Start();
            VolumeRenderControl control = Program.RenderControl(form);
            try
            {
                Assert.NotEqual(IntPtr.Zero, Program.glXGetCurrentContext());
                // The queries below read whatever context is current, so it must be the control's.
                Assert.Equal((IntPtr)Program.Pointer(control, "RenderContext"), Program.glXGetCurrentContext());
                foreach (string name in new[] { "pshTransferTexture", "pshTransferVolume", "pshVolume" })
                {
                    int linked;
                    // GL_LINK_STATUS
                    Module1.glGetProgramiv(Module1.GetProgramId((ShaderProgram*)Program.Pointer(control, name)), 35714U, &linked);
                    Assert.Equal(1, linked);
                }
                Assert.NotEqual(0U, (uint)Program.Get(control, "nTransferTextureID"));

                // The viewport follows the control's size.
                form.Width += 40;
                form.Height += 30;
                // DoEvents runs the queued resize messages before the viewport is read.
                System.Windows.Forms.Application.DoEvents();
                var viewport = new int[4];
                // GL_VIEWPORT
                Program.glGetIntegerv(2978U, viewport);
                Assert.Equal(new[] { 0, 0, control.Width, control.Height }, viewport);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
