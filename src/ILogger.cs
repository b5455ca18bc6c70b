/*
 * Declares a logger that takes a message, optionally with a context; Object here resolves to
 * UnityEngine.Object through the import.
 */
using UnityEngine;

namespace Architecture
{
    public interface ILogger
    {
        public void Log(string log);
        public void Log(string log, Object context);
    }
}
