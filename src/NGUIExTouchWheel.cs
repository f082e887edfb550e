/*
 * Turns drags into rotation of this object about its local z axis and reports each notch crossed.
 * OnDrag scales the drag length down, signs it with GetDirection, rotates by it and adds it to
 * _totalMagnitude; once that exceeds stepThreshold, NextStep sends the negated total to
 * eventReceiver and keeps only the excess. On release OnPress snaps the angle to the nearest
 * multiple of stepThreshold and may report one more step for that snap.
 */
using UnityEngine;

/// <summary>
/// ノッチ付きのタッチスナップホイール
/// </summary>
[AddComponentMenu("NGUI/NGUI Extension/Touch Wheel")]
public class NGUIExTouchWheel : MonoBehaviour
{
	/// <summary>
	/// ノッチ（ひねる段階）が変わったときに呼ぶ関数名。値には変化があったノッチ数が設定されます。
	/// </summary>
	public string functionName = "OnStep";
	/// <summary>
	/// 上記を呼び出すコンポーネント。
	/// </summary>
	public GameObject eventReceiver;

	/// <summary>
	/// 動いたときに発生させる効果音。ノッチが動いたときのみで、移動中に連続しては発生しません。
	/// </summary>
	public AudioClip soundEffect;

	/// <summary>
	/// ノッチの間隔
	/// </summary>
	public float stepThreshold = 25f;
	
	/// <summary>
	/// 累積した回転度数
	/// </summary>
	private float _totalMagnitude = 0f;
	/// <summary>
	/// 直前の回転角度。ノッチのきっかり50%しか入力されていないときの対応用。
	/// </summary>
	private float _beforeAngle = 0;

	private Vector2 _beforePosition = Vector2.zero;
	//リリース時の判定
	private bool _firstReleaseReturn = true;

	//スローダウン割合
	private float slowDownRatio = 0.3f;

	void Start()
	{
		_beforeAngle = Mathf.Round(transform.localEulerAngles.z);
	}

	//最初のタッチのみスローダウンの制限値
	private bool _firstTouch = true;

	void OnDrag(Vector2 delta)
	{
		// Example with defaults: a first drag of 40 is capped to 12.5 (half of 25) and scaled by
		// 0.3 to 3.75; later drags of 40 give 12.
		float slowDeltaMagnitude = SlowDown(delta.magnitude) * GetDirection();

		_totalMagnitude += slowDeltaMagnitude;

		//回転
		Vector3 eulerAngles = transform.localEulerAngles;
		// Wraps positive sums, e.g. 355 + 12 gives 7.
		float newZ = (eulerAngles.z + slowDeltaMagnitude) % 360;
		transform.localEulerAngles = new Vector3(eulerAngles.x, eulerAngles.y, newZ);

		//stepThresholdの閾値を超えたら
		if(Mathf.Abs(_totalMagnitude) > stepThreshold){
			//ノッチの段階を知らせる
			NextStep();
		}
	}

	void OnPress(bool isDown)
	{
		if(!isDown){
			float angle = Mathf.Round(transform.localEulerAngles.z);
			//一番近い目盛り
			float nextStepAngle = Mathf.RoundToInt(angle / stepThreshold) * stepThreshold % 360;

			if(angle != nextStepAngle){
				//差分を動かす
				float faze = nextStepAngle - angle;
				//きっちりステップ分動かす
				transform.localEulerAngles = new Vector3(0, 0, nextStepAngle);

				// The snap distance (25 - 37 = -12 above) becomes the pending total so NextStep
				// reports it as 12; clearing afterwards makes the next press start from zero.
				_totalMagnitude = faze;
				if(CanStepNext()) NextStep();
				_totalMagnitude = 0;
				_beforeAngle = Mathf.Round(transform.localEulerAngles.z);
			}
			_firstTouch = true;
		}
	}

	private bool CanStepNext()
	{
		float angle = Mathf.Round(transform.localEulerAngles.z);
		Debug.Log (angle +" != "+ _beforeAngle);

		// A move of at least 90% of stepThreshold (22.5 with 25) from the angle stored at the last
		// step counts as a step.
		float diff = Mathf.Abs(angle) - Mathf.Abs(_beforeAngle);
		if(Mathf.Abs(diff) >= stepThreshold * 0.9f){
			//現在位置が数値として一致する
			return true;
		}
		return false;
	}

	private void NextStep()
	{
		if(eventReceiver != null){
			eventReceiver.SendMessage(functionName, -_totalMagnitude, SendMessageOptions.DontRequireReceiver);
		}

		if(soundEffect != null){
			BeatAudioController.Instance.PlaySE(soundEffect);
		}
		
		//ステップを越えた分を保持して残す
		_totalMagnitude = Mathf.Sign(_totalMagnitude) * (Mathf.Abs(_totalMagnitude) - stepThreshold);
		// With the remainder rule above, a total of 30 leaves 5 and -30 leaves -5; this angle is
		// what CanStepNext later measures from.
		_beforeAngle = Mathf.Round(transform.localEulerAngles.z);
	}

	private float SlowDown(float val)
	{
		if(_firstTouch && val > stepThreshold / 2) val = stepThreshold / 2;
		_firstTouch = false;
		return val * slowDownRatio;
	}

	private int GetDirection()
	{
		//向きの判定するためにタッチされている場所をワールド位置からローカル位置へ変換して
		//現在オンタッチしているpixelの座標とその前のpixelの座標から

		//一旦、ワールド回転を無回転にする
		Vector3 eulerAngles = transform.localEulerAngles;
		// Rotation is zeroed while converting the pointer so lpos is taken in the wheel's
		// unrotated frame, then restored.
		transform.localEulerAngles = Vector3.zero;

		Vector3 wpos = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
		Vector3 lpos = transform.InverseTransformPoint(wpos);

		//回転を戻す
		transform.localEulerAngles = eulerAngles;

		int on = 1;
		// While no position is stored (zero), returns 1. A horizontal move sets the sign from
		// whether the pointer is above or below the centre; with no horizontal change, the
		// vertical move and the left or right side decide it.
		if(_beforePosition != Vector2.zero){
			float newVal = _beforePosition.x - Input.mousePosition.x;
			if(newVal != 0){
				if(newVal > 0){
					//下側に動いているときのみ反転
					if(lpos.y < 0){
						on = -1;
					}
				}else{
					//上側に動いているときのみ反転
					if(lpos.y > 0){
						on = -1;
					}
				}
			}else{
				newVal = (_beforePosition.y - Input.mousePosition.y);
				if(newVal >= 0){
					//右側に動いているときのみ反転
					if(lpos.x > 0){
						on = -1;
					}
				}else{
					//左側に動いているときのみ反転
					if(lpos.x < 0){
						on = -1;
					}
				}
			}
		}
		
		_beforePosition = Input.mousePosition;
		return on;
	}
}
