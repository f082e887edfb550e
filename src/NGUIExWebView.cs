/*
 * Places a native web view over this widget's screen rectangle. Start finds the UIRoot and
 * NGUIExScalableUIRoot above it, can stretch the widget for long layout, and shows the loading
 * overlay. It then initialises and runs one Update, so margins are set before Load. Each Update
 * turns the widget's centre and local scale into pixel margins from each screen edge and sends
 * them only when they change. The overlay closes on load complete, on error, or after timeout
 * seconds.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Web View")]
public class NGUIExWebView : SAWebView {
	
	public bool autoExtendOnLongLayout;
	public float timeout = 20f;
	
	private UIRoot _uiRoot;
	private NGUIExScalableUIRoot _scalable;
	private int _marginTop;
	private int _marginBottom;
	private int _marginLeft;
	private int _marginRight;

	private int _beforeMarginTop;
	private int _beforeMarginBottom;
	private int _beforeMarginLeft;
	private int _beforeMarginRight;
	private float _elapsedTime;
	
	void Start () 
	{	
		_uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
		_scalable = NGUITools.FindInParents<NGUIExScalableUIRoot>(gameObject);
		
		if (autoExtendOnLongLayout && _scalable.longLayout)
		{
			ExtendHeight();
		}
		
		NGUIExUILoading.Show(true);
		
		Initialize();
		
		Update();
		Load(false);
	}
	
	void Update () {
		
		float pixelSizeAdjustment = _uiRoot.pixelSizeAdjustment;
		Vector3 point = Camera.main.WorldToScreenPoint(transform.position);
		
		float width = transform.localScale.x;
		float height = transform.localScale.y;
		float screenX = point.x;
		float screenY = point.y;
		
		// Scale over pixelSizeAdjustment gives pixels, and screen y counts from the bottom: height
		// 960, centre 480 and size 400 give top and bottom margins of 280.
		_marginTop = (int)(Screen.height - screenY - ((height / pixelSizeAdjustment) / 2));
		_marginBottom = Screen.height - (int)(_marginTop + (height / pixelSizeAdjustment));
		_marginLeft = (int)(screenX - ((width / pixelSizeAdjustment) / 2));
		_marginRight = Screen.width - (int)(_marginLeft + (width / pixelSizeAdjustment));
		
		if (_beforeMarginTop != _marginTop || _beforeMarginBottom != _marginBottom
			|| _beforeMarginLeft != _marginLeft || _beforeMarginRight != _marginRight)
		{
			_beforeMarginTop = _marginTop;
			_beforeMarginBottom = _marginBottom;
			_beforeMarginLeft = _marginLeft;
			_beforeMarginRight = _marginRight;
			
			webViewObject.SetMargins(_marginLeft, _marginTop, _marginRight, _marginBottom);
		}
		
		// -1 marks the timeout as already handled.
		if (_elapsedTime != -1f)
		{
			_elapsedTime += Time.deltaTime;
			if (_elapsedTime >= timeout)
			{
				NGUIExUILoading.Close(true);
				_elapsedTime = -1f;
			}
		}
	}
	
	void ExtendHeight()
	{
		float baseHeight = transform.localScale.y;
		float basePosY = transform.localPosition.y;
		
		// Grows the height by the gap between the two manual heights and lowers the centre by
		// half, keeping the top edge fixed: 1136 against 960 adds 176 and lowers it 88.
		float offset = _scalable.manualHeightOnLongLayout - _scalable.manualHeightOnStandardLayout;
		
		float newHeight = baseHeight + offset;
		float newPosY = basePosY - (offset / 2);
		
		transform.localPosition = new Vector3(transform.localPosition.x, newPosY, transform.localPosition.z);
		transform.localScale = new Vector3(transform.localScale.x, newHeight, transform.localScale.z);	
	}
	
	protected override void OnLoadComplete() {
		NGUIExUILoading.Close(true);
		SetVisible(true);
	}
	
	protected override void OnLoadError(int errorCode, string errorDomain, string errorMessage) {
		NGUIExUILoading.Close(true);
	}
}
