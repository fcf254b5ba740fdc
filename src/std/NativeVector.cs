namespace std {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Growable array of transfer-function control points, kept sorted by density: [first, last)
    /// are in use and capacity entries are allocated. All zero is the empty vector.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct NativeVector {
        public int capacity;
        public ColourMap.value_type* first;
        public ColourMap.value_type* last;
    }
}
