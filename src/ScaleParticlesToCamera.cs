using System;
using UnityEngine;

public class ScaleParticlesToCamera : MonoBehaviour
{
	public Camera baseCamComp;

	public float baseOrthoSize = 768f;

	public int delayInFrames;

	/// <summary>
	/// Multiplies startSize, so each call compounds; Start calls it once.
	/// </summary>
	private void ScaleIfNeeded()
	{
		if (this.baseCamComp == null)
		{
			this.baseCamComp = Camera.main;
		}
		if (this.baseCamComp == null)
		{
			return;
		}
		ParticleSystem[] componentsInChildren = base.GetComponentsInChildren<ParticleSystem>();
		if (componentsInChildren == null || componentsInChildren.Length == 0)
		{
			return;
		}
		// Ratio of the current camera to the reference; e.g. 384 / 768 halves every child particle
		// size.
		float num = this.baseCamComp.orthographicSize / this.baseOrthoSize;
		ParticleSystem[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			ParticleSystem particleSystem = array[i];
			particleSystem.startSize *= num;
		}
	}

	private void Start()
	{
		// A delay lets particle children created in the first frames get scaled as well.
		if (this.delayInFrames > 0)
		{
			base.StartCoroutine(CoroutineHandler.WaitForANumberOfFrames(this.delayInFrames, this.ScaleIfNeeded));
		}
		else
		{
			this.ScaleIfNeeded();
		}
	}
}
