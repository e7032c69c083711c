using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// The in-game screenshot taker. The camera widget's picture goes through ScreenshotManager instead; the
    /// GUI keeps its screenshot button off while an encoding is running here.
    /// </summary>
    public class Screenshotter : MonoBehaviour
    {
        /// <summary>0 when no screenshot is being encoded.</summary>
        public static int ScreenshotEncodingState;
    }
}
