/*
 * Stretches this renderer's object between two marker transforms, vertically, horizontally or
 * both. Start measures the renderer's size at unit scale and moves the object so that its y
 * matches the top marker and its x matches the left marker. Each Update then sets the scale to the
 * distance between the markers divided by that measured size.
 */
using UnityEngine;

public class TextureStretcher : MonoBehaviour
{
public Transform topObjTr;
public Transform bottomObjTr;
public Transform leftObjTr;
public Transform rightObjTr;

bool _verticalStretch;
bool _horizontalStretch;
Vector2 _thisTextureSize;
Transform _thisTransform;
Vector3 _scale;

void Start()
{
if (GetComponent<Renderer>() == null) {
if (Debug.isDebugBuild)
Debug.Log("This object is unsuitable for texture stretching! At " + Time.time);
// this script should be disabled
enabled = false;
return;
}

// An axis is stretched only when both of its markers are set.
_verticalStretch = topObjTr != null && bottomObjTr != null;
_horizontalStretch = leftObjTr != null && rightObjTr != null;

if (!_verticalStretch && !_horizontalStretch) {
if (Debug.isDebugBuild)
Debug.Log("No stretching is needed! At " + Time.time);
// this script should be disabled
enabled = false;
return;
}
_thisTransform = transform;
// Scale is reset first so that the bounds give the size at scale one, which Update divides by.
_thisTransform.localScale = Vector3.one;
_thisTextureSize = new Vector2 (GetComponent<Renderer> ().bounds.size.x, GetComponent<Renderer> ().bounds.size.y);

_scale = _thisTransform.position;
if (_verticalStretch)
_scale.y = topObjTr.position.y;
if (_horizontalStretch)
_scale.x = leftObjTr.position.x;
_thisTransform.position = _scale;
}

void Update()
{
_scale = _thisTransform.localScale;
if (_verticalStretch)
_scale.y = (topObjTr.position.y - bottomObjTr.position.y)/_thisTextureSize.y;
if (_horizontalStretch)
_scale.x = (rightObjTr.position.x - leftObjTr.position.x)/_thisTextureSize.x;	
_thisTransform.localScale = _scale;
}

}
