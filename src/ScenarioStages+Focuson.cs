/*
 * Four commands drive SuperCam2's focus flight. focuson sets timing, framing size and offsets for
 * both screen classes; focuson_b and focuson_s act only on a large or a small screen;
 * focuson_recalc_banners only recalculates banner sizes. Each flight command fills objectsForFocus
 * with the gathered objects and calls goFly. Unless async is given, it then waits animDuration in
 * real time, so the time scale does not stretch the wait.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("focuson")]
	public class Stage_Focuson : Stage
	{
		private float finishTime;

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Focuson().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			SuperCam2 cam = MonoBehaviourSingleton<SuperCam2>.Instance;
			// Defaults come from ScenarioPlayer_Focuson, while the position offsets default to 0
			// when absent.
			cam.animDuration = FindFloatArg(args, "time", ScenarioPlayer_Focuson.time);
			cam.objectSpace = FindFloatArg(args, "size", ScenarioPlayer_Focuson.size);
			cam.objectSpaceSmall = FindFloatArg(args, "size_small", ScenarioPlayer_Focuson.size_small);
			// noint turns off UI space and nochild skips the child check; both are plain flags
			// found anywhere in the arguments.
			cam.useUiSpace = !ArgsContain(args, "noint");
			cam.dontCheckChildInObjects = ArgsContain(args, "nochild");
			cam.horizontalPos = FindFloatArg(args, "hpos");
			cam.horizontalPosSmall = FindFloatArg(args, "hpos_small");
			cam.verticalPos = FindFloatArg(args, "vpos");
			cam.verticalPosSmall = FindFloatArg(args, "vpos_small");
			bool async = ArgsContain(args, "async");

			// The focus list is cleared first, so only this command's objects are framed.
			cam.objectsForFocus.Clear();
			foreach (GameObject go in GatherObjects<GameObject>())
				cam.objectsForFocus.Add(go);
			cam.goFly();

			if (async)
			{
				this.is_finished = true;
				return;
			}
			finishTime = Time.realtimeSinceStartup + cam.animDuration;
		}

		public override void Update()
		{
			if (is_finished)
				return;
			if (Time.realtimeSinceStartup >= finishTime)
				this.is_finished = true;
		}
	}

	// Фокусировка только для большого экрана
	[ScenarioStages.Stage("focuson_b")]
	public class Stage_Focuson_B : Stage
	{
		private float finishTime;

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Focuson_B().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			SuperCam2 cam = MonoBehaviourSingleton<SuperCam2>.Instance;
			// On the other screen class, the command finishes without touching the camera.
			if (cam.getIsSmallScreen())
			{
				this.is_finished = true;
				return;
			}

			cam.animDuration = FindFloatArg(args, "time", ScenarioPlayer_Focuson.time);
			cam.objectSpace = FindFloatArg(args, "size", ScenarioPlayer_Focuson.size);
			cam.useUiSpace = !ArgsContain(args, "noint");
			cam.dontCheckChildInObjects = ArgsContain(args, "nochild");
			cam.horizontalPos = FindFloatArg(args, "hpos");
			cam.verticalPos = FindFloatArg(args, "vpos");
			bool async = ArgsContain(args, "async");

			cam.objectsForFocus.Clear();
			foreach (GameObject go in GatherObjects<GameObject>())
				cam.objectsForFocus.Add(go);
			cam.goFly();

			if (async)
			{
				this.is_finished = true;
				return;
			}
			finishTime = Time.realtimeSinceStartup + cam.animDuration;
		}

		public override void Update()
		{
			if (is_finished)
				return;
			if (Time.realtimeSinceStartup >= finishTime)
				this.is_finished = true;
		}
	}

	// Фокусировка только для маленького экрана
	[ScenarioStages.Stage("focuson_s")]
	public class Stage_Focuson_S : Stage
	{
		private float finishTime;

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Focuson_S().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			SuperCam2 cam = MonoBehaviourSingleton<SuperCam2>.Instance;
			if (!cam.getIsSmallScreen())
			{
				this.is_finished = true;
				return;
			}

			cam.animDuration = FindFloatArg(args, "time", ScenarioPlayer_Focuson.time);
			// Here the plain size, hpos and vpos arguments feed the small-screen fields.
			cam.objectSpaceSmall = FindFloatArg(args, "size", ScenarioPlayer_Focuson.size_small);
			cam.useUiSpace = !ArgsContain(args, "noint");
			cam.dontCheckChildInObjects = ArgsContain(args, "nochild");
			cam.horizontalPosSmall = FindFloatArg(args, "hpos");
			cam.verticalPosSmall = FindFloatArg(args, "vpos");
			bool async = ArgsContain(args, "async");

			cam.objectsForFocus.Clear();
			foreach (GameObject go in GatherObjects<GameObject>())
				cam.objectsForFocus.Add(go);
			cam.goFly();

			if (async)
			{
				this.is_finished = true;
				return;
			}
			finishTime = Time.realtimeSinceStartup + cam.animDuration;
		}

		public override void Update()
		{
			if (is_finished)
				return;
			if (Time.realtimeSinceStartup >= finishTime)
				this.is_finished = true;
		}
	}

	[ScenarioStages.Stage("focuson_recalc_banners")]
	public class Stage_Focuson_Recalc : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Focuson_Recalc().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			MonoBehaviourSingleton<SuperCam2>.Instance.calcBannersSize();
			this.is_finished = true;
		}
	}
}
