namespace VolVis {
    using System.Runtime.InteropServices;

    /// <summary>
    /// A rotation, stored w, x, y, z; Module1's quaternion helpers work on it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Quaternion {
        public float w;
        public float x;
        public float y;
        public float z;
    }
}
