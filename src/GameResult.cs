/*
 * Shows the outcome of a finished play and controls what the player can do next. Start reads the
 * play's counts from a MusicGameResultData object carried over from the play scene and sends the
 * score and rank to the server. The callbacks then fetch user info, the music list and the card
 * list in that order, and only the last of them runs UpdateUI. UpdateUI fills the labels, shows a
 * high-score popup if one is due, and otherwise starts the level/exp animation; when that
 * animation completes, the page and shop buttons are enabled. Draw card and replay share one slot,
 * and Update keeps the charge and replay buttons in step with stamina once the animation is done.
 */
using UnityEngine;

public class GameResult : SceneController
{
	//スコア表示系
	public UILabel totalScore;
	public UILabel excellentNum;
	public UILabel goodNum;
	public UILabel missNum;
	public UILabel comboNum;

	//SかAかBかC
	public UILabel clearRank;

	//also BonusScore
	public UILabel baseScore;
	public UILabel itemBonus;
	public UILabel levelBonus;
	public UILabel cardBonus;
	public UILabel gameBonus;

	//楽曲名
	public UILabel musicTitle;
	public UILabel staminaFull;

	//used SlideBar
	public UILabel stamina;
	public UILabel level;
	public UILabel exp;
	public UISlider nextLevel;
	public NGUIExMultipleIndicatorController staminaIndicator;

	public NGUIExUIActivator chargeButton;
	public NGUIExUIActivator drawCardButton;
	public NGUIExUIActivator replayButton;
	public NGUIExUIActivator mypageButton;
	public NGUIExUIActivator shopButton;

	public UISprite highScore;

	public UISprite stageClear;

	public UISprite notCleared;

	//レベルアップサウンド
	public AudioClip levelUpSound;

	//モーダル
	public ModalManager modalManager;

	public GameObject cardgetAnimationPrefab;
	public NGUIExUIScreen animationScreen;

	private MusicGameResultData	m_ResultData;

	//Result
	private string[]	m_ResultChar = {"S","A","B","C","D","E","F"};
	/// <summary>
	/// JadgeRank reads this array in pairs and compares only against the second value of each pair,
	/// which gives the cut-offs 0.9, 0.8, 0.7, 0.6 and 0.5 for S to D; anything lower gets E.
	/// </summary>
	private float[]		m_ResultThreshold = { 1.0f,0.9f,0.89f,0.80f,0.79f,0.70f,0.69f,0.60f,0.59f,0.50f};
	//判定結果判定可否(表示切替用)
	private int			m_RankIdx;

	private UserInfo _userInfo;
	private MusicList _musicList;
	private CardList _cardList;

	private int _playMusicId;
	private int _basePoint;
	private int _itemBonus;
	private int _cardBonus;
	private int _levelBonus;
	private int _speedBonus;
	private int _totalPoint;

	private bool _cardDrawn;
	private int _beforeLevel;
	private float _beforeExpRatio;

	private bool _highScoreUpdated;
	private bool _highScoreNoticeShown;

	private Animation _playingAnimation;
	private LevelUpAnimation _levelupAnimation;

	void Awake()
	{
		// Both clear sprites start hidden, and ShowResult turns on exactly one of them.
		stageClear.gameObject.SetActive(false);
		notCleared.gameObject.SetActive(false);
		// An AudioSource is added only when a level-up clip is assigned; ShowPopupWithSound plays
		// through it.
		if(levelUpSound != null)
		{
			if(audio == null)
			{
				gameObject.AddComponent<AudioSource>();
			}
			audio.playOnAwake = false;
			audio.loop = false;
			audio.clip = levelUpSound;
		}
		_levelupAnimation = GetComponent<LevelUpAnimation>();
	}

	// Use this for initialization
	void Start () {
		// The loading overlay stays up through the whole request chain until UpdateUI closes it.
		NGUIExUILoading.Show(true);
		// The result object must have survived from the play scene; OnRetry and OnHome destroy it
		// on the way out.
		GameObject dataobject = GameObject.Find("MusicGameResultData");
		this.m_ResultData = dataobject.GetComponent<MusicGameResultData>();
		this._playMusicId = BeatPrefs.GetPlayMusicId();
		SendPlayResult();
	}

	//ショップがアップデートされたら
	void OnEnable()
	{
		// Coming back from the shop modal with changed user info, such as bought items, refreshes
		// the screen with the shop's copy.
		if (ModalManager.Instance != null)
		{
			GameObject m = ModalManager.Instance.GetModal("Shop");
			if (m != null)
			{
				ShopController c = m.GetComponent<ShopController>();
				if( c.IsUpdateUserInfo ){
					ReloadUserInfoCallback( c.UserInfo);
				}
			}
		}
	}

	void SendPlayResult()
	{
		int difficulty = BeatPrefs.GetPlayDifficulty();
		int speed = BeatUtil.InternalSpeedToSpeed(BeatPrefs.GetPlaySpeed());
		string difficultyStr = BeatUtil.DifficultyToString(difficulty);
		_basePoint = m_ResultData.m_TotalScore;
		// The rank is computed from the local judge counts at send time, and the base score is the
		// play's own total.
		BeatAPI.Instance.SendPlayResult(_playMusicId, JadgeRank, difficultyStr, speed, _basePoint, IsUseBonusPlus(), SendPlayResultCallback, true);
	}

	void SendPlayResultCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			PlayResult result = (PlayResult) response;
			_itemBonus = result.bonus_score_item;
			_cardBonus = result.bonus_score_my_card;
			_levelBonus = result.bonus_score_user_level;
			_speedBonus = result.bonus_score_game_speed;
			// For example, base 10000 with bonuses 500, 300, 200 and 0 gives a total of 11000.
			_totalPoint = _basePoint + _itemBonus + _cardBonus + _levelBonus + _speedBonus;
			// The cached user info is read before the fresh copy is requested below, so its level
			// and ratio become the start point of the level animation.
			UserInfo userInfo = BeatCache.GetUserInfo();
			_beforeLevel = userInfo.level;
			_beforeExpRatio = userInfo.RatioToNextLevel();
			// The server's score is compared with the cached best for this music, so the
			// high-score flag reflects the state before this play.
			int highScore = userInfo.GetHighScore(_playMusicId, Ranking.Period.None);
			if (result.score > highScore)
			{
				_highScoreUpdated = true;
			}
			// Each success callback starts the next request, so user info, the music list and the
			// card list arrive strictly in sequence.
			BeatAPI.Instance.GetUserInfo(GetUserInfoCallback, false, true);
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	void GetUserInfoCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			_userInfo = (UserInfo) response;
			BeatAPI.Instance.GetMusicList(GetMusicListCallback, true, true);
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	void ReloadUserInfoCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			_userInfo = (UserInfo) response;
			UpdateUI();
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	void GetMusicListCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			_musicList = (MusicList) response;
			BeatAPI.Instance.GetCardList(GetCardListCallback, true, true);
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	void GetCardListCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			_cardList = (CardList) response;
			UpdateUI();
			modalManager.Initialize();
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	void Update()
	{
		// Nothing runs until user info is loaded and the level animation has finished.
		if (_userInfo != null && _levelupAnimation.IsCompleted)
		{
			// The label is empty until UpdateUI fills it, and CanCharge parses it, so this guard
			// keeps the parse from running on an empty string.
			if (!string.IsNullOrEmpty(staminaFull.text))
			{
				chargeButton.Activate(CanCharge);
			}
			if (StaminaManager.Instance.Stamina.IsEmpty)
			{
				//チケットがない場合はボタンを押せないようにする
				replayButton.Activate(false);
			}
			else
			{
				replayButton.Activate(true);
			}
		}
		// The card-get popup can be closed only once its animation has stopped playing.
		if (_playingAnimation != null && !_playingAnimation.isPlaying)	// override to enable to close animation popup
		{
			animationScreen.Closable = true;
		}
	}

	void UpdateUI()
	{
		musicTitle.text = _musicList.GetMusicTitle(_playMusicId);

		exp.text = _userInfo.sum_exp.ToString();

		staminaFull.text = _userInfo.CountPlayItem(PlayItem.Type.StaminaFull).ToString();

		// On the first call the animation has not run, so the buttons stay disabled. Later calls,
		// after a card draw or a reload, come after it has completed.
		if (_levelupAnimation.IsCompleted)
		{
			bool isCardBoxFull = _userInfo.IsCardBoxFull;
			bool isGameOver = m_ResultData.m_GameOver;
			// My page becomes available only when no card draw is pending: the game was lost, a
			// card was already drawn, or the box is full.
			mypageButton.Activate(isGameOver || _cardDrawn || isCardBoxFull);
			ActivateDrawCardOrReplayButton(false);
		}
		else
		{
			mypageButton.Activate(false);
			ActivateDrawCardOrReplayButton(true);
		}

		ShowResult();

		// The high-score popup takes the callback path, so the level animation starts from
		// OnMessageBoxOk after the popup closes. The flag stops the popup from repeating on later
		// UpdateUI calls.
		if (_highScoreUpdated && !_highScoreNoticeShown)
		{
			string msg = Localization.instance.Get("high_score");
			ShowPopupWithSound(msg,true);
			_highScoreNoticeShown = true;
		}else{
			PlayLevelupAnimation();
		}

		NGUIExUILoading.Close(true);
	}

	void PlayLevelupAnimation()
	{
		float cardNextExp = _userInfo.RatioToNextLevel();
		// Once completed, the animation is not replayed by later UpdateUI calls.
		if (!_levelupAnimation.IsCompleted)
		{
			_levelupAnimation.StartAnimation(_beforeLevel, _userInfo.level, _beforeExpRatio, cardNextExp, OnLevelAnimationComplete);
		}
	}

	void OnLevelAnimationComplete()
	{
		// The level-up popup uses the plain path, so closing it triggers nothing further.
		if (_userInfo.level > _beforeLevel)
		{
			string msg = string.Format(Localization.instance.Get("level_up"), _beforeLevel, _userInfo.level);
			ShowPopupWithSound(msg, false);
		}
		bool isCardBoxFull = _userInfo.IsCardBoxFull;
		bool isGameOver = m_ResultData.m_GameOver;
		mypageButton.Activate(isGameOver || _cardDrawn || isCardBoxFull);
		ActivateDrawCardOrReplayButton(false);
		shopButton.Activate(true);
	}

	void ShowPopupWithSound(string msg, bool needCallback)
	{
		if (levelUpSound != null)
		{
			audio.clip = levelUpSound;
			audio.Play();
		}
		// This object is handed to the message box; OnMessageBoxOk on this object is the handler
		// that then starts the level animation.
		if (needCallback)
		{
			((BeatMessageBox) MessageBox).ShowPanel(msg, BeatMessageBox.ButtonType.Close, gameObject);
		}
		else
		{
			MessageBox.ShowPanel(msg, null);
		}
	}

	void OnMessageBoxOk()
	{
		PlayLevelupAnimation();
	}

	void ActivateDrawCardOrReplayButton(bool forceDisable = false)
	{
		bool isCardBoxFull = _userInfo.IsCardBoxFull;
		bool isGameOver = m_ResultData.m_GameOver;

		// Draw card is offered only after a clear, with no card drawn yet and room in the box. In
		// every other case, replay takes the slot.
		if (!isGameOver && !_cardDrawn && !isCardBoxFull)
		{
			drawCardButton.gameObject.SetActive(true);
			replayButton.gameObject.SetActive(false);
			drawCardButton.Activate(true);
		}
		else
		{
			drawCardButton.gameObject.SetActive(false);
			replayButton.gameObject.SetActive(true);
			replayButton.Activate(true);
		}

		// While the animation runs, the chosen button stays visible but cannot be pressed.
		if (forceDisable)
		{
			drawCardButton.Activate(false);
			replayButton.Activate(false);
		}
	}

	void ShowResult()
	{
		baseScore.text = m_ResultData.m_TotalScore.ToString();
		excellentNum.text = this.m_ResultData.m_ExcellentCount.ToString();
		goodNum.text = this.m_ResultData.m_GoodCount.ToString();
		missNum.text = this.m_ResultData.m_MissCount.ToString();
		comboNum.text = this.m_ResultData.m_BestComboCount.ToString();
		itemBonus.text = _itemBonus.ToString();
		levelBonus.text = _levelBonus.ToString();
		gameBonus.text = _speedBonus.ToString();
		cardBonus.text = _cardBonus.ToString();
		totalScore.text = _totalPoint.ToString();
		clearRank.text = this.JadgeRank;
		// Exactly one of the clear and not-cleared sprites becomes active.
		if (!m_ResultData.m_GameOver)
		{
			stageClear.gameObject.SetActive(true);
		}
		else
		{
			notCleared.gameObject.SetActive(true);
		}
		if (_highScoreUpdated)
		{
			highScore.gameObject.SetActive(true);
		}
		else
		{
			highScore.gameObject.SetActive(false);
		}
	}

	/*------------------------

			 Property

	 -------------------------*/

	private string JadgeRank
	{
		get
		{
			float mResultValue = this.m_ResultData.m_ExcellentCount;
			Debug.Log("ExcellentJudgeScore:"+mResultValue+"/"+this.m_ResultData.m_TotalJudgeNum);
			
			// The counts are divided as floats; for example, 85 excellent out of 100 gives 0.85,
			// which the loop below turns into A.
			mResultValue /= this.m_ResultData.m_TotalJudgeNum;
			
			Debug.Log (mResultValue);
			// 判定計算
			if(!this.m_ResultData.m_GameOver)
			{
				// For 0.85, the step at i=0 fails against 0.9, and at i=2 it passes 0.8, so the
				// index is (2+1)/2 = 1, which is A.
				for(var i = 0; i < this.m_ResultThreshold.Length; i +=2)
				{
					if(mResultValue >= this.m_ResultThreshold[i+1])
					{
						Debug.Log("OK");
						this.m_RankIdx = (i+1)/2;
						break;
					}
					else if(i+2 >= this.m_ResultThreshold.Length)
					{
						Debug.Log("Last");
						this.m_RankIdx = (i+2)/2;
						break;
					}
				}
			}
			else
			{
				// A game over always gives F, whatever the ratio.
				this.m_RankIdx = this.m_ResultChar.Length -1;
			}
			return this.m_ResultChar[this.m_RankIdx];
		}
	}

	bool IsUseBonusPlus()
	{
		// If the setup object from the pre-play scene is absent, no bonus-plus is reported.
		var setupMusicalGameConfigObj = GameObject.Find("SetupMusicalGameConfig");
		if(setupMusicalGameConfigObj != null)
		{
			var setupConfig = setupMusicalGameConfigObj.GetComponent<SetupMusicGameConfig>();
			return setupConfig.m_useBonusPlus;
		}
		return false;
	}

	private bool CanCharge
	{
		get
		{
			// Reads the count from the label, so it depends on UpdateUI having filled it. It is
			// true only with at least one stamina-full item and empty stamina.
			int staminaFullCount = int.Parse(staminaFull.text);
			return (staminaFullCount > 0 && StaminaManager.Instance.Stamina.IsEmpty);
		}
	}

	/*------------------------

		 Take Action

	 ------------------------*/

	// もう一度プレイ
	void OnRetry()
	{
		fadeOut fadeOutObj = GetComponent<fadeOut> ();
		fadeOutObj.nextLevel = "PlayBeat";
		fadeOutObj.StartFadeOut ();
		
		// The carried-over config and result objects are destroyed so they do not follow the
		// player into the next scene.
		var setup = GameObject.Find("SetupMusicalGameConfig");
		DestroyObject(setup);
		DestroyObject(m_ResultData.gameObject);
		m_ResultData = null;
	}

	void OnHome()
	{
		fadeOut fadeOutObj = GetComponent<fadeOut> ();
		fadeOutObj.nextLevel = BeatConfig.RootSceneName;
		fadeOutObj.StartFadeOut ();
		
		// Same cleanup as in OnRetry, before returning to the root scene.
		var setup = GameObject.Find("SetupMusicalGameConfig");
		DestroyObject(setup);
		DestroyObject(m_ResultData.gameObject);
		m_ResultData = null;
	}

	void OnShowShop()
	{
		modalManager.ShowModal("Shop");
	}

	void OnCharge(GameObject sender)
	{
		if (!CanCharge)
		{
			NGUIExMessageBox.ShowError(Localization.instance.Get("charge_button_description"));
			return;
		}
		// A tap on a disabled button is ignored.
		if (!sender.GetComponent<UIButton>().enabled)
		{
			return;
		}
		BeatAPI.Instance.UsePlayItem(new PlayItem.Type[]{PlayItem.Type.StaminaFull}, OnUsePlayItemCallback, true);
	}

	// method for processing when Callback is executed in BeatAPI.UsePlayItem
	void OnUsePlayItemCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			// On success the user info is refetched, and ReloadUserInfoCallback refreshes the
			// labels through UpdateUI.
			BeatAPI.Instance.GetUserInfo(ReloadUserInfoCallback, false, true);
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	void OnDrawCard()
	{
		// show loading screen untill load card image
		BeatAPI.Instance.LotsCard(_playMusicId, LotsCardCallback, true);
		// The flag is set and the button disabled at once, so a second tap cannot start another
		// draw. LotsCardCallback restores both if the request fails.
		_cardDrawn = true;
		drawCardButton.Activate(false);
		NGUIExUILoading.Show(true);
	}

	void LotsCardCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			LotsCardResult result = (LotsCardResult) response;
			int cardId = result.card_id;
			// The card id is passed again as the last argument and comes back as result.obj in
			// LoadCardImageCallback.
			BeatAssetBundleLoader.Instance.LoadCardImage(LoadCardImageCallback, cardId, (int) _cardList.Get(cardId).last_changed_time_original, cardId);
		}
		else
		{
			_cardDrawn = false;
			drawCardButton.Activate(true);
			BeatMessageBox.ShowError(response);
		}
	}

	void LoadCardImageCallback(SAAssetBundleLoader.Result result)
	{
		// The card id makes the round trip through the loader's user object.
		int cardId = (int) result.obj;
		CardList.CardInfo cardInfo = _cardList.Get(cardId);
		if (result.data != null)
		{
			GameObject obj = (GameObject) Instantiate(cardgetAnimationPrefab);

			CardGetAnimationController script = obj.GetComponent<CardGetAnimationController>();
			Texture2D[] textures = new Texture2D[ ]{ (Texture2D) result.data };
			int[] ranks = _cardList.GetCardRankIndices(cardInfo.card_id);
			script.Initialize(gameObject, textures, ranks);

			// Update watches this animation to decide when the popup may be closed.
			_playingAnimation = obj.GetComponentInChildren<Animation>();

			animationScreen.Show(false);
			animationScreen.destroyOnClose = obj;
			script.Play();
			
			NGUIExUILoading.Close(true);
		}
		else
		{
			BeatMessageBox.ShowError(result);
		}
	}

	void OnCardGetNext()
	{
		animationScreen.Close(true);
		// With _cardDrawn now true, UpdateUI swaps in the replay button and enables my page.
		UpdateUI();
	}

	void OnReplay()
	{
		// Replay is ignored until the level animation has finished.
		if (!_levelupAnimation.IsCompleted)
		{
			return;
		}
		
		if (StaminaManager.Instance.Stamina.IsEmpty)
		{
			NGUIExMessageBox.ShowError(Localization.instance.Get("stamina_empty"));	  
		}
		else
		{		
			 // The persistent ShowTipsOnLoad object is removed before the item select scene is
			 // loaded.
			 ShowTipsOnLoad script = FindObjectOfType(typeof(ShowTipsOnLoad)) as ShowTipsOnLoad;
			if (script != null)
			{
				Destroy(script.gameObject);
			}

			Application.LoadLevel("ItemSelect");
		}
	}
}
