/*
 * Moves on to the Registration scene once the player agrees.
 */
using UnityEngine;

public class AgreementController : SceneController
{
	private void OnAgree()
	{
		Application.LoadLevel("Registration");
	}
}
