/*
 * Throws an exception whose message is the first argument, or throw_error when there is none, so
 * the stage never finishes normally.
 */
using System;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("throw_error")]
	public class Stage_Throw_Error : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Throw_Error().Setup(stage, source);
		}
		public override void Init(string cmd_name, string[] args)
		{
			throw new System.Exception(ArgAt(args, 0, "throw_error"));
		}
	}
}
