/*
 * Scales the start size of every child particle system by the ratio of a camera's orthographic
 * size to baseOrthoSize. This happens once in Start, or after delayInFrames frames through
 * CoroutineHandler.
 */
using System;
using UnityEngine;

public class ScaleParticlesToCamera : MonoBehaviour
{
	public Camera baseCamComp;

	public float baseOrthoSize = 768f;

	public int delayInFrames;

	private void ScaleIfNeeded()
	{
		if (this.baseCamComp == null)
		{
			// Falls back to the main camera. If that is also absent, nothing is scaled.
			this.baseCamComp = Camera.main;
		}
		if (this.baseCamComp == null)
		{
			return;
		}
		ParticleSystem[] particleSystems = base.GetComponentsInChildren<ParticleSystem>();
		if (particleSystems == null || particleSystems.Length == 0)
		{
			return;
		}
		// An orthographicSize of 384 against the default 768 gives 0.5, which halves each
		// startSize. The factor multiplies, so each extra call compounds it.
		float scale = this.baseCamComp.orthographicSize / this.baseOrthoSize;
		for (int i = 0; i < particleSystems.Length; i++)
		{
			ParticleSystem particleSystem = particleSystems[i];
			particleSystem.startSize *= scale;
		}
	}

	private void Start()
	{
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
