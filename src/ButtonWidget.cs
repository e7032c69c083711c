/*
 * Base touchable widget. Mouse callbacks lead to Touch, which checks guards, plays a click and
 * then either calls DoTouch at once or starts a wobble on the widget's scale. LateUpdate drives
 * that wobble through ReactionEffect, which calls DoTouch at its end unless asyncTouch already
 * scheduled it, then marks the touch complete. LateUpdate then walks the scale back to rest over
 * afterTouchSkipFrames frames. A static counter shared by every instance tracks touches in
 * progress, and ignoreMultiTouch rejects a tap while it is above zero. Subclasses hook in through
 * DoAwake, DoStart, DoBreakTouch, DoTouch and DoDestroy.
 */
using System;
using UnityEngine;
using FullInspector;
using Mage.Effects;


public class ButtonWidget : BaseBehavior
{
    [Serializable]
    public class ButtonWidgetSettings
    {
        [InspectorOrder(1)]
        public GameObject widget;
        
        [InspectorOrder(1.1)]
        public bool parentalGate = true;
        
        [InspectorOrder(1.2)]
        public bool isAudioEffect = true;
        
        [InspectorOrder(1.3)]
        public bool useMouseDown;
        
        [NonSerialized]
        [HideInInspector]
        public Collider widgetCollider;
        
        [InspectorOrder(1.4)]
        [ShowInInspector]
        public bool canExecute
        {
            // Also enables or disables the collider found in Awake, so a disabled widget stops
            // receiving mouse events; before Awake only the flag changes.
            set
            {
                _canExecute = value;
                if(widgetCollider != null)
                    widgetCollider.enabled = value;
            }
            get {return _canExecute;}
                
        }
    
        [InspectorHidePrimary]
        [SerializeField]
        protected bool _canExecute = true;
        
        [InspectorOrder(1.5)]
        [InspectorMargin(8)]
        [InspectorComment("Wobble effect при нажатии")]
        public bool isTouchEffect = true;        
        
        [InspectorOrder(1.6)]
        [InspectorShowIf("isTouchEffect")]
        public TouchEffectParameters touchEffect = null;
        
        [InspectorOrder(2)]
        [InspectorComment(CommentType.None, "Дополнительные параметры синхронизации touch")]
        [InspectorMargin(12)]
        public bool showAdvncedMode;
        
        [InspectorOrder(2.1)]
        [InspectorShowIf("showAdvncedMode")]
        public int afterTouchSkipFrames = 0;
        
        [InspectorOrder(2.2)]
        [InspectorShowIf("showAdvncedMode")]
        public bool ignoreMultiTouch = true;

        [InspectorOrder(2.3)]
        [InspectorShowIf("showAdvncedMode")]
        public bool asyncTouch = false;
        
        [InspectorOrder(2.35)]
        [InspectorShowIf("showAdvncedMode")]
        public int asyncFrameRunTouch = 2;
    }
    
    
    protected const bool usingPlayMaker = false;
    protected const bool isNoAndroid = false;
    /// <summary>
    /// Shared by all instances; every decrement below is clamped at zero.
    /// </summary>
    protected static int __countTouchInProcess;

    [InspectorHeader("Настройки поведения Widget")]
    [InspectorMargin(18)]
    [InspectorOrder(10)] [InspectorCategory("Widget")]
    public ButtonWidgetSettings widgetSettings;
    
    protected bool _isWidgetTouch;
    protected bool _isWidgetTouchComplete = true;
    protected int _countFrame;
    private Vector3 _initialScale = Vector3.one;
    private Vector3 _selectedScale = Vector3.one;
    private Vector3 _deltaScale = Vector3.zero;
    private bool _isReaction;
    private float _startTime;
    private bool _isLeaveMouse;

    
    
    public static void    ResetTouchInProcess() { __countTouchInProcess = 0; }
    public static int     countTouchInProcess {get { return __countTouchInProcess; } }
    public bool isWidgetTouch { get{ return _isWidgetTouch; } }
    public bool isWidgetTouchComplete { get{ return _isWidgetTouchComplete; } }
    
    
    
    
    public void                 RefreshWidgetScale()
    {
        if(widgetSettings.touchEffect == null)
            widgetSettings.touchEffect = new TouchEffectParameters();
        // An all-zero initialScale in the settings means "use the widget's current local scale" as
        // the rest scale.
        _initialScale = widgetSettings.touchEffect.initialScale == Vector3.zero ? 
            widgetSettings.widget.transform.localScale :
            widgetSettings.touchEffect.initialScale;
        _selectedScale = _initialScale;
        _deltaScale = Vector3.zero;
    }
    
    
    public void                 UpdateWidgetScale(Vector3 widgetLocalScale)
    {
        widgetSettings.widget.transform.localScale = widgetLocalScale;
        RefreshWidgetScale();
    }


    public void                 UpdateWidgetScale(Vector3 widgetLocalScale, Vector3 effectInitialScale)
    {
        widgetSettings.widget.transform.localScale = widgetLocalScale;
        widgetSettings.touchEffect.initialScale = effectInitialScale;
        RefreshWidgetScale();
    }
    
    
    protected virtual void       DoAwake()
    {}
    
    protected virtual void       DoStart()
    {}
    
    protected virtual bool       DoBreakTouch()
    {
        return !widgetSettings.canExecute;
    }
    
    
    protected virtual void       DoTouch()
    {
       
    }
    
  
    protected virtual void       DoDestroy()
    {}
    
    
    protected void              Touch()
    {
        // The counter is global, so with ignoreMultiTouch a tap is rejected while any widget, this
        // one included, has a touch in progress.
        if(widgetSettings.ignoreMultiTouch && countTouchInProcess > 0)
            return;
        
        // Rejects a new tap while this widget's own wobble is still running.
        if(isWidgetTouch && !isWidgetTouchComplete)
            return;
        
        if(DoBreakTouch())
            return;
        
        // проигрываем короткий звук
        if(widgetSettings.isAudioEffect)
            MgAudioHelper.Click();
        
        // A tap while the scale still walks back after the last one starts from the rest scale,
        // so the capture below does not keep the mid-walk scale.
        if(_isWidgetTouch && widgetSettings.widget)
            widgetSettings.widget.transform.localScale = _initialScale;
        _isWidgetTouch = true;
        _isWidgetTouchComplete = false;
        ++__countTouchInProcess;
        
        if(widgetSettings.isTouchEffect)
        {
            // The rest scale is captured again on each tap; the wobble and the walk-back are both
            // computed from it.
            _initialScale = widgetSettings.widget.transform.localScale;
            _startTime = Time.time;
            _isReaction = true;
            
            // asyncTouch runs DoTouch alongside the wobble, at once or through
            // MgCoroutineHelper.WaitThenCallback with asyncFrameRunTouch; ReactionEffect then
            // skips its own DoTouch call. Without isTouchEffect this setting has no effect.
            if(widgetSettings.asyncTouch) 
            {
                if(widgetSettings.asyncFrameRunTouch <= 0)
                    DoTouch();
                else StartCoroutine(MgCoroutineHelper.WaitThenCallback(widgetSettings.asyncFrameRunTouch, () => DoTouch()));
            }
        }
        else
        {
            // With no effect the touch finishes within this call, so the counter is released
            // straight away.
            DoTouch();
            _isWidgetTouchComplete = true;
            --__countTouchInProcess;
            if(__countTouchInProcess < 0)
                __countTouchInProcess = 0;
        }
    }
    
    
    protected void              ReactionEffect()
    {
        // The target scale is the rest scale multiplied by extraScale component by component. t is
        // normalised time: with duration 0.5 and 0.25 elapsed, t is 0.5. WobbleReaction writes
        // into val and returns whether the effect continues.
        Vector3 val = Vector3.Scale(_initialScale, widgetSettings.touchEffect.extraScale);
        float   t = (Time.time - _startTime) / widgetSettings.touchEffect.duration;
        
        _isReaction = widgetSettings.touchEffect.WobbleReaction(t, ref val);

        if(_isReaction)
        {
            if(widgetSettings.widget)
                widgetSettings.widget.transform.localScale = val;
            return;
        }
        
        // The leftover offset from rest is split into afterTouchSkipFrames slices that LateUpdate
        // subtracts one per frame. For example, scale 1.1, rest 1.0 and 4 frames give 0.025 per
        // frame; with 0 frames LateUpdate snaps straight back instead.
        _deltaScale = widgetSettings.widget.transform.localScale - _initialScale;
        
        if(widgetSettings.afterTouchSkipFrames > 0)
            _deltaScale = (1.0f / widgetSettings.afterTouchSkipFrames) * _deltaScale;

        if(!widgetSettings.asyncTouch) 
            DoTouch();
        
        _isWidgetTouchComplete = true;
        // Balances the increment in Touch.
        --__countTouchInProcess;
        if(__countTouchInProcess < 0)
            __countTouchInProcess = 0;
    }
    
    
    // MonoBehavior
    protected override void Awake()
    {
        base.Awake();
        
        _countFrame = 0;
        _isWidgetTouch = false;
        _isWidgetTouchComplete = true;
        
        // Defaults let the component work with no serialized settings: the widget becomes this
        // object and the collider is looked up here.
        if(widgetSettings == null)
        {
            widgetSettings = new ButtonWidgetSettings();
        }
        
        if(widgetSettings.widget == null)
        {
            widgetSettings.widget = gameObject;
        }

        widgetSettings.widgetCollider = gameObject.GetComponent<Collider>();
        
        // Called here and again in Start, so scale changes made between Awake and Start become the
        // rest scale.
        RefreshWidgetScale();
        DoAwake();
    }
    

    private void Start()
    {
        RefreshWidgetScale();
        DoStart();
    }
    
    
    void OnMouseDownMT()
    {
        if(!widgetSettings.canExecute)
            return;
        
        // useMouseDown fires on press. Otherwise the press only shrinks the widget to
        // selectedScale and the touch waits for release; RefreshWidgetScale has already made
        // touchEffect non-null.
        if(widgetSettings.useMouseDown)
                Touch();
        else
        {
            _selectedScale = Vector3.Scale(_initialScale, widgetSettings.touchEffect.selectedScale);
            if(widgetSettings.widget)
                widgetSettings.widget.transform.localScale = _selectedScale;
        }
        
        _isLeaveMouse = true;
    }
    
    
    void OnMouseExitMT()
    {
        // During a wobble the scale is left alone so pointer exit does not fight the effect.
        if(!widgetSettings.useMouseDown && !_isReaction && widgetSettings.widget)
            widgetSettings.widget.transform.localScale = _initialScale;
        
        _isLeaveMouse = false;
    }


    void OnMouseUpAsButtonMT()
    {
        // The release counts only if the pointer has not exited since the press.
        if(!widgetSettings.useMouseDown && _isLeaveMouse)
        {
            if(widgetSettings.widget)
                widgetSettings.widget.transform.localScale = _initialScale;
            Touch();
        }
    }
    
    
    void LateUpdate()
    {
        // Walk-back phase: runs once the touch has completed and ends by snapping to the rest
        // scale and clearing _isWidgetTouch.
        if(isWidgetTouch && isWidgetTouchComplete)
        {
            if(_countFrame >= widgetSettings.afterTouchSkipFrames)
            {
                _countFrame = 0;
                _isWidgetTouch = false;
            
                if(widgetSettings.widget)
                    widgetSettings.widget.transform.localScale = _initialScale;
            }
            else
            {
                widgetSettings.widget.transform.localScale -= _deltaScale;
                ++_countFrame;
            }
        }
        
        // Runs after the walk-back check, so the walk-back starts on the frame after the wobble
        // ends.
        if(_isReaction)
            ReactionEffect();
    }

    
    private void OnDestroy()
    {
        // Frees this widget's place in the shared counter so that ignoreMultiTouch does not block
        // other widgets after a mid-touch destroy.
        if(!isWidgetTouchComplete)
        {
            --__countTouchInProcess;
            if(__countTouchInProcess < 0)
                __countTouchInProcess = 0;
        }
        DoDestroy();
    }
}
