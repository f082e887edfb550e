/*
 * Toggles this object's y scale between its Start size and that size plus extendedScale.y. It
 * shifts the object down by half the added height so the top edge stays put, and moves an optional
 * draggable camera by the same amount.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Scale Extender")]
public class NGUIExScaleExtender : MonoBehaviour {

	public Vector3 extendedScale;
	
	public UIDraggableCamera draggableCamera;

	private Vector3 _originalScale;
	private Vector3 _originalPosition;

	void Start()
	{
		_originalScale = transform.localScale;
		_originalPosition = transform.localPosition;
	}

	public void Extend(bool extend)
	{
		var s = extendedScale.y + _originalScale.y;
		// For example, an original y scale of 400 and an extendedScale.y of 200 give s = 600 and y
		// = -100.
		var y = -(s - _originalScale.y)/2;
		if(extend)
		{
			// Each branch acts only when the scale differs, so repeated calls with the same flag
			// do not move the camera twice.
			if(transform.localScale.y != s)
			{
				transform.SetLocalScaleY (s);
				transform.MoveLocalPositionY (y);
				if(draggableCamera != null)
				{
					draggableCamera.transform.MoveLocalPositionY (y);
				}
			}
		}
		else
		{
			if(transform.localScale.y != _originalScale.y)
			{
				transform.localPosition = _originalPosition;
				transform.localScale = _originalScale;
				if(draggableCamera != null)
				{
					draggableCamera.transform.MoveLocalPositionY (-y);
				}
			}
		}
	}
}
