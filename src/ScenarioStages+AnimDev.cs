using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	// Запускает анимацию, но если разрешение 4:3, то добавляет еще _ipad к имени анимации
	[ScenarioStages.Stage("animdev")]
	public class Stage_AnimDev : Stage
	{
		private Stage_Anim anim;
		
		private static int _devIs4_3 = -1;
		public static int devIs4_3
		{
			get
			{
				// The aspect result is cached for the process and never recomputed after a resize.
				if (_devIs4_3 >= 0)
					return _devIs4_3;
				
				float wh = (float)Screen.width / (float)Screen.height;
				// Example: a 1536×2048 portrait screen gives 0.75, more than 0.74, so it counts as
				// 4:3; a 16:9 landscape screen gives 1.78 and does not.
				if (Screen.height > Screen.width)
					_devIs4_3 = wh <= 0.74f ? 0 : 1;
				else
					_devIs4_3 = wh >= 1.48f ? 0 : 1;
				return _devIs4_3;
			}
		}

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_AnimDev().Setup(stage, source);
		}
		public override void Init(string cmd_name, string[] args)
		{
			if (args == null)
				return;
			
			if (devIs4_3 == 1 && args.Length > 0)
				args[0] = args[0] + "_ipad";

			// The inner anim stage is created with this stage's parent, so it shares the same
			// variables and thread.
			anim = (Stage_Anim)Stage_Anim.Create(this.parent_stage, this.source);
			anim.Init("anim", args);
		}
		
		public override void OnGUI()
		{
		}
		
		public override void Update()
		{
			// With null args Init returns early and anim stays null: there is nothing to play.
			anim?.Update();
			this.is_finished = anim == null || anim.is_finished;
		}
	}
}
