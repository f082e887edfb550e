/*
 * Applies the inspector frame rate as the application's target rate on Awake.
 */
using UnityEngine;

/// <summary>
/// フレームレートを指定値に格納する
/// </summary>
/// <update>SettingFPS.cs;Awake</update>
public class SettingFPS : MonoBehaviour {
	public int framePerSec = 60;
	
	void Awake () {
		Application.targetFrameRate = framePerSec;
	}
}
