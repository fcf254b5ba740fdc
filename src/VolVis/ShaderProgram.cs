namespace VolVis {
    using System.Runtime.InteropServices;

    /// <summary>
    /// A GL program (its id at offset 0) and the fragment shader linked into it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ShaderProgram {
        public uint nProgramId;
        public FragmentShader fragmentShader;

        [StructLayout(LayoutKind.Sequential)]
        internal struct _Shader {
            public uint nShaderId;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct FragmentShader {
            public uint nShaderId;
        }
    }
}
