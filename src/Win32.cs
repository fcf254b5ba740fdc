using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

// The Windows handle and record types that Module1's imports take. The handles and the records
// that nothing fills are opaque: only their address is handed on.

[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
public struct HDC__ {
}

[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
public struct HGLRC__ {
}

[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct HWND__ {
}

[StructLayout(LayoutKind.Sequential, Size = 20), NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct _OVERLAPPED {
}

[StructLayout(LayoutKind.Sequential, Size = 12), NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct _SECURITY_ATTRIBUTES {
}

[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct _s__ThrowInfo {
}

/// <summary>
/// The pixel format that OpenGLControl asks ChoosePixelFormat for (40 bytes, as in wingdi.h).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct tagPIXELFORMATDESCRIPTOR {
    public ushort nSize;
    public ushort nVersion;
    public uint dwFlags;
    public byte iPixelType;
    public byte cColorBits;
    public byte cRedBits, cRedShift, cGreenBits, cGreenShift, cBlueBits, cBlueShift, cAlphaBits, cAlphaShift;
    public byte cAccumBits, cAccumRedBits, cAccumGreenBits, cAccumBlueBits, cAccumAlphaBits;
    public byte cDepthBits;
    public byte cStencilBits;
    public byte cAuxBuffers;
    public byte iLayerType;
    public byte bReserved;
    public uint dwLayerMask, dwVisibleMask, dwDamageMask;
}
