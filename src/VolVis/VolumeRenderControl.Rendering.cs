namespace VolVis {
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The GL objects of the control and the drawing of each view.
    /// </summary>
    internal partial class VolumeRenderControl {
        /// <summary>
        /// Runs once the base class has made the context current: the extensions, the textures,
        /// the framebuffers and the three shader programs.
        /// </summary>
        protected override unsafe void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            // Shaders and 3D textures, framebuffer objects and float textures.
            byte[] extensions = System.Text.Encoding.ASCII.GetBytes("GL_VERSION_2_0 GL_ARB_framebuffer_object GL_ARB_texture_float\0");
            fixed (byte* names = extensions) {
                if (Module1.glewInit() != 0U || Module1.glewIsSupported((sbyte*)names) == 0) {
                    throw new NotSupportedException("OpenGL 2.0 with framebuffer objects and float textures is needed.");
                }
            }
            // GL_UNPACK_ALIGNMENT: rows of 16-bit slice texels need not fill whole words.
            Module1.glPixelStorei(3317U, 2);
            uint* textures = stackalloc uint[6];
            Module1.glGenTextures(6, textures);
            this.nTransferTextureID = _initTexture(3552U, textures[0]);
            this.nSliceTextureID = _initTexture(3553U, textures[1]);
            this.nVolumeID = _initTexture(32879U, textures[2]);
            this.nGradientID = _initTexture(32879U, textures[3]);
            this.nFBFrontTexture = _initTexture(3553U, textures[4]);
            this.nFBBackTexture = _initTexture(3553U, textures[5]);
            uint* framebuffers = stackalloc uint[2];
            Module1.glGenFramebuffers(2, framebuffers);
            this.nFBFront = framebuffers[0];
            this.nFBBack = framebuffers[1];
            this.updateFrameBufferObjects();
            this.pshTransferTexture = _loadShaderProgram("transferTexture.frag");
            this.pshTransferVolume = _loadShaderProgram("transferVolume.frag");
            this.pshVolume = _loadShaderProgram("volume.frag");
        }

        /// <summary>
        /// Linear filtering and edge clamping on every axis of the texture (GL_TEXTURE_1D, _2D or
        /// _3D).
        /// </summary>
        private static uint _initTexture(uint target, uint id) {
            Module1.glBindTexture(target, id);
            // GL_TEXTURE_MIN_FILTER and GL_TEXTURE_MAG_FILTER: GL_LINEAR.
            Module1.glTexParameteri(target, 10241U, 9729);
            Module1.glTexParameteri(target, 10240U, 9729);
            // GL_TEXTURE_WRAP_S, _T and _R: GL_CLAMP_TO_EDGE.
            Module1.glTexParameteri(target, 10242U, 33071);
            Module1.glTexParameteri(target, 10243U, 33071);
            Module1.glTexParameteri(target, 32882U, 33071);
            return id;
        }

        private static unsafe ShaderProgram* _loadShaderProgram(string fileName) {
            std.NativeWideString name;
            fixed (char* chars = fileName) {
                Module1.AssignWideString(&name, chars);
            }
            ShaderProgram* program = (ShaderProgram*)Module1.NewObject((uint)sizeof(ShaderProgram));
            Module1.LinkShaderProgram(program, &name);
            Module1.DestroyWideString(&name);
            return program;
        }

        /// <summary>
        /// Binds the texture to the unit and hands the unit to the program's sampler.
        /// </summary>
        private static unsafe void _bindTexture(ShaderProgram* program, string sampler, int unit, uint target, uint id) {
            // GL_TEXTURE0 + unit
            Module1.glActiveTexture(33984U + (uint)unit);
            Module1.glBindTexture(target, id);
            Module1.glUniform1i(_uniform(program, sampler), unit);
        }

        private static unsafe int _uniform(ShaderProgram* program, string name) {
            return Module1.glGetUniformLocation(Module1.GetProgramId(program), name);
        }

        /// <summary>
        /// Sizes the colour textures of the front and back framebuffers to the control, as 16-bit
        /// floats or, with b32BitFBO, 32-bit floats.
        /// </summary>
        protected unsafe void updateFrameBufferObjects() {
            this._attachFrameBufferTexture(this.nFBFront, this.nFBFrontTexture);
            this._attachFrameBufferTexture(this.nFBBack, this.nFBBackTexture);
        }

        private unsafe void _attachFrameBufferTexture(uint framebuffer, uint texture) {
            Module1.glBindTexture(3553U, texture);
            // GL_RGBA32F or GL_RGBA16F, from GL_RGBA and GL_FLOAT.
            Module1.glTexImage2D(3553U, 0, this.b32BitFBO ? 34836 : 34842, base.Width, base.Height, 0, 6408U, 5126U, null);
            // GL_FRAMEBUFFER, GL_COLOR_ATTACHMENT0
            Module1.glBindFramebuffer(36160U, framebuffer);
            Module1.glFramebufferTexture2D(36160U, 36064U, 3553U, texture, 0);
            Module1.glBindFramebuffer(36160U, 0U);
        }

        /// <summary>
        /// Keeps the volume and uploads its resampled grid and gradients as the 3D textures
        /// nVolumeID and nGradientID; null drops them.
        /// </summary>
        public unsafe void setVolumeData(VolumeData* pData) {
            this.pVolumeData = pData;
            int width = 0, height = 0, depth = 0;
            if (pData != null) {
                width = 1 << pData->log2X;
                height = 1 << pData->log2Y;
                depth = 1 << pData->log2Z;
            }
            // GL_LUMINANCE16 from GL_LUMINANCE, and GL_RGBA16 from GL_RGBA, of GL_UNSIGNED_SHORT.
            Module1.glBindTexture(32879U, this.nVolumeID);
            Module1.glTexImage3D(32879U, 0, 32834, width, height, depth, 0, 6409U, 5123U,
                pData != null ? Module1.GetVolumeDataPointer(pData) : null);
            Module1.glBindTexture(32879U, this.nGradientID);
            Module1.glTexImage3D(32879U, 0, 32859, width, height, depth, 0, 6408U, 5123U,
                pData != null ? Module1.GetGradientDataPointer(pData) : null);
            if (pData != null) {
                this.updateSlice();
                this.updateFrameBufferObjects();
            }
            this.Invalidate();
        }

        protected unsafe void _updateSliceTextureXY() {
            this._updateSliceTexture(2, 0, 1);
        }

        protected unsafe void _updateSliceTextureXZ() {
            this._updateSliceTexture(1, 0, 2);
        }

        protected unsafe void _updateSliceTextureYZ() {
            this._updateSliceTexture(0, 1, 2);
        }

        /// <summary>
        /// Fills pSlice with the slice that lies nSlice quarter voxels deep along axis (0 is x, 1
        /// y, 2 z), row by row along vAxis, and uploads it to nSliceTextureID. The depth stops at
        /// the last voxel, where the sampler's edge cell ends.
        /// </summary>
        private unsafe void _updateSliceTexture(int axis, int uAxis, int vAxis) {
            VolumeData* pData = this.pVolumeData;
            int* size = (int*)pData;
            float* position = stackalloc float[3];
            position[axis] = Math.Min(this.nSlice * 0.25f, (&pData->maxX)[axis]);
            ushort* texel = this.pSlice;
            for (int v = 0; v < size[vAxis]; v++) {
                position[vAxis] = v;
                for (int u = 0; u < size[uAxis]; u++) {
                    position[uAxis] = u;
                    *texel++ = (ushort)(Module1.SampleVolumeTrilinear(pData, position[0], position[1], position[2]) * 65535f + 0.5f);
                }
            }
            Module1.glBindTexture(3553U, this.nSliceTextureID);
            Module1.glTexImage2D(3553U, 0, 32834, size[uAxis], size[vAxis], 0, 6409U, 5123U, this.pSlice);
        }

        /// <summary>
        /// The 3D views: the volume, or the slice through it, turned by pqRotation fDistance in
        /// front of the eye.
        /// </summary>
        protected override unsafe void OnRenderScene() {
            if (this.pVolumeData == null || (this.renderMode & RenderMode.Slice2D) != RenderMode.Free) {
                return;
            }
            Module1.glTranslatef(0f, 0f, this.fDistance);
            float ax, ay, az, theta;
            Module1.QuaternionToAxisAngle(this.pqRotation, &ax, &ay, &az, &theta);
            Module1.glRotatef(theta * (float)(180.0 / Math.PI), ax, ay, az);
            if (this.renderMode == RenderMode.Free) {
                this._renderVolume();
            } else {
                this._renderSlice3D();
            }
        }

        /// <summary>
        /// The slice quad inside the box that renderCube draws, its texture coordinates into the
        /// volume texture.
        /// </summary>
        private unsafe void _renderSlice3D() {
            VolumeData* pData = this.pVolumeData;
            float max = Math.Max(pData->sizeX, Math.Max(pData->sizeY, pData->sizeZ));
            ShaderProgram* program = this.pshTransferVolume;
            Module1.glUseProgram(Module1.GetProgramId(program));
            _bindTexture(program, "volume", 0, 32879U, this.nVolumeID);
            _bindTexture(program, "transfer", 1, 3552U, this.nTransferTextureID);
            Module1.glBegin(7);
            for (int i = 0; i < 12; i += 3) {
                float* coordinates = this.fvSliceTextureCoordinates + i;
                Module1.glTexCoord3fv(coordinates);
                Module1.glVertex3f((coordinates[0] - 0.5f) * pData->sizeX / max,
                    (coordinates[1] - 0.5f) * pData->sizeY / max,
                    (coordinates[2] - 0.5f) * pData->sizeZ / max);
            }
            Module1.glEnd();
            Module1.glUseProgram(0U);
        }

        /// <summary>
        /// Raycasting: the box's back faces into the back framebuffer and its front faces into the
        /// front one, their colours being volume coordinates, then pshVolume over the whole view
        /// marches each ray from the front to the back position.
        /// </summary>
        private unsafe void _renderVolume() {
            // GL_CULL_FACE; GL_FRONT culled leaves the back faces, GL_BACK the front ones.
            Module1.glEnable(2884U);
            Module1.glCullFace(1028U);
            this._renderCubeInto(this.nFBBack);
            Module1.glCullFace(1029U);
            this._renderCubeInto(this.nFBFront);
            Module1.glDisable(2884U);
            Module1.glMatrixMode(5889U);
            Module1.glLoadIdentity();
            Module1.glMatrixMode(5888U);
            Module1.glLoadIdentity();
            ShaderProgram* program = this.pshVolume;
            Module1.glUseProgram(Module1.GetProgramId(program));
            _bindTexture(program, "front", 0, 3553U, this.nFBFrontTexture);
            _bindTexture(program, "back", 1, 3553U, this.nFBBackTexture);
            _bindTexture(program, "volume", 2, 32879U, this.nVolumeID);
            _bindTexture(program, "gradients", 3, 32879U, this.nGradientID);
            _bindTexture(program, "transfer", 4, 3552U, this.nTransferTextureID);
            Module1.glUniform1f(_uniform(program, "step"), this.fStep);
            Module1.glUniform1f(_uniform(program, "threshold"), this.fThreshold);
            Module1.glUniform1f(_uniform(program, "specular"), this.fSpecular);
            Module1.glUniform3fv(_uniform(program, "light"), 1, Module1.GetVector3Pointer(this.pvLight));
            Module1.glUniform1i(_uniform(program, "interleave"), this.bInterleave ? 1 : 0);
            Module1.glBegin(7);
            Module1.glTexCoord2f(0f, 0f);
            Module1.glVertex2f(-1f, -1f);
            Module1.glTexCoord2f(1f, 0f);
            Module1.glVertex2f(1f, -1f);
            Module1.glTexCoord2f(1f, 1f);
            Module1.glVertex2f(1f, 1f);
            Module1.glTexCoord2f(0f, 1f);
            Module1.glVertex2f(-1f, 1f);
            Module1.glEnd();
            Module1.glUseProgram(0U);
        }

        private void _renderCubeInto(uint framebuffer) {
            Module1.glBindFramebuffer(36160U, framebuffer);
            // GL_COLOR_BUFFER_BIT; alpha 0 marks the pixels that no face covers.
            Module1.glClear(16384U);
            this.renderCube();
            Module1.glBindFramebuffer(36160U, 0U);
        }

        /// <summary>
        /// The 2D plane views: the slice texture on the quad that _updateSliceScale fits into the
        /// view, coloured by the transfer function.
        /// </summary>
        protected override unsafe void OnRenderScene2D() {
            if (this.pVolumeData == null || (this.renderMode & RenderMode.Slice2D) == RenderMode.Free) {
                return;
            }
            ShaderProgram* program = this.pshTransferTexture;
            Module1.glUseProgram(Module1.GetProgramId(program));
            _bindTexture(program, "slice", 0, 3553U, this.nSliceTextureID);
            _bindTexture(program, "transfer", 1, 3552U, this.nTransferTextureID);
            Module1.glBegin(7);
            for (int i = 0; i < 8; i += 2) {
                Module1.glTexCoord2fv(this.fvSliceTextureCoordinates + i);
                Module1.glVertex2fv(this.fvSliceVertexCoordinates + i);
            }
            Module1.glEnd();
            Module1.glUseProgram(0U);
        }

        /// <summary>
        /// A drag turns the 3D views: moving across turns about the y axis, moving up or down about
        /// the x axis, 0.01 radians a pixel.
        /// </summary>
        protected override unsafe void OnMouseMove(MouseEventArgs e) {
            if (e.Button == MouseButtons.None) {
                return;
            }
            Point position = Control.MousePosition;
            Quaternion turn, rotation;
            Module1.SetQuaternionFromEuler(&turn, (position.Y - this.ptMouse.Y) * 0.01f, (position.X - this.ptMouse.X) * 0.01f, 0f);
            Module1.MultiplyQuaternions(&turn, &rotation, this.pqRotation);
            Module1.CopyQuaternion(this.pqRotation, Module1.NormalizeQuaternion(&rotation));
            this.ptMouse = position;
            this.Invalidate();
        }

        /// <summary>
        /// Frees all the control holds: its coordinate arrays, rotation, light and slice buffer,
        /// and its textures, framebuffers and shader programs.
        /// </summary>
        protected unsafe void ReleaseResources() {
            Module1.FreeMemory(this.fvSliceVertexCoordinates);
            Module1.FreeMemory(this.fvSliceTextureCoordinates);
            Module1.FreeMemory(this.pSlice);
            Module1.delete(this.pqRotation);
            Module1.delete(this.pvLight);
            this.fvSliceVertexCoordinates = this.fvSliceTextureCoordinates = null;
            this.pSlice = null;
            this.pqRotation = null;
            this.pvLight = null;
            uint* ids = stackalloc uint[6] { this.nTransferTextureID, this.nSliceTextureID, this.nVolumeID, this.nGradientID, this.nFBFrontTexture, this.nFBBackTexture };
            Module1.glDeleteTextures(6, ids);
            ids[0] = this.nFBFront;
            ids[1] = this.nFBBack;
            Module1.glDeleteFramebuffers(2, ids);
            ShaderProgram** programs = stackalloc ShaderProgram*[3] { this.pshTransferTexture, this.pshTransferVolume, this.pshVolume };
            for (int i = 0; i < 3; i++) {
                if (programs[i] != null) {
                    Module1.DisposeShaderProgram(programs[i], 1U);
                }
            }
            this.pshTransferTexture = this.pshTransferVolume = this.pshVolume = null;
        }
    }
}
