/*
 * Plays one of two animation states, with sound, on a randomly chosen promo object, about a second
 * apart. Update starts a one-second wait whenever _scheduleNext is set, and PlayAnimation sets the
 * flag again, which forms the loop.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomPlay : MonoBehaviour {
	public List<GameObject> _instPromo;
	private bool _scheduleNext = true;

	private void Awake()
	{
		
	}
	
	void PlayAnimation() 
	{
		// A missing or empty list returns without rescheduling, so the loop stops for good.
		if (_instPromo == null || _instPromo.Count == 0)
		{
			return;
		}

		GameObject promo = _instPromo[Random.Range(0, _instPromo.Count)];
		
		int r = Random.Range(0, 2);
		
		Animation anim = promo.GetComponent<Animation>();
		List<AnimationState> animStates = new List<AnimationState>();
		foreach (AnimationState anim_state in anim) 
		{
			animStates.Add(anim_state);
		}

		Beldero.Utils.Anim.PlayWithSound(promo, animStates[r].name);
		_scheduleNext = true;
	}
	
	void Update(){
		
		if ( _scheduleNext)
		{
			_scheduleNext = false;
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
