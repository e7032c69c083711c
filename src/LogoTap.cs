/*
 * Asks the first SceneFader found to load levelToLoad, either when the object is tapped or when
 * the scenario's end message arrives. Taps are ignored for two seconds after Start and after the
 * first accepted tap.
 */
using UnityEngine;

public class LogoTap : MonoBehaviour
{
    public int levelToLoad;
    
    bool __lockTap = true;
    bool __lockProcess = false;
    InputMT _mt;

    void DoTap()
    {
        // __lockTap is cleared by the two-second callback in Start; __lockProcess is set once, so
        // a second tap does nothing even when no fader was found.
        if (__lockTap) return;
        if (__lockProcess) return;
        __lockProcess = true;

        var fader = Beldero.Utils.SceneObjects.FirstComponent<SceneFader>(true, true);
        if (fader != null)
        {
            fader.LoadScene(levelToLoad);
        }
    }

    void OnEndScenario()
    {
        DoTap();
    }

    void Awake()
    {
        var col = GetComponent<BoxCollider>();
        if (col)
            col.enabled = true;
    }

    void Start()
    {
        Application.targetFrameRate = 60;

        AppState current = GlobalSingletonBehaviour<AppState>.instance;
        _mt = Beldero.Utils.MonoBehaviourSingleton<InputMT>.Instance;

        Messenger.AddListener(ScenarioStages.Stage_End.EventName, OnEndScenario);

        StartCoroutine(MgCoroutineHelper.WaitThenCallback(2.0f, delegate ()
        {
            __lockTap = false;
        }));
    }

    void OnMouseDownMT()
    {
        // Refreshes the cached InputMT when it is destroyed or no longer the current singleton.
        if (!_mt || _mt != Beldero.Utils.MonoBehaviourSingleton<InputMT>.Instance)
        {
            _mt = Beldero.Utils.MonoBehaviourSingleton<InputMT>.Instance;
        }

        DoTap();
    }

    void OnDestroy()
    {
        // Removes the listener only when Messenger's table still has an entry for the end event.
        if (Messenger.eventTable.ContainsKey(ScenarioStages.Stage_End.EventName))
        {
            Messenger.RemoveListener(ScenarioStages.Stage_End.EventName, OnEndScenario);
        }
    }
}
