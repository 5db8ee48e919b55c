/*
 * Copies the AR frame's light estimate into two global shader values each frame, so any shader
 * that reads them matches the camera's lighting.
 */
using UnityEngine;
using GoogleARCoreInternal;

namespace GoogleARCore
{
    [HelpURL("https://developers.google.com/ar/reference/unity/class/GoogleARCore/EnvironmentalLight")]
    [ExecuteInEditMode]
    public class AndroidEnvironmentalLight : MonoBehaviour
    {
        [SuppressMemoryAllocationError(IsWarning = true, Reason = "Requires further investigation.")]
        public void Update()
        {
            // The editor has no estimate outside play mode or without instant preview, so neutral
            // values are set instead.
            if (Application.isEditor && (!Application.isPlaying || !ARCoreProjectSettings.Instance.IsInstantPreviewEnabled))
            {
                Shader.SetGlobalColor("_GlobalColorCorrection", Color.white);
                Shader.SetGlobalFloat("_GlobalLightEstimation", 1.0f);
                return;
            }

            if (Frame.LightEstimate.State != LightEstimateState.Valid)
            {
                // An invalid estimate leaves the values from the last valid frame in place.
                return;
            }

            // A pixel intensity of 0.466 gives a scale of 1.0 and leaves the colour correction
            // unchanged; 0.233 halves it.
            float intensityScale = Frame.LightEstimate.PixelIntensity / 0.466f;
            Shader.SetGlobalColor(
                "_GlobalColorCorrection",
                Frame.LightEstimate.ColorCorrection * intensityScale);
            Shader.SetGlobalFloat("_GlobalLightEstimation", intensityScale);
        }
    }
}
