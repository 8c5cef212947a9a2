// SpriteBatch tone map: 1 - exp(-colour * exposure), opaque.
varying vec4 vTexCoord0;

void main()
{
    vec3 color = texture2D(gSourceTex, vTexCoord0.xy).rgb;
    gl_FragColor = vec4(1.0 - exp(-color * gExposure), 1.0);
}
