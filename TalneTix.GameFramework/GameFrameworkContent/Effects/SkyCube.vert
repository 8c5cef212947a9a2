// Sky cube vertex shader: the model's positions are the directions looked up in the cube texture.
attribute vec4 a_Position0;
varying vec3 vDirection;

void main()
{
    vDirection = a_Position0.xyz;
    gl_Position = fixup(vec4(a_Position0.xyz, 1.0) * gViewProjXf);
}
