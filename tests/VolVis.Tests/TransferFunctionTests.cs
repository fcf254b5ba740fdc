/*
 * Tests the native transfer function directly through Module1 and through the form's histogram
 * label. The colour table holds four floats per density, so density d, channel c is at index d * 4
 * + c.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace VolVis.Tests
{
    public unsafe class TransferFunctionTests
    {
        private static TransferFunction* NewFunction()
        {
            var transfer = (TransferFunction*)Module1.NewObject((uint)sizeof(TransferFunction));
            Module1.ConstructTransferFunction(transfer);
            Module1.InitializeTransferFunction(transfer);
            return transfer;
        }

        private static int[] Densities(TransferFunction* transfer)
        {
            // The cast reads the points vector at the start of the object. last minus first gives
            // the count, and each point's first member is its density.
            var points = (std.NativeVector*)transfer;
            var densities = new int[points->last - points->first];
            for (int i = 0; i < densities.Length; i++)
                densities[i] = points->first[i].first;
            return densities;
        }

        [Fact]
        public void DefaultFunctionRisesFromTransparentBlackToOpaqueWhite()
        {
            TransferFunction* transfer = NewFunction();
            float* rgba = Module1.GetTransferRgbaPointer(transfer);
            Assert.Equal(new[] { 0, 4095 }, Densities(transfer));
            Assert.Equal(new[] { 0f, 0f, 0f, 0f }, new[] { rgba[0], rgba[1], rgba[2], rgba[3] });
            Assert.Equal(1f, rgba[4095 * 4 + 3]);
            // The default table runs straight from black at 0 to white at 4095, so red at 2048 is
            // 2048 / 4095.
            Assert.Equal(2048f / 4095f, rgba[2048 * 4], 5);
            Module1.DisposeTransferFunction(transfer, 1U);
        }

        [Fact]
        public void PointsStayInOrderAndTheTableRunsStraightBetweenThem()
        {
            TransferFunction* transfer = NewFunction();
            Colour red;
            Module1.SetColourRgba(&red, 1f, 0f, 0f, 0.5f);
            for (int density = 500; density <= 3500; density += 1000)
                Module1.AddTransferEntry(transfer, 4000 - density, &red);
            Assert.Equal(new[] { 0, 500, 1500, 2500, 3500, 4095 }, Densities(transfer));

            // A point at a density that has one takes its place.
            Colour blue;
            Module1.SetColourRgba(&blue, 0f, 0f, 1f, 1f);
            // The result is the replaced point's index: 1500 comes after 0 and 500, so its index
            // is 2.
            Assert.Equal(2, Module1.AddTransferEntry(transfer, 1500, &blue));
            Assert.Equal(6, Densities(transfer).Length);

            Module1.UpdateTransferFunction(transfer);
            float* rgba = Module1.GetTransferRgbaPointer(transfer);
            // At 1000, halfway between red at 500 (1, 0, 0, 0.5) and blue at 1500 (0, 0, 1, 1),
            // each channel is the mean. At 250, alpha is halfway from 0 to 0.5.
            Assert.Equal(new[] { 0.5f, 0f, 0.5f, 0.75f }, new[] { rgba[1000 * 4], rgba[1000 * 4 + 1], rgba[1000 * 4 + 2], rgba[1000 * 4 + 3] });
            Assert.Equal(0.25f, rgba[250 * 4 + 3]);

            std.ColourMap.iterator found;
            // A distance of exactly 20 still matches. 1521 is one too far and yields the end of
            // the vector.
            Module1.FindTransferEntry(transfer, &found, 1520, 20);
            Assert.Equal(1500, found.ptr->first);
            Module1.FindTransferEntry(transfer, &found, 1521, 20);
            Assert.True(found.ptr == ((std.NativeVector*)transfer)->last);

            Module1.ClearTransferFunction(transfer);
            Assert.Empty(Densities(transfer));
            // The table pointer taken earlier is still read; after clearing, the alpha at 4095 is
            // 0.
            Assert.Equal(0f, rgba[4095 * 4 + 3]);
            Module1.DisposeTransferFunction(transfer, 1U);
        }

        [Fact]
        public void DraggingAHandleMovesItsPointAndAClickBesideTheHandlesAddsOne()
        {
            VolumeVisualisationForm form = Program.Start();
            try
            {
                var label = (Label)Program.Get(form, "histogramLabel");
                var transfer = (TransferFunction*)Program.Pointer(form, "pTransferFunction");
                int right = label.ClientSize.Width - 1, bottom = label.ClientSize.Height - 1;

                // The handle of the opaque white point at 4095 sits at the top right.
                Program.Call(form, "histogramLabel_MouseDown", label, new MouseEventArgs(MouseButtons.Left, 1, right, 0, 0));
                // Index 1 is the 4095 point, the second of the two defaults.
                Assert.Equal(1, Program.Get(form, "nTransferControlPoint"));
                Program.Call(form, "histogramLabel_MouseMove", label, new MouseEventArgs(MouseButtons.Left, 0, right / 2, bottom / 2, 0));
                Program.Call(form, "histogramLabel_MouseUp", label, new MouseEventArgs(MouseButtons.Left, 1, right / 2, bottom / 2, 0));
                // x maps to density and height to opacity, so the middle gives about 2048 and 0.5.
                // The range allows for pixel rounding.
                Assert.InRange(Densities(transfer)[1], 2030, 2066);
                Assert.Equal(0.5f, Module1.GetTransferRgbaPointer(transfer)[4095 * 4 + 3], 1);

                // A click where no handle is adds a point there.
                Cursor.Position = label.PointToScreen(new Point(right / 4, bottom / 4));
                // Click carries no position, so the cursor was put on the spot the mouse down
                // reports. The new point lands between 0 and the moved point, near 4095 / 4.
                Program.Call(form, "histogramLabel_MouseDown", label, new MouseEventArgs(MouseButtons.Left, 1, right / 4, bottom / 4, 0));
                Program.Call(form, "histogramLabel_Click", label, EventArgs.Empty);
                Assert.Equal(3, Densities(transfer).Length);
                Assert.InRange(Densities(transfer)[1], 1000, 1050);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
