namespace VolVis {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The volume header that Module1.InitVolumeData lays out by offset, then its three buffers:
    /// the source voxels (nTexId), the resampled grid (nTexId2) and its gradients (nTexFBO).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VolumeData {
        public int sizeX, sizeY, sizeZ;
        public byte log2X, log2Y, log2Z;
        public int offsetXY, offsetZ, offsetXZ, offsetYZ, offsetXYZ;
        public float maxX, maxY, maxZ;
        public ushort* nTexId;
        public ushort* nTexId2;
        public ushort* nTexFBO;
    }
}
