/*
 * Interop bindings and pointer-level helpers for a volume renderer: the P/Invoke declarations
 * reach Win32, GDI, OpenGL, GLU, GLEW and the C++ runtime, and the managed methods work on native
 * structs through raw pointers. Volume data starts in InitVolumeData, which sizes the header and
 * allocates the source buffer. BuildGradientVolume then resamples it onto a power-of-two grid with
 * an encoded gradient per point, and FreeVolumeData or DisposeVolumeData releases it. Transfer
 * functions keep sorted density control points in a malloc-backed array, and
 * UpdateTransferFunction must run after edits to rebuild their 4096-entry RGBA table. Shader,
 * quaternion, vector and colour helpers fill the rest, and Main opens the main form.
 */
using System.Runtime.InteropServices;

partial class Module1
{
    /// <summary>
    /// Win32 Sleep, taking milliseconds. On every import here SetLastError makes the marshaller
    /// save the thread's last Win32 error after the call, so Marshal.GetLastWin32Error can read it.
    /// SuppressUnmanagedCodeSecurity drops the per-call permission stack walk on .NET Framework.
    /// </summary>
    [DllImport(@"kernel32.dll", EntryPoint = @"Sleep", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    /// <summary>
    /// Arguments are x, y, width and height in window pixels, with the origin at the bottom left.
    /// This maps normalised device coordinates onto the window, so it has to be called again when
    /// the window size changes.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glViewport", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glViewport(int p0, int p1, int p2, int p3);

    /// <summary>
    /// Presents the back buffer of a double-buffered pixel format on the given device context.
    /// Returns non-zero on success. The device context must be the one the current GL context was
    /// made current with.
    /// </summary>
    [DllImport(@"gdi32.dll", EntryPoint = @"SwapBuffers", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SwapBuffers(HDC__* p0);

    /// <summary>
    /// Multiplies the current matrix by a 2D orthographic projection of left, right, bottom and
    /// top, with near and far fixed at -1 and 1. It multiplies rather than replaces, so callers
    /// reset with glLoadIdentity first.
    /// </summary>
    [DllImport(@"glu32.dll", EntryPoint = @"gluOrtho2D", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void gluOrtho2D(double p0, double p1, double p2, double p3);

    /// <summary>
    /// Arguments are the vertical field of view in degrees, the aspect ratio (width over height),
    /// zNear and zFar. zNear must be positive, and small zNear values cost depth precision. Like
    /// gluOrtho2D, it multiplies the current matrix.
    /// </summary>
    [DllImport(@"glu32.dll", EntryPoint = @"gluPerspective", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void gluPerspective(double p0, double p1, double p2, double p3);

    /// <summary>
    /// Replaces whichever matrix stack glMatrixMode last selected, so the order glMatrixMode,
    /// glLoadIdentity, then projection or transform calls matters.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glLoadIdentity", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glLoadIdentity();

    /// <summary>
    /// OpenGL enums and bitfields are passed as uint throughout these bindings, matching GLenum and
    /// GLbitfield as 32-bit unsigned values.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glMatrixMode", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glMatrixMode(uint p0);

    /// <summary>
    /// The argument is a bitwise OR of buffer bits, such as the colour and depth buffer bits.
    /// Clearing uses the values set by glClearColor.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glClear", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glClear(uint p0);

    /// <summary>
    /// Source and destination factors. They only affect drawing while blending has been turned on
    /// with glEnable.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glBlendFunc", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glBlendFunc(uint p0, uint p1);

    /// <summary>
    /// Turns on one GL capability for the current context. Its counterpart is glDisable.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glEnable", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glEnable(uint p0);

    /// <summary>
    /// Cdecl, unlike the StdCall GL exports. It takes a pointer to a null-terminated ANSI string of
    /// space-separated version or extension names, and returns a non-zero byte only when all of
    /// them are supported. glewInit has to have run first.
    /// </summary>
    [DllImport(@"glew32.dll", EntryPoint = @"glewIsSupported", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe byte glewIsSupported(
        sbyte* p0
    );

    /// <summary>
    /// Returns 0 on success and a GLEW error code otherwise. It queries the driver, so a GL context
    /// must already be current on this thread through wglMakeCurrent.
    /// </summary>
    [DllImport(@"glew32.dll", EntryPoint = @"glewInit", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern uint glewInit();

    /// <summary>
    /// Binds the rendering context to the device context for the calling thread only. Passing a
    /// null context releases the current one, which is done before wglDeleteContext.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"wglMakeCurrent", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int wglMakeCurrent(HDC__* p0, HGLRC__* p1);

    /// <summary>
    /// The format index comes from ChoosePixelFormat. Windows lets a window's pixel format be set
    /// only once, so it has to be set before wglCreateContext and cannot be changed later for the
    /// same window.
    /// </summary>
    [DllImport(@"gdi32.dll", EntryPoint = @"SetPixelFormat", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetPixelFormat(HDC__* p0, int p1, tagPIXELFORMATDESCRIPTOR* p2);

    /// <summary>
    /// Returns the 1-based index of the closest matching format, or 0 when none matches. The
    /// descriptor is read, not changed, so the chosen format can differ from the request.
    /// </summary>
    [DllImport(@"gdi32.dll", EntryPoint = @"ChoosePixelFormat", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ChoosePixelFormat(HDC__* p0, tagPIXELFORMATDESCRIPTOR* p1);

    /// <summary>
    /// Needs SetPixelFormat to have succeeded on the same device context. Returns null on failure,
    /// with the reason available through the saved last error.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"wglCreateContext", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe HGLRC__* wglCreateContext(HDC__* p0);

    /// <summary>
    /// Reads the calling thread's last Win32 error directly. Any call that changes the error in
    /// between, including ones the runtime makes, replaces the value.
    /// </summary>
    [DllImport(@"kernel32.dll", EntryPoint = @"GetLastError", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern uint GetLastError();

    /// <summary>
    /// Returns the window's device context, or the whole screen's when the window handle is null.
    /// The result is used for pixel format setup, context binding and SwapBuffers.
    /// </summary>
    [DllImport(@"user32.dll", EntryPoint = @"GetDC", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe HDC__* GetDC(HWND__* p0);

    /// <summary>
    /// Deletes the context. It should not be current on any thread when this runs, so
    /// wglMakeCurrent with a null context comes first.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"wglDeleteContext", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int wglDeleteContext(HGLRC__* p0);

    /// <summary>
    /// Bound by exported decorated name, so the entry point must match the exact runtime library
    /// build that is loaded. ThisCall passes p0 as the object acted on, and the call returns that
    /// same object pointer.
    /// </summary>
    [DllImport(@"msvcp100.dll", EntryPoint = @"??4?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV01@ABV01@@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeString* AssignString(
        std.NativeString* p0
      , std.NativeString* p1
    );

    [DllImport(@"msvcp100.dll", EntryPoint = @"??4?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV01@PBD@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeString* AssignString(
        std.NativeString* p0
      , sbyte* p1
    );

    [DllImport(@"msvcp100.dll", EntryPoint = @"??1?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAE@XZ", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyString(std.NativeString* p0);

    /// <summary>
    /// Returns the string's internal character buffer. The pointer stays valid only while the
    /// string object is alive and unchanged, so it is copied into a managed string right away, as
    /// CreateShader does.
    /// </summary>
    [DllImport(@"msvcp100.dll", EntryPoint = @"?c_str@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QBEPBDXZ", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* GetStringChars(std.NativeString* p0);

    /// <summary>
    /// Wide-character counterpart of GetStringChars. CreateShader uses it to turn the shader file
    /// name into a managed string.
    /// </summary>
    [DllImport(@"msvcp100.dll", EntryPoint = @"?c_str@?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QBEPB_WXZ", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe char* GetWideStringChars(std.NativeWideString* p0);

    [DllImport(@"msvcp100.dll", EntryPoint = @"??4NativeAssignable@std@@QAEAAU01@ABU01@@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeAssignable* AssignNative(
        std.NativeAssignable* p0
      , std.NativeAssignable* p1
    );

    [DllImport(@"msvcp100.dll", EntryPoint = @"??1?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QAE@XZ", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyWideString(std.NativeWideString* p0);

    [DllImport(@"msvcp100.dll", EntryPoint = @"??4NativeMovable@std@@QAEAAU01@$$QAU01@@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeMovable* MoveNative(
        std.NativeMovable* p0
      , std.NativeMovable* p1
    );

    [DllImport(@"msvcp100.dll", EntryPoint = @"??4?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QAEAAV01@ABV01@@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeWideString* AssignWideString(
        std.NativeWideString* p0
      , std.NativeWideString* p1
    );

    /// <summary>
    /// Returns the message pointer held by the exception object. The text belongs to that object
    /// and lasts only as long as the object does.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"?what@exception@std@@UBEPBDXZ", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* GetExceptionMessage(std.exception* p0);

    /// <summary>
    /// MarshalAs U1 is needed because the C++ bool result is one byte, while the default bool
    /// marshalling reads a four-byte Win32 BOOL and could pick up garbage in the upper bytes.
    /// </summary>
    [DllImport(@"msvcp100.dll", EntryPoint = @"??$?M_WU?$char_traits@_W@std@@V?$allocator@_W@1@@std@@YA_NABV?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@0@0@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    public static extern unsafe bool WideStringLess(
        std.NativeWideString* p0
      , std.NativeWideString* p1
    );

    /// <summary>
    /// Arguments are the file handle, destination buffer, number of bytes to read, an out count of
    /// bytes actually read, and an optional OVERLAPPED pointer, which is null for synchronous
    /// reads. Returns non-zero on success. A zero count read at success means end of file.
    /// </summary>
    [DllImport(@"kernel32.dll", EntryPoint = @"ReadFile", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ReadFile(
        void* p0
      , void* p1
      , uint p2
      , uint* p3
      , _OVERLAPPED* p4
    );

    /// <summary>
    /// Returns the low 32 bits of the file size, and writes the high 32 bits through p1 when that
    /// is not null.
    /// </summary>
    [DllImport(@"kernel32.dll", EntryPoint = @"GetFileSize", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetFileSize(
        void* p0
      , uint* p1
    );

    /// <summary>
    /// Opens or creates a file from a null-terminated UTF-16 path. The uint arguments are access,
    /// share mode, creation disposition and flags, and the last one is a template handle. Failure
    /// is reported as INVALID_HANDLE_VALUE, not null.
    /// </summary>
    [DllImport(@"kernel32.dll", EntryPoint = @"CreateFileW", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CreateFileW(
        char* p0
      , uint p1
      , uint p2
      , _SECURITY_ATTRIBUTES* p3
      , uint p4
      , uint p5
      , void* p6
    );

    /// <summary>
    /// The C runtime's invalid-parameter report with no details attached. Whether the process ends
    /// depends on the handler installed in that runtime.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"_invalid_parameter_noinfo", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void _invalid_parameter_noinfo();

    /// <summary>
    /// ThisCall copy form: p0 is the object under construction, p1 the exception it copies from.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"??0exception@std@@QAE@ABV01@@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.exception* ConstructException(std.exception* p0, std.exception* p1);

    /// <summary>
    /// Raises a native C++ exception from the object at p0, described by the throw information at
    /// p1. Control does not return normally from this call.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"_CxxThrowException", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _CxxThrowException(
        void* p0
      , _s__ThrowInfo* p1
    );

    /// <summary>
    /// Default form: builds the object at p0 in place and returns p0.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"??0exception@std@@QAE@XZ", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.exception* ConstructException(std.exception* p0);

    /// <summary>
    /// Runs the exception's destructor on the object at p0. The memory holding the object is not
    /// freed by this call.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"??1exception@std@@UAE@XZ", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyException(std.exception* p0);

    /// <summary>
    /// C runtime free. It must only receive pointers from AllocateMemory (malloc) in this same
    /// runtime DLL, as ReleaseNativeVector and AddTransferEntry do.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"free", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeMemory(void* p0);

    /// <summary>
    /// Pairs with NewObject. The volume buffers and the objects released by the Dispose methods go
    /// through this call, not FreeMemory.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"??3@YAXPAX@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p0);

    /// <summary>
    /// C runtime malloc of p0 bytes. AddTransferEntry uses it for control-point storage, and memory
    /// from it is released with FreeMemory.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"malloc", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* AllocateMemory(uint p0);

    /// <summary>
    /// Allocates p0 bytes with the runtime's operator new. InitVolumeData and BuildGradientVolume
    /// use it for voxel buffers, and delete releases them.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"??2@YAPAXI@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* NewObject(uint p0);

    /// <summary>
    /// C runtime square root. The managed helpers further down use System.Math instead of this
    /// import.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"sqrt", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern double SquareRoot(double p0);

    [DllImport(@"msvcp100.dll", EntryPoint = @"??4?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QAEAAV01@PB_W@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeWideString* AssignWideString(
        std.NativeWideString* p0
      , char* p1
    );

    /// <summary>
    /// Like glVertex3f and glTexCoord2f, this is only valid between glBegin and glEnd. The texture
    /// coordinate set just before a vertex is the one attached to it.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glVertex2f", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glVertex2f(float p0, float p1);

    [DllImport(@"opengl32.dll", EntryPoint = @"glTexCoord2f", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glTexCoord2f(float p0, float p1);

    /// <summary>
    /// Sets one scalar parameter, such as an attenuation term, of the light chosen by the first
    /// enum.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glLightf", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glLightf(uint p0, uint p1, float p2);

    /// <summary>
    /// Vector form. p2 must point to as many floats as the parameter needs, for example four for a
    /// position or a colour.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glLightfv", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glLightfv(
        uint p0
      , uint p1
      , float* p2
    );

    /// <summary>
    /// Reads three floats from p2 as s, t and r, the form needed to address a 3D texture.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glTexCoord3fv", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glTexCoord3fv(float* p0);

    /// <summary>
    /// Reads two floats from p0 as x and y.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glVertex2fv", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glVertex2fv(float* p0);

    /// <summary>
    /// Reads two floats from p0 as s and t.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glTexCoord2fv", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glTexCoord2fv(float* p0);

    /// <summary>
    /// Turns off a capability that glEnable turned on. The state persists until it is changed
    /// again.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glDisable", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glDisable(uint p0);

    /// <summary>
    /// Chooses which faces are dropped. It only has an effect while face culling is enabled.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glCullFace", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glCullFace(uint p0);

    /// <summary>
    /// The angle is in degrees about the axis (p1, p2, p3). The rotation is post-multiplied onto
    /// the current matrix, so it applies to geometry before any transforms issued earlier.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glRotatef", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glRotatef(float p0, float p1, float p2, float p3);

    /// <summary>
    /// Post-multiplies a translation onto the current matrix, in the same order rule as glRotatef.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glTranslatef", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glTranslatef(float p0, float p1, float p2);

    /// <summary>
    /// Closes the primitive opened by glBegin. Most state calls are invalid between the two.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glEnd", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glEnd();

    /// <summary>
    /// Emits a vertex with the current colour and texture coordinate.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glVertex3f", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glVertex3f(float p0, float p1, float p2);

    /// <summary>
    /// Sets the current colour with components 0 to 1, and alpha set to 1.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glColor3f", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glColor3f(float p0, float p1, float p2);

    /// <summary>
    /// Starts an immediate-mode primitive of the given type. It must be matched by glEnd.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glBegin", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glBegin(uint p0);

    /// <summary>
    /// Sets an integer parameter, such as a filter or wrap mode, of the texture bound to target p0.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glTexParameteri", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glTexParameteri(uint p0, uint p1, int p2);

    /// <summary>
    /// Writes p0 new texture names into the array at p1, which must hold at least p0 entries.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glGenTextures", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glGenTextures(
        int p0
      , uint* p1
    );

    /// <summary>
    /// RGBA values 0 to 1, used by later glClear calls on the colour buffer.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glClearColor", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glClearColor(float p0, float p1, float p2, float p3);

    /// <summary>
    /// Arguments are target, mip level, internal format, width, height, border, pixel format,
    /// component type and data. Null data allocates storage without uploading anything.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glTexImage2D", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glTexImage2D(
        uint p0
      , int p1
      , int p2
      , int p3
      , int p4
      , int p5
      , uint p6
      , uint p7
      , void* p8
    );

    /// <summary>
    /// Same as glTexImage2D without the height. Width and data length must agree with the format
    /// and type.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glTexImage1D", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glTexImage1D(
        uint p0
      , int p1
      , int p2
      , int p3
      , int p4
      , uint p5
      , uint p6
      , void* p7
    );

    /// <summary>
    /// Binds texture name p1 to target p0 on the active texture unit, which glActiveTexture
    /// selects.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glBindTexture", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glBindTexture(uint p0, uint p1);

    /// <summary>
    /// Frees p0 names read from p1. Any of them bound at that time reverts to the default texture.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glDeleteTextures", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glDeleteTextures(
        int p0
      , uint* p1
    );

    /// <summary>
    /// CRT sine of an angle in radians.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"sin", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern double SineDouble(double p0);

    /// <summary>
    /// CRT cosine of an angle in radians.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"cos", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern double CosineDouble(double p0);

    /// <summary>
    /// CRT arc cosine. Its input must lie in [-1, 1], and the result is in radians.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"acos", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern double ArcCosineDouble(double p0);

    /// <summary>
    /// Message form: p1 points to a pointer to a null-terminated narrow string.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"??0exception@std@@QAE@ABQBD@Z", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.ThisCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.exception* ConstructException(
        std.exception* p0
      , sbyte** p1
    );

    /// <summary>
    /// CRT natural logarithm. Zero gives negative infinity and negative input gives NaN.
    /// </summary>
    [DllImport(@"msvcr100.dll", EntryPoint = @"log", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern double NaturalLogDouble(double p0);

    // OpenGL 1.2 to 2.0 and framebuffer-object entry points that glewInit makes sure of.

    [DllImport(@"opengl32.dll", EntryPoint = @"glPixelStorei", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glPixelStorei(uint p0, int p1);

    /// <summary>
    /// Like glTexImage2D with a depth argument after the height.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glTexImage3D", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glTexImage3D(uint p0, int p1, int p2, int p3, int p4, int p5, int p6, uint p7, uint p8, void* p9);

    /// <summary>
    /// Takes the unit enum: the first texture unit's enum plus the unit index. Later glBindTexture
    /// calls bind on that unit.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glActiveTexture", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glActiveTexture(uint p0);

    /// <summary>
    /// Returns a new shader object name for the given type, or 0 on failure.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glCreateShader", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern uint glCreateShader(uint p0);

    /// <summary>
    /// Takes p1 source strings at p2 with their lengths at p3. A length array means the text need
    /// not be null-terminated.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glShaderSource", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glShaderSource(uint p0, int p1, sbyte** p2, int* p3);

    /// <summary>
    /// The result is read back through glGetShaderiv with the compile status enum.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glCompileShader", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glCompileShader(uint p0);

    /// <summary>
    /// Writes the queried integer into p2.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glGetShaderiv", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glGetShaderiv(uint p0, uint p1, int* p2);

    /// <summary>
    /// Writes at most p1 bytes, terminator included, into p3. p2 may be null when the written
    /// length is not needed.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glGetShaderInfoLog", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glGetShaderInfoLog(uint p0, int p1, int* p2, sbyte* p3);

    /// <summary>
    /// Returns a new, empty program object name, or 0 on failure.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glCreateProgram", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern uint glCreateProgram();

    /// <summary>
    /// Attaches shader p1 to program p0, ready for glLinkProgram.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glAttachShader", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glAttachShader(uint p0, uint p1);

    /// <summary>
    /// Links all attached shaders. Success is read back with glGetProgramiv.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glLinkProgram", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glLinkProgram(uint p0);

    /// <summary>
    /// Program counterpart of glGetShaderiv.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glGetProgramiv", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glGetProgramiv(uint p0, uint p1, int* p2);

    /// <summary>
    /// Program counterpart of glGetShaderInfoLog.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glGetProgramInfoLog", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glGetProgramInfoLog(uint p0, int p1, int* p2, sbyte* p3);

    /// <summary>
    /// Makes the program current. Passing 0 returns to the fixed-function pipeline.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glUseProgram", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glUseProgram(uint p0);

    /// <summary>
    /// A shader still attached to a program is only flagged here. It is deleted once it is detached
    /// or its program is deleted.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glDeleteShader", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glDeleteShader(uint p0);

    /// <summary>
    /// Deletes the program. A program that is currently in use is only flagged until it stops being
    /// used.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glDeleteProgram", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glDeleteProgram(uint p0);

    /// <summary>
    /// The managed string is marshalled as a null-terminated ANSI string, since no CharSet is
    /// given. The result is -1 when the name is unknown or the linker removed the uniform as
    /// unused.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glGetUniformLocation", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern int glGetUniformLocation(uint p0, string p1);

    /// <summary>
    /// Sets the uniform in the program currently in use, so glUseProgram must come first. A
    /// location of -1 is ignored silently.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glUniform1i", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glUniform1i(int p0, int p1);

    /// <summary>
    /// Float form of glUniform1i, under the same program and location rules.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glUniform1f", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glUniform1f(int p0, float p1);

    /// <summary>
    /// Uploads p1 vec3 values, 3×p1 floats read from p2.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glUniform3fv", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glUniform3fv(int p0, int p1, float* p2);

    /// <summary>
    /// Writes p0 framebuffer names into p1.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glGenFramebuffers", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glGenFramebuffers(int p0, uint* p1);

    /// <summary>
    /// Binding 0 returns drawing to the window's default framebuffer.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glBindFramebuffer", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glBindFramebuffer(uint p0, uint p1);

    /// <summary>
    /// Arguments are target, attachment point, texture target, texture name and mip level.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glFramebufferTexture2D", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void glFramebufferTexture2D(uint p0, uint p1, uint p2, uint p3, int p4);

    /// <summary>
    /// Frees p0 framebuffer names read from p1.
    /// </summary>
    [DllImport(@"opengl32.dll", EntryPoint = @"glDeleteFramebuffers", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    [
      global::System.Runtime.CompilerServices.MethodImpl(
          global::System.Runtime.CompilerServices.MethodImplOptions.Unmanaged),
      global::System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void glDeleteFramebuffers(int p0, uint* p1);

    /// <summary>
    /// Clamps into [0, 1]: 1.5 gives 1 and -0.2 gives 0. NaN fails the first test, so it becomes 1.
    /// </summary>
    private static float ClampToUnit(float value)
    {
        return value < 1f ? (value > 0f ? value : 0f) : 1f;
    }

    /// <summary>
    /// Colour is treated as four consecutive floats in the order red, green, blue, alpha. Each
    /// setter clamps its channel into [0, 1].
    /// </summary>
    internal unsafe static void SetColourRed(VolVis.Colour* colour, float red)
    {
        ((float*)colour)[0] = ClampToUnit(red);
    }

    internal unsafe static void SetColourGreen(VolVis.Colour* colour, float green)
    {
        ((float*)colour)[1] = ClampToUnit(green);
    }

    internal unsafe static void SetColourBlue(VolVis.Colour* colour, float blue)
    {
        ((float*)colour)[2] = ClampToUnit(blue);
    }

    internal unsafe static void SetColourAlpha(VolVis.Colour* colour, float alpha)
    {
        ((float*)colour)[3] = ClampToUnit(alpha);
    }

    /// <summary>
    /// Returns the colour so the call can be used inline as an argument, as
    /// InitializeTransferFunction does.
    /// </summary>
    internal unsafe static VolVis.Colour* SetColourRgba(VolVis.Colour* colour, float red, float green, float blue, float alpha)
    {
        float* components = (float*)colour;
        components[0] = ClampToUnit(red);
        components[1] = ClampToUnit(green);
        components[2] = ClampToUnit(blue);
        components[3] = ClampToUnit(alpha);
        return colour;
    }

    /// <summary>
    /// Leaves alpha as it was.
    /// </summary>
    internal unsafe static void SetColourRgb(VolVis.Colour* colour, float red, float green, float blue)
    {
        float* components = (float*)colour;
        components[0] = ClampToUnit(red);
        components[1] = ClampToUnit(green);
        components[2] = ClampToUnit(blue);
    }

    /// <summary>
    /// Writes the same values as SetColourRgba but returns nothing.
    /// </summary>
    internal unsafe static void SetColourRgbaClamped(VolVis.Colour* colour, float red, float green, float blue, float alpha)
    {
        float* components = (float*)colour;
        components[0] = ClampToUnit(red);
        components[1] = ClampToUnit(green);
        components[2] = ClampToUnit(blue);
        components[3] = ClampToUnit(alpha);
    }

    /// <summary>
    /// Negative input gives NaN.
    /// </summary>
    internal static float SquareRootFloat(float _X)
    {
        return (float)global::System.Math.Sqrt(_X);
    }

    /// <summary>
    /// Finds the smallest exponent whose power of two is at least value. 100 gives 7 (128), 128
    /// gives 7, and 0 or 1 give 0. Inputs here come from ushort sizes, so the result is at most 16.
    /// </summary>
    internal static byte powerOf2Exp(uint value)
    {
        byte exponent = 0;
        while ((uint)(1 << exponent) < value)
        {
            exponent++;
        }
        return exponent;
    }

    /// <summary>
    /// Fills the volume header: the sizes, their ceil-log2 exponents, the seven non-zero corner
    /// offsets, the last index per axis as floats, then the source, resampled and gradient
    /// buffer pointers. Only the source buffer is allocated here. The other two stay null until
    /// BuildGradientVolume runs.
    /// </summary>
    internal unsafe static VolVis.VolumeData* InitVolumeData(VolVis.VolumeData* volume, ushort _sizeX, ushort _sizeY, ushort _sizeZ)
    {
        // The index into a volume is (z*sizeY + y)*sizeX + x, so one slice is sizeY*sizeX voxels.
        int sizeX = _sizeX;
        int sliceSize = _sizeY * sizeX;
        volume->sizeX = sizeX;
        volume->sizeY = _sizeY;
        volume->sizeZ = _sizeZ;
        volume->log2X = powerOf2Exp(_sizeX);
        volume->log2Y = powerOf2Exp(_sizeY);
        volume->log2Z = powerOf2Exp(_sizeZ);
        // Offsets from a voxel to its seven other cell corners. For sizes 100×50: +x is 1, +y is
        // 100, +xy is 101, +z is 5000, +xz is 5001, +yz is 5100 and +xyz is 5101. The sampling
        // code reads these.
        volume->offsetXY = sizeX + 1;
        volume->offsetZ = sliceSize;
        volume->offsetXZ = sliceSize + 1;
        volume->offsetYZ = sizeX + sliceSize;
        volume->offsetXYZ = sizeX + sliceSize + 1;
        // The largest valid coordinate on each axis. SampleVolumeTrilinear and BuildGradientVolume
        // compare positions against it to keep the upper neighbour inside the grid.
        volume->maxX = _sizeX - 1f;
        volume->maxY = _sizeY - 1f;
        volume->maxZ = _sizeZ - 1f;
        // Two bytes per voxel. When doubling the count would pass the signed 32-bit range, the
        // request becomes uint.MaxValue, so allocation fails instead of returning a buffer smaller
        // than the count.
        uint voxelCount = (uint)_sizeX * _sizeY * _sizeZ;
        volume->pVoxels = (ushort*)NewObject(voxelCount <= 2147483647u ? voxelCount << 1 : uint.MaxValue);
        volume->pResampled = null;
        volume->pGradients = null;
        return volume;
    }

    /// <summary>
    /// Deletes the source, resampled and gradient buffers, which lie in a row, and skips any
    /// that are null. The header itself is not released here.
    /// </summary>
    internal unsafe static void FreeVolumeData(VolVis.VolumeData* volume)
    {
        // Walks pVoxels and the two pointer fields after it as a three-entry array, so the field
        // order in VolumeData must not change.
        ushort** buffers = &volume->pVoxels;
        for (int i = 0; i < 3; i++)
        {
            void* buffer = buffers[i];
            if (buffer != null)
            {
                // These buffers come from NewObject, so delete releases them, not FreeMemory.
                delete(buffer);
            }
        }
    }

    /// <summary>
    /// Trilinear interpolation at a fractional voxel position. Every size must be at least 2,
    /// because the cell base is clamped down to size-2.
    /// </summary>
    internal unsafe static float SampleVolumeTrilinear(VolVis.VolumeData* volume, float x, float y, float z)
    {
        int sizeX = volume->sizeX;
        // At or past the last index, the cell base moves to size-2, so the +1 neighbour stays
        // inside the grid. With sizeX 100 and x 99, ix is 98 and fx becomes 1, putting all x
        // weight on the upper voxel. Negative positions use base 0.
        int ix = x >= volume->maxX ? sizeX - 2 : global::System.Math.Max((int)x, 0);
        int iy = y >= volume->maxY ? volume->sizeY - 2 : global::System.Math.Max((int)y, 0);
        int iz = z >= volume->maxZ ? volume->sizeZ - 2 : global::System.Math.Max((int)z, 0);
        // For x 3.25, ix is 3, fx is 0.25 and gx is 0.75.
        float fx = x - ix;
        float gx = 1f - fx;
        float fy = y - iy;
        float gy = 1f - fy;
        float fz = z - iz;
        // These are products of the y and z fractions: nearLow is (1-fy)(1-fz), nearHigh is
        // fy(1-fz), farLow is (1-fy)fz and farHigh is fy·fz. Multiplied by fx or gx, the eight
        // weights add up to 1.
        float farLow = fz * gy;
        float farHigh = fz * fy;
        float nearLow = gy - farLow;
        float nearHigh = fy - farHigh;
        // The voxel index is (sizeY*iz + iy)*sizeX + ix. The neighbour offsets cached in the header
        // are added to this base: +1, +sizeX, +slice and their combinations.
        ushort* voxel = volume->pVoxels + ((volume->sizeY * iz + iy) * sizeX + ix);
        // Each corner value is multiplied by its x factor and its y-z weight. The sum is done in
        // double to limit rounding over eight terms.
        double sum = (double)voxel[1] * fx * nearLow
            + (double)voxel[0] * gx * nearLow
            + (double)voxel[sizeX] * gx * nearHigh
            + (double)voxel[volume->offsetXY] * fx * nearHigh
            + (double)voxel[volume->offsetZ] * gx * farLow
            + (double)voxel[volume->offsetXZ] * fx * farLow
            + (double)voxel[volume->offsetYZ] * gx * farHigh
            + (double)voxel[volume->offsetXYZ] * fx * farHigh;
        // Scales the weighted voxel value by a fixed factor before returning it as a float.
        return (float)(sum * 1.5259021893143654e-05);
    }

    /// <summary>
    /// Corner i of the cell is read at voxel + offsets[i] and multiplied by weights[i], so both
    /// arrays must use the same corner order.
    /// </summary>
    private unsafe static double WeightedSum(ushort* voxel, int* offsets, float* weights)
    {
        double sum = 0d;
        for (int corner = 0; corner < 8; corner++)
        {
            sum += (double)voxel[offsets[corner]] * weights[corner];
        }
        return sum;
    }

    /// <summary>
    /// Interpolates the difference between two voxel bases at the same eight corners.
    /// BuildGradientVolume passes the following and preceding neighbours along one axis.
    /// </summary>
    private unsafe static double WeightedDifference(ushort* plus, ushort* minus, int* offsets, float* weights)
    {
        double sum = 0d;
        for (int corner = 0; corner < 8; corner++)
        {
            sum += ((double)plus[offsets[corner]] - minus[offsets[corner]]) * weights[corner];
        }
        return sum;
    }

    /// <summary>
    /// Resamples the volume onto a grid of 2^log2X × 2^log2Y × 2^log2Z points. It also writes four
    /// ushorts per point: a gradient direction encoded around 32767.5, and half the gradient
    /// length. InitVolumeData must have set the size, exponent and offset fields first. The two
    /// buffers allocated here are owned through pResampled and pGradients, and FreeVolumeData
    /// releases them.
    /// </summary>
    internal unsafe static void BuildGradientVolume(VolVis.VolumeData* volume)
    {
        byte log2X = volume->log2X;
        byte log2Y = volume->log2Y;
        byte log2Z = volume->log2Z;
        // The grid size is the product of three powers of two. For sizes 100×50×20, the exponents
        // 7, 6 and 5 give 2^18 = 262144 points.
        uint voxelCount = 1u << (log2X + log2Z + log2Y);
        // Two bytes per resampled point, with the same overflow guard as InitVolumeData.
        volume->pResampled = (ushort*)NewObject(voxelCount <= 2147483647u ? voxelCount << 1 : uint.MaxValue);
        // Four ushorts per point, so the byte count is eight times the point count.
        uint gradientCount = voxelCount << 2;
        ushort* gradient = (ushort*)NewObject(gradientCount <= 2147483647u ? gradientCount << 1 : uint.MaxValue);
        volume->pGradients = gradient;

        float maxX = volume->maxX;
        float maxY = volume->maxY;
        float maxZ = volume->maxZ;
        // Steps are set so the first sample lies at 0 and the last at the largest index. For sizeX
        // 100, 128 samples are 99/127 ≈ 0.7795 apart. An exponent of 0 would divide by zero here.
        float stepX = maxX / ((1 << log2X) - 1);
        float stepY = maxY / ((1 << log2Y) - 1);
        float stepZ = maxZ / ((1 << log2Z) - 1);

        int sizeX = volume->sizeX;
        int sizeY = volume->sizeY;
        int sizeZ = volume->sizeZ;
        int sliceSize = volume->offsetZ;
        ushort* data = volume->pVoxels;
        ushort* resampled = volume->pResampled;

        // Corner offsets in the order WeightedSum and WeightedDifference expect: +x, base, +y,
        // +xy, +z, +xz, +yz, +xyz. The weights filled per point follow the same order.
        int* offsets = stackalloc int[8];
        offsets[0] = 1;
        offsets[1] = 0;
        offsets[2] = sizeX;
        offsets[3] = volume->offsetXY;
        offsets[4] = volume->offsetZ;
        offsets[5] = volume->offsetXZ;
        offsets[6] = volume->offsetYZ;
        offsets[7] = volume->offsetXYZ;
        float* weights = stackalloc float[8];

        // Positions grow by repeated addition, so rounding can drift. The clamps against maxX,
        // maxY and maxZ absorb a final position that overshoots.
        float posZ = 0f;
        for (int countZ = 1 << log2Z; countZ > 0; countZ--)
        {
            // Same clamp as in SampleVolumeTrilinear: a position at or past the last index uses
            // cell sizeZ-2, which keeps slice+1 in range.
            int iz = posZ >= maxZ ? sizeZ - 2 : (int)posZ;
            float fz = posZ - iz;
            float gz = 1f - fz;
            ushort* slice = data + sliceSize * iz;
            // Neighbouring slices for the z difference. At the first cell the preceding slice is
            // the cell itself, and at the last cell the following one is, so edge differences span
            // one voxel instead of two.
            ushort* previousSlice = iz > 0 ? slice - sliceSize : slice;
            ushort* nextSlice = iz < sizeZ - 2 ? slice + sliceSize : slice;

            float posY = 0f;
            for (int countY = 1 << log2Y; countY > 0; countY--)
            {
                // The y cell is chosen the same way, and each row pointer depends only on iy, so
                // the rows are set up once per y step.
                int iy = posY >= maxY ? sizeY - 2 : (int)posY;
                float fy = posY - iy;
                // The y-z weights, as in SampleVolumeTrilinear. Computing the far and low terms by
                // subtraction saves two multiplications per row.
                float nearHigh = fy * gz;
                float farHigh = fy * fz;
                float nearLow = gz - nearHigh;
                float farLow = fz - farHigh;
                ushort* row = slice + sizeX * iy;
                ushort* previousSliceRow = previousSlice + sizeX * iy;
                ushort* nextSliceRow = nextSlice + sizeX * iy;
                // Neighbouring rows for the y difference, clamped at the edges like the slices.
                ushort* previousRow = iy > 0 ? row - sizeX : row;
                ushort* nextRow = iy < sizeY - 2 ? row + sizeX : row;

                float posX = 0f;
                for (int countX = 1 << log2X; countX > 0; countX--)
                {
                    // The x cell is clamped the same way. Writing the fx products first lets each
                    // (1-fx) weight come from one subtraction, and the eight weights still add up
                    // to 1.
                    int ix = posX >= maxX ? sizeX - 2 : (int)posX;
                    float fx = posX - ix;
                    weights[0] = fx * nearLow;
                    weights[3] = fx * nearHigh;
                    weights[5] = fx * farLow;
                    weights[7] = fx * farHigh;
                    weights[1] = nearLow - weights[0];
                    weights[2] = nearHigh - weights[3];
                    weights[4] = farLow - weights[5];
                    weights[6] = farHigh - weights[7];

                    // Neighbouring voxels for the x difference, clamped at the row ends. The
                    // resampled value is the weighted sum rounded to nearest by adding 0.5 before
                    // truncating, and the output pointer moves in x-fastest order, the same order
                    // as the gradient buffer.
                    ushort* voxel = row + ix;
                    ushort* previousX = ix > 0 ? voxel - 1 : voxel;
                    ushort* nextX = ix < sizeX - 2 ? voxel + 1 : voxel;

                    *resampled = (ushort)(uint)(WeightedSum(voxel, offsets, weights) + 0.5);
                    resampled++;

                    // Each gradient component is the interpolated difference between following and
                    // preceding neighbours. Away from the edges a difference spans two voxels.
                    float gradientX = (float)WeightedDifference(nextX, previousX, offsets, weights);
                    float gradientY = (float)WeightedDifference(nextRow + ix, previousRow + ix, offsets, weights);
                    float gradientZ = (float)WeightedDifference(nextSliceRow + ix, previousSliceRow + ix, offsets, weights);
                    double dx = gradientX;
                    double dy = gradientY;
                    double dz = gradientZ;
                    // Gradients shorter than 0.001 get a huge scale, so their direction encodes as
                    // about 32767 on every axis and does not divide by a near-zero length.
                    float length = SquareRootFloat((float)(dx * dx + dy * dy + dz * dz));
                    float scale = length < 0.001f ? 1e+10f : (float)(length / 32767.5);

                    // Each component divided by length/32767.5 lies in [-32767.5, 32767.5], and
                    // the shift maps it onto [0, 65535]. For gradient (3, 0, 4), with length 5,
                    // the stored values are 52428, 32767 and 58981.
                    gradient[0] = (ushort)(uint)((double)gradientX / scale + 32767.5);
                    gradient[1] = (ushort)(uint)((double)gradientY / scale + 32767.5);
                    gradient[2] = (ushort)(uint)((double)gradientZ / scale + 32767.5);
                    // For gradient (3, 0, 4) this stores 2, since 2.5 is truncated. In the
                    // interior, halving the two-voxel difference gives the change per voxel.
                    gradient[3] = (ushort)(uint)(length * 0.5);
                    gradient += 4;

                    posX += stepX;
                }
                posY += stepY;
            }
            posZ += stepZ;
        }
    }

    /// <summary>
    /// Returns the resampled grid, not the source data. It is null before
    /// BuildGradientVolume runs.
    /// </summary>
    internal unsafe static ushort* GetVolumeDataPointer(VolVis.VolumeData* volume)
    {
        return volume->pResampled;
    }

    /// <summary>
    /// Four ushorts per resampled point, in the same order as the resampled grid. Null before
    /// BuildGradientVolume runs.
    /// </summary>
    internal unsafe static ushort* GetGradientDataPointer(VolVis.VolumeData* volume)
    {
        return volume->pGradients;
    }

    /// <summary>
    /// Placement new: no memory is allocated, and the object is built in the storage passed in.
    /// </summary>
    internal unsafe static void* PlacementNew(uint size, void* _Where)
    {
        return _Where;
    }

    /// <summary>
    /// Placement delete, which does nothing. Its two-pointer form keeps it apart from the extern
    /// delete that frees memory.
    /// </summary>
    internal unsafe static void delete(void* pointer, void* place)
    {
    }

    /// <summary>
    /// Compiles the file as a shader of the type given and keeps only its id. Compile errors are
    /// written out by CreateShader and are not returned here.
    /// </summary>
    internal unsafe static VolVis.ShaderProgram._Shader* InitShader(VolVis.ShaderProgram._Shader* shader, uint nType, std.NativeWideString* strSourceFile)
    {
        shader->nShaderId = CreateShader(nType, strSourceFile);
        return shader;
    }

    /// <summary>
    /// Forwards to BuildShaderProgram and returns its link result.
    /// </summary>
    internal unsafe static bool LinkShaderProgram(VolVis.ShaderProgram* program, std.NativeWideString* strSourceFile)
    {
        return BuildShaderProgram(program, strSourceFile);
    }

    /// <summary>
    /// The id is 0 until BuildShaderProgram has run, and it is kept even when linking failed.
    /// </summary>
    internal unsafe static uint GetProgramId(VolVis.ShaderProgram* program)
    {
        return program->nProgramId;
    }

    /// <summary>
    /// Compiles the GLSL file that strSourceFile names, relative to the program's folder. When
    /// compiling fails, the compiler's log is written to the error output.
    /// </summary>
    internal unsafe static uint CreateShader(uint nType, std.NativeWideString* strSourceFile)
    {
        // Relative names resolve against the program's base folder. An absolute name is returned
        // unchanged by Path.Combine.
        string fileName = global::System.IO.Path.Combine(
            global::System.AppDomain.CurrentDomain.BaseDirectory, new string(GetWideStringChars(strSourceFile)));
        // A missing or unreadable file throws here, before any GL object is created.
        byte[] source = global::System.IO.File.ReadAllBytes(fileName);
        uint shader = glCreateShader(nType);
        int length = source.Length;
        // The array is pinned only for glShaderSource, which copies the source. Passing the byte
        // length means the file needs no null terminator.
        fixed (byte* text = source)
        {
            sbyte* chars = (sbyte*)text;
            glShaderSource(shader, 1, &chars, &length);
        }
        glCompileShader(shader);
        int status;
        // GL_COMPILE_STATUS
        glGetShaderiv(shader, 35713u, &status);
        // Logs are cut at 4095 bytes plus terminator. The returned length is not needed, because
        // the log is read as a null-terminated string.
        if (status == 0)
        {
            sbyte* log = stackalloc sbyte[4096];
            glGetShaderInfoLog(shader, 4096, null, log);
            global::System.Console.Error.WriteLine(fileName + ": " + new string(log));
        }
        // The id is returned whether or not compiling succeeded, so failure shows up only as the
        // error output and, later, in the program's link status.
        return shader;
    }

    /// <summary>
    /// Compiles the fragment shader into the program's second field and links it into a new
    /// program, whose id goes to the first. False, with the linker's log written to the error
    /// output, when linking fails.
    /// </summary>
    internal unsafe static bool BuildShaderProgram(VolVis.ShaderProgram* program, std.NativeWideString* strSourceFile)
    {
        // Only this fragment shader is attached. With no vertex shader attached, vertex processing
        // stays fixed-function.
        InitFragmentShader(&program->fragmentShader, strSourceFile);
        uint id = glCreateProgram();
        // Stored before linking, so ReleaseShaderProgram can delete the program even when this
        // method returns false.
        program->nProgramId = id;
        glAttachShader(id, program->fragmentShader.nShaderId);
        glLinkProgram(id);
        int status;
        // GL_LINK_STATUS
        glGetProgramiv(id, 35714u, &status);
        // The program id stays set on failure. Callers that get false still have to release the
        // program.
        if (status == 0)
        {
            sbyte* log = stackalloc sbyte[4096];
            glGetProgramInfoLog(id, 4096, null, log);
            global::System.Console.Error.WriteLine(new string(GetWideStringChars(strSourceFile)) + ": " + new string(log));
            return false;
        }
        return true;
    }

    /// <summary>
    /// The program is deleted before the shader. Deleting the program detaches the shader, so the
    /// shader is then really removed and not just flagged.
    /// </summary>
    internal unsafe static void ReleaseShaderProgram(VolVis.ShaderProgram* program)
    {
        glDeleteProgram(program->nProgramId);
        glDeleteShader(program->fragmentShader.nShaderId);
    }

    /// <summary>
    /// Single-precision wrappers over System.Math. Arc cosine input must lie in [-1, 1] or the
    /// result is NaN, and all angles are in radians.
    /// </summary>
    internal static float acosf(float _X)
    {
        return (float)global::System.Math.Acos(_X);
    }

    internal static float CosineFloat(float _X)
    {
        return (float)global::System.Math.Cos(_X);
    }

    internal static float SineFloat(float _X)
    {
        return (float)global::System.Math.Sin(_X);
    }

    internal static float ArcCosineSingle(float _X)
    {
        return (float)global::System.Math.Acos(_X);
    }

    internal static float CosineSingle(float _X)
    {
        return (float)global::System.Math.Cos(_X);
    }

    internal static float SineSingle(float _X)
    {
        return (float)global::System.Math.Sin(_X);
    }

    internal static float SquareRootSingle(float _X)
    {
        return (float)global::System.Math.Sqrt(_X);
    }

    /// <summary>
    /// Releases the GL objects. Bit 1 of flags also deletes the ShaderProgram's own memory, so only
    /// objects from NewObject may be passed with that bit set. Returns the pointer either way.
    /// </summary>
    internal unsafe static void* DisposeShaderProgram(VolVis.ShaderProgram* program, uint flags)
    {
        ReleaseShaderProgram(program);
        if ((flags & 1u) != 0u)
        {
            delete((void*)program);
        }
        return (void*)program;
    }

    /// <summary>
    /// Quaternions are four floats stored as w, x, y, z. Identity is w = 1.
    /// </summary>
    internal unsafe static VolVis.Quaternion* SetQuaternionIdentity(VolVis.Quaternion* quaternion)
    {
        float* components = (float*)quaternion;
        components[0] = 1f;
        components[1] = 0f;
        components[2] = 0f;
        components[3] = 0f;
        return quaternion;
    }

    /// <summary>
    /// Builds the rotation from half-angle sines and cosines. Tracing one angle at a time: alpha
    /// alone gives (cos a/2, sin a/2, 0, 0), a rotation about x; beta alone puts sin b/2 in y;
    /// gamma alone puts sin g/2 in z. Angles are in radians.
    /// </summary>
    internal unsafe static VolVis.Quaternion* SetQuaternionFromEuler(VolVis.Quaternion* quaternion, float alpha, float beta, float gamma)
    {
        float halfAlpha = alpha * 0.5f;
        float halfBeta = beta * 0.5f;
        float halfGamma = gamma * 0.5f;
        float cosAlpha = (float)global::System.Math.Cos(halfAlpha);
        float cosBeta = (float)global::System.Math.Cos(halfBeta);
        float cosGamma = (float)global::System.Math.Cos(halfGamma);
        float sinAlpha = (float)global::System.Math.Sin(halfAlpha);
        float sinBeta = (float)global::System.Math.Sin(halfBeta);
        float sinGamma = (float)global::System.Math.Sin(halfGamma);
        float cosGammaCosBeta = cosGamma * cosBeta;
        float sinGammaCosBeta = sinGamma * cosBeta;
        float sinBetaCosGamma = sinBeta * cosGamma;
        float sinGammaSinBeta = sinGamma * sinBeta;
        float* components = (float*)quaternion;
        components[0] = sinGammaSinBeta * sinAlpha + cosGammaCosBeta * cosAlpha;
        components[1] = cosGammaCosBeta * sinAlpha - sinGammaSinBeta * cosAlpha;
        components[2] = sinGammaCosBeta * sinAlpha + sinBetaCosGamma * cosAlpha;
        components[3] = sinGammaCosBeta * cosAlpha - sinBetaCosGamma * sinAlpha;
        return quaternion;
    }

    /// <summary>
    /// Skips the copy when source and target are the same quaternion.
    /// </summary>
    internal unsafe static VolVis.Quaternion* CopyQuaternion(VolVis.Quaternion* quaternion, VolVis.Quaternion* source)
    {
        if (source != quaternion)
        {
            float* target = (float*)quaternion;
            float* values = (float*)source;
            target[0] = values[0];
            target[1] = values[1];
            target[2] = values[2];
            target[3] = values[3];
        }
        return quaternion;
    }

    /// <summary>
    /// Returns a unit axis and an angle in radians. For w = 0.7071 and z = 0.7071, the axis is (0,
    /// 0, 1) and theta is 2·acos(0.7071) = π/2. The quaternion should be unit length, since w
    /// outside [-1, 1] makes theta NaN.
    /// </summary>
    internal unsafe static void QuaternionToAxisAngle(VolVis.Quaternion* quaternion, float* ax, float* ay, float* az, float* theta)
    {
        float* components = (float*)quaternion;
        double x = components[1];
        double y = components[2];
        double z = components[3];
        float length = (float)global::System.Math.Sqrt((float)(x * x + y * y + z * z));
        // A vector part shorter than 1e-5 has no usable axis. Such input returns a zero angle
        // about y instead of dividing by almost zero.
        if (length > 1e-05f)
        {
            float inverse = (float)(1d / length);
            *ax = components[1] * inverse;
            *ay = inverse * components[2];
            *az = components[3] * inverse;
            *theta = (float)global::System.Math.Acos(components[0]) * 2f;
        }
        else
        {
            *ax = 0f;
            *ay = 1f;
            *az = 0f;
            *theta = 0f;
        }
    }

    /// <summary>
    /// Divides by the four-component length through ScaleQuaternionByInverse.
    /// </summary>
    internal unsafe static VolVis.Quaternion* NormalizeQuaternion(VolVis.Quaternion* quaternion)
    {
        float* components = (float*)quaternion;
        double w = components[0];
        double x = components[1];
        double y = components[2];
        double z = components[3];
        float length = (float)global::System.Math.Sqrt((float)(w * w + x * x + y * y + z * z));
        return ScaleQuaternionByInverse(quaternion, length);
    }

    /// <summary>
    /// Writes the Hamilton product left × right into the middle argument. r[0] is written before
    /// the later rows read a and b again, so result must not be the same quaternion as left or
    /// right.
    /// </summary>
    internal unsafe static VolVis.Quaternion* MultiplyQuaternions(VolVis.Quaternion* left, VolVis.Quaternion* result, VolVis.Quaternion* right)
    {
        float* a = (float*)left;
        float* b = (float*)right;
        float* r = (float*)result;
        r[0] = b[0] * a[0] - b[1] * a[1] - b[2] * a[2] - b[3] * a[3];
        r[1] = a[1] * b[0] + b[1] * a[0] + b[3] * a[2] - a[3] * b[2];
        r[2] = a[2] * b[0] + b[2] * a[0] + b[1] * a[3] - b[3] * a[1];
        r[3] = a[3] * b[0] + b[3] * a[0] + a[1] * b[2] - b[1] * a[2];
        return result;
    }

    /// <summary>
    /// After the three floats, the vector stores pointers to its own components.
    /// Copying the struct by value leaves those pointers aimed at the source.
    /// </summary>
    internal unsafe static VolVis.Vector3* SetVector3(VolVis.Vector3* vector, float x, float y, float z)
    {
        float* components = (float*)vector;
        vector->px = components;
        vector->py = components + 1;
        vector->pz = components + 2;
        components[0] = x;
        components[1] = y;
        components[2] = z;
        return vector;
    }

    /// <summary>
    /// Returns the first of the three stored floats, x, which is where the px pointer also points.
    /// </summary>
    internal unsafe static float* GetVector3Pointer(VolVis.Vector3* vector)
    {
        return (float*)vector;
    }

    /// <summary>
    /// Scales the three components to unit length. Like NormalizeQuaternion, a zero vector gives
    /// non-finite components.
    /// </summary>
    internal unsafe static VolVis.Vector3* NormalizeVector(VolVis.Vector3* vector)
    {
        float* components = (float*)vector;
        double x = components[0];
        double y = components[1];
        double z = components[2];
        // The squares are summed in double and the root is taken in float.
        float inverse = (float)(1d / SquareRootFloat((float)(x * x + y * y + z * z)));
        components[0] *= inverse;
        components[1] *= inverse;
        components[2] *= inverse;
        return vector;
    }

    /// <summary>
    /// Writes w, x, y and z without normalising. SetQuaternion below writes the same values.
    /// </summary>
    internal unsafe static VolVis.Quaternion* SetQuaternionComponents(VolVis.Quaternion* quaternion, float _w, float _x, float _y, float _z)
    {
        float* components = (float*)quaternion;
        components[0] = _w;
        components[1] = _x;
        components[2] = _y;
        components[3] = _z;
        return quaternion;
    }

    /// <summary>
    /// Writes the identity as SetQuaternionIdentity does, without returning the pointer.
    /// </summary>
    internal unsafe static void ResetQuaternion(VolVis.Quaternion* quaternion)
    {
        float* components = (float*)quaternion;
        components[0] = 1f;
        components[1] = 0f;
        components[2] = 0f;
        components[3] = 0f;
    }

    internal unsafe static VolVis.Quaternion* SetQuaternion(VolVis.Quaternion* quaternion, float _w, float _x, float _y, float _z)
    {
        float* components = (float*)quaternion;
        components[0] = _w;
        components[1] = _x;
        components[2] = _y;
        components[3] = _z;
        return quaternion;
    }

    /// <summary>
    /// Square root of QuaternionLengthSquared. It is 1 for a normalised quaternion.
    /// </summary>
    internal unsafe static float QuaternionLength(VolVis.Quaternion* quaternion)
    {
        return (float)global::System.Math.Sqrt(QuaternionLengthSquared(quaternion));
    }

    /// <summary>
    /// Multiplies by 1/s instead of dividing four times. s of 0 gives non-finite components.
    /// </summary>
    internal unsafe static VolVis.Quaternion* ScaleQuaternionByInverse(VolVis.Quaternion* quaternion, float s)
    {
        float inverse = (float)(1d / s);
        float* components = (float*)quaternion;
        components[0] *= inverse;
        components[1] *= inverse;
        components[2] *= inverse;
        components[3] *= inverse;
        return quaternion;
    }

    /// <summary>
    /// Squares are summed in double and then narrowed to float.
    /// </summary>
    internal unsafe static float QuaternionLengthSquared(VolVis.Quaternion* quaternion)
    {
        float* components = (float*)quaternion;
        double w = components[0];
        double x = components[1];
        double y = components[2];
        double z = components[3];
        return (float)(w * w + x * x + y * y + z * z);
    }

    /// <summary>
    /// Multiplies all four components, so the rotation stays the same but the length changes.
    /// </summary>
    internal unsafe static VolVis.Quaternion* ScaleQuaternion(VolVis.Quaternion* quaternion, float s)
    {
        float* components = (float*)quaternion;
        components[0] *= s;
        components[1] *= s;
        components[2] *= s;
        components[3] *= s;
        return quaternion;
    }

    /// <summary>
    /// The type constant is OpenGL's fragment shader type. The id is kept even if compiling failed.
    /// </summary>
    internal unsafe static VolVis.ShaderProgram.FragmentShader* InitFragmentShader(VolVis.ShaderProgram.FragmentShader* shader, std.NativeWideString* strSourceFile)
    {
        shader->nShaderId = CreateShader(35632u, strSourceFile);
        return shader;
    }

    /// <summary>
    /// Getters return the stored channel as it is. The setters above already clamped it.
    /// </summary>
    internal unsafe static float GetColourRed(VolVis.Colour* colour)
    {
        return ((float*)colour)[0];
    }

    internal unsafe static float GetColourGreen(VolVis.Colour* colour)
    {
        return ((float*)colour)[1];
    }

    internal unsafe static float GetColourBlue(VolVis.Colour* colour)
    {
        return ((float*)colour)[2];
    }

    internal unsafe static float GetColourAlpha(VolVis.Colour* colour)
    {
        return ((float*)colour)[3];
    }

    /// <summary>
    /// Indexes the source buffer, with no bounds check on i.
    /// </summary>
    internal unsafe static ushort* GetVoxelPointer(VolVis.VolumeData* volume, int i)
    {
        return volume->pVoxels + i;
    }

    /// <summary>
    /// Natural logarithm in single precision. NaturalLogSingle below does the same.
    /// </summary>
    internal static float NaturalLogFloat(float _X)
    {
        return (float)global::System.Math.Log(_X);
    }

    internal static float NaturalLogSingle(float _X)
    {
        return (float)global::System.Math.Log(_X);
    }

    /// <summary>
    /// Frees the control-point storage. Bit 1 of flags also deletes the TransferFunction's own
    /// memory, which must then come from NewObject.
    /// </summary>
    internal unsafe static void* DisposeTransferFunction(VolVis.TransferFunction* transfer, uint flags)
    {
        ReleaseNativeVector(&transfer->points);
        if ((flags & 1u) != 0u)
        {
            delete((void*)transfer);
        }
        return (void*)transfer;
    }

    /// <summary>
    /// Frees the three voxel buffers, and with bit 1 of flags deletes the VolumeData header itself.
    /// </summary>
    internal unsafe static void* DisposeVolumeData(VolVis.VolumeData* volume, uint flags)
    {
        FreeVolumeData(volume);
        if ((flags & 1u) != 0u)
        {
            delete((void*)volume);
        }
        return (void*)volume;
    }

    /// <summary>
    /// Frees the storage but does not rebuild the RGBA table, which keeps its old entries until
    /// UpdateTransferFunction runs.
    /// </summary>
    internal unsafe static void ResetTransferFunction(VolVis.TransferFunction* transfer)
    {
        ReleaseNativeVector(&transfer->points);
    }

    /// <summary>
    /// No control points, and a table of zeros.
    /// </summary>
    internal unsafe static VolVis.TransferFunction* ConstructTransferFunction(VolVis.TransferFunction* transfer)
    {
        // The vector has to start empty with null pointers, because AddTransferEntry and
        // ReleaseNativeVector test first against null.
        std.NativeVector* points = &transfer->points;
        points->capacity = 0;
        points->first = null;
        points->last = null;
        // With no points, this fills the whole table with zeros.
        UpdateTransferFunction(transfer);
        return transfer;
    }

    /// <summary>
    /// The default function: from transparent black at density 0 to opaque white at 4095.
    /// </summary>
    internal unsafe static void InitializeTransferFunction(VolVis.TransferFunction* transfer)
    {
        // One Colour is reused for both entries. AddTransferEntry copies it into the point, so
        // overwriting it for the second call does not change the first.
        VolVis.Colour colour;
        AddTransferEntry(transfer, 0, SetColourRgba(&colour, 0f, 0f, 0f, 0f));
        AddTransferEntry(transfer, 4095, SetColourRgba(&colour, 1f, 1f, 1f, 1f));
        UpdateTransferFunction(transfer);
    }

    /// <summary>
    /// Removes every control point and keeps the storage.
    /// </summary>
    internal unsafe static void ClearTransferFunction(VolVis.TransferFunction* transfer)
    {
        // Moving last back to first makes the count zero, while capacity and the allocated buffer
        // stay, so later inserts reuse the buffer.
        std.NativeVector* points = &transfer->points;
        points->last = points->first;
        UpdateTransferFunction(transfer);
    }

    /// <summary>
    /// The storage comes from AllocateMemory, so it is released with FreeMemory. Resetting the
    /// fields lets the vector be reused or released again.
    /// </summary>
    internal unsafe static void ReleaseNativeVector(std.NativeVector* vector)
    {
        if (vector->first != null)
        {
            FreeMemory(vector->first);
        }
        vector->capacity = 0;
        vector->first = null;
        vector->last = null;
    }

    /// <summary>
    /// Sets the colour of the control point at density, adding the point in order when there is
    /// none, and returns its index. The storage doubles when it is full.
    /// </summary>
    internal unsafe static int AddTransferEntry(VolVis.TransferFunction* transfer, int density, VolVis.Colour* colour)
    {
        std.NativeVector* points = &transfer->points;
        // Linear scan for the first point whose density is not below the new one. This keeps
        // points sorted by density.
        std.ColourMap.value_type* position = points->first;
        while (position != points->last && position->first < density)
        {
            position++;
        }
        // For points at 0 and 4095, density 1000 stops at index 1 and density 0 at index 0. The
        // index is taken now because growing the storage moves the buffer.
        int index = (int)(position - points->first);
        // A matching density only replaces the colour. Adding 0 again to {0, 4095} changes no
        // order and returns 0.
        if (position == points->last || position->first != density)
        {
            int count = (int)(points->last - points->first);
            if (count == points->capacity)
            {
                // Capacity starts at 4 and then doubles: 4, 8, 16.
                int capacity = count == 0 ? 4 : count * 2;
                std.ColourMap.value_type* storage = (std.ColourMap.value_type*)AllocateMemory((uint)(capacity * sizeof(std.ColourMap.value_type)));
                // Points are copied element by element into the new malloc block, and then the old
                // block is freed.
                for (int i = 0; i < count; i++)
                {
                    storage[i] = points->first[i];
                }
                if (points->first != null)
                {
                    FreeMemory(points->first);
                }
                points->capacity = capacity;
                points->first = storage;
                points->last = storage + count;
            }
            // Rebuilt from the index, because growing may have moved the storage.
            position = points->first + index;
            // Shifts the tail up by one, starting at the last slot. This writes into the slot at
            // last, which the capacity check above guarantees exists.
            for (std.ColourMap.value_type* move = points->last; move != position; move--)
            {
                *move = move[-1];
            }
            // For {0, 4095} plus 1000, the shift moves 4095 up to index 2, and the new point takes
            // index 1.
            points->last++;
            position->first = density;
        }
        // The table is not rebuilt here, so callers must run UpdateTransferFunction for the change
        // to reach the RGBA entries.
        position->second = *colour;
        return index;
    }

    /// <summary>
    /// Rebuilds the 4096 RGBA entries: linear between neighbouring control points, the colour of
    /// the first point below it and of the last point above it, and zero with no points.
    /// </summary>
    internal unsafe static void UpdateTransferFunction(VolVis.TransferFunction* transfer)
    {
        std.NativeVector* points = &transfer->points;
        // Writes 4096 × 4 = 16384 floats starting at this pointer, one RGBA entry per density.
        float* rgba = GetTransferRgbaPointer(transfer);
        std.ColourMap.value_type* next = points->first;
        // Densities rise in step, so next only moves forward, and the whole rebuild passes over
        // the points once.
        for (int density = 0; density < 4096; density++, rgba += 4)
        {
            // Afterwards next is the first point whose density is above the current one, or last
            // when there is none.
            while (next != points->last && next->first <= density)
            {
                next++;
            }
            // Checked after the scan, which does nothing on an empty vector, so an empty function
            // gives all-zero entries.
            if (points->first == points->last)
            {
                rgba[0] = rgba[1] = rgba[2] = rgba[3] = 0f;
                continue;
            }
            // Below the first point, low and high are both that point, so the colour is held. Past
            // the last point, low is the final point and high is the same.
            VolVis.Colour* low = next == points->first ? &next->second : &next[-1].second;
            VolVis.Colour* high = next == points->last ? low : &next->second;
            // For points at 0 and 4095, density 2048 gives t = 2048/4095 ≈ 0.5, and density 4095
            // has moved past the last point, so t is 0 and the colour is the last point's.
            float t = next == points->first || next == points->last
                ? 0f
                : (float)(density - next[-1].first) / (next->first - next[-1].first);
            rgba[0] = GetColourRed(low) + (GetColourRed(high) - GetColourRed(low)) * t;
            rgba[1] = GetColourGreen(low) + (GetColourGreen(high) - GetColourGreen(low)) * t;
            rgba[2] = GetColourBlue(low) + (GetColourBlue(high) - GetColourBlue(low)) * t;
            rgba[3] = GetColourAlpha(low) + (GetColourAlpha(high) - GetColourAlpha(low)) * t;
        }
    }

    /// <summary>
    /// Windows Forms needs a single-threaded apartment on the UI thread. Run blocks until the main
    /// form closes, and then 0 is returned.
    /// </summary>
    [global::System.STAThread]
    internal static int Main(string[] args)
    {
        global::System.Windows.Forms.Application.EnableVisualStyles();
        global::System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
        global::System.Windows.Forms.Application.Run(new VolVis.VolumeVisualisationForm());
        return 0;
    }

    /// <summary>
    /// The iterator holds the transfer's control points and the first of them.
    /// </summary>
    internal unsafe static std.ColourMap.iterator* GetTransferBeginIterator(VolVis.TransferFunction* transfer, std.ColourMap.iterator* result)
    {
        result->ptr = transfer->points.first;
        result->container = &transfer->points;
        return result;
    }

    /// <summary>
    /// Fills result by FindNearestEntry and returns it, so the call can be used inline.
    /// </summary>
    internal unsafe static std.ColourMap.iterator* FindTransferEntry(VolVis.TransferFunction* transfer, std.ColourMap.iterator* result, int key, int tolerance)
    {
        FindNearestEntry(result, &transfer->points, key, tolerance);
        return result;
    }

    /// <summary>
    /// Points result at the control point nearest to key, if it lies within tolerance of it, and
    /// at the end of the vector otherwise.
    /// </summary>
    internal unsafe static void FindNearestEntry(std.ColourMap.iterator* result, std.NativeVector* vector, int key, int tolerance)
    {
        result->container = vector;
        // Starts at the end of the vector, which is the result when no point lies within
        // tolerance.
        result->ptr = vector->last;
        // Starting one past tolerance accepts only distances up to tolerance. A negative tolerance
        // matches nothing.
        int nearest = tolerance + 1;
        for (std.ColourMap.value_type* position = vector->first; position != vector->last; position++)
        {
            int distance = global::System.Math.Abs(position->first - key);
            // The strict comparison keeps the earlier point on ties. For keys {0, 100, 200}, key
            // 150 and tolerance 60, distance 150 fails, 100 is picked at distance 50, and 200 at
            // an equal 50 does not replace it.
            if (distance < nearest)
            {
                nearest = distance;
                result->ptr = position;
            }
        }
    }

    /// <summary>
    /// The RGBA table sits right after the control points.
    /// </summary>
    internal unsafe static float* GetTransferRgbaPointer(VolVis.TransferFunction* transfer)
    {
        return transfer->rgba;
    }

    /// <summary>
    /// Steps the iterator and returns it, so the call can be used inline.
    /// </summary>
    internal unsafe static std.ColourMap.const_iterator* AdvanceConstIterator(std.ColourMap.const_iterator* position)
    {
        IncrementConstIterator(position);
        return position;
    }

    /// <summary>
    /// Moves one element with no end check. Callers must compare against the container's end before
    /// reading.
    /// </summary>
    internal unsafe static void IncrementConstIterator(std.ColourMap.const_iterator* position)
    {
        position->ptr++;
    }
}
