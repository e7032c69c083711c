using System;

namespace UnityEngine
{
/// <summary>
/// A button of an InputMTMenu. Its bounds are screen-space (pixels), the geometry key navigation works in
/// and where the emulated pointer is put. Left/Right/Up/Down name explicit neighbours; ButtonName is a
/// button (or "Horizontal:Left"-style axis direction) that presses it directly.
/// </summary>
public class InputMTButton : MonoBehaviour
{
	public bool Selectable = true;
	/// <summary>Becoming selected by the keys clicks it.</summary>
	public bool ReactToSelection;
	/// <summary>The menu's own button name presses it too, not only its ButtonName.</summary>
	public bool ReactToDefault = true;
	public string ButtonName;
	public GameObject Left, Right, Up, Down;
	/// <summary>Horizontal or vertical steps may reach it and leave it.</summary>
	public bool NavigateX = true, NavigateY = true;

	[NonSerialized] public Bounds bounds;
	[NonSerialized] public bool bounds_initialized;

	/// <summary>Recomputes the button's bounds and adds them to the menu's total.</summary>
	public void UpdateBounds(ref Bounds total, ref bool total_initialized)
	{
		bounds = CalcBounds(gameObject);
		bounds_initialized = true;
		if (total_initialized) {
			total.Encapsulate(bounds);
		}
		else {
			total = bounds;
			total_initialized = true;
		}
	}

	/// <summary>
	/// The object's screen rectangle (z = 0): its colliders' box, else its renderers', else its position,
	/// seen by the deepest camera that draws its layer.
	/// </summary>
	public static Bounds CalcBounds(GameObject obj)
	{
		Camera cam = null;
		foreach (Camera c in Camera.allCameras)
			if ((c.cullingMask & (1 << obj.layer)) != 0)
				cam = c;
		var world = new Bounds(obj.transform.position, Vector3.zero);
		Component[] parts = obj.GetComponents<Collider>();
		if (parts.Length == 0)
			parts = obj.GetComponents<Renderer>();
		for (int i = 0; i < parts.Length; i++) {
			Bounds b = parts[i] is Collider ? ((Collider)parts[i]).bounds : ((Renderer)parts[i]).bounds;
			if (i == 0) world = b; else world.Encapsulate(b);
		}
		if (cam == null)
			return new Bounds(new Vector3(world.center.x, world.center.y, 0f), new Vector3(world.size.x, world.size.y, 0f));

		var screen = new Bounds(Flat(cam.WorldToScreenPoint(world.min)), Vector3.zero);
		screen.Encapsulate(Flat(cam.WorldToScreenPoint(world.max)));
		return screen;
	}

	static Vector3 Flat(Vector3 p)
	{
		p.z = 0;
		return p;
	}

	/// <summary>The explicit neighbour for a step of -1, 0 or 1 on each axis (a horizontal step first); null if none.</summary>
	public GameObject GetTransition(int x, int y)
	{
		if (x < 0) return Left;
		if (x > 0) return Right;
		if (y > 0) return Up;
		if (y < 0) return Down;
		return null;
	}

	/// <summary>Whether a step along the pressed axes may join this button and the other object.</summary>
	public bool CanConnect(GameObject other, bool pressX, bool pressY)
	{
		return (!pressX || NavigateX) && (!pressY || NavigateY);
	}
}
}
