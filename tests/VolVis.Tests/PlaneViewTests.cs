/*
 * Opens a 5 x 4 x 3 volume whose density is linear in x, y and z, and checks the slice texels of
 * the XY, XZ and YZ planes against that formula at whole and quarter-voxel slider positions.
 */
using System.Windows.Forms;
using Xunit;

namespace VolVis.Tests
{
    public unsafe class PlaneViewTests
    {
        private static int Density(int x, int y, int z)
        {
            // Being linear, trilinear sampling between voxels gives the exact midway value; the
            // largest density is 2760.
            return 40 * x + 200 * y + 1000 * z;
        }

        private static int[] Slice(VolumeRenderControl control, int width, int height)
        {
            var pSlice = (ushort*)Program.Pointer(control, "pSlice");
            var texels = new int[width * height];
            for (int i = 0; i < texels.Length; i++)
                texels[i] = pSlice[i];
            return texels;
        }

        private static int[] Expected(int width, int height, System.Func<int, int, int> density)
        {
            var texels = new int[width * height];
            for (int v = 0; v < height; v++)
                for (int u = 0; u < width; u++)
                    texels[v * width + u] = density(u, v);
            return texels;
        }

        [Fact]
        public void EachPlaneHoldsTheCrossSectionAtTheSliderPosition()
        {
            VolumeVisualisationForm form = Program.Start();
            VolumeRenderControl control = Program.RenderControl(form);
            try
            {
                form.OpenVolume(Program.WriteVolume(5, 4, 3, Density));

                ((RadioButton)Program.Get(form, "radioButtonXY2D")).Checked = true;
                // Three voxels deep at four quarter steps each gives 3 * 4 - 3 = 9.
                Assert.Equal(3 * 4 - 3, ((TrackBar)Program.Get(form, "trackBar1")).Maximum);
                // 4 quarter steps put the slice on z = 1.
                control.setSlice(4);
                Assert.Equal(Expected(5, 4, (x, y) => Density(x, y, 1)), Slice(control, 5, 4));
                // The screen's centre lies between rows 1 and 2, coloured grey by the default function.
                byte[] centre = Program.Pixel(control, Program.Draw(control), control.Width / 2, control.Height / 2);
                Assert.InRange(centre[0], 84, 88);
                // Quarter-voxel steps sample between the voxels.
                control.setSlice(2);
                // 2 quarter steps is z = 0.5: halfway to the next layer adds 1000 * 0.5 = 500.
                Assert.Equal(Expected(5, 4, (x, y) => Density(x, y, 0) + 500), Slice(control, 5, 4));

                ((RadioButton)Program.Get(form, "radioButtonXZ2D")).Checked = true;
                control.setSlice(8);
                // 8 quarter steps is y = 2, the last row; texel rows run along z.
                Assert.Equal(Expected(5, 3, (x, z) => Density(x, 2, z)), Slice(control, 5, 3));

                ((RadioButton)Program.Get(form, "radioButtonYZ2D")).Checked = true;
                control.setSlice(4);
                // x = 1, with u along y and v along z, so the texture is 4 by 3.
                Assert.Equal(Expected(4, 3, (y, z) => Density(1, y, z)), Slice(control, 4, 3));
            }
            finally
            {
                form.Close();
            }
        }
    }
}
