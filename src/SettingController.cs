/*
 * Runs the settings menu: shows the invitation ID from cached user info, opens prefilled
 * invitation and inquiry mails, and loads the restore, help, FAQ, law and policy scenes.
 */
using UnityEngine;

/// <summary>
/// 設定メニューを制御するコントローラークラス
/// </summary>
public class SettingController : SceneController
{
    public UILabel invitationId;
    private UserInfo _userInfo;

    private void Start()
    {
        _userInfo = BeatCache.GetUserInfo();
        invitationId.text = _userInfo.invitation_id;
    }
    
    private void OnShowInvitationMail()
    {
        string subject = Localization.instance.Get("invitation_mail_subject");
        string body = string.Format(
            Localization.instance.Get("invitation_mail_body"),
            _userInfo.invitation_id);
        SAMail.Open(string.Empty, subject, body);
    }
    
    private void OnShowInquiryMail()
    {
        // The cache is read again and null-checked, so the inquiry mail is still built, with an
        // empty nickname, when no user info is cached.
        UserInfo userInfo = BeatCache.GetUserInfo();
        string nickname = string.Empty;
        if (userInfo != null)
        {
            nickname = userInfo.nickname;
        }

        string mailAddress = BeatConfig.SupportMailAddress;
        string subject = Localization.instance.Get("inquiry_mail_subject");
        string deviceName = SystemInfo.deviceModel;
        // The generation is prefixed to the model, so generation G and model M give "G(M)".
        deviceName = iPhone.generation + "(" + deviceName + ")";
        // Arguments fill the template's placeholders {0} to {3] in order: nickname, operating
        // system, device name and app version.
        string body = string.Format(
                                Localization.instance.Get("inquiry_mail_body"),
                                nickname,
                                SystemInfo.operatingSystem,
                                deviceName,
                                BeatConfig.Version);
        SAMail.Open(mailAddress, subject, body);
    }

    private void OnShowRestore()
    {
        Application.LoadLevel("Restore");
    }

    private void OnShowHelp()
    {
        Application.LoadLevel("Help");
    }

    private void OnShowFAQ()
    {
        Application.LoadLevel("Faq");
    }

    private void OnShowLaw()
    {
        Application.LoadLevel("Syoutori");
    }

    private void OnShowPolicy()
    {
        Application.LoadLevel("UserPolicy");
    }
}
