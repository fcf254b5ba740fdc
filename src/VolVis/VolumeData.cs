namespace VolVis {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The volume header that Module1.InitVolumeData fills, then its three buffers: the source
    /// voxels (pVoxels), the resampled grid (pResampled) and its gradients (pGradients).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VolumeData {
        public int sizeX, sizeY, sizeZ;
        public byte log2X, log2Y, log2Z;
        public int offsetXY, offsetZ, offsetXZ, offsetYZ, offsetXYZ;
        public float maxX, maxY, maxZ;
        public ushort* pVoxels;
        public ushort* pResampled;
        public ushort* pGradients;
    }
}
