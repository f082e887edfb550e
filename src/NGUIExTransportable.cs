/*
 * Starts a coroutine on press that, after transportWaitTime seconds, hands this object to the
 * transporter; a release or drag before then stops the pending coroutine, so only a held, unmoved
 * press calls Transport.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("NGUI/NGUI Extension/Transportable")]
public class NGUIExTransportable : MonoBehaviour
{
	/// <summary>
	/// これを運ぶテクスチャ。
	/// </summary>
	public UITexture texture;

	/// <summary>
	/// 運ぶ人
	/// </summary>
	public NGUIExImageTransporter transporter;

	/// <summary>
	/// タッチを検知してから運び始めるまでの時間
	/// </summary>
	public float transportWaitTime = 0.3f;

	private bool _processing = false;

	void OnPress(bool isDown)
	{
		if(isDown){
			if(transporter != null && transporter.enabled){
				//運び始める
				_processing = true;
				StartCoroutine("StartTransport");
			}
		}else{
			Stop();
		}
	}

	void OnDrag(Vector2 delta)
	{
		Stop();
	}

	IEnumerator StartTransport()
	{
		yield return new WaitForSeconds(transportWaitTime);
		transporter.Transport(this);
		_processing = false;
	}

	void Stop()
	{
		if(_processing){
			// StopCoroutine by name stops coroutines started with the same string.
			StopCoroutine("StartTransport");
		}
	}
}
