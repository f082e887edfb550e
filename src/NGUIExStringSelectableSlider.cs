/*
 * Maps a stepped NGUI slider to an index into values. The label shows values[index], and
 * eventReceiver gets the index through the message named in function.
 */
using UnityEngine;
using System;

[AddComponentMenu("NGUI/NGUI Extension/String Selectable Slider")]
public class NGUIExStringSelectableSlider : MonoBehaviour {

	public UILabel label;
	public string[] values;
	public GameObject eventReceiver;
	public string function = "OnIndexChange";

	public void SetIndex (int index)
	{
		var slider = GetComponent<UISlider>();
		// For example, index 2 with 5 steps gives 2/4 = 0.5.
		slider.sliderValue = (float)index/(float)(slider.numberOfSteps - 1);
	}

	void OnSliderChange (float stepValue)
	{
		var numberOfSteps = GetComponent<UISlider>().numberOfSteps;
		// 0.5 * (5 - 1) = 2 maps back to index 2. An index with no matching string leaves the
		// label unchanged but is still sent.
		var index = Mathf.RoundToInt(stepValue * (numberOfSteps - 1));
		if(values.Length > index)
		{
			label.text = values[index];
		}
		if(eventReceiver != null)
		{
			eventReceiver.SendMessage(function, index, SendMessageOptions.DontRequireReceiver);
		}
	}
}
