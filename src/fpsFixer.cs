using System;
using System.Collections;
using UnityEngine;

public class fpsFixer : MonoBehaviour
{
	public bool removeMaterials;

	public bool replaceShader;

	public bool removeContourDrawable = true;

	/// <summary>
	/// Only colliders are removed; the shader, the renderer list and the material flags have no
	/// effect here.
	/// </summary>
	private void Awake()
	{
		Shader shader = Shader.Find("Unlit/Transparent");
		Renderer[] componentsInChildren = base.GetComponentsInChildren<Renderer>();
		Collider[] componentsInChildren2 = base.GetComponentsInChildren<Collider>();
		for (int i = 0; i < componentsInChildren2.Length; i++)
		{
			Collider obj = componentsInChildren2[i];
			UnityEngine.Object.Destroy(obj);
		}
	}

	/// <summary>
	/// Returning IEnumerable, not IEnumerator, means Unity does not run this as a coroutine.
	/// </summary>
	private IEnumerable Start()
	{
		AsyncOperation loadLvl = Resources.UnloadUnusedAssets();
		while (!loadLvl.isDone)
		{
		}
		yield break;
	}
}
