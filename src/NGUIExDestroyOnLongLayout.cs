/*
 * Destroys this object at Start when the scene's NGUIExScalableUIRoot picks long layout, so it
 * remains only on standard screens.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Destroy On LongLayout")]
public class NGUIExDestroyOnLongLayout : MonoBehaviour {

	void Start () {
		var root = FindObjectOfType(typeof(NGUIExScalableUIRoot)) as NGUIExScalableUIRoot;
		if(root.longLayout)
		{
			Destroy (gameObject);
		}
	}
}
