/*
 * Sets filter properties on the GameObjectGroup components of the gathered objects, leaving
 * unchanged any property that has no argument. Arguments take the form key=value, and unknown keys
 * are ignored.
 */
using System;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("filter")]
	public class Stage_Filter : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Filter().Setup(stage, source);
		}
		
		public override void Init(string cmd_name, string[] args)
		{
			string name = null;
			string tag = null;
			// Nullable values mark which arguments were actually given.
			LayerMask? layers = null;
			bool? children = null;
			bool? inverse = null;
			bool? regex = null;
			bool? path = null;
			
			foreach (string arg in args)
			{
				if (arg.StartsWith("name="))
					name = arg.Substring("name=".Length);
				else if (arg.StartsWith("tag="))
					tag = arg.Substring("tag=".Length);
				else if (arg.StartsWith("layers="))
				{
					// Layer names are joined with '+'; for example, layers=UI+Default ORs both
					// masks, and repeated layers= arguments add to the same mask.
					string[] layers_arr = arg.Substring("layers=".Length).Split('+');
					if (layers == null)
						layers = new LayerMask();
					for (int i = 0; i < layers_arr.Length; i++)
						layers |= LayerMask.GetMask(layers_arr[i]);
				}
				else if (arg.StartsWith("children="))
				{
					string str_children = arg.Substring("children=".Length);
					// The flags are integers where nonzero means true; an unparsable value becomes
					// 0 and so false.
					children = ParseIntDefault(str_children) != 0;
				}
				else if (arg.StartsWith("inverse="))
				{
					string str = arg.Substring("inverse=".Length);
					inverse = ParseIntDefault(str) != 0;
				}
				else if (arg.StartsWith("regex="))
				{
					string str = arg.Substring("regex=".Length);
					regex = ParseIntDefault(str) != 0;
				}
				else if (arg.StartsWith("path="))
				{
					string str = arg.Substring("path=".Length);
					path = ParseIntDefault(str) != 0;
				}
			}
			
			// With use_group false, the group object itself is kept instead of being expanded into
			// its filtered children.
			foreach (GameObjectGroup group in GatherObjects<GameObjectGroup>(use_group: false))
			{
				if (name != null)
					group.FilterName = name;
				if (tag != null)
					group.FilterTag = tag;
				if (layers != null)
					group.FilterLayers = layers.Value;
				if (children != null)
					group.FilterChildren = children.Value;
				if (inverse != null)
					group.FilterInverse = inverse.Value;
				if (regex != null)
					group.FilterRegex = regex.Value;
				if (path != null)
					group.FilterPath = path.Value;
			}
			
			this.is_finished = true;
		}
	}
}
