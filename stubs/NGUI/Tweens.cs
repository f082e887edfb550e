// Stand-in for NGUI 2.x's real-time helper and tweens (IgnoreTimeScale, UITweener, TweenPosition, TweenColor, TweenAlpha).
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
	float mLast = -1f;

	void OnEnable() { mLast = -1f; }

	// Seconds of real time since the last call (0 on the first call after enabling).
	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		float delta = mLast < 0f ? 0f : now - mLast;
		mLast = now;
		return delta;
	}
}

/// <summary>
/// Always runs on real time and plays once along a straight line; NGUI's UITweener can also use
/// scaled time, loop, ping-pong and ease through a curve.
/// </summary>
public abstract class UITweener : IgnoreTimeScale
{
	public float duration = 1f;
	public float delay;
	public GameObject eventReceiver;
	public string callWhenFinished;
	float mFactor;
	bool mForward = true;
	float mWait = -1f;

	void Update()
	{
		float dt = UpdateRealTimeDelta();
		if (mWait < 0f) {
			mWait = delay;
			if (mFactor == (mForward ? 1f : 0f)) mFactor = mForward ? 0f : 1f;
		}
		if (mWait > 0f) {
			mWait -= dt;
			return;
		}
		float step = duration > 0f ? dt / duration : 1f;
		mFactor = Mathf.Clamp01(mFactor + (mForward ? step : -step));
		Sample(mFactor);
		if (mFactor != (mForward ? 1f : 0f)) return;
		mWait = -1f;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	public void Play(bool forward)
	{
		mForward = forward;
		enabled = true;
	}

	public void Reset()
	{
		mFactor = mForward ? 0f : 1f;
		mWait = -1f;
		Sample(mFactor);
	}

	protected abstract void Sample(float t);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float t) { transform.localPosition = from + (to - from) * t; }
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void Sample(float t)
	{
		// Tints only a widget; NGUI's TweenColor also tints a light or a material.
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = new Color(Mathf.Lerp(from.r, to.r, t), Mathf.Lerp(from.g, to.g, t), Mathf.Lerp(from.b, to.b, t), Mathf.Lerp(from.a, to.a, t));
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float alpha
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.alpha : 0f; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.alpha = value; }
	}

	protected override void Sample(float t) { alpha = Mathf.Lerp(from, to, t); }
}
