/*
 * Feeds simulated touches and keys through Input, frame by frame, to test buttons, touch effects,
 * finger switching, menu keys, the carousel, sprite widgets and scenario touch commands. Scene
 * resets the engine and adds a camera at z = -10 together with InputMT. At turns world points into
 * screen pixels through Camera.main, so most positions below are world units. Touch presses for
 * one frame, moves, holds and then releases. Many tests first run 0.1 s so the new components
 * finish starting before input arrives.
 */
using System.Collections.Generic;
using Beldero.Utils;
using UnityEngine;
using Xunit;

/// <summary>Taps, drags and keys fed to the engine's Input as the device would, on a 1024x768 screen (76.8 px a unit).</summary>
public class TouchTests
{
    internal static void Scene()
    {
        Engine.Fresh();
        CameraAndInput();
    }

    /// <summary>The main camera and InputMT.</summary>
    internal static void CameraAndInput()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        new GameObject("InputMT").AddComponent<InputMT>();
    }

    /// <summary>
    /// Camera.main must already exist, so Scene or CameraAndInput has to run before any call.
    /// </summary>
    internal static Vector2 At(float x, float y) { return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)); }

    /// <summary>A finger down at from, moved to to over the given frames, held some frames, lifted.</summary>
    internal static void Touch(Vector2 from, Vector2 to, int moves = 0, int held = 0)
    {
        Input.SetTouch(0, from);
        EngineLoop.Frame();
        for (int i = 1; i <= moves + held; i++)
        {
            // The factor is i / moves. Lerp clamps it to 1, so the held frames stay at to. With
            // moves = 0 the float division gives infinity, which also clamps to to.
            Input.SetTouch(0, Vector2.Lerp(from, to, (float)i / moves));
            EngineLoop.Frame();
        }
        Input.ReleaseTouch(0);
        EngineLoop.Frame();
    }

    internal static void Key(KeyCode key)
    {
        // The key is down for exactly one frame, then released, followed by 0.1 s of frames.
        Input.SetKey(key, true);
        EngineLoop.Frame();
        Input.SetKey(key, false);
        EngineLoop.RunSeconds(0.1f);
    }

    internal static GameObject Box(string name, float x, float y, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, 0);
        go.AddComponent<BoxCollider>();
        return go;
    }

    static int[] Counted(GenericButton button)
    {
        // A one-element array lets the handler's increments be read by the caller after Counted
        // returns.
        var taps = new int[1];
        button.Selected += (s, e) => taps[0]++;
        return taps;
    }

    [Fact]
    public void TapOnAButtonWobblesItAndRunsItsActionOnceAndATapBesideItDoesNothing()
    {
        Scene();
        GameObject go = Box("Button", 3, -2);
        int[] taps = Counted(go.AddComponent<GenericButton>());
        EngineLoop.RunSeconds(0.1f);

        // A BoxCollider defaults to one unit, so the button at x = 3 covers 2.5 to 3.5; a tap at x
        // = 1 misses it.
        Touch(At(1, -2), At(1, -2));
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(0, taps[0]);
        Assert.Equal(Vector3.one, go.transform.localScale);

        Touch(At(3, -2), At(3, -2));
        // Right after the tap the button is wobbling and SingleClick has played, but the action is
        // held back until the wobble ends 0.5 s later.
        Assert.NotEqual(go.transform.localScale.x, go.transform.localScale.y);
        Assert.NotNull(Audio.FindSound("SingleClick"));
        Assert.Equal(0, taps[0]);
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(1, taps[0]);
        Assert.Equal(Vector3.one, go.transform.localScale);
    }

    [Fact]
    public void APressModeTapWhileTheScaleWalksBackLeavesTheButtonAtItsRestScale()
    {
        Scene();
        GameObject go = Box("Button", 3, -2);
        ButtonWidget.ButtonWidgetSettings settings = go.AddComponent<GenericButton>().widgetSettings;
        // Press mode with 30 skipped frames and a 1.2 extra scale. The second tap lands 0.5 s
        // after the first, while the scale is still walking back, and the scale must still end at
        // exactly one.
        settings.useMouseDown = true;
        settings.afterTouchSkipFrames = 30;
        settings.touchEffect.extraScale = new Vector3(1.2f, 1.2f, 1f);
        EngineLoop.RunSeconds(0.1f);

        Touch(At(3, -2), At(3, -2));
        EngineLoop.RunSeconds(0.5f);
        Touch(At(3, -2), At(3, -2));
        EngineLoop.RunSeconds(1.5f);
        Assert.Equal(Vector3.one, go.transform.localScale);
    }

    [Fact]
    public void ATouchSoonAfterTheLastKeepsItsOwnTouchEffect()
    {
        Scene();
        var fx = new GameObject("TouchCamera");
        fx.transform.parent = new GameObject("TouchEffectRoot").transform;
        fx.AddComponent<Camera>();
        var sparkle = new GameObject("Sparkle");
        sparkle.SetActive(false);
        fx.AddComponent<TouchEffect>().effectTouch = sparkle;
        EngineLoop.RunSeconds(0.1f);

        Touch(At(2, 1), At(2, 1));
        EngineLoop.RunSeconds(0.2f);
        Input.SetTouch(0, At(0, 2));
        EngineLoop.Frame();
        // The effect of the second touch is the newest child of TouchCamera, and it must survive
        // 0.5 s while the finger is held.
        GameObject effect = fx.transform.GetChild(fx.transform.childCount - 1).gameObject;
        EngineLoop.RunSeconds(0.5f);
        Assert.False(effect == null);
        Input.ReleaseTouch(0);
        EngineLoop.RunSeconds(1f);
    }

    [Fact]
    public void ANewFingerTakesOverOnlyOnAColliderAndTheReleasedButtonIsNotClicked()
    {
        Scene();
        // With OnCollider, finger 1 on empty space at (0, 3) does not take over, but finger 2 on B
        // does. B is clicked on release, while A, taken over, is not.
        InputMT.switchingCondition = InputMT.SwitchingCondition.OnCollider;
        int[] a = Counted(Box("A", -3, 0).AddComponent<GenericButton>());
        int[] b = Counted(Box("B", 3, 0).AddComponent<GenericButton>());
        EngineLoop.RunSeconds(0.1f);

        Input.SetTouch(0, At(-3, 0));
        EngineLoop.Frame();
        Input.SetTouch(1, At(0, 3));
        EngineLoop.Frame();
        Input.SetTouch(2, At(3, 0));
        EngineLoop.RunSeconds(0.1f);
        Input.ReleaseTouch(2);
        EngineLoop.Frame();
        Input.ReleaseTouch(1);
        Input.ReleaseTouch(0);
        EngineLoop.RunSeconds(0.5f);

        Assert.Equal(0, a[0]);
        Assert.Equal(1, b[0]);
    }

    class Answer : BaseSelectedButtonWidget
    {
        public int actions;
        protected override void DoAction() { actions++; }
    }

    [Fact]
    public void SelectedButtonIsTintedWhilePressedAndActsOnlyWhenReleasedOverIt()
    {
        Scene();
        GameObject go = Box("Answer", 0, 0);
        go.AddComponent<Renderer>();
        var answer = go.AddComponent<Answer>();
        Material tint = go.GetComponent<Renderer>().material;
        EngineLoop.RunSeconds(0.1f);

        // Pressing tints the answer with selectingColor. Dragging it off to x = 3 over 5 frames
        // and releasing there restores white without acting.
        Input.SetTouch(0, At(0, 0));
        EngineLoop.Frame();
        Assert.Equal(answer.selectingColor, tint.color);
        Touch(At(0, 0), At(3, 0), 5);
        Assert.Equal(Color.white, tint.color);
        Assert.Equal(0, answer.actions);

        Touch(At(0, 0), At(0, 0));
        Assert.Equal(1, answer.actions);
        Assert.Equal(Color.white, tint.color);
    }

    [Fact]
    public void ArrowKeysMoveTheMenuSelectionAndSubmitPressesTheSelectedButton()
    {
        Scene();
        var menu = new GameObject("Menu");
        GameObject first = Box("A", -3, 0, menu.transform), second = Box("B", 3, 0, menu.transform);
        first.AddComponent<InputMTButton>();
        second.AddComponent<InputMTButton>();
        int[] a = Counted(first.AddComponent<GenericButton>()), b = Counted(second.AddComponent<GenericButton>());
        InputMTMenu nav = menu.AddComponent<InputMTMenu>();
        nav.FistItem = first;
        EngineLoop.RunSeconds(0.1f);

        // The first RightArrow selects FistItem; the second moves to B, and Return presses only B.
        Key(KeyCode.RightArrow);
        Assert.Same(first, nav.Selected);
        Key(KeyCode.RightArrow);
        Assert.Same(second, nav.Selected);
        Key(KeyCode.Return);
        EngineLoop.RunSeconds(0.5f);

        Assert.Equal(0, a[0]);
        Assert.Equal(1, b[0]);
    }

    [Fact]
    public void InUnityTrackingModeTheKeySelectionStaysWhileTheCursorRestsOffTheMenu()
    {
        Scene();
        var menu = new GameObject("Menu");
        GameObject first = Box("A", -3, 0, menu.transform);
        first.AddComponent<InputMTButton>();
        InputMTMenu nav = menu.AddComponent<InputMTMenu>();
        nav.FistItem = first;
        // trackingMode is static, so the finally block puts it back to Last for later tests.
        InputMT.trackingMode = InputMT.TrackingMode.Unity;
        try
        {
            // Past the navigation delay that another test's key may have left.
            EngineLoop.RunSeconds(1f);
            Key(KeyCode.RightArrow);
            Assert.Same(first, nav.Selected);
        }
        finally { InputMT.trackingMode = InputMT.TrackingMode.Last; }
    }

    [Fact]
    public void PanSwipeTapAndLongPressMoveTheCarouselByTheirItems()
    {
        Scene();
        GameObject left = Box("Left", -4, -3), centre = Box("Centre", 0, -3), right = Box("Right", 4, -3);
        var carousel = new GameObject("Carousel").AddComponent<HScrollProxyWidget>();
        carousel.settings = new HScrollProxyWidget.HScrollSettings
        {
            itemWidth = 400,
            moving = new HScrollProxyWidget.MovingData(),
            tapObjects = new HScrollProxyWidget.TapData { tapLeft = new[] { left }, tapCenter = new[] { centre }, tapRight = new[] { right } },
            boundFrameData = new HScrollProxyWidget.BoundFrameData
            {
                toPanFrame = new Dictionary<MageAppAspectRatio, Bounds>(),
                toTapFrame = new Dictionary<MageAppAspectRatio, Bounds>(),
            },
        };
        var tappedItems = new List<int>();
        Callback<int, int> onCentre = (item, index) => tappedItems.Add(item);
        Messenger.AddListener("mg_uiSPTapActiveItem", onCentre);
        try
        {
            EngineLoop.RunSeconds(0.1f);

            // A slow pan: the strip follows the finger 100 px, then snaps one item on.
            Input.SetTouch(0, new Vector2(300, 600));
            EngineLoop.Frame();
            for (int i = 1; i <= 40; i++) { Input.SetTouch(0, new Vector2(300 + 2.5f * i, 600)); EngineLoop.Frame(); }
            Assert.Equal(100f, carousel.transform.localPosition.x, 2);
            Input.ReleaseTouch(0);
            EngineLoop.RunSeconds(1f);
            Assert.Equal(400f, carousel.transform.localPosition.x);

            // A swipe left of 100 px in two frames (3000 px/s): half that speed over 400 px an item is 3.75, so 4 items.
            Touch(new Vector2(600, 600), new Vector2(500, 600), 2);
            EngineLoop.RunSeconds(1f);
            // Four items left from 400: 400 - 4 * 400 = -1200.
            Assert.Equal(-1200f, carousel.transform.localPosition.x);

            Touch(At(4, -3), At(4, -3));
            EngineLoop.RunSeconds(1f);
            // A tap on the right object moves one item: -1200 + 400 = -800.
            Assert.Equal(-800f, carousel.transform.localPosition.x);

            Touch(At(0, -3), At(0, -3));
            EngineLoop.RunSeconds(1f);
            // A tap on the centre does not scroll. It messages the active item, -800 / 400 = -2.
            Assert.Equal(new[] { -2 }, tappedItems);
            Assert.Equal(-800f, carousel.transform.localPosition.x);

            // A long press on the right: after 0.5 s it scrolls 2000 units/s while held (0.7 s, less a pause
            // of a frame), then snaps one item past the nearest: -800 + 1367 is item 1, so item 2.
            Touch(At(4, -3), At(4, -3), 0, 72);
            EngineLoop.RunSeconds(1f);
            // 800 is item 2, one past item 1 as traced above.
            Assert.Equal(800f, carousel.transform.localPosition.x);

            AppState.instance.breakScroll = true;
            // With breakScroll set, a 300 px pan leaves the strip where it was.
            Touch(new Vector2(300, 600), new Vector2(600, 600), 10);
            EngineLoop.RunSeconds(1f);
            Assert.Equal(800f, carousel.transform.localPosition.x);
        }
        finally { Messenger.RemoveListener("mg_uiSPTapActiveItem", onCentre); }
    }

    [Fact]
    public void ACircInMoveWhoseLastStepPassesItsEndNeverPutsTheCarouselAtNaN()
    {
        Scene();
        var carousel = new GameObject("Carousel").AddComponent<HScrollProxyWidget>();
        carousel.settings = new HScrollProxyWidget.HScrollSettings
        {
            itemWidth = 400,
            moving = new HScrollProxyWidget.MovingData { type = HScrollProxyWidget.TypeMoving.CircIn },
            tapObjects = new HScrollProxyWidget.TapData(),
            boundFrameData = new HScrollProxyWidget.BoundFrameData
            {
                toPanFrame = new Dictionary<MageAppAspectRatio, Bounds>(),
                toTapFrame = new Dictionary<MageAppAspectRatio, Bounds>(),
            },
        };
        EngineLoop.RunSeconds(0.1f);

        // A one-item CircIn move over 0.45 s must give no NaN in any of the 40 frames and end at
        // 400.
        carousel.MoveItems(1, 0.45f);
        var xs = new List<float>();
        for (int i = 0; i < 40; i++) { EngineLoop.Frame(); xs.Add(carousel.transform.localPosition.x); }
        Assert.DoesNotContain(xs, float.IsNaN);
        Assert.Equal(400f, xs[39]);
    }

    [Fact]
    public void SpriteWidgetIsPressedWhereItIsOpaqueItsWobbleRespectsLockAndASwirlEndsOnce()
    {
        Scene();
        var gui = new GameObject("GUI").AddComponent<SpriteGUIController>();
        var texture = new Texture2D(100, 100);
        // The right half of the texture is opaque white. At the default 100 px per unit the sprite
        // is one unit wide, so x = -0.25 hits pixel 25 and x = 0.25 hits pixel 75.
        for (int x = 50; x < 100; x++) for (int y = 0; y < 100; y++) texture.SetPixel(x, y, Color.white);
        var pencil = new GameObject("pencil:color=255,0,0");
        pencil.transform.parent = gui.transform;
        pencil.AddComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        pencil.AddComponent<SpriteGUIWidget>().CollisionMode = SpriteGUIWidget.CollisionModes.Alpha;
        var wobble = pencil.AddComponent<WidgetWobbleReaction>();
        var swirl = pencil.AddComponent<WidgetSwirlReaction>();
        swirl.touchEffect.speed = 720f;
        EngineLoop.RunSeconds(0.1f);

        Input.SetTouch(0, At(-0.25f, 0));
        EngineLoop.Frame();
        Assert.Null(gui.WidgetUnderMouse);
        Input.ReleaseTouch(0);
        EngineLoop.Frame();

        Input.SetTouch(0, At(0.25f, 0));
        EngineLoop.Frame();
        Assert.Same(pencil, gui.WidgetUnderMouse.gameObject);
        // The mouse emulator reports the left button down on the frame of the press.
        Assert.True(MonoBehaviourSingleton<MouseEmulator>.Instance.GetButtonDown(MouseButton.Left));
        Assert.NotEqual(pencil.transform.localScale.x, pencil.transform.localScale.y);
        Input.ReleaseTouch(0);
        int ends = 0;
        // Over 60 frames ReactionEnded is true exactly once. The swirl leaves the sprite rotated,
        // while the wobble returns the scale to one.
        for (int i = 0; i < 60; i++) { EngineLoop.Frame(); if (swirl.ReactionEnded) ends++; }
        Assert.Equal(1, ends);
        Assert.False(swirl.IsReacting);
        Assert.NotEqual(0f, pencil.transform.localEulerAngles.z);
        Assert.Equal(Vector3.one, pencil.transform.localScale);

        pencil.transform.localEulerAngles = Vector3.zero;
        wobble.Locked = true;
        // A locked wobble keeps the scale at one, yet the swirl still reacts to the tap.
        Touch(At(0.25f, 0), At(0.25f, 0));
        Assert.Equal(Vector3.one, pencil.transform.localScale);
        Assert.True(swirl.IsReacting);
    }

    static GameObject SpriteAt(string name, float x, float y, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, 0);
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        return go;
    }

    [Fact]
    public void TouchSetsItsVariableOnlyOnTheFrameTheObjectIsPressed()
    {
        Scene();
        GameObject sun = SpriteAt("Sun", 2, 0);
        // nested -1 repeats the touch command every frame. hit is true only on the frame the press
        // begins, not while it is held or when pressing elsewhere.
        Scenario.Play("nested -1\n  touch var=hit @Sun", sun);
        EngineLoop.RunSeconds(0.1f);

        var seen = new List<bool>();
        Input.SetTouch(0, At(2, 0));
        for (int i = 0; i < 3; i++) { EngineLoop.Frame(); seen.Add(ScenarioPlayer.GetBoolVar("hit", false, true)); }
        Input.ReleaseTouch(0);
        EngineLoop.Frame();
        Input.SetTouch(0, At(0, 0));
        EngineLoop.Frame();
        seen.Add(ScenarioPlayer.GetBoolVar("hit", false, true));

        Assert.Equal(new[] { true, false, false, false }, seen);
    }

    [Fact]
    public void PressbtnPressesASpriteWidgetAndSetmousebtnReleasesTheEmulatedButton()
    {
        Scene();
        var gui = new GameObject("GUI").AddComponent<SpriteGUIController>();
        GameObject pencil = SpriteAt("pencil", 3, 3, gui.transform);
        pencil.AddComponent<SpriteGUIWidget>();
        pencil.AddComponent<WidgetWobbleReaction>();
        MouseEmulator mouse = MonoBehaviourSingleton<MouseEmulator>.Instance;
        // pressbtn presses the widget as a touch would: it wobbles and the emulator counts it as
        // user input.
        Scenario.Play("wait 0.1\npressbtn @pencil", pencil);
        EngineLoop.RunSeconds(0.2f);
        Assert.NotEqual(pencil.transform.localScale.x, pencil.transform.localScale.y);
        Assert.True(mouse.UserInput);

        Input.SetTouch(0, At(-3, -3));
        EngineLoop.Frame();
        Assert.True(mouse.GetButtonDown(MouseButton.Left));
        // setmousebtn 0 0 clears the emulated button for one frame. The still-held touch sets it
        // down again on the frame after.
        Scenario.Play("setmousebtn 0 0");
        EngineLoop.Frame();
        Assert.False(mouse.GetButtonDown(MouseButton.Left));
        EngineLoop.Frame();
        Assert.True(mouse.GetButtonDown(MouseButton.Left));
    }
}
