/*
 * On start, reads the shared AppState singleton instance into a local variable.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class DefaultBannerTestTouchEvents : MonoBehaviour
    {
        private void Start()
        {
            AppState appState = GlobalSingletonBehaviour<AppState>.instance;
        }
    }
}
