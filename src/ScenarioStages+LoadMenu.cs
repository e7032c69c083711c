/*
 * Holds the scenario on a loading menu while the sounds for drawing N download. The menu appears
 * only if N is given, that drawing's first sound is missing, the device is online, and a download
 * is still in progress. In that case Init instantiates the LoadMenu prefab and keeps the stage
 * open, and Update finishes once the menu object has been destroyed.
 */
using System;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("LoadMenu")]
	public class Stage_LoadMenu : Stage
	{
		private GameObject loadMenu;
		private bool isMenuRunning;
		/// <summary>
		/// N is a 1-based index into this list, so N=1 checks SUN_01.
		/// </summary>
		private readonly string[] names = new string[] { "SUN_01", "FROG_01", "SNAIL_01", "BUTERRFLY_01", "MOUSE_01", "MUSHROOM_01", "BIRD_01", "BEE_01", "FLOWER_01", "LADYBUG_01" };

		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_LoadMenu().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			int draw_number = FindIntArg(args, "N", -1);
			if (draw_number != -1 && !IsVoiceLoaded(names[draw_number - 1]) && Application.internetReachability != NetworkReachability.NotReachable)
			{
				GameObject menu_prefab = (GameObject)Resources.Load("UI/LoadMenu");
				RENNOVIA.FileStorage.DownloadingProgress progress = MonoBehaviourSingleton<AudioBundle>.Instance.DownloadingProgress;
				if (progress != null && !progress.isDone)
				{
					// Показываем меню загрузки, пока скачиваются звуки
					GameObject container = GameObject.Find("UIContainer_New");
					loadMenu = UnityEngine.Object.Instantiate<GameObject>(menu_prefab, container.transform);
					LoadMenuControll menu_ctrl = loadMenu.GetComponent<LoadMenuControll>();
					menu_ctrl.StartCoroutine(menu_ctrl.Loading(progress));
					isMenuRunning = true;
					return;
				}
			}
			this.is_finished = true;
		}

		private bool IsVoiceLoaded(string firstSoundInDraw)
		{
			// An empty name counts as loaded, and so does any name for which AudioBundle returns a
			// clip.
			return string.IsNullOrEmpty(firstSoundInDraw) || MonoBehaviourSingleton<AudioBundle>.Instance.GetAudioClip(firstSoundInDraw) != null;
		}

		public override void Update()
		{
			if (is_finished)
				return;

			// Меню загрузки закрылось - команда закончена
			if (isMenuRunning && loadMenu == null)
			{
				// A destroyed Unity object compares equal to null, which is how the menu closing
				// itself is detected.
				Debug.Log("this.is_finished = true;");
				YAdsController.HideFeedback();
				this.is_finished = true;
			}
		}
	}
}
