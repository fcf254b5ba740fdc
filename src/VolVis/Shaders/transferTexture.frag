// The 2D plane views: each density of the slice texture, 16-bit voxel values, looked up in the
// transfer function's 4096 entries.
uniform sampler2D slice;
uniform sampler1D transfer;

void main()
{
    float density = texture2D(slice, gl_TexCoord[0].st).r * 65535.0;
    gl_FragColor = texture1D(transfer, (density + 0.5) / 4096.0);
}
