/*
 * Shows a loaded volume either freely or as one axis-aligned slice. In 2D modes the slice is held
 * in a CPU buffer of 16-bit pixels and refreshed by the matching _updateSliceTexture method. In 3D
 * modes a fixed quad's texture coordinates address the volume, and setSlice writes only the depth
 * component. setRenderMode, setSlice and OnResize all route through updateSlice and
 * _updateSliceScale, which rewrite the shared vertex and texture coordinate arrays. Setters store
 * their value and call Invalidate, and the ones that change buffer needs call
 * updateFrameBufferObjects first. Slice indices step a quarter voxel along the chosen axis.
 */
namespace VolVis {
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal partial class VolumeRenderControl : OpenGLControl {
        /// <summary>
        /// The low bits pick the axis (0 for XY, 1 for XZ, 2 for YZ) and the value 16 or 32 picks
        /// the 2D or 3D family. Slice2D and Slice3D alias XY2D and XY and serve as masks: rm &amp;
        /// Slice2D is non-zero only for 16–18, and rm &amp; Slice3D only for 32–34.
        /// </summary>
        public enum RenderMode {
            Free,
            Slice2D = 16,
            XY2D = 16,
            XZ2D = 17,
            YZ2D = 18,
            Slice3D = 32,
            XY = 32,
            XZ = 33,
            YZ = 34
        }

        /// <summary>
        /// Null until a volume is loaded. The slice and resize methods return 0 or do nothing while
        /// it is null, but renderCube reads it unchecked.
        /// </summary>
        protected unsafe VolumeData* pVolumeData;

        protected RenderMode renderMode;

        /// <summary>
        /// Current slice in quarter-voxel steps; setRenderMode keeps it below getSliceCount for the
        /// new mode.
        /// </summary>
        protected ushort nSlice;

        protected float fSlice;

        protected uint nSliceTextureID;

        protected uint nVolumeID;

        protected uint nGradientID;

        /// <summary>
        /// CPU buffer for the 2D slice, two bytes per pixel. It is freed on every mode change and
        /// reallocated by updateSlice only in 2D modes.
        /// </summary>
        protected unsafe ushort* pSlice;

        /// <summary>
        /// Eight floats: four (x, y) corners of the slice quad, counter-clockwise from bottom-left,
        /// as written by _updateSliceScale.
        /// </summary>
        protected unsafe float* fvSliceVertexCoordinates;

        /// <summary>
        /// Twelve floats. 2D modes use the first eight as four (s, t) pairs, and 3D modes use all
        /// twelve as four (s, t, r) triples.
        /// </summary>
        protected unsafe float* fvSliceTextureCoordinates;

        protected unsafe ShaderProgram* pshTransferTexture;

        protected unsafe ShaderProgram* pshTransferVolume;

        protected uint nTransferTextureID;

        protected float fDistance;

        protected uint nFBFrontTexture;

        protected uint nFBBackTexture;

        protected uint nFBFront;

        protected uint nFBBack;

        protected unsafe Quaternion* pqRotation;

        protected unsafe Vector3* pvLight;

        protected bool b32BitFBO;

        protected bool bInterleave;

        protected float fSpecular;

        protected float fStep;

        protected float fThreshold;

        protected unsafe ShaderProgram* pshVolume;

        /// <summary>
        /// Screen position, not client position, recorded at the last mouse press.
        /// </summary>
        protected Point ptMouse;

        public unsafe VolumeRenderControl() {
            bool constructed = false;
            try {
                this.pVolumeData = null;
                this.renderMode = RenderMode.Free;
                this.nSlice = 0;
                this.fSlice = 0F;
                this.pSlice = null;
                // 32 bytes hold 8 floats and 48 bytes hold 12 floats, matching the two layouts
                // above.
                this.fvSliceVertexCoordinates = (float*)Module1.AllocateMemory(32U);
                this.fvSliceTextureCoordinates = (float*)Module1.AllocateMemory(48U);
                this.pshTransferTexture = null;
                this.pshTransferVolume = null;
                this.fDistance = -2F;
                Quaternion* rotation = (Quaternion*)Module1.NewObject((uint)sizeof(Quaternion));
                bool rotationCreated = false;
                try {
                    if (rotation != null) {
                        // The identity quaternion (w = 1 with a zero vector part) starts the view
                        // unrotated.
                        rotation->w = 1f;
                        rotation->x = 0f;
                        rotation->y = 0f;
                        rotation->z = 0f;
                        rotationCreated = true;
                        this.pqRotation = rotation;
                    } else {
                        this.pqRotation = null;
                        rotationCreated = true;
                    }
                } finally {
                    // The block is deleted only if a throw happens before the flag is set;
                    // otherwise the field owns it.
                    if (!rotationCreated) {
                        Module1.delete(rotation);
                    }
                }
                Vector3* lightVector;
                // Three floats, then a pointer to each of those floats.
                Vector3* light = (Vector3*)Module1.NewObject((uint)sizeof(Vector3));
                bool lightCreated = false;
                try {
                    if (light != null) {
                        light->px = &light->x;
                        light->py = &light->y;
                        light->pz = &light->z;
                        // The direction (1, -1, -1) becomes about (0.577, -0.577, -0.577) after
                        // the normalization below.
                        light->x = 1f;
                        light->y = -1f;
                        light->z = -1f;
                        lightVector = light;
                        lightCreated = true;
                    } else {
                        lightVector = null;
                        lightCreated = true;
                    }
                } finally {
                    if (!lightCreated) {
                        Module1.delete(light);
                    }
                }
                this.pvLight = lightVector;
                Module1.NormalizeVector(this.pvLight);
                this.b32BitFBO = false;
                this.bInterleave = true;
                this.fSpecular = 100f;
                this.fStep = 0.005f;
                this.fThreshold = 0.00125f;
                constructed = true;
            } finally {
                if (!constructed) {
                    base.Dispose(true);
                }
            }
        }

        public bool get32BitFBO() {
            return this.b32BitFBO;
        }

        public bool getInterleave() {
            return this.bInterleave;
        }

        public RenderMode getRenderMode() {
            return this.renderMode;
        }

        /// <summary>
        /// Returns 0 with no volume, even if nSlice still holds an older index.
        /// </summary>
        public unsafe ushort getSlice() {
            if (pVolumeData != null) {
                return nSlice;
            } else {
                return 0;
            }
        }

        public unsafe ushort getSliceCount() {
            VolumeData* pData = pVolumeData;
            ushort result;
            if (pData == null) {
                result = 0;
            } else {
                switch (this.renderMode) {
                    case RenderMode.XY2D:
                    case RenderMode.XY:
                        // There are four steps per voxel, minus two: sizeZ = 64 gives 254 slices,
                        // indices 0..253. Free mode falls through to 0.
                        result = (ushort)(pData->sizeZ * 4 - 2);
                        break;
                    case RenderMode.XZ2D:
                    case RenderMode.XZ:
                        result = (ushort)(pData->sizeY * 4 - 2);
                        break;
                    case RenderMode.YZ2D:
                    case RenderMode.YZ:
                        result = (ushort)(pData->sizeX * 4 - 2);
                        break;
                    default:
                        result = 0;
                        break;
                }
            }
            return result;
        }

        public float getSpecular() {
            return this.fSpecular;
        }

        public float getStep() {
            return this.fStep;
        }

        public float getThreshold() {
            return this.fThreshold;
        }

        public unsafe void set32BitFBO(bool enable) {
            this.b32BitFBO = enable;
            // Buffers are rebuilt with the new precision before the repaint uses them.
            this.updateFrameBufferObjects();
            this.Invalidate();
        }

        public unsafe void setInterleave(bool interleave) {
            this.bInterleave = interleave;
            this.Invalidate();
        }

        public unsafe void setRenderMode(RenderMode rm) {
            // Setting the current mode again does nothing, not even a repaint.
            if (this.renderMode != rm) {
                this.renderMode = rm;
                if ((rm & (RenderMode.Slice2D | RenderMode.Slice3D)) != RenderMode.Free) {
                    // getSliceCount already sees the new mode, because renderMode was assigned
                    // first. For example, nSlice = 200 resets to 0 when switching to YZ with sizeX
                    // = 32, where the count is 126.
                    if (this.nSlice >= this.getSliceCount()) {
                        this.nSlice = 0;
                    }
                    // The old buffer is sized for the previous plane, so it is dropped here.
                    // updateSlice allocates a new one only for 2D modes.
                    if (this.pSlice != null) {
                        Module1.FreeMemory(this.pSlice);
                        this.pSlice = null;
                    }
                    this.updateSlice();
                } else if (rm == RenderMode.Free) {
                    // Leaving slice modes rebuilds the buffers for the current control size.
                    this.updateFrameBufferObjects();
                }
                this.Invalidate();
            }
        }

        public unsafe void setSlice(ushort slice) {
            float coordinate;
            VolumeData* pData = pVolumeData;
            if (pData != null) {
                VolumeRenderControl.RenderMode rm = renderMode;
                // Only 2D modes store the index and skip a repeat. 3D modes rewrite the coordinate
                // on every call and leave nSlice unchanged.
                if ((rm & RenderMode.Slice2D) != RenderMode.Free) {
                    if (nSlice == slice) {
                        return;
                    }
                    nSlice = slice;
                }
                switch (rm) {
                    case RenderMode.XY2D:
                        this._updateSliceTextureXY();
                        break;
                    case RenderMode.XZ2D:
                        this._updateSliceTextureXZ();
                        break;
                    case RenderMode.YZ2D:
                        this._updateSliceTextureYZ();
                        break;
                    case RenderMode.XY:
                        // The value is the center of the quarter-voxel step, normalized. With
                        // sizeZ = 64, slice 0 gives 0.5/64 ≈ 0.008 and slice 253 gives 63.75/64 ≈
                        // 0.996.
                        coordinate = (float)((slice * 0.25 + 0.5) / pData->sizeZ);
                        // The r component of all four triples, so the whole quad samples one
                        // depth.
                        fvSliceTextureCoordinates[2] = 
                            fvSliceTextureCoordinates[5] = 
                            fvSliceTextureCoordinates[8] = 
                            fvSliceTextureCoordinates[11] = coordinate;
                        break;
                    case RenderMode.XZ:
                        coordinate = (float)((slice * 0.25 + 0.5) / pData->sizeY);
                        // Here the slice axis is Y, so the t component of each triple is written.
                        fvSliceTextureCoordinates[1] =
                            fvSliceTextureCoordinates[4] =
                            fvSliceTextureCoordinates[7] =
                            fvSliceTextureCoordinates[10] = coordinate;
                        break;
                    case RenderMode.YZ:
                        coordinate = (float)((slice * 0.25 + 0.5) / pData->sizeX);
                        // Here the slice axis is X, so the s component of each triple is written.
                        fvSliceTextureCoordinates[0] = 
                            fvSliceTextureCoordinates[3] = 
                            fvSliceTextureCoordinates[6] =
                            fvSliceTextureCoordinates[9] = coordinate;
                        break;
                    default:
                        // Free mode has no slice, so nothing changes and no repaint is requested.
                        return;
                }
                Invalidate();
            }
        }

        public void setSpecular(float specular) {
            this.fSpecular = specular;
            this.Invalidate();
        }

        public void setStep(float step) {
            this.fStep = step;
            this.Invalidate();
        }

        public void setThreshold(float threshold) {
            this.fThreshold = threshold;
            this.Invalidate();
        }

        public unsafe void setTransferFunction(float* ptf) {
            // Replaces the whole 4096-entry 1D transfer texture from ptf. This needs the GL
            // context made current in OnHandleCreated.
            Module1.glBindTexture(3552U, this.nTransferTextureID);
            Module1.glTexImage1D(3552U, 0, 6408, 4096, 0, 6408U, 5126U, ptf);
            this.Invalidate();
        }

        protected unsafe void _updateSliceScale(int nWidth, int nHeight) {
            float height;
            float width;
            // Computes half-extents for the quad in the second pass's space, where the short
            // control side spans -0.5..0.5. For a 256x128 image (aspect 2) in an 800x600 control
            // (aspect 1.333), scale = min(2, 1.333) × 0.5 = 0.667, giving width 0.667 and height
            // 0.333, which fills the control width.
            float imageAspect = (float)nWidth / nHeight;
            float scale = 0.5F;
            // A wide image in a tall control keeps scale 0.5, which is the full half-width there;
            // a 256x128 image becomes 0.5 by 0.25.
            if (nWidth > nHeight) {
                if (base.Width > base.Height) {
                    float controlAspect = (float)base.Width / base.Height;
                    scale = (imageAspect < controlAspect ? imageAspect : controlAspect) * 0.5F;
                }
                width = scale;
                height = scale / imageAspect;
            } else {
                // A tall or square image in a wide control keeps height 0.5; in a tall control,
                // scale shrinks so the image fits both the image and control aspects.
                if (base.Width < base.Height) {
                    float controlAspect = (float)base.Width / base.Height;
                    scale = 0.5F / (imageAspect > controlAspect ? imageAspect : controlAspect);
                }
                width = scale * imageAspect;
                height = scale;
            }
            // The corners run (-w, -h), (w, -h), (w, h), (-w, h), matching the texture corner
            // order below.
            fvSliceVertexCoordinates[0] = fvSliceVertexCoordinates[6] = -width;
            fvSliceVertexCoordinates[4] = fvSliceVertexCoordinates[2] = width;
            fvSliceVertexCoordinates[1] = fvSliceVertexCoordinates[3] = -height;
            fvSliceVertexCoordinates[7] = fvSliceVertexCoordinates[5] = height;
        }

        protected unsafe void updateSlice() {
            VolumeData* pData = pVolumeData;
            if (pData != null) {
                uint pixels, height, width;
                switch (renderMode) {
                    case RenderMode.XY2D:
                    case RenderMode.XY:
                        // The plane's width and height axes here (X by Y, X by Z, Y by Z) must
                        // match the pairs used in OnResize.
                        height = (uint)pData->sizeY;
                        width = (uint)pData->sizeX;
                        pixels = width * height;
                        this._updateSliceScale((int)width, (int)height);
                        break;
                    case RenderMode.XZ2D:
                    case RenderMode.XZ:
                        height = (uint)pData->sizeZ;
                        width = (uint)pData->sizeX;
                        pixels = height * width;
                        this._updateSliceScale((int)width, (int)height);
                        break;
                    case RenderMode.YZ2D:
                    case RenderMode.YZ:
                        height = (uint)pData->sizeZ;
                        width = (uint)pData->sizeY;
                        pixels = height * width;
                        this._updateSliceScale((int)width, (int)height);
                        break;
                    default:
                        return;
                }
                // 2D modes copy the slice on the CPU into a 16-bit buffer of that many pixels.
                if ((this.renderMode & RenderMode.Slice2D) != RenderMode.Free) {
                    if (this.pSlice != null) {
                        Module1.FreeMemory(this.pSlice);
                    }
                    // Two bytes per pixel; if doubling would overflow 32 bits the count saturates
                    // at UInt32.MaxValue. A 512x512 plane needs 262144 pixels and 524288 bytes.
                    uint byteCount = (pixels <= (uint)Int32.MaxValue) ? (pixels << 1) : UInt32.MaxValue;
                    this.pSlice = (ushort*)Module1.AllocateMemory(byteCount);
                    // The unit square is mapped onto the quad as (0,0), (1,0), (1,1), (0,1).
                    this.fvSliceTextureCoordinates[0] = this.fvSliceTextureCoordinates[6] = 0f;
                    this.fvSliceTextureCoordinates[2] = this.fvSliceTextureCoordinates[4] = 1f;
                    this.fvSliceTextureCoordinates[1] = this.fvSliceTextureCoordinates[3] = 0f;
                    this.fvSliceTextureCoordinates[5] = this.fvSliceTextureCoordinates[7] = 1f;
                    switch (renderMode) {
                        case RenderMode.XY2D:
                            this._updateSliceTextureXY();
                            break;
                        case RenderMode.XZ2D:
                            this._updateSliceTextureXZ();
                            break;
                        case RenderMode.YZ2D:
                            this._updateSliceTextureYZ();
                            break;
                    }
                    return;
                }
                // Only the two in-plane components are set here; the slice-axis component is left
                // for setSlice to write.
                switch (renderMode) {
                    case RenderMode.XY:
                        // XY: s runs across and t runs up, matching the quad's corner order.
                        fvSliceTextureCoordinates[0] = 
                            fvSliceTextureCoordinates[9] = 0f;
                        fvSliceTextureCoordinates[3] =
                            fvSliceTextureCoordinates[6] = 1f;
                        fvSliceTextureCoordinates[1] = 
                            fvSliceTextureCoordinates[4] = 0f;
                        fvSliceTextureCoordinates[7] = 
                            fvSliceTextureCoordinates[10] = 1f;
                        return;
                    case RenderMode.XZ:
                        // XZ: s runs across and r runs up.
                        fvSliceTextureCoordinates[0] = 
                            fvSliceTextureCoordinates[9] = 0f;
                        fvSliceTextureCoordinates[3] = 
                            fvSliceTextureCoordinates[6] = 1f;
                        fvSliceTextureCoordinates[2] = 
                            fvSliceTextureCoordinates[5] = 0f;
                        fvSliceTextureCoordinates[8] = 
                            fvSliceTextureCoordinates[11] = 1f;
                        return;
                    case RenderMode.YZ:
                        // YZ: t runs across and r runs up.
                        fvSliceTextureCoordinates[1] = 
                            fvSliceTextureCoordinates[10] = 0f;
                        fvSliceTextureCoordinates[4] = 
                            fvSliceTextureCoordinates[7] = 1f;
                        fvSliceTextureCoordinates[2] = 
                            fvSliceTextureCoordinates[5] = 0f;
                        fvSliceTextureCoordinates[8] = 
                            fvSliceTextureCoordinates[11] = 1f;
                        return;
                    default:
                        return;
                }
            }
        }

        protected unsafe void renderCube() {
            VolumeData* pData = pVolumeData;
            // Requires a loaded volume; pVolumeData is dereferenced without a check.
            float x = pData->sizeX;
            float y = pData->sizeY;
            float z = pData->sizeZ;
            float max, x1, y1, z1;
            if (x > y) {
                max = x > z ? x : z;
            } else {
                max = y > z ? y : z;
            }
            // The longest side becomes 1, so the box spans -0.5..0.5 along it. A 256x256x128
            // volume gives half-sizes 0.5, 0.5 and 0.25.
            max *= 2;
            x /= max;
            y /= max;
            z /= max;
            // y1 and z1 are assigned inside the first vertex's arguments and x1 inside the
            // sixth's, so those calls must stay first. Each color channel is 1 exactly where its
            // axis is positive: red for +x, green for +y, blue for +z.
            Module1.glBegin(7);
            Module1.glColor3f(1F, 0F, 0F);
            Module1.glVertex3f(x, y1 = -y, z1 = -z);
            Module1.glColor3f(1F, 1F, 0F);
            Module1.glVertex3f(x,  y, z1);
            Module1.glColor3f(1F, 1F, 1F);
            Module1.glVertex3f(x,  y, z);
            Module1.glColor3f(1F, 0F, 1F);
            Module1.glVertex3f(x, y1, z);
            Module1.glColor3f(1F, 0F, 0F);
            Module1.glVertex3f(x, y1, z1);
            Module1.glColor3f(0F, 0F, 0F);
            Module1.glVertex3f(x1 = -x, y1, z1);
            Module1.glColor3f(0F, 1F, 0F);
            Module1.glVertex3f(x1,  y, z1);
            Module1.glColor3f(1F, 1F, 0F);
            Module1.glVertex3f(x,  y, z1);
            Module1.glColor3f(1F, 0F, 0F);
            Module1.glVertex3f(x, y1, z1);
            Module1.glColor3f(1F, 0F, 1F);
            Module1.glVertex3f(x, y1, z);
            Module1.glColor3f(0F, 0F, 1F);
            Module1.glVertex3f(x1, y1, z);
            Module1.glColor3f(0F, 0F, 0F);
            Module1.glVertex3f(x1, y1, z1);
            Module1.glColor3f(0F, 1F, 1F);
            Module1.glVertex3f(x1,  y, z);
            Module1.glColor3f(0F, 0F, 1F);
            Module1.glVertex3f(x1, y1, z);
            Module1.glColor3f(1F, 0F, 1F);
            Module1.glVertex3f(x, y1, z);
            Module1.glColor3f(1F, 1F, 1F);
            Module1.glVertex3f(x,  y, z);
            Module1.glColor3f(0F, 1F, 1F);
            Module1.glVertex3f(x1,  y, z);
            Module1.glColor3f(0F, 1F, 0F);
            Module1.glVertex3f(x1,  y, z1);
            Module1.glColor3f(0F, 0F, 0F);
            Module1.glVertex3f(x1, y1, z1);
            Module1.glColor3f(0F, 0F, 1F);
            Module1.glVertex3f(x1, y1, z);
            Module1.glColor3f(0F, 1F, 1F);
            Module1.glVertex3f(x1,  y, z);
            Module1.glColor3f(1F, 1F, 1F);
            Module1.glVertex3f(x,  y, z);
            Module1.glColor3f(1F, 1F, 0F);
            Module1.glVertex3f(x,  y, z1);
            Module1.glColor3f(0F, 1F, 0F);
            Module1.glVertex3f(x1,  y, z1);
            Module1.glEnd();
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            // The cursor changes for the drag, and the press position is stored as the drag's
            // reference point.
            base.Cursor = Cursors.SizeAll;
            this.ptMouse = Control.MousePosition;
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.Cursor = Cursors.Default;
        }

        protected override unsafe void OnResize(EventArgs e) {
            // The base sets the GL viewport to the new size before the slice quad or buffers are
            // adjusted.
            base.OnResize(e);
            VolumeData* pData = this.pVolumeData;
            if (pData != null) {
                switch (this.renderMode) {
                    // Free mode resizes the buffers; slice modes only rescale the quad, using the
                    // same axis pairs as updateSlice.
                    case RenderMode.Free:
                        this.updateFrameBufferObjects();
                        break;
                    case RenderMode.XY2D:
                    case RenderMode.XY:
                        this._updateSliceScale(pData->sizeX, pData->sizeY);
                        break;
                    case RenderMode.XZ2D:
                    case RenderMode.XZ:
                        this._updateSliceScale(pData->sizeX, pData->sizeZ);
                        break;
                    case RenderMode.YZ2D:
                    case RenderMode.YZ:
                        this._updateSliceScale(pData->sizeY, pData->sizeZ);
                        break;
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    // Derived resources are released first, while the base still holds the render
                    // context. The finally block ensures the base's context deletion runs even if
                    // that release throws.
                    this.ReleaseResources();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }
}
