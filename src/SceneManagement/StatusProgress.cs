/*
 * Adapts an action into IProgress, calling the given action directly on every reported value.
 */
using System;

namespace Architecture.SceneManagement
{
    public class StatusProgress<T> : IProgress<T>
    {
        private readonly Action<T> action;

        public StatusProgress(Action<T> action)
        {
            this.action = action;
        }

        public void Report(T value)
        {
            action.Invoke(value);
        }
    }
}
