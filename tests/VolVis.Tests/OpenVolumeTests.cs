/*
 * Opens, rejects and closes volume files through the form and checks what the form and the render
 * control hold afterwards: the voxel buffers, the 256-bin density histogram, the transfer function
 * and the enabled menu and slider. Ramp gives each of its 24 voxels its own bin, so a single bin
 * count shows whether a later open replaced the volume.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace VolVis.Tests
{
    public unsafe class OpenVolumeTests
    {
        // Densities 0, 16, ..., 16 * 23: one voxel in each of the first 24 histogram bins.
        private static readonly string Ramp = Program.WriteVolume(4, 3, 2, (x, y, z) => 16 * (x + 4 * y + 12 * z));

        private static float[] Histogram(VolumeVisualisationForm form)
        {
            var bins = new float[256];
            // The histogram is read straight from the form's native buffer of 256 floats.
            System.Runtime.InteropServices.Marshal.Copy((IntPtr)Program.Pointer(form, "fvDensityHistogram"), bins, 0, 256);
            return bins;
        }

        [Fact]
        public void OpeningReadsTheVoxelsCountsThemAndHandsThemToTheView()
        {
            VolumeVisualisationForm form = Program.Start();
            try
            {
                form.OpenVolume(Ramp);

                var volume = (VolumeData*)Program.Pointer(form, "pVolumeData");
                Assert.True(volume == Program.Pointer(Program.RenderControl(form), "pVolumeData"));
                Assert.Equal(new[] { 4, 3, 2 }, new[] { volume->sizeX, volume->sizeY, volume->sizeZ });
                // Voxel 23 is the last one, at x 3, y 2, z 1, so its density is 16 * (3 + 8 + 12)
                // = 368.
                Assert.Equal(16 * 23, *Module1.GetVoxelPointer(volume, 23));
                Assert.True(Module1.GetVolumeDataPointer(volume) != null && Module1.GetGradientDataPointer(volume) != null);
                float[] bins = Histogram(form);
                // Densities step by 16, so voxel i lands in bin i: a count of 1 in bins 0 to 23
                // and 0 above.
                Assert.All(bins, (count, bin) => Assert.Equal(bin < 24 ? 1f : 0f, count));
                Assert.True(((ToolStripMenuItem)Program.Get(form, "closeVolumeToolStripMenuItem")).Enabled);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void AFileThatIsNoVolumeLeavesTheOpenOneAsItWas()
        {
            VolumeVisualisationForm form = Program.Start();
            try
            {
                form.OpenVolume(Ramp);
                void* before = Program.Pointer(form, "pVolumeData");

                string shortFile = Program.WriteVolume(10, 10, 10, (x, y, z) => 0);
                using (var stream = File.OpenWrite(shortFile))
                    stream.SetLength(6 + 100);
                Assert.Throws<EndOfStreamException>(() => form.OpenVolume(shortFile));
                // Assert.Throws matches the exact type, so this must be an IOException and not the
                // EndOfStreamException above; a volume 1 voxel wide is refused.
                Assert.Throws<IOException>(() => form.OpenVolume(Program.WriteVolume(1, 5, 5, (x, y, z) => 0)));

                Assert.True(before == Program.Pointer(form, "pVolumeData"));
                // Bin 23 still counting 1 shows the Ramp's histogram was kept.
                Assert.Equal(1f, Histogram(form)[23]);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void CloseVolumeClearsTheHistogramTheViewAndTheFunction()
        {
            VolumeVisualisationForm form = Program.Start();
            try
            {
                form.OpenVolume(Ramp);
                var transfer = (TransferFunction*)Program.Pointer(form, "pTransferFunction");
                Colour red;
                Module1.AddTransferEntry(transfer, 2000, Module1.SetColourRgba(&red, 1f, 0f, 0f, 1f));

                ((ToolStripMenuItem)Program.Get(form, "closeVolumeToolStripMenuItem")).PerformClick();

                Assert.True(Program.Pointer(form, "pVolumeData") == null);
                Assert.True(Program.Pointer(Program.RenderControl(form), "pVolumeData") == null);
                Assert.All(Histogram(form), count => Assert.Equal(0f, count));
                var points = (std.NativeVector*)transfer;
                // Only two control points remain, so the point added at 2000 is not kept.
                Assert.Equal(2, (int)(points->last - points->first));
                Assert.False(((TrackBar)Program.Get(form, "trackBar1")).Enabled);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
