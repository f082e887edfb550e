/*
 * When sent OnTransported with the transporter's object, passes the transported object's
 * GameObject on to notifyTarget under methodName.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Transported Image Receiver")]
public class NGUIExTransportedImageReceiver : MonoBehaviour
{
	/// <summary>
	/// 通知する対象
	/// </summary>
	public GameObject notifyTarget;

	/// <summary>
	/// notifyTargetに送信する通知のメソッド名
	/// </summary>
	public string methodName = "OnTransported";

	void OnTransported(GameObject sender)
	{
		//運ばれてきたテクスチャの情報を送る(他に渡したいものがあったら必要なものだけ)
		if(notifyTarget != null){
			// Senders without an NGUIExImageTransporter are ignored.
			NGUIExImageTransporter transporter = sender.GetComponent<NGUIExImageTransporter>();
			if(transporter != null){
				notifyTarget.SendMessage(methodName, transporter.TransportableObject.gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
