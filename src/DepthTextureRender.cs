/*
 * Renders this camera's image through a material built from depthShader, asks the camera to
 * produce a depth texture, and lets callers scale the far clip plane.
 */
using System;
using UnityEngine;

public class DepthTextureRender : MonoBehaviour
{
    public Shader depthShader;

    [NonSerialized]
    private Material depth;

    [NonSerialized]
    private Camera depthCam;
    private float baseFarPlane;

    void Awake()
    {
        depth = new Material(depthShader);
        depth.hideFlags = HideFlags.HideAndDontSave;

        depthCam = GetComponent<Camera>();
        depthCam.depthTextureMode = DepthTextureMode.Depth;

        baseFarPlane = depthCam.farClipPlane;
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, depth);
    }

    void OnDestroy()
    {
        Destroy(depth);
    }

	public void UpdateDepthCamFarPlaneScale(float newFarplaneScale)
	{
        // The scale is relative to the far plane read in Awake, so a base of 1000 with a scale of
        // 0.5 gives 500.
        depthCam.farClipPlane = baseFarPlane * newFarplaneScale;
    }
}
