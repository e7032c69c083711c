using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Beldero.Utils;

namespace UnityEngine
{
/// <summary>
/// Handles multiple touch input and allows to emulate mouse input, 
/// which can be used on the platforms without standart mouse support.
/// </summary>
[MonoBehaviourSingleton(true, true, true)]
public class InputMT: MonoBehaviourSingleton<InputMT>
{
	/// <summary>
	/// Defines how traking touch point from many on a screen.
	/// </summary>
	public enum TrackingMode
	{
		/// <summary>
		/// Unity tracking mode. Touches are simulated as mouse by Unity.
		/// </summary>
		Unity,
		/// <summary>
		/// First held point, else a newly Began one.
		/// </summary>
		Any,
		/// <summary>
		/// Track newly Began touch.
		/// </summary>
		First,
		/// <summary>
		/// Similar to First, but switches to every newly Began touch.
		/// </summary>
		Last,
	}
	public static TrackingMode trackingMode { get; set; }

	public enum SwitchingCondition
	{
		Always,
		NotWhileDrag,
		OnCollider,
	}
	public static SwitchingCondition switchingCondition { get; set; }

	/// <summary>
	/// Defines the order of raycasting to specific collider
	/// </summary>
	public enum RaycastPreference
	{
		/// <summary>
		/// Done raycast test to Collider2D and Collider3D and select the closest to the camera
		/// </summary>
		Closest = 0,
		/// <summary>
		/// Raycast to Collider2D first. If Collider2D is not present, then Collider3D is tested.
		/// </summary>
		Collider2D,
		/// <summary>
		/// Raycast to Collider3D. If Collider3D is not present, then Collider2D is tested.
		/// </summary>
		Collider3D,
	}
	public static RaycastPreference raycastPreference { get; set; }

	static InputMT()
	{
		trackingMode = TrackingMode.Last;
		switchingCondition = SwitchingCondition.OnCollider;
	}

	private static int frame_count = 0;
	private static int last_frame = -1;

	private static bool tracking = false;
	private static int tracking_id = -1;

	private static GameObject prev_hit_obj = null;
	private static GameObject drag_obj = null;

	private static bool any_key_prev = false;
	private static int moveX = 0, moveY = 0;
	private static int moveX_prev = 0, moveY_prev = 0;

	private static float key_repeat_period = 0;
	private static float last_navigation_time = 0;
	private const float min_navigation_delay = 0.05f;

	private static InputMTMenu last_menu = null;
	private static List<InputMTMenu> menus = new List<InputMTMenu>();

	//This Coroutine increments frame_count at the end of every frame.
	//Various InputMT methods may be used from different places,
	//depends on gameplay logic and it's order is not predictable.
	//Because of that, input is refreshed at most once per counted frame.
	private IEnumerator EndFrameCoroutine()
	{
		while (true) {
			yield return new WaitForEndOfFrame();
			frame_count++;
		}
	}

	void Start ()
	{
		StartCoroutine(EndFrameCoroutine());
		// The emulated cursor starts at screen centre until real input arrives.
		_mousePosition = new Vector3 (Screen.width, Screen.height, 0) * 0.5f;

		any_key_prev = AnyKey;
	}

	//Fixed Update is placed here to improve Physics Input detection, which occurs in transform position update.
	void FixedUpdate()
	{
		// Only the singleton instance drives refresh. Extra components do nothing.
		if (this == Instance)
			Refresh();
	}

	void Update ()
	{
		if (this == Instance)
			Refresh();
	}

	struct ButtonState
	{
		public bool held;
		public bool down;
		public bool up;

		public void Read(int button)
		{
			held = Input.GetMouseButton(button);
			down = Input.GetMouseButtonDown(button);
			up = Input.GetMouseButtonUp(button);
		}

		/// <summary>
		/// down is true only on the first frame of a press. Repeated calls while held leave it
		/// false.
		/// </summary>
		public void Press()
		{
			up = false;
			down = !held;
			held = true;
		}

		/// <summary>
		/// up is true only if the button was held, so repeated releases do not repeat the edge.
		/// </summary>
		public void Unpress()
		{
			up = held;
			down = false;
			held = false;
		}
	}

	/// <summary>
	/// This buttons emulates mouse even when no touch support available.
	/// </summary>
	private static ButtonState _mouseButton0;
	private static ButtonState _mouseButton1;
	private static ButtonState _mouseButton2;
	private static Vector3 _mousePosition;
	private static Vector3 last_real_mouse;

	private const float AxisSign_Threshold = 0.1f;

	private static void Refresh()
	{
		//New global input data read once per frame, but actual refresh may occur multiple times during frame update.
		if (frame_count == last_frame)
			return;
		last_frame = frame_count;

		// Unity's own touch-to-mouse emulation is enabled only in Unity mode. Otherwise touches
		// would also show up as real mouse buttons.
		Input.simulateMouseWithTouches = trackingMode == TrackingMode.Unity;

		//Updates should occur only when touch tracking switch.
		//This better match Unity design principles and output events.
		bool tracking_switched = false;

		//Actual value to emulating mouse position which could be overwritten by touch.
		bool mouse_updated = false;

		//Read mouse input first.
		bool force_mouse = trackingMode == TrackingMode.Unity;
		// Any held real mouse button takes priority over touches and drops the tracked touch.
		bool real_mouse = Input.GetMouseButton(0) | Input.GetMouseButton(1) | Input.GetMouseButton(2);
		if (real_mouse | force_mouse) {
			// In Unity mode a still cursor with no button held leaves the key selection alone.
			mouse_updated = real_mouse || last_real_mouse != Input.mousePosition;
			last_real_mouse = _mousePosition = Input.mousePosition;

			_mouseButton0.Read(0);
			_mouseButton1.Read(1);
			_mouseButton2.Read(2);

			_touchPressure = DEFAULT_touchPressure;
			_touchAltitude = DEFAULT_touchAltitude;
			_touchAzimuth = DEFAULT_touchAzimuth;

			tracking = false;
			tracking_id = -1;

		}
		else //Choose and track one of the touch pointers.
		{
			
			if (Input.touchCount == 0) {
				//No input
				tracking = false;
				tracking_id = -1;
			}
			else if (!tracking) {
				//Select point in different ways if not selected.
				bool found_any = false, found_began = false;
				// tpab ends as the last Began touch in the list and tph as the first held one.
				Touch tph = new Touch(), tpab = new Touch();
                int i;
				for (i = 0; i < Input.touchCount; ++i) {
					var tp = Input.GetTouch(i);
					if (tp.phase == TouchPhase.Began) {
						found_began = true;
						tpab = tp;
					}
                    else if (tp.phase == TouchPhase.Moved ||
                    tp.phase == TouchPhase.Stationary)
                    {
						if (!found_any) {
							found_any = true;
							tph = tp;
						}
					}
				}
				if (trackingMode == TrackingMode.Any) {
					tracking = found_any | found_began;
					if (tracking)
                    {
                        // Any mode prefers a touch already held over a newly began one.
                        tracking_id = (found_any ? tph : tpab).fingerId;
                    }
				}
                else
                {
					tracking = found_began;
                    if (tracking) {
						tracking_id = tpab.fingerId;
					}
				}
			}
			else if (trackingMode == TrackingMode.Last) {
				//Looging for new touch continuously.
				if (!(switchingCondition==SwitchingCondition.NotWhileDrag && drag_obj)) {
                    //Switch to every newly Began touch
                    for (var i = 0; i < Input.touchCount; ++i) {
						var tp = Input.GetTouch(i);
						if (tp.phase == TouchPhase.Began) {
							// With OnCollider, a new touch takes over only if it starts over a
							// collider.
							if (!(switchingCondition == SwitchingCondition.OnCollider &&
								!Raycast(tp.position))) {
								tracking = true;
								tracking_id = tp.fingerId;
								tracking_switched = true;
							}
						}
					}
				}
			}


			if (tracking && !tracking_switched) {
				//Track specific touch point.
				for (int i = 0; i < Input.touchCount; ++i) {
					Touch tp = Input.GetTouch(i);
					if (tp.fingerId == tracking_id) {
						_mousePosition = new Vector3(tp.position.x, tp.position.y, 0);

						if (tp.type == TouchType.Stylus) {
							_touchPressure = tp.pressure;
							_touchAltitude = tp.altitudeAngle;
							_touchAzimuth = tp.azimuthAngle;
						}
						else {
							_touchPressure = DEFAULT_touchPressure;
							_touchAltitude = DEFAULT_touchAltitude;
							_touchAzimuth = DEFAULT_touchAzimuth;
						}

						mouse_updated = true;

						//Cancel input - release in this case.
						if (tp.phase == TouchPhase.Ended ||
							tp.phase == TouchPhase.Canceled) {
							tracking = false;
							tracking_id = -1;
							// An ended touch stops tracking, and its position still moves the
							// emulated cursor this frame.
							break;
						}
					}
				}

				if (tracking)
					_mouseButton0.Press();
			}

			// This runs when nothing is tracked or the tracked touch was just switched. The button
			// is released for this frame, so the new touch produces a fresh down edge on the next
			// frame instead of continuing the old press.
			if (!(tracking && !tracking_switched)) {
				_mouseButton0.Unpress();

				_touchPressure = DEFAULT_touchPressure;
				_touchAltitude = DEFAULT_touchAltitude;
				_touchAzimuth = DEFAULT_touchAzimuth;
			}

			//Unpress other buttons.
			//It could work, but I'm not sure that real mouse emulation on touch screen worth to care about these buttons.
			_mouseButton1.Unpress();
			_mouseButton2.Unpress();
		}


		//Remember previous Count Held Buttons before Count Held Buttons is updated.
		_prev_count_held_buttons = _count_held_buttons;
		//Use Count Held Buttons because deriving it from event will mess things up.
		_count_held_buttons = CountHeldButtons();


		//디디 Navigation stuff 디디

		//Read navigation keys state.
		moveX_prev = moveX;
		moveY_prev = moveY;
		moveX = AxisSign("Horizontal", true, AxisSign_Threshold);
		moveY = AxisSign("Vertical", true, AxisSign_Threshold);

		bool press1X = moveX != 0 && moveX != moveX_prev;
		bool press1Y = moveY != 0 && moveY != moveY_prev;
		bool anyKeyDown = AnyKey != any_key_prev;
		any_key_prev = AnyKey;


		InputMTMenu menu = null;
		// Ascending sort puts the highest Priority last. Only the last menu gets focus. Destroyed
		// menus are removed from the end until a live one is found; dead entries lower in the list
		// stay.
		menus.Sort((InputMTMenu menuA, InputMTMenu menuB) => { return menuA.Priority.CompareTo(menuB.Priority); });
		while (menus.Count != 0) {
			menu = menus[menus.Count - 1];
			if (menu)
				break;
			menus.RemoveAt(menus.Count - 1);
		}


		// While no direction is held, the first repeat waits max(RepeatDelay, RepeatTime, 0.05)
		// seconds. Later repeats use max(RepeatTime, 0.05).
		if (moveX == 0 && moveY == 0 && menu) {
			key_repeat_period = Mathf.Max(menu.RepeatDelay,
				Mathf.Max(menu.RepeatTime, min_navigation_delay));
		}

		if (menu) {
			//Turn Menu on and off when takes focus.
			if (last_menu != menu) {
				menu.OnActivation();
			}

			float time = Time.realtimeSinceStartup;

			//Avoid fast key press
			if (press1X || press1Y) {
				// Presses that arrive less than 0.05 s after the last navigation step are dropped
				// on both axes.
				if (time > last_navigation_time + min_navigation_delay) {
					last_navigation_time = time;
				}
				else
				{
					press1X = false;
					press1Y = false;
				}
			}

			//Repeat key hold
			if ((moveX != 0 || moveY != 0) &&
				menu.RepeatTime > 0 && time > last_navigation_time + key_repeat_period) {
				key_repeat_period = Mathf.Max(menu.RepeatTime, (min_navigation_delay));

				last_navigation_time = time;
				press1X = moveX != 0;
				press1Y = moveY != 0;
			}


			if (anyKeyDown || press1X || press1Y) {
				//Gather bounds
				Bounds total_bounds = default(Bounds);
				bool bounds_init = false;

				menu.Process((InputMTButton btn) => {
					//Selectable could not be deactivated, but Interactable could.
					if (btn.Selectable) {
						btn.UpdateBounds(ref total_bounds, ref bounds_init);
					} else //Not Selectable Buttons Checker
					  {
						CheckButton(menu, btn);
					}
				});


				if ((press1X || press1Y) && bounds_init && !drag_obj) {
					//Find new target element and navigate.
					var prev_sel = MoveSelection(menu, total_bounds,
						press1X, press1Y);
					var cur_sel = menu.Selected;
					if (press1X) {
						TrySendMessage(menu.Selected, "OnMouseNavigate" + (moveX >= 0 ? "Right" : "Left") + "MT");
					}

					if (press1Y) {
						TrySendMessage(menu.Selected, "OnMouseNavigate" + (moveY >= 0 ? "Up" : "Down") + "MT");
					}

					// The new selection is applied only if the navigate messages left the
					// selection unchanged.
					if (prev_sel && menu.Selected == cur_sel) {
						//Apply new selection unless messages changed it.
						menu.Selected = prev_sel;
					}

					//Cursor
					if (menu.Selected && menu.EmulateMouse) {
						//Move cursor to new position
						var btn = menu.Selected.GetComponent<InputMTButton>();
						var rect = btn ? btn.bounds : InputMTButton.CalcBounds(menu.Selected);
						MousePosFromBounds(rect);

						//Simulate click on actionable elements
						if (btn && btn.ReactToSelection) {
							//No native way to do this, so messages are sent manually
							_mouseButton0.Press();
							TrySendMessage(menu.Selected, "OnMouseDownMT");
							TrySendMessage(menu.Selected, "OnMouseUpAsButtonMT");
							TrySendMessage(menu.Selected, "OnMouseUpMT");
						}
					}
				}


				if (menu.Selected) {
					//Interactable Button Checker
					var btn = menu.Selected.GetComponent<InputMTButton>();
					if (btn) {
						CheckButton(menu, btn, menu.ButtonName);
					}
				}
			}
		}

		last_menu = menu;


		//디디 Touch stuff 디디
		GameObject hit_obj = menu ? menu.Selected : prev_hit_obj;

		//Do raycast regadless menu, because either there could be non-menu objects which also has to receive hover event
		//or if mouse is over menu then it could highlight item.
		if (mouse_updated)
			hit_obj = Raycast(mousePosition);
		// A raycast hit overrides key selection whenever the pointer moved or a real mouse is in
		// use.
		if (menu)
			menu.Selected = hit_obj;

		//Events.

		if (prev_hit_obj != hit_obj) {
			TrySendMessage(prev_hit_obj, "OnMouseExitMT");

			TrySendMessage(hit_obj, "OnMouseEnterMT");

			if (Messenger.eventTable.ContainsKey("OnHightlightChange"))
				Messenger.Broadcast<GameObject, GameObject>("OnHightlightChange", prev_hit_obj, hit_obj);
		}

		if (hit_obj) {
			TrySendMessage(hit_obj, "OnMouseOverMT");

			//Obly rise drag after press
			if (_GetMouseButtonDown()) {
				drag_obj = hit_obj;
				TrySendMessage(drag_obj, "OnMouseDownMT");
			}
		}
		else
			hit_obj = null;

		if (drag_obj) {
			if (_GetMouseButtonUp() || !_GetMouseButton()) {
				// A release caused by switching to another touch is not reported as a click, even
				// if the pointer is still over the same object.
				if (drag_obj == hit_obj && !tracking_switched)
					TrySendMessage(drag_obj, "OnMouseUpAsButtonMT");

				TrySendMessage(drag_obj, "OnMouseUpMT");

				drag_obj = null;
			}
			else {
				TrySendMessage(drag_obj, "OnMouseDragMT");
			}
		}
		else
			drag_obj = null;

		prev_hit_obj = hit_obj;
	}

	private static GameObject Raycast(Vector3 screen_pos)
	{
		foreach (var cam in IterCameras(screen_pos)) {
			Ray ray = cam.ScreenPointToRay(screen_pos);
			GameObject result = null;
			//Raycast to 2D and 3D Collider
			RaycastHit hit = default(RaycastHit);
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, cam.cullingMask)) {
				result = hit.transform.gameObject;
			}

			RaycastHit2D hit2 = Physics2D.GetRayIntersection(ray, Mathf.Infinity, cam.cullingMask);
			if (hit2.transform) {
				// With Collider3D preference, a 3D hit is kept whenever one exists, because only
				// the Closest and Collider2D cases replace it.
				if (result == null) {
					result = hit2.transform.gameObject;
				}
				else if (raycastPreference == RaycastPreference.Closest) {
					//Select closest one in both Colliders
					if (hit2.distance < hit.distance) {
						result = hit2.transform.gameObject;
					}
				}
				else if (raycastPreference == RaycastPreference.Collider2D) {
					result = hit2.transform.gameObject;
				}
			}

			if (result)
				return result;
		}

		return null;
	}

	private static IEnumerable<Camera> IterCameras(Vector3 pos)
	{
		List<Camera> cams = null;

		//Select best cameras to interact with
		foreach (var cam in Camera.allCameras) {
			//Report only user cameras.
			if (cam.cameraType != CameraType.Game)
				continue;

			//Only active cameras.
			if (!cam.isActiveAndEnabled)
				continue;

			//Skip render-textured cameras.
			if (cam.targetTexture != null)
				continue;

			//Should be inside camera's viewport.
			if (!cam.pixelRect.Contains(pos))
				continue;

			if (cams == null)
				cams = new List<Camera>();

			cams.Add(cam);
		}

		if (cams != null) {
			//Sort by depth
			cams.Sort((Camera cam0, Camera cam1) => { return -cam0.depth.CompareTo(cam1.depth); });

			int i;
			for (i = 0; i < cams.Count; ++i) {
				var cam = cams[i];

				yield return cam;

				//A camera that clears the screen hides the cameras rendered before it.
				switch (cam.clearFlags) {
				case CameraClearFlags.Skybox:
					yield break;
				case CameraClearFlags.SolidColor:
					yield break;
				}
			}
		}
	}

	private static void TrySendMessage(GameObject obj, string msg)
	{
		if (!obj)
			return;

		obj.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
	}

	public static void AddMenu(InputMTMenu menu)
	{
		// Refreshes input first, so the new menu does not see a navigation edge that was already
		// pending from this frame.
		InputMT.Instance.Update();

		if (!menus.Contains(menu))
			menus.Add(menu);
	}

	public static void RemoveMenu(InputMTMenu menu)
	{
		menus.Remove(menu);
	}

	private static void CheckButton(InputMTMenu menu, InputMTButton btn, string btnName = null)
	{
		// Buttons that don't react to the default ignore the menu's shared button name and answer
		// only their own.
		if (!btn.ReactToDefault) {
			btnName = null;
		}

		if (_BtnDown(btnName) || _BtnDown(btn.ButtonName)) {
			//Event occur on object with MTButton component, not on object returned from Raycast().
			TrySendMessage(btn.gameObject, "OnMouseDownMT");

			if (menu.EmulateMouse) {
				MousePosFromBounds(btn.bounds);	//This is buggy when there is several InputMTButton implementing same button, but acceptable for now.

				_mouseButton0.Press();
			}
		}

		if (_BtnUp(btnName) || _BtnUp(btn.ButtonName)) {
			TrySendMessage(btn.gameObject, "OnMouseUpAsButtonMT");
			TrySendMessage(btn.gameObject, "OnMouseUpMT");

			if (menu.EmulateMouse) {
				MousePosFromBounds(btn.bounds);

				_mouseButton0.Unpress();
			}
		}
	}

	/// <summary>
	/// The four axis pseudo-names fire on the frame the axis sign enters that direction, for
	/// example moveX going from 0 or 1 to -1 for Left.
	/// </summary>
	private static bool _BtnDown(string btnName)
	{
		if (btnName == "Horizontal:Left") {
			return moveX < 0 && moveX_prev >= 0;
		}
		if (btnName == "Horizontal:Right") {
			return moveX > 0 && moveX_prev <= 0;
		}
		if (btnName == "Vertical:Up") {
			return moveY > 0 && moveY_prev <= 0;
		}
		if (btnName == "Vertical:Down") {
			return moveY < 0 && moveY_prev >= 0;
		}

		//	Button
		return !string.IsNullOrEmpty(btnName) && Input.GetButtonDown(btnName);
	}

	private static bool _BtnUp(string btnName)
	{
		if (btnName == "Horizontal:Left") {
			return moveX >= 0 && moveX_prev < 0;
		}
		if (btnName == "Horizontal:Right") {
			return moveX <= 0 && moveX_prev > 0;
		}
		if (btnName == "Vertical:Up") {
			return moveY <= 0 && moveY_prev > 0;
		}
		if (btnName == "Vertical:Down") {
			return moveY >= 0 && moveY_prev < 0;
		}

		//	Button
		return !string.IsNullOrEmpty(btnName) && Input.GetButtonUp(btnName);
	}

	private static int AxisSign(string axis, bool raw = true, float threshold = AxisSign_Threshold)
	{
		float value = !raw ? Input.GetAxis(axis) : Input.GetAxisRaw(axis);

		// Threshold 0.1: an axis value of 0.05 gives 0 and -0.3 gives -1.
		return Mathf.Abs(value) < threshold ? 0 : (int)Mathf.Sign(value);
	}

	private static bool AnyKey {
		get {
			return Input.anyKey;
		}
	}

	private static void MousePosFromBounds(Bounds bounds)
	{
		_mousePosition = bounds.center;
		_mousePosition.z = 0;
	}

	private static GameObject MoveSelection(InputMTMenu menu, Bounds total_bounds, bool pressX, bool pressY)
	{
		// When nothing is selected, the first item is either selected in place, so navigation
		// continues from it, or returned directly as the target.
		if (!menu.Selected && menu.FistItem) {
			if (menu.FirstImplicit)
				menu.Selected = menu.FistItem;
			else
				return menu.FistItem;
		}

		// With no selection, the search starts from the centre of all selectable bounds.
		Bounds sel_bound = new Bounds(total_bounds.center, Vector3.zero);
		InputMTButton sel_btn = null;
		if (menu.Selected) {
			sel_btn = menu.Selected.GetComponent<InputMTButton>();

			sel_bound = sel_btn ? sel_btn.bounds : InputMTButton.CalcBounds(menu.Selected);
		}

		//Explicit transition
		if (sel_btn) {
			// Bitwise AND with -1 keeps the sign and with 0 drops it, so only the axis pressed
			// this frame reaches the transition. For example, moveX=1 with pressX false gives 0.
			var result = sel_btn.GetTransition((moveX & (pressX ? -1 : 0)),
				(moveY & (pressY ? -1 : 0)));
			// An explicit transition to an inactive object falls back to the geometric search.
			if (result && result.activeInHierarchy)
				return result;
		}


		//Implicit transition math

		var p0 = sel_bound.center;

		int flipX = menu.LoopX ? 1 : 0;
		int flipY = menu.LoopY ? 1 : 0;
		var direction = new Vector2(moveX, moveY).normalized;


		//Iterate over every button
		float best_cost = Mathf.Infinity;
		InputMTButton best_btn = null;

		{
			//select new one
			menu.Process((InputMTButton btn) => {
				//Ignore non-Selecatble buttons
				if (!btn.Selectable)
					return;
				//Ignore uninitialized
				if (!btn.bounds_initialized)
					return;
				//Ignore same as current
				if (menu.Selected == btn.gameObject)
					return;
				//Ignore not connected by transition
				if (!btn.CanConnect(menu.Selected, pressX, pressY))
					return;

				//Ignore buttons the current one doesn't connect to
				if (sel_btn && !sel_btn.CanConnect(btn.gameObject, pressX, pressY))
					return;

				//Could go far away, so could teleport across the zone.
				for (int y = -flipY; y <= flipY; ++y) {
					// With looping on, each button is also tested shifted by one full menu width
					// or height each way, so selection can wrap across the edge. That gives up to
					// 3x3 candidate positions.
					for (int x = -flipX; x <= flipX; ++x) {
						//Direction
						var ptx = btn.bounds.center;
						ptx.x += total_bounds.size.x * x;
						ptx.y += total_bounds.size.y * y;
						var delta = (Vector2)(ptx - p0);

						float dot = Vector2.Dot(delta, direction);

						if (dot <= 0)
							continue; //In wrong direction

						// dist is the sideways offset from the navigation line. For example, delta
						// (3,4) with direction (1,0) gives dot 3, dist 4, angle atan2(4,3) ≈ 53°,
						// and cost 5+4 = 9.
						float dist = (delta - direction * dot).magnitude;
						float angle = Mathf.Atan2(dist, dot) * Mathf.Rad2Deg;

						//Too wide selection, ignore far away elements
						if (angle > menu.AngleLimit)
							continue;

						//Closer is better
						float cost = delta.magnitude + dist;

						if (cost < best_cost) {
							best_cost = cost;
							best_btn = btn;
						}
					}
				}
			});
		}

		return best_btn ? best_btn.gameObject : null;
	}


	private const float DEFAULT_touchPressure = 1f;
	/// <summary>
	/// Default altitude PI/2 and pressure 1 are used for non-stylus input.
	/// </summary>
	private const float DEFAULT_touchAltitude = Mathf.PI / 2;
	private const float DEFAULT_touchAzimuth = 0;

	private static float _touchPressure = DEFAULT_touchPressure;
	private static float _touchAltitude = DEFAULT_touchAltitude;
	private static float _touchAzimuth = DEFAULT_touchAzimuth;


	private static int _count_held_buttons;
    private static int _prev_count_held_buttons;
    private static int CountHeldButtons()
	{
		int result = 0;
		if (_mouseButton0.held) result++;
		if (_mouseButton1.held) result++;
		if (_mouseButton2.held) result++;
		return result;
	}



	// Unity compatibility functions follow this point.

	public static Vector3 mousePosition {
		get {
			InputMT.Instance.Update();

			return _mousePosition;
		}
	}

	public static float touchPressure {
		get {
			InputMT.Instance.Update();

			return _touchPressure;
		}
	}

	public static float touchAltitude {
		get {
			InputMT.Instance.Update();

			return _touchAltitude;
		}
	}

	public static float touchAzimuth {
		get {
			InputMT.Instance.Update();

			return _touchAzimuth;
		}
	}

	public static bool GetMouseButton(int button)
	{
        InputMT.Instance.Update();

        switch (button) {
		case 0: return _mouseButton0.held;
		case 1: return _mouseButton1.held;
		case 2: return _mouseButton2.held;
		}
		return false;
	}

	public static bool _GetMouseButton()
	{
		return _mouseButton0.held | _mouseButton1.held | _mouseButton2.held;
	}

	public static bool GetMouseButton() {
		InputMT.Instance.Update();

		return _GetMouseButton();
	}

	public static bool GetMouseButtonDown(int button)
	{
		InputMT.Instance.Update();

		switch (button) {
		case 0: return _mouseButton0.down;
		case 1: return _mouseButton1.down;
		case 2: return _mouseButton2.down;
		}
		return false;
	}

	public static bool _GetMouseButtonDown()
	{
		//Raise rising edge only then _all_ buttons are released.
		//No rising edge should be generated if at least one button is still held.
		if (_prev_count_held_buttons != 0)
			return false;

		return _mouseButton0.down | _mouseButton1.down | _mouseButton2.down;
	}

	public static bool GetMouseButtonDown()
	{
		InputMT.Instance.Update();

		return _GetMouseButtonDown();
	}

	public static bool GetMouseButtonUp(int button)
	{
		InputMT.Instance.Update();

		switch (button) {
		case 0: return _mouseButton0.up;
		case 1: return _mouseButton1.up;
		case 2: return _mouseButton2.up;
		}
		return false;
	}

	public static bool _GetMouseButtonUp()
	{
		//Falling edge is active while ALL buttons are released.
		if (CountHeldButtons() != 0)
			return false;

		return _mouseButton0.up | _mouseButton1.up | _mouseButton2.up;
	}

	public static bool GetMouseButtonUp()
	{
        InputMT.Instance.Update();

        return _GetMouseButtonUp();
	}
}
}
