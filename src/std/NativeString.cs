namespace std {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.VisualC;

    /// <summary>
    /// The C++ runtime's narrow string; it is handled only through pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct NativeString {
    }
}
