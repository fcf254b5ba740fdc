using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

// The GL tests share one display and the context of the form that is open, so they run one at a
// time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VolVis.Tests
{
    /// <summary>
    /// Starts the main form as Module1.Main does and reaches into the program's own state.
    /// </summary>
    internal static class Program
    {
        internal static VolumeVisualisationForm Start()
        {
            var form = new VolumeVisualisationForm();
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static FieldInfo Field(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        internal static object Get(object owner, string name)
        {
            return Field(owner, name).GetValue(owner);
        }

        /// <summary>
        /// A pointer field, read by a field load of its own: Mono's FieldInfo.GetValue fails on
        /// pointers.
        /// </summary>
        internal static unsafe void* Pointer(object owner, string name)
        {
            var read = new DynamicMethod("read", typeof(IntPtr), new[] { typeof(object) }, typeof(Program).Module, true);
            ILGenerator il = read.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, Field(owner, name));
            il.Emit(OpCodes.Ret);
            return ((Func<object, IntPtr>)read.CreateDelegate(typeof(Func<object, IntPtr>)))(owner).ToPointer();
        }

        internal static object Call(object owner, string name, params object[] arguments)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (method != null)
                    return method.Invoke(owner, arguments);
            }
            throw new MissingMethodException(owner.GetType().Name, name);
        }

        internal static VolumeRenderControl RenderControl(VolumeVisualisationForm form)
        {
            return (VolumeRenderControl)Get(form, "volumeRenderControl");
        }

        /// <summary>
        /// Writes a volume file: three 16-bit sizes, then the voxels, x fastest.
        /// </summary>
        internal static string WriteVolume(int sizeX, int sizeY, int sizeZ, Func<int, int, int, int> density)
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
            using (var writer = new BinaryWriter(File.Create(fileName)))
            {
                writer.Write((ushort)sizeX);
                writer.Write((ushort)sizeY);
                writer.Write((ushort)sizeZ);
                for (int z = 0; z < sizeZ; z++)
                    for (int y = 0; y < sizeY; y++)
                        for (int x = 0; x < sizeX; x++)
                            writer.Write((ushort)density(x, y, z));
            }
            return fileName;
        }

        /// <summary>
        /// Paints the render control and reads the frame it showed, RGBA, from the bottom row up.
        /// Mesa's software renderer keeps the back buffer as it was through the swap.
        /// </summary>
        internal static byte[] Draw(VolumeRenderControl control)
        {
            control.Refresh();
            var pixels = new byte[control.Width * control.Height * 4];
            // GL_BACK, GL_RGBA, GL_UNSIGNED_BYTE
            glReadBuffer(1029U);
            glReadPixels(0, 0, control.Width, control.Height, 6408U, 5121U, pixels);
            return pixels;
        }

        internal static byte[] Pixel(VolumeRenderControl control, byte[] pixels, int x, int y)
        {
            int offset = (y * control.Width + x) * 4;
            return new[] { pixels[offset], pixels[offset + 1], pixels[offset + 2] };
        }

        [DllImport("libGL.so.1")]
        internal static extern void glReadBuffer(uint mode);

        [DllImport("libGL.so.1")]
        internal static extern void glReadPixels(int x, int y, int width, int height, uint format, uint type, byte[] pixels);

        [DllImport("libGL.so.1")]
        internal static extern IntPtr glXGetCurrentContext();

        [DllImport("libGL.so.1")]
        internal static extern void glGetIntegerv(uint name, int[] values);
    }
}
