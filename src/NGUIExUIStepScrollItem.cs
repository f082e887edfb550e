/*
 * Forwards NGUI press, drag and scroll events from an item to its NGUIExUIStepScroll, only while
 * this component is enabled, its object active and a target set.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/UIStepScrollItem")]
public class NGUIExUIStepScrollItem : IgnoreTimeScale {
	
	public NGUIExUIStepScroll scrollable;
	
	void OnPress(bool isPressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && scrollable != null)
		{
			scrollable.Press(isPressed);
		}
	}
	
	void OnDrag(Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && scrollable != null)
		{
			scrollable.Drag(delta);
		}
	}
	
	void OnScroll(float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && scrollable != null)
		{
			scrollable.Scroll(delta);
		}
	}
}
