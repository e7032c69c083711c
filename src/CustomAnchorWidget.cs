/*
 * Places an object at a screen corner, edge midpoint or centre of a camera, or flush against
 * another widget, then adds a per-aspect local offset and optionally multiplies in a per-aspect
 * scale. Start defaults rendererWidget to its own object and schedules _ResizeWidget through
 * MgCoroutineHelper.WaitThenCallback with waitFrameToResize. Before it reads a relative widget's
 * position, it resizes that widget through ResizeWidget, which does nothing once __isResize is
 * set. After placing the object, it passes the final scale on to any ButtonWidget.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

public class CustomAnchorWidget:BaseBehavior<FullSerializerSerializer> {

    [InspectorTooltip("кол-во кадров ожидания перед изменением размера. Hеобходим для синхронизации с корректным значением камеры!")]
    [InspectorOrder(1d)]
    public int waitFrameToResize = 1;

    /// <summary>
    /// Relative values place the object next to relativeWidget. With None the position is kept, but
    /// the offset and scale coefficient still apply.
    /// </summary>
    [System.Serializable]public enum AnchorType {
        None,
        TopLeft,TopMidle,TopRight,
        BottomLeft,BottomMidle,BottomRight,
        Center,LeftMidle,RightMidle,
        RelativeLeft,RelativeRight,
        RelativeBottom,RelativeTop
    }

    [InspectorOrder(2d)]
    public AnchorType anchor  = AnchorType.TopRight;
    [InspectorOrder(1.1)]
    public GameObject relativeWidget;
    [InspectorOrder(1.2)]
    public GameObject rendererWidget;

    /// <summary>
    /// Keyed by aspect ratio; any ratio without an entry falls back to AspectOthers.
    /// </summary>
    [SerializeField] [HideInInspector] Dictionary<MageAppAspectRatio, Vector3>  _offset;
    public bool applyScaleCoef = false;
    [SerializeField] [HideInInspector] Dictionary<MageAppAspectRatio, Vector3>  _scaleCoef;

    [ShowInInspector]
    [InspectorOrder(3d)]
    public Dictionary<MageAppAspectRatio, Vector3>  offset {
        get {
            if (_offset == null) {
                _offset = new Dictionary<MageAppAspectRatio, Vector3>();
            }
            if (!_offset.ContainsKey(MageAppAspectRatio.AspectOthers)) {
                _offset.Add(MageAppAspectRatio.AspectOthers, Vector3.zero);
            }
            return _offset;
        }
        set {
            _offset = value;
        }
    }



    [InspectorShowIf("applyScaleCoef")]
    [ShowInInspector]
    [InspectorOrder(3d)]
    public Dictionary<MageAppAspectRatio, Vector3> scaleCoef {
        get {
            if (_scaleCoef == null) {
                _scaleCoef = new Dictionary<MageAppAspectRatio, Vector3>();
            }
            if (!_scaleCoef.ContainsKey(MageAppAspectRatio.AspectOthers)) {
                _scaleCoef.Add(MageAppAspectRatio.AspectOthers, Vector3.one);
            }
            return _scaleCoef;
        }
        set {
            _scaleCoef = value;
        }
    }


    private Camera _workCamera;
    [InspectorOrder(4d)]
    public
    Camera WorkCamera {
        get {
            if (_workCamera == null) {
                _workCamera = Camera.main;
            }
            return _workCamera;
        }

        private set {
            _workCamera = value;
        }
    }

    private void _ResizeWidget() {
        MageAppAspectRatio aspectRatio;


        aspectRatio = MgCommonUtils.GetAspectRatio(WorkCamera);
        if (!offset.ContainsKey(aspectRatio)) {
            aspectRatio = MageAppAspectRatio.AspectOthers;
        }
        var _offsetOfDevice = offset[aspectRatio];

        // Starts from the current position, so any axis a case does not set, z included, keeps its
        // value.
        var positionTarget = transform.position;
        var posRelWidget = Vector3.zero;
        var anchorWidget = default(CustomAnchorWidget);
        var renderer = rendererWidget.GetComponent<Renderer>();
        var rendererRelative = default(Renderer);
        Vector3 screenPoint;
        if (relativeWidget) {
            anchorWidget = relativeWidget.GetComponent<CustomAnchorWidget>();
            
            
            // The relative widget is resized first so its position is final before it is read
            // below. rendererRelative is only set when that widget has a CustomAnchorWidget, so
            // the Relative cases need one.
            if (anchorWidget) {
                anchorWidget.ResizeWidget();
                rendererRelative = relativeWidget.GetComponent<Renderer>();
            }
            posRelWidget = relativeWidget.transform.position;
        }

        // Without a Renderer no anchoring happens, but the offset is still added.
        if (renderer) {
            switch (anchor) {
            case AnchorType.None:
                break;
            case AnchorType.BottomLeft:
                // Half the bounds are added so the edge touches the corner. For example, a corner
                // at world x -5 and a width of 2 give x = -4.
                screenPoint = WorkCamera.ScreenToWorldPoint(Vector3.zero);
                positionTarget.x = screenPoint.x+0.5f*renderer.bounds.size.x;
                positionTarget.y = screenPoint.y+0.5f*renderer.bounds.size.y;
                break;
            case AnchorType.BottomMidle:
                screenPoint = WorkCamera.ScreenToWorldPoint((0.5f*Screen.width)*Vector3.right);
                positionTarget.x = screenPoint.x;
                positionTarget.y = screenPoint.y+0.5f*renderer.bounds.size.y;
                break;
            case AnchorType.BottomRight:
                screenPoint = WorkCamera.ScreenToWorldPoint((Screen.width)*Vector3.right);
                positionTarget.x = screenPoint.x-0.5f*renderer.bounds.size.x;
                positionTarget.y = screenPoint.y+0.5f*renderer.bounds.size.y;
                break;
            case AnchorType.TopLeft:
                // Screen point (0, Screen.height) is the top-left corner.
                screenPoint = WorkCamera.ScreenToWorldPoint((Screen.height)*Vector3.up);
                positionTarget.x = screenPoint.x+0.5f*renderer.bounds.size.x;
                positionTarget.y = screenPoint.y-0.5f*renderer.bounds.size.y;
                break;
            case AnchorType.TopMidle:
                screenPoint = WorkCamera.ScreenToWorldPoint(new Vector3(0.5f*Screen.width, Screen.height, 0f));
                positionTarget.x = screenPoint.x;
                positionTarget.y = screenPoint.y-0.5f*renderer.bounds.size.y;
                break;
            case AnchorType.TopRight:
                screenPoint = WorkCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
                positionTarget.x = screenPoint.x-0.5f*renderer.bounds.size.x;
                positionTarget.y = screenPoint.y-0.5f*renderer.bounds.size.y;
                break;
            case AnchorType.Center:
                screenPoint = WorkCamera.ScreenToWorldPoint(new Vector3(0.5f*Screen.width, 0.5f*Screen.height, 0f));
                positionTarget.x = screenPoint.x;
                positionTarget.y = screenPoint.y;
                break;
            case AnchorType.LeftMidle:
                screenPoint = WorkCamera.ScreenToWorldPoint((0.5f*Screen.height)*Vector3.up);
                positionTarget.x = screenPoint.x+0.5f*renderer.bounds.size.x;
                positionTarget.y = screenPoint.y;
                break;
            case AnchorType.RightMidle:
                screenPoint = WorkCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0.5f*Screen.height, 0f));
                positionTarget.x = screenPoint.x-0.5f*renderer.bounds.size.x;
                positionTarget.y = screenPoint.y;
                break;
            case AnchorType.RelativeLeft:
                if (relativeWidget && rendererRelative) {
                    // Centres are half the summed widths apart, so the edges touch. With the
                    // relative widget at x 0 and width 2, and a width of 1 here, x = 1.5, to the
                    // right of it.
                    positionTarget.x = posRelWidget.x+0.5f*(rendererRelative.bounds.size.x+renderer.bounds.size.x);
                    positionTarget.y = posRelWidget.y;
                }
                break;
            case AnchorType.RelativeRight:
                if (relativeWidget && rendererRelative) {
                    // Places the object to the left of the relative widget, with the edges
                    // touching.
                    positionTarget.x = posRelWidget.x-0.5f*(rendererRelative.bounds.size.x+renderer.bounds.size.x);
                    positionTarget.y = posRelWidget.y;
                }
                break;
            case AnchorType.RelativeBottom:
                if (relativeWidget && rendererRelative) {
                    positionTarget.x = posRelWidget.x;
                    // Places the object below the relative widget; the above case mirrors this on
                    // y.
                    positionTarget.y = posRelWidget.y-0.5f*(rendererRelative.bounds.size.y+renderer.bounds.size.y);
                }
                break;
            case AnchorType.RelativeTop:
                if (relativeWidget && rendererRelative) {
                    positionTarget.x = posRelWidget.x;
                    positionTarget.y = posRelWidget.y+0.5f*(rendererRelative.bounds.size.y+renderer.bounds.size.y);
                }
                break;
            }
        }

        transform.position = positionTarget;
        // The offset is added in local space after the world position is set.
        transform.localPosition += _offsetOfDevice;
        
        // Multiplies into the current localScale, so each run of _ResizeWidget applies the
        // coefficient again.
        if (applyScaleCoef) {
            aspectRatio = MgCommonUtils.GetAspectRatio(WorkCamera);
            if (!scaleCoef.ContainsKey(aspectRatio)) {
                aspectRatio = MageAppAspectRatio.AspectOthers;
            }
            var sclCoef = scaleCoef[aspectRatio];
            transform.localScale = Vector3.Scale(transform.localScale, sclCoef);
        }

        // Marks the work as done so that later ResizeWidget calls from dependent widgets return at
        // once.
        __isResize = true;
        ButtonWidget button = transform.GetComponent<ButtonWidget>();
        if (button != null) {
            // Gives the button the final scale as its touch-effect initial scale before refreshing
            // it.
            button.widgetSettings.touchEffect.initialScale = transform.localScale;
            button.RefreshWidgetScale();
        }
    }

    private bool __isResize = false;
    /// <summary>
    /// Entry point used by dependent widgets. It runs the placement only if it has not already run.
    /// </summary>
    public void ResizeWidget () { 
        if (__isResize) {
            return;
        }
        _ResizeWidget();
    }
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start() {
        // Ensures the GetComponent call in _ResizeWidget has a target.
        if (rendererWidget == null) {
            rendererWidget = gameObject;
        }
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(waitFrameToResize, _ResizeWidget));
	}

}
