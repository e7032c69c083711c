/*
 * Hides its own game object as soon as it starts.
 */
using UnityEngine;

public class InAppRestore_Android : MonoBehaviour
{
	private void Start()
	{
		base.gameObject.SetActive(false);
	}
}
