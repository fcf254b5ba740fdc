/*
 * A 64-byte opaque native value whose move-assign helper passes both pointers, destination first,
 * straight to Module1.MoveNative.
 */
namespace std {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.VisualC;

    [MiscellaneousBits(64), DebugInfoInPDB, NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 64)]
    internal struct NativeMovable {
        [SpecialName]
        public static unsafe void MoveAssign(NativeMovable* destination, NativeMovable* source) {
            Module1.MoveNative(destination, source);
        }
    }
}
