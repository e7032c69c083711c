/*
 * Holds project-wide settings as a scriptable asset, loaded lazily from the resource
 * "Settings/PrjSettings". A blank instance is used if loading throws. Settings are split into one
 * default PrjPlatformSettings and a dictionary keyed by runtime platform, and
 * activePlatformSettings returns the current platform's entry or the default. PrjPlatformSettings
 * holds the store used for cross promotion, package switches and debug flags; most have private
 * setters, so other code can only read them. GetAssetNameToActivePlatform uses the active store to
 * build platform- and store-specific asset names. The cross-promo debug buttons delete locally
 * cached files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The FullInspector base with FullSerializer lets the platform dictionary be serialized, which
/// Unity's own serializer does not do for dictionaries.
/// </summary>
public class PrjSettings : FullInspector.BaseScriptableObject<FullInspector.FullSerializerSerializer>
{
    /// <summary>
    /// assetName and subPath together name the resource that the instance getter loads. The nested
    /// DeleteFile also uses assetName as its log tag.
    /// </summary>
    const string assetName = "PrjSettings";
    const string subPath = "Settings/";

    /// <summary>
    /// Cached after the first successful load, so later reads of instance skip the resource lookup.
    /// </summary>
    static PrjSettings _instance;

    public static PrjSettings instance
    {
        get
        {
            try
            {
                // The load runs only while nothing is cached. Any exception from
                // CreateFromResources is swallowed and replaced by a new instance, which holds
                // only its declared field defaults and exists only in memory.
                if (_instance == null)
                {
                    _instance = MgUnityHelper.CreateFromResources<PrjSettings>(subPath, assetName);
                }
            }
            catch
            {
                _instance = CreateInstance<PrjSettings>();
            }
            return _instance;
        }
    }


    /// <summary>
    /// Используется в игровом коде для добаления имени платформы в имени файла
    /// </summary>
    public static string GetAssetNameToActivePlatform(string assetName)
    {
        // Builds "name_platform_store" from the active platform's store, for example "levels" with
        // platform and store strings "ios" and "std" gives "levels_ios_std". An active platform with
        // no entry takes the default settings' store.
        var store = instance.activePlatformSettings.appStore;
        // The platform part comes from MgUnityHelper.platform, the same value
        // activePlatformSettings uses to pick the store.
        return assetName + "_" + MgUnityHelper.platform.ConvertToString() + "_" + store.ConvertToString();
    }

    // Версия двжиков RENNOVIA
    [FullInspector.NotSerialized]
    [FullInspector.InspectorOrder(1.01)]
    [FullInspector.ShowInInspector]
    public string rennoviaVersion
    {
        get
        {
            // A fixed string marked NotSerialized, so the asset never stores or overrides it and
            // the inspector only displays it.
            return "1.2.2";
        }
    }

    // Brand
    [UnityEngine.SerializeField]
    [FullInspector.InspectorHidePrimary]
    [FullInspector.InspectorOrder(1.0)]
    MageAppBrand _brand = MageAppBrand.MAGE;
    [FullInspector.InspectorOrder(1.1)]
    [FullInspector.ShowInInspector]
    public MageAppBrand brand
    {
        get
        {
            return _brand;
        }
        private set
        {
            _brand = value;
        }
    }

    // Runtime Platform
    [FullInspector.InspectorOrder(1.2)]
    [FullInspector.NotSerialized]
    [FullInspector.ShowInInspector]
    public MageAppPlatform activeRuntimePlatform
    {
        get
        {
            // Read fresh on every access and never serialized, so it always reports the platform
            // the code is running on.
            return MgUnityHelper.platform;
        }
    }

    // DefaultSettings. Shallow copy when some expects different store
    [UnityEngine.SerializeField]
    [FullInspector.InspectorHidePrimary]
    [FullInspector.InspectorOrder(0.05)]
    [FullInspector.InspectorMargin(16)]
    PrjPlatformSettings _defaultSettings = new PrjPlatformSettings();

    // platform dependency settings
    [UnityEngine.SerializeField]
    [FullInspector.InspectorHidePrimary]
    [FullInspector.InspectorOrder(2.0)]
    Dictionary<MageAppPlatform, PrjPlatformSettings> _platformSettings;

    /// <summary>
    /// Platform dependency settings. Every project should has entry for iOS, Android platforms, but may has or not for Editor platform.
    /// Editor platform &lt; iOS = Android &lt; Other platforms. 
    /// </summary>
    [FullInspector.ShowInInspector]
    [FullInspector.InspectorOrder(2.1)]
    [FullInspector.InspectorHeader("Platform dependency settings")]
    [FullInspector.InspectorMargin(16)]
    [FullInspector.InspectorDivider()]
    public PrjPlatformSettings activePlatformSettings
    {
        get
        {
            // A platform with no entry, or no dictionary at all as in the CreateInstance fallback,
            // gets the default settings.
            var platform = MgUnityHelper.platform;
            return _platformSettings.SafeGet(platform, _defaultSettings);
        }

        private set
        {
            var platform = MgUnityHelper.platform;
            // The private setter replaces only the entry for the platform the code is running on.
            _platformSettings.SafeSet(platform, value);
        }
    }

    /// <summary>
    /// PRJ Settings per Platform
    /// </summary>
    [Serializable]
    public class PrjPlatformSettings
    {
        /// <summary>
        /// MemberwiseClone copies every field, and every field here is an enum or a bool, so
        /// changing the copy's store leaves the source untouched.
        /// </summary>
        public PrjPlatformSettings ShallowCopy()
        {
            return (PrjPlatformSettings)this.MemberwiseClone();
        }

        /// <summary>
        /// Стор для криспромо
        /// </summary>
        [UnityEngine.SerializeField]
        [FullInspector.InspectorOrder(1.0)]
        [FullInspector.InspectorHidePrimary]
        MageAppStore _appStore = MageAppStore.std;
        [FullInspector.ShowInInspector]
        [FullInspector.InspectorOrder(1.1)]
        public MageAppStore appStore
        {
            get
            {
                return _appStore;
            }
            set
            {
                _appStore = value;
            }
        }

        // MAGE Packages
        [FullInspector.InspectorMargin(8)]
        [FullInspector.InspectorHeader("Mage packages")]
        [UnityEngine.SerializeField]
        [FullInspector.InspectorOrder(3.1)]
        [FullInspector.InspectorHidePrimary]
        bool _usingPush;
        [FullInspector.ShowInInspector]
        [FullInspector.InspectorOrder(3.11)]
        public bool usingPush
        {
            get
            {
                return _usingPush;
            }

            private set
            {
                _usingPush = value;
            }
        }

        [UnityEngine.SerializeField]
        [FullInspector.InspectorOrder(3.2)]
        [FullInspector.InspectorHidePrimary]
        bool _usingAds;
        [FullInspector.InspectorTooltip("MAGE_ADS - On/off Ads")]
        [FullInspector.ShowInInspector]
        [FullInspector.InspectorOrder(3.21)]
        public bool usingAds
        {
            get
            {
                return _usingAds;
            }

            private set
            {
                _usingAds = value;
            }
        }

        // PLUGIN Packages
        [UnityEngine.SerializeField]
        [FullInspector.InspectorOrder(6.1)]
        [FullInspector.InspectorHidePrimary]
        bool _usingIAP;
        [FullInspector.InspectorMargin(8)]
        [FullInspector.InspectorHeader("3rd party packages")]
        [FullInspector.InspectorName("using IAP")]
        [FullInspector.ShowInInspector]
        [FullInspector.InspectorOrder(6.11)]
        public bool usingIAP
        {
            get
            {
                return _usingIAP;
            }

            private set
            {
                _usingIAP = value;
            }
        }

        [UnityEngine.SerializeField]
        [FullInspector.InspectorOrder(6.2)]
        [FullInspector.InspectorHidePrimary]
        bool _usingPlayMaker = true;
        [FullInspector.ShowInInspector]
        [FullInspector.InspectorOrder(6.21)]
        [FullInspector.InspectorName("using Play Maker")]
        public bool usingPlayMaker
        {
            get
            {
                return _usingPlayMaker;
            }

            private set
            {
                _usingPlayMaker = value;
            }
        }

        [UnityEngine.SerializeField]
        [FullInspector.InspectorOrder(6.3)]
        [FullInspector.InspectorHidePrimary]
        bool _usingAnima2d = true;
        [FullInspector.InspectorName("using Anima 2d")]
        [FullInspector.ShowInInspector]
        [FullInspector.InspectorOrder(6.31)]
        public bool usingAnima2d
        {
            get
            {
                return _usingAnima2d;
            }

            private set
            {
                _usingAnima2d = value;
            }
        }

        [UnityEngine.SerializeField]
        [FullInspector.InspectorOrder(6.4)]
        [FullInspector.InspectorHidePrimary]
        bool _usingUni2d = true;
        [FullInspector.InspectorName("using Uni 2d")]
        [FullInspector.ShowInInspector]
        [FullInspector.InspectorOrder(6.41)]
        public bool usingUni2d
        {
            get
            {
                return _usingUni2d;
            }

            private set
            {
                _usingUni2d = value;
            }
        }


        [UnityEngine.SerializeField]
        [FullInspector.InspectorHidePrimary]
        [FullInspector.InspectorOrder(6.5)]
        bool _usingGalleryScreenshot = false;
        [FullInspector.ShowInInspector]
        [FullInspector.InspectorOrder(6.51)]
        public bool usingGalleryScreenshot
        {
            get
            {
                return _usingGalleryScreenshot;
            }

            private set
            {
                _usingGalleryScreenshot = value;
            }
        }

        [UnityEngine.SerializeField]
        [FullInspector.InspectorOrder(6.7)]
        [FullInspector.InspectorHidePrimary]
        bool _usingFBA = false;
        [FullInspector.ShowInInspector]
        [FullInspector.InspectorOrder(6.71)]
        [FullInspector.InspectorName("using FireBase Analytics")]
        public bool usingFBA
        {
            get
            {
                return _usingFBA;
            }

            // Unlike most flags, this setter is public, so any code can switch it on the settings
            // object it holds.
            set
            {
                _usingFBA = value;
            }
        }

        [UnityEngine.SerializeField]
		[FullInspector.InspectorOrder(6.8)]
		[FullInspector.InspectorHidePrimary]
		bool _usingFBDL = false;
		[FullInspector.ShowInInspector]
		[FullInspector.InspectorOrder(6.81)]
		[FullInspector.InspectorName("using FireBase Dynamic Links")]
		public bool usingFBDL
		{
			get
			{
				return _usingFBDL;
			}

			// Public like usingFBA's setter. appStore and usingYAM are the other public setters in
			// this class.
			set
			{
				_usingFBDL = value;
			}
		}

		[UnityEngine.SerializeField]
		[FullInspector.InspectorOrder(6.9)]
		[FullInspector.InspectorHidePrimary]
		bool _usingYAP = false;
		[FullInspector.InspectorName("using AppMetrika")]
		[FullInspector.ShowInInspector]
		[FullInspector.InspectorOrder(6.91)]
		public bool usingYAM
		{
			get
			{
				return _usingYAP;
			}

			set
			{
				_usingYAP = value;
			}
		}
		// MAGE Debug
		[FullInspector.InspectorHeader("Debug settings")]
		[FullInspector.InspectorMargin(8)]
        [UnityEngine.SerializeField]
        [FullInspector.InspectorHidePrimary]
        [FullInspector.InspectorOrder(20.1)]
        bool _mageDebug;
        [FullInspector.InspectorTooltip("MAGE_DEBUG - расширенный вывод сообщений в консоль")]
        [FullInspector.InspectorOrder(20.11)]
        [FullInspector.ShowInInspector]
        public bool mageDebug
        {
            get
            {
                return _mageDebug;
            }

            private set
            {
                _mageDebug = value;
            }
        }

		[UnityEngine.SerializeField]
		[FullInspector.InspectorHidePrimary]
		[FullInspector.InspectorOrder(20.2)]
		bool _iapDebug;
		[FullInspector.InspectorTooltip("MAGE_IAP_DEBUG - тестовый режим для проверки IAP")]
		[FullInspector.InspectorName("IAP Debug")]
		[FullInspector.InspectorOrder(20.21)]
		[FullInspector.ShowInInspector]
		public bool iapDebug
		{
			get
			{
				return _iapDebug;
			}

			private set
			{
				_iapDebug = value;
			}
		}

		[UnityEngine.SerializeField]
        [FullInspector.InspectorHidePrimary]
        [FullInspector.InspectorOrder(20.4)]
        bool _pushDebug;
        [FullInspector.InspectorTooltip("MAGE_PUSH_DEBUG - тестовый режим для проверки push notification")]
        [FullInspector.InspectorOrder(20.41)]
        [FullInspector.ShowInInspector]
        public bool pushDebug
        {
            get
            {
                return _pushDebug;
            }

            private set
            {
                _pushDebug = value;
            }
        }

        [UnityEngine.SerializeField]
        [FullInspector.InspectorHidePrimary]
        [FullInspector.InspectorOrder(20.5)]
        bool _fileStorageDebug;
        [FullInspector.InspectorTooltip("MAGE_FS_DEBUG - тестовый режим для проверки file starage")]
        [FullInspector.InspectorOrder(20.51)]
        [FullInspector.ShowInInspector]
        public bool fileStorageDebug
        {
            get
            {
                return _fileStorageDebug;
            }

            private set
            {
                _fileStorageDebug = value;
            }
        }

        [UnityEngine.SerializeField]
        [FullInspector.InspectorHidePrimary]
        [FullInspector.InspectorOrder(20.6)]
        bool _tvDebug;
        [FullInspector.InspectorTooltip("MAGE_TV_DEBUG - test mode for TV")]
        [FullInspector.InspectorName("TV Debug")]
        [FullInspector.InspectorOrder(20.61)]
        [FullInspector.ShowInInspector]
        public bool tvDebug
        {
            get
            {
                return _tvDebug;
            }

            private set
            {
                _tvDebug = value;
            }
        }

        [UnityEngine.SerializeField]
        [FullInspector.InspectorHidePrimary]
        [FullInspector.InspectorOrder(20.72)]
        bool _prefsDebug;
        [FullInspector.InspectorTooltip("MAGE_PREFS_DEBUG - test mode for local prefs")]
        [FullInspector.InspectorName("Prefs Debug")]
        [FullInspector.InspectorOrder(20.73)]
        [FullInspector.ShowInInspector]
        [FullInspector.InspectorMargin(4)]
        public bool prefsDebug
        {
            get
            {
                return _prefsDebug;
            }

            private set
            {
                _prefsDebug = value;
            }
        }

        [UnityEngine.SerializeField]
        [FullInspector.InspectorHidePrimary]
        [FullInspector.InspectorOrder(20.73)]
        bool _analyticsDebug;
        [FullInspector.InspectorTooltip("Log analytics. Works only in debug build.")]
        [FullInspector.InspectorName("Analytics Debug")]
        [FullInspector.InspectorOrder(20.73)]
        [FullInspector.ShowInInspector]
        [FullInspector.InspectorMargin(4)]
        public bool analyticsDebug
        {
            get
            {
                return _analyticsDebug;
            }

            private set
            {
                _analyticsDebug = value;
            }
        }

        /// <summary>
        /// Инструменты тестиррования криспромо. Рекомендутеся выключать перед релизом - это всего лишь инструменты.
        /// </summary>
        [FullInspector.InspectorMargin(4)]
        [FullInspector.InspectorTooltip("Test tools for cross promo")]
        [FullInspector.ShowInInspector]
        [FullInspector.InspectorName("CP Debug")]
        [FullInspector.InspectorOrder(20.8)]
        public bool cpDebug;

        [FullInspector.InspectorShowIf("cpDebug")]
        [FullInspector.InspectorName("Delete appsidentifiersstate.json")]
        [FullInspector.InspectorTooltip("Удалить загруженный с сервера файл")]
        [FullInspector.InspectorButton]
        [FullInspector.InspectorOrder(20.81)]
        public void DeleteAppsIdentifiersState(){
            // Passes the localUri path of AppsIdentifiersState to DeleteFile, which treats it as a
            // file system path.
            DeleteFile(RENNOVIA.Services.DynamicLinks.AppsIdentifiersState.localUri);
        }

        [FullInspector.InspectorShowIf("cpDebug")]
        [FullInspector.InspectorName("Delete crosspromostate.json")]
        [FullInspector.InspectorTooltip("Удалить загруженный с сервера файл для текущего стора")]
        [FullInspector.InspectorButton]
        [FullInspector.InspectorOrder(20.82)]
        public void DeleteCrossPromoState(){
            // Deletes the file at the localUri path of CrossPromoState the same way. DeleteFile
            // logs the result.
            DeleteFile(RENNOVIA.Services.CrossPromotion.CrossPromoState.localUri);
        }

        [FullInspector.InspectorShowIf("cpDebug")]
        [FullInspector.InspectorName("Delete cp bundles")]
        [FullInspector.InspectorTooltip("Удалить загруженные с сервера бандлы для текущего стора")]
        [FullInspector.InspectorButton]
        [FullInspector.InspectorOrder(20.83)]
        public void DeleteCPBundles(){
            // Bundle removal is handed to CrossBundleManager instead of DeleteFile, so this method
            // logs nothing itself.
            RENNOVIA.Services.CrossPromotion.CrossBundleManager.DeleteCachedBundles();
        }

        /// <summary>
        /// Logs under the outer class's assetName, which the nested class can read because it is a
        /// const. A missing file is only logged. Any exception from the existence check or the
        /// delete is caught and logged with its message, so a button press never throws.
        /// </summary>
        void DeleteFile(string path)
        {
            string tag = assetName;
            try
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                    RENNOVIA.Services.CrossPromotion.CrossLogger.LogInfoMsg(tag, "Deleted file at ", path, ".");
                }else
                {
                    RENNOVIA.Services.CrossPromotion.CrossLogger.LogInfoMsg(tag, "No file to delete at ", path, ".");
                }
            }
            catch (Exception e)
            {
                RENNOVIA.Services.CrossPromotion.CrossLogger.LogErrorMsg(tag, "Failed to delete file:", e.Message, ". Path = ", path, ".");
            }
        }
    }
}
