/*
 * A lazily created singleton MonoBehaviour that survives scene loads and gives code that isn't a
 * MonoBehaviour an object to run coroutines on. The instance getter spawns a GameObject when none
 * exists. Awake registers it as _instance, and OnDestroy clears the slot so the next access
 * creates a fresh one.
 */
using UnityEngine;

namespace Architecture
{
    public class CoroutinesDelegator : MonoBehaviour
    {

        #region public fields

        public static CoroutinesDelegator instance
        {
            get
            {
                if (_instance == null)
                {
                    // AddComponent runs Awake at once, which sets _instance before the return
                    // below.
                    new GameObject("CoroutinesDelegator").AddComponent<CoroutinesDelegator>();
                }
                return _instance;
            }
        }

        #endregion

        #region private fields

        private static CoroutinesDelegator _instance;

        #endregion

        #region private methods

        private void Instantiate()
        {
            if (_instance != null)
            {
                Debug.Log("CoroutinesDelegator already exists");
                return;
            }

            _instance = this;
        }

        #endregion

        #region unity functions

        private void Awake()
        {
            Instantiate();
            DontDestroyOnLoad(this);
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        #endregion
    }
}
