/*
 * Scrolls a UILabel horizontally when its text is wider than scrollThreshold. Update watches for
 * text changes, resets any running scroll, measures the width, and starts TweenFirst, which waits
 * delay seconds and tweens the label left by its width plus scrollMargin. When that tween
 * finishes, MoveComplete runs TweenSecond once, bringing the label in from the right back to its
 * start; _tweenComplete keeps later finish callbacks from restarting it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// UILabelからのスクロール、横方向のみ
/// </summary>
[AddComponentMenu("NGUI/NGUI Extension/UILabelScroll")]
public class NGUIExUILabelScroll : MonoBehaviour {

	/// <summary>
	/// 文字列がこれ以下の時にスクロールしない。
	/// </summary>
	public float scrollThreshold = 456f;
	/// <summary>
	/// 待ち時間
	/// </summary>
	public float delay = 1.5f;
	/// <summary>
	/// 前半部分のスクロール時間
	/// </summary>
	public float firstScrollDuration = 10f;
	/// <summary>
	/// 後半部分のスクロール時間
	/// </summary>
	public float secondScrollDuration = 3f;
	/// <summary>
	/// スクロールしない時にPovotがCenterの時は、スクロールエリアの中心の位置になるため、
	/// Text以外の部分も一緒にスクロールしてしまうため、PivotがLeftの時の位置に補正する必要がある。
	/// </summary>
	public bool pivotCenterInNoScroll = false;

	/// <summary>
	/// Pivotがleftに変わった時の自分のｘ位置
	/// </summary>
	public float XPositionInPivotLeft = -140f;
	/// <summary>
	/// Pivotがcenterに変わった時の自分のｘ位置
	/// </summary>
	public float XPositionInPivotCenter = 0f;

	/// <summary>
	/// スクロールする場合の文字列とスクロールエリアの左右のマージン
	/// </summary>
	public float scrollMargin = 10;
	
	private UILabel _label;
	private TweenPosition _tp;
	private bool _tweenComplete = false;

	// Use this for initialization
	void Awake () {
		_positionOrigin = transform.localPosition;
		_tp = GetComponent<TweenPosition>();
		if(_tp == null){
			// Only a TweenPosition added here is wired to call MoveComplete; an existing one keeps
			// its own callback settings.
			_tp = gameObject.AddComponent<TweenPosition>();
			_tp.eventReceiver = gameObject;
			_tp.callWhenFinished = "MoveComplete";
		}
	}

	private Vector3 _positionOrigin;
	private float _labelWidth;

	void Start()
	{
		_tp = GetComponent<TweenPosition>();
		_label = GetComponent<UILabel>();
	}

	private string _oldText = string.Empty;

	void Update () {
		if(_oldText != _label.text){
			Reset();
			// Width in parent units: e.g. relativeSize.x 40 at scale 12 gives 480, which exceeds
			// the default 456 and scrolls.
			_labelWidth = _label.relativeSize.x * transform.localScale.x;

			Debug.Log("label width = "+_labelWidth);

			if(_labelWidth > scrollThreshold){
				if(pivotCenterInNoScroll){
					this.GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
					this.transform.SetLocalPositionX(XPositionInPivotLeft);
				}
				StartCoroutine("TweenFirst");
			}else{
				if(pivotCenterInNoScroll){
					this.GetComponent<UILabel>().pivot = UIWidget.Pivot.Center;
					this.transform.SetLocalPositionX(XPositionInPivotCenter);
				}
			}
			_oldText = _label.text;
		}
	}

	private void Reset()
	{
		// Stops both phases by name so a text change mid-scroll restarts from the stored origin.
		StopCoroutine("TweenFirst");
		StopCoroutine("TweenSecond");
		_tp.enabled = false;
		transform.localPosition = _positionOrigin;
		_tweenComplete = false;
	}

	IEnumerator TweenFirst()
	{
		yield return new WaitForSeconds(delay);
		Vector3 from = _positionOrigin;
		Vector3 to = _positionOrigin + Vector3.left * (_labelWidth + scrollMargin);
		StartTween(firstScrollDuration, from, to);
	}
	
	IEnumerator TweenSecond()
	{
		Vector3 from = _positionOrigin + Vector3.right * (_labelWidth + scrollMargin);
		Vector3 to = _positionOrigin;
		StartTween(secondScrollDuration, from, to);
		yield return 0;
	}

	void StartTween(float duration, Vector3 from, Vector3 to)
	{
		_tp.Reset();
		_tp.duration = duration;
		// The label is placed at the start point immediately, before the tween is enabled.
		_tp.from = transform.localPosition = from;
		_tp.to = to;
		_tp.enabled = true;
	}

	void MoveComplete()
	{
		if(!_tweenComplete){
			StartCoroutine("TweenSecond");
			_tweenComplete = true;
		}
	}
}
