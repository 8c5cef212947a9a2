// Shadow-map vertex shader: position seen from the light, its depth and the texture coordinate.
// With INSTANCED the instance stream adds the rows of the instance's world matrix.
attribute vec4 a_Position0;
attribute vec4 a_TextureCoordinate0;
#ifdef INSTANCED
attribute vec4 a_BlendWeight0;
attribute vec4 a_BlendWeight1;
attribute vec4 a_BlendWeight2;
attribute vec4 a_BlendWeight3;
#endif
varying vec2 vDepth;
varying vec2 vTexCoord;

void main()
{
    vec4 position = a_Position0 * gWorldXf;
#ifdef INSTANCED
    position = position.x * a_BlendWeight0 + position.y * a_BlendWeight1 + position.z * a_BlendWeight2 + position.w * a_BlendWeight3;
#endif
    vec4 clip = position * gShadowViewProjXf;
    vDepth = clip.zw;
    vTexCoord = a_TextureCoordinate0.xy;
    gl_Position = fixup(clip);
}
