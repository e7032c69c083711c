using UnityEngine;

public class Camera_FixIPhoneX : MonoBehaviour
{
	private Camera _mainCamera;
	private Animation _anim;
	private bool _iPhoneX;
	private Vector3 _camPos;
	private float _camSize;
	private bool lastFrameAnim;
	public float reservedHeight = 0.05f;

	private void Awake()
	{
		_mainCamera = Camera.main;
		// Any screen wider than 1.8 counts here. The component removes itself when the camera has
		// no Animation to follow.
		_iPhoneX = _mainCamera.aspect > 1.8f;
		_anim = _mainCamera.GetComponent<Animation>();
		if (!_iPhoneX || _anim == null)
		{
			Destroy(this);
		}
		lastFrameAnim = false;
	}

	private void LateUpdate()
	{
		// This runs once more on the frame the animation stops, so the final animated pose also
		// gets the reserved margin.
		if (_anim.isPlaying)
		{
			MathHeight();
			lastFrameAnim = true;
		}
		else if (lastFrameAnim)
		{
			MathHeight();
			lastFrameAnim = false;
		}
	}

	private void MathHeight()
	{
		_camPos = _mainCamera.transform.position;
		_camSize = _mainCamera.orthographicSize;
		// This enlarges the view by reservedHeight and moves the camera up by the same amount,
		// leaving an empty band at the top.
		_mainCamera.orthographicSize = _camSize * (1f + reservedHeight);
		_mainCamera.transform.position += Vector3.up * reservedHeight * _camSize;
	}
}
