using UnityEngine;
using UnityEngine.UI;

namespace RENNOVIA.Services.Shell
{
    /// <summary>
    /// Shares the Debug name with UnityEngine.Debug, so files that use it alias it explicitly.
    /// </summary>
    public class Debug : GlobalSingletonBehaviour<Debug>
    {

        public static Text _textUI;
        public Text TextUI;




        public new void Start()
        {
            DontDestroyOnLoad(gameObject);
            // Hands the singleton's text field to a static field so static code can reach it.
            Debug._textUI = instance.TextUI;
        }




        #region Log debug messages
        /// <summary>
        /// Writes the parts as one line to the engine's log and, when the scene gives one, to the
        /// text UI.
        /// </summary>
        public static void Log(params object[] message)
        {
            string text = string.Concat(message);
            UnityEngine.Debug.Log(text);
            if (_textUI != null)
            {
                _textUI.text += text + "\n";
            }
        }





        public static void LogError(params object[] message)
        {
            string text = string.Concat(message);
            UnityEngine.Debug.LogError(text);
            if (_textUI != null)
            {
                _textUI.text += text + "\n";
            }
        }

        #endregion
    }

}
