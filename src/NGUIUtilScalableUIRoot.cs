/// <summary>
/// NGUIで画面サイズに応じてスケーリイングするスクリプト
/// </summary>

using UnityEngine;

/// <summary>
/// NGUIで画面サイズに応じてスケーリイングするスクリプト
/// </summary>
[ExecuteInEditMode]
public class NGUIUtilScalableUIRoot : MonoBehaviour
{	public int manualWidth = 320;
	public int manualHeight = 240;

	UIRoot uiRoot_;

	void Awake() {
		uiRoot_ = GetComponent<UIRoot>();
		mainproc();
	}


	void Start() {
		mainproc();
	}

	private void mainproc()
	{

		if(!uiRoot_ || manualWidth <=0 || manualHeight <= 0)
		{
			return;
		}

		int realManualHeight = manualHeight;

		// nowAspect is the ratio of the screen's height-to-width to the manual height-to-width.
		// For a 640x1136 screen with 320x240 it is 2.37, so manualHeight becomes 568; a screen
		// wider than the manual ratio keeps 240.
		float nowAspect = (float)Screen.height * (float)manualWidth / ((float)Screen.width * (float)manualHeight);

		if(nowAspect > 1)
		{
			realManualHeight = (int)(manualHeight * nowAspect);
		}
		// UIRootのスケーリングスタイルをFixedSizeにし、
		// manualHeightはNGUI側で制限がかかっている(327以下は無視される)ようだったので、minimumHeightをいじることで強引にmanualHeightを指定値にした
		if(uiRoot_.automatic) {
			uiRoot_.automatic = false;
		}
		if(uiRoot_.manualHeight != realManualHeight) {
			uiRoot_.manualHeight = realManualHeight;
		}
		if(uiRoot_.minimumHeight > 1) {
			uiRoot_.minimumHeight = 1;
		}
		if(uiRoot_.maximumHeight < int.MaxValue) {
			uiRoot_.maximumHeight = int.MaxValue;
		}
		if(uiRoot_.scalingStyle != UIRoot.Scaling.FixedSize) {
			uiRoot_.scalingStyle = UIRoot.Scaling.FixedSize;
		}

	}
	/// <summary>
	/// This runs every frame, in the editor as well, so size changes are applied at once. The
	/// fields are written only when they differ.
	/// </summary>
	void Update() {
		mainproc();
	}
}
