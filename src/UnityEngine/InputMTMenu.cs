using System;

namespace UnityEngine
{
/// <summary>
/// A menu of InputMTButtons (its children) for key navigation: while enabled it is one of InputMT's menus,
/// and the one of highest Priority has the focus. Its Selected object moves with the axes, and ButtonName
/// presses it.
/// </summary>
public class InputMTMenu : MonoBehaviour
{
	public int Priority;
	/// <summary>Seconds a direction is held before it repeats, then seconds between repeats (0 = no repeat).</summary>
	public float RepeatDelay = 0.5f;
	public float RepeatTime = 0.1f;
	/// <summary>Key navigation also moves the emulated pointer onto the selection.</summary>
	public bool EmulateMouse = true;
	public string ButtonName = "Submit";
	/// <summary>Where navigation starts when nothing is selected; FirstImplicit selects it first and moves on from it.</summary>
	public GameObject FistItem;
	public bool FirstImplicit;
	/// <summary>Navigation past an edge comes back at the other edge.</summary>
	public bool LoopX, LoopY;
	/// <summary>The widest angle, in degrees, from the direction pressed at which a button can be reached.</summary>
	public float AngleLimit = 60f;

	public GameObject Selected { get; set; }

	void OnEnable()
	{
		InputMT.AddMenu(this);
	}

	void OnDisable()
	{
		InputMT.RemoveMenu(this);
	}

	/// <summary>
	/// The menu takes the focus: navigation starts again from its first item (selected at once when
	/// FirstImplicit), not from where it was left.
	/// </summary>
	public void OnActivation()
	{
		Selected = FirstImplicit ? FistItem : null;
	}

	/// <summary>Calls the action for each active button of the menu.</summary>
	public void Process(Action<InputMTButton> action)
	{
		foreach (InputMTButton btn in GetComponentsInChildren<InputMTButton>())
			action(btn);
	}
}
}
