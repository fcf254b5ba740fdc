namespace VolVis {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Three floats, then a pointer to each of them (see Module1.SetVector3).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct Vector3 {
        public float x;
        public float y;
        public float z;
        public float* px;
        public float* py;
        public float* pz;
    }
}
