/*
 * Sets the camera's orthographic size once in Awake: portrait uses 0.75 × baseCamSizePortrait /
 * aspect (900 at aspect 0.75), landscape uses 1.33333337 × baseCamSizeLandscape / aspect, and any
 * aspect above 1.89 gets a fixed 480.
 */
using UnityEngine;

[DisallowMultipleComponent, RequireComponent(typeof(Camera))]
public class MagePushAdaptiveSize : MonoBehaviour
{
	public float baseCamSizePortrait = 900f;

	public float baseCamSizeLandscape = 550f;

	private void Awake()
	{
		Camera component = base.GetComponent<Camera>();
		component.orthographicSize = ((!(component.aspect >= 1f)) ? (0.75f * this.baseCamSizePortrait / component.aspect) : (1.33333337f * this.baseCamSizeLandscape / component.aspect));
		if (component.aspect > 1.89f)
		{
			component.orthographicSize = 480f;
		}
	}
}
