// Stand-in for the TouchKit gesture library: recognizers of taps, pans, swipes and long presses, fed each
// frame with the engine's touches (Input.touches), and the screen scales the game reads (pixels per cm,
// world units per pixel). TKGestureRecognizerState and TKSwipeDirection are the game's own (src/).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>A screen rectangle in pixels, from the bottom left.</summary>
public struct TKRect
{
    public float x, y, width, height;

    public TKRect(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    public TKRect(float width, float height, Vector2 center) : this(center.x - width / 2f, center.y - height / 2f, width, height) { }

    public bool contains(Vector2 point) { return point.x >= x && point.x <= x + width && point.y >= y && point.y <= y + height; }
}

public abstract class TKAbstractGestureRecognizer
{
    public bool enabled = true;
    /// <summary>When set, only touches that begin inside it are followed.</summary>
    public TKRect? boundaryFrame;
    public TKGestureRecognizerState state;

    /// <summary>The touches followed, as of this frame.</summary>
    protected readonly List<Touch> touches = new List<Touch>();
    protected float startTime;
    protected Vector2 startLocation;

    /// <summary>Where the followed touches are (their average).</summary>
    public Vector2 touchLocation()
    {
        if (touches.Count == 0) return Vector2.zero;
        Vector2 sum = Vector2.zero;
        foreach (Touch t in touches) sum += t.position;
        return sum / touches.Count;
    }

    protected virtual bool followsMany { get { return false; } }

    protected static float Cm(Vector2 pixels) { return pixels.magnitude / TouchKit.instance.ScreenPixelsPerCm; }

    /// <summary>One frame: follows the touches that began in the frame, moves on with the ones followed, then drops the ended ones.</summary>
    internal void Process(Touch[] frameTouches)
    {
        touches.RemoveAll(t => !frameTouches.Any(f => f.fingerId == t.fingerId));
        foreach (Touch f in frameTouches)
        {
            int i = touches.FindIndex(t => t.fingerId == f.fingerId);
            if (i >= 0) touches[i] = f;
            else if (f.phase == TouchPhase.Began && (followsMany || touches.Count == 0) && (boundaryFrame == null || boundaryFrame.Value.contains(f.position)))
            {
                if (touches.Count == 0) { startTime = Time.time; startLocation = f.position; }
                touches.Add(f);
            }
        }
        if (touches.Count == 0) return;
        Step();
        touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
        if (touches.Count == 0) state = TKGestureRecognizerState.Possible;
    }

    /// <summary>Reads this frame's followed touches and recognizes (or fails) the gesture.</summary>
    protected abstract void Step();

    protected static bool Ended(Touch t) { return t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled; }
}

/// <summary>A touch lifted within maxDuration seconds, having moved no more than maxDeltaCm.</summary>
public class TKTapRecognizer : TKAbstractGestureRecognizer
{
    readonly float _maxDuration, _maxDeltaCm;

    public event Action<TKTapRecognizer> gestureRecognizedEvent;

    public TKTapRecognizer(float maxDurationForTapConsideration, float maxDeltaMovementForTapConsideration)
    {
        _maxDuration = maxDurationForTapConsideration;
        _maxDeltaCm = maxDeltaMovementForTapConsideration;
    }

    protected override void Step()
    {
        Touch t = touches[0];
        if (t.phase == TouchPhase.Began) state = TKGestureRecognizerState.Began;
        if (state == TKGestureRecognizerState.Began && (Cm(t.position - startLocation) > _maxDeltaCm || Time.time - startTime > _maxDuration))
            state = TKGestureRecognizerState.FailedOrEnded;
        if (Ended(t) && state == TKGestureRecognizerState.Began)
        {
            state = TKGestureRecognizerState.Recognized;
            if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
        }
    }
}

/// <summary>
/// Touches (at least minimumNumberOfTouches) moved minPanDistanceCm from where they were: recognized then
/// and on every later move, with the move since the last event; complete when the touches are lifted.
/// </summary>
public class TKPanRecognizer : TKAbstractGestureRecognizer
{
    readonly float _minPanDistanceCm;
    Vector2 _panStart, _last;

    public int minimumNumberOfTouches = 1;
    /// <summary>The move since the last event, in pixels (on the first event, since the pan's start).</summary>
    public Vector2 deltaTranslation;
    /// <summary>How far the pan has gone from its start, in cm.</summary>
    public float deltaTranslationCm;

    public event Action<TKPanRecognizer> gestureRecognizedEvent;
    public event Action<TKPanRecognizer> gestureCompleteEvent;

    public TKPanRecognizer(float minPanDistanceCm) { _minPanDistanceCm = minPanDistanceCm; }

    protected override bool followsMany { get { return true; } }

    protected override void Step()
    {
        if (touches.Count(t => !Ended(t)) < minimumNumberOfTouches)
        {
            if (state == TKGestureRecognizerState.RecognizedAndStillRecognizing)
            {
                state = TKGestureRecognizerState.FailedOrEnded;
                if (gestureCompleteEvent != null) gestureCompleteEvent(this);
            }
            else if (state == TKGestureRecognizerState.Began) state = TKGestureRecognizerState.Possible;
            return;
        }
        Vector2 location = touchLocation();
        if (state == TKGestureRecognizerState.Possible)
        {
            state = TKGestureRecognizerState.Began;
            _panStart = _last = location;
        }
        bool starts = state == TKGestureRecognizerState.Began && Cm(location - _panStart) >= _minPanDistanceCm;
        if (!starts && (state != TKGestureRecognizerState.RecognizedAndStillRecognizing || location == _last)) return;
        state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
        deltaTranslation = location - _last;
        deltaTranslationCm = Cm(location - _panStart);
        _last = location;
        if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
    }
}

/// <summary>A touch moved minimumDistanceCm within timeToSwipe seconds, mostly along one of the directions asked for.</summary>
public class TKSwipeRecognizer : TKAbstractGestureRecognizer
{
    readonly TKSwipeDirection _directions;
    readonly float _minimumDistanceCm, _timeToSwipe;

    /// <summary>The swipe's speed in cm per second.</summary>
    public float swipeVelocity;
    public TKSwipeDirection completedSwipeDirection;

    public event Action<TKSwipeRecognizer> gestureRecognizedEvent;

    public TKSwipeRecognizer(TKSwipeDirection swipesToDetect, float minimumDistanceCm, float timeToSwipe)
    {
        _directions = swipesToDetect;
        _minimumDistanceCm = minimumDistanceCm;
        _timeToSwipe = timeToSwipe;
    }

    protected override void Step()
    {
        Touch t = touches[0];
        if (t.phase == TouchPhase.Began) { state = TKGestureRecognizerState.Began; return; }
        if (state != TKGestureRecognizerState.Began) return;
        float elapsed = Time.time - startTime;
        Vector2 d = t.position - startLocation;
        if (elapsed > _timeToSwipe) state = TKGestureRecognizerState.FailedOrEnded;
        if (state != TKGestureRecognizerState.Began || Cm(d) < _minimumDistanceCm) return;
        TKSwipeDirection direction = Mathf.Abs(d.x) >= Mathf.Abs(d.y)
            ? (d.x > 0 ? TKSwipeDirection.Right : TKSwipeDirection.Left)
            : (d.y > 0 ? TKSwipeDirection.Up : TKSwipeDirection.Down);
        if ((direction & _directions) == 0) { state = TKGestureRecognizerState.FailedOrEnded; return; }
        completedSwipeDirection = direction;
        swipeVelocity = Cm(d) / elapsed;
        state = TKGestureRecognizerState.Recognized;
        if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
    }
}

/// <summary>A touch held minimumPressDuration seconds within allowableMovementCm: recognized once, complete when lifted or moved away.</summary>
public class TKLongPressRecognizer : TKAbstractGestureRecognizer
{
    readonly float _minimumPressDuration, _allowableMovementCm;

    public event Action<TKLongPressRecognizer> gestureRecognizedEvent;
    public event Action<TKLongPressRecognizer> gestureCompleteEvent;

    public TKLongPressRecognizer(float minimumPressDuration, float allowableMovementCm)
    {
        _minimumPressDuration = minimumPressDuration;
        _allowableMovementCm = allowableMovementCm;
    }

    protected override void Step()
    {
        Touch t = touches[0];
        if (t.phase == TouchPhase.Began) state = TKGestureRecognizerState.Began;
        bool held = state == TKGestureRecognizerState.RecognizedAndStillRecognizing;
        if (Ended(t) || Cm(t.position - startLocation) > _allowableMovementCm)
        {
            state = TKGestureRecognizerState.FailedOrEnded;
            if (held && gestureCompleteEvent != null) gestureCompleteEvent(this);
        }
        else if (state == TKGestureRecognizerState.Began && Time.time - startTime >= _minimumPressDuration)
        {
            state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
            if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
        }
    }
}

/// <summary>Runs the recognizers added to it over each frame's touches.</summary>
public class TouchKit : MonoBehaviour
{
    static TouchKit _instance;
    readonly List<TKAbstractGestureRecognizer> _recognizers = new List<TKAbstractGestureRecognizer>();

    /// <summary>World units per screen pixel that the app works in (one unit per pixel unless it sets another).</summary>
    public Vector2 pixelsToUnityUnitsMultiplier = Vector2.one;

    public float ScreenPixelsPerCm { get { return Screen.dpi / 2.54f; } }

    /// <summary>The one TouchKit, made (and kept across scenes) on first use.</summary>
    public static TouchKit instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("TouchKit");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TouchKit>();
            }
            return _instance;
        }
    }

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer) { instance._recognizers.Add(recognizer); }

    public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        if (_instance != null) _instance._recognizers.Remove(recognizer);
    }

    /// <summary>Turns every recognizer added so far on or off.</summary>
    public static void enabledGestureRecognizers(bool enabled)
    {
        foreach (TKAbstractGestureRecognizer r in instance._recognizers) r.enabled = enabled;
    }

    void Update()
    {
        Touch[] touches = Input.touches;
        foreach (TKAbstractGestureRecognizer r in _recognizers.ToList())
            if (r.enabled && _recognizers.Contains(r)) r.Process(touches);
    }
}
