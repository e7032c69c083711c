/*
 * Registers the command's own entry under the name in its first argument, so later commands with
 * that name run its subentries with argument substitution. A later macro with the same name
 * replaces the earlier one.
 */
using System.Collections.Generic;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[Stage("macro", true)]
	public class Stage_Macro : Stage
	{
		/// <summary>
		/// Shared by all stages; the nested runner looks names up here only after the registered
		/// commands.
		/// </summary>
		public static Dictionary<string, ScenarioEntry> macros;

		static Stage_Macro()
		{
			macros = new Dictionary<string, ScenarioEntry>();
		}
		
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Macro().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			if (args != null && args.Length > 0)
			{
				string macro_name = args[0];
				if (!string.IsNullOrEmpty(macro_name))
				{
					if (macros.ContainsKey(macro_name))
						macros.Remove(macro_name);
					macros.Add(macro_name, this.source);
				}
			}
			this.is_finished = true;
		}
	}
}
