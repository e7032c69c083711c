/*
 * Stores the parent GameObject of the main object into the variable named by the first argument,
 * or null when there is no object or it has no parent.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("getparent", true)]
	public class Stage_GetParent : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_GetParent().Setup(stage, source);
		}
		public override void Init (string cmd_name, string[] args)
		{
			GameObject this_val = this.MainObject<GameObject>();
			string assign_val_name = ArgAt(args, 0);
			// A second argument of 1, the default, writes a global object variable, and 0 writes
			// into the parent stage's object substitutions; either way the name is wrapped in
			// braces.
			bool global_var = IntArgAt(args, 1, 1) != 0;

			Transform this_tfm = null;
			if (this_val != null)
				this_tfm = this_val.transform;
			Transform parent_tfm = null;
			if (this_tfm != null)
				parent_tfm = this_tfm.parent;
			GameObject parent_val = null;
			if (parent_tfm != null)
				parent_val = parent_tfm.gameObject;
			
			if (global_var)
				ScenarioPlayer.SetObjVar(assign_val_name, parent_val, true);
			else
				this.parent_stage.SetObjVar(assign_val_name, parent_val, true);

			this.is_finished = true;
		}
	}
}
