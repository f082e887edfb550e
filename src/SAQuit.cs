/*
 * Hides an optional object, then quits the application from a coroutine after waiting 0.2 seconds
 * of game time.
 */
using UnityEngine;
using System.Collections;

public class SAQuit : MonoBehaviour
{
	public void QuitApplication(GameObject disableTarget)
	{
		if(disableTarget != null)
		{
			disableTarget.SetActive(false);
		}
		StartCoroutine(QuitApplication());
	}

	IEnumerator QuitApplication()
	{
		Debug.Log ("Application Quit");
		yield return new WaitForSeconds (0.2f);
		Application.Quit ();
	}
}
