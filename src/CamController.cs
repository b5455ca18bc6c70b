/*
 * Registers the camera it sits on with the injected CameraManager according to its URP render
 * type. A Base camera offers itself as the current base, and any other camera joins the current
 * base's stack. When no base exists yet, a stacked camera waits on OnBaseCameraChanged and
 * unsubscribes after the first add. OnDestroy undoes whichever registration Start made.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Zenject;

namespace Architecture
{
    [RequireComponent(typeof(Camera))]
    public class CamController : MonoBehaviour
    {
        [Inject]
        private CameraManager _cameraManager;

        public string CameraTag = "default";
        
        private Camera cam;
        private UniversalAdditionalCameraData cameraData;

        public Camera GetCamera()
        {
            return cam;
        }

        private void OnValidate()
        {
            // Runs in the editor and reports a second controller on the same camera.
            if (GetComponents<CamController>().Length >= 2)
            {
                Debug.LogError($"Two instances of {GetType()}", this);
            }
        }

        void Start()
        {
            cam = GetComponent<Camera>();

            cameraData = cam.GetUniversalAdditionalCameraData();
            if (cameraData.renderType == CameraRenderType.Base)
            {
                
                _cameraManager.SetBaseCurrentIfDoesntExist(this);
            }
            else
            {
                
                var baseCamController = _cameraManager.GetBaseCamControllerCurrent();
                if (baseCamController != null)
                {
                    AddThisToCameraManagerStackCamera(baseCamController);
                }
                else
                {
                    // Deferred until a base camera is set; the handler removes itself, so the
                    // camera is stacked once.
                    _cameraManager.OnBaseCameraChanged+= AddThisToCameraManagerStackCamera;
                }
            }
        }

        private void AddThisToCameraManagerStackCamera(CamController baseCamera)
        {
            _cameraManager.AddStackCameraToBaseCamera(this);
            _cameraManager.OnBaseCameraChanged -= AddThisToCameraManagerStackCamera;
        }

        private void OnDestroy()
        {
            // cameraData is set only in Start, so an object destroyed before Start skips
            // unregistering.
            if (cameraData != null)
            {
                if (cameraData.renderType == CameraRenderType.Base)
                {
                    _cameraManager.RemoveBaseCurrent(this);
                }
                else
                {
                    _cameraManager.OnBaseCameraChanged -= AddThisToCameraManagerStackCamera;
                    _cameraManager.RemoveStackCameraFromBase(this);
                }
            }
        }
    }
}
