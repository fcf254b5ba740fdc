namespace std {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.VisualC;

    /// <summary>
    /// The C++ runtime's wide (UTF-16) string; it is handled only through pointers, by the
    /// AssignWideString, GetWideStringChars and DestroyWideString calls.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct NativeWideString {
    }
}
