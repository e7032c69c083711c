/*
 * Multiplies a particle emitter's minimum and maximum particle size once, using the entry in
 * resizeParam for the current app aspect ratio, on the first Start or OnEnable where screen dpi is
 * at or above threshold_dpi. The _doResize flag keeps the scaling from running again on later
 * enables.
 */
using UnityEngine;
using System.Collections.Generic;
[RequireComponent(typeof(ParticleEmitter))]
public class ParticelResize: FullInspector.BaseBehavior
{
	ParticleEmitter _pe;
	/// <summary>
	/// Set once a decision is made, so a later OnEnable cannot multiply the sizes a second time.
	/// </summary>
	bool _doResize = false;
	[FullInspector.InspectorComment("умножать на scale только для  dpi > threshold")]
	public float 										threshold_dpi = 250f;
	public Dictionary<MageAppAspectRatio, ResizeParams> resizeParam = new Dictionary<MageAppAspectRatio, ResizeParams>();

	[System.Serializable]
	public struct ResizeParams{
		public float scaleSize;
		public bool isFullParam;
		public float scaleEllipsoid;
		public Vector3 offsetPosition ;
		public Vector3 scalePosition;
	}

	void DoScale(){
		if (_doResize)
			return;
		// Below the threshold the emitter is left unscaled and the dpi is never checked again.
		if (Screen.dpi < threshold_dpi) {
			_doResize = true;
			return;
		}

		if (_pe == null)
			_pe = GetComponent<ParticleEmitter>();

		if (_pe) {
			MageAppAspectRatio aspect = GlobalSingletonBehaviour<AppState>.instance.aspect;
			if (resizeParam.ContainsKey(aspect)){
				ResizeParams param = resizeParam[aspect];
				
				// For example, minSize 0.5 with scaleSize 2 becomes 1.
				_pe.minSize *= param.scaleSize; 
				_pe.maxSize *= param.scaleSize;
				if (param.isFullParam){
					transform.localPosition += param.offsetPosition;
				}
			}
			// Set even when the aspect has no entry; it stays false only when no emitter is found,
			// so the next OnEnable tries again.
			_doResize = true;
		}
		
	}
	void Start () {
		DoScale ();
	}
	void OnEnable(){
		DoScale ();
	}

}
