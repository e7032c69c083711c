/*
 * Sets the thread's goto label from the first argument, with a loop flag after it, and finishes;
 * the nested runner then skips entries until one starts with that label.
 */
using Beldero.Utils;
using System.Text.RegularExpressions;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("goto")]
	public class Stage_Goto : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Goto().Setup(stage, source);
		}
		public override void Init (string cmd_name, string[] args)
		{
			if (args.Length > 0)
			{
				string goto_label = args[0];

				// Если в метке задан диапазон номеров, то номер выбирается случайно из этого диапазона
				Match m = Regex.Match(goto_label, "^([^0-9]*)([0-9]+:[0-9]+)([^0-9]*)$");
				// Example: part2:5 matches with groups "part", "2:5" and "", and ParseIntDefault
				// picks an integer from 2 to 5 inclusive, giving for instance part4.
				if (m.Success)
					goto_label = m.Groups[1].Value + ParseIntDefault(m.Groups[2].Value) + m.Groups[3].Value;
				
				bool loop = ArgsContain(args, "loop", 1);
				this.scenario_thread.SetGoto(goto_label, loop);
			}
			
			this.is_finished = true;
		}
	}
}
