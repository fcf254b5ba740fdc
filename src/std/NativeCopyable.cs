/*
 * A 64-byte opaque native value whose copy-construct helper has an empty body, so a call writes
 * nothing to the destination.
 */
namespace std {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.VisualC;

    [StructLayout(LayoutKind.Sequential, Size = 64), NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct NativeCopyable {
        [SpecialName]
        public static unsafe void CopyConstruct(NativeCopyable* destination, NativeCopyable* source) {
        }
    }
}
