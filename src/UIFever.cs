/*
 * Each frame, greys out the label while the fever gauge is not full and shows it in a solid bright
 * color once it is full.
 */
using UnityEngine;

public class UIFever : MonoBehaviour {

	SimpleMainUpdate m_MainComponent;
	Color activeClr;
	Color deactiveClr;

	// Use this for initialization
	void Start () {
		// Color is a struct that starts at all zeros, so setting its fields one by one builds the
		// color without a constructor.
		deactiveClr.r = 0.5f;
		deactiveClr.g = 0.5f;
		deactiveClr.b = 0.5f;
		deactiveClr.a = 0.5f;

		activeClr.r = 1f;
		activeClr.g = 0;
		activeClr.b = 0.81960785f;
		activeClr.a = 1;

		m_MainComponent = GameObject.Find("MainGameUpdate").GetComponent<SimpleMainUpdate>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!m_MainComponent.IsFeverGaugeFull())
		{
			GetComponent<UILabel>().color = deactiveClr;
		}
		else
		{
			GetComponent<UILabel>().color = activeClr;
		}
	}
}
