/*
 * Shows or removes a tutorial overlay for one scene according to a per-scene preference, keyed by
 * sceneName or, when that is empty, by the loaded level name. Closing hides the overlay's children
 * and asks a Yes/No question whose answer is saved as that preference before the object is
 * destroyed.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour {

    public string sceneName = null;
    private string _sceneName;

    public bool showOnAwake = true;

    void Awake() {
        if (string.IsNullOrEmpty(sceneName)) {
            _sceneName = Application.loadedLevelName;
        } else {
            _sceneName = sceneName;
        }
        if (BeatPrefs.IsTutorialEnabled(_sceneName)) {
            if (showOnAwake)
            {
                Show();
            }
            else
            {
                // Enabled but not shown on awake, the overlay stays inactive until Show is called.
                gameObject.SetActive(false);
            }
        } else {
            // A disabled tutorial destroys the whole object at once.
            Close();
        }

    }

    /// <summary>
    /// 閉じるボタンイベント
    /// 確認ボックスを表示する
    /// </summary>
    private void OnClose() {
        DisableShow();
        // This GameObject is passed to the message box, and it is where the OnMessageBoxYes and
        // OnMessageBoxNo handlers below live.
        BeatMessageBox.Show(Localization.instance.Get("tutorial_confirm"), BeatMessageBox.ButtonType.YesNo, gameObject);
    }

    /// <summary>
    /// 「はい」イベント
    /// チュートリアルを有効にして閉じる
    /// </summary>
    private void OnMessageBoxYes() {
        BeatPrefs.SetTutorialEnabled(_sceneName, true);
        Close();
    }

    /// <summary>
    /// 「いいえ」イベント
    /// チュートリアルを無効にして閉じる
    /// </summary>
    private void OnMessageBoxNo() {
        BeatPrefs.SetTutorialEnabled(_sceneName, false);
        Close();
    }

    /// <summary>
    /// 表示を無効にする
    /// </summary>
    private void DisableShow() {
        // Enumerating a Transform walks its direct children, so only they are hidden and the root
        // stays active until Close.
        foreach (Transform t in GetComponentInChildren<Transform>()) {
            if (t != transform) {
                t.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close() {
        Destroy(gameObject);
    }

    /// <summary>
    /// 表示
    /// </summary>
    public void Show() {
        gameObject.SetActive(true);
    }
}
