using UnityEngine;
using System.Collections.Generic;

public class RandomPlay : MonoBehaviour {
	public List<GameObject> _instPromo;
	private bool _b = true;

	private void Awake()
	{
		
	}
	
	void PlayAnimation() 
	{
		if (_instPromo == null || _instPromo.Count == 0)
		{
			return;
		}

		GameObject obj = _instPromo[Random.Range(0, _instPromo.Count)];
		
		// This assumes the chosen object has at least two animation states; r picks the first or
		// the second.
		int r = Random.Range(0, 2);
		
		Animation anim = obj.GetComponent<Animation>();
		List<AnimationState> animStates = new List<AnimationState>();
		foreach (AnimationState anim_state in anim) 
		{
			animStates.Add(anim_state);
		}

		Beldero.Utils.Anim.PlayWithSound(obj, animStates[r].name);
		// This re-arms Update, so a random animation plays about every second and another starts
		// even if the last one has not finished.
		_b = true;
	}
	
	void Update(){
		
		if ( _b)
		{
			_b = false;
			StartCoroutine(MgCoroutineHelper.WaitThenCallback(
				1f,
				delegate()
				{ 
					PlayAnimation();
				}
			));  
		}
	}

}
