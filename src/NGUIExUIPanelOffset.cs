/*
 * Once on Awake, shifts this object's local y from its starting position by one of two offsets,
 * chosen by the longLayout flag of the scene's NGUIExScalableUIRoot.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/UIPanel Offset")]
public class NGUIExUIPanelOffset : MonoBehaviour {

	public int offsetOnLongLayout;
	public int offsetOnStandardLayout;
	
	private NGUIExScalableUIRoot _scalable;
	private UIRoot _root;
	private Vector3 _origin;
	
	void Awake()
	{
		_root = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		_scalable = FindObjectOfType(typeof(NGUIExScalableUIRoot)) as NGUIExScalableUIRoot;
		
		_origin = transform.localPosition;
		
		SetMargin();
	}
	
	void SetMargin()
	{
		int offset = _scalable.longLayout ? offsetOnLongLayout : offsetOnStandardLayout;
		
		// Offsets apply to the stored origin, so repeated calls don't stack.
		Vector3 pos = _origin;
		pos.y += offset;
		transform.localPosition = pos;
	}
}
