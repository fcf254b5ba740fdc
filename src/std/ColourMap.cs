namespace std {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The transfer function's map from density to colour, stored in a NativeVector.
    /// </summary>
    internal static class ColourMap {
        /// <summary>
        /// One control point: a density 0..4095 and its colour.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct value_type {
            public int first;
            public VolVis.Colour second;
        }

        /// <summary>
        /// The container at offset 0, then the position of the entry.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal unsafe struct const_iterator {
            public NativeVector* container;
            public value_type* ptr;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal unsafe struct iterator {
            public NativeVector* container;
            public value_type* ptr;
        }
    }
}
