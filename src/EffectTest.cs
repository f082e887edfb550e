/*
 * Gives an on-screen tool for trying out effects. While test mode is on, each new press plays the
 * selected effect at the touch point and again at a fixed point. The toggle and the up and down
 * handlers change the selection and keep the label showing "name(n/total)".
 */
using UnityEngine;

public class EffectTest : MonoBehaviour 
{
	public EffectManager __EffectManager;
	public UILabel __SelectEffectLabel;
	public GameObject __UPCursor;
	public GameObject __DOWNCursor;
	public GameObject[] effectData;

	private bool bEffectTestMode;	// エフェクトテストモードか
	private int nowSelectEffect;	//現在指定しているエフェクトデータ
	private int beforeFingerID;		// 指定した前の指の番号

	// Use this for initialization
	void Start () 
	{
		bEffectTestMode = false;
		nowSelectEffect = 0;
		beforeFingerID = -1;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// テストモードだったら
		if(bEffectTestMode)
		{
			var targetTouchClick = CrossTouch.GetTouchClickInfo();
			if( targetTouchClick.Count > 0 )
			{
				// A new press plays the effect only once. On the mouse path fingerId is always 0,
				// so holding the button does not repeat it; letting go resets the value to -1.
				if(targetTouchClick[0].fingerId != beforeFingerID)
				{
					beforeFingerID = targetTouchClick[0].fingerId;

					EffectManager.Instance.PlayEffectFromScreenPoint(effectData[nowSelectEffect],targetTouchClick[0].position);
					EffectManager.Instance.PlayEffect(effectData[nowSelectEffect],new Vector3(0.5f,2,0));
				}

			}
			else
			{
				beforeFingerID = -1;
			}
		}
	}

	void OnEffectTestMode()
	{
		bool nextTestMode = !bEffectTestMode;
		// With an empty effectData, test mode cannot be turned on, because the index lookups below
		// would fail.
		if(effectData.Length > 0)
		{
			bEffectTestMode = nextTestMode;
			SetNowSelectEffectName();
			__SelectEffectLabel.gameObject.SetActive(nextTestMode);
			__UPCursor.SetActive(nextTestMode);
			__DOWNCursor.SetActive(nextTestMode);
		}
		else
		{
			Debug.Log("Not Set Effect Data");
		}
	}

	// 指定しているエフェクトデータの表示
	void SetNowSelectEffectName()
	{
		// Numbering starts at 1, so index 0 of 3 effects shows "name(1/3)".
		__SelectEffectLabel.text = effectData[nowSelectEffect].name + "(" + (nowSelectEffect+1) + "/" + effectData.Length + ")";
	}

	// エフェクト選択を上へ移動させる（番号を減らす）
	void SelectUp()
	{
		nowSelectEffect--;
		// Selection stops at the ends instead of wrapping around.
		if(nowSelectEffect < 0)
		{
			nowSelectEffect = 0;
		}
		SetNowSelectEffectName();
	}

	// エフェクト選択を下へ移動させる（番号を加算させる）
	void SelectDown()
	{
		nowSelectEffect++;
		if(nowSelectEffect >= effectData.Length)
		{
			nowSelectEffect = effectData.Length-1;
		}
		SetNowSelectEffectName();
	}
}
