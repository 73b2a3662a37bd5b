/*
 * Renders the camera image through a sepia shader material, passing blend to the shader as _Blend.
 * If no shader is assigned, it is looked up by name and the component is enabled.
 */
using System;
using UnityEngine;

[AddComponentMenu("Image Effects/Sepia Effect")]
[ExecuteInEditMode]
public class SepiaEffect : UnityStandardAssets.ImageEffects.ImageEffectBase 
{
    // 0-1
    [Range(0.0f, 1.0f)]
    public float blend;

    // requires shader and enables script
    protected override void Start()
    {
        base.Start();
        if (!shader)
        {
            shader = Shader.Find("Custom/SepiaEffect");
            this.enabled = true;
        }
        // This overrides any blend value set in the inspector.
        blend = 1f;
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination) 
    {
        // send shader values
        material.SetFloat("_Blend", blend);

        // Render .
        Graphics.Blit(source, destination, material);
    }
}
