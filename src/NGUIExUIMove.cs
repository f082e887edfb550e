/*
 * Stores the Awake local position so Restore can return the object there after Move places it at
 * moveTo.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/UIMove")]
public class NGUIExUIMove : MonoBehaviour
{
	/// <summary>
	/// 移動したい位置
	/// </summary>
	public Vector3 moveTo;
	private Vector3 _initialPosition;

	void Awake()
	{
		_initialPosition = transform.localPosition;
	}

	/// <summary>
	/// 設定された位置にゲームオブジェクトを移動させます。
	/// </summary>
	public void Move()
	{
		transform.localPosition = moveTo;
	}
	
	/// <summary>
	/// 初期位置にゲームオブジェクトを戻します。
	/// </summary>
	public void Restore()
	{
		transform.localPosition = _initialPosition;
	}
}
