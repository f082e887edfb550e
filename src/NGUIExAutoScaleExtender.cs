/*
 * On long layout, stretches the y scale by the layout height difference times extendRatio and
 * moves down half as far. With the defaults and a ratio of 1 that is +176 scale and -88 position.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Auto Scale Extender")]
public class NGUIExAutoScaleExtender : MonoBehaviour {

	public float extendRatio = 1.0f;

	void Awake()
	{
		var root = FindObjectOfType(typeof(NGUIExScalableUIRoot)) as NGUIExScalableUIRoot;
		if(root.longLayout)
		{
			var h = (root.manualHeightOnLongLayout - root.manualHeightOnStandardLayout) * extendRatio;
			transform.AddLocalScaleY (h);
			transform.MoveLocalPositionY (-h / 2);
		}
	}
}
