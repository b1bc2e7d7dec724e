/*
 * Camera image effect that draws every rendered frame through a material loaded from Resources,
 * using the Hidden/TiltShiftHdrLensBlur shader. Each frame it passes blur area, blur size, nitro
 * and color to the shader. OnEnable sets up the material if it is missing and Start sets it up
 * again, so it exists before the first OnRenderImage. The effect also runs in the editor and in
 * the scene view.
 */
using System;

using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("Lighting Box/Tilt Shift")]
[ImageEffectAllowedInSceneView]
public class TiltShiftHdr : MonoBehaviour
{
    [Range(0.0f, 1.0f)]
    public float nitro;

    public Shader tiltShiftShader;
    private Material tiltShiftMaterial;

    [Range(0.0f, 1.0f)]
    public float blurSize = 1.0f;

    [Range(0.15f, 0.35f)]
    public float blurArea = 0.2f;

    public Color color = Color.white;

    private void Start()
    {
        tiltShiftShader = Shader.Find("Hidden/TiltShiftHdrLensBlur");
        tiltShiftMaterial = Resources.Load("TiltShiftHdr") as Material;

        tiltShiftMaterial.shader = tiltShiftShader;
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Blur area is sent negated, so the inspector range 0.15–0.35 reaches the shader as -0.15
        // to -0.35.
        tiltShiftMaterial.SetFloat("_BlurArea", -blurArea);
        tiltShiftMaterial.SetFloat("_BlurSize", blurSize);
        tiltShiftMaterial.SetFloat("_Nitro", nitro);
        tiltShiftMaterial.SetColor("_Color", color);

        RenderTexture renderTexture = destination;

        // Pass 0 writes the processed source straight into the destination.
        Graphics.Blit(source, renderTexture, tiltShiftMaterial, 0);

        if (renderTexture != destination)
        {
            RenderTexture.ReleaseTemporary(renderTexture);
        }
    }

    private void OnEnable()
    {
        if (tiltShiftMaterial == null)
        {
            tiltShiftShader = Shader.Find("Hidden/TiltShiftHdrLensBlur");
            tiltShiftMaterial = Resources.Load("TiltShiftHdr") as Material;

            tiltShiftMaterial.shader = tiltShiftShader;
        }
    }
}
