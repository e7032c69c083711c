using UnityEngine;

/// <summary>
/// The scenes Unity would load from the build, each built in code with just the objects and components
/// the game's code finds by name or reads from its fields.
/// </summary>
static class Scenes
{
    public const int Logo = 0;
    public const int Main = 2;

    public static void Register()
    {
        EngineLoop.RegisterScene(Logo, "Logo", BuildLogo);
        EngineLoop.RegisterScene(Main, "Main", BuildMain);
    }

    static Camera MainCamera()
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        return go.AddComponent<Camera>();
    }

    /// <summary>The splash: LoadScene waits for the intro animation, then opens the main scene.</summary>
    static void BuildLogo()
    {
        MainCamera();
        var logo = new GameObject("Logo");
        var anim = logo.AddComponent<Animation>();
        anim.clip = new AnimationClip { name = "Intro", length = 2f };
        logo.AddComponent<LoadScene>();
    }

    /// <summary>Where the main scene's button is: screen point (742, 230) on the 1024x768 screen.</summary>
    public static readonly Vector3 ButtonPosition = new Vector3(3f, -2f, 0f);

    static void BuildMain()
    {
        MainCamera();
        AppState appState = AppState.instance;
        Debug.Log("Main scene: language " + appState.currentLangStr + ", view mode " + appState.uiViewMode);
        new GameObject("InputMT").AddComponent<InputMT>();

        var button = new GameObject("Button");
        button.transform.position = ButtonPosition;
        button.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
        button.AddComponent<GenericButton>().Selected += (sender, e) => Debug.Log("Main scene: button tapped");
    }
}
