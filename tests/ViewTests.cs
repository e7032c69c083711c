using UnityEngine;
using Xunit;

/// <summary>Views opened and closed by buttons, behind the parental gate, on a 1024x768 screen (76.8 px a unit).</summary>
public class ViewTests
{
    static void Scene()
    {
        TouchTests.Scene();
        new GameObject("UIContainer");
    }

    static Vector2 At(float x, float y) { return TouchTests.At(x, y); }

    static void Tap(Vector2 at)
    {
        Input.SetTouch(0, at);
        EngineLoop.Frame();
        Input.ReleaseTouch(0);
        EngineLoop.RunSeconds(0.5f);
    }

    /// <summary>Two fingers side by side moved together over ten frames, as a grown-up swipes; the mouse follows them.</summary>
    static void Swipe2(Vector2 from, Vector2 to)
    {
        for (int i = 0; i <= 10; i++)
        {
            Vector2 at = Vector2.Lerp(from, to, i / 10f);
            Input.SetTouch(0, at);
            Input.SetTouch(1, at + new Vector2(60, 0));
            Input.SetMousePosition(at);
            EngineLoop.Frame();
        }
        Input.ReleaseTouch(0);
        Input.ReleaseTouch(1);
        EngineLoop.RunSeconds(0.5f);
    }

    static GameObject Button<T>(float x, float y) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.position = new Vector3(x, y, 0);
        go.AddComponent<BoxCollider>();
        go.AddComponent<T>();
        return go;
    }

    [Fact]
    public void GateRejectsATapAndRollsTheModeBackAndATwoFingerSwipeDownPassesIt()
    {
        Scene();
        var panel = new GameObject("Panel");
        panel.SetActive(false);
        var button = Button<ActiveUIView>(3, -2).GetComponent<ActiveUIView>();
        button.UIView = panel;
        button.modeUIView = MageAppUIViewMode.SettingsView;
        EngineLoop.RunSeconds(0.1f);
        AppState state = AppState.instance;

        Tap(At(3, -2));
        Assert.True(state.isShowParentalGate);
        Assert.NotNull(GameObject.Find("ParentalGateUIView(Clone)"));
        Tap(At(-3, 0));
        Assert.False(state.isShowParentalGate);
        Assert.Null(GameObject.Find("ParentalGateUIView(Clone)"));
        Assert.False(panel.activeSelf);
        Assert.Equal(MageAppUIViewMode.Normal, state.uiViewMode);

        Tap(At(3, -2));
        Swipe2(At(-2, 2), At(-2, -2));
        Assert.False(state.isShowParentalGate);
        Assert.True(panel.activeSelf);
        Assert.Equal(MageAppUIViewMode.SettingsView, state.uiViewMode);
    }
}
