/*
 * At Start, puts the downloaded push banner texture on this object's shared renderer material.
 */
using ZalteRex.Services.Push;
using UnityEngine;

public class MagePushGetTexure : MonoBehaviour
{
	private void Start()
	{
		Renderer component = base.gameObject.GetComponent<Renderer>();
		if (component != null)
		{
			component.sharedMaterial.mainTexture = PushNotificationState.banner;
		}
	}
}
