/*
 * Keeps one persistent component that registers the device for push notifications through an
 * IOSPushNotification backend and passes the result to an optional eventReceiver. QueryDeviceToken
 * must run first: it sets up the backend and starts the timeout clock. CheckDeviceToken is then
 * polled until a token arrives or the timeout passes. Either outcome goes through SendMessage to
 * this object's own OnRegistered or OnError, which forward OnNotificationRegistered or
 * OnNotificationError to the receiver.
 */
using UnityEngine;

public class SAPushNotificationManager : MonoBehaviour
{
	private static SAPushNotificationManager mInstance;

	public GameObject eventReceiver;

	public string sendID = "YOUR_SENDER_ID";

	public string apiKey = "YOUR_API_KEY";

	public float timeout = 10.0f;
	
	private bool needTokenPolling = false;
	
	private PushNotificationBase pn;

	private float startTime;
	
	public static SAPushNotificationManager Instance
	{
		get
		{
			// Finds the scene's instance on first use when Awake has not yet set mInstance.
			if (mInstance == null) mInstance = FindObjectOfType(typeof(SAPushNotificationManager)) as SAPushNotificationManager;
			return mInstance;
		}
	}
	
	public bool NeedTokenPolling {
		get {return this.needTokenPolling;}
	}

	public bool IsRegistered {get;private set;}
	
	public void Awake ()
	{
		// If the call reports an existing instance, Awake stops here, so only the first instance
		// persists and creates pn.
		if (BeatUtil.DestroyIfAlreadyExists(this.gameObject, this.GetType())) return;
		GameObject.DontDestroyOnLoad (gameObject);
		mInstance = this;
		
		pn = new IOSPushNotification();
	}

	public void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus)
		{
			// Delivered notifications are cleared when the app resumes (pauseStatus false).
			ClearNotifications();
		}
	}
	
	public void QueryDeviceToken ()
	{
		if (pn != null)
		{
			pn.Setup (this.name);
			// When the backend needs no polling, CheckDeviceToken does nothing.
			needTokenPolling = pn.NeedTokenPolling;
		}
		startTime = Time.time;
	}
	public void CheckDeviceToken ()
	{
		if (!IsRegistered && needTokenPolling)
		{
			bool ret = pn.CheckDeviceToken();
			if (ret)
			{
				SendMessage ("OnRegistered", pn.DeviceToken);
			}
			else if(Time.time - startTime >= timeout)
			{
				Debug.LogError("Notification Timeout");
				SendMessage ("OnError", string.Empty);
				// startTime is reset and polling stays on, so OnError repeats every timeout
				// seconds (10 by default) until a token arrives.
				startTime = Time.time;
			}
			// Polling stops once a token is found.
			needTokenPolling = !ret;
		}
	}
	
	public void ClearNotifications ()
	{
		pn.ClearNotifications();
	}
	
	public void OnRegistered (string reg)
	{
		pn.DeviceToken = reg;
		IsRegistered = true;
		if (eventReceiver != null)
		{
			eventReceiver.SendMessage ("OnNotificationRegistered", pn.DeviceToken, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnError (string errorId)
	{
		if (eventReceiver != null)
		{
			eventReceiver.SendMessage ("OnNotificationError", errorId, SendMessageOptions.DontRequireReceiver);
		}
	}
	
}
