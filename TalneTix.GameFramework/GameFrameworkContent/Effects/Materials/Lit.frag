// Pixel shader of the lit materials: texture * tint * (ambient + directional + two point lights, each
// point light fading linearly to nothing at its radius) + specular from the directional light.
// gDirLightDirection points from the scene toward the light. With SHADOWED the directional light is
// shadowed through the shadow map.
varying vec3 vWorldPos;
varying vec3 vNormal;
varying vec2 vTexCoord;
varying vec4 vTint;

vec3 pointLight(vec3 normal, vec3 position, vec4 color, float radius)
{
    vec3 toLight = position - vWorldPos;
    float dist = length(toLight);
    float falloff = clamp(1.0 - dist / max(radius, 0.0001), 0.0, 1.0);
    return color.rgb * max(dot(normal, toLight / max(dist, 0.0001)), 0.0) * falloff;
}

#ifdef SHADOWED
// 0 where something nearer to the light covers this point, else 1. The map holds z/w of the shadow
// projection in red, with v growing downward (MonoGame flips what is drawn into render targets).
float lightVisibility()
{
    vec4 clip = vec4(vWorldPos, 1.0) * gShadowViewProjXf;
    vec3 ndc = clip.xyz / clip.w;
    vec2 uv = vec2(0.5 + 0.5 * ndc.x, 0.5 - 0.5 * ndc.y);
    if (uv.x < 0.0 || uv.x > 1.0 || uv.y < 0.0 || uv.y > 1.0 || ndc.z > 1.0)
        return 1.0;
    return ndc.z - 0.002 <= texture2D(gShadowMap, uv).r ? 1.0 : 0.0;
}
#endif

void main()
{
    vec3 normal = normalize(vNormal);
    vec3 toLight = normalize(gDirLightDirection);
    float visibility = 1.0;
#ifdef SHADOWED
    visibility = lightVisibility();
#endif
    vec3 light = gAmbientColor.rgb + gDirLightColor.rgb * max(dot(normal, toLight), 0.0) * visibility
        + pointLight(normal, gPointLight0Position, gPointLight0Color, gPointLight0Radius)
        + pointLight(normal, gPointLight1Position, gPointLight1Color, gPointLight1Radius);
    vec3 halfway = normalize(toLight + normalize(gEyePosition - vWorldPos));
    float specular = gSpecularAmount * pow(max(dot(normal, halfway), 0.0), gSpecularPower) * visibility;
    vec4 color = texture2D(gColorTex, vTexCoord) * vTint;
    gl_FragColor = vec4(color.rgb * light + gDirLightColor.rgb * specular, color.a);
}
