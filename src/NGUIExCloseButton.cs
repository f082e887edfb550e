/*
 * Closes the topmost active message box when NGUI reports a click on this object.
 */
using UnityEngine;

public class NGUIExCloseButton : MonoBehaviour {

	void OnClick ()
	{
		NGUIExMessageBox.Close ();
	}
}
