/*
 * Passes press, drag and scroll events from this object to an NGUIExUIPagenatedDraggableCamera,
 * but only while this component is enabled and its object is active.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/NGUI Extension/Pagenated Drag Camera")]
public class NGUIExUIPagenatedDragCamera : IgnoreTimeScale
{
	/// <summary>
	/// Target object that will be rotated or moved when dragging.
	/// </summary>
	public NGUIExUIPagenatedDraggableCamera draggableCamera;

	[HideInInspector][SerializeField] Component target;

	void Awake()
	{
		// A serialized target, if set, supplies the camera by fetching or adding the component on
		// it and is then cleared; otherwise the nearest one in this object or its parents is used.
		if (target != null)
		{
			if (draggableCamera == null)
			{
				draggableCamera = target.GetComponent<NGUIExUIPagenatedDraggableCamera>();
				if (draggableCamera == null) draggableCamera = target.gameObject.AddComponent<NGUIExUIPagenatedDraggableCamera>();
			}
			target = null;
		}
		else if (draggableCamera == null)
		{
			draggableCamera = NGUITools.FindInParents<NGUIExUIPagenatedDraggableCamera>(gameObject);
		}
	}

	void OnPress (bool isPressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null)
		{
			draggableCamera.Press(isPressed);
		}
	}
	
	void OnDrag (Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null)
		{
			draggableCamera.Drag(delta);
		}
	}

	void OnScroll (float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null)
		{
			draggableCamera.Scroll(delta);
		}
	}
}
