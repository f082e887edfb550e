/*
 * Shows the player's nickname as the user ID and their password, both read from the cached user
 * info in Start. OnShowRestoreMail fills the localized mail template with the same two values and
 * opens a mail draft with an empty recipient.
 */
using UnityEngine;

/// <summary>
/// プレイヤーの情報を表示し、メール送信の機能を提供するコントローラークラス
/// </summary>
public class RestoreController : MonoBehaviour
{
    public UILabel userId;
    public UILabel password;
    private UserInfo _userInfo;

    private void Start()
    {
        _userInfo = BeatCache.GetUserInfo();
        userId.text = _userInfo.nickname;
        password.text = _userInfo.password;
    }
    
    private void OnShowRestoreMail()
    {
        string subject = Localization.instance.Get("restore_mail_subject");
        string body = string.Format(
            Localization.instance.Get("restore_mail_body"),
            _userInfo.nickname,
            _userInfo.password);
        SAMail.Open(string.Empty, subject, body);
    }
}
