/*
 * Wraps Unity's iOS NotificationServices. Setup requests alert, badge and sound permission.
 * CheckDeviceToken returns false until iOS has supplied a token, which is why the constructor
 * turns on polling.
 */
using System;
using UnityEngine;

internal class IOSPushNotification : PushNotificationBase
{
	public IOSPushNotification()
	{
		needTokenPolling = true;
	}
	
	public override void Setup (string gameObjectName)
	{
		NotificationServices.RegisterForRemoteNotificationTypes(RemoteNotificationType.Alert | RemoteNotificationType.Badge | RemoteNotificationType.Sound);
	}
	
	public override bool CheckDeviceToken ()
	{
		byte[] b = NotificationServices.deviceToken;
		if(b == null){
			Debug.Log( "deviceToken is null." );
			return false;
		}
		
		// Bytes become uppercase hex with the dashes removed, e.g. 0x0A, 0xFF gives "0AFF".
		DeviceToken = BitConverter.ToString(b).Replace("-", null);
		Debug.Log( "deviceToken: " + DeviceToken );
		return true;
	}
	
	public override void ClearNotifications ()
	{
		NotificationServices.ClearRemoteNotifications();
		// Presents a local notification whose only setting is a badge number of -1.
		NotificationServices.PresentLocalNotificationNow(new LocalNotification(){applicationIconBadgeNumber = -1});
	}
	
}
