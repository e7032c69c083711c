/*
 * Shows and hides a single full-version view on request over the messenger. The create message
 * loads a prefab for the current language, instantiates it and may parent it. It records the
 * sender, ors the configured mode into the global UI view mode, and broadcasts whether it
 * succeeded. The close message waits the configured delay and then calls ReleaseUIView, which
 * clears the mode, destroys the instance and resets the stored mode to Normal. The view instance,
 * the stored mode and __isclosing together allow only one view and one pending close at a time.
 */
using UnityEngine;

public class GFVController : GlobalSingletonBehaviour<GFVController>
{
    private GameObject       _gfvUIViewInstance;
    private MageAppUIViewMode _gfvUIViewMode;
    private GameObject       _senderEvent;

    private bool CreateUIView(GameObject parentUIView, GameObject sender)
    {
        // Refuses to open while a view exists or its mode flag is still set. ReleaseUIView clears
        // both, so after a release the view can be created again.
        if (_gfvUIViewInstance != null || _gfvUIViewMode != MageAppUIViewMode.Normal)
            return false;
        
        // The path is looked up by the current language, and the default UI language is passed as
        // the fallback key.
        var prefabPath = AppSettings.instance.iap.getFullVersionUriPrefabs.SafeGetByDefKey<MageAppUILang, string>(GlobalSingletonBehaviour<AppState>.instance.currentLang, AppSettings.instance.ui.defaultLang);

        var prefab = Resources.Load(prefabPath) as GameObject;
        
        // A missing resource returns false before any state is changed, so the broadcast reports
        // failure and a later create can try again.
        if (prefab == null)
            return false;

        _gfvUIViewInstance = Instantiate(prefab);
        _gfvUIViewMode = AppSettings.instance.iap.getFullVersionViewMode;
        // Ors the mode into the global flags. ReleaseUIView removes exactly this mode, so the
        // stored value must stay unchanged while the view is open.
        GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= _gfvUIViewMode;
        
        _gfvUIViewInstance.name = prefab.name;
        _senderEvent = sender;

        if (parentUIView)
        {
            // Assigning transform.parent keeps the world position, so the local position and scale
            // are then copied from the prefab to place the view inside its parent.
            _gfvUIViewInstance.transform.parent = parentUIView.transform;
            _gfvUIViewInstance.transform.localPosition = prefab.transform.localPosition;
            _gfvUIViewInstance.transform.localScale = prefab.transform.localScale;
        }

        return true;
    }
	
    void OnCreateUIView(GameObject parentUIView, GameObject sender = null)
    {
        var ok = CreateUIView(parentUIView, sender);
        Messenger.Broadcast<bool>("mg_gfvShowUIView", ok);
    }
    
    bool __isclosing;
    public bool isClosingView
    {
        get { return __isclosing; }
    }
	
    void OnCloseUIView()
    {
        // Stops a second close from scheduling another callback while the delay is running, and
        // ignores closes when no view exists.
        if (__isclosing || _gfvUIViewInstance == null)
            return;

        __isclosing = true;

        var settings = AppSettings.instance.iap;

        StartCoroutine(
            MgCoroutineHelper.WaitThenCallback(
                settings.timeWaitBeforeClose,
                () =>
                {
                    // The after-close event is broadcast only if a mode was actually set, which
                    // ReleaseUIView reports by returning true.
                    if (ReleaseUIView())
                        Messenger.Broadcast("mg_gfvAfterCloseUIView");
                    __isclosing = false;
                }
            )
        );
    }
    
    public bool ReleaseUIView()
    {
        _senderEvent = null;
        // Only the bits of the stored mode are removed, so flags that other callers set remain.
        GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~_gfvUIViewMode;

        // This is true only when a non-Normal mode was stored, as after a successful create. A
        // second call right after returns false.
        bool ret = _gfvUIViewMode != MageAppUIViewMode.Normal ? true : false;
        _gfvUIViewMode = MageAppUIViewMode.Normal;
        
        if (_gfvUIViewInstance != null)
        {
            Destroy(_gfvUIViewInstance);
            _gfvUIViewInstance = null;
        }

        return ret;
    }

    public GameObject senderEvent
    {
        get
        {
            return _senderEvent;
        }
    }

    protected override void DoAwake()
    {
        // The create handler takes the parent view and the sender, in that order, and the sender
        // can later be read through senderEvent.
        Messenger.AddListener<GameObject, GameObject>("mg_gfvCreateUIView", OnCreateUIView);
        Messenger.AddListener("mg_gfvCloseUIView", OnCloseUIView);
    }

    protected override void DoDestroy()
    {
        if (Messenger.eventTable.ContainsKey("mg_gfvCreateUIView")) {
            Messenger.RemoveListener<GameObject, GameObject>("mg_gfvCreateUIView", OnCreateUIView);
        }
        if (Messenger.eventTable.ContainsKey("mg_gfvCloseUIView")) {
            Messenger.RemoveListener("mg_gfvCloseUIView", OnCloseUIView);
        }
    }
}
