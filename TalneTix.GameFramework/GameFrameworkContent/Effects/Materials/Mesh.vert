// Vertex shader of the material effects: world position, normal, texture coordinate and tint.
// With INSTANCED the instance stream adds the rows of the instance's world matrix and its tint.
attribute vec4 a_Position0;
attribute vec4 a_Normal0;
attribute vec4 a_TextureCoordinate0;
#ifdef INSTANCED
attribute vec4 a_BlendWeight0;
attribute vec4 a_BlendWeight1;
attribute vec4 a_BlendWeight2;
attribute vec4 a_BlendWeight3;
attribute vec4 a_BlendWeight4;
#endif
varying vec3 vWorldPos;
varying vec3 vNormal;
varying vec2 vTexCoord;
varying vec4 vTint;

void main()
{
    vec4 position = a_Position0 * gWorldXf;
    vec4 normal = vec4(a_Normal0.xyz, 0.0) * gWorldXf;
    vTint = gTint;
#ifdef INSTANCED
    // A row vector times the instance matrix is its rows weighted by the vector's components.
    position = position.x * a_BlendWeight0 + position.y * a_BlendWeight1 + position.z * a_BlendWeight2 + position.w * a_BlendWeight3;
    normal = normal.x * a_BlendWeight0 + normal.y * a_BlendWeight1 + normal.z * a_BlendWeight2;
    vTint *= a_BlendWeight4;
#endif
    vWorldPos = position.xyz;
    vNormal = normal.xyz;
    vTexCoord = a_TextureCoordinate0.xy;
    gl_Position = fixup(position * gViewProjXf);
}
