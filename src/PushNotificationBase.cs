/*
 * Default push wrapper: setup and clearing do nothing and the token counts as ready. Subclasses
 * set needTokenPolling when the token arrives later.
 */
using UnityEngine;

internal abstract class PushNotificationBase
{
	string			deviceToken			= null;
	protected bool	needTokenPolling	= false;
	
	public string DeviceToken {
		get {
			return deviceToken;
		}
		set {
			deviceToken = value;
		}
	}
	
	public bool NeedTokenPolling {
		get {
			return needTokenPolling;
		}
	}
	
	public virtual void Setup(string gameObjectName)
	{
	}
	
	public virtual bool CheckDeviceToken()
	{
		return true;
	}

	public virtual void ClearNotifications()
	{
	}
}
