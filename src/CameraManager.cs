/*
 * Keeps one persistent base camera across scene loads and manages the URP camera stack layered on
 * it. The first CamController offered through SetBaseCurrentIfDoesntExist becomes the base and is
 * marked DontDestroyOnLoad, and later offers are destroyed. Once a base exists, any root object
 * tagged MainCamera in a newly loaded scene is destroyed too. Stack cameras are added to the base
 * camera's URP cameraStack, reordered by local z, and can be looked up by CameraTag or removed.
 * Initialize must run before scenes load for that MainCamera cleanup to happen, and Dispose
 * unsubscribes again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture.SceneManagement;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Zenject;

namespace Architecture
{
    public class CameraManager : IInitializable, IDisposable
    {
        /// <summary>
        /// Null until a base is set, and reset only by RemoveBaseCurrent with the same instance;
        /// every stack operation depends on it.
        /// </summary>
        private CamController _baseCurrent;

        public Action<CamController> OnBaseCameraChanged;

        [Inject]
        private SceneSystem _sceneSystem;

        public Action<CamController, CamController> StackCameraAdded;
        public Action<CamController, CamController> StackCameraRemoved;

        public void Initialize()
        {
            _sceneSystem.SceneLoaded += SceneLoaded;
        }

        public void Dispose()
        {
            _sceneSystem.SceneLoaded -= SceneLoaded;
        }

        private void SceneLoaded(SceneInformation sceneInformation)
        {
            // With no base yet, the new scene's own camera is left alone so it can still be
            // offered as the base.
            if (_baseCurrent != null)
            {
                // Only root objects are searched, so a MainCamera-tagged object nested under
                // another root survives.
                var rootCamera = sceneInformation.GetScene().Value.GetRootGameObjects()
                    .FirstOrDefault(e => e.CompareTag("MainCamera"));

                if (rootCamera != null)
                {
                    UnityEngine.Object.Destroy(rootCamera);

                    Debug.Log("Destroying camera object found on new loaded scene " +
                              sceneInformation.GetScene()?.name);
                }
            }
        }

        public void SetBaseCurrentIfDoesntExist(CamController camController)
        {
            if (camController == null)
                return;

            // Keeps the first base: when a base already exists, a second scene's camera calling
            // this loses its whole GameObject.
            if (GetBaseCamControllerCurrent() != null)
            {
                UnityEngine.Object.Destroy(camController.gameObject);
                return;
            }

            _baseCurrent = camController;
            UnityEngine.Object.DontDestroyOnLoad(_baseCurrent.gameObject);
            OnBaseCameraChanged?.Invoke(camController);
        }

        public void AddStackCameraToBaseCamera(CamController camController)
        {
            var baseCamControllerCurrent = GetBaseCamControllerCurrent();

            if (baseCamControllerCurrent == null)
            {
                Debug.LogWarning("There is no base camera present");
                return;
            }

            baseCamControllerCurrent.GetCamera().GetUniversalAdditionalCameraData().cameraStack
                .Add(camController.GetCamera());
            // The stack is rebuilt sorted ascending by local z, so a camera at z=1 renders before,
            // and beneath, one at z=5, whatever order they were added in.
            var orderedStack = baseCamControllerCurrent.GetCamera().GetUniversalAdditionalCameraData().cameraStack
                .ToList().OrderBy(e => e.transform.localPosition.z);

            // ToList copies the stack before ordering, so the deferred OrderBy still has its items
            // after Clear empties the original list.
            baseCamControllerCurrent.GetCamera().GetUniversalAdditionalCameraData().cameraStack.Clear();
            baseCamControllerCurrent.GetCamera().GetUniversalAdditionalCameraData().cameraStack
                .AddRange(orderedStack);
            StackCameraAdded?.Invoke(baseCamControllerCurrent, camController);
        }

        [CanBeNull]
        public CamController GetBaseCamControllerCurrent()
        {
            return _baseCurrent;
        }

        [CanBeNull]
        public CamController TryGetStackCameraOfControllerTag(string tag)
        {
            var baseCamControllerCurrent = GetBaseCamControllerCurrent();

            if (baseCamControllerCurrent == null)
            {
                Debug.LogWarning("There is no base camera present");
                return null;
            }

            CamController toReturn = null;

            // Each stacked camera is expected to carry a CamController; the loop keeps
            // overwriting, so with duplicate tags the last match in stack order is returned.
            foreach (var universalCamera in baseCamControllerCurrent.GetCamera().GetUniversalAdditionalCameraData()
                .cameraStack)
            {
                var cameraController = universalCamera.gameObject.GetComponent<CamController>();

                if (cameraController.CameraTag.EqualsEx(tag))
                {
                    toReturn = cameraController;
                }
            }

            return toReturn;
        }

        public void RemoveBaseCurrent(CamController cam)
        {
            // Only drops the reference; the camera object and its stack are left untouched.
            if (_baseCurrent == cam)
            {
                _baseCurrent = null;
            }
        }

        public void RemoveStackCameraFromBase(CamController cam)
        {
            var baseCamController = GetBaseCamControllerCurrent();

            // With no base camera there is no stack, so removal is a silent no-op.
            if (baseCamController is null)
                return;

            var camera = baseCamController.GetCamera();

            if (camera is null)
                return;

            var universalAdditionalCameraData = camera.GetUniversalAdditionalCameraData();

            if (universalAdditionalCameraData is null)
                return;

            universalAdditionalCameraData.cameraStack.Remove(cam.GetCamera());
            StackCameraRemoved?.Invoke(baseCamController, cam);
        }
    }
}
