/*
 * Each frame after Update, tilts the object to face the camera using only the camera's height and
 * depth, and in one case it then mirrors the resulting X tilt.
 */
using UnityEngine;

public class BilBoardMesh : MonoBehaviour {
	public Camera cameraToLookAt;
	
	// Update is called once per frame
	void LateUpdate () 
	{
		Vector3 v = (cameraToLookAt.transform.position - transform.position);
		Quaternion beforeBilBoardEuler = transform.rotation;
		v.z = v.y = 0.0f;

		// With only the x difference kept in v, the look target is the camera position moved to
		// this object's x, so the turn happens about the X axis.
		transform.LookAt( cameraToLookAt.transform.position - v);
		Quaternion afterBilBoardEuler = transform.rotation;

		//回転前のYが0以上179以下の場合のみ、X回転を反転させる
		if(beforeBilBoardEuler.eulerAngles.y >= 0 && beforeBilBoardEuler.eulerAngles.y <= 179)
		{
			transform.rotation = Quaternion.Euler(new Vector3(afterBilBoardEuler.eulerAngles.x * -1,0,afterBilBoardEuler.eulerAngles.z));
		}
	}
}
