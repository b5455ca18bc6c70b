/*
 * Forwards messages to Unity's Debug.Log only in development builds and the editor, so release
 * players log nothing through it.
 */
using UnityEngine;

namespace Architecture
{
    public class DefaultLogger : ILogger
    {
        public void Log(string log)
        {
            if (!CanLog())
                return;
            Debug.Log(log);
        }

        public void Log(string log, Object context)
        {
            if (!CanLog())
                return;

            Debug.Log(log, context);
        }

        private bool CanLog()
        {
            return Debug.isDebugBuild;
        }
    }
}
