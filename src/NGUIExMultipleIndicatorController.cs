/*
 * Lights indicators like a progress bar. SetIndicators(n) turns on indicators 0 through n and
 * records n as Index; for example, n = 2 on five indicators lights the first three.
 * ResetIndicators turns all of them off and sets Index to -1, which Awake also does.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Multiple Indicator Controller")]
public class NGUIExMultipleIndicatorController : MonoBehaviour {

	public NGUIExIndicator[] indicators;

	public int Index {get;private set;}

	void Awake()
	{
		ResetIndicators ();
	}

	public void SetIndicators (int index)
	{
		if(index >= indicators.Length)
		{
			return;
		}
		ResetIndicators ();
		for(int i = 0; i <= index; i++)
		{
			indicators[i].On ();
		}
		Index = index;
	}

	public void ResetIndicators ()
	{
		foreach(var i in indicators)
		{
			i.Off ();
		}
		Index = -1;
	}
}
