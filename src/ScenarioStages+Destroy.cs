/*
 * Destroys the gathered objects, or, when the first argument gives a hierarchy path, only the
 * child found at that path under each gathered object. It finishes inside Init.
 */
using System;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("destroy")]
	public class Stage_Destroy : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Destroy().Setup(stage, source);
		}
		public override void Init(string cmd_name, string[] args)
		{
			string hierarchy_path = ArgAt(args, 0);
			if (string.IsNullOrEmpty(hierarchy_path))
			{
				foreach (UnityEngine.Object obj in GatherObjects<UnityEngine.Object>())
				{
					if (obj != null)
						UnityEngine.Object.Destroy(obj);
				}
			}
			else
			{
				foreach (GameObject obj in GatherObjects<GameObject>())
				{
					// Transform.Find resolves the path relative to each object, so objects that
					// lack it are left untouched.
					Transform tfm = obj.transform.Find(hierarchy_path);
					if (tfm != null)
						UnityEngine.Object.Destroy(tfm.gameObject);
				}
			}
			this.is_finished = true;
		}
	}
}
