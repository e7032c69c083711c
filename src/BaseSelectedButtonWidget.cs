/*
 * Tints a renderer's material while it is pressed and runs the overridable DoAction on release.
 * Init captures the material and its original "_Color", possibly deferred through a coroutine. A
 * press applies selectingColor and pointer exit restores the base colour. Release over the object
 * fires TouchAction only if the pointer has not left since the press.
 */
using UnityEngine;


public class BaseSelectedButtonWidget : MonoBehaviour
{
    public Color selectingColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
    public Renderer renderObject;
    public int     waitFrameBeforeInit;
    
    private Color  _baseColor = Color.white;
    /// <summary>
    /// Taken from Renderer.material, which gives this renderer its own material instance, so the
    /// tint does not spread to other objects that share the material.
    /// </summary>
    private Material _mat;
    private bool   _isLeaveMouse;
    
    
    protected void SetSelectedState(bool isLeaveMouse)
    {
        _isLeaveMouse = isLeaveMouse;
        // The flag is recorded before this check, so a press before a deferred Init still lets the
        // release fire even though no tint is shown.
        if(_mat == null)
            return;
        
        if(!_mat.HasProperty("_Color"))
            return;
        
        // true is passed on press (tint) and false on exit or after the action (restore the colour
        // captured in Init).
        if(isLeaveMouse)
        {
            _mat.SetColor("_Color", selectingColor);
        }
        else
        {
            _mat.SetColor("_Color", _baseColor);
        }
    }
    
    
    protected virtual void DoAction()
    {}
    
    
    private void TouchAction()
    {
        MgAudioHelper.Click();
        DoAction();
        // Clears both the tint and the pressed flag, so a second release without a new press does
        // nothing.
        SetSelectedState(false);
    }
    
    
    private void Init()
    {
        if(renderObject == null)
            renderObject = GetComponent<Renderer>();
        if(renderObject != null)
            _mat = renderObject.material;
        else _mat = null;
		if (_mat != null && _mat.HasProperty("_Color")) {
			_baseColor = _mat.GetColor("_Color");
		}
	}
    
    
	// Use this for initialization
	protected virtual void Awake ()
    {
        // A positive waitFrameBeforeInit defers Init through MgCoroutineHelper.WaitThenCallback;
        // zero or below initializes at once.
        if(waitFrameBeforeInit <= 0)
            Init();
        else StartCoroutine(MgCoroutineHelper.WaitThenCallback(waitFrameBeforeInit, () => Init()));
	}
    
    
    void OnMouseDownMT()
    {
        SetSelectedState(true);
    }
    
    
    void OnMouseExitMT()
    {
        SetSelectedState(false);
    }


    void OnMouseUpAsButtonMT()
    {
        // OnMouseExitMT clears this flag, so dragging off the object before releasing cancels the
        // action.
        if(_isLeaveMouse)
            TouchAction();
    }
}
