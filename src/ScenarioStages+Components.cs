/*
 * Three commands that add, remove, or enable and disable components named in the arguments on
 * every gathered object. Each finishes inside Init.
 */
using System;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("components_add")]
	public class Stage_Components_Add : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Components_Add().Setup(stage, source);
		}
		
		public override void Init(string cmd_name, string[] args)
		{
			foreach (GameObject go in GatherObjects<GameObject>())
			{
				foreach (var arg in args)
				{
					if (go.GetComponent(arg) == null)
					{
						// Type.GetType is called so that it does not throw; names it cannot
						// resolve are skipped, and a component that is already present is not
						// added a second time.
						Type t = Type.GetType(arg, false, false);
						if (t != null)
							go.AddComponent(t);
					}
				}
			}
			this.is_finished = true;
		}
	}
	
	[ScenarioStages.Stage("components_remove")]
	public class Stage_Components_Remove : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Components_Remove().Setup(stage, source);
		}
		
		public override void Init(string cmd_name, string[] args)
		{
			foreach (GameObject go in GatherObjects<GameObject>())
			{
				foreach (var arg in args)
				{
					Component target = go.GetComponent(arg);
					// Component.Destroy, like any Unity Object.Destroy, takes effect later in the
					// frame rather than immediately.
					if (target != null)
						Component.Destroy(target);
				}
			}
			this.is_finished = true;
		}
	}
	
	[ScenarioStages.Stage("components_enable")]
	[ScenarioStages.Stage("components_disable")]
	public class Stage_Components_Enable : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Components_Enable().Setup(stage, source);
		}
		
		public override void Init(string cmd_name, string[] args)
		{
			// components_disable does not end in "enable", so it passes false and
			// components_enable passes true.
			bool enable = cmd_name.EndsWith("enable");
			
			foreach (GameObject go in GatherObjects<GameObject>())
			{
				foreach (var arg in args)
				{
					Component target = go.GetComponent(arg);
					if (target != null)
						target.SetComponentEnabled(enable);
				}
			}
			this.is_finished = true;
		}
	}
}
