/*
 * Runs guided drawing sections. Each draw command wraps the ContourDrawable components of its
 * objects in a DrawEntry, scales the global ContourAnalyzisSettings for that section, and appends
 * the entry to a static sequence that NextSequence and PrevSequence step through. Static fields
 * hold the sequence, the current index and the saved original settings, so all draw stages share
 * them; ClearSequence, OnLevelWasLoaded and ForceEndDraw reset them. While a section is current,
 * Update eases the camera toward it. The stage finishes once the last section is complete and
 * nothing is still drawing, and it then restores the saved settings.
 */
using System;
using System.Collections.Generic;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("draw")]
	public class Stage_Draw : Stage
	{
		/// <summary>
		/// Shared by every draw stage, in the order the sections were added.
		/// </summary>
		private static List<DrawEntry> draw_sequence = new List<DrawEntry>();
		private static bool currently_drawing = false;
		/// <summary>
		/// Set when SequenceIndex is asked to move past the last section; Update reads it to end
		/// the final section early once it is complete enough.
		/// </summary>
		private static bool go_further = false;
		private static int sequence_index = -1;
		/// <summary>
		/// Raised whenever a section begins, and cleared at the start of each Init.
		/// </summary>
		public static bool trigger_random_color = false;
		/// <summary>
		/// True while the settings hold scaled values that RevertGlobalChanges must restore from
		/// the saved fields below.
		/// </summary>
		private static bool were_global_changes = false;

		// Сохраненные глобальные настройки рисования
		private static float ZoneFadeDuration;
		private static float DelayBeforeAccept;
		private static float MarkerScale;
		private static float EraserScale;
		private static bool NonstopCompletenessCalculations;
		private static float SufficientCompleteness;
		private static int MarkerBrushPresetID;
		private static int EraserBrushPresetID;
		private static CanvasPainter.PaintModes PaintMode;

		/// <summary>
		/// Camera position and size at the moment this stage added its section; the camera returns
		/// to them whenever the last section is current.
		/// </summary>
		private Vector3 cached_camera_pos;
		private float cached_camera_size;
		/// <summary>
		/// Start of the current camera move; Update divides the elapsed time by
		/// CameraRelaxationTime to get the spline parameter.
		/// </summary>
		private float index_change_time;
		private Vector3 target_pos;
		private Vector3 starting_pos;
		private float target_size;
		private float starting_size;
		private SplineInterpolator splin;
		private bool flag_auto;
		private DrawEntry auto_draw_entry;
		/// <summary>
		/// final keeps the last section open: it blocks NextIsPossible at the end and stops Update
		/// from ending the entry automatically. Being static, it also applies to sections added
		/// earlier until the next Init or a reset.
		/// </summary>
		private static bool flag_final = false;
		/// <summary>
		/// Becomes true on the Update in which the last section is found no longer drawing; it is
		/// checked before it is set, so finishing happens one Update later.
		/// </summary>
		private bool can_finish;
		/// <summary>
		/// Index the camera was last aimed at; when it differs from SequenceIndex, Update computes
		/// a new camera target.
		/// </summary>
		private int cached_index = -1;

		/// <summary>
		/// Null when nothing has been added (index -1) or the index is out of range.
		/// </summary>
		private static DrawEntry CurrentEntry
		{
			get
			{
				if (SequenceIndex < 0 || SequenceIndex >= SequenceCount)
					return null;
				return draw_sequence[SequenceIndex];
			}
		}

		/// <summary>
		/// Drawables are made undrawable before the list is cleared, so none stays paintable after
		/// its section is gone.
		/// </summary>
		public static void ClearSequence()
		{
			MakeUndrawable();
			draw_sequence.Clear();
			sequence_index = -1;
		}

		public static int SequenceCount
		{
			get { return draw_sequence.Count; }
		}

		public static int SequenceIndex
		{
			get { return sequence_index; }
			// Asking for an index past the end records go_further and then clamps. For example,
			// with 3 sections, setting 3 clamps to 2 and sets go_further. On a real change, the
			// old section ends with fade direction -1 when moving back or 1 when moving forward,
			// and the new section begins.
			private set
			{
				go_further = value >= SequenceCount;
				value = Mathf.Clamp(value, 0, SequenceCount - 1);
				// go_further has already been updated above, but the current section is not ended
				// and begun again when the index stays the same.
				if (value == sequence_index)
					return;

				if (sequence_index >= 0 && sequence_index < SequenceCount)
				{
					int fade_direction = 1;
					if (value < sequence_index)
						fade_direction = -1;
					draw_sequence[sequence_index].End(false, fade_direction);
				}
				sequence_index = value;
				draw_sequence[sequence_index].Begin(false);
			}
		}

		/// <summary>
		/// Skips forward over sections whose total completeness already meets RequiredCompleteness,
		/// stopping at the first active section or at the last one. If the current section is below
		/// the threshold, nothing moves. Does nothing while no draw stage is running.
		/// </summary>
		public static void NextSequence()
		{
			if (!currently_drawing)
				return;

			ContourAnalyzisSettings settings = MonoBehaviourSingleton<ContourAnalyzisSettings>.Instance;
			if (settings == null)
				return;

			// Пропускаем уже дорисованные участки
			while (draw_sequence[SequenceIndex].total_completeness >= settings.RequiredCompleteness)
			{
				SequenceIndex++;
				if (draw_sequence[SequenceIndex].is_active || SequenceIndex == SequenceCount - 1)
					return;
			}
		}

		/// <summary>
		/// Steps back until it reaches an active section. On reaching the first section, it calls
		/// NextSequence, which moves forward again past sections that are already complete.
		/// </summary>
		public static void PrevSequence()
		{
			if (!currently_drawing)
				return;

			while (true)
			{
				SequenceIndex--;
				if (draw_sequence[SequenceIndex].is_active)
					return;
				if (SequenceIndex == 0)
				{
					NextSequence();
					return;
				}
			}
		}

		public static void MakeUndrawable()
		{
			foreach (DrawEntry entry in draw_sequence)
			{
				foreach (ContourDrawable drawable in entry.drawables)
				{
					if (drawable != null)
						drawable.MakeUndrawable();
				}
			}
		}

		/// <summary>
		/// Forward is allowed when volatile_completeness is strictly above RequiredCompleteness,
		/// unlike NextSequence, which compares total_completeness with &gt;=. final blocks this
		/// check on the last section.
		/// </summary>
		public static bool NextIsPossible
		{
			get
			{
				if (!currently_drawing)
					return false;

				ContourAnalyzisSettings settings = MonoBehaviourSingleton<ContourAnalyzisSettings>.Instance;
				if (settings == null)
					return false;

				if (flag_final && SequenceIndex >= SequenceCount - 1)
					return false;

				return CurrentEntry == null || CurrentEntry.volatile_completeness > settings.RequiredCompleteness;
			}
		}

		public static bool PrevIsPossible
		{
			get
			{
				if (!currently_drawing)
					return false;

				ContourAnalyzisSettings settings = MonoBehaviourSingleton<ContourAnalyzisSettings>.Instance;
				// A negative MaxUndoSteps means unlimited undo; otherwise going back is allowed
				// while the distance from the end is within the limit. Example: 5 sections, index
				// 3 and MaxUndoSteps 2 give 5-3=2, which is allowed.
				return settings != null && SequenceIndex != 0 &&
					(settings.MaxUndoSteps < 0 || SequenceCount - SequenceIndex <= settings.MaxUndoSteps);
			}
		}

		/// <summary>
		/// True while any section has a drawable in mid-fade, or while the current section is not
		/// yet fully faded in.
		/// </summary>
		public static bool IsTransitionaryState
		{
			get
			{
				foreach (DrawEntry entry in draw_sequence)
				{
					if (entry.is_transitionary_state)
						return true;
				}
				if (CurrentEntry != null)
					return !CurrentEntry.is_painting_state;
				return false;
			}
		}

		/// <summary>
		/// Writes back the values Init saved; it is meaningful only after an Init has stored them.
		/// </summary>
		private static void RevertGlobalChanges()
		{
			ContourAnalyzisSettings settings = MonoBehaviourSingleton<ContourAnalyzisSettings>.Instance;
			settings.ZoneFadeDuration = ZoneFadeDuration;
			settings.DelayBeforeAccept = DelayBeforeAccept;
			settings.MarkerScale = MarkerScale;
			settings.EraserScale = EraserScale;
			settings.NonstopCompletenessCalculations = NonstopCompletenessCalculations;
			settings.SufficientCompleteness = SufficientCompleteness;
			settings.MarkerBrushPresetID = MarkerBrushPresetID;
			settings.EraserBrushPresetID = EraserBrushPresetID;
			settings.PaintMode = PaintMode;
		}

		/// <summary>
		/// Resets the shared flags and replaces the list without ending or disabling any entry;
		/// ForceEndDraw does its own cleanup before calling it.
		/// </summary>
		public static void OnLevelWasLoaded()
		{
			currently_drawing = false;
			draw_sequence = new List<DrawEntry>();
			go_further = false;
			sequence_index = -1;
			were_global_changes = false;
			flag_final = false;
		}

		/// <summary>
		/// With reset, only the current section's painting is reset; otherwise the whole sequence
		/// is made undrawable and cleared. In both cases, scaled settings are restored, and
		/// OnLevelWasLoaded then replaces the list and clears every flag.
		/// </summary>
		public static void ForceEndDraw(bool reset)
		{
			if (reset)
			{
				if (CurrentEntry != null)
					CurrentEntry.Reset();
			}
			else
				ClearSequence();

			if (were_global_changes)
				RevertGlobalChanges();

			OnLevelWasLoaded();
		}

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Draw().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			ContourAnalyzisSettings settings = MonoBehaviourSingleton<ContourAnalyzisSettings>.Instance;
			trigger_random_color = false;

			// Positional arguments 0 and 1 multiply the saved marker and eraser scales, and
			// accuracy multiplies SufficientCompleteness. Example: "draw 2 0.5" doubles the marker
			// and halves the eraser relative to the original settings, not to a previous section's
			// scaled values.
			float marker_scale = FloatArgAt(args, 0, 1f);
			float eraser_scale = FloatArgAt(args, 1, 1f);
			float accuracy = FindFloatArg(args, "accuracy", 1f);
			int marker_brush = FindIntArg(args, "marker_brush", settings.MarkerBrushPresetID);
			int eraser_brush = FindIntArg(args, "eraser_brush", settings.EraserBrushPresetID);
			// paint_mode is lower-cased, so Alpha and alpha both match; unknown modes leave
			// PaintMode at its saved value.
			string paint_mode = FindArg(args, "paint_mode").ToLower();
			bool nonstop = settings.NonstopCompletenessCalculations;
			// nonstop defaults to the current setting, so leaving it out keeps the existing
			// behaviour.
			nonstop = FindIntArg(args, "nonstop", nonstop ? 1 : 0) != 0;
			bool abs_size = ArgsContain(args, "abs");
			bool reset = FindIntArg(args, "reset") != 0;
			bool begin = ArgsContain(args, "begin");
			bool end = ArgsContain(args, "end");
			flag_final = ArgsContain(args, "final");
			flag_auto = ArgsContain(args, "auto");

			// Изменения цвета маркера (RGBA и HSV, абсолютные и относительные)
			string r_arg = FindArg(args, "R", null);
			string r_add_arg = FindArg(args, "R+", null);
			string g_arg = FindArg(args, "G", null);
			string g_add_arg = FindArg(args, "G+", null);
			string b_arg = FindArg(args, "B", null);
			string b_add_arg = FindArg(args, "B+", null);
			string a_arg = FindArg(args, "A", null);
			string a_add_arg = FindArg(args, "A+", null);
			string h_arg = FindArg(args, "H", null);
			string h_add_arg = FindArg(args, "H+", null);
			string s_arg = FindArg(args, "S", null);
			string s_add_arg = FindArg(args, "S+", null);
			string v_arg = FindArg(args, "V", null);
			string v_add_arg = FindArg(args, "V+", null);

			// DrawEntry skips objects without a ContourDrawable and drawables that already loaded
			// user data, so a section can be empty. An empty entry is never added to the sequence,
			// and the stage finishes inside Init.
			DrawEntry entry = new DrawEntry(GatherObjects<GameObject>(), abs_size);

			// A real section saves the global settings before scaling them, so RevertGlobalChanges
			// can restore them; an earlier section's scaled values are reverted first, so they are
			// not saved as originals.
			if (!end && !entry.is_empty)
			{
				if (were_global_changes)
					RevertGlobalChanges();
				ZoneFadeDuration = settings.ZoneFadeDuration;
				DelayBeforeAccept = settings.DelayBeforeAccept;
				MarkerScale = settings.MarkerScale;
				EraserScale = settings.EraserScale;
				NonstopCompletenessCalculations = settings.NonstopCompletenessCalculations;
				SufficientCompleteness = settings.SufficientCompleteness;
				MarkerBrushPresetID = settings.MarkerBrushPresetID;
				EraserBrushPresetID = settings.EraserBrushPresetID;
				PaintMode = settings.PaintMode;

				settings.MarkerScale = MarkerScale * marker_scale;
				settings.EraserScale = EraserScale * eraser_scale;
				settings.NonstopCompletenessCalculations = nonstop;
				settings.SufficientCompleteness = SufficientCompleteness * accuracy;
				settings.MarkerBrushPresetID = marker_brush;
				settings.EraserBrushPresetID = eraser_brush;
				switch (paint_mode)
				{
					case "alpha":
						settings.PaintMode = CanvasPainter.PaintModes.Alpha;
						break;
					case "alphamax":
						settings.PaintMode = CanvasPainter.PaintModes.AlphaMax;
						break;
					case "add":
						settings.PaintMode = CanvasPainter.PaintModes.Add;
						break;
				}
				were_global_changes = true;
			}
			else if (were_global_changes)
				RevertGlobalChanges();

			// The entry records the scales in force now, whether scaled or reverted, and Begin
			// reapplies them, so returning to a section restores its own brush sizes.
			entry.MarkerScale = settings.MarkerScale;
			entry.EraserScale = settings.EraserScale;

			if (!entry.is_empty)
			{
				// The [enddraw] flag set by the enddraw command makes the next real section start
				// a fresh sequence.
				if (ScenarioPlayer.GetBoolVar("[enddraw]", false, false))
				{
					ClearSequence();
					sequence_index = -1;
					ScenarioPlayer.SetBoolVar("[enddraw]", false, false);
				}

				if (reset)
					entry.Reset();

				// auto begins the entry without adding it to the sequence; Update ends it on its
				// first call, and the nested runner makes that call right after Init.
				if (flag_auto)
				{
					auto_draw_entry = entry;
					entry.Begin(false);
					trigger_random_color = true;
				}
				else if (begin && !end)
				{
					// begin or end on its own acts on this entry immediately, without adding it to
					// the sequence, and the stage then finishes.
					entry.Begin(false);
					trigger_random_color = true;
				}
				else if (!begin && end)
				{
					entry.End(true, 0);
				}
				else
				{
					// Normal mode appends the section and makes it current, which ends the
					// previous section with a forward fade. The camera's start and target are both
					// the current view, so no camera move happens until the index changes.
					draw_sequence.Add(entry);
					SequenceIndex = SequenceCount - 1;
					cached_index = SequenceIndex;
					trigger_random_color = true;

					cached_camera_pos = Camera.main.transform.position;
					cached_camera_size = Camera.main.orthographicSize;
					index_change_time = Time.time;
					starting_pos = cached_camera_pos;
					starting_size = cached_camera_size;
					target_pos = cached_camera_pos;
					target_size = cached_camera_size;
					splin = new SplineInterpolator(SplineType.Hermite);
				}
			}

			Color color = settings.MarkerColor;
			// Null means the argument was absent. A present but unparsable value keeps the channel
			// for the set arguments and adds 0 for the + arguments.
			if (r_arg != null)
				color.r = ParseFloatDefault(r_arg, color.r);
			if (r_add_arg != null)
				color.r += ParseFloatDefault(r_add_arg, 0f);
			if (g_arg != null)
				color.g = ParseFloatDefault(g_arg, color.g);
			if (g_add_arg != null)
				color.g += ParseFloatDefault(g_add_arg, 0f);
			if (b_arg != null)
				color.b = ParseFloatDefault(b_arg, color.b);
			if (b_add_arg != null)
				color.b += ParseFloatDefault(b_add_arg, 0f);
			if (a_arg != null)
				color.a = ParseFloatDefault(a_arg, color.a);
			if (a_add_arg != null)
				color.a += ParseFloatDefault(a_add_arg, 0f);

			// RGBA edits are applied before the conversion to HSV, so H, S and V act on the
			// already edited colour. The result passes through Sanitize before it is stored as a
			// Color32.
			ColorHSV hsv = (ColorHSV)color;
			if (h_arg != null)
				hsv.h = ParseFloatDefault(h_arg, hsv.h);
			if (h_add_arg != null)
				hsv.h += ParseFloatDefault(h_add_arg, 0f);
			if (s_arg != null)
				hsv.s = ParseFloatDefault(s_arg, hsv.s);
			if (s_add_arg != null)
				hsv.s += ParseFloatDefault(s_add_arg, 0f);
			if (v_arg != null)
				hsv.v = ParseFloatDefault(v_arg, hsv.v);
			if (v_add_arg != null)
				hsv.v += ParseFloatDefault(v_add_arg, 0f);
			hsv.Sanitize();
			settings.MarkerColor = (Color32)hsv;

			// The stage keeps running only for a non-empty section added in normal or auto mode.
			// currently_drawing mirrors that state and gates NextSequence, PrevSequence and both
			// possibility checks.
			this.is_finished = entry.is_empty;
			this.is_finished |= begin | end;
			currently_drawing = !this.is_finished;
		}

		public override void Update()
		{
			// Because the nested runner calls Update right after Init, an auto section is begun
			// and ended in the same pass.
			if (flag_auto)
			{
				auto_draw_entry.End(true, 0);
				this.is_finished = true;
				currently_drawing = false;
				return;
			}

			// Another draw stage's ClearSequence or a level reset can empty the sequence, which
			// ends this stage.
			if (CurrentEntry == null)
				this.is_finished = true;
			if (is_finished)
				return;

			ContourAnalyzisSettings settings = MonoBehaviourSingleton<ContourAnalyzisSettings>.Instance;

			// При ускоренном времени участок дорисовывается автоматически
			if (Time.timeScale - 1f > float.Epsilon && settings.MarkerColor.a > 127)
			{
				// Runs only when time is sped up and the marker alpha is above 127. AutoWin acts
				// once per entry, while the zero fade and accept delays are written on every such
				// frame.
				CurrentEntry.AutoWin();
				settings.ZoneFadeDuration = 0f;
				settings.DelayBeforeAccept = 0f;
			}

			Camera cam = Camera.main;
			Vector3 cam_pos = cam.transform.position;
			float cam_size = cam.orthographicSize;

			// A section whose active drawables all ask for next_on_complete advances by itself
			// once complete; GuiReactionTriggerNext listeners are notified first.
			if (CurrentEntry.next_on_complete && CurrentEntry.all_complete)
			{
				if (GuiReactionTriggerNext != null)
					GuiReactionTriggerNext();
				NextSequence();
			}

			// При смене участка рассчитываем новую цель камеры
			if (SequenceIndex != cached_index)
			{
				// When the last section is current, the camera heads back to the view cached when
				// it was added. Any other section aims at its drawable's stored size, and at
				// either its stored position or a point shifted so its screen rect returns to
				// where it was framed.
				cached_index = SequenceIndex;
				index_change_time = Time.time;
				starting_pos = cam_pos;
				starting_size = cam_size;

				if (SequenceIndex == SequenceCount - 1)
				{
					target_pos = cached_camera_pos;
					target_size = cached_camera_size;
				}
				else
				{
					target_size = CurrentEntry.camera_size;
					// The camera is set to the target size for a moment so that
					// RequiredCameraOffset and ScreenToWorldPoint measure at that zoom. Position
					// and size are restored within this same call.
					cam.orthographicSize = target_size;
					Vector3 offset = RequiredCameraOffset();
					// A near-zero offset means the rect already sits where the entry expects, so
					// the stored camera_pos is the target; otherwise the screen centre shifted by
					// the offset is projected into the world.
					if (offset.magnitude <= float.Epsilon)
					{
						cam.transform.position = cam_pos;
						target_pos = CurrentEntry.camera_pos;
					}
					else
					{
						cam.transform.position = cam_pos;
						Vector3 screen_center = new Vector3(Screen.width, Screen.height) * 0.5f;
						target_pos = cam.ScreenToWorldPoint(screen_center + offset);
					}
					cam.orthographicSize = cam_size;
				}
			}

			// Плавное перемещение камеры
			target_pos.z = cam_pos.z;
			// The target keeps the camera's own z, so only x, y and size move. t is the elapsed
			// fraction of CameraRelaxationTime clamped to 0..1, and position and size are blended
			// with the same two weights built from the Hermite spline coefficients.
			float t = Time.time - index_change_time;
			t = Mathf.Clamp01(t / settings.CameraRelaxationTime);
			Vector4 coefs = splin[t];
			float start_weight = coefs.x + coefs.y - coefs.w;
			float target_weight = coefs.z + 2f * coefs.w;
			cam_pos = starting_pos * start_weight + target_pos * target_weight;
			cam_size = starting_size * start_weight + target_size * target_weight;
			cam.transform.position = cam_pos;
			cam.orthographicSize = cam_size;

			// Finishing runs only on the last section after the camera move completes. The entry
			// ends when all drawables are complete, or on a forced next (go_further with enough
			// completeness), but never under final. The stage finishes one Update after the
			// section stops drawing, and the settings are reverted then.
			if (SequenceIndex == SequenceCount - 1 && t >= 1f)
			{
				bool forced_next = go_further && CurrentEntry.total_completeness > settings.RequiredCompleteness;
				bool end_entry = (CurrentEntry.all_complete | forced_next) && !flag_final;
				go_further = false;

				if (CurrentEntry.all_complete && CurrentEntry.drawing_enabled && !flag_final && GuiReactionTriggerNext != null)
					GuiReactionTriggerNext();

				if (end_entry)
					CurrentEntry.End(false, 0);

				if (can_finish)
					this.is_finished = true;

				if (!CurrentEntry.is_drawing)
					can_finish = true;

				if (is_finished)
					RevertGlobalChanges();
			}

			currently_drawing = !this.is_finished;
		}

		/// <summary>
		/// Returns the screen-space shift between the section rect's current centre and where that
		/// centre sat, relative to the screen centre, when the entry was created. Example: on
		/// 1000x800, a rect centred at (600,400) with cam_offset (0.1,0) gives 600-100-500=0 and
		/// 400-0-400=0, so no shift.
		/// </summary>
		private Vector3 RequiredCameraOffset()
		{
			Rect rect = CurrentEntry.screen_rect;
			Vector2 screen_size = new Vector2(Screen.width, Screen.height);
			Vector2 cam_offset = VectorExtensions.Mul(CurrentEntry.cam_offset, screen_size);
			return VectorExtensions.To3D(rect.center - cam_offset - screen_size * 0.5f);
		}

		/// <summary>
		/// Участок рисования из нескольких объектов
		/// </summary>
		private class DrawEntry
		{
			/// <summary>
			/// Makes AutoWin a one-shot action for each entry.
			/// </summary>
			private bool autowin_requested;
			public List<ContourDrawable> drawables = new List<ContourDrawable>();
			public float MarkerScale = 1f;
			public float EraserScale = 1f;
			public Vector2 cam_offset = Vector2.zero;

			/// <summary>
			/// Drawables that already loaded user data are left out, so finished pictures are not
			/// drawn again. cam_offset stores the rect centre as a fraction of the screen minus
			/// 0.5, measured once here; a rect centred on screen gives (0,0).
			/// </summary>
			public DrawEntry(IEnumerable<GameObject> objs, bool abs_size = false)
			{
				foreach (GameObject go in objs)
				{
					ContourDrawable drawable = go.GetComponent<ContourDrawable>();
					if (drawable == null || drawable.LoadedUserData)
						continue;
					drawable.IgnoreContourRadius = abs_size;
					drawables.Add(drawable);
				}

				Vector2 screen_size = new Vector2(Screen.width, Screen.height);
				cam_offset = VectorExtensions.Div(screen_rect.center, screen_size) - Vector2.one * 0.5f;
			}

			public bool is_empty
			{
				get { return drawables.Count == 0; }
			}

			public bool is_active
			{
				get;
				private set;
			}

			/// <summary>
			/// The aggregate getters consider only drawables that still exist and are active in the
			/// hierarchy. With none left, all_complete, completeness_is_calculated,
			/// next_on_complete and is_painting_state return true, the completeness values return
			/// 1, and the drawing flags return false.
			/// </summary>
			public bool all_complete
			{
				get
				{
					bool result = true;
					foreach (ContourDrawable drawable in drawables)
					{
						if (drawable != null && drawable.gameObject.activeInHierarchy)
							result &= drawable.IsComplete;
					}
					return result;
				}
			}

			public bool completeness_is_calculated
			{
				get
				{
					bool result = true;
					foreach (ContourDrawable drawable in drawables)
					{
						if (drawable != null && drawable.gameObject.activeInHierarchy)
							result &= drawable.CompletenessIsCalculated;
					}
					return result;
				}
			}

			public bool next_on_complete
			{
				get
				{
					bool result = true;
					foreach (ContourDrawable drawable in drawables)
					{
						if (drawable != null && drawable.gameObject.activeInHierarchy)
							result &= drawable.NextOnComplete;
					}
					return result;
				}
			}

			/// <summary>
			/// Completeness is the minimum over the drawables, and a drawable without a template
			/// counts as fully complete. Example: 0.9 and 0.6 give 0.6.
			/// </summary>
			public float total_completeness
			{
				get
				{
					float result = 1f;
					foreach (ContourDrawable drawable in drawables)
					{
						if (drawable != null && drawable.gameObject.activeInHierarchy)
						{
							float completeness = drawable.Completeness;
							if (!drawable.HasTemplate)
								completeness = 1f;
							result = Mathf.Min(result, completeness);
						}
					}
					return result;
				}
			}

			/// <summary>
			/// Computed exactly like total_completeness.
			/// </summary>
			public float volatile_completeness
			{
				get
				{
					float result = 1f;
					foreach (ContourDrawable drawable in drawables)
					{
						if (drawable != null && drawable.gameObject.activeInHierarchy)
						{
							float completeness = drawable.Completeness;
							if (!drawable.HasTemplate)
								completeness = 1f;
							result = Mathf.Min(result, completeness);
						}
					}
					return result;
				}
			}

			/// <summary>
			/// A drawable that is still living or has drawing enabled keeps the whole section
			/// counted as drawing.
			/// </summary>
			public bool is_drawing
			{
				get
				{
					bool result = false;
					foreach (ContourDrawable drawable in drawables)
					{
						if (drawable != null && drawable.gameObject.activeInHierarchy)
							result |= drawable.IsLiving || drawable.DrawingEnabled;
					}
					return result;
				}
			}

			public bool drawing_enabled
			{
				get
				{
					bool result = false;
					foreach (ContourDrawable drawable in drawables)
					{
						if (drawable != null && drawable.gameObject.activeInHierarchy)
							result |= drawable.DrawingEnabled;
					}
					return result;
				}
			}

			/// <summary>
			/// A FadeAlpha strictly between 0 and 1 counts as mid-fade; is_painting_state below
			/// requires every active drawable to be at 1 or above.
			/// </summary>
			public bool is_transitionary_state
			{
				get
				{
					bool result = false;
					foreach (ContourDrawable drawable in drawables)
					{
						if (drawable != null && drawable.gameObject.activeInHierarchy)
							result |= drawable.FadeAlpha > 0f && drawable.FadeAlpha < 1f;
					}
					return result;
				}
			}

			public bool is_painting_state
			{
				get
				{
					bool result = true;
					foreach (ContourDrawable drawable in drawables)
					{
						if (drawable != null && drawable.gameObject.activeInHierarchy)
							result &= drawable.FadeAlpha >= 1f;
					}
					return result;
				}
			}

			/// <summary>
			/// Экранный прямоугольник, охватывающий зоны рисования
			/// </summary>
			public Rect screen_rect
			{
				// The rect starts at the screen centre with zero size, and that is what is
				// returned when no active drawable has a mesh. Otherwise the first projected
				// corner replaces it, and the rect grows to enclose the four corners of every
				// drawing zone.
				get
				{
					Rect rect = new Rect(Screen.width * 0.5f, Screen.height * 0.5f, 0f, 0f);
					bool initialized = false;
					Camera cam = Camera.main;
					foreach (ContourDrawable drawable in drawables)
					{
						if (drawable == null || !drawable.gameObject.activeInHierarchy || !drawable.HasMesh)
							continue;

						Matrix4x4 matrix = drawable.transform.localToWorldMatrix;
						Rect zone = VectorExtensions.ToRect(drawable.DrawingZoneBounds);
						Vector3 p00 = matrix.MultiplyPoint3x4(VectorExtensions.To3D(VectorExtensions.vertex(zone, 0, 0)));
						Vector3 p10 = matrix.MultiplyPoint3x4(VectorExtensions.To3D(VectorExtensions.vertex(zone, 1, 0)));
						Vector3 p01 = matrix.MultiplyPoint3x4(VectorExtensions.To3D(VectorExtensions.vertex(zone, 0, 1)));
						Vector3 p11 = matrix.MultiplyPoint3x4(VectorExtensions.To3D(VectorExtensions.vertex(zone, 1, 1)));
						p00 = cam.WorldToScreenPoint(p00);
						p10 = cam.WorldToScreenPoint(p10);
						p01 = cam.WorldToScreenPoint(p01);
						p11 = cam.WorldToScreenPoint(p11);

						if (initialized)
							rect = VectorExtensions.Encapsulate(rect, VectorExtensions.To2D(p00));
						else
						{
							initialized = true;
							rect = new Rect(p00.x, p00.y, 0f, 0f);
						}
						rect = VectorExtensions.Encapsulate(rect, VectorExtensions.To2D(p10));
						rect = VectorExtensions.Encapsulate(rect, VectorExtensions.To2D(p01));
						rect = VectorExtensions.Encapsulate(rect, VectorExtensions.To2D(p11));
					}
					return rect;
				}
			}

			/// <summary>
			/// Size and position come from the first active drawable only. Without one, size is 1
			/// and position is the current camera position.
			/// </summary>
			public float camera_size
			{
				get
				{
					foreach (ContourDrawable drawable in drawables)
					{
						if (drawable != null && drawable.gameObject.activeInHierarchy)
							return drawable.CameraSize * drawable.PixelSize;
					}
					return 1f;
				}
			}

			public Vector3 camera_pos
			{
				get
				{
					foreach (ContourDrawable drawable in drawables)
					{
						if (drawable != null && drawable.gameObject.activeInHierarchy)
							return drawable.transform.position + drawable.CameraDiff;
					}
					return Camera.main.transform.position;
				}
			}

			/// <summary>
			/// Without force, an entry that is already active is not begun again. Inactive
			/// drawables are skipped; if none is active, the scales and the mouse are left
			/// untouched and is_active stays false. The Looker state is saved so that End can
			/// restore it.
			/// </summary>
			public void Begin(bool force = false)
			{
				if (is_empty)
					return;
				if (!force && is_active)
					return;

				int active_count = 0;
				for (int i = 0; i < drawables.Count; i++)
				{
					ContourDrawable drawable = drawables[i];
					if (drawable == null || !drawable.gameObject.activeInHierarchy)
						continue;

					active_count++;
					drawable.gameObject.EnableAllComponents(true, false, true, true);
					drawable.DrawingEnabled = true;

					// На время рисования отключаем Looker
					Looker looker = drawable.GetComponent<Looker>();
					if (looker != null)
					{
						drawable.LookerStateSave = looker.enabled;
						looker.enabled = false;
					}
					else
						drawable.LookerStateSave = false;
				}
				if (active_count == 0)
					return;

				ContourAnalyzisSettings settings = MonoBehaviourSingleton<ContourAnalyzisSettings>.Instance;
				settings.MarkerScale = MarkerScale;
				settings.EraserScale = EraserScale;

				MouseEmulator mouse = MonoBehaviourSingleton<MouseEmulator>.Instance;
				// The emulated mouse is placed at the world-space centre of drawables[0]'s drawing
				// zone.
				Vector3 pos = drawables[0].DrawingZoneBounds.center;
				pos = drawables[0].transform.TransformPoint(pos);
				mouse.SetPos(pos);

				is_active = true;
			}

			/// <summary>
			/// Every drawable receives fade_direction: Init and auto mode pass 0, and SequenceIndex
			/// passes 1 when moving forward and -1 when moving back.
			/// </summary>
			public void End(bool force = false, int fade_direction = 0)
			{
				if (is_empty)
					return;
				if (!force && !is_active)
					return;

				for (int i = 0; i < drawables.Count; i++)
				{
					ContourDrawable drawable = drawables[i];
					// End also touches inactive drawables; destroyed ones are skipped.
					if (drawable == null)
						continue;
					drawable.DrawingEnabled = false;
					drawable.FadeDirection = fade_direction;
					Looker looker = drawable.GetComponent<Looker>();
					if (looker != null)
						looker.enabled = drawable.LookerStateSave;
				}
				is_active = false;
			}

			public void AutoWin()
			{
				if (autowin_requested)
					return;
				autowin_requested = true;

				foreach (ContourDrawable drawable in drawables)
				{
					if (drawable != null && drawable.gameObject.activeInHierarchy)
						drawable.AutoWin();
				}
			}

			/// <summary>
			/// Resets the painting of active drawables only; is_active is left unchanged.
			/// </summary>
			public void Reset()
			{
				foreach (ContourDrawable drawable in drawables)
				{
					if (drawable != null && drawable.gameObject.activeInHierarchy)
						drawable.ResetDrawable();
				}
			}
		}
	}
}
