/*
 * Shows one modal message panel with a chosen button layout and decides what each button does. The
 * static entry points forward to the shared instance and do nothing while it is null. Most show
 * methods first clear per-message state with ResetParams, then store what the buttons will need:
 * retry data, a URL, an event handler, or what No should do. The protected ShowPanel records the
 * button type, turns on one button group and hands the message and color to the base class. OnYes,
 * OnNo, OnClose and OnShop act on that stored state, notify the handler through SendMessage, and
 * then close the panel unless closing was suppressed.
 */
using UnityEngine;

public class BeatMessageBox : NGUIExMessageBox
{
	public GameObject closeButton;
	public GameObject startBeatButton;
	public GameObject yesButton;
	public GameObject noButton;
	public GameObject shopButton;
	public GameObject rightCloseButton;
	
	
	
	/// <summary>
	/// Picks the button group in ShowPanel and the action in each handler. Close, Fatal,
	/// ForceLoadUrl, Quit and DontShowTutorial all fall to the default case and show the close
	/// button.
	/// </summary>
	public enum ButtonType
	{
		Close,
		StartBeat,
		Retry,
		Fatal,
		ReloadCurrentScene,
		ForceLoadUrl,
		
		DontShowTutorial,
		YesNo,
		
		Quit,
		Shop,
	}
	
	/// <summary>
	/// Per-message state; ResetParams clears all of it. OnYes resends this through BeatAPI.Retry
	/// when the button type is Retry.
	/// </summary>
	private BeatAPIRetryInfo _apiRetryInfo = null;
	private SAAssetBundleLoader.Result _assetBundleRetryInfo = null;
	private string _nextUrl;
	private GameObject _eventHandler;
	
	/// <summary>
	/// Set by each error panel so that No loads the start scene.
	/// </summary>
	private bool _loadStartSceneOnNo = false;
	private bool _exitOnNo = false;
	/// <summary>
	/// Only the update notice sets this; while it is true no handler closes the panel.
	/// </summary>
	private bool _dontClose = false;
	
	private ButtonType _buttonType = ButtonType.Close;
	
	/// <summary>
	/// Casts the base class's shared instance to this type.
	/// </summary>
	private static BeatMessageBox Instance {
		get {
			return (BeatMessageBox)NGUIExMessageBox.Instance;
		}
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable ();
	}

	/*
	 * スタティックメソッド
	 */
	public static void Show (string message, ButtonType buttonType, string color=null)
	{
		if (Instance != null) {
			Instance.ShowPanel (buttonType, message, color);
		}
	}
	
	public static void Show (string message, string color=null)
	{
		if (Instance != null) {
			Instance.ShowPanel (message, color);
		}
	}

	/// <summary>
	/// The handler later receives OnMessageBoxYes, OnMessageBoxNo, OnMessageBoxOk or
	/// OnMessageBoxShop.
	/// </summary>
	public static void Show (string message, ButtonType buttonType, GameObject eventHandler)
	{
		if (Instance != null) {
			Instance.ShowPanel (message, buttonType, eventHandler);
		}
	}

	public static void Close ()
	{
		if (Instance != null) {
			Instance.ClosePanel ();
		}
	}

	public static void ShowStartBeatMessage ()
	{
		if (Instance != null) {
			Instance.ShowStartBeatMessagePanel ();
		}
	}
	
	public static void ShowRestoreSuccessMessage ()
	{
		if (Instance != null) {
			Instance.ShowRestoreSucessMessagePanel ();
		}
	}
	
	public static void ShowShopNotice (string message, GameObject eventHandler)
	{
		if (Instance != null) {
			Instance.ShowShopNoticePanel (message, eventHandler);
		}
	}
	
	public static void ShowError (BeatAPIResponse response)
	{
		if (Instance != null) {
			Instance.ShowErrorPanel (response);
		}
	}
	
	public static void ShowError (SAAssetBundleLoader.Result result)
	{
		if (Instance != null) {
			Instance.ShowErrorPanel (result);
		}
	}
	
	public static void ShowError (string message, BeatErrorHandleType type)
	{
		if (Instance != null) {
			Instance.ShowErrorPanel (message, type);
		}
	}

	private void ShowErrorPanel (string message, BeatErrorHandleType type)
	{
		ResetParams ();
		
		_loadStartSceneOnNo = true;
		
		ButtonType buttonType = ConvertFrom (type);
		
		ShowPanel (buttonType, message, errorColor);
	}

	private void ShowErrorPanel (BeatAPIResponse response)
	{
		ResetParams ();
		
		// Kept so that Yes can resend the failed request.
		_apiRetryInfo = response.RetryInfo;
		_loadStartSceneOnNo = true;
		
		ButtonType buttonType = ConvertFrom (response.ErrorType);
		
		// The code goes on its own line; message "Failed" with code 12 becomes "Failed\nCODE:12".
		string message = response.Message + "\nCODE:" + response.ErrorCode;
		ShowPanel (buttonType, message, errorColor);
		
	}
	
	public void ShowErrorPanel (SAAssetBundleLoader.Result result)
	{
		ResetParams ();
		
		// The whole loader result is kept because BeatAssetBundleLoader.Retry takes it back.
		_assetBundleRetryInfo = result;
		_loadStartSceneOnNo = true;
		
		ButtonType buttonType = ConvertFrom (result.errorType);
		
		string message = result.message + "\nCODE:" + result.errorCode;
		ShowPanel (buttonType, message, errorColor);
	}
	
	/// <summary>
	/// Maps Fatal to Fatal, Recoverable to Retry, SceneReloadable to ReloadCurrentScene, and
	/// QuitApplication to Quit. Exceptional, and any value not listed, gives Close.
	/// </summary>
	private ButtonType ConvertFrom (BeatErrorHandleType errorType)
	{
		ButtonType buttonType = ButtonType.Close;
		
		if (errorType == BeatErrorHandleType.Fatal) {
			buttonType = ButtonType.Fatal;
		} else if (errorType == BeatErrorHandleType.Recoverable) {
			buttonType = ButtonType.Retry;
		} else if (errorType == BeatErrorHandleType.SceneReloadable) {
			buttonType = ButtonType.ReloadCurrentScene;
		} else if (errorType == BeatErrorHandleType.Exceptional) {
			buttonType = ButtonType.Close;
		} else if (errorType == BeatErrorHandleType.QuitApplication){
			buttonType = ButtonType.Quit;
		}
		
		return buttonType;
	}

	public static void ShowUpdateNotice (string message, string url)
	{
		if (Instance != null) {
			Instance.ShowUpdateNoticePanel (message, url);
		}
	}

	/// <summary>
	/// ForceLoadUrl shows only the close button, and OnClose opens the URL. Because _dontClose is
	/// set, the panel stays up after the URL opens.
	/// </summary>
	public void ShowUpdateNoticePanel (string message, string url)
	{
		ResetParams ();
		
		_nextUrl = url;
		_exitOnNo = true;
		_dontClose = true;
		
		ShowPanel (ButtonType.ForceLoadUrl, message, null);
	}
	
	public void ShowShopNoticePanel (string message, GameObject eventHandler)
	{
		ResetParams ();
		
		_eventHandler = eventHandler;
		
		ShowPanel (ButtonType.Shop, message, null);
	}

	/// <summary>
	/// The start-beat and restore panels call the protected ShowPanel without this, so they keep
	/// whatever state the previous message left.
	/// </summary>
	private void ResetParams ()
	{
		_nextUrl = null;
		_assetBundleRetryInfo = null;
		_apiRetryInfo = null;
		_eventHandler = null;
		_loadStartSceneOnNo = false;
		_exitOnNo = false;
		_dontClose = false;
	}

	/// <summary>
	/// DisableAllButton runs first so that only the chosen group stays active. Retry,
	/// ReloadCurrentScene and YesNo share the yes/no pair.
	/// </summary>
	protected void ShowPanel (ButtonType buttonType, string message, string color = null)
	{
		_buttonType = buttonType;
		
		this.DisableAllButton ();
		
		switch (buttonType) {
		case ButtonType.StartBeat:
			this.EnableStartBeatButton (true);
			break;
		case ButtonType.Retry:
		case ButtonType.ReloadCurrentScene:
		case ButtonType.YesNo:
			this.EnableYesNoButton (true);
			break;
		case ButtonType.Shop:
			this.EnableShopButton (true);
			break;
		default:
			this.EnableCloseButton (true);
			break;
		}
		
		base.ShowPanel (message, color);
	}
	
	
	public void ShowPanel (string message, ButtonType buttonType, GameObject eventHandler)
	{
		ResetParams ();
		
		_eventHandler = eventHandler;
		
		ShowPanel (buttonType, message, null);
	}
	
	/// <summary>
	/// Plain message with a close button and no stored actions.
	/// </summary>
	public override void ShowPanel (string message, string color = null)
	{
		ResetParams ();
		ShowPanel (ButtonType.Close, message, color);
	}
		
	protected void ShowStartBeatMessagePanel ()
	{
		ShowPanel (ButtonType.StartBeat, Localization.instance.Get ("register_success"), null);
	}
	
	
	protected void ShowRestoreSucessMessagePanel ()
	{
		ShowPanel (ButtonType.StartBeat, Localization.instance.Get ("restore_success"), null);
	}
	
	
	
	private void DisableAllButton ()
	{
		this.EnableStartBeatButton (false);
		this.EnableCloseButton (false);
		this.EnableYesNoButton (false);
		this.EnableShopButton (false);
	}

	private void EnableCloseButton (bool enabled)
	{
		if (this.closeButton != null) {
			this.closeButton.SetActive (enabled);
		}
	}
	
	private void EnableStartBeatButton (bool enabled)
	{
		if (this.startBeatButton != null) {
			this.startBeatButton.SetActive (enabled);
		}
	}

	/// <summary>
	/// Yes and No are always switched together.
	/// </summary>
	private void EnableYesNoButton (bool enabled)
	{
		if (this.noButton != null) {
			this.noButton.SetActive (enabled);
		}
		
		if (this.yesButton != null) {
			this.yesButton.SetActive (enabled);
		}
	}
	
	/// <summary>
	/// The shop layout pairs the shop button with rightCloseButton.
	/// </summary>
	private void EnableShopButton (bool enabled)
	{
		if (this.shopButton != null) {
			this.shopButton.SetActive (enabled);
		}
		if (this.rightCloseButton != null) {
			this.rightCloseButton.SetActive (enabled);
		}
	}

	/// <summary>
	/// The checks are independent rather than else-if, so the handler notification and the close
	/// still run after a built-in action.
	/// </summary>
	private void OnYes ()
	{
		Debug.Log ("OnYes");
		
		// Reloads the level index that is loaded now.
		if (_buttonType == ButtonType.ReloadCurrentScene) {
			Application.LoadLevel (Application.loadedLevel);
			
		}
		
		// Both are checked, but each error panel resets before storing one, so at most one is set.
		if (_buttonType == ButtonType.Retry) {
			if (_apiRetryInfo != null) {
				BeatAPI.Instance.Retry (_apiRetryInfo);
			}
			if (_assetBundleRetryInfo != null) {
				BeatAssetBundleLoader.Instance.Retry (_assetBundleRetryInfo);
			}
		}
		
		if (_buttonType == ButtonType.ForceLoadUrl && !string.IsNullOrEmpty (_nextUrl)) {
			Debug.Log ("Open URL = " + _nextUrl);
			Application.OpenURL (_nextUrl);
		}

		// With DontRequireReceiver, a handler that lacks the method is not an error.
		if (_eventHandler != null) {
			_eventHandler.SendMessage ("OnMessageBoxYes", SendMessageOptions.DontRequireReceiver);
		}
		
		if (!_dontClose) {
			ClosePanel ();
		}
	}
	
	private void OnNo ()
	{
		Debug.Log ("OnNo");
		
		// Error panels go back to the start scene; the update notice quits instead.
		if (_loadStartSceneOnNo) {
			Application.LoadLevel (BeatConfig.StartSceneName);
		}
		
		if (_exitOnNo) {
			Application.Quit ();
		}
		
		if (_eventHandler != null) {
			_eventHandler.SendMessage ("OnMessageBoxNo", SendMessageOptions.DontRequireReceiver);
		}
		
		if (!_dontClose) {
			ClosePanel ();
		}
	}
	
	/// <summary>
	/// Quit exits the application, Fatal loads the start scene, and ForceLoadUrl opens the stored
	/// URL. The handler gets OnMessageBoxOk.
	/// </summary>
	private void OnClose ()
	{
		Debug.Log (_buttonType);
		
		if (_buttonType == ButtonType.Quit) {
			Application.Quit ();
		}
		
		if (_buttonType == ButtonType.Fatal) {
			Application.LoadLevel (BeatConfig.StartSceneName);
		}
		
		
		if (_buttonType == ButtonType.ForceLoadUrl && !string.IsNullOrEmpty (_nextUrl)) {
			Debug.Log ("Open URL = " + _nextUrl);
			Application.OpenURL (_nextUrl);
		}
		
		if (_eventHandler != null) {
			_eventHandler.SendMessage ("OnMessageBoxOk", SendMessageOptions.DontRequireReceiver);
		}
		
		if (!_dontClose) {
			ClosePanel ();
		}
	}
	
	/// <summary>
	/// Only notifies the handler; it has no built-in action.
	/// </summary>
	private void OnShop ()
	{
		if (_eventHandler != null) {
			_eventHandler.SendMessage ("OnMessageBoxShop", SendMessageOptions.DontRequireReceiver);
		}
		
		if (!_dontClose) {
			ClosePanel ();
		}
	}
}
