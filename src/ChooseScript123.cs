/*
 * Pauses the running scenario when the global scenario variable "[choose]" becomes 1 and shows the
 * "Choose" buttons. It then waits for the static TapDrawing or TapDancing flag, records the choice
 * in "[toplay]" and resumes the scenario through the Pause coroutine. Both variables live as
 * strings in ScenarioPlayer.global_vars. Start resets them and both flags, and Update polls them
 * every frame.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Beldero.Utils;
using UnityEngine;

public class ChooseScript123 : MonoBehaviour
{
	private const string VarToDance = "[toplay]";

	private const string VarChoose = "[choose]";

	private ScenarioPlayer scene_scenar;

	public static bool TapDrawing;

	public static bool TapDancing;

	private GameObject Buttons;

	private GameObject ScenROOT;

	private float myTime;

	private bool ButtonOff = true;

	/// <summary>
	/// A missing key reads as 0, so the choice stays inactive until something stores "[choose]".
	/// </summary>
	private int GetValue(string NameVar)
	{
		if (!ScenarioPlayer.global_vars.ContainsKey(NameVar))
		{
			return 0;
		}
		return Convert.ToInt32(ScenarioPlayer.global_vars[NameVar]);
	}

	/// <summary>
	/// Values are stored as strings, which GetValue converts back with Convert.ToInt32.
	/// </summary>
	private void SetValue(string NameVar, int VarValue)
	{
		ScenarioPlayer.global_vars[NameVar] = Convert.ToString(VarValue);
	}

	private void Start()
	{
		this.Buttons = GameObject.Find("AnimDrawGUI_New");
		this.ScenROOT = GameObject.Find("ScenROOT");
		ChooseScript123.TapDrawing = false;
		ChooseScript123.TapDancing = false;
		this.SetValue(VarChoose, 0);
		this.SetValue(VarToDance, 0);
	}

	private IEnumerator Pause()
	{
		yield return new WaitForSeconds(0.5f);
		// Plays the same "Choose" clip that Update started, here with -1 where Update passes 1.
		// ButtonOff is then re-armed so the next choice plays it again.
		this.Buttons.PlayWithSound("Choose", -1f, false, WrapMode.Default, 1f, null, false);
		this.ButtonOff = true;
		yield return new WaitForSeconds(0.05f);
		Fading.instance.BeginFade(-1);
		// The flags stay set for this one second. Update does not act on them again because
		// "[choose]" was already reset to 0 before this coroutine started.
		base.StartCoroutine(MgCoroutineHelper.WaitThenCallback(1f, delegate
		{
			ChooseScript123.TapDancing = false;
			ChooseScript123.TapDrawing = false;
			if (this.scene_scenar != null)
			{
				this.scene_scenar.enabled = true;
			}
		}));
	}

	private void Update()
	{
		this.myTime += Time.deltaTime;
		// The ScenarioPlayer is looked up and disabled on every frame the choice is open, so a
		// scenario loaded meanwhile under ScenROOT is also held.
		if (this.GetValue(VarChoose) == 1)
		{
			this.scene_scenar = this.ScenROOT.GetComponentInChildren<ScenarioPlayer>();
			if (this.scene_scenar)
			{
				this.scene_scenar.enabled = false;
			}
			if (this.ButtonOff)
			{
				this.Buttons.PlayWithSound("Choose", 1f, false, WrapMode.Default, 1f, null, false);
				this.ButtonOff = false;
			}
			// Drawing stores 0 in "[toplay]" and dancing stores 1. Each branch clears "[choose]",
			// so one tap starts Pause only once.
			if (ChooseScript123.TapDrawing)
			{
				this.SetValue(VarToDance, 0);
				this.SetValue(VarChoose, 0);
				base.StartCoroutine(this.Pause());
			}
			if (ChooseScript123.TapDancing)
			{
				this.SetValue(VarToDance, 1);
				this.SetValue(VarChoose, 0);
				base.StartCoroutine(this.Pause());
			}
		}
	}
}
