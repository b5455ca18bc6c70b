/*
 * Keeps a Canvas's worldCamera pointed at a camera supplied by the injected CameraManager. On
 * Start, the AssignTagFromCameraController value decides the mode. If it matches "base" through
 * EqualsEx, the canvas follows the current base camera and its change event. Any other value is
 * used as a tag to look up a stack camera, and the canvas follows stack add and remove events.
 * Construct must run before Start, because _cameraManager is used there without a null check.
 * Every subscription is removed before it is added again, and all are removed once more in
 * OnDestroy.
 */
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using UnityEngine;
using Zenject;

  namespace Architecture
  {
      public class CanvasCameraAssignerMono : MonoBehaviour
      {
          /// <summary>
          /// "base" selects the base camera. Any other text is passed as the controller tag for a
          /// stack camera lookup.
          /// </summary>
          public string AssignTagFromCameraController = "default";
          
          private Canvas canvas;
          private CameraManager _cameraManager;

          [Inject]
          private void Construct(CameraManager cameraManager)
          {
              _cameraManager = cameraManager;
          }

          private void Awake()
          {
              // The canvas is cached here, and every handler writes to it. The GameObject is
              // assumed to carry a Canvas.
              canvas = GetComponent<Canvas>();
          }

          private void Start()
          {
              RefreshAssignCamera();
          }

          private void OnDisable()
          {
              
          }

          private void UnsubscribeFromAllTypeChanges()
          {
              if(_cameraManager != null)
              {
                  _cameraManager.OnBaseCameraChanged -= OnBaseCameraControllerChanged;
                  _cameraManager.StackCameraAdded -= OnStackCameraAdded;
                  _cameraManager.StackCameraRemoved -= OnStackCameraRemoved;
              }
          }

          private void RefreshAssignCamera()
          {
              // Clearing all three subscriptions first means switching modes or calling this again
              // never leaves a stale or doubled handler.
              UnsubscribeFromAllTypeChanges();
              
              if(AssignTagFromCameraController.EqualsEx("base"))
              {
                  CamController currentBaseCamController = _cameraManager.GetBaseCamControllerCurrent();
                  if(!currentBaseCamController.IsNull())
                  {
                      OnBaseCameraChanged(currentBaseCamController);
                  }
                  // Removing before adding keeps exactly one subscription even if the handler was
                  // already attached.
                  _cameraManager.OnBaseCameraChanged -= OnBaseCameraControllerChanged;
                  _cameraManager.OnBaseCameraChanged += OnBaseCameraControllerChanged;
              }
              else
              {
                  CamController currentBaseCamController = _cameraManager.GetBaseCamControllerCurrent();
                  CamController stackCamController = _cameraManager.TryGetStackCameraOfControllerTag(AssignTagFromCameraController);
                  if(!currentBaseCamController.IsNull()
                     && !stackCamController.IsNull())
                  {
                      OnStackCameraAdded(
                      currentBaseCamController,
                      stackCamController);
                  }
                  _cameraManager.StackCameraAdded -= OnStackCameraAdded;
                  _cameraManager.StackCameraAdded += OnStackCameraAdded;
                  _cameraManager.StackCameraRemoved -= OnStackCameraRemoved;
                  _cameraManager.StackCameraRemoved += OnStackCameraRemoved;
              }
          }

          private void OnBaseCameraControllerChanged(CamController camController)
          {
              canvas.worldCamera = camController.GetCamera();
          }

          /// <summary>
          /// The event arguments are ignored. The camera is looked up again by tag, and if none is
          /// found the canvas keeps whatever camera it had.
          /// </summary>
          private void OnStackCameraRemoved(CamController baseCamController, CamController removedCamera)
          {
              CamController currentBaseCamController = _cameraManager.GetBaseCamControllerCurrent();
              CamController stackCamController = _cameraManager.TryGetStackCameraOfControllerTag(AssignTagFromCameraController);
              if(!currentBaseCamController.IsNull()
                  && !stackCamController.IsNull())
              {
                  OnStackCameraAdded(
                      currentBaseCamController,
                      stackCamController);
              }
          }

          private void OnStackCameraAdded(CamController baseCamController, CamController newCamera)
          {
              // Also reached when RefreshAssignCamera or OnStackCameraRemoved finds no stack
              // camera for the tag.
              if (newCamera == null)
              {
                  Debug.LogWarning($"Can't assign camera to canvas when camera is null. Make sure camera with correct tag {AssignTagFromCameraController} is present on the scene");
                  return;
              }

              if (!newCamera.CameraTag.EqualsEx(AssignTagFromCameraController)) { return; }

              canvas.worldCamera = newCamera.GetCamera();
          }

          private void OnBaseCameraChanged(CamController cam)
          {
              canvas.worldCamera = cam.GetCamera();
          }

          private void OnDestroy()
          {
              UnsubscribeFromAllTypeChanges();
          }
      }
  }
