/*
 * Frees memory in one step through RuntimeAssets cleanup, a full .NET garbage collection and
 * Resources.UnloadUnusedAssets, then finishes.
 */
using System;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("gccollect")]
	public class Stage_GCCollect : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_GCCollect().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			RuntimeAssets.GCCollect();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			this.is_finished = true;
		}
	}
}
