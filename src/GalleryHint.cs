/*
 * Shows a hint animation above one child of Start_SceneObject when the player clicks a wrong
 * character, but only until a correct character is clicked. The child index is read from
 * PlayerPrefs "[endpers]". At 7 or more the hint is flipped vertically, and at 9 or more it never
 * shows. At 4 or more it also stays hidden unless "numbers" is unlocked. Each showing is followed
 * by a 3-second cooldown before another can start.
 */
using System.Collections;
using UnityEngine;

public class GalleryHint : MonoBehaviour
{
	[SerializeField]
	private GameObject Start_SceneObject;

	private Transform hintHelper;

	private Animation anim;

	private bool isBlock;

	private bool isCanShow = true;

	private int NumPersRealDraw = -1;

	private const string VarNumPersDraw = "[endpers]";

	private void Awake()
	{
		Messenger.AddListener("ClickWrongPers", WrongPers);
		Messenger.AddListener<string>("ClickPers", GetPers);
	}

	private void Start()
	{
		// GetInt returns 0 when the key is absent, so the hint then points at child 0.
		NumPersRealDraw = PlayerPrefs.GetInt(VarNumPersDraw);
		if (NumPersRealDraw >= 9)
		{
			isCanShow = false;
		}
		hintHelper = base.transform.GetChild(0);
		anim = hintHelper.GetComponent<Animation>();
		if (NumPersRealDraw >= 7)
		{
			hintHelper.transform.localScale = new Vector3(hintHelper.transform.localScale.x, 0f - hintHelper.transform.localScale.y, hintHelper.transform.localScale.z);
		}
		if (!GlobalSingletonBehaviour<InAppProducts>.instance.GetUnlock("numbers") && NumPersRealDraw >= 4)
		{
			isCanShow = false;
		}
	}

	/// <summary>
	/// Any correct pick blocks hints for the rest of this component's life.
	/// </summary>
	private void GetPers(string numPers)
	{
		isBlock = true;
	}

	private void WrongPers()
	{
		ShowHint();
	}

	public void ShowHint()
	{
		if (!isBlock && isCanShow)
		{
			StartCoroutine(ShowingHint());
		}
	}

	private IEnumerator ShowingHint()
	{
		yield return new WaitForSeconds(0.1f);
		// Checked again because a correct click may arrive during the 0.1 second wait.
		if (!isBlock)
		{
			// Clearing isCanShow here stops overlapping coroutines while this hint plays and
			// during the cooldown.
			isCanShow = false;
			hintHelper.position = new Vector3(Start_SceneObject.transform.GetChild(NumPersRealDraw).position.x, Start_SceneObject.transform.GetChild(NumPersRealDraw).position.y + 600f, -100f);
			anim[anim.clip.name].speed = 1f;
			hintHelper.gameObject.SetActive(true);
			yield return new WaitForSeconds(anim[anim.clip.name].length);
			yield return new WaitForSeconds(0.3f);
			hintHelper.gameObject.SetActive(false);
			yield return new WaitForSeconds(3f);
			isCanShow = true;
		}
	}

	private void OnDestroy()
	{
		if (Messenger.eventTable.ContainsKey("ClickWrongPers"))
		{
			Messenger.RemoveListener("ClickWrongPers", WrongPers);
		}
		if (Messenger.eventTable.ContainsKey("ClickPers"))
		{
			Messenger.RemoveListener<string>("ClickPers", GetPers);
		}
	}
}
