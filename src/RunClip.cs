/*
 * Each tap plays one clip with sound on playGameObject, alternating between two PlayWithSound
 * calls. While the clip plays, taps disable the CloseUIView on closeUIView; the next tap after it
 * stops re-enables it.
 */
using UnityEngine;
using Beldero;
using Beldero.Utils;

public class RunClip : MonoBehaviour {

	public AnimationClip animClip;
	public GameObject playGameObject;
	public GameObject closeUIView;
	private bool _isTap;
	private Beldero.Utils.AnimBasic _basic;
	// Use this for initialization
	private void Awake() {
		_basic = Beldero.Utils.AnimBasic.Create(playGameObject, animClip.name);
	}
	
	private void DoTap()
	{
		if (!animClip)
			return;

		// Taps during playback don't flip _isTap, so the next idle tap still alternates.
		if (_basic.isPlaying)
		{
			if(closeUIView != null)
				closeUIView.GetComponent<CloseUIView>().enabled = false;
		}
		else
		{
			if(closeUIView != null)
				closeUIView.GetComponent<CloseUIView>().enabled = true;
			
			if(!_isTap) 
			{
				_basic = Beldero.Utils.Anim.PlayWithSound(
					playGameObject,
					animClip.name, 
					1.0f,
					false,
					WrapMode.Default,
					1.0f,
					null,
					true
				);
				_isTap = true;
			}
			else
			{
				_basic = Beldero.Utils.Anim.PlayWithSound(playGameObject,animClip.name,-1);
				_isTap = false;
			}
		}
	}
	
	private void OnMouseDownMT()
	{
		DoTap();
	}
}
