/*
 * Represents an on/off state by activating or deactivating the indicatorOn object. On and Off do
 * nothing when it is unset, while IsON reads its activeSelf.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Indicator")]
public class NGUIExIndicator : MonoBehaviour {

	public GameObject indicatorOn;

	public void On()
	{
		if(indicatorOn != null)
		{
			indicatorOn.SetActive(true);
		}
	}

	public void Off ()
	{
		if(indicatorOn != null)
		{
			indicatorOn.SetActive(false);
		}
	}

	public bool IsON
	{
		get
		{
			return indicatorOn.activeSelf;
		}
	}
}
