/*
 * Scrolls this object's local x position sideways in fixed steps, one step per item, using
 * TouchKit tap, swipe, pan and long-press gestures. A pan drags the strip directly. When the pan
 * ends, a coroutine eases the strip onto the nearest item, shifted by the swipe speed or the drag
 * direction. Taps on left or right colliders move one item, and a tap on a center collider
 * broadcasts its index. A held press scrolls continuously, then settles on an item. The coroutines
 * and gesture handlers coordinate through shared flags (_smoothMoving, _moveItems, _itemMoving,
 * _tapLock, _longTapMoving). Start must run first: it sets the step width and the easing curve and
 * registers the recognizers, and OnDestroy unregisters them.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using FullInspector;

[DisallowMultipleComponent]
public class HScrollProxyWidget : MonoBehaviour
{
    /// <summary>
    /// Values 3 to 6 are absent. Start's switch sends any value that has no case, including those,
    /// to the PowerInOut curve.
    /// </summary>
    [Serializable]
    public enum TypeMoving
    {
        Power = 0,          //Степенная с указанием степени: f(t) = t^n
        PowerInOut = 1,     //Splain n-ой степени
        Sin = 2,            //Синусойда
        CircIn = 7,         //Увеличение скорости
        CircOut = 8,        //Уменьшение скорости
        CircInOut = 9,      //Увеличение и уменьшение скорости
        SineIn = 10,        //Закон движения "SineIn"  f(t)=k[1-sin(1,5*pi+t*pi/2)]
        SineOut = 11,       //Закон движения "SineOut"
        SineInOut = 12,     //Закон движения "SineInOut"
        BackIn = 13,        // Закон движения "BackIn"    f(t)=t^2*((coef+1)*t-coef)
        BackOut = 14,       // Закон движения "BackOut"
        BackInOut = 15      // Закон движения "BackInOut"
    }

    /// <summary>
    /// Holds the easing curve, its shape parameter and the timing used by every animated move.
    /// Start reads the curve type once, so changing it at runtime does not change _Fmoving.
    /// </summary>
    [Serializable]
    public class MovingData : BaseObject
    {
        [InspectorShowIf("isPower")]
        [InspectorTooltip("Степень для законов движения: 'Power'")]
        public float power = 0.5f;

        [InspectorTooltip("Амплитуда для законов движения: 'Sin'")]
        [InspectorShowIf("isSin")]
        public float amplitude = 1.0f;

        [InspectorShowIf("isBack")]
        [InspectorTooltip("Коэффициент для закона движения 'Back'")]
        public float backCoef = 1.5f;

        public TypeMoving type = TypeMoving.CircOut;
        /// <summary>
        /// minTime is the duration of a tap move, the cycle length of a long-press scroll and the
        /// base of the pan-snap duration. stepTime is added once per item moved and once for the
        /// long-press settle.
        /// </summary>
        public float minTime = 0.4f;
        public float maxTime = 0.8f;
        public float stepTime = 0.1f;

        /// <summary>
        /// These private properties are looked up by name by InspectorShowIf, so power, amplitude
        /// and backCoef appear only for the curve types that read them.
        /// </summary>
        private bool isPower
        {
            get { return type == TypeMoving.Power || type == TypeMoving.PowerInOut; }
        }

        private bool isSin
        {
            get { return type == TypeMoving.Sin; }
        }
        private bool isBack
        {
            get { return type == TypeMoving.BackIn || type == TypeMoving.BackOut || type == TypeMoving.BackInOut; }
        }
    }

    /// <summary>
    /// Start gathers the colliders of these objects. DetectDirMove maps a hit on a left collider to
    /// -1 and a hit on a right collider to +1. OnTap reports a hit on a center collider by its
    /// index in the gathered collider list.
    /// </summary>
    [Serializable]
    public class TapData : BaseObject
    {
        public GameObject[] tapLeft;
        public GameObject[] tapCenter;
        public GameObject[] tapRight;
    }

    /// <summary>
    /// Holds world-space bounds per aspect ratio. GetBoundaryFrame turns them into screen
    /// rectangles that limit where the pan, swipe, tap and long-press recognizers react.
    /// </summary>
    [Serializable]
    public class BoundFrameData : BaseObject
    {
        public Dictionary<MageAppAspectRatio, Bounds> toPanFrame;
        public Dictionary<MageAppAspectRatio, Bounds> toTapFrame;
    }

    /// <summary>
    /// Inspector-facing settings. AddRecognizers reads them once, and the movement and gesture
    /// methods read them as they run.
    /// </summary>
    [Serializable]
    public class HScrollSettings : BaseObject
    {
        #region PM parameters

        /// <summary>
        /// The const false and the getter that always returns false feed InspectorShowIf, so the
        /// PlayMaker fields in this region stay hidden in the inspector.
        /// </summary>
        private const bool usingPlayMaker = false;
        private bool sendMoveFinishedEventPM { get { return false; } }

        [InspectorName("PMUsingMultiplyItemsInEventPaterns")]
        [InspectorTooltip("playMakerUsingMultiplyItemsInEventPaterns")]
        [InspectorShowIf("usingPlayMaker")]
        [InspectorOrder(0.1f)]
        public bool playMakerUsingMyltiplyItemsInEventPaterns = true;

        [InspectorOrder(0.2f)]
        [InspectorTooltip("playMakerTapEventPatern")]
        [InspectorName("PMTapEventPatern")]
        [InspectorShowIf("usingPlayMaker")]
        public string playMakerTapEventPatern = "UI_SP_TAP_ACTIVE_OBJECT_";

        [InspectorTooltip("playMakerMoveItemsEventPatern")]
        [InspectorName("PMMoveItemsEventPatern")]
        [InspectorShowIf("usingPlayMaker")]
        [InspectorOrder(0.3f)]
        public string playMakerMoveItemsEventPatern = "UI_SP_MoveItems_";

        [InspectorOrder(0.4f)]
        [InspectorTooltip("playMakerMoveFinishedEvent")]
        [InspectorName("PMMoveFinishedEvent")]
        [InspectorShowIf("sendMoveFinishedEventPM")]
        public string playMakerMoveFinishedEvent = "UI_SP_MoveFinished";
        #endregion

        /// <summary>
        /// When set, each finishing coroutine broadcasts mg_uiSPMoveFinished, provided a listener
        /// is registered in Messenger.eventTable.
        /// </summary>
        [InspectorOrder(0.9f)]
        [InspectorTooltip("Отпралять сообщение, когда движение завершено")]
        public bool sendMoveFinishedEvent;
        #region TouchKit

        [InspectorMargin(18)]
        [InspectorOrder(1)]
        [InspectorTooltip("Тип и параметры анимирования перемещения объектов")]
        [InspectorComment(CommentType.None, "Закон перемещения объектов")]
        public MovingData moving;

        [InspectorOrder(2)]
        [InspectorMargin(18)]
        [InspectorTooltip("Объекты для тапа")]
        [InspectorComment(CommentType.None, "Объекты для тапа")]
        public TapData tapObjects;

        [InspectorComment(CommentType.None, "Области BoundaryFrame для TouchKit")]
        [InspectorOrder(2.5), InspectorMargin(18)]
        public BoundFrameData boundFrameData;

        [InspectorMargin(18)]
        [InspectorComment(CommentType.Info, "Список объектов, коллайдеры которых создают зоны игнорируемые TouchKit")]
        [InspectorOrder(3)]
        [InspectorTooltip("Список объектов, коллайдеры которых создают зоны игнорируемые TouchKit")]
        public GameObject[] tkIgnoreBounds;

        /// <summary>
        /// Serialized but hidden. It is reached only through ItemDistanceByAspect, which guarantees
        /// an AspectOthers entry.
        /// </summary>
        [SerializeField, HideInInspector]
        private Dictionary<MageAppAspectRatio, float> _itemDistanceByAspect;
        /// <summary>
        /// Supplies the value written into the AspectOthers entry when the getter has to add it.
        /// </summary>
        private float _itemDistance;

        /// <summary>
        /// AddRecognizers divides this by ScreenPixelsPerCm and compares the result with the pan's
        /// deltaTranslationCm. A pan longer than that moves one item even without a swipe.
        /// </summary>
        [InspectorMargin(10)]
        [InspectorOrder(4)]
        [InspectorComment(CommentType.Info, "Чувствительность PanTouchKit к короткому толканию для перемещения одного элемента")]
        public float thresholdShortPush = 12f;

        /// <summary>
        /// Scales the signed swipe velocity before it is divided by the item step. The rounded
        /// result is the number of items a pan completion skips.
        /// </summary>
        [InspectorOrder(4.1f)]
        [InspectorComment(CommentType.Info, "Коэф-нт замедления скорости swipe TouchKit")]
        [InspectorMargin(12)]
        public float scaleSwipeVelocity = .5f;

        /// <summary>
        /// A swipe counts only if the pan completes within this many seconds of the swipe being
        /// recognized.
        /// </summary>
        [InspectorComment(CommentType.None, "Макс. время для swipe который будет обрабатыватся")]
        [InspectorOrder(4.2f)]
        public float timeSwipeReaction = .25f;

        /// <summary>
        /// AddRecognizers creates the long-press recognizer only when this is above 0.35 seconds,
        /// so smaller values turn press-and-hold scrolling off.
        /// </summary>
        [InspectorMargin(12)]
        [InspectorOrder(4.3f)]
        [InspectorComment(CommentType.Info, "Время через которое срабатывает LongTap (пролистывание при зажатом контроле)")]
        public float durationLongTap = .5f;

        /// <summary>
        /// Multiplies the per-second scroll distance in AsyncMoveLongTapItems.
        /// </summary>
        [InspectorOrder(4.4f)]
        [InspectorComment(CommentType.None, "Коэф-нт скорости движения при LongTap для TouchKit")]
        public float scaleLongTapVelocity = 2f;

        /// <summary>
        /// Added to the aspect's item distance to give the step. For example, 600 + 40 = 640 units
        /// between item positions.
        /// </summary>
        [InspectorMargin(12)]
        [InspectorComment(CommentType.Warning, "Ширина элемента в ленте scroll")]
        [InspectorOrder(6)]
        public float itemWidth = 600f;

        /// <summary>
        /// Значение для расстояния между элементами в ленте
        /// </summary>
        [InspectorOrder(6.1f)]
        [InspectorTooltip("Расстояние между элементами в ленте")]
        [InspectorComment(CommentType.Info, "Расстояние между элементами в ленте")]
        [InspectorMargin(18)]
        [ShowInInspector]
        public Dictionary<MageAppAspectRatio, float> ItemDistanceByAspect
        {
            get
            {
                // Lazily creates the dictionary and makes sure AspectOthers exists, so Start's
                // fallback lookup on the active aspect always finds a key.
                if (_itemDistanceByAspect == null)
                    _itemDistanceByAspect = new Dictionary<MageAppAspectRatio, float>();
                if (!_itemDistanceByAspect.ContainsKey(MageAppAspectRatio.AspectOthers))
                    _itemDistanceByAspect.Add(MageAppAspectRatio.AspectOthers, _itemDistance);

                return _itemDistanceByAspect;
            }
            set
            {
                _itemDistanceByAspect = value;
            }
        }
        #endregion
    }

    //private
    private const float PI05 = Mathf.PI * 0.5f;

    [TooltipAttribute("Камера для расчетов позиций")]
    public Camera workCamera;

    [HeaderAttribute("Параметры HScroll:")]
    public HScrollProxyWidget.HScrollSettings settings;

    /// <summary>
    /// Read by lockScroll, where the UI-view, dummy-view and breakScroll flags block every gesture.
    /// </summary>
    private AppState _appState;
    /// <summary>
    /// The strip starts at x = 0, which CurrentItemByPos reports as item 0.
    /// </summary>
    private Vector3 _zeroPosition = Vector3.zero;
    private MageAppAspectRatio _activeAspect;

    /// <summary>
    /// The easing curve chosen in Start. _AsyncMove uses it whenever no curve is passed in.
    /// </summary>
    private Func<Vector3, Vector3, float, Vector3> _Fmoving;
    /// <summary>
    /// Raycast length for every tap and ignore-area test. Start adds the camera's far clip plane,
    /// so colliders anywhere in view are reachable.
    /// </summary>
    private float _colliderDistance = 1000f;
    private float _itemDistance;
    /// <summary>
    /// Distance between neighboring item positions. Item n rests at x = n * _itemWFull, and a
    /// pan-snapping, tap or long-press target always lands on such a multiple.
    /// </summary>
    private float _itemWFull;


    /// <summary>
    /// Colliders gathered in Start from settings. A GameObject without a Collider is skipped, so
    /// indices here can differ from the source arrays.
    /// </summary>
    private List<Collider> _tkIgnoreBoundsCollider = new List<Collider>();
    private List<Collider> _tapLeftCollider = new List<Collider>();
    private List<Collider> _tapCenterCollider = new List<Collider>();
    private List<Collider> _tapRightCollider = new List<Collider>();

    /// <summary>
    /// Kept so that RemoveRecognizers can unregister the exact instances from TouchKit.
    /// </summary>
    private TKTapRecognizer _tapRecognizer;
    private TKSwipeRecognizer _swipeRecognizer;
    private TKPanRecognizer _panRecognizer;
    private TKLongPressRecognizer _longPressRecognizer;

    /// <summary>
    /// Set by MoveItems and the long-press settle. Through lockScroll it blocks pan, swipe, tap and
    /// long press until the move ends.
    /// </summary>
    private bool _tapLock;
    /// <summary>
    /// Marks an item move started by MoveItems or a long-press release. While set, MoveItems and a
    /// new long-press scroll return at once.
    /// </summary>
    private bool _moveItems;
    /// <summary>
    /// While an item move runs, taps, long presses and pan completions are ignored.
    /// </summary>
    private bool _itemMoving;
    /// <summary>
    /// Set for any animated move. A pan clears it, and a move run with checkSmooth true stops on
    /// its next frame.
    /// </summary>
    private bool _smoothMoving;
    /// <summary>
    /// True between long-press recognition and completion. AsyncMoveLongTapItems polls it to know
    /// when to settle.
    /// </summary>
    private bool _longTapMoving;

    /// <summary>
    /// Scratch vector for reading, changing and writing back localPosition.
    /// </summary>
    private Vector3 _v_cached;
    private Vector3 __touchLocation = Vector3.zero;
    /// <summary>
    /// Zero-sized bounds that GetBoundaryFrame uses when no configured frame exists. Zero size
    /// turns into a full-screen rectangle.
    /// </summary>
    private Bounds _boundScreen;

    /// <summary>
    /// Returns true when a ray from the screen point hits any collider gathered from
    /// tkIgnoreBounds. The pan handler then skips that drag step. z stays 0 because only x and y
    /// are copied.
    /// </summary>
    private bool TouchInLockArea(Vector2 touchLocation)
    {
        __touchLocation.x = touchLocation.x;
        __touchLocation.y = touchLocation.y;
        RaycastHit hit;
        Ray r = workCamera.ScreenPointToRay(__touchLocation);
        for (int i = 0; i < _tkIgnoreBoundsCollider.Count; i++)
        {
            if (_tkIgnoreBoundsCollider[i].Raycast(r, out hit, _colliderDistance))
                return true;
        }
        return false;
    }

    private void RemoveRecognizers()
    {
        // Each recognizer is unregistered and nulled, so calling this twice, or before
        // AddRecognizers, does nothing extra.
        if (_tapRecognizer != null)
        {
            TouchKit.removeGestureRecognizer(_tapRecognizer);
            _tapRecognizer = null;
        }

        if (_panRecognizer != null)
        {
            TouchKit.removeGestureRecognizer(_panRecognizer);
            _panRecognizer = null;
        }

        if (_swipeRecognizer != null)
        {
            TouchKit.removeGestureRecognizer(_swipeRecognizer);
            _swipeRecognizer = null;
        }

        if (_longPressRecognizer != null)
        {
            TouchKit.removeGestureRecognizer(_longPressRecognizer);
            _longPressRecognizer = null;
        }
    }

    /// <summary>
    /// Takes the active aspect's bounds, then AspectOthers, then the zero-size _boundScreen. Zero
    /// size yields the whole screen. Otherwise the world size is multiplied by pixels per unit and
    /// passed with the screen point of the bounds center.
    /// </summary>
    private TKRect GetBoundaryFrame(Dictionary<MageAppAspectRatio, Bounds> bounds, Vector2 multiplyUnits)
    {
        MageAppAspectRatio cAspect = _activeAspect;
        if (!bounds.ContainsKey(cAspect))
            cAspect = MageAppAspectRatio.AspectOthers;
        Bounds b = !bounds.ContainsKey(cAspect) ? _boundScreen : bounds[cAspect];
        Vector2 v = workCamera.WorldToScreenPoint(b.center);
        // Example: a 1920x1080 screen and a camera with orthographicSize 5 and aspect 16/9 give
        // about 108 pixels per unit on each axis, so bounds 4 by 2 units give a 432 by 216 pixel
        // rect.
        TKRect rect = b.size == Vector3.zero ? 
            (new TKRect(0f, 0f, Screen.width, Screen.height)) : (new TKRect(b.size.x * multiplyUnits.x, b.size.y * multiplyUnits.y, v));
        return rect;
    }

    private void AddRecognizers()
    {
        // Clears any earlier registration first, so calling this again does not stack duplicate
        // recognizers in TouchKit.
        RemoveRecognizers();

        float maxTouchLocation = 1.1f;
        // swipeVelocity and swipeStartTime are captured by the swipe and pan-complete lambdas. The
        // swipe writes them and the pan completion reads and clears them.
        float swipeVelocity = 0f;
        float swipeStartTime = Time.time;
        // Converts TouchKit pixel deltas into local-position units. Used for both pan dragging and
        // swipe speed.
        float velocity = TouchKit.instance.pixelsToUnityUnitsMultiplier.x;
        float pixelIsPerCm = TouchKit.instance.ScreenPixelsPerCm;
        float threshold = settings.thresholdShortPush / pixelIsPerCm;
        // Pixels per world unit horizontally and vertically for an orthographic camera.
        // GetBoundaryFrame uses this to size the frames.
        Vector2 scaledFrameSize = new Vector2(
            Screen.width / (2 * workCamera.orthographicSize * workCamera.aspect),
            Screen.height / (2 * workCamera.orthographicSize)
        );

        BoundFrameData boundaryFrames = settings.boundFrameData;
        _tapRecognizer = new TKTapRecognizer(1f, maxTouchLocation);
        _tapRecognizer.boundaryFrame = GetBoundaryFrame(boundaryFrames.toTapFrame, scaledFrameSize);
        _tapRecognizer.gestureRecognizedEvent += r =>
        {
            // A tap also discards any pending swipe velocity, so a later pan completion will not
            // treat it as a fling.
            swipeVelocity = 0f;
            Vector2 tapv = r.touchLocation();
            OnTap(new Vector3(tapv.x, tapv.y, 0f));
        };

        _swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal, 1f, 1.5f);
        _swipeRecognizer.boundaryFrame = GetBoundaryFrame(boundaryFrames.toPanFrame, scaledFrameSize);
        _swipeRecognizer.gestureRecognizedEvent += r =>
        {
            swipeVelocity = 0f;

            if (lockScroll)
                return;
            
            if (r.state == TKGestureRecognizerState.Recognized)
            {
                // Signed speed in local units. It is made negative for a leftward swipe so it
                // points the same way as the x change.
                swipeVelocity = velocity * r.swipeVelocity * pixelIsPerCm;
                swipeStartTime = Time.time;

                if (r.completedSwipeDirection == TKSwipeDirection.Left)
                    swipeVelocity = -swipeVelocity;
            }
        };

        _panRecognizer = new TKPanRecognizer(.5f);
        _panRecognizer.boundaryFrame = GetBoundaryFrame(boundaryFrames.toPanFrame, scaledFrameSize);
        _panRecognizer.gestureRecognizedEvent += r =>
        {
            if (lockScroll)
                return;

            if (TouchInLockArea(r.touchLocation()))
                return;

            // Dragging cancels an in-progress pan snap: AsyncMoveBetweenPoints sees _smoothMoving
            // false and stops on its next frame.
            _smoothMoving = false;
            _v_cached = transform.localPosition;
            _v_cached.x += velocity * r.deltaTranslation.x;
            transform.localPosition = _v_cached;
        };
        _panRecognizer.gestureCompleteEvent += r =>
        {
            // Every early exit also drops the pending swipe, so a stale swipe cannot affect a
            // later pan.
            if (_itemMoving || _smoothMoving || lockScroll || !gameObject.activeSelf)
            {
                swipeVelocity = 0f;
                return;
            }

            _v_cached = transform.localPosition;
            int dir = 0;

            float time = Time.time - swipeStartTime;

            // Example: swipeVelocity 3000, scaleSwipeVelocity 0.5 and _itemWFull 600 give 1500 /
            // 600 = 2.5. RoundToInt rounds halves to even, so dir is 2.
            if (time <= settings.timeSwipeReaction)
                dir = Mathf.RoundToInt((settings.scaleSwipeVelocity * swipeVelocity) / _itemWFull);
            swipeVelocity = 0;
            // Without a usable swipe, a drag longer than the threshold still moves one item, in
            // the direction of the drag.
            if (dir == 0 && Mathf.Abs(r.deltaTranslationCm) > threshold)
                dir = r.deltaTranslation.x >= 0f ? 1 : -1;

            // Longer moves get more time, in either direction, clamped to [minTime, maxTime].
            float awTime = Mathf.Clamp(settings.moving.minTime + settings.moving.stepTime * Mathf.Abs(dir), settings.moving.minTime, settings.moving.maxTime);

            // Snaps to the nearest item and then steps dir items. Example: x = -1000 and step 600
            // give item -2, and dir 1 gives a target of -600.
            _v_cached.x = (CurrentItemByPos(_v_cached.x) + dir) * _itemWFull;

            // Set before StartCoroutine because AsyncMoveBetweenPoints checks _smoothMoving when
            // it starts and does nothing if the flag is false.
            _smoothMoving = true;
            StartCoroutine(AsyncMoveBetweenPoints(transform.localPosition, _v_cached, awTime));
        };

        if (settings.durationLongTap > .35f)
        {
            _longPressRecognizer = new TKLongPressRecognizer(settings.durationLongTap, maxTouchLocation);
            _longPressRecognizer.boundaryFrame = GetBoundaryFrame(boundaryFrames.toTapFrame, scaledFrameSize);
            _longPressRecognizer.gestureRecognizedEvent += r =>
            {
                // TouchKit can report recognition more than once. The flag makes sure only one
                // long-press scroll starts per press.
                if (_longTapMoving)
                    return;

                _longTapMoving = true;
                Vector2 tapl = r.touchLocation();
                OnLongTap(new Vector3(tapl.x, tapl.y, 0f));
            };

            _longPressRecognizer.gestureCompleteEvent += r =>
            {
                // Releasing the press clears the flag, and the running AsyncMoveLongTapItems then
                // settles on an item.
                _longTapMoving = false;
            };
        }
        else
            _longPressRecognizer = null;

        TouchKit.addGestureRecognizer(_panRecognizer);
        TouchKit.addGestureRecognizer(_swipeRecognizer);
        TouchKit.addGestureRecognizer(_tapRecognizer);
        if (_longPressRecognizer != null)
            TouchKit.addGestureRecognizer(_longPressRecognizer);
    }

    /// <summary>
    /// Rounds the distance from zero to whole steps and restores the sign. Example: x = -1000 and
    /// step 600 give round(1.67) = 2, so the result is -2. Mathf.Round rounds halves to even, so
    /// 1.5 steps becomes 2. Mathf.Sign(0) is 1, so x = 0 gives 0.
    /// </summary>
    public int CurrentItemByPos(float x)
    {
        return (int)Mathf.Round((Mathf.Abs(x) / _itemWFull)) * (int)Mathf.Sign(x);
    }

    private bool lockScroll
    {
        get
        {
            // Any active UI button touch (ButtonWidget.countTouchInProcess > 0) or an inactive
            // GameObject also blocks scrolling.
            return  _tapLock ||
                    _appState.isShowUIView ||
                    _appState.isShowDummyView ||
                    _appState.breakScroll ||
                    ButtonWidget.countTouchInProcess > 0 ||
                    !gameObject.activeSelf;
        }
    }

    //вернем -1, если тап по левому объекту, 1 - если по правому
    private int DetectDirMove(Vector3 mousePos)
    {
        RaycastHit hit;
        // Left colliders are tested first, so a point over both a left and a right collider moves
        // left.
        for (int i = 0; i < _tapLeftCollider.Count; i++)
        {
            if (_tapLeftCollider[i].Raycast(workCamera.ScreenPointToRay(mousePos), out hit, _colliderDistance))
                return -1;
        }

        for (int i = 0; i < _tapRightCollider.Count; i++)
        {
            if (_tapRightCollider[i].Raycast(workCamera.ScreenPointToRay(mousePos), out hit, _colliderDistance))
                return 1;
        }
        return 0;
    }

    public void MoveItems(int countItem, float timeInSecond = 0.5f, int moveType = 0)
    {
        // An animated move, a running item move or a zero count makes the call return without
        // changing anything.
        if (_smoothMoving || _moveItems || countItem == 0 || !gameObject.activeSelf)
            return;

        _tapLock = true;
        _itemMoving = true;

        Vector3 v2;
        v2 = transform.localPosition;

        //moveType: 0 - фиксация по кратному, другое - расчет смещения 
        v2.x = moveType == 0 ? (CurrentItemByPos(v2.x) + countItem) * _itemWFull : v2.x + _itemWFull * countItem;
        _moveItems = true;
        _smoothMoving = true;

        // The broadcast carries the item index before the move and the requested count. It is sent
        // only if a listener is registered.
        if (Messenger.eventTable.ContainsKey("mg_uiSPTapNavItem"))
            Messenger.Broadcast<int, int>("mg_uiSPTapNavItem", CurrentItemByPos(transform.localPosition.x), countItem);

        // AsyncMoveItem runs with checkSmooth false, so a pan cannot interrupt it. It clears all
        // four flags when it finishes.
        StartCoroutine(AsyncMoveItem(transform.localPosition, v2, timeInSecond));
    }

    private void OnLongTap(Vector3 mousePos)
    {
        if (_itemMoving || _smoothMoving || !gameObject.activeSelf)
            return;

        if (lockScroll)
            return;

        // Only left or right colliders start a long-press scroll. A press elsewhere does nothing.
        int result = DetectDirMove(mousePos);

        if (result != 0)
            StartCoroutine(AsyncMoveLongTapItems(result, settings.moving.minTime));
    }

    private void OnTap(Vector3 mousePos)
    {
        if (_itemMoving || _smoothMoving || lockScroll || !gameObject.activeSelf)
            return;

        if (settings.tapObjects.tapCenter == null)
            return;

        RaycastHit hit;
        int i;
        // The index sent is the collider's position in _tapCenterCollider. A center hit ends the
        // tap, so it never moves the strip.
        for (i = 0; i < _tapCenterCollider.Count; i++)
        {
            if (_tapCenterCollider[i].Raycast(workCamera.ScreenPointToRay(mousePos), out hit, _colliderDistance))
            {
                if (Messenger.eventTable.ContainsKey("mg_uiSPTapActiveItem"))
                    Messenger.Broadcast<int, int>("mg_uiSPTapActiveItem", CurrentItemByPos(transform.localPosition.x), i);
                return;
            }
        }

        int dirMove = DetectDirMove(mousePos);

        if (dirMove == 0)
            return;

        // A side tap moves exactly one item, snapped to the grid, over minTime seconds.
        MoveItems(dirMove, settings.moving.minTime, 0);
    }

    private float _Pow(float t)
    {
        // PowerInOut's last step may pass t = 1, giving a t just below 0 here, read as 0.
        return Mathf.Pow(Mathf.Max(t, 0f), settings.moving.power);
    }

    /// <summary>
    /// Example with power 0.5: t = 0.25 gives 0.5, so half the distance is covered in a quarter of
    /// the time.
    /// </summary>
    private Vector3 MovingPow(Vector3 start, Vector3 move, float time)
    {
        return move * (_Pow(time)) + start;
    }

    private Vector3 MovingPowInOut(Vector3 start, Vector3 move, float time)
    {
        // Each half uses the power curve compressed into half the time and mirrored for the second
        // half. Both branches give 0.5 at time 0.5.
        float t = 0.0f;
        if (time < 0.5f)
            t = 0.5f * _Pow(2f * time);
        else
            t = 1f - 0.5f * _Pow(2f * (1f - time));

        return move * t + start;
    }


    private float _Sin(float t)
    {
        // The value is 0 at t = 0 and t = 1 and peaks at t = 0.5 at amplitude times the move.
        return settings.moving.amplitude * Mathf.Sin(t * Mathf.PI);
    }

    private Vector3 MovingSin(Vector3 start, Vector3 move, float time)
    {
        return move * _Sin(time) + start;
    }

    private float _Back(float t)
    {
        float r = settings.moving.backCoef;
        // Example with backCoef 1.5: the lowest point is at t = 0.4, where 0.16 * (2.5 * 0.4 -
        // 1.5) = -0.08, so the curve first pulls back 8 percent of the move before reaching 1 at t
        // = 1.
        return t * t * ((r + 1f) * t - r);
    }

    private Vector3 MovingBackIn(Vector3 start, Vector3 move, float time)
    {
        return move * _Back(time) + start;
    }

    private Vector3 MovingBackOut(Vector3 start, Vector3 move, float time)
    {
        // The mirror of BackIn. It passes the end by 8 percent near t = 0.6 with the default
        // coefficient, which trips _AsyncMove's end check and settles onto the end.
        return move * (1f - _Back(1f - time)) + start;
    }

    private Vector3 MovingBackInOut(Vector3 start, Vector3 move, float time)
    {
        float t = 0.0f;
        if (time < 0.5f)
            t = 0.5f * _Back(2 * time);
        else
            t = 1f - 0.5f * _Back(2 * (1f - time));
        return move * t + start;
    }

    /// <summary>
    /// Acos is defined only up to t = 1, so a larger t reads as 1: easing curves are still sampled
    /// with t up to about 1 + one frame step, and _AsyncMove's end checks guard the overshoot.
    /// </summary>
    private float _Circ(float t)
    {
        // Equals 1 - sqrt(1 - t^2). Example: t = 0.6 gives 1 - 0.8 = 0.2.
        return 1f - Mathf.Sin(Mathf.Acos(Mathf.Min(t, 1f)));
    }

    private Vector3 MovingCircIn(Vector3 start, Vector3 move, float time)
    {
        return move * _Circ(time) + start;
    }

    private Vector3 MovingCircOut(Vector3 start, Vector3 move, float time)
    {
        return move * (1f - _Circ(1f - time)) + start;
    }

    private Vector3 MovingCircInOut(Vector3 start, Vector3 move, float time)
    {
        float t = 0.0f;
        if (time < 0.5f)
            t = 0.5f * _Circ(2 * time);
        else
            t = 1f - 0.5f * _Circ(2 * (1f - time));
        return move * t + start;
    }

    private float _Sine(float t)
    {
        // Equals 1 - cos(t * pi / 2). Example: t = 0.5 gives about 0.293.
        return 1f - Mathf.Sin((1f - t) * PI05);
    }

    private Vector3 MovingSineIn(Vector3 start, Vector3 move, float time)
    {
        return move * _Sine(time) + start;
    }

    private Vector3 MovingSineOut(Vector3 start, Vector3 move, float time)
    {
        return move * (1f - _Sine(1f - time)) + start;
    }

    private Vector3 MovingSineInOut(Vector3 start, Vector3 move, float time)
    {
        float t = 0.0f;
        if (time < 0.5f)
            t = 0.5f * _Sine(2 * time);
        else
            t = 1f - 0.5f * _Sine(2 * (1f - time));
        return move * t + start;
    }

    private Vector3 MovingForLongTap(Vector3 start, Vector3 move, float time)
    {
        // Linear: each frame moves an equal share of the distance.
        return move * time + start;
    }

    private Vector3 MovingForLongTapEnd(Vector3 start, Vector3 move, float time)
    {
        //замедление
        return move * (1f - Mathf.Pow((1 - time), 2)) + start;
    }

    /// <summary>
    /// Every position change made by the coroutines goes through this method.
    /// </summary>
    private void UpdateScrollBox(Vector3 newPosition)
    {
        transform.localPosition = newPosition;
    }
    
    #region Execute async moving

    /// <summary>
    /// Eases from start to end over time seconds, using Fmoving or the stored curve. t advances by
    /// smoothDeltaTime / time each frame, and the do-while makes at least one step. If a sampled
    /// point passes end, the curve is abandoned. The remaining gap is halved once, and that half is
    /// added on each of two frames, which lands exactly on end. With checkSmooth true, clearing
    /// _smoothMoving stops the move where it is, without the final snap.
    /// </summary>
    private IEnumerator _AsyncMove(Vector3 start, Vector3 end, float time, bool checkSmooth = true, Func<Vector3, Vector3, float, Vector3> Fmoving = null)
    {
        UpdateScrollBox(start);
        if (Fmoving == null)
            Fmoving = _Fmoving;

        float t = 0f;
        Vector3 move = end - start;
        float k = 1f / time;

        // end.x below start.x means x is decreasing, so overshoot means going below end.x.
        // Otherwise overshoot means going above it. Equal x uses the second branch.
        bool movingRightActionDir = (end.x - start.x) < 0f;
        if (movingRightActionDir)
		{
		    //Движение по ходу часовой стрелки !!!
            do
            {
                if(checkSmooth)
                {
                    if (!_smoothMoving)
                        yield break;
                }
                t += Time.smoothDeltaTime * k;
                Vector3 v = Fmoving(start, move, t);
                if (v.x < end.x)
                {
                    //местоположение близкое к правой границе - синхронизируем его с требуемой позицией: end дополнительно подвигав объекты
                    Vector3 vadd = 0.5f * (end - transform.localPosition);
                    for (int add = 0; (add < 2) ; add++)
                    {
                        UpdateScrollBox(transform.localPosition + vadd);
                        yield return null;
                        if (checkSmooth && !_smoothMoving)
                            yield break;
                    }
                    break;
                }
                else
                {
                    UpdateScrollBox(v);
                    yield return null;
                }
            }
            while (t < 1f);
		}
		else
		{
            //Движение против часовой !!!
            do
            {
                if (checkSmooth)
                {
                    if (!_smoothMoving)
                        yield break;
                }
                t += Time.smoothDeltaTime * k;
                Vector3 v = Fmoving(start, move, t);
                if (v.x > end.x)
                {
                    //местоположение близкое к левой границе - синхронизируем его с требуемой позицией: end дополнительно подвигав объекты
                    Vector3 vadd = 0.5f * (end - transform.localPosition);
                    for (int add = 0; (add < 2); add++)
                    {
                        UpdateScrollBox(transform.localPosition + vadd);
                        yield return null;
                        if (checkSmooth && !_smoothMoving)
                            yield break;
                    }
                    break;
                }
                else
                {
                    UpdateScrollBox(v);
                    yield return null;
                }
            }
            while (t < 1f);
		}
		// Reached after t passes 1 or after the overshoot settle. It corrects any shortfall left
		// by the last curve sample.
		UpdateScrollBox(end);
    }
    #region Асинхронные корутины

    private IEnumerator AsyncMoveBetweenPoints(Vector3 start, Vector3 end, float time)
    {
        // StartCoroutine runs this synchronously up to its first yield, so the check sees the flag
        // exactly as the caller left it.
        if (_smoothMoving)
        {
            #region Движение объектов
            // Uses checkSmooth true, so a new pan stops this move. When that happens the loop
            // still ends normally, and the finish broadcast below runs as well.
            IEnumerator moving = _AsyncMove(start, end, time);
            while (moving.MoveNext())
                yield return moving.Current;
            #endregion
            _smoothMoving = false;
            #region послать сообщение об окончании

            bool sendMessage = settings.sendMoveFinishedEvent;
            if (sendMessage)
                if (Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
                    Messenger.Broadcast("mg_uiSPMoveFinished");

            #endregion
        }
    }


    private IEnumerator AsyncMoveItem(Vector3 start, Vector3 end, float time)
    {
        if (_smoothMoving)
        {
            _tapLock = true;
            _itemMoving = true;

            #region Движение объектов
            // Runs with checkSmooth false, so item moves ignore _smoothMoving being cleared and
            // always reach their end.
            IEnumerator moving = _AsyncMove(start, end, time, false);
            while (moving.MoveNext())
                yield return moving.Current;
            #endregion
            _tapLock = false;
            _itemMoving = false;
            _moveItems = false;
            _smoothMoving = false;

            #region послать сообщение об окончании

            bool sendMessage = settings.sendMoveFinishedEvent;
            if (sendMessage)
                if (Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
                    Messenger.Broadcast("mg_uiSPMoveFinished");
            #endregion
        }
        else
            _moveItems = false;
    }


    //Долистывание до крайнего положения
    private IEnumerator AsyncMoveLongTapItems(int countItem, float timeInSecond)
    {
        // Only one long-press scroll at a time, and never during another animated move. countItem
        // is the direction, -1 or 1.
        if (
            _smoothMoving ||
            _moveItems ||
            countItem == 0
            )
            yield break;

        Vector3 v2 = transform.localPosition;

        float time = settings.moving.minTime;
        // Units moved per second. Example: multiplier 1, scaleLongTapVelocity 2, step 600 and
        // minTime 0.4 give 2 * 600 / 0.4 = 3000, which is two items per 0.4-second cycle.
        float speed = (TouchKit.instance.pixelsToUnityUnitsMultiplier.x * settings.scaleLongTapVelocity);
        float dist = speed * ((countItem * _itemWFull) / time);
        float timeStep = 1f / time;

        // Starting above 1 makes the first frame broadcast the navigation event and begin a cycle
        // without moving.
        float posStep = 2f;
        while (true)
        {
            // Once the press is released, the strip settles from wherever it is onto the next grid
            // item in the scroll direction, easing out over minTime + stepTime.
            if (!_longTapMoving)
            {
                v2 = transform.localPosition;
                v2.x = _itemWFull * (CurrentItemByPos(v2.x) + (countItem));
                _smoothMoving = true;
                _moveItems = true;

                if (Messenger.eventTable.ContainsKey("mg_uiSPLongTapNavItem"))
                    Messenger.Broadcast<int, int>("mg_uiSPLongTapNavItem", CurrentItemByPos(transform.localPosition.x), countItem);

                StartCoroutine(AsyncLongTapMoveItem(transform.localPosition, v2, time + settings.moving.stepTime, true));
                yield break;
            }

            // posStep counts one cycle of minTime seconds. At the end of each cycle the frame is
            // spent broadcasting instead of moving.
            if (posStep < 1f)
            {
                posStep += Time.smoothDeltaTime * timeStep;
                v2.x += dist * Time.smoothDeltaTime;
                UpdateScrollBox(v2);
            }
            else
            {
                posStep = 0f;
                if (Messenger.eventTable.ContainsKey("mg_uiSPLongTapNavItem"))
                    Messenger.Broadcast<int, int>("mg_uiSPLongTapNavItem", CurrentItemByPos(transform.localPosition.x), countItem);
            }
            yield return null;
        }
    }

    private IEnumerator AsyncLongTapMoveItem(Vector3 start, Vector3 end, float time, bool lastItem = false)
    {
        if (_smoothMoving)
        {
            // The linear curve is used by default. The ease-out curve is used when this is the
            // move that ends a long-press scroll, as AsyncMoveLongTapItems requests.
            Func<Vector3, Vector3, float, Vector3> Fmove = MovingForLongTap;
            if (lastItem)
                Fmove = MovingForLongTapEnd;

            _tapLock = true;
            _itemMoving = true;

            // checkSmooth is false, so a pan cannot cut short the settle.
            IEnumerator moving = _AsyncMove(start, end, time, false, Fmove);
            while (moving.MoveNext())
                yield return moving.Current;

            _tapLock = false;
            _itemMoving = false;
            _moveItems = false;
            _smoothMoving = false;

            #region послать сообщение об окончании
            bool sendMessage = settings.sendMoveFinishedEvent;
            if (sendMessage)
                if (Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
                    Messenger.Broadcast("mg_uiSPMoveFinished");
            #endregion
        }
        else
            _moveItems = false;
    }
    #endregion
    #endregion

    private void Start ()
    {
        //Инициализируем некоторые параметры до старта
        _appState = GlobalSingletonBehaviour<AppState>.instance;
        // The aspect picks both the item distance and the boundary frames. It is read only here,
        // so a later aspect change needs Start or AddRecognizers to run again.
        _activeAspect = _appState.aspect;

        if (workCamera == null)
            workCamera = Camera.main;

        // The base 1000 plus the far plane makes the raycast reach beyond anything the camera can
        // see.
        _colliderDistance += workCamera.farClipPlane;

        if (settings.tkIgnoreBounds == null)
            settings.tkIgnoreBounds = new GameObject[] { };
        // An empty list, or a list whose only entry is null, is replaced by every object tagged
        // TKIgnoreBound.
        if (settings.tkIgnoreBounds.Length < 1)
            settings.tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound");
        else if (settings.tkIgnoreBounds.Length == 1 && settings.tkIgnoreBounds[0] == null)
            settings.tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound");

        Collider c;
        if (settings.tkIgnoreBounds != null)
        {
            for (int i = 0; i < settings.tkIgnoreBounds.Length; i++)
            {
                c = settings.tkIgnoreBounds[i].GetComponent<Collider>();
                if (c != null)
                    _tkIgnoreBoundsCollider.Add(c);
            }
        }

        if (settings.tapObjects.tapLeft != null)
        {
            for (int i = 0; i < settings.tapObjects.tapLeft.Length; i++)
            {
                c = settings.tapObjects.tapLeft[i].GetComponent<Collider>();
                if (c != null)
                    _tapLeftCollider.Add(c);
            }
        }

        if (settings.tapObjects.tapCenter != null)
        {
            for (int i = 0; i < settings.tapObjects.tapCenter.Length; i++)
            {
                c = settings.tapObjects.tapCenter[i].GetComponent<Collider>();
                if (c != null)
                    _tapCenterCollider.Add(c);
            }
        }

        if (settings.tapObjects.tapRight != null)
        {
            for (int i = 0; i < settings.tapObjects.tapRight.Length; i++)
            {
                c = settings.tapObjects.tapRight[i].GetComponent<Collider>();
                if (c != null)
                    _tapRightCollider.Add(c);
            }
        }
        
        _activeAspect = _appState.aspect;
        MageAppAspectRatio cAspect = _activeAspect;
        // Falls back to AspectOthers, which the ItemDistanceByAspect getter always provides.
        if (!settings.ItemDistanceByAspect.ContainsKey(cAspect))
            cAspect = MageAppAspectRatio.AspectOthers;
        _itemDistance = settings.ItemDistanceByAspect[cAspect];
        _itemWFull = settings.itemWidth + _itemDistance;

        // Reset to x = 0, so the strip always starts on item 0 regardless of its scene position.
        transform.localPosition = _zeroPosition;

        switch (settings.moving.type)
        {
            case TypeMoving.Power:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingPow);
                break;
            case TypeMoving.PowerInOut:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingPowInOut);
                break;
            case TypeMoving.Sin:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingSin);
                break;
            case TypeMoving.CircIn:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingCircIn);
                break;
            case TypeMoving.CircOut:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingCircOut);
                break;
            case TypeMoving.CircInOut:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingCircInOut);
                break;
            case TypeMoving.SineIn:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingSineIn);
                break;
            case TypeMoving.SineOut:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingSineOut);
                break;
            case TypeMoving.SineInOut:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingSineInOut);
                break;
            case TypeMoving.BackIn:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingBackIn);
                break;
            case TypeMoving.BackOut:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingBackOut);
                break;
            case TypeMoving.BackInOut:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingBackInOut);
                break;
            default:
                _Fmoving = new Func<Vector3, Vector3, float, Vector3>(MovingPowInOut);
                break;
        }

        // Must exist before AddRecognizers, because GetBoundaryFrame falls back to it.
        _boundScreen = new Bounds(Vector3.zero, Vector3.zero);

        // Called last because the frames need workCamera, _activeAspect and _boundScreen, and the
        // handlers need _itemWFull.
        AddRecognizers();
    }

    private void OnDestroy()
    {
        // TouchKit holds the recognizers globally. Removing them stops their lambdas from calling
        // into this destroyed component.
        RemoveRecognizers();
    }
}
