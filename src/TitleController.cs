/*
 * Runs the title scene: it shows the loading overlay, stops with a quit-on-close error on a
 * non-genuine install, then makes this object the push-notification receiver and requests update
 * info and title-image info. Each request's callback sets its own finish flag, while Update polls
 * the device token and waits for background music to start. The overlay closes only once audio,
 * image and update info are all done and notification registration has either succeeded or
 * reported an error. OnStart then chooses MyPage, News or Introduction from the stored session and
 * news preferences.
 */
using UnityEngine;
/// <summary>
/// このスクリプトはタイトルシーンで利用する
/// アプリの終了
/// アプリのアップデート判定
/// </summary>
public class TitleController : SceneController {
    private SAPushNotificationManager _manager = null;
    public UITexture jacketImage;
    // 通知の登録にエラーが発生
    private bool _errorNotification = false;
    // オーディオロード完了
    private bool _finishAudio = false;
    // タイトル画像取得完了
    private bool _finishTitleImage = false;
    // アップデート情報取得完了
    private bool _finishUpdateInfo = false;
    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake() {
        EeafBinding.SendConversion("YOUR_APP_ID", "YOUR_PROMOTION_ID", "beatscheme", string.Empty);
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start() {
        NGUIExUILoading.Show(true);
        // 非正規アプリ判定
        if (Application.genuineCheckAvailable && !Application.genuine) {
            BeatMessageBox.ShowError(Localization.instance.Get("aplication_cracked"), BeatErrorHandleType.QuitApplication);
            return;
        }

        _manager = SAPushNotificationManager.Instance;
        // Setting this object as the receiver is how the OnNotificationRegistered and
        // OnNotificationError methods below are reached, so their names must stay as they are.
        _manager.eventReceiver = gameObject;
        _manager.ClearNotifications();
        _manager.QueryDeviceToken();
        BeatAPI.Instance.GetAppUpdateInfo(GetAppUpdateInfoCallback, true);
        BeatAPI.Instance.GetTitleImageInfo(GetTitleImageInfoCallback, true);
    }

    /// <summary>
    /// アプリ更新用
    /// </summary>
    /// <param name="response">Response.</param>
    private void GetAppUpdateInfoCallback(BeatAPIResponse response) {
        if (response.Success) {

            AppUpdateInfo info = (AppUpdateInfo)response;

            // Only an update_flag of NeedToUpdate shows the notice, passing url_scheme along; any other value
            // just marks the step as finished.
            if (info.update_flag == BeatUpdateFlag.NeedToUpdate) {
                BeatMessageBox.ShowUpdateNotice(Localization.instance.Get("inquiry_app_update"), info.url_scheme);
            }
            _finishUpdateInfo = true;
        } else {

            // A failed response shows the error but leaves _finishUpdateInfo false, so the close
            // condition in Update is not met.
            BeatMessageBox.ShowError(response);
        }
    }

    void Update() {
        if (_manager != null && _manager.NeedTokenPolling) {
            _manager.CheckDeviceToken();
        }

        if (!_finishAudio) {
            if (BeatAudioController.Instance.IsPlayingBGM())
            {
                _finishAudio = true;
            }
        }

        // Checked every frame; a notification error counts the same as a successful registration,
        // so the overlay can still close when push setup fails.
        if (_errorNotification || (_manager != null && _manager.IsRegistered)) {
            if (_finishAudio && _finishTitleImage && _finishUpdateInfo) {
                NGUIExUILoading.Close(true);
            }
        }
    }

    // Title画像
    private void GetTitleImageInfoCallback(BeatAPIResponse response)
    {
        if (response.Success){
            TitleImageInfo info = (TitleImageInfo)response;
            // The int-cast last_changed_time goes to the loader, and _finishTitleImage is set
            // later in LoadTitleImageCallback.
            BeatAssetBundleLoader.Instance.LoadTitleImage(LoadTitleImageCallback, (int)info.last_changed_time, null);
        }
        else{
            // A failed info request still counts as finished, so the title screen can open without
            // custom artwork.
            _finishTitleImage = true;
        }
    }

    private void LoadTitleImageCallback(SAAssetBundleLoader.Result result)
    {
        // Null data leaves the jacket texture unchanged, but the step is still marked finished.
        if(result.data != null){
            jacketImage.mainTexture = (Texture2D)result.data;
        }
        _finishTitleImage = true;
    }

    /// <summary>
    /// 通知登録完了
    /// </summary>
    /// <param name="deviceToken">Device token.</param>
    public void OnNotificationRegistered(string deviceToken) {
        string token = BeatPrefs.GetDeviceToken();
        // For example, a stored token A and an incoming token B saves B and resets the registered
        // flag to false; an empty or unchanged token leaves the prefs as they are.
        if (!string.IsNullOrEmpty(deviceToken) && token != deviceToken)
        {
            BeatPrefs.SetDeviceToken(deviceToken);
            BeatPrefs.SetRegisteredNotification(false);
        }
        Debug.Log("Registration Success. token:" + deviceToken);
    }

    /// <summary>
    /// 通知登録失敗
    /// </summary>
    /// <param name="errorId">Error identifier.</param>
    public void OnNotificationError(string errorId) {
        Debug.LogError("Faild to register notification. errorid=" + errorId);
        _errorNotification = true;
    }

    /// <summary>
    /// 本編へ
    /// </summary>
    private void OnStart()
    {
        // With a session id, the news don't-show preference picks MyPage over News; without one
        // the player goes to the intro.
        if (BeatPrefs.ExistsSessionId())
        {
            if (BeatPrefs.IsNewsDontShow())
            {
                Application.LoadLevel("MyPage");
            }
            else
            {
                // ニュース
                Application.LoadLevel("News");
            }
        }
        else
        {
            // オープニングイントロシーン
            Application.LoadLevel("Introduction");
        }
    }
}
