// The 3D slice views: the density at the slice's place in the volume texture, looked up in the
// transfer function's 4096 entries.
uniform sampler3D volume;
uniform sampler1D transfer;

void main()
{
    float density = texture3D(volume, gl_TexCoord[0].stp).r * 65535.0;
    gl_FragColor = texture1D(transfer, (density + 0.5) / 4096.0);
}
