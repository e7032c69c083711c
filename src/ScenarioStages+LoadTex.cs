/*
 * Loads saved user paintings into the ContourDrawable components of the gathered objects, either
 * on each object or across its whole hierarchy. It can also write into a variable whether any
 * painting exists.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("loadtex")]
	public class Stage_LoadTex : Stage
	{
		private int loaded_count;
		private int drawable_count;

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_LoadTex().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			bool children = FindIntArg(args, "children", 1) != 0;
			// reset 0 only loads, 1 only resets, and any other value resets and then loads.
			int reset = FindIntArg(args, "reset");
			string var_name = FindArg(args, "var");

			foreach (GameObject go in GatherObjects<GameObject>())
			{
				if (!children)
				{
					ContourDrawable drawable = go.GetComponent<ContourDrawable>();
					if (drawable != null)
						LoadTex(drawable, reset);
				}
				else
					ObjectUtils.WalkHierarchy<ContourDrawable>(go.transform, drawable => LoadTex(drawable, reset), true, false);
			}

			// The variable is true when at least one drawable reports a user painting after
			// loading.
			if (!string.IsNullOrEmpty(var_name))
				ScenarioPlayer.SetBoolVar(var_name, loaded_count != 0, true);

			this.is_finished = true;
		}

		private void LoadTex(ContourDrawable drawable, int reset)
		{
			if (reset != 0)
				drawable.ResetDrawable();
			if (reset != 1)
				drawable.ForceLoadUserPainting();

			drawable_count++;
			if (drawable.UserPaintingExists)
				loaded_count++;
		}
	}
}
