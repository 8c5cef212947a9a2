// Sky cube pixel shader: the cube texture times the tint.
varying vec3 vDirection;

void main()
{
    gl_FragColor = textureCube(gCubeTex, vDirection) * gTint;
}
