/*
 * Centres the object on the main camera and rescales it so its render size covers the orthographic
 * view plus 50 units per axis. Nothing happens without a main camera or with a zero render size.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
/// <summary>
/// This component always react on size of camera boundaries.
/// </summary>
public class AdaptToScreenSize : MonoBehaviour
{
    public void Refresh()
    {
        Camera cam = Camera.main;

        if( null == cam ) {
            return;
        }

        Vector2 windowSize = new Vector2 (cam.orthographicSize * cam.aspect * 2 + 50, cam.orthographicSize * 2 + 50);
        Vector2 cameraCenter = new Vector2 (cam.transform.position.x, cam.transform.position.y);

        transform.position = new Vector3 (cameraCenter.x, cameraCenter.y, transform.position.z);
        Vector3 rendSize = RENNOVIA.Services.CrossPromotion.CrossUtils.GetRendSize (gameObject, true);
        if ((rendSize.x > 0) && (rendSize.y > 0)) {
            // Rescales only when either axis falls short, and the ratio is taken per axis, so the
            // other axis may shrink. Example: orthographicSize 384, aspect 1.333 gives 1074x818; a
            // render size of 537x818 gives scale (2, 1, 1).
            if ((rendSize.x < windowSize.x) || (rendSize.y < windowSize.y)) {
                transform.localScale = new Vector3 (windowSize.x / rendSize.x, windowSize.y / rendSize.y, 1);
            }
        }
    }
}

}
