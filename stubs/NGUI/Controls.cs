// Stand-in for NGUI 2.x's event camera, buttons, slider, checkbox, input, drag cameras, grid and root.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;
	static readonly List<UICamera> mList = new List<UICamera>();

	public static Camera mainCamera
	{
		get {
			mList.RemoveAll(c => c == null);
			return mList.Count > 0 ? mList[0].camera : Camera.main;
		}
	}

	void OnEnable() { mList.Add(this); }
	void OnDisable() { mList.Remove(this); }

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (currentCamera == null) currentCamera = mainCamera;
		if (NGUITools.GetActive(go)) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIButtonSound : MonoBehaviour
{
}

public class UIDragPanelContents : MonoBehaviour
{
}

// Sends functionName with the new (stepped) value to eventReceiver, or to its own object when none is set.
public class UISlider : IgnoreTimeScale
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public int numberOfSteps;
	[SerializeField] float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set {
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			if (v == mValue) return;
			mValue = v;
			if (!string.IsNullOrEmpty(functionName))
				(eventReceiver != null ? eventReceiver : gameObject).SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
		}
	}

	// A receiver set in the scene hears the starting value once.
	void Start()
	{
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
	}
}

public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	[SerializeField] bool mChecked;

	public bool isChecked
	{
		get { return mChecked; }
		set {
			if (value == mChecked) return;
			mChecked = value;
			if (!string.IsNullOrEmpty(functionName))
				(eventReceiver != null ? eventReceiver : gameObject).SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick() { if (enabled) isChecked = !isChecked; }
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set {
			mText = value ?? "";
			if (label == null) label = GetComponentInChildren<UILabel>();
			if (label != null) label.text = mText;
		}
	}
}

public class UIDragCamera : IgnoreTimeScale
{
	public UIDraggableCamera draggableCamera;

	void Awake()
	{
		if (draggableCamera == null) draggableCamera = NGUITools.FindInParents<UIDraggableCamera>(gameObject);
	}

	// Events reach the camera only while this is enabled, its object active and a camera found.
	bool Forwarding { get { return enabled && NGUITools.GetActive(gameObject) && draggableCamera != null; } }

	void OnPress(bool isPressed) { if (Forwarding) draggableCamera.Press(isPressed); }

	void OnDrag(Vector2 delta) { if (Forwarding) draggableCamera.Drag(delta); }

	void OnScroll(float delta) { if (Forwarding) draggableCamera.Scroll(delta); }
}

// Moves its camera against the drag (screen pixels times the root's pixel size, times scale); once
// released, the camera keeps moving by mMomentum (UI units per 60th of a second), which decays. With a
// rootForBounds and a Camera, a released camera's view is kept inside the widgets under rootForBounds.
public class UIDraggableCamera : IgnoreTimeScale
{
	public Transform rootForBounds;
	public Vector2 scale = new Vector2(1f, 1f);
	public float scrollWheelFactor;
	public float momentumAmount = 35f;
	protected Vector2 mMomentum;
	UIRoot mRoot;
	Camera mCam;
	bool mPressed;

	protected void Start()
	{
		mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
		mCam = GetComponent<Camera>();
	}

	public void Press(bool isPressed)
	{
		mPressed = isPressed;
		if (isPressed) mMomentum = Vector2.zero;
		else ConstrainToBounds();
	}

	// Moves the camera back so that its view lies within the world bounds of the widgets under rootForBounds (each
	// widget covering its scale about its position), on each axis where the view is the smaller; stops its momentum.
	void ConstrainToBounds()
	{
		if (rootForBounds == null || mCam == null) return;
		Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
		foreach (UIWidget w in rootForBounds.GetComponentsInChildren<UIWidget>())
			for (int c = 0; c < 4; c++) {
				Vector3 p = w.transform.TransformPoint(new Vector3(c % 2 - 0.5f, c / 2 - 0.5f, 0f));
				min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
				max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
			}
		Rect r = mCam.pixelRect;
		Vector3 lo = mCam.ScreenToWorldPoint(new Vector3(r.x, r.y, 0f)), hi = mCam.ScreenToWorldPoint(new Vector3(r.xMax, r.yMax, 0f));
		var shift = new Vector3(Shift(lo.x, hi.x, min.x, max.x), Shift(lo.y, hi.y, min.y, max.y), 0f);
		if (shift == Vector3.zero) return;
		transform.position += shift;
		mMomentum = Vector2.zero;
	}

	static float Shift(float lo, float hi, float min, float max)
	{
		if (hi - lo >= max - min) return 0f;
		return lo < min ? min - lo : hi > max ? max - hi : 0f;
	}

	public void Drag(Vector2 delta)
	{
		float k = mRoot != null ? mRoot.pixelSizeAdjustment : 1f;
		var offset = new Vector2(-delta.x * k * scale.x, -delta.y * k * scale.y);
		transform.localPosition += (Vector3)offset;
		float m = momentumAmount * 0.01f;
		mMomentum = new Vector2((mMomentum.x + offset.x * m) * 0.5f, (mMomentum.y + offset.y * m) * 0.5f);
	}

	public void Scroll(float delta)
	{
		mMomentum = new Vector2(mMomentum.x - delta * scrollWheelFactor * scale.x, mMomentum.y - delta * scrollWheelFactor * scale.y);
	}

	protected void Update()
	{
		float frames = UpdateRealTimeDelta() * 60f;
		if (mPressed || mMomentum.magnitude < 0.01f) return;
		transform.localPosition += (Vector3)new Vector2(mMomentum.x * frames, mMomentum.y * frames);
		float decay = Mathf.Pow(0.9f, frames);
		mMomentum = new Vector2(mMomentum.x * decay, mMomentum.y * decay);
		ConstrainToBounds();
	}
}

// Lays the active children out in name order, maxPerLine to a row (one when 0), rows going down.
public class UIGrid : MonoBehaviour
{
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) {
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) list.Add(t);
		}
		list = list.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
		int perLine = maxPerLine > 0 ? maxPerLine : 1;
		for (int i = 0; i < list.Count; i++)
			list[i].localPosition = new Vector3(cellWidth * (i % perLine), -cellHeight * (i / perLine), list[i].localPosition.z);
	}
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize }

	public Scaling scalingStyle = Scaling.FixedSize;
	public bool automatic = true;
	public int manualHeight = 960;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	// UI units the root spans vertically.
	public int activeHeight
	{
		get { return automatic || scalingStyle == Scaling.PixelPerfect ? Mathf.Clamp(Screen.height, minimumHeight, maximumHeight) : manualHeight; }
	}

	// UI units per screen pixel.
	public float pixelSizeAdjustment { get { return (float)activeHeight / Screen.height; } }

	// As NGUI does, the root's scale maps its height onto 2 world units (an orthographic camera of size 1).
	void Update()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}
