/*
 * Holds the application's configuration as one ScriptableObject asset that is loaded lazily from
 * Resources and shared through a static instance property; if loading throws, an empty instance is
 * used instead. Settings are grouped into nested serializable sections (app identity, scenes,
 * push, analytics, file storage, Firebase, purchases, cross promotion, UI and effects), which
 * FullInspector draws in ordered categories. Most app-identity values live in dictionaries keyed
 * by MageAppType. The AppInformation properties read and write the entry for its active app type,
 * so changing that one field switches product name, version, bundle ids and keys together. The
 * promo log option classes call back into the static instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

using Object      = UnityEngine.Object;

/// <summary>
/// The asset is serialized through FullInspector's FullSerializer rather than Unity's own
/// serializer, which is what lets the Dictionary fields below persist.
/// </summary>
public class AppSettings : BaseScriptableObject<FullSerializerSerializer> {

    private const string appConfigFolderPath = "Assets/AppConfig/";

    private const string assetName    = "AppSettings";
    private const string subPath      = "Settings/";

    /// <summary>
    /// Accepts only digits and dots, for example "1.2.3" matches while "1.2b" or an empty string do
    /// not.
    /// </summary>
    private const string bundleVersionPattern = @"^([\d\.]+)$"; 

    private static string assetNameSuffix{
        get{
            return PrjSettings.GetAssetNameToActivePlatform(string.Empty); 
        } 
    }
    /// <summary>
    /// The base name "AppSettings" goes through PrjSettings with the active platform, so the asset
    /// actually loaded depends on the current build platform.
    /// </summary>
    public static string assetFullName{
        get{
            return PrjSettings.GetAssetNameToActivePlatform(assetName);
        }
    }

    /// <summary>
    /// Cached after the first successful load or fallback creation; every instance read after that
    /// returns this object.
    /// </summary>
    private static AppSettings _instance;

    //возвращает текущий экземпляр или создает его если такого нет
    public static AppSettings instance {
        get {
            try {
				// The load runs only while the cache is null. If CreateFromResources returns null
				// without throwing, null is returned and the next read tries again.
				if (_instance == null) { // singltone в ресурсах для избежания множественного чтения с диска
                    // Loads from the "Settings/" Resources subfolder using the platform-specific
                    // name with the ".asset" extension.
                    _instance = MgUnityHelper.CreateFromResources<AppSettings>(subPath, assetFullName, ".asset");
                }
            } catch {
                //либо возвращает пустую инициализацию
                _instance = CreateInstance <AppSettings>();// подстановка в настройки приложения - не серьезная ошибка!
            }
            // After the catch path this is a bare CreateInstance object, so sections with null
            // initializers such as appInfo, ui or promo are null on it.
            return _instance;
        }
    }

    /// <summary>
    /// Every per-app value below is stored per MageAppType, and the public properties resolve it
    /// through _activeAppType, so one object carries the settings of all app variants at once.
    /// </summary>
    [Serializable]public class AppInformation {
        [ShowInInspector]
        [InspectorOrder(1.1f)]
        public string   companyName {get { return "BrideTia Ltd."; } } 
        [SerializeField]
        [InspectorOrder(1.1f)]
        [InspectorHidePrimary]
        private Dictionary<MageAppType,string> _productNames;  
        [ShowInInspector][InspectorOrder(1.11f)]
        public string   productName {
            get {
                // Creating the dictionary lazily lets a freshly deserialized or empty section read
                // without a prior setup call.
                if (_productNames == null)
                    _productNames = new Dictionary< MageAppType, string>();

                // Reads the entry for the active app type, passing "dummy" as the fallback value
                // to SafeGet.
                return _productNames.SafeGet(_activeAppType, "dummy");
            }
            set { 
                if (_productNames == null)
                    _productNames = new Dictionary< MageAppType, string>();
                
                // Writes only the active app type's entry; the names stored for other types are
                // left as they are.
                _productNames.SafeSet( _activeAppType, value );
            }
        }
        [SerializeField]
        [InspectorOrder(1.2f)]
        [InspectorHidePrimary]
        private MageAppType _activeAppType = MageAppType.paid;
        [ShowInInspector]
        [InspectorOrder(1.21f)]
        [InspectorMargin(12)]
        public MageAppType activeAppType
        {
            get 
            { 
                return _activeAppType;
            }
            private set 
            { 
                _activeAppType = value;
            }
        }

        [SerializeField]
        [InspectorOrder(1.3f)]
        [InspectorHidePrimary]
        private Dictionary<MageAppType, string> _bundleVersions; 

        /// <summary>
        /// Parsing is left to MgCommonUtils.GetAppVersion; the setter and assetBundleCode both go
        /// through it.
        /// </summary>
        private System.Version GetVersion(string ver){

            return MgCommonUtils.GetAppVersion(ver);
        }

        private int GetBundleCode(System.Version version){
            return MgCommonUtils.GetAppBundleCode(version);
        }

        public int assetBundleCode {
            get {
                if (_bundleVersions == null)
                    _bundleVersions = new Dictionary< MageAppType, string>();

                var ver2Bundle = GetVersion(_bundleVersions.SafeGet(_activeAppType, "1.0.0.0"));
                var assetBundleVersionCode = MgCommonUtils.GetAssetBundleCode(ver2Bundle);

                return assetBundleVersionCode;
            }
        }

        [ShowInInspector]
        [InspectorOrder(1.31f)]
        public string bundleVersion {
            get {
                if (_bundleVersions == null)
                    _bundleVersions = new Dictionary< MageAppType, string>();
                
                // Returns the stored string as is, unparsed. The setter is the only place that
                // normalizes the format.
                var ver = _bundleVersions.SafeGet(_activeAppType, "1.0.0.0");
                return ver;
            }
            private set {
                
                if (_bundleVersions == null)
                    _bundleVersions = new Dictionary< MageAppType, string>();
                                
                var ver = GetVersion(value);
                var bundleVer = ver.ToString(4);
                                
                _bundleVersions.SafeSet(_activeAppType, bundleVer );
            }
        }       

        /// <summary>
        /// Routes through the bundleVersion setter, so the value is normalized and stored for the
        /// active app type only; the second parameter is not read here.
        /// </summary>
        public void UpdateBuildVersion(string newVersion, bool updatePlayerSetings = true){
            
            bundleVersion = newVersion;
        }

        [SerializeField]
        [InspectorOrder(2.1f)]
        [InspectorHidePrimary]
        private bool _prerenderedIcon = true;
        [ShowInInspector][InspectorOrder(2.11f)]
        [InspectorDivider]
        [InspectorMargin(12)]
        public  bool prerenderedIcon {
            get { return _prerenderedIcon; }
            private set { _prerenderedIcon = value; }
        }

        [SerializeField]
        [InspectorOrder(2.3f)]
        [InspectorHidePrimary]
        private Dictionary<MageAppType,string> _shortBundleIds;

        /// <summary>
        /// Replaces the whole dictionary with exactly three entries (freemium, paid, free), each a
        /// fixed prefix plus the type's ConvertToString text. It runs only from the short-id
        /// helpers below, and only when the dictionary is null.
        /// </summary>
        private void __InitShortBundlesId(){

            _shortBundleIds = new Dictionary<MageAppType, string>{
                {MageAppType.freemium, "dummy" + MageAppType.freemium.ConvertToString() },
                {MageAppType.paid,"dummy" + MageAppType.paid.ConvertToString()},
                {MageAppType.free, "dummy" + MageAppType.free.ConvertToString()},
            };
        }

        [ShowInInspector]
        [InspectorOrder(2.31f)]
        [InspectorDivider]
        [InspectorMargin(8)]
        public string   shortBundleId { 
            get { 
                return _shortBundleIds[_activeAppType];             
            } 
            private set {
                 _shortBundleIds[_activeAppType] = value; 
            }
        }

        [SerializeField]
        [InspectorOrder(2.35f)]
        [InspectorHidePrimary]
        private Dictionary<MageAppType, string> _prefixBundleId;
        [ShowInInspector][InspectorOrder(2.36f)]
        public string   prefixBundleId { 
            // Same precondition as shortBundleId: _prefixBundleId must already contain the active
            // type.
            get { return _prefixBundleId[activeAppType]; } 
            private set {  _prefixBundleId[activeAppType] = value; }
        }
        public string GetPrefixBundleId(MageAppType appType){
            return _prefixBundleId[appType];
        }
        /// <summary>
        /// Lowercases with invariant culture, so the result does not vary with the device locale.
        /// </summary>
        public string GetLowerInvariantPrefixBundleId(){
            return _prefixBundleId[activeAppType].ToLowerInvariant();
        }
        [ShowInInspector]
        [InspectorOrder(2.4f)]
        [InspectorTooltip("!C BundleIdentifier = prefixBundleId + shortBundleId")]
        [InspectorIndent]
        [InspectorHeader("Application Bundle Identifier:")]
        [InspectorMargin(12)]
        [InspectorDivider]
        [NotSerialized]
        public string bundleIdentifier { 
            // Joins prefix and short id with a dot, for example prefix "org.sample" and short
            // "game" give "org.sample.game"; an empty or null short id gives the wildcard
            // "org.sample.*".
            get { 
                var postfixBidr = shortBundleId;
                
                postfixBidr = string.IsNullOrEmpty( postfixBidr )
                            ? prefixBundleId + ".*"
                            : prefixBundleId + "." + postfixBidr;

                return postfixBidr;
            } 
        }
        [ShowInInspector][InspectorOrder(2.425f)]
        [InspectorHeader("Application tag")]
        [InspectorIndent]
        [NotSerialized]
        public string appTag { 
            get { return _appTag; }
            private set { _appTag = value; }    
        }

        public void UpdateAppTag(string tag){

            // Write-once rule: a non-empty tag is taken only while none is stored. For example,
            // "beta" then "rc" leaves "beta"; an empty argument never clears the tag.
            if( !string.IsNullOrEmpty(tag) && string.IsNullOrEmpty(_appTag) ){
                _appTag = tag;
            }
        }

        /// <summary>
        /// Same join as bundleIdentifier, but for any app type and tolerant of a missing short-id
        /// dictionary or entry, both of which give the ".*" wildcard. The prefix dictionary must
        /// still contain appType.
        /// </summary>
        public string GetBundleIdentifier(MageAppType appType){
            if( _shortBundleIds == null){
                return GetPrefixBundleId(appType) + ".*";
            }
            var postfixBidr = _shortBundleIds.SafeGet(appType, string.Empty);
                
            postfixBidr = string.IsNullOrEmpty( postfixBidr )
                        ? GetPrefixBundleId(appType) + ".*"
                        : GetPrefixBundleId(appType) + "." + postfixBidr;

            return postfixBidr;
        }
        
        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(3.1f)]
        private Dictionary<MageAppType,string> _appIds;
        /// <summary>
        /// Filled on the first read of activeAppTypeStr and not refreshed afterwards, even if
        /// activeAppType changes later.
        /// </summary>
        private string _activeAppTypeStr;
        [ShowInInspector]
        [InspectorOrder(3.11f)]
        [InspectorTooltip("App ID приложения используется при поиске в AppStore, etc.")]
        [InspectorHeader("Application ID:")]
        [InspectorIndent]
        [InspectorMargin(12)]
        [InspectorDivider]
        public string   appId { 
            // The app id is the composed bundle identifier; the empty setter discards anything
            // assigned.
            get { return bundleIdentifier; }
            private set { }
        }
        /// <summary>
        /// The URL scheme is the same string as appId.
        /// </summary>
        public string appUrlScheme {get{ return appId; } }
        
        public string activeAppTypeStr{ get{ 
            if(_activeAppTypeStr == null){
                _activeAppTypeStr = _activeAppType.ConvertToString();
            }
            return _activeAppTypeStr; 
        } }
        [SerializeField]
        [InspectorOrder(3.15f)]
        [InspectorHidePrimary]
        private bool _usingLiteFullModel = true;
        [ShowInInspector]
        [InspectorName("Using Lite-Full Model")]
        [InspectorOrder(3.16f)]
        [InspectorMargin(12)]
        [InspectorDivider]
        [InspectorIndent]
        public bool usingLiteFullModel {
            get {
                return _usingLiteFullModel;
            }
            private set {
                _usingLiteFullModel = value;
            }
        }

        [ShowInInspector]
        [InspectorOrder(3.2f)]
        [InspectorTooltip("Используется в Lite версии: GetFullVersion, etc.!")]
        [InspectorComment(CommentType.Warning,"App ID полной версии приложения!")]
        [InspectorShowIf("usingLiteFullModel")]
        [InspectorMargin(12)]
        [InspectorIndent]
        public string fullVersionAppId { 
            get { 
                // Resolves to paid in every case but one: with the lite-full model off and
                // freemium active, freemium is its own full version. With the model on, or with
                // paid or free active, the result is the paid identifier.
                return ( _usingLiteFullModel || activeAppType != MageAppType.freemium )
                        ?   GetBundleIdentifier( MageAppType.paid )
                        :   GetBundleIdentifier( MageAppType.freemium );
            }
            private set { }
        }
        [ShowInInspector]
        [InspectorOrder(3.21f)]
        [InspectorComment(CommentType.Warning,"App ID лайт версии приложения!")]
        [InspectorShowIf("usingLiteFullModel")]
        [InspectorMargin(12)]
        [InspectorIndent]
        public string liteVersionAppId {
            get { 
                // Ignores usingLiteFullModel: the free identifier is used unless freemium is
                // active, in which case freemium serves as its own lite version.
                return ( _activeAppType != MageAppType.freemium )
                        ?   GetBundleIdentifier( MageAppType.free )
                        :   GetBundleIdentifier( MageAppType.freemium );
            }
            
            private set { }
        }

        public string GetFullVersionUri(){

            // Unlike fullVersionAppId, this always uses the paid identifier, whatever the active
            // type or model flag.
            var fvappId = GetBundleIdentifier(MageAppType.paid);

            return MgCommonUtils.GetAppStoreUriWithoutRef( fvappId );
        }

        [NonSerialized]
        private string _fullVersionAppUrlScheme = string.Empty;
        [NotSerialized]
        public string fullVersionAppUrlScheme{
            get {
                // An empty result is not treated as cached, so an empty fullVersionAppId is
                // recomputed on every read.
                if( string.IsNullOrEmpty(_fullVersionAppUrlScheme))
                    _fullVersionAppUrlScheme = fullVersionAppId;

                return _fullVersionAppUrlScheme;
            }
        }

        public string GetFullVersionAppUrl(){

            return fullVersionAppUrlScheme;
        }

        public string fullVersionShortBundleId {
            get {
                // The init runs only when the dictionary is null; a deserialized dictionary
                // missing the paid or freemium key is not repaired, and the indexer then throws.
                if(_shortBundleIds == null)
                    __InitShortBundlesId();

                // This mirrors fullVersionAppId: freemium's short id is returned only when the
                // lite-full model is off and freemium is active.
                return !_usingLiteFullModel && _activeAppType == MageAppType.freemium
                    ?   _shortBundleIds[MageAppType.freemium]
                    :   _shortBundleIds[MageAppType.paid];
            } 
        }
        /// <summary>
        /// Always the free short id, whereas liteVersionAppId switches to freemium when freemium is
        /// active.
        /// </summary>
        public string liteVersionShortBundleId {
            get {
                if(_shortBundleIds == null)
                    __InitShortBundlesId();

                return  _shortBundleIds[MageAppType.free];
            } 
        }
        
        private string  GetShortBundleId(MageAppType appType){
            if(_shortBundleIds == null)
                __InitShortBundlesId();

            return  _shortBundleIds[appType] ;
        }

        /// <summary>
        /// Compares the argument with the stored short ids of free, freemium and paid in turn,
        /// using ordinal string equality. For example, with the lazily built defaults only those
        /// three strings return true, and a full bundle identifier with its prefix returns false.
        /// </summary>
        public bool IsCurrentAppProduct(string shortBundleId){
            if(_shortBundleIds == null)
                __InitShortBundlesId();

            string bundleId;

            bundleId = _shortBundleIds[MageAppType.free];
            if(bundleId == shortBundleId)
                return true;

            bundleId = _shortBundleIds[MageAppType.freemium];
            if(bundleId == shortBundleId)
                return true;

            bundleId = _shortBundleIds[MageAppType.paid];
            if(bundleId == shortBundleId)
                return true;

            return false;
        }

        [NotSerialized]
        public bool isAndroid {
            get {
                // Constant true, so every InspectorShowIf("isAndroid") section (Google keys, APK
                // expansion) is always shown.
                return true;
            }
        }

        [SerializeField]
        [InspectorHidePrimary]
        private Dictionary<MageAppType,string> _googleProjectNumber;

        [SerializeField]
        [InspectorHidePrimary]
        private Dictionary<MageAppType,string> _googlePublicKey;

        [InspectorDivider]
        [InspectorMargin(12)]
        [InspectorOrder(7.1f)]
        [InspectorTooltip("Project number from the Google cloud service")]
        [InspectorShowIf("isAndroid")]
        [InspectorDisabled]
        [ShowInInspector]
        public  string  googleProjectNumber{
            get{
                // Indexes directly, so _googleProjectNumber must be non-null and contain the
                // active type; the same holds for googlePublicKey below.
                return _googleProjectNumber[_activeAppType];
            }
            private set{
                _googleProjectNumber[_activeAppType] = value;
            }
        }

        [ShowInInspector]
        [InspectorOrder(7.2f)]
        [InspectorShowIf("isAndroid")]
        [InspectorTooltip("public key from the Android developer portal")]
        [InspectorDisabled]
        public  string  googlePublicKey{ 
            get{
                return _googlePublicKey[_activeAppType];
            }
            private set  { 
                _googlePublicKey[_activeAppType] = value;
            } 
        }

        [SerializeField]
        [InspectorOrder(2.42f)]
        [InspectorHidePrimary]
        private string  _appTag;

        /*************************
         * 
         * Android Expansion Files
         * 
         *************************/
        [SerializeField]
        [InspectorHidePrimary]
        private Dictionary<MageAppType,bool>   _splitBinary;
        [InspectorOrder(7.5f)]
        [InspectorHeader("APK Expansion")]
        [InspectorMargin(10)]
        [ShowInInspector]
        [InspectorShowIf("isAndroid")]
        public bool  splitBinary{
            get {
                if(_splitBinary == null){
                    // The dictionary is built through DefValueForEnumKey with false as the value;
                    // the SafeGet below also passes false as its fallback.
                    _splitBinary = new Dictionary<MageAppType, bool>().DefValueForEnumKey( false);
                }

                var retValue = _splitBinary.SafeGet(_activeAppType, false);
                return retValue;
            }
            private set {
                if(_splitBinary == null){
                    _splitBinary = new Dictionary<MageAppType, bool>().DefValueForEnumKey( false);
                }

                // Writes only the active type's flag, so each app variant keeps its own
                // split-binary setting.
                _splitBinary.SafeSet(_activeAppType, value);
            }
        }
    }


    [InspectorCategory("App Info")]
    [InspectorOrder(1)]
    [ShowInInspector]
    [InspectorHeader("Параметры Application")]
    [InspectorMargin(16)]
    public AppInformation    appInfo                = null;

    //
    // Параметры сцен
    //

    [InspectorDivider]
    [InspectorCategory("Scene")]
    [InspectorTooltip("Параметры конфигурации сцен")]
    [ShowInInspector]
    [InspectorOrder(50)]
    [InspectorMargin(20)]
    [InspectorHeader("Конфигурация сцен")]
    public SceneSettings scene;
    /// <summary>
    /// Kept as an alias of the scene field for older callers and hidden from the inspector.
    /// </summary>
    [Obsolete("use field: scene")]
    [InspectorHidePrimary]
    public SceneSettings Scene { get{ return scene; } }

    [Serializable]
    public class SceneSettings{
        
        [SerializeField]
        [InspectorHidePrimary]
        int _mainIndex = 1;
        [ShowInInspector]
        public int mainIndex{ 
            get {
                return _mainIndex; 
            }
            set {
                _mainIndex = value;
            }
        }

        [ShowInInspector]
        public int logoIndex{ 
            get {
                return 0; 
            }
        }

        [SerializeField]
        [InspectorHidePrimary]
        int _bannerIndex = -1;
        [ShowInInspector]
        [InspectorMargin(16)]
        [InspectorHeader("It is index for scene with banner to Push-Cross Service")]
        public int bannerIndex{ 
            get {
                return _bannerIndex; 
            }
            private set {
            }
        }
    }

    //
    // Push Notifications Service (OneSignal)
    //

    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<MageAppType, PNSSettings>    _pnsList;

    /// <summary>
    /// Looks up push settings for appInfo's active type, so appInfo and _pnsList must both be
    /// non-null and contain that type.
    /// </summary>
    public PNSSettings pns{ get{ return _pnsList[appInfo.activeAppType] ; } }

    [Serializable]
    public class PNSSettings{
        
        [InspectorHidePrimary]
        public bool enabled{
            // Computed on every read rather than stored: disabled on TV devices and below API
            // level 16.
            get{ return !SysUtilsProxy.isTV
                     && SysUtilsProxy.apiLevel >= 16;
            }
        }

        [InspectorMargin(1)]
        [InspectorDisabled]
        public string oneSignalAppId;    
        [InspectorRange(0f, 10f)]
        [InspectorHeader("Время ожидания Push инициализации (в сек.)")]
        [InspectorMargin(2)]
        public float timeWaitPushInit;
    }

    [InspectorOrder(10)]
    [InspectorCategory("Services")]
    [ShowInInspector]
    [InspectorHeader("Push Notification Service")]
    [InspectorName("PNSList")]
    [InspectorMargin(20)]
    public Dictionary<MageAppType, PNSSettings> pnsList{ get{ return _pnsList; } private set{ _pnsList= value; } }

    //
    // AppMetrika
    //

    [Serializable]
    public class AppMetrikaSettings{
        
        [InspectorComment(CommentType.None, "Application KEY")]
        [InspectorOrder(1)]
        public string key = string.Empty;
    }

    [ShowInInspector]
    [InspectorOrder(30)]
    [InspectorCategory("Services")]
    [InspectorHeader("AppMetrika")]
    [InspectorMargin(20)]
    public AppMetrikaSettings appMetrikaSettings = null;

    // FileStorage параметры

    [Serializable]
    public class FileStorageSettings{

        [ShowInInspector]
        [InspectorComment(CommentType.None, "Выбор сервиса хранения файлов по умолчанию")]
        public RENNOVIA.FileStorage.MageAppStorageServices defaultStorage = RENNOVIA.FileStorage.MageAppStorageServices.OVH;

        [ShowInInspector]
        [InspectorComment(CommentType.None, "Выбор сервиса хранения файлов оболочки")]
        public RENNOVIA.FileStorage.MageAppStorageServices StorageForShell = RENNOVIA.FileStorage.MageAppStorageServices.OVH;

        [ShowInInspector]
        [InspectorComment(CommentType.None, "Выбор сервиса хранения файлов для звуков")]
        public RENNOVIA.FileStorage.MageAppStorageServices StorageForAudioLoader = RENNOVIA.FileStorage.MageAppStorageServices.OVH;

        [ShowInInspector]
        [InspectorComment(CommentType.None, "Выбор сервиса хранения файлов для Cross promotion")]
        public RENNOVIA.FileStorage.MageAppStorageServices StorageForCrossPromo = RENNOVIA.FileStorage.MageAppStorageServices.OVH;

    }


    [ShowInInspector]
    [InspectorOrder(40)]
    [InspectorCategory("Services")]
    [InspectorHeader("File storage services")]
    [InspectorMargin(20)]
    public FileStorageSettings FileStorage = null;


    // FireBase

    [Serializable]
    public class FireBaseSettings{

        [InspectorOrder(1)]
        [InspectorComment(CommentType.None, "Домен для DynamicLinks")]
        public string dynamicLinksDomain = string.Empty;

        [InspectorOrder(2)]
        [InspectorComment(CommentType.None, "ProviderToken для DynamicLinks")]
        public string ProviderToken = string.Empty;
    }

    [ShowInInspector]
    [InspectorOrder(20)]
    [InspectorCategory("Services")]
    [InspectorHeader("FireBase")]
    [InspectorMargin(20)]
    public FireBaseSettings fireBaseSettings = null;
    
    // In-app purchases

    [Serializable]
    public class IAPSettings{

        /// <summary>
        /// Both dictionaries are keyed by UI language; which one the inspector shows depends on
        /// enabled, through ShowIf and HideIf.
        /// </summary>
        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(3)]
        Dictionary<MageAppUILang, string> _uriPrefabs;
        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(3.05f)]
        Dictionary<MageAppUILang, string> _uriGfVPrefabs;

        /// <summary>
        /// When true, the purchase view mode and uriPrefabs are shown; when false, the full-version
        /// view mode and getFullVersionUriPrefabs are shown instead.
        /// </summary>
        [InspectorOrder(1)]
        public bool enabled;

        [InspectorName("UIView Mode")]
        [InspectorOrder(2)]
        [InspectorShowIf("enabled")]
        public MageAppUIViewMode uiViewMode = MageAppUIViewMode.InAppView;

        [InspectorName("Broadcast PlayMaker Events")]
        [InspectorOrder(2.1f)]
        public bool broadcastPMEvents = true;

        [InspectorHideIf("enabled")]
        [InspectorOrder(2.05f)]
        public MageAppUIViewMode getFullVersionViewMode = MageAppUIViewMode.BuyFullVersionView;

        [ShowInInspector]
        [InspectorOrder(3.1f)]
        [InspectorShowIf("enabled")]
        public Dictionary<MageAppUILang, string> uriPrefabs { get { return _uriPrefabs; } private set { _uriPrefabs = value; } }

        [InspectorHideIf("enabled")]
        [InspectorOrder(3.15f)]
        [ShowInInspector]
        public Dictionary<MageAppUILang, string> getFullVersionUriPrefabs { get { return _uriGfVPrefabs; } private set { _uriGfVPrefabs = value; } }

        [InspectorTooltip("Задержка перед закрытием UIView InApp/GetFullVersion для создания эффектов")]
        [InspectorRange(.2f, 2.5f)]
        [InspectorOrder(4.1f)]
        public float timeWaitBeforeClose = .2f;
        
    }

    [ShowInInspector][InspectorOrder(1)][InspectorCategory("Services")]
    [InspectorName("IAP")]
    [InspectorHeader("IAP: in-app purchases")]
    [InspectorMargin(20)]
    public IAPSettings iap = null;

    [Obsolete("use field: iap")][InspectorHidePrimary]
    public IAPSettings IAP { get { return iap; } }

    // Cross promoting
    
    [Serializable]
    public class PromoSettings{
        
        /// <summary>
        /// Master switch: the enabled properties of LogOptions and PromoUsageAnalyticsLog AND their
        /// own flag with this field, read through AppSettings.instance.promo.
        /// </summary>
        [ShowInInspector]
        [InspectorOrder(1f)]
        [InspectorMargin(5)]
        [InspectorComment(CommentType.None, "Вывод в консольку сообщений о процессе работы со встречкой.")]
        public bool logMessages;

        [InspectorOrder(1.1f)]
        [InspectorShowIf("logMessages")]
        [InspectorComment(CommentType.None, "Вывод сообщений о работе с конфигурационным файлом appsidentifiersstate.")]
        public LogOptions appIdentifiersStateLog;

        [InspectorOrder(1.2f)]
        [InspectorShowIf("logMessages")]
        [InspectorComment(CommentType.None, "Вывод сообщений о работе с конфигурационным файлом crosspromostate. Processing - загрузка и использование, analytics - сообщения аналитики.")]
        public ProcessingAndAnalyticsLog crossPromoStateLog;

        [InspectorOrder(1.3f)]
        [InspectorShowIf("logMessages")]
        [InspectorComment(CommentType.None, "Вывод сообщений о работе с иконками и баннерами. Processing - использование, analytics - сообщения аналитики, animation - работа с анимацией.")]
        public PromoUsageLog promoUsageLog;

        [InspectorOrder(1.4f)]
        [InspectorShowIf("logMessages")]
        [InspectorComment(CommentType.None, "Вывод сообщений о работе с баннером после покупки. Processing - использование, analytics - сообщения аналитики.")]
        public ProcessingAndAnalyticsLog inappBannerUsageLog;

        [InspectorOrder(1.5f)]
        [InspectorShowIf("logMessages")]
        [InspectorComment(CommentType.None, "Загрузка бандлов встречки. Processing - загрузка и использование, analytics - сообщения аналитики.")]
        public ProcessingAndAnalyticsLog loadingBundlesLog;

        [ShowInInspector]
        [InspectorOrder(.2f)]
        [InspectorComment(CommentType.None, "(сек) Время ожидания перед загрузкой бандлов нового языка.")]
        [InspectorMargin(5)]
        [SerializeField]
        public int loadNewLangDelay = 60; // сек

        [ShowInInspector][InspectorOrder(.3f)]
        [InspectorComment(CommentType.None, "(сек) Время ожидания перед удалением неиспользуемых бандлов.")]
        [SerializeField]
        [InspectorMargin(5)]
        public int unloadUnusedPromoDelay = 120; // сек
        
        [ShowInInspector][
        InspectorOrder(.4f)]
        [InspectorComment(CommentType.None, "Характер движения иконок по сцене.")]
        [InspectorMargin(5)]
        public RENNOVIA.Services.CrossPromotion.IconMovementType iconMovementType;

        [ShowInInspector][InspectorOrder(.5f)]
        [InspectorMargin(5)]
        [InspectorComment(CommentType.None, "Характер управления анимацией иконок.")]
        public RENNOVIA.Services.CrossPromotion.IconAnimationControlType iconAnimationControlType;


        [ShowInInspector]
        [InspectorOrder(.9f)]
        [InspectorMargin(5)]
        [InspectorComment(CommentType.None, "Включить отправку аналитики при работе в редакторе.")]
        public bool sendAnalyticsInEditor = false;
                
        [Serializable]
        public class PromoUsageLog{
            public LogOptions processing;
            public PromoUsageAnalyticsLog analytics;
            public PromoUsageAnalyticsLog animation;
        }

        [Serializable]
        public class ProcessingAndAnalyticsLog{
            public LogOptions processing;
            public LogOptions analytics;
        }

        [Serializable]
        public class PromoUsageAnalyticsLog{
            
            [SerializeField]
            private bool _enabled;

            [NotSerialized]
            public bool enabled{ get{ return AppSettings.instance.promo.logMessages && _enabled; } }

            [InspectorComment(CommentType.None, "Отрисовка границ иконки, и цветовая сигнализация смены ее состояния видимости.")]
            [InspectorShowIf("enabled")]
            [SerializeField]
            private bool _drawIconBoundingBox;
            /// <summary>
            /// Needs both enabled and its own flag; the color fields below are shown only when this
            /// is true.
            /// </summary>
            public bool drawIconBoundingBox{get{ return enabled && _drawIconBoundingBox;}}
            [InspectorShowIf("enabled")]
            public Color messageColor = Color.cyan;
            [InspectorShowIf("drawIconBoundingBox")]
            [InspectorComment(CommentType.None, "Иконка видна пользователю.")]
            public Color iconIsVisibleColor = Color.green;
            [InspectorComment(CommentType.None, "Осуществляется переключение иконки между состояниями видимости.")]
            [InspectorShowIf("drawIconBoundingBox")]
            public Color iconIsChangingStateColor = Color.gray;
            [InspectorShowIf("drawIconBoundingBox")]
            [InspectorComment(CommentType.None, "Иконка не видна пользователю.")]
            public Color iconIsHiddenColor = Color.red;
            [InspectorComment(CommentType.None, "Цвет границ камеры.")]
            [InspectorShowIf("drawIconBoundingBox")]
            public Color cameraColor = Color.cyan;
            [InspectorComment(CommentType.None, "Цвет границ объектов, за которые иконка может спрятаться.")]
            [InspectorShowIf("drawIconBoundingBox")]
            public Color iconOverlappingObjectsColor = Color.magenta;
        }

        [Serializable]
        public class LogOptions{
            
            [SerializeField]
            private bool _enabled;

            [NotSerialized]
            public bool enabled{ get{ return AppSettings.instance.promo.logMessages && _enabled; } }

            [InspectorShowIf("enabled")]
            public Color messageColor = Color.cyan;
        }
    }

    [ShowInInspector]
    [InspectorOrder(50)]
    [InspectorCategory("Services")]
    [InspectorName("Promo")]
    [InspectorHeader("Cross promotion")]
    [InspectorMargin(20)]
    public PromoSettings promo = null;
    
    // UI параметры 

    [Serializable]
    public class UISettings {

        [SerializeField]
        [InspectorHidePrimary]
        Dictionary<MageAppUILang, bool>   _supportedLang;

        [SerializeField]
        [InspectorHidePrimary]
        bool _isMultiLang = true;

        [SerializeField]
        [InspectorHidePrimary]
        MageAppUILang _defaultLang = MageAppUILang.en;
        
        /// <summary>
        /// A supportedLang dictionary with fewer entries than this is topped up by the getter, and
        /// the setter accepts only a dictionary with exactly this count.
        /// </summary>
        const int langCount = 19;

        /// <summary>
        /// Cleared by both setters below and rebuilt lazily by defaultLangStr.
        /// </summary>
        string _defaultLangStr = string.Empty;
        [ShowInInspector]
        [InspectorComment(CommentType.None, "!R")]
        public bool   isMultiLang       { 
            get { return _isMultiLang; } 
            private set { 
                _isMultiLang = value;
                // Switching multi-language on resets the default language to en and clears the
                // cached string.
                if(_isMultiLang){
                    _defaultLang = MageAppUILang.en;
                    _defaultLangStr = string.Empty;
                }
            } 
        }

        [ShowInInspector]
        [InspectorComment(CommentType.None, "!R")]
        public MageAppUILang defaultLang{ 
            get{ return _defaultLang; } 
            private set{
                // Clears the cache first, so a rejected value still forces defaultLangStr to be
                // rebuilt from the unchanged language.
                _defaultLangStr = string.Empty;
                if(_isMultiLang){
                    // In multi-language mode only a non-none language marked supported is
                    // accepted; any other value logs an error and leaves the default as it was.
                    // The supportedLang getter backfills every enum value, so the index lookup
                    // finds the key.
                    if(value != MageAppUILang.none && supportedLang[value] ){
                        _defaultLang = value;
                        return ;
                    }else{
                        Debug.LogError("AppSettings:DefaultLang: '".AddTime() + value + "' is not suppoerted lang!");
                    }
                }else if( value != MageAppUILang.none){
                    _defaultLang = value;
                    return ;
                }
            } 
        }
        public string defaultLangStr { get{
            if(string.IsNullOrEmpty(_defaultLangStr)){
                _defaultLangStr = defaultLang.ConvertToString();
            }
            return _defaultLangStr;
        } }
        [ShowInInspector][InspectorShowIf("_isMultiLang")]
        public Dictionary<MageAppUILang, bool>   supportedLang { get { if( _supportedLang == null || _supportedLang.Count < langCount ){

            if(_supportedLang == null)
                _supportedLang = new Dictionary<MageAppUILang, bool>();

            var langs = Enum.GetValues( typeof(MageAppUILang) );
            foreach(MageAppUILang item in langs){
                if(!_supportedLang.ContainsKey(item))
                    _supportedLang.Add(item, false);
            }
            _supportedLang[MageAppUILang.en] = true;
		} return _supportedLang; } private set{ if(value != null  && value.Count == langCount ) _supportedLang = value; } }

        [InspectorMargin(12)]
        [InspectorComment(CommentType.None, "Сайт: домашняя страница")]
        [ShowInInspector]
        public string uriHome                     { get { return "http://bridetia.com"; } }
        [Obsolete("AppSettings.UI.Nested.cs - use property uriHome")]
        public string UrlHome                     { get { return uriHome; } }

        [InspectorComment(CommentType.None, "Путь к текстовым assets в Resources")]
        [ShowInInspector]
        public string uriTexts                    { get { return "UI/Texts/"; } }
        [Obsolete("AppSettings.UI.Nested.cs - use property uriTexts")]
        public string UriTexts                    { get { return uriTexts; } }

        [ShowInInspector]
        [InspectorComment(CommentType.None, "Путь к текстурам в Resources")]
        public string uriTextures                 { get { return "UI/Textures/"; } }
        [Obsolete("AppSettings.UI.Nested.cs - use property uriTextures")]
        public string UriTextures                 { get { return uriTextures; } }

        [ShowInInspector]
        [InspectorComment(CommentType.None, "Путь к звуковым эффектам в Resources")]
        public string uriSounds                   { get { return "UI/Sounds/"; } }
        [Obsolete("AppSettings.UI.Nested.cs - use property uriSounds")]
        public string UriSounds                   { get { return uriSounds; } }

        [NonSerialized]
        string _clickName = "SingleClick";
        [InspectorComment(CommentType.None, "Имя аудиофайла клика")]
        [ShowInInspector]
        public string clickName     { 
            get { return _clickName; } 
            private set { 
                if(!string.IsNullOrEmpty(value))
                    _clickName = value;
                else
                    _clickName = "SingleClick";
            } 
        }
        [ShowInInspector]
        public string uriClick { get { return uriSounds + clickName; } }

        [InspectorRange(-2f, 300f)]
        [InspectorComment(CommentType.None, "Screen SleepTimeout.NeverSleep = -1 or SleepTimeout.SystemSetting = -2")]
        public int sleepTimeout = -1; 
    }

    /// <summary>
    /// Holds default parameters for the screen fade and for the dimmed backgrounds of the parental
    /// gate and the cross-promotion banner.
    /// </summary>
    [Serializable]
    public class EffectSettings{

        [InspectorTooltip("Параметры по умолчанию для ScreenFading")]
        public Mage.Effects.FadingParams fading;

        [InspectorTooltip("Параметры по умолчанию для фона затемнения Parental Gate")]
        public Mage.Effects.BackScreenParams parentalGateBackScreen;

        [InspectorTooltip("Параметры по умолчанию для фона затемнения банера Cross Promotion")]
        public Mage.Effects.BackScreenParams crossPromoBannerBackScreen;
    }

	[ShowInInspector]
	[InspectorOrder(30)]
	[InspectorHeader("Параметры UI: язык, Resources, UIView")]
	[InspectorCategory("UI")]
    [InspectorName("UI")]
    [InspectorMargin(20)]
    public UISettings ui = null;
    [Obsolete("use field: ui")][InspectorHidePrimary]
	public UISettings UI{get{return ui;}}

	[ShowInInspector]
	[InspectorOrder(30.1)]
	[InspectorMargin(20)]
	[InspectorHeader("Параметры Effects: fading")]
	[InspectorCategory("UI")]
    public EffectSettings effect = null;
    [Obsolete("use field: effect")][InspectorHidePrimary]
	public EffectSettings Effect{get{return effect;}}

    // *: App platform API

    [ShowInInspector]
    [InspectorOrder(100)][InspectorCategory( "Services" ) ][InspectorCategory( "App Info" ) ]
    [InspectorDivider][InspectorHeader( "Active Runtime Platform" )]
    [InspectorMargin( 12 ) ][NotSerialized]
    public MageAppPlatform activePlatform { get{ return MgUnityHelper.platform; } }

    PrjSettings.PrjPlatformSettings _prjActivePlatformSettings;
}
