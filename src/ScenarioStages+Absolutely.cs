/*
 * Moves the SuperCam2 camera to an absolute size and position taken from named arguments, using
 * the _small argument set on small screens. Init starts the flight through loadCam. Update
 * finishes the stage once the camera stops flying, unless async already ended it in Init.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("absolutely")]
	public class Stage_Absolutely : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Absolutely().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			SuperCam2 cam = MonoBehaviourSingleton<SuperCam2>.Instance;

			// Для маленького экрана используются отдельные аргументы
			string size_arg, x_arg, y_arg, z_arg;
			if (cam.getIsSmallScreen())
			{
				size_arg = "size_small";
				x_arg = "x_small";
				y_arg = "y_small";
				z_arg = "z_small";
			}
			else
			{
				size_arg = "size";
				x_arg = "x";
				y_arg = "y";
				z_arg = "z";
			}

			// The saved state keeps every field that is not overwritten, so z stays as it was when
			// no z argument is given. Size, x and y become 0 when their arguments are absent,
			// because FindFloatArg defaults to 0.
			SuperCam2.CamState state = cam.saveCam();
			state.size = FindFloatArg(args, size_arg);
			state.pos.x = FindFloatArg(args, x_arg);
			state.pos.y = FindFloatArg(args, y_arg);
			if (ArgsContain(args, z_arg))
				state.pos.z = FindFloatArg(args, z_arg);

			float time = FindFloatArg(args, "time", 0.5f);
			bool async = ArgsContain(args, "async");
			cam.loadCam(state, time);
			if (async)
				this.is_finished = true;
		}

		public override void Update()
		{
			if (is_finished)
				return;
			if (!MonoBehaviourSingleton<SuperCam2>.Instance.flying)
				this.is_finished = true;
		}
	}
}
