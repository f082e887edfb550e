/*
 * Runs the home screen showing profile, currency, item counts, stamina and the player's card.
 * Start may fetch loading tips; StartLoad then makes sure the encryption key is loaded and starts
 * a fixed chain. The chain runs user info, card steps when a card is set, notification
 * registration when needed, login bonus, message list, a minimum wait for tips, then
 * FinishStartup. Each step runs from the previous step's success callback, and most failures show
 * an error and stop. Button states then follow stamina and item counts every frame.
 */
using UnityEngine;
using System.Collections;

public class MyPageController : SceneController {
    public UILabel nickName;
    public UILabel level;
    public UILabel exp;
    public UILabel coin;
    public UILabel bonusPlus;
    public UILabel boostFull;
    public UILabel staminaFull;
    public UILabel stamina;
    public UILabel cardLevel;
    public UISlider nextLevel;
    public UISlider nextCardLevel;
    public UILabel nextCardLevelLabel;
    public GameObject cardBase;
    public UITexture cardImage;
    public NGUIExUIActivator chargeButton;
    public NGUIExUIActivator playButton;
    public NGUIExUIActivator messageButton;
    public BeatStaminaIndicatorController staminaIndicator;
    UserInfo _userInfo;
    CardDetail _myCard;
    CardList _cardList;
    float _loadStartTime;

    /// <summary>
    /// When the shop modal reports that it changed user info, that data goes through
    /// GetUserInfoCallback, which re-runs the rest of the startup chain.
    /// </summary>
    void OnEnable() {
        if (ModalManager.Instance != null) {
            GameObject modal = ModalManager.Instance.GetModal("Shop");

            if (modal != null) {
        		ShopController shop = modal.GetComponent<ShopController>();
                        if (shop.IsUpdateUserInfo) {
                          GetUserInfoCallback(shop.UserInfo);
                  }
    		}
    	}
    }
    
	void Start()
	{
        // A ShowTipsOnLoad object marks that tips should be shown. It is destroyed so the tips are
        // fetched only once, and StartLoad then runs from the tips callback instead of here.
        var showTipsOnLoad= FindObjectOfType(typeof(ShowTipsOnLoad)) as ShowTipsOnLoad;
        if (showTipsOnLoad != null) {
            Destroy(showTipsOnLoad.gameObject);
            BeatAPI.Instance.GetTipsList(GetTipsListCallback, false);
            return;
        }
        
        NGUIExUILoading.Show(true);
        StartLoad();
    }
    
    void GetTipsListCallback(BeatAPIResponse response)
    {
        if (response.Success) {
            TipsList tipsList = (TipsList)response;
            NGUIExUILoading.ShowWithTips(tipsList.GetTips(), true);
        } else {
            // If tips fail to load, the plain overlay is shown and loading still continues.
            NGUIExUILoading.Show(true);           
        }

        StartLoad();
    }

    void StartLoad()
    {
        // The start time lets PreFinishStartup keep tips visible for a minimum duration.
        _loadStartTime = Time.time;
        cardBase.SetActive(false);
        if (BeatEncryptionKey.Instance.IsLoaded) {
            OnKeyLoad();
        } else {
            // The key loader calls back by method name on this object, so OnKeyLoad must keep that
            // name.
            BeatEncryptionKey.Instance.Load(gameObject, "OnKeyLoad");
        }
    }

    void OnKeyLoad()
    {
		// Checked again because this method is also reached from the loader's callback. Without a
		// key, the chain stops with an error.
		if (BeatEncryptionKey.Instance.IsLoaded) {
			BeatAPI.Instance.GetUserInfo(GetUserInfoCallback);
        } else {
			NGUIExMessageBox.ShowError(Localization.instance.Get("failed_to_access_server"));
        }
    }
    
    void GetUserInfoCallback(BeatAPIResponse response)
    {
        if (!response.Success) {
            BeatMessageBox.ShowError(response);
            return;
        }
        _userInfo = (UserInfo)response;

        // A card id of zero means no card is set, so the card steps are skipped and the card area
        // stays hidden.
        if (_userInfo.my_user_card_id != 0) {
            BeatAPI.Instance.GetCardList(GetCardListCallback, false);
        } else {
            RegisterNotification();
        }
    }

    void GetCardListCallback(BeatAPIResponse response)
    {
        if (response.Success) {
            _cardList = (CardList)response;
            BeatAPI.Instance.GetCardDetail(_userInfo.GetMyCardId(), GetCardDetailCallback, false);         
        } else {
            BeatMessageBox.ShowError(response);
        }     
    }

    void GetCardDetailCallback(BeatAPIResponse response)
    {
        if (!response.Success) {
            BeatMessageBox.ShowError(response);
            return;
        }
        _myCard = (CardDetail)response;
        UserInfo.MyCard userMyCard = _userInfo.GetMyCard();
        cardLevel.text = userMyCard.level.ToString();
        float ratio = userMyCard.RatioToNextLevel();
        nextCardLevel.sliderValue = ratio;
        // The ratio is shown as a percentage, so 0.456 gives 46%.
        nextCardLevelLabel.text = Mathf.RoundToInt(ratio * 100.0f) + "%";
        cardBase.SetActive(true);
        RegisterNotification();
    }

    void RegisterNotification()
    {
        string token = BeatPrefs.GetDeviceToken();
        // Registration is sent only when not yet recorded as done and a device token is stored.
        // The login bonus follows either way.
        if (!BeatPrefs.IsNotificationRegistered && !string.IsNullOrEmpty(token)) {
            BeatAPI.Instance.RegisterNotification(token, RegisterNotificationCallback);
        } else {
            GetLoginBonus();
        }
    }

    void RegisterNotificationCallback(BeatAPIResponse response)
    {
        if (response.Success) {
            BeatPrefs.SetRegisteredNotification(true);
        } else {
            BeatMessageBox.ShowError(response);
            response.Log();
        }
        // A registration failure is shown and logged but does not block the login bonus.
        GetLoginBonus();
    }

    void GetLoginBonus()
    {
        BeatAPI.Instance.GetLoginBonus(GetLoginBonusCallback);
    }
    
    void GetLoginBonusCallback(BeatAPIResponse response)
    {
        if (response.Success) {
            LoginBonus loginBonus = (LoginBonus)response;
            // The bonus message appears only when it is non-empty and its day count differs from
            // the stored one. The count is stored so the same day does not show the message again.
            if (!string.IsNullOrEmpty(loginBonus.login_message) && !BeatPrefs.EqualLoginDateCount(loginBonus.login_day_count)) {
                BeatPrefs.SetLoginDateCount(loginBonus.login_day_count);
                BeatMessageBox.Show(loginBonus.login_message);
            }
            BeatAPI.Instance.GetMessageList(GetMessageListCallback, false);
        } else {
            BeatMessageBox.ShowError(response);
        }
    }
    
    void GetMessageListCallback (BeatAPIResponse response)
    {
        if (response.Success) {
            MessageList messageList = (MessageList)response;
            messageButton.Activate(messageList.HasNewMessage);
            StartCoroutine(PreFinishStartup());
        } else {
            BeatMessageBox.ShowError(response);
            response.Log();
        }
    }

    // Wait until tips is shown in the minimum duration
    IEnumerator PreFinishStartup() {
        // For example, with a 3 second minimum and 1.2 seconds of loading, the coroutine waits
        // another 1.8 before finishing.
        if (NGUIExUILoading.IsTipsEnabled) {
            float elapsedTime = Time.time - _loadStartTime;
            if (elapsedTime < BeatConfig.TipsMinimumDuration) {
                yield return new WaitForSeconds(BeatConfig.TipsMinimumDuration - elapsedTime);
            }
        }
        FinishStartup();
    }

    void FinishStartup ()
    {
        NGUIExUILoading.Close(true);
        int cardId = _userInfo.GetMyCardId();
        if (cardId != 0) {
            // The card image loads in the background and is shown only when its data arrives.
            BeatAssetBundleLoader.Instance.LoadCardImage(LoadCardImageBundleCallback, cardId, (int)_cardList.Get(cardId).last_changed_time_original, null);
        }
        UpdateUI();
        ModalManager.Instance.Initialize(); // Initialize after Login/GetUserInfo is finished
    }

    void LoadCardImageBundleCallback(SAAssetBundleLoader.Result result)
    {
        if (result.data != null) {
            cardImage.gameObject.SetActive(true);
            cardImage.GetComponent<UITexture>().mainTexture = (Texture2D)result.data;
        }
    }
    
    void Update()
    {
        // Buttons update only after UpdateUI has filled staminaFull, since CanCharge parses that
        // text and int.Parse throws on an empty string.
        if (_userInfo != null && !string.IsNullOrEmpty(staminaFull.text)) {
            chargeButton.Activate(CanCharge);
            playButton.Activate(StaminaManager.Instance.Stamina.stamina > 0);
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            // This object is passed to the message box so that a Yes answer reaches
            // OnMessageBoxYes.
            BeatMessageBox.Show(Localization.instance.Get("inquiry_quit_app"), BeatMessageBox.ButtonType.YesNo, gameObject);
        }

    }

    void OnMessageBoxYes()
    {
        var quit = FindObjectOfType(typeof(SAQuit)) as SAQuit;
        quit.QuitApplication(gameObject);                       
    }

    void UpdateUI() {
        nickName.text = _userInfo.nickname;
        nickName.FitText();
        level.text = _userInfo.level.ToString();
        exp.text = _userInfo.sum_exp.ToString();
        coin.text = _userInfo.coin.ToString();
        bonusPlus.text = _userInfo.CountPlayItem(PlayItem.Type.BonusPlus).ToString();
        boostFull.text = _userInfo.CountPlayItem(PlayItem.Type.BoostFull).ToString();
        staminaFull.text = _userInfo.CountPlayItem(PlayItem.Type.StaminaFull).ToString();
        nextLevel.sliderValue = _userInfo.RatioToNextLevel();
    }
    
    bool CanCharge {
        get {
        	int staminaFullCount = int.Parse(staminaFull.text);
        	// Charging needs at least one stamina-full item and empty stamina.
        	return staminaFullCount > 0 && 
        		StaminaManager.Instance.Stamina.IsEmpty;
        }
    }
    
    void OnShowRanking(GameObject sender)
    {
        ModalManager.Instance.ShowModal("RankingMusicList");
    }    



    void OnPlay(GameObject sender)
    {
        if (sender.GetComponent<UIButton>().enabled) {
            Application.LoadLevel("MusicSelect");
        }
    }
    
    void OnShowSetting(GameObject sender)
    {
		Application.LoadLevel("Setting");
    }
    
    void OnCharge(GameObject sender)
    {
        // When charging is not allowed, an explanation is shown instead. Otherwise the item is
        // used only if the sender's button is enabled.
        if (!CanCharge) {
            NGUIExMessageBox.ShowError(Localization.instance.Get("charge_button_description"));        	
        	return;
        }
        
        if (sender.GetComponent<UIButton>().enabled) {
            BeatAPI.Instance.UsePlayItem(new PlayItem.Type[] {PlayItem.Type.StaminaFull}, OnUsePlayItemCallback);
        }
    }
    
    void OnUsePlayItemCallback(BeatAPIResponse response)
    {
        if (response.Success) {
            // Refreshing user info re-runs the startup chain, which redraws counts and stamina.
            BeatAPI.Instance.GetUserInfo(GetUserInfoCallback);
        } else {
            BeatMessageBox.ShowError(response);
        }
    }
    
    void OnShowMessage()
    {
        Application.LoadLevel("Message");
    }
    
    void OnShowShop()
    {
        ModalManager.Instance.ShowModal("Shop");
        // The shop modal opens set to the extra card shop.
        ModalManager.Instance.GetModal("Shop").GetComponent<ShopController>().SetShopId(ShopId.ExCard);
    }
   
    void OnShowCard()
    {
        Application.LoadLevel("Card");
    }
}
