/*
 * Offers two forms: registering with a nickname and an optional invitation ID, and restoring an
 * account with a nickname and password. Start caches the three input validators, and Update
 * re-evaluates them every frame to activate or deactivate the two buttons. Registering logs in
 * first and, if an invitation ID was typed, sends it next; either way the start message follows.
 * Restoring calls the restore API and shows a success message or the error.
 */
using UnityEngine;

/// <summary>
/// 登録画面を制御するコントローラー。登録、復元の2つの処理を提供する。
/// </summary>
public class RegistrationController : SceneController
{
    public UIInput registerNicknameInput;
    public UIInput registerInvitationIdInput;
    public UIInput restoreNicknameInput;
    public UIInput restorePasswordInput;
    public NGUIExUIActivator registerButton;
    public NGUIExUIActivator restoreButton;
    
    private NGUIExUIInputValidator _nickNameValidator;
    /// <summary>
    /// Despite its name, this validator belongs to the restore nickname input.
    /// </summary>
    private NGUIExUIInputValidator _userIdValidator;
    private NGUIExUIInputValidator _passwordValidator;

    private void Start()
    {
        _nickNameValidator = registerNicknameInput.GetComponent<NGUIExUIInputValidator>();
        _userIdValidator = restoreNicknameInput.GetComponent<NGUIExUIInputValidator>();
        _passwordValidator = restorePasswordInput.GetComponent<NGUIExUIInputValidator>();
    }

    /// <summary>
    /// Update runs after Start, so the validators are set before they are read here; each frame
    /// both buttons follow the current input validity.
    /// </summary>
    private void Update()
    {
        // ニックネームのバリデートによりボタンの有効/無効を切り替えの処理。
        if (_nickNameValidator.valid)
        {
            registerButton.Activate(true);
        }
        else
        {
            registerButton.Activate(false);
        }
        
        // ユーザID、パスワードのバリデートによりボタンの有効/無効を切り替えの処理。
        if (_userIdValidator.valid && _passwordValidator.valid)
        {
            restoreButton.Activate(true);
        }
        else
        {
            restoreButton.Activate(false);
        }
    }

    /// <summary>
    /// 新規登録ボタンをクリックしたときの処理
    /// </summary>
    /// <param name="sender">イベントが飛んできたゲームオブジェクト</param>
    private void OnRegister(GameObject sender)
    {
        // A click on a button whose UIButton is disabled is ignored, so an invalid nickname sends
        // no request.
        if (sender.GetComponent<UIButton>().enabled == false)
        {
            return;
        }
        
        string nickname = registerNicknameInput.text;
        BeatAPI.Instance.Login(nickname, LoginCallback);
    }

    private void LoginCallback(BeatAPIResponse response)
    {
        if (response.Success)
        {
            string invitationId = registerInvitationIdInput.text;
            // An empty or null invitation ID skips the invite call and goes straight to the start
            // message.
            if (string.IsNullOrEmpty(invitationId))
            {
                BeatMessageBox.ShowStartBeatMessage();
            }
            else
            {
                BeatAPI.Instance.Invite(invitationId, InvitationCallback);
            }
        }
        else
        {
            BeatMessageBox.ShowError(response);
            response.Log();
        }
    }

    private void InvitationCallback(BeatAPIResponse response)
    {
        if (response.Success == false)
        {
            // An invite failure is only logged, and the start message below is still shown, so a
            // bad invitation ID never blocks the new account.
            response.Log();
        }

        BeatMessageBox.ShowStartBeatMessage();
    }

    /// <summary>
    /// 復元ボタンをクリックしたときの処理
    /// </summary>
    /// <param name="sender">イベントが飛んできたゲームオブジェクト</param>
    private void OnRestore(GameObject sender)
    {
        // Same guard as OnRegister: no restore request while the button is disabled.
        if (sender.GetComponent<UIButton>().enabled == false)
        {
            return;
        }
        
        string nickname = restoreNicknameInput.text;
        string password = restorePasswordInput.text;
        BeatAPI.Instance.Restore(nickname, password, RestoreCallback);
    }

    private void RestoreCallback(BeatAPIResponse response)
    {
        if (response.Success)
        {
            BeatMessageBox.ShowRestoreSuccessMessage();
        }
        else
        {
            BeatMessageBox.ShowError(response);
            response.Log();
        }
    }

    private void OnStartBeat()
    {
        // Replaces the current scene with MyPage.
        Application.LoadLevel("MyPage");
    }
}
