/*
 * Applies a local position, scale and rotation chosen by the main camera's aspect ratio, taken
 * from three inspector-edited dictionaries. Each public property wraps a serialized private
 * dictionary. SetTransform overwrites a transform component only where its dictionary has an entry
 * for the current aspect. Start calls SetTransform when isAwakeInit is true; otherwise it runs
 * only when other code calls it.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

public class TransformSetup : BaseBehavior<FullSerializerSerializer> {

	/// <summary>
	/// The serialized data lives in this field, and the inspector edits it through the property
	/// below.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private Dictionary<MageAppAspectRatio, Vector3> _dictionaryPosition;
	[FullInspector.InspectorOrder (1)]
	[ShowInInspector]
	public Dictionary<MageAppAspectRatio, Vector3> dictionaryPosition{
		get{
			// Each getter creates its dictionary on demand and always holds an AspectOthers entry,
			// zero by default (one for the scale).
			if (_dictionaryPosition == null) {
				_dictionaryPosition = new Dictionary<MageAppAspectRatio, Vector3>();
			}
			if (!_dictionaryPosition.ContainsKey(MageAppAspectRatio.AspectOthers)){

				_dictionaryPosition.Add(MageAppAspectRatio.AspectOthers, Vector3.zero);
			}
			return _dictionaryPosition;
		}
		// If null is assigned, the next get replaces it with a new dictionary.
		set{_dictionaryPosition = value;}
	}

	[HideInInspector]
	[SerializeField]
	private Dictionary<MageAppAspectRatio, Vector3> _dictionaryScale;
	[ShowInInspector]
	[FullInspector.InspectorOrder (2)]
	public Dictionary<MageAppAspectRatio, Vector3> dictionaryScale{
		get{
			if (_dictionaryScale == null) {
				_dictionaryScale = new Dictionary<MageAppAspectRatio, Vector3>();
			}

			if (!_dictionaryScale.ContainsKey(MageAppAspectRatio.AspectOthers)){
				_dictionaryScale.Add(MageAppAspectRatio.AspectOthers, Vector3.one);
			}
			return _dictionaryScale;
		}
		set{_dictionaryScale = value;}
	}

	[HideInInspector]
	[SerializeField]
	private Dictionary<MageAppAspectRatio, Vector3> _dictionaryRotation;
	[FullInspector.InspectorOrder (3)]
	[ShowInInspector]
	public Dictionary<MageAppAspectRatio, Vector3> dictionaryRotation{
		get{

			if (_dictionaryRotation == null) {
				_dictionaryRotation = new Dictionary<MageAppAspectRatio, Vector3>();
			}

			if (!_dictionaryRotation.ContainsKey(MageAppAspectRatio.AspectOthers)){

				_dictionaryRotation.Add(MageAppAspectRatio.AspectOthers, Vector3.zero);
			}
			return _dictionaryRotation;
		}
		set{_dictionaryRotation = value;}
	}

	/// <summary>
	/// When false, Start skips SetTransform and leaves the transform as authored.
	/// </summary>
	public bool isAwakeInit = true;

	public void SetTransform(){
		// The aspect is read on every call, so calling this again after the camera changes
		// reapplies the values.
		var aspect = MgCommonUtils.GetAspectRatio(Camera.main);
		// Under AspectOthers every dictionary has an entry, so an object with no edits gets
		// position zero, scale one and rotation zero. Under any other aspect, a component with no
		// entry keeps its current value.
		if (dictionaryPosition.ContainsKey(aspect)){
			var vec = dictionaryPosition[aspect];
			gameObject.transform.localPosition = new Vector3(vec.x, vec.y, vec.z);
		}
		if (dictionaryScale.ContainsKey(aspect)){
			var vec = dictionaryScale[aspect];
			gameObject.transform.localScale = new Vector3(vec.x, vec.y, vec.z);
		}
		if (dictionaryRotation.ContainsKey(aspect)) {
			var vec = dictionaryRotation[aspect];
			// The values are Euler angles in degrees.
			gameObject.transform.localEulerAngles = new Vector3(vec.x, vec.y, vec.z);
		}
		
	}

	void Start () {
		if (!isAwakeInit)
			return;

		SetTransform ();
	}

}
