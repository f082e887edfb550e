/*
 * Once in Start, sets the local y to one of two values chosen by the longLayout flag of an
 * NGUIExScalableUIRoot found in the scene; x and z are kept.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/UIOffset")]
public class NGUIExUIOffset : MonoBehaviour
{
	public int topOnStandardLayout = 0;
	public int topOnLongLayout = 0;

	private NGUIExScalableUIRoot _scalable;

	void Start()
	{
		_scalable = FindObjectOfType(typeof(NGUIExScalableUIRoot)) as NGUIExScalableUIRoot;

		Vector3 pos = this.transform.localPosition;
		if(_scalable.longLayout){
			pos.y = this.topOnLongLayout;
		}else{
			pos.y = this.topOnStandardLayout;
		}
		this.transform.localPosition = pos;
	}
}
