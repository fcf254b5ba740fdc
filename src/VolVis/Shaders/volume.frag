// The Free view: each pixel's ray runs from the box's front face to its back face (their volume
// coordinates are in the front and back textures) in steps of the given length. Each sample is
// coloured by the transfer function, lit along its gradient, and composited front to back until
// the remaining transparency falls below the threshold.
uniform sampler2D front;
uniform sampler2D back;
uniform sampler3D volume;
uniform sampler3D gradients;
uniform sampler1D transfer;
uniform float step;
uniform float threshold;
uniform float specular;
uniform vec3 light;
uniform bool interleave;

void main()
{
    vec4 start = texture2D(front, gl_TexCoord[0].st);
    if (start.a == 0.0)
        discard;
    vec3 ray = texture2D(back, gl_TexCoord[0].st).rgb - start.rgb;
    float rayLength = length(ray);
    vec3 direction = ray / max(rayLength, 1e-6);
    vec3 halfway = normalize(-light - direction);
    // Neighbouring pixels start a quarter step apart, in a 2 x 2 pattern.
    vec2 pixel = mod(floor(gl_FragCoord.xy), 2.0);
    float position = interleave ? (pixel.x * 2.0 + pixel.y) * 0.25 * step : 0.0;
    vec4 colour = vec4(0.0);
    for (; position < rayLength; position += step)
    {
        vec3 location = start.rgb + direction * position;
        float density = texture3D(volume, location).r * 65535.0;
        vec4 source = texture1D(transfer, (density + 0.5) / 4096.0);
        vec3 gradient = texture3D(gradients, location).rgb * 2.0 - 1.0;
        if (dot(gradient, gradient) > 0.01)
        {
            vec3 normal = normalize(gradient);
            float diffuse = abs(dot(normal, light));
            float highlight = pow(abs(dot(normal, halfway)), specular);
            source.rgb = source.rgb * (0.3 + 0.7 * diffuse) + vec3(highlight);
        }
        colour += (1.0 - colour.a) * vec4(source.rgb * source.a, source.a);
        if (1.0 - colour.a < threshold)
            break;
    }
    gl_FragColor = colour;
}
