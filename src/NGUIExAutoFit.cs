/*
 * Each time the container height changes, sets this object's y scale to that height, capped at
 * maxHeight. It then shifts the object by half the scale change so its top edge stays in place.
 */
using UnityEngine;

public class NGUIExAutoFit : MonoBehaviour {

	public float maxHeight;
	public UIDraggableCamera draggableCamera;

	public NGUIExUIGrid container;

	private float _containerHeight;

	void Update ()
	{
		if(_containerHeight != container.Height)
		{
			var h = container.Height;
			if(h > maxHeight)
			{
				h = maxHeight;
			}
			var ch = (transform.localScale.y - h) / 2;
			transform.SetLocalScaleY (h);
			transform.MoveLocalPositionY (ch);
		
			// The uncapped height is stored, so a capped result is not applied again every frame.
			_containerHeight = container.Height;
		}
	}
}
