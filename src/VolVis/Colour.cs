namespace VolVis {
    using System.Runtime.InteropServices;

    /// <summary>
    /// An RGBA colour with components in [0, 1]; Module1's setters clamp them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Colour {
        public float r;
        public float g;
        public float b;
        public float a;
    }
}
