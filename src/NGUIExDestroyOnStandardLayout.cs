/*
 * Destroys this object at Start when the scene's NGUIExScalableUIRoot picks standard layout, so it
 * remains only on long screens.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Destroy On StandardLayout")]
public class NGUIExDestroyOnStandardLayout : MonoBehaviour {
	
	void Start () {
		var root = FindObjectOfType(typeof(NGUIExScalableUIRoot)) as NGUIExScalableUIRoot;
		if(!root.longLayout)
		{
			Destroy (gameObject);
		}
	}
}
