/*
 * An on-screen log console for players: while enabled, it puts every Unity log message at the top
 * of a shared string, and outside the editor it draws that string in a near full-screen text area.
 */
using UnityEngine;

namespace Architecture
{
    public class InBuildConsole : MonoBehaviour
    {
        private string output;
        private string stack;
        /// <summary>
        /// Static, so the text carries across instances and scene changes.
        /// </summary>
        private static string myLog = "";

        void OnEnable()
        {
            Application.logMessageReceived += Log;
        }

        void OnDisable()
        {
            Application.logMessageReceived -= Log;
        }

        public void Log(string logString, string stackTrace, LogType type)
        {
            output = logString;
            stack = stackTrace;
            // Newest first; once the text passes 5000 characters it is cut to its first 4000,
            // which drops the oldest lines, e.g. 5100 characters become the newest 4000.
            myLog = output + "\n" + myLog;
            if (myLog.Length > 5000)
            {
                myLog = myLog.Substring(0, 4000);
            }
        }


        void OnGUI()
        {
            if (!Application.isEditor) //do not display on editor
            {
                // Assigning the TextArea result back keeps any edit the player types into the box.
                myLog = GUI.TextArea(new Rect(10, 10, Screen.width - 10, Screen.height - 10), myLog);
            }
        }
    }
}
