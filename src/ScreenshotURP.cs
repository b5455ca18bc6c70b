using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Cysharp.Threading.Tasks;

namespace Architecture
{
    public class ScreenshotURP
    {
        /// <summary>
        /// Captures the screen right after the first overlay camera finishes rendering; returns
        /// null when none renders within about one second.
        /// </summary>
        public static async UniTask<Texture2D> TakeScreenshotTexture2DFromNonBaseRenderTypeAsync(bool turnOffUI = false)
        {
            Texture2D captured = null;
            
            Dictionary<Camera, bool> states = new Dictionary<Camera, bool>();
                
            if (turnOffUI)
            {
                UnityEngine.Object.FindObjectsOfType<Camera>()
                    .ToList()
                    .ForEach(e =>
                    {
                        if (e.gameObject.layer == LayerMask.NameToLayer("UI"))
                        {
                            // Records the GameObject's active state, which the restore below
                            // applies again.
                            states.Add(e,e.gameObject.activeSelf);
                            
                            // Turned off before any camera renders, so no UI reaches the buffer
                            // read in the callback.
                            e.gameObject.SetActive(false);
                        }
                    });
            }

            // Capture has to happen inside the render callback so the overlay output is present in
            // the read-back buffer.
            RenderPipelineManager.endCameraRendering += EndCameraRendering;

            void EndCameraRendering(ScriptableRenderContext context, Camera camera)
            {
                // Skips base cameras so the read includes at least one overlay pass; a camera
                // without URP additional data renders as a base and is skipped too.
                if (camera.GetComponent<UniversalAdditionalCameraData>()?.renderType != CameraRenderType.Overlay)
                {
                    return;
                }
                
                // With UI turned off, a UI-layer overlay camera must not be the one that triggers
                // the capture.
                if (turnOffUI && camera.gameObject.layer == LayerMask.NameToLayer("UI"))
                {
                    return;
                }
                
                // Unsubscribes before capturing so only one screenshot is taken even if later
                // cameras render this frame.
                RenderPipelineManager.endCameraRendering -= EndCameraRendering;

                int width = Screen.width;
                int height = Screen.height;
                // The texture is full screen size, so memory grows with resolution, e.g. 1920x1080
                // at 4 bytes per pixel is about 8 MB.
                Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
                
                // Read screen contents into the texture
                Rect rect = new Rect(0, 0, width, height);
                // Reads from the currently active render target, which at this point is what the
                // camera just rendered.
                texture.ReadPixels(rect, 0, 0);
                texture.Apply();

                captured = texture;
            }

            var cts = new CancellationTokenSource();
            try
            {
                // Caps the wait at 1000 ms so a scene without overlay cameras does not hang the
                // caller.
                cts.CancelAfter(1000);
                // Fist frame where screenshot object wont be null after Update and LateUpdate passed
                await UniTask.WaitUntil(() => captured != null, PlayerLoopTiming.Update,
                    cts.Token);
            }
            catch (OperationCanceledException e)
            {
                Debug.LogError("TakeScreenshot error operaton canceled " + e);
            }
            catch (Exception e)
            {
                Debug.LogError("Take screenshot error " +  e);
            }
            
            // On timeout the render handler is still subscribed, so it is removed here.
            RenderPipelineManager.endCameraRendering -= EndCameraRendering;
            foreach (var (key,value) in states)
            {
                key.gameObject.SetActive(value);
            }
            cts.Dispose();
                
            return captured;
        }
    }
}
