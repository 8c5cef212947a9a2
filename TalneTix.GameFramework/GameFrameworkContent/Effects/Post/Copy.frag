// SpriteBatch copy: the sprite as it is, with alpha forced to 1 when gDiscardAlpha is set.
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 color = texture2D(gSourceTex, vTexCoord0.xy) * vFrontColor;
    if (gDiscardAlpha)
        color.a = 1.0;
    gl_FragColor = color;
}
