/*
 * Destroys its game object unless the main camera's aspect ratio is 19 by 9; in that case the
 * object is only deactivated.
 */
using UnityEngine;

public class IphoneXDeleter : MonoBehaviour
{
	private void Awake()
	{
		MageAppAspectRatio aspectRatio = MgCommonUtils.GetAspectRatio(Camera.main);
		if (aspectRatio != MageAppAspectRatio.Aspect19by9)
		{
			Object.Destroy(base.gameObject);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}
}
