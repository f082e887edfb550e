/*
 * On Awake, sets this object's local y position and y scale to the top and height pair for the
 * current layout, chosen by the scene's NGUIExScalableUIRoot longLayout flag. ExecuteInEditMode
 * runs this in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/NGUI Extension/UIViewPortRect")]
public class NGUIExViewPortRect : MonoBehaviour {

	public int topOnStandardLayout;
	public int heightOnStandardLayout;
	public int topOnLongLayout;
	public int heightOnLongLayout;
	
	private NGUIExScalableUIRoot _scalable;
	
	void Awake()
	{		
		_scalable = FindObjectOfType(typeof(NGUIExScalableUIRoot)) as NGUIExScalableUIRoot;
		
		Vector3 pos = transform.localPosition;
		Vector3 scale = transform.localScale;

		if (_scalable.longLayout)
		{
			pos.y = topOnLongLayout;
			scale.y = heightOnLongLayout;
		}
		else
		{		
			pos.y = topOnStandardLayout;
			scale.y = heightOnStandardLayout;
		}
		
		transform.localPosition = pos;
		transform.localScale = scale;
	}
}
