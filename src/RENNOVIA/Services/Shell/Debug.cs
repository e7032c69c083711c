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
        public static void Log(params object[] message)
        {
        }





        public static void LogError(params object[] message)
        {
        }

        #endregion
    }

}
