/*
 * Closes the modal at this object's root, on click or when called.
 */
using UnityEngine;

public class CloseButton : MonoBehaviour {

	void OnClick()
	{
		Close();
	}

	public void Close()
	{
		GameObject root = NGUITools.GetRoot(gameObject);
		root.GetComponent<ModalController>().OnClose();
	}
}
