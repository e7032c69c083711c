using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Screen = UnityEngine.Screen;

/// <summary>
/// Функции общего назначения
/// </summary>
public static class MgCommonUtils
{
	/// <summary>
	/// Кол-во коэффициентов масштабирования в приложении
	/// </summary>
	public const int CountTypeAspect = 4;
	/// <summary>
	/// Деволтная реакция на смену ориентации в редакторе и билде
	/// </summary>
	
	public static void ResetAspect()
	{
		// Clearing both caches makes the next read of baseAspect and baseOrtographicSizeToUI
		// recompute them from the current screen shape, so call this after an orientation change.
		_baseAspect = -1.0f;
		_baseOrtographicSizeToUI = -1.0f;
	}
	
	private static float _baseAspect = -1.0f;
	/// <summary>
	/// Базовый коэффициент масшабирования.
	/// Подразумевается, что вся игра (все спрайты, все текстуры, все UI элементы) для него нарисованы.
	/// </summary>
	public static float baseAspect
	{
		get
		{
			// The value is computed once from the screen shape at first read and cached; any value
			// at or below zero means not yet computed.
			if (_baseAspect <= 0.0f)
			{
				float aspect = (float)Screen.width / (float)Screen.height;
				
				// A square screen (aspect exactly 1) counts as portrait and gets 3:4.
				if (aspect > 1.0f)
				{
					_baseAspect = 4.0f / 3.0f;
				}
				else
				{
					_baseAspect = 3.0f / 4.0f;
				}
			}
			
			return _baseAspect;
		}
	}
	
	private static float _baseOrtographicSizeToUI = -1.0f;
	/// <summary>
	/// Размер рабочей области при ортогональной камере для базового коэффициента масштабирования
	/// </summary>
	public static float baseOrtographicSizeToUI
	{
		get
		{
			if (_baseOrtographicSizeToUI <= 0.0f)
			{
				// Landscape uses 768 and portrait 1024, the half-heights of a 1024x768 layout in
				// each orientation.
				float aspect = (float)Screen.width / (float)Screen.height;
				
				if (aspect > 1.0f)
				{
					_baseOrtographicSizeToUI = 768.0f;
				}
				else
				{
					_baseOrtographicSizeToUI = 1024.0f;
				}
			}
			
			return _baseOrtographicSizeToUI;
		}
	}
	
	/// <summary>
	/// Возвращает тип коэффициента масштабирования для текущей камеры
	/// </summary>
	/// <param name="camera">камера которую необходимо проанализировать</param>
	/// <returns></returns>
	public static MageAppAspectRatio GetAspectRatio(Camera camera = null)
	{
		float aspect;
		if (camera == null)
		{
			aspect = (float)Screen.width / (float)Screen.height;
		}
		else
		{
			aspect = camera.aspect;
		}
		
		// Thresholds are checked from widest to narrowest, so each band is [threshold, previous
		// threshold). For example, 1920x1080 gives 1.777 and falls in 16:9.
		if (aspect > 1.0f)
		{
			// classic values for android device - 16:9 and 3:2
			// Asus rog phone (3.17) - 19:9
			// LG V30 - 18:9
			// Note 8 - 18.5:9
			// Note 9 - 18,51 6×9,82
			if (aspect >= 2.0f)
			{
				return MageAppAspectRatio.Aspect19by9;
			}
			else if (aspect >= 1.7f)
			{
				return MageAppAspectRatio.Aspect16by9;
			}
			else if (aspect >= 1.59f)
			{
				return MageAppAspectRatio.Aspect16by10;
			}
			else if (aspect >= 1.49f)
			{
				return MageAppAspectRatio.Aspect3by2;
			}
			else if (aspect >= 1.28f)
			{
				return MageAppAspectRatio.Aspect4by3;
			}
			else if (aspect >= 1.20f)
			{
				return MageAppAspectRatio.Aspect5by4;
			}
		}
		else
		{
			// Portrait values are the inverses of the landscape bands; anything below 0.545 is
			// AspectOthers.
			if (aspect >= 0.79f)
			{
				return MageAppAspectRatio.Aspect5by4;
			}
			else if (aspect >= 0.74f)
			{
				return MageAppAspectRatio.Aspect4by3;
			}
			else if (aspect >= 0.65f)
			{
				return MageAppAspectRatio.Aspect3by2;
			}
			else if (aspect >= 0.61f)
			{
				return MageAppAspectRatio.Aspect16by10;
			}
			else if (aspect >= 0.545f)
			{
				return MageAppAspectRatio.Aspect16by9;
			}
		}
		
		// Landscape aspects below 1.20 also land here.
		return MageAppAspectRatio.AspectOthers;
	}
	
	/// <summary>
	/// Возвращает индекс коэффициента масштабирования для текущей камеры
	/// </summary>
	/// <param name="camera">камера которую необходимо проанализировать</param>
	/// <returns></returns>
	public static int GetAspectRatioToIndex(Camera camera = null)
	{
		int index = (int)GetAspectRatio(camera);
		// Only the first CountTypeAspect enum values are supported; any other value falls back to
		// index 0 and logs only in debug builds.
		if ((index < 0) || (index >= CountTypeAspect))
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogError("Not supported MgCommonUtils.GetAspectRatioIndex:index: " + index);
			}
			
			index = 0;
		}
		
		return index;
	}
	
	public static bool IsSupportLocalization(MageAppUILang lang)
	{
		// Languages absent from the table count as unsupported, as do those present with a false
		// value.
		return (AppSettings.instance.ui.supportedLang.ContainsKey(lang) && AppSettings.instance.ui.supportedLang[lang]);
	}
	
	/// <summary>
	/// Возвращает растояние которое позволяет нарисованым элементам UI заполнять область будучи на своих местах.
	/// </summary>
	/// <param name="camera">Камера.</param>
	public static float CalcCamSizeToUIView(Camera camera = null)
	{
		if (camera == null)
		{
			camera = Camera.main;
		}
		
		float size = baseOrtographicSizeToUI;
		
		switch (GetAspectRatio(camera))
		{
			case MageAppAspectRatio.Aspect19by9:
				if (camera.aspect < 1.0f)
				{
					size = 1152.0f;
				}
				else
				{
					size = 960.0f;
				}
				break;
			
			case MageAppAspectRatio.Aspect5by4:
				if (camera.aspect < 1.0f)
				{
					// This scales the size so the width stays what the base aspect shows. For
					// example, at portrait 0.8 with size 1024, the result is 0.75/0.8*1024 = 960.
					size = 0.75f / camera.aspect * size;
				}
				else
				{
					size = 1.33333f / camera.aspect * size;
				}
				break;
			
			case MageAppAspectRatio.Aspect3by2:
				// LG Optimus One P500 (1:1.285)
				// LG optimus Vertu
				if (camera.aspect < 1.0f)
				{
					size = 1152.0f;
				}
				else
				{
					size = 768.0f;
				}
				break;
			
			case MageAppAspectRatio.Aspect16by10:
				if (camera.aspect < 1.0f)
				{
					size = 1152.0f;
				}
				else
				{
					size = 768.0f;
				}
				break;
			
			case MageAppAspectRatio.Aspect16by9:
				if (camera.aspect < 1.0f)
				{
					size = 1152.0f;
				}
				else
				{
					size = 768.0f;
				}
				break;
			
			case MageAppAspectRatio.AspectOthers:
				if (camera.aspect < 1.0f)
				{
					// Only portrait screens narrower than 9:16 grow the size; at 0.5 with size
					// 1024, the result is 0.5625/0.5*1024 = 1152. Other AspectOthers screens keep
					// the base size.
					if (camera.aspect < 0.55f)
					{
						// 0.5625f = 9 / 16f
						size = 0.5625f / camera.aspect * size;
					}
				}
				else
				{
					if (camera.aspect < 1.25f)
					{
						// 1.33333f = 4 / 3f
						size = 1.33333f / camera.aspect * size;
					}
				}
				break;
		}
		
		return size;
	}
	
	/// <summary>
	/// Устанавливает размер и позицию плоскости так, чтобы она заполнила рабочую область.
	/// </summary>
	/// <param name="plane">объект с плоскостью</param>
	/// <param name="beforeCamera">плоскость появляется перед камерой или за задним краем</param>
	/// <param name="camera">Камера.</param>
	/// <param name="planeZ">Растояние на котором будет находится объект</param>
	public static void SetObjectPlane(GameObject plane, bool beforeCamera = true, Camera camera = null, float planeZ = 0.5f)
	{
		if (camera == null)
		{
			camera = Camera.main;
		}
		
		if (beforeCamera)
		{
			Vector3 objectPosition = plane.transform.position;
			objectPosition.z = camera.transform.position.z + planeZ;
			plane.transform.position = objectPosition;
		}
		else
		{
			// This moves the plane two far-clip distances further along z from where it already
			// is, which puts it beyond the far plane.
			plane.transform.position = new Vector3(plane.transform.position.x, plane.transform.position.y, plane.transform.position.z + 2.0f * camera.farClipPlane);
		}
	}
	
	/// <summary>
	/// Возвращает коэффициент перевода размеров Unit в размеры Point
	/// </summary>
	/// <param name="camera">камера</param>
	/// <returns></returns>
	public static float ScaleUnitToPoint(Camera camera = null)
	{
		if (camera == null)
		{
			camera = Camera.main;
		}
		
		// For example, an orthographicSize of 960 against a base of 768 gives 1.25.
		return camera.orthographicSize / baseOrtographicSizeToUI;
	}
	
	public static float ScaleUnitToPoint34(Camera camera = null)
	{
		if (camera == null)
		{
			camera = Camera.main;
		}
		
		float scale = camera.orthographicSize / baseOrtographicSizeToUI;
		
		// In landscape, every ratio except the first enum value gets an extra 9/8 scale.
		if ((camera.aspect > 1.0f) && ((int)GetAspectRatio(camera) > 0))
		{
			scale = scale * 9.0f / 8.0f;
		}
		
		return scale;
	}
	
	/// <summary>
	/// Возвращает перемещение камеры, с помощью которой можно кэмералы UI по центру
	/// </summary>
	/// <param name="camera">камера которая отвечает за рисование элементов UI</param>
	/// <param name="planeZ">Растояние на котором будет находится UI</param>
	/// <returns>перемещение камеры</returns>
	public static Vector3 CalcPositionToUIView(Camera camera = null, float planeZ = 10.0f)
	{
		if (camera == null)
		{
			camera = Camera.main;
		}
		
		// The camera is shifted down by the difference between the base size and the actual size,
		// so content drawn for the base size stays anchored to the bottom edge.
		float offset = baseOrtographicSizeToUI - camera.orthographicSize;
		
		Vector3 currentPosition = camera.transform.position;
		
		Vector3 newPosition = new Vector3(currentPosition.x, currentPosition.y - offset, currentPosition.z + planeZ);

		return newPosition;
	}
	
	public static Vector3 CalcPositionToUIView(Vector3 basePosition, Camera camera = null, float planeZ = 10.0f)
	{
		if (camera == null)
		{
			camera = Camera.main;
		}
		
		float offset = baseOrtographicSizeToUI - camera.orthographicSize;
		
		Vector3 newPosition = new Vector3(basePosition.x, basePosition.y - offset, basePosition.z + planeZ);

		return newPosition;
	}
	
	/// <summary>
	/// Loads the customize prefab. Открвается кастомный ресурс если его нет используется стандартный
	/// </summary>
	/// <returns>The customize prefab.</returns>
	/// <param name="customizePath">Customize path.</param>
	public static GameObject LoadCustomizePrefab(string customizePath)
	{
		// A prefab under "custom/" takes priority over the one under "default/"; the result is
		// null if neither exists.
		GameObject prefab = Resources.Load("custom/" + customizePath) as GameObject;
		
		if (prefab == null)
		{
			prefab = Resources.Load("default/" + customizePath) as GameObject;
		}
		
		return prefab;
	}
	
	public static string GetTypeForPlayerPrefs<T>()
	{
		return "rennovia_" + typeof(T).Name;
	}
	
	public static string GetObjectTypeForPlayerPrefs(UnityEngine.Object obj)
	{
		return "rennovia_" + obj.GetType().Name;
	}
	
	public static void OpenUriWithAudit(string keyPlayerPrefs, string uri)
	{
		// This counts how many times this key has opened a link. It is saved before the URL opens,
		// because the app may lose focus straight after.
		int openCount = PlayerPrefs.GetInt(keyPlayerPrefs, 0) + 1;
		PlayerPrefs.SetInt(keyPlayerPrefs, openCount);
		PlayerPrefs.Save();
		Application.OpenURL(uri);
	}
	
	public static void OpenUriWithAudit<T>(string uri)
	{
		OpenUriWithAudit(GetTypeForPlayerPrefs<T>(), uri);
	}
	
	public static void OpenUriWithAudit(UnityEngine.Object sender, string uri)
	{
		// With a null sender nothing is counted and no URL opens.
		if (sender != null)
		{
			OpenUriWithAudit(GetObjectTypeForPlayerPrefs(sender), uri);
		}
	}
	
	public static string GetAppLocalUri(string appId)
	{
		return appId;
	}
	
	public static string GetAppsDevUri()
	{
		return "https://play.google.com/store/apps/dev?id=0000000000000000000" ;
	}
	
	public static string GetAppStoreUri(string appId, MageAppReferalsSource referalsSource)
	{
		// Only the source and the tag are escaped, so the %3D and %26 separators between them stay
		// as they are.
		string addReferrer = "&referrer=utm_source%3D" + Uri.EscapeDataString(referalsSource.ToString()) + "%26utm_medium%3DApp%26utm_campaign%3D" + Uri.EscapeDataString(AppSettings.instance.appInfo.appTag);
		
		string uri = "market://details?id=" + appId + addReferrer;
		return uri;
	}
	
	public static string GetAppStoreUriWithoutRef(string appId)
	{
		string uri = "market://details?id=" + appId;
		return uri;
	}
	
	public static void GetAppInStore(string appId, MageAppReferalsSource referalsSource)
	{
		string uri = string.Empty;
		if (string.IsNullOrEmpty(uri))
		{
			uri = GetAppStoreUri(appId, referalsSource);
		}
		Application.OpenURL(uri);
	}
	
	public static bool IsAppInstalled(string appId)
	{
		if (string.IsNullOrEmpty(appId))
		{
			return false;
		}
		
		return SysUtilsProxy.AppIsInstalled(GetAppLocalUri(appId));
	}
	
	public static System.Version GetAppVersion(string configVersion)
	{
		System.Version version = new System.Version(1, 0, 0, 1);
		
		if (Regex.IsMatch(configVersion, @"^([\d\.]+)$")) // must return: 34. 3.7.8. 12.97
		{
			Match match = Regex.Match(configVersion, @"^([\d\.]+)$");
			try
			{ // X.XX.XXX.XXXX
				System.Version matchVersion = new System.Version(match.Groups[0].Value);
				// Version reports -1 for any part that was not given; those parts get defaults
				// instead.
				int major = matchVersion.Major >= 0 ? matchVersion.Major : 1;
				int minor = matchVersion.Minor >= 0 ? matchVersion.Minor : 0;
				int build = matchVersion.Build >= 0 ? matchVersion.Build : 0;
				int revision = matchVersion.Revision >= 0 ? matchVersion.Revision : 0;
				
				if (revision > 999)
				{
					revision = 0;
					build++;
				}
				
				if (build > 99)
				{
					build = 0;
					minor++;
				}
				
				if (minor > 9)
				{
					minor = 0;
					major++;
				}
				
				version = new System.Version(major, minor, build, revision);
			}
			catch
			{
			}
		}
		return version;
	}
	
	public static int GetAppBundleCode(System.Version version)
	{
		return 1000 * (1000 * version.Major + 100 * version.Minor + version.Build) + version.Revision;
	}
	
	public static int GetAppBundleCode(string configVersion)
	{
		return GetAppBundleCode(GetAppVersion(configVersion));
	}
	
	/// <summary>
	/// Конвертирует версию платформы в число. Предполагается, что нельзя обновить платформу с X.XX.XXX до X.XX.XXX.XXXX
	/// </summary>
	/// <param name="version">Версия платформы</param>
	/// <returns></returns>
	public static int GetAssetBundleCode(System.Version version)
	{
		// For example, 1.2.34 gives 1234.
		return 1000 * version.Major + 100 * version.Minor + version.Build;
	}
	
	/// <summary>
	/// Конвертирует строковую версию платформы в число. Предполагается, что нельзя обновить платформу с X.XX.XXX до X.XX.XXX.XXXX
	/// </summary>
	/// <param name="configVersion">Версия платформы</param>
	/// <returns></returns>
	public static int GetAssetBundleCode(string configVersion)
	{
		// 1000 is the fallback for a bad or short string, the same as version 1.0.0.
		int assetBundleCode = 1000;
		try
		{ // X.XX.XXX
			string[] versionPartial = configVersion.Split('.');
			if ((versionPartial.Length == 3) || (versionPartial.Length == 4))
			{
				// Convert.ToInt32 throws on non-numeric parts, and the catch then keeps 1000.
				// Negative parts are made positive.
				int build = Mathf.Abs(Convert.ToInt32(versionPartial[2]));
				int minor = Mathf.Abs(Convert.ToInt32(versionPartial[1]));
				int major = Mathf.Abs(Convert.ToInt32(versionPartial[0]));
				
				if (build > 99)
				{
					build = 0;
					minor++;
				}

				if (minor > 9)
				{
					minor = 0;
					major++;
				}
				
				assetBundleCode = 1000 * major + 100 * minor + build;
			}
		}
		catch
		{
		}
		
		return assetBundleCode;
	}
}
