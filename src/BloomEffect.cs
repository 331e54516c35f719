using System;
using UnityEngine;

/// <summary>
/// Bloom on the player's camera: the bright parts are blurred down a chain of halved textures and
/// back up, then added to the image, reduced with depth from the depth camera.
/// </summary>
public class BloomEffect : MonoBehaviour
{
    // Passes of the bloom shader
    private const int BoxDownPrefilterPass = 0;
    private const int BoxDownPass = 1;
    private const int BoxUpPass = 2;
    private const int ApplyBloomPass = 3;
    private const int BloomOnlyPass = 4;
    private const int DepthAttenuationPass = 5;

    public Shader bloomShader;

    [SerializeField] private DepthTextureRender depthTextureRender;
    [SerializeField] private RenderTexture depthTexture;

    [Range(0, 20)] public int iterations = 4;
    [Range(0f, 2f)] public float threshold = 1f;
    [Range(0f, 1f)] public float softThreshold = 0.5f;
    [Range(0f, 10f)] public float intensity = 1f;

    [Range(0f, 1f)] public float attenuation = 0.5f;
    [Range(0f, 10f)] public float attenuationDistanceScale = 1f;
    [Range(0f, 1f)] public float maxBloomReduction = 0.8f;

    [NonSerialized]
    private Material bloom;

    // 0 the scene with bloom, 1 the bloom alone, 2 the depth attenuation
    private int viewMode = 0;

    private void Awake()
    {
        bloom = new Material(bloomShader);
        bloom.hideFlags = HideFlags.HideAndDontSave;
    }

    private void OnDestroy()
    {
        Destroy(bloom);
    }

    public void ChangeViewMode(int mode)
    {
        viewMode = mode;
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        depthTextureRender.UpdateDepthCamFarPlaneScale(attenuationDistanceScale);

        bloom.SetFloat("_Threshold", threshold);
        bloom.SetFloat("_Knee", threshold * softThreshold);
        bloom.SetFloat("_Attenuation", attenuation);
        bloom.SetFloat("_MaxBloomReduction", maxBloomReduction);

        // Each level halves the one before; none gets a side below 2 pixels.
        RenderTexture[] chain = new RenderTexture[iterations];
        RenderTexture current = source;
        int width = source.width / 2;
        int height = source.height / 2;
        int levels = 0;
        for (; levels < iterations && width >= 2 && height >= 2; levels++)
        {
            chain[levels] = RenderTexture.GetTemporary(width, height);
            Graphics.Blit(current, chain[levels], bloom, levels == 0 ? BoxDownPrefilterPass : BoxDownPass);
            current = chain[levels];
            width /= 2;
            height /= 2;
        }

        // Back up the chain, each level added into the one above.
        for (int i = levels - 2; i >= 0; i--)
        {
            Graphics.Blit(current, chain[i], bloom, BoxUpPass);
            current = chain[i];
        }

        // Without a level there is no bloom to add.
        bloom.SetFloat("_Intensity", levels > 0 ? intensity : 0f);
        bloom.SetTexture("_BloomTex", current);
        bloom.SetTexture("_DepthTex", depthTexture);
        Graphics.Blit(source, destination, bloom, viewMode == 1 ? BloomOnlyPass : viewMode == 2 ? DepthAttenuationPass : ApplyBloomPass);

        for (int i = 0; i < levels; i++)
        {
            RenderTexture.ReleaseTemporary(chain[i]);
        }
    }
}
