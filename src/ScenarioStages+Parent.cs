/*
 * Reparents the nested entries' objects under the main object, or to the scene root when there is
 * no main object; the main object itself is not moved.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("parent", true)]
	public class Stage_Parent : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Parent().Setup(stage, source);
		}
		public override void Init(string cmd_name, string[] args)
		{
			GameObject parent = this.MainObject<GameObject>();
			Transform tfm = null;
			if (parent != null)
				tfm = parent.transform;
			
			foreach (GameObject go in GatherObjects<GameObject>(false))
				go.transform.parent = tfm;
			
			this.is_finished = true;
		}
	}
}
