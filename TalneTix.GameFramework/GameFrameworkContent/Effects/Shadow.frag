// Shadow-map pixel shader: z/w from the light in red; texels with alpha below 0.5 cast no shadow.
varying vec2 vDepth;
varying vec2 vTexCoord;

void main()
{
    if (texture2D(gColorTex, vTexCoord).a < 0.5)
        discard;
    gl_FragColor = vec4(vDepth.x / vDepth.y, 0.0, 0.0, 1.0);
}
