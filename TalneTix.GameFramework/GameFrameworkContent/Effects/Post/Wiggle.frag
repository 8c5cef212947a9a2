// SpriteBatch ripple: u is shifted by a sine along v and v by a sine along u, with gRepeatFactor waves
// across the texture moving at gSpeed radians a second; the largest shift is gAmplitude hundredths of
// the texture.
varying vec4 vTexCoord0;

void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 phase = 6.2831853 * gRepeatFactor * uv + gSpeed * gTime;
    gl_FragColor = texture2D(gSourceTex, uv + 0.01 * gAmplitude * sin(phase.yx));
}
