using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The app's UI state: which views are shown (one bit each), whether widgets are locked, the scene to
/// load after the logo, and the UI language.
/// </summary>
public class AppState : GlobalSingletonBehaviour<AppState>
{
    public MageAppUIViewMode uiViewMode = MageAppUIViewMode.Normal;

    public bool lockWidgets;

    MageAppUILang _currentLang = MageAppUILang.none;

    public event LanguageChangedEventHandler AppLanguageChanged;

    public MageAppUIViewMode UIViewMode
    {
        get { return uiViewMode; }
        set { uiViewMode = value; }
    }

    public bool isShowUIView { get { return uiViewMode != MageAppUIViewMode.Normal; } }

    public bool isShowParentalGate { get { return (uiViewMode & MageAppUIViewMode.ParentalGateView) != 0; } }

    public bool isShowInAppUIView { get { return (uiViewMode & (MageAppUIViewMode.InAppView | MageAppUIViewMode.InAppActionView)) != 0; } }

    public bool isShowDummyView { get { return (uiViewMode & MageAppUIViewMode.DummyView) != 0; } }

    /// <summary>
    /// Set to stop the carousel (HScrollProxyWidget) from scrolling; closing a view clears it.
    /// </summary>
    public bool breakScroll { get; set; }

    /// <summary>
    /// The screen's aspect class, as the main camera shows it.
    /// </summary>
    public MageAppAspectRatio aspect { get { return MgCommonUtils.GetAspectRatio(Camera.main); } }

    /// <summary>
    /// The scene the logo scene hands over to: the main scene from the settings.
    /// </summary>
    public int loadingSceneIndex { get { return AppSettings.instance.scene.mainIndex; } }

    /// <summary>
    /// Starts at the device's language where the settings support it, else at the settings' default
    /// language; a change broadcasts "MageAppUIViewEvent.LangUI" with
    /// the new language and raises AppLanguageChanged with the previous one.
    /// </summary>
    public MageAppUILang currentLang
    {
        get
        {
            if (_currentLang == MageAppUILang.none)
            {
                MageAppUILang device = DeviceLanguage(Application.systemLanguage);
                _currentLang = MgCommonUtils.IsSupportLocalization(device) ? device : AppSettings.instance.ui.defaultLang;
            }
            return _currentLang;
        }
        set
        {
            MageAppUILang previous = currentLang;
            if (value == previous)
            {
                return;
            }
            _currentLang = value;
            Messenger.Broadcast<MageAppUILang>("MageAppUIViewEvent.LangUI", value);
            if (AppLanguageChanged != null)
            {
                AppLanguageChanged(new LanguageChangedEventArgs(previous));
            }
        }
    }

    public string currentLangStr { get { return currentLang.ConvertToString(); } }

    /// <summary>
    /// The UI language of a device language; none for a language the app has no member for.
    /// </summary>
    static MageAppUILang DeviceLanguage(SystemLanguage language)
    {
        switch (language)
        {
            case SystemLanguage.English: return MageAppUILang.en;
            case SystemLanguage.Russian: return MageAppUILang.ru;
            case SystemLanguage.Japanese: return MageAppUILang.ja;
            case SystemLanguage.French: return MageAppUILang.fr;
            case SystemLanguage.Spanish: return MageAppUILang.es;
            case SystemLanguage.Italian: return MageAppUILang.it;
            case SystemLanguage.Portuguese: return MageAppUILang.pt;
            case SystemLanguage.German: return MageAppUILang.de;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified: return MageAppUILang.zh;
            case SystemLanguage.ChineseTraditional: return MageAppUILang.zhTW;
            case SystemLanguage.Korean: return MageAppUILang.ko;
            case SystemLanguage.Turkish: return MageAppUILang.tr;
            case SystemLanguage.Ukrainian: return MageAppUILang.uk;
            case SystemLanguage.Indonesian: return MageAppUILang.id;
            default: return MageAppUILang.none;
        }
    }

    /// <summary>
    /// Shows the parental gate in front of the grown-up-only buttons.
    /// </summary>
    public IParentalGateService parentalGateSvc = new ParentalGateService();

    GameObject _uiContainer;

    /// <summary>
    /// The scene's "UIContainer", under which views open; throws if the scene has none.
    /// </summary>
    public GameObject uiContainer
    {
        get
        {
            if (_uiContainer == null)
            {
                _uiContainer = GameObject.Find("UIContainer");
            }
            if (_uiContainer == null)
            {
                throw new System.InvalidOperationException("AppState.uiContainer: the scene has no \"UIContainer\"");
            }
            return _uiContainer;
        }
    }

    public void LoadScene(int index)
    {
        SceneManager.LoadScene(index);
    }

    /// <summary>
    /// true: the push-banner scene (AppSettings scene.bannerIndex); false: the scene the logo hands
    /// over to.
    /// </summary>
    public void LoadScene(bool banner)
    {
        LoadScene(banner ? AppSettings.instance.scene.bannerIndex : loadingSceneIndex);
    }

    /// <summary>
    /// Back to no view shown and nothing locked, for a scene opened over whatever was on screen (the
    /// push banner).
    /// </summary>
    public void ResetState()
    {
        uiViewMode = MageAppUIViewMode.Normal;
        lockWidgets = false;
        breakScroll = false;
    }
}
