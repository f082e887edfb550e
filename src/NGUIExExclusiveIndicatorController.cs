/*
 * Keeps at most one indicator in the array lit.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Exclusive Indicator Controller")]
public class NGUIExExclusiveIndicatorController : MonoBehaviour {

	public NGUIExIndicator[] indicators;

	public void SetIndicators (int index)
	{
		if(index >= indicators.Length)
		{
			return;
		}
		// With several indicators, all are turned off first, so the chosen one is always turned
		// on. With a single indicator, one that is already lit stays lit.
		if(indicators.Length > 1) ResetIndicators ();
		if(!indicators[index].IsON)
		{
			if(indicators.Length == 1) ResetIndicators ();
			indicators[index].On ();
		}
	}

	public void ResetIndicators ()
	{
		foreach(var i in indicators)
		{
			i.Off ();
		}
	}
}
