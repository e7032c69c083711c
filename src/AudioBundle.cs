/*
 * Keeps two audio asset bundles for the current UI language: a local one from the streaming assets
 * folder, or an already loaded bundle with that name, and one fetched through AudioLoader. Loading
 * runs after a zero-second wait in Start, and again when the info view closes after the language
 * has changed. Loaded bundles go into the "new" slots, and UpdateBundle copies them into the
 * "current" slots that GetAudioClip and IsIntegralAssetBundles read. A lookup checks the local
 * bundle first and uses it when it holds the name; otherwise it falls back to the downloaded
 * bundle.
 */
using System;
using System.Collections;
using System.IO;
using Beldero.Utils;
using RENNOVIA.FileStorage;
using UnityEngine;

[MonoBehaviourSingleton(false, false, false, OnlyActive = true, AutoCreate = true, DontDestroyOnLoad = true)]
public class AudioBundle : MonoBehaviourSingleton<AudioBundle>
{
	private AssetBundle _currentIntegralAssetBundleAudio;

	private AssetBundle _newIntegralAssetBundleAudio;

	private AssetBundle _currentExternalAssetBundleAudio;

	private AssetBundle _newExternalAssetBundleAudio;

	private AppState _appState;

	private DownloadingProgress _downloadingProgress;

	/// <summary>
	/// Language code of the last load, set in Awake; DoAfterCloseInfo compares it with AppState to
	/// detect a change.
	/// </summary>
	private string _prevLang = string.Empty;

	public DownloadingProgress DownloadingProgress
	{
		get
		{
			return _downloadingProgress;
		}
	}

	public string GetMyLanguage()
	{
		return _prevLang;
	}

	private void Awake()
	{
		Messenger.AddListener<MageAppUIViewMode>("MageAppUIViewEvent.AfterCloseUIView", DoAfterCloseInfo);
		_appState = GlobalSingletonBehaviour<AppState>.instance;
		_prevLang = _appState.currentLangStr;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(0f);
		LoadAssetBundle();
	}

	private void DoAfterCloseInfo(MageAppUIViewMode mode)
	{
		// Reloads only when the info view closes and the language differs from the last load; any
		// other view mode, or the same language, does nothing.
		if (mode != MageAppUIViewMode.InfoView || _prevLang == _appState.currentLangStr)
		{
			return;
		}
		_prevLang = _appState.currentLangStr;
		LoadAssetBundle();
	}

	private AssetBundle GetLoadedAssetBundle(string assetBundleName)
	{
		// Unity will not load a second copy of a bundle that is already loaded, so an open bundle
		// with the language's name is reused before trying the file.
		AssetBundle[] allLoadedAssetBundles = AssetBundle.GetAllLoadedAssetBundles();
		foreach (AssetBundle assetBundle in allLoadedAssetBundles)
		{
			if (assetBundle.name == assetBundleName)
			{
				return assetBundle;
			}
		}
		return null;
	}

	private void LoadAssetBundle()
	{
		// The current slots are cleared too, so GetAudioClip returns null until UpdateBundle
		// promotes the new bundles.
		_currentIntegralAssetBundleAudio = null;
		_currentExternalAssetBundleAudio = null;
		_newExternalAssetBundleAudio = null;
		_newIntegralAssetBundleAudio = null;
		_newIntegralAssetBundleAudio = GetLoadedAssetBundle(_appState.currentLangStr);
		if (_newIntegralAssetBundleAudio == null)
		{
			_newIntegralAssetBundleAudio = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, _appState.currentLangStr));
		}
		// The progress object is kept so OnLoadComplete can tell this request apart from earlier
		// ones.
		_downloadingProgress = AudioLoader.GetAssetBundle(_appState.currentLangStr, 120, 5f);
		// A finished download is handled at once; an unfinished one reports back through
		// OnComplited.
		if (_downloadingProgress != null && _downloadingProgress.isDone)
		{
			OnLoadComplete(_downloadingProgress);
		}
		else if (_downloadingProgress != null)
		{
			_downloadingProgress.OnComplited += OnLoadComplete;
		}
	}

	private void OnLoadComplete(DownloadingProgress downloadingProgress)
	{
		// A download of an earlier language that ends after a newer one was asked for is dropped.
		if (downloadingProgress != _downloadingProgress)
		{
			return;
		}
		if (downloadingProgress.result == null)
		{
			// With no result, only the response code is logged and the external slot stays empty.
			Debug.Log(downloadingProgress.responseCode);
			return;
		}
		AssetBundle result = downloadingProgress.result;
		if (result == null)
		{
			Debug.LogError("audio asset bundle was not found");
			return;
		}
		_newExternalAssetBundleAudio = result;
		Debug.Log("Load: " + _newExternalAssetBundleAudio);
	}

	/// <summary>
	/// Promotes staged bundles into the current slots where the current slot is empty or holds a
	/// bundle of another name.
	/// </summary>
	public void UpdateBundle()
	{
		if (_currentIntegralAssetBundleAudio == null && _newIntegralAssetBundleAudio != null)
		{
			_currentIntegralAssetBundleAudio = _newIntegralAssetBundleAudio;
		}
		if (_currentExternalAssetBundleAudio == null && _newExternalAssetBundleAudio != null)
		{
			_currentExternalAssetBundleAudio = _newExternalAssetBundleAudio;
		}
		// A filled slot is replaced only by a bundle with a different name; for example, current
		// "en" and new "ko" gives "ko", while "en" and "en" keeps the existing bundle.
		if (_currentIntegralAssetBundleAudio != null && _newIntegralAssetBundleAudio != null && _currentIntegralAssetBundleAudio.name != _newIntegralAssetBundleAudio.name)
		{
			_currentIntegralAssetBundleAudio = _newIntegralAssetBundleAudio;
		}
		if (_currentExternalAssetBundleAudio != null && _newExternalAssetBundleAudio != null && _currentExternalAssetBundleAudio.name != _newExternalAssetBundleAudio.name)
		{
			_currentExternalAssetBundleAudio = _newExternalAssetBundleAudio;
		}
	}

	public AudioClip GetAudioClip(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		AudioClip result = null;
		// The external bundle is used without checking Contains, so a name missing from both
		// bundles is passed to its LoadAsset.
		if (_currentIntegralAssetBundleAudio != null && _currentIntegralAssetBundleAudio.Contains(name))
		{
			result = _currentIntegralAssetBundleAudio.LoadAsset<AudioClip>(name);
		}
		else if (_currentExternalAssetBundleAudio != null)
		{
			result = _currentExternalAssetBundleAudio.LoadAsset<AudioClip>(name);
		}
		return result;
	}

	public bool IsIntegralAssetBundles(string name)
	{
		bool result = false;
		if (_currentIntegralAssetBundleAudio != null && _currentIntegralAssetBundleAudio.Contains(name))
		{
			result = true;
		}
		return result;
	}

	private void OnDestroy()
	{
		// The listener is removed only when the message is still registered in the event table.
		if (Messenger.eventTable.ContainsKey("MageAppUIViewEvent.AfterCloseUIView"))
		{
			Messenger.RemoveListener<MageAppUIViewMode>("MageAppUIViewEvent.AfterCloseUIView", DoAfterCloseInfo);
		}
	}
}
