/*
 * A short alias for Debug.Log, with and without a context object; unlike DefaultLogger, it logs in
 * every build.
 */
using UnityEngine;

namespace Architecture
{
    public class L : MonoBehaviour
    {
        public static void og(string msg)
        {
            Debug.Log(msg);
        }
        
        public static void og(string msg, UnityEngine.Object context)
        {
            Debug.Log(msg, context);
        }
    }
}
