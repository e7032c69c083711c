/*
 * Closes a drawing. It records the picture number, clears the draw sequence, makes the temporary
 * saves final and sets [enddraw] so the next draw command starts a new sequence, then collects
 * garbage and unloads unused assets. [endpers] is kept in PlayerPrefs and copied into a scenario
 * variable on scenario init.
 */
using System;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("enddraw")]
	public class Stage_EndDraw : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_EndDraw().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			int pers_id = IntArgAt(args, 0);
			bool reset_pers_id = ArgsContain(args, "reset", 1);
			EndPers(pers_id, reset_pers_id);

			Stage_Draw.ClearSequence();
			ContourDrawable.TemporarySaves_MakeFinal();
			ScenarioPlayer.SetBoolVar("[enddraw]", true, false);
			Stage_Draw.MakeUndrawable();

			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			this.is_finished = true;
		}

		public static void OnScenarioInit()
		{
			ScenarioPlayer.SetIntVar("[endpers]", PlayerPrefs.GetInt("[endpers]", 0), false);
		}

		/// <summary>
		/// Запоминает номер последнего законченного рисунка
		/// </summary>
		public static void EndPers(int curr_pers_id, bool reset_pers_id)
		{
			// Keeps the highest number seen unless reset is given. For example, a stored 5 and a
			// current 3 keep 5; with reset, the value becomes 3.
			int pers_id = Mathf.Max(curr_pers_id, PlayerPrefs.GetInt("[endpers]", 0));
			if (reset_pers_id)
				pers_id = curr_pers_id;

			ScenarioPlayer.SetIntVar("[endpers]", pers_id, false);
			PlayerPrefs.SetInt("[endpers]", pers_id);
			PlayerPrefs.Save();
		}
	}
}
