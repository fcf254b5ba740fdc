/*
 * Drives the render control of a started form by calling its protected mouse handlers and by
 * drawing frames. It then checks the rotation quaternion the control keeps in native memory and
 * the colours of pixels read back. Each test closes its form in a finally block, so the next test
 * starts on a fresh form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace VolVis.Tests
{
    public unsafe class SliceView3DTests
    {
        [Fact]
        public void ADragAcrossTurnsTheViewAboutTheYAxis()
        {
            VolumeVisualisationForm form = Program.Start();
            VolumeRenderControl control = Program.RenderControl(form);
            try
            {
                Cursor.Position = new Point(100, 100);
                // The event arguments carry position 0,0, so the 100-pixel drag the test expects
                // can only come from Cursor.Position, which is set before each handler call.
                Program.Call(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Cursor.Position = new Point(200, 100);
                Program.Call(control, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));

                // 100 pixels at 0.01 radians each: a turn of 1 radian about y.
                var rotation = (float*)Program.Pointer(control, "pqRotation");
                // The quaternion is read as w, x, y, z. A turn of 1 radian about y has a half
                // angle of 0.5, giving cos 0.5 and sin 0.5. Close compares each element within
                // 1e-5.
                Assert.Equal(new[] { Math.Cos(0.5), 0, Math.Sin(0.5), 0 }, new double[] { rotation[0], rotation[1], rotation[2], rotation[3] }, new Close());

                // Moving without a button turns nothing.
                Cursor.Position = new Point(300, 200);
                Program.Call(control, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
                // The pointer reads the control's live memory, so checking the same y component
                // again shows the rotation is unchanged.
                Assert.Equal(Math.Sin(0.5), rotation[2], 5);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void TheSlicePlaneShowsTheVolumeThroughTheTransferFunction()
        {
            VolumeVisualisationForm form = Program.Start();
            VolumeRenderControl control = Program.RenderControl(form);
            try
            {
                // Opaque white in the lower half of z, nothing in the upper half.
                form.OpenVolume(Program.WriteVolume(8, 8, 8, (x, y, z) => z < 4 ? 4095 : 0));
                ((RadioButton)Program.Get(form, "radioButtonXY")).Checked = true;
                // With the default transfer function, density 4095 is opaque white, so slice 4
                // must be white at the centre. Draw returns rows bottom-up, so pixel 2,2 lies near
                // the bottom-left corner.
                control.setSlice(4);
                byte[] pixels = Program.Draw(control);
                Assert.Equal(new byte[] { 255, 255, 255 }, Program.Pixel(control, pixels, control.Width / 2, control.Height / 2));
                Assert.Equal(new byte[] { 0, 0, 0 }, Program.Pixel(control, pixels, 2, 2));

                control.setSlice(24);
                Assert.Equal(new byte[] { 0, 0, 0 }, Program.Pixel(control, Program.Draw(control), control.Width / 2, control.Height / 2));

                // Density 4095 turned red.
                control.setSlice(4);
                var transfer = (TransferFunction*)Program.Pointer(form, "pTransferFunction");
                Colour red;
                // Adding at 4095 replaces the white point already at that density.
                // transferFunctionChanged is then called so the form takes up an edit made
                // directly in its native transfer function.
                Module1.AddTransferEntry(transfer, 4095, Module1.SetColourRgba(&red, 1f, 0f, 0f, 1f));
                Program.Call(form, "transferFunctionChanged");
                Assert.Equal(new byte[] { 255, 0, 0 }, Program.Pixel(control, Program.Draw(control), control.Width / 2, control.Height / 2));
            }
            finally
            {
                form.Close();
            }
        }

        private class Close : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-5;

            /// <summary>
            /// Every value hashes alike, so only the tolerance in Equals decides.
            /// </summary>
            public int GetHashCode(double value) => 0;
        }
    }
}
