/*
 * A 64-byte opaque native value whose assignment helper passes both pointers, destination first,
 * straight to Module1.AssignNative.
 */
namespace std {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.VisualC;

    [StructLayout(LayoutKind.Sequential, Size = 64), NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct NativeAssignable {
        [SpecialName]
        public static unsafe void AssignFrom(NativeAssignable* destination, NativeAssignable* source) {
            Module1.AssignNative(destination, source);
        }
    }
}
