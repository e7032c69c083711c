/*
 * Clears the draw sequence and the ContourDrawable temporary saves, both when clear_tmp_saves runs
 * and through the hooks called on scenario init and level load.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("clear_tmp_saves")]
	public class Stage_Clear_Tmp_Saves : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Clear_Tmp_Saves().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			// ClearSequence makes the old sequence's drawables undrawable before it empties the
			// list.
			Stage_Draw.ClearSequence();
			ContourDrawable.TemporarySaves_Clear();
			this.is_finished = true;
		}

		public static void OnScenarioInit()
		{
			Stage_Draw.ClearSequence();
			ContourDrawable.TemporarySaves_Clear();
		}

		public static void OnLevelWasLoaded()
		{
			Stage_Draw.ClearSequence();
			ContourDrawable.TemporarySaves_Clear();
		}
	}
}
