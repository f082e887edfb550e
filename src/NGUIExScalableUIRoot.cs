/*
 * Picks a long (tall-screen) or standard layout from the screen aspect ratio. Each frame it keeps
 * the NGUI UIRoot at a fixed manual height that keeps manualWidth units visible across the screen
 * width. Other components read longLayout, which runs Awake on demand if it has not run yet, so
 * the answer is ready whatever the script order.
 */
using UnityEngine;


[ExecuteInEditMode]
[AddComponentMenu("NGUI/NGUI Extension/Scalable UIRoot")]
public class NGUIExScalableUIRoot : MonoBehaviour {

	private UIRoot _uiRoot;

	private bool _initialized;

	public int manualWidth = 640;
	public int manualHeightOnLongLayout = 1136;
	public int manualHeightOnStandardLayout = 960;

	public float longLayoutAspectRatio = 0.5635f;

	public bool _longLayout;
	public bool longLayout {
		get {
			if(!_initialized)
			{
				Awake ();
			}
			return _longLayout;
		}
		private set {
			_longLayout = value;
		}
	}

	void Awake()
	{
		_uiRoot = GetComponent<UIRoot>();
		var ratio =  (float)Screen.width / (float)Screen.height;
		Debug.Log ("Screen Width=" + Screen.width + " Height=" + Screen.height + " Ratio=" + ratio);
		// Width divided by height at or below 0.5635 counts as long. For example, 640x1136 gives
		// 0.5634, which is long, and 640x960 gives 0.667, which is standard.
		// BeatConfig.ForceLongLayout makes it long regardless.
		if(BeatConfig.ForceLongLayout || ratio <= longLayoutAspectRatio)
		{
			longLayout = true;
		}
		else
		{
			longLayout = false;
		}

		_initialized = true;
	}

	void Update ()
	{
		int mh = longLayout ? manualHeightOnLongLayout : manualHeightOnStandardLayout;
		if (!_uiRoot || manualWidth <= 0 || mh <= 0)
		{
			return;
		}

		int adjustedManualHeight = mh;
		
		// A ratio above 1 means the screen is narrower than the design, so the height grows. For
		// example, long layout on 1080x2340 gives 2340*640/(1080*1136) = 1.2207, and 1136 * 1.2207
		// becomes 1386.
		var ratio = (float)Screen.height * manualWidth/((float)Screen.width * mh);
		if(ratio > 1.0f)
		{
			adjustedManualHeight = (int)(adjustedManualHeight * ratio);
		}
		
		// Switches NGUI to fixed-height mode and opens the minimum and maximum height limits, so
		// the computed height is used as is.
		if(_uiRoot.automatic)
		{
			_uiRoot.automatic = false;
		}
		
		if(_uiRoot.manualHeight != adjustedManualHeight)
		{
			_uiRoot.manualHeight = adjustedManualHeight;
		}
		
		if(_uiRoot.minimumHeight > 1)
		{
			_uiRoot.minimumHeight = 1;
		}
		
		if(_uiRoot.maximumHeight < int.MaxValue)
		{
			_uiRoot.maximumHeight = int.MaxValue;
		}
	}
}
