/*
 * Simulates a click on the main object's SpriteGUIWidget. It triggers the GUI collision, presses
 * emulated mouse button 0 and turns off user input, then restores input on the second Update.
 * Without an object or widget, it finishes at once.
 */
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("pressbtn")]
	public class Stage_PressBtn : Stage
	{
		bool prev_UserInput;
		int update_counter;
		
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_PressBtn().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			// Set to true first so that every early return ends the stage; it is cleared only once
			// the press is fully set up.
			this.is_finished = true;
			
			// Симулируем нажатие на кнопку
			GameObject go = this.MainObject<GameObject>();
			if (go == null)
				return;
			SpriteGUIWidget spr_gui = go.GetComponent<SpriteGUIWidget>();
			if (spr_gui == null)
				return;
			
			SpriteGUIController cmp = MonoBehaviourSingleton<SpriteGUIController>.Instance;
			cmp.EmulateMouseCollision(spr_gui, 1);

			// Пока прокручиваем 1 кадр вручную надо заблокировать пользовательский ввод
			MouseEmulator me_cmp = MonoBehaviourSingleton<MouseEmulator>.Instance;
			me_cmp.SetButton(0, true);
			me_cmp.SetButtonDelta(0, 1);
			
			prev_UserInput = me_cmp.UserInput;
			me_cmp.UserInput = false;
			this.is_finished = false;
		}

		public override void Update()
		{
			if (is_finished)
				return;

			// Кнопка остается нажата минимум 1 кадр, при этом плеер отображает это состояние кнопки
			this.update_counter++;
			// The nested runner calls Update right after Init, so the counter reaches 2 on the
			// next frame, and the press lasts at least one full frame.
			if (this.update_counter > 1)
			{
				MouseEmulator me_cmp = MonoBehaviourSingleton<MouseEmulator>.Instance;
				me_cmp.UserInput = prev_UserInput;
				this.is_finished = true;
			}
		}
	}
}
