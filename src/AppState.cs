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
    /// Starts at the settings' default language; a change broadcasts "MageAppUIViewEvent.LangUI" with
    /// the new language and raises AppLanguageChanged with the previous one.
    /// </summary>
    public MageAppUILang currentLang
    {
        get
        {
            if (_currentLang == MageAppUILang.none)
            {
                _currentLang = AppSettings.instance.ui.defaultLang;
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
}
