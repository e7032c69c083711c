/*
 * Toggles one music AudioSource on and off with each tap, and every instance and scene shares it
 * through static fields. Awake loads and instantiates the audio prefab once, keeps it alive with
 * DontDestroyOnLoad, and restores the saved mode. On the first run of the session it also starts
 * playback after delayStartAudio. DependencyDoTouch flips the mode, saves it under the clip name,
 * then pauses or resumes.
 */
using System;
using UnityEngine;
using FullInspector;


/// <summary>
/// Назначается объекту, который включает и отключает звук
/// </summary>
public class CustomAudioModeBtn : MonoBehaviour {
	/// <summary>
	/// Ссылка на объект звука
	/// </summary>
	[InspectorCategory("Action")]
	public	string					uriAudioObject;
	/// <summary>
	/// Время в сек. через которое запускается музыка при первом старте сцены
	/// </summary>
	[InspectorCategory("Action")]
	[InspectorComment("Время в сек. через которое запускается музыка при первом старте сцены")]
	public	float					delayStartAudio = 0.5f;
	[InspectorCategory("Action")]
	public 	float 					pauseTimeWait = 15.0f;
	[InspectorCategory("Action")]
	[InspectorDivider]
	public	Texture2D				off;
	[InspectorCategory("Action")]
	public	Texture2D				on;

	private	Renderer				_widgetRenderer;

	/// <summary>
	/// 1 means music on and 0 means off; Awake restores it from PlayerPrefs once the audio is
	/// ready.
	/// </summary>
	private	int						_mode = 1;
	private	const string			_scnVoiceVolume = "[vol]";


	private static AudioSource		_audio = null;
	private static bool				isFirstRun = true;
	/// <summary>
	/// Time of the last pause, or of the first run, compared with pauseTimeWait when music is
	/// turned back on.
	/// </summary>
	private static System.DateTime	_startTime = System.DateTime.Now;


	public int Mode 
	{ 
		get
		{ 
			return _mode; 
		}
	}

	private void SetValue(string nameVar, float varValue)
	{
		if (!ScenarioPlayer.global_vars.ContainsKey(nameVar))
		{
			return;
		}
		
		ScenarioPlayer.global_vars[nameVar] = Convert.ToString(varValue);
	}

	/// <summary>
	/// Диспедчер вызова при клике
	/// </summary>
	/// <returns>The touch.</returns>
	public bool DependencyDoTouch()
	{
		DoLinkTouch();
		return true;
	}

	private bool PreparedAudio
	{
		get
		{
			if (_audio == null)
			{
				return false;
			}

			if (_audio.clip == null)
			{
				return false;
			}

			if(string.IsNullOrEmpty(_audio.clip.name))
			{
				return false;
			}

			return true;
		}
	}
	/// <summary>
	/// Callbacks for OnTouch
	/// </summary>
	private void DoLinkTouch()
	{

		// Flips 1 to 0 and 0 to 1; without ready audio the flip still happens but is neither saved
		// nor applied.
		_mode = (_mode + 1) % 2;

		if (!this.PreparedAudio)
		{
			return;
		}
		else
		{
			PlayerPrefs.SetInt(_audio.clip.name, _mode);
			PlayerPrefs.Save();
		}

		if(_mode == 1)
		{

			// After a pause longer than pauseTimeWait seconds, Stop makes the following Play start
			// from the beginning; a shorter pause resumes in place. With 15 s, a 20 s pause
			// restarts the track.
			if(pauseTimeWait < (System.DateTime.Now - _startTime).TotalSeconds)
			{
				_audio.Stop();
			}
			_audio.Play();
		}
		else 
		{
			_audio.Pause();
			_startTime = System.DateTime.Now;
		}
	}

	private void Awake()
	{
		if (_audio == null)
		{
			GameObject audioObj = Resources.Load(uriAudioObject) as GameObject;
			if (audioObj != null)
			{
				string objectName = "_fvtAuto_" + audioObj.name;

				audioObj = GameObject.Instantiate(audioObj);
				audioObj.name = objectName;
				DontDestroyOnLoad(audioObj);
				_audio = audioObj.GetComponent<AudioSource>();
			}
		}

		if (!this.PreparedAudio)
		{
			return;
		}

		_mode = PlayerPrefs.GetInt(_audio.clip.name, 1);
		// A static flag, so the delayed autostart runs once per app session rather than on every
		// scene's Awake.
		if (isFirstRun)
		{
			_startTime = System.DateTime.Now;

			isFirstRun = false;

			if (_mode == 1)
			{
				if (delayStartAudio > 0.01f)
				{
					float delay = delayStartAudio;
					StartCoroutine(
						MgCoroutineHelper.WaitThenCallback(
							delay,
							delegate() {
								// A tap that turned the music off during the delay keeps it off.
								if (_mode == 1)
									_audio.Play();
							}
						)
					);  
				}
				else
				{
					_audio.Play();
				}
			}
		}
	}
}
