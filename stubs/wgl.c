/*
 * Stand-in for the Windows calls that give a window its OpenGL context: user32's GetDC, gdi32's
 * ChoosePixelFormat, SetPixelFormat and SwapBuffers, opengl32's wglCreateContext, wglMakeCurrent
 * and wglDeleteContext, and kernel32's GetLastError. It does the same with GLX on the X window
 * that Mono's Windows Forms gives as the control's handle, over a display connection of its own.
 */
#include <stdint.h>
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <GL/glx.h>

/* The device context: the window and the visual that SetPixelFormat chose for it. */
typedef struct {
    Window window;
    XVisualInfo *visual;
} DeviceContext;

/* Win32's PIXELFORMATDESCRIPTOR, up to the fields that are read here. */
typedef struct {
    uint16_t nSize, nVersion;
    uint32_t dwFlags;
    uint8_t iPixelType, cColorBits, cRedBits, cRedShift, cGreenBits, cGreenShift, cBlueBits, cBlueShift;
    uint8_t cAlphaBits, cAlphaShift, cAccumBits, cAccumRedBits, cAccumGreenBits, cAccumBlueBits, cAccumAlphaBits;
    uint8_t cDepthBits;
} PixelFormatDescriptor;

#define PFD_DOUBLEBUFFER 1
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PIXEL_FORMAT 2000

static Display *display;
static uint32_t last_error;

static int fail(uint32_t error)
{
    last_error = error;
    return 0;
}

uint32_t GetLastError(void)
{
    return last_error;
}

DeviceContext *GetDC(void *window)
{
    if (display == NULL && (display = XOpenDisplay(NULL)) == NULL) {
        fail(ERROR_INVALID_HANDLE);
        return NULL;
    }
    DeviceContext *dc = calloc(1, sizeof *dc);
    dc->window = (Window)(uintptr_t)window;
    return dc;
}

/* A window keeps the visual it was made with, so the format is that visual when it has GL, RGBA,
   the buffering asked for and at least the depth bits asked for; its id is the format number. */
int ChoosePixelFormat(DeviceContext *dc, const PixelFormatDescriptor *pfd)
{
    XWindowAttributes attributes;
    if (dc == NULL || !XGetWindowAttributes(display, dc->window, &attributes))
        return fail(ERROR_INVALID_HANDLE);
    XVisualInfo wanted = { .visualid = XVisualIDFromVisual(attributes.visual) };
    int count, gl = 0, rgba = 0, doublebuffer = 0, depth = 0;
    XVisualInfo *visual = XGetVisualInfo(display, VisualIDMask, &wanted, &count);
    if (visual != NULL) {
        glXGetConfig(display, visual, GLX_USE_GL, &gl);
        glXGetConfig(display, visual, GLX_RGBA, &rgba);
        glXGetConfig(display, visual, GLX_DOUBLEBUFFER, &doublebuffer);
        glXGetConfig(display, visual, GLX_DEPTH_SIZE, &depth);
        XFree(visual);
    }
    if (!gl || !rgba || !doublebuffer != !(pfd->dwFlags & PFD_DOUBLEBUFFER) || depth < pfd->cDepthBits)
        return fail(ERROR_INVALID_PIXEL_FORMAT);
    return (int)wanted.visualid;
}

int SetPixelFormat(DeviceContext *dc, int format, const PixelFormatDescriptor *pfd)
{
    XVisualInfo wanted = { .visualid = (VisualID)format };
    int count;
    (void)pfd;
    if (dc == NULL || (dc->visual = XGetVisualInfo(display, VisualIDMask, &wanted, &count)) == NULL)
        return fail(ERROR_INVALID_PIXEL_FORMAT);
    return 1;
}

GLXContext wglCreateContext(DeviceContext *dc)
{
    GLXContext context = dc != NULL && dc->visual != NULL ? glXCreateContext(display, dc->visual, NULL, True) : NULL;
    if (context == NULL)
        fail(ERROR_INVALID_PIXEL_FORMAT);
    return context;
}

int wglMakeCurrent(DeviceContext *dc, GLXContext context)
{
    if (dc == NULL ? !glXMakeCurrent(display, None, NULL) : !glXMakeCurrent(display, dc->window, context))
        return fail(ERROR_INVALID_HANDLE);
    return 1;
}

int wglDeleteContext(GLXContext context)
{
    if (glXGetCurrentContext() == context)
        glXMakeCurrent(display, None, NULL);
    glXDestroyContext(display, context);
    return 1;
}

int SwapBuffers(DeviceContext *dc)
{
    glXSwapBuffers(display, dc->window);
    return 1;
}
