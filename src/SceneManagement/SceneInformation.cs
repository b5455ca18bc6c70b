/*
 * Describes a scene through the controller that lives in it. The scene counts as loaded only when
 * a controller is set and its GameObject's scene is valid; otherwise GetScene returns null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Architecture.SceneManagement
{
    public class SceneInformation
    {
        public SceneController SceneController;

        public Scene? GetScene()
        {
            if (IsLoaded() == false) { return null; }
            return this.SceneController.gameObject.scene;
        }

        public bool IsLoaded()
        {
            if (SceneController.IsNull()) { return false; }
            if (SceneController.gameObject.scene.IsValid() == false) { return false; }
            return true;
        }
    }
}
