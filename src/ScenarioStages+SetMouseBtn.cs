/*
 * Sets the pressed state of an emulated mouse button: the first argument is the button index, and
 * a nonzero second argument presses it while 0 or a missing one releases it.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("setmousebtn")]
	public class Stage_SetMouseBtn : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_SetMouseBtn().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			int button = IntArgAt(args, 0);
			bool pressed = IntArgAt(args, 1) != 0;
			MonoBehaviourSingleton<MouseEmulator>.Instance.SetButton(button, pressed);
			this.is_finished = true;
		}
	}
}
