/*
 * Keeps one StaminaManager that survives scene loads, creating it on first Instance access if none
 * exists. Each frame it recovers one stamina locally when minashi is set or the timer hits zero
 * while not full, then asks BeatAPI for the server value. SARetryTimer decides whether a request
 * may be sent after a failure.
 */
using UnityEngine;

using System;

public class StaminaManager : MonoBehaviour
{
	public Stamina Stamina {
		get;
		set;
	}
	
	private SARetryTimer retry = new SARetryTimer ();
	
	private static StaminaManager mInstance = null;
	
	public static StaminaManager Instance {
		get {
			if (mInstance == null) {
				mInstance = FindObjectOfType (typeof(StaminaManager)) as StaminaManager;
				if (mInstance == null) {
					GameObject go = new GameObject ("_StaminaManager");
					mInstance = go.AddComponent<StaminaManager> ();
				}
			
			}
			return mInstance;
		}
	}
	
	/// <summary>
	/// While true, no local recovery or new request happens; GetStaminaCallback clears it.
	/// </summary>
	private bool _updatingNow = false;
	
	void Awake ()
	{
		GameObject.DontDestroyOnLoad (this.gameObject);
	}
	
	void Update ()
	{
		if (Stamina != null) {
			TimeSpan span = Stamina.StaminaRecoveryRemainTime;

			if ((Stamina.minashi)||(!Stamina.IsFull && (span == TimeSpan.Zero))) {
				if (!_updatingNow) {
					Stamina.RecoverOne ();
				
					if (retry.CanRetry) {
						_updatingNow = true;
						
						BeatAPI.Instance.GetStamina(0, GetStaminaCallback, false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A failure starts the retry timer and a success stops it. The in-flight flag is cleared
	/// either way.
	/// </summary>
	private void GetStaminaCallback (BeatAPIResponse response)
	{
		if (response.Success == false) {
			Debug.Log ("Retry Start");
			retry.Start ();
		} else {
			retry.Stop ();
		}
		
		_updatingNow = false;
	}
}
