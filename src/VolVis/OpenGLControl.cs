/*
 * Hosts a Win32 OpenGL context inside a Windows Forms control. Subclasses draw through three hooks
 * that OnPaint runs in order, after one clear and before one buffer swap. The first hook gets a
 * perspective projection, the second a unit-scaled orthographic one, and the third a pixel-scaled
 * orthographic one. The context is created once the window handle exists and is deleted in
 * Dispose.
 */
namespace VolVis {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Microsoft.VisualC;

    public class OpenGLControl : Control {
        /// <summary>
        /// Fetched with GetDC on the window handle in OnHandleCreated and kept, because SwapBuffers
        /// in OnPaint needs the same device context.
        /// </summary>
        protected unsafe HDC__* DeviceContext;

        /// <summary>
        /// Null until OnHandleCreated succeeds, and set back to null after deletion.
        /// </summary>
        protected unsafe HGLRC__* RenderContext;

        public unsafe OpenGLControl() {
            bool constructed = false;
            try {
                this.DeviceContext = null;
                this.RenderContext = null;
                // The control paints everything itself during WM_PAINT with no background erase,
                // so nothing overwrites the swapped GL frame, and each resize forces a full
                // repaint.
                this.SetStyle(
                    ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint,
                    true
                );
                // Windows Forms double buffering is turned off because the pixel format supplies
                // its own back buffer, which SwapBuffers presents.
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
                this.Dock = DockStyle.Fill;
                this.DoubleBuffered = false;
                constructed = true;
            } finally {
                // If any setup step throws, the base control is disposed before the exception
                // leaves the constructor.
                if (!constructed) {
                    base.Dispose(true);
                }
            }
        }

        protected override CreateParams CreateParams {
            get {
                CreateParams createParams = base.CreateParams;
                createParams.ClassStyle |= 3 | 32;
                return createParams;
            }
        }

        /// <summary>
        /// Makes the window's GL context: an RGBA, double-buffered pixel format with a depth
        /// buffer, then a rendering context that is made current.
        /// </summary>
        protected override unsafe void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            tagPIXELFORMATDESCRIPTOR pfd = new tagPIXELFORMATDESCRIPTOR();
            pfd.nSize = (ushort)sizeof(tagPIXELFORMATDESCRIPTOR);
            pfd.nVersion = 1;
            // PFD_DRAW_TO_WINDOW | PFD_SUPPORT_OPENGL | PFD_DOUBLEBUFFER, and PFD_TYPE_RGBA (0).
            pfd.dwFlags = 4U | 32U | 1U;
            pfd.cColorBits = 24;
            pfd.cDepthBits = 16;
            this.DeviceContext = Module1.GetDC((HWND__*)this.Handle.ToPointer());
            int format = Module1.ChoosePixelFormat(this.DeviceContext, &pfd);
            // The chain stops at the first failing step, so GetLastError reports that step's code.
            // RenderContext is assigned inside the condition, so it stays set for Dispose even
            // when making it current fails.
            if (format == 0 || Module1.SetPixelFormat(this.DeviceContext, format, &pfd) == 0
                || (this.RenderContext = Module1.wglCreateContext(this.DeviceContext)) == null
                || Module1.wglMakeCurrent(this.DeviceContext, this.RenderContext) == 0) {
                throw new InvalidOperationException("No OpenGL context for the window, error " + Module1.GetLastError());
            }
        }

        /// <summary>
        /// The handle field is cleared after deletion, so a second Dispose deletes nothing.
        /// </summary>
        private unsafe void DeleteRenderContext() {
            if (this.RenderContext != null) {
                Module1.wglDeleteContext(this.RenderContext);
                this.RenderContext = null;
            }
        }

        protected override unsafe void OnPaint(PaintEventArgs e) {
            double height = this.Height;
            double width = this.Width;
            double halfWidth;
            double halfHeight;
            // The shorter side always spans -0.5..0.5. At 800x600, halfHeight = 0.5 and halfWidth
            // = 800 / 1200 = 0.667.
            if (height <= width) {
                halfHeight = 0.5;
                halfWidth = width / (height * 2.0);
            } else {
                halfHeight = height / (width * 2.0);
                halfWidth = 0.5;
            }
            // The clear runs once, before all three passes, so each pass draws over the ones
            // before it.
            Module1.glClear(16640U);
            Module1.glMatrixMode(5889U);
            Module1.glLoadIdentity();
            // The aspect is width over height, so at 800x600 the frustum is 1.333 times wider than
            // it is tall.
            Module1.gluPerspective(45.0, width / height, 0.01, 100.0);
            Module1.glMatrixMode(5888U);
            Module1.glLoadIdentity();
            this.OnRenderScene();
            // Second pass: the short side spans -0.5..0.5, so content sized in those units keeps
            // its proportions at any control shape.
            Module1.glMatrixMode(5889U);
            Module1.glLoadIdentity();
            Module1.gluOrtho2D(-halfWidth, halfWidth, -halfHeight, halfHeight);
            Module1.glMatrixMode(5888U);
            Module1.glLoadIdentity();
            this.OnRenderScene2D();
            Module1.glMatrixMode(5889U);
            Module1.glLoadIdentity();
            // Third pass: one unit equals one pixel with the origin at the bottom left, so at
            // 800x600 x runs 0..799 and y runs 0..599.
            Module1.gluOrtho2D(0.0, width - 1.0, 0.0, height - 1.0);
            Module1.glMatrixMode(5888U);
            Module1.glLoadIdentity();
            this.OnRenderHUD();
            Module1.SwapBuffers(this.DeviceContext);
            base.OnPaint(e);
        }

        protected override void OnResize(EventArgs e) {
            // The viewport is set before the base raises Resize and triggers the repaint, so both
            // of those see the new size.
            this.OnResize();
            base.OnResize(e);
        }

        protected void OnResize() {
            Module1.glViewport(0, 0, base.Width, base.Height);
        }

        /// <summary>
        /// Hooks that run in the pass order described above; the empty defaults leave that pass
        /// blank.
        /// </summary>
        protected virtual void OnRenderScene() {
        }

        protected virtual void OnRenderScene2D() {
        }

        protected virtual void OnRenderHUD() {
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    // The finally block makes sure base disposal still runs if deleting the
                    // context throws.
                    this.DeleteRenderContext();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }
}
