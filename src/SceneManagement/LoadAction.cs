/*
 * Wraps an async delegate with a readable name. Run awaits the delegate, so its exceptions and
 * cancellation reach the caller.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;

namespace Architecture.SceneManagement
{
    public class LoadAction
    {
        public readonly string _publicActionName;
        private Func<UniTask> _action;

        public LoadAction(Func<UniTask> action, string publicActionName)
        {
            this._action = action;
            this._publicActionName = publicActionName;
        }

        public async UniTask Run()
        {
            await _action.Invoke();
        }
    }
}
