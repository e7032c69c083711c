/*
 * In Awake, destroys every Collider on this object and its children.
 */
using System;
using System.Collections;
using UnityEngine;

public class fpsFixer : MonoBehaviour
{
	public bool removeMaterials;

	public bool replaceShader;

	public bool removeContourDrawable = true;

	private void Awake()
	{
		Shader shader = Shader.Find("Unlit/Transparent");
		Renderer[] renderers = base.GetComponentsInChildren<Renderer>();
		Collider[] colliders = base.GetComponentsInChildren<Collider>();
		for (int i = 0; i < colliders.Length; i++)
		{
			Collider collider = colliders[i];
			// Object.Destroy defers each removal to the end of the current frame, so the colliders
			// still exist for the rest of Awake.
			UnityEngine.Object.Destroy(collider);
		}
	}

	private IEnumerable Start()
	{
		AsyncOperation unloadOperation = Resources.UnloadUnusedAssets();
		while (!unloadOperation.isDone)
		{
		}
		yield break;
	}
}
