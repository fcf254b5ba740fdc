namespace VolVis {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The control points, then the 4096 RGBA entries interpolated between them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct TransferFunction {
        internal std.NativeVector points;
        public fixed float rgba[16384];
    }
}
