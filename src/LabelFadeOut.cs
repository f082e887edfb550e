/*
 * Shows a text label that fades and moves by restarting its color and position tweens. The
 * component removes itself if the label or either tween is missing from its object.
 */
using UnityEngine;

public class LabelFadeOut : MonoBehaviour 
{
	public UILabel label;
	public TweenColor tweenColor;
	public TweenPosition tweenPosition;

	void Awake()
	{
		label = gameObject.GetComponent<UILabel>();
		tweenColor = gameObject.GetComponent<TweenColor>();
		tweenPosition = gameObject.GetComponent<TweenPosition>();

		if(label == null || tweenColor == null || tweenPosition == null)
		{
			Destroy(this);
		}
	}

	public void SetText(string text)
	{
		label.text = text;
	}

	public void BeginTween()
	{
		// Resetting first makes every call play both tweens again from the start.
		this.tweenColor.Reset();
		this.tweenPosition.Reset();
		tweenColor.Play(true);
		tweenPosition.Play(true);
	}
}
