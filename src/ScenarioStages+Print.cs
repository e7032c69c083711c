/*
 * Logs the arguments joined by spaces, followed by the main object as a hierarchy path for a
 * GameObject or as its string form otherwise. The log carries the thread's tag and is written only
 * in debug builds.
 */
using System;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("print")]
	public class Stage_Print : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Print().Setup(stage, source);
		}
		public override void Init (string cmd_name, string[] args)
		{
			string str = string.Join(" ", args);
			UnityEngine.Object val = this.MainObject<UnityEngine.Object>();
			if (val != null)
			{
				if (str.Length > 0)
					str += " ";
				GameObject go = val as GameObject;
				if (go != null)
					str += go.transform.HierarchyPath();
				else
					str += val;
			}

			DebugGUI.LogTag = this.scenario_thread.tag;
			if (Debug.isDebugBuild)
				Debug.Log(str);
			this.is_finished = true;
		}
	}
}
