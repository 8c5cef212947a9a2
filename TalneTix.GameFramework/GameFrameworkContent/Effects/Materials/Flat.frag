// Pixel shader of the unlit material: texture * tint.
varying vec2 vTexCoord;
varying vec4 vTint;

void main()
{
    gl_FragColor = texture2D(gColorTex, vTexCoord) * vTint;
}
