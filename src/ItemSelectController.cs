/*
 * Drives the screen where the player picks difficulty, speed and play items for one song and then
 * starts a play. Startup is a chain of three server calls: user info, then the song list, then
 * tips. Each callback starts the next, and only the last one reads the stored song id and fills
 * the labels. Pressing play starts a second chain: the encryption key, background images, BGM, the
 * score with an optional note setting, and the jacket image. It then waits out a minimum tips
 * time, fills a new config object with everything gathered and loads the next level. A failure at
 * any step shows an error and ends that chain.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// Music select scene.
/// </summary>
public class ItemSelectController : SceneController
{
	public UILabel bonusPlus;
	public UILabel boostFull;
	public UILabel musicTitle;
	public UILabel exp;
	public UILabel staminaFull;
	public UILabel stamina;
	public UISlider nextLevel;
	public UICheckbox useBonusPlus;
	public UICheckbox useBoostFull;
	public NGUIExStringSelectableSlider difficultySlider;
	public NGUIExStringSelectableSlider speedSlider;
	public ModalManager modalManager;
	public NGUIExMultipleIndicatorController staminaIndicator;
	public NGUIExUIActivator chargeButton;
	public NGUIExUIActivator playButton;
	
	/// <summary>
	/// Set by GetUserInfoCallback; Update does no button work while this is still null.
	/// </summary>
	private UserInfo _userInfo;
	private MusicList _musicList;
	/// <summary>
	/// Read from prefs in FinishStartup. _playMusicInfo is looked up from it and supplies the
	/// last_changed_time values passed to each asset load.
	/// </summary>
	private int _playMusicId;
	private MusicList.MusicInfo _playMusicInfo;
	/// <summary>
	/// These five fields are filled one by one by the asset load callbacks and copied into the
	/// config object in StartPlay.
	/// </summary>
	private Texture2D[] _playBeatBGImages;
	private Texture2D _playBeatJacketImage;
	private AudioClip _playBeatAudio;
	private TextAsset _playBeatScore;
	private LaneNoteSetting	_noteSetting;
	/// <summary>
	/// Awake replaces this and _speed with the saved prefs before anything reads them.
	/// </summary>
	private int _difficulty = 1;
	private int _speed = BeatConfig.PlaySpeedDefault;
	private TipsList _tipsList;
	/// <summary>
	/// Time.time when the play sequence began; PreStartPlay measures elapsed tips time from it.
	/// </summary>
	private float _playStartTime;

	/// <summary>
	/// OnAwake();
	/// </summary>
	private void Awake()
	{
		// Restores the last saved choices. The speed is stored as an internal value, so it is
		// converted to a slider index before the slider is set.
		_difficulty = BeatPrefs.GetPlayDifficulty();
		_speed = BeatPrefs.GetPlaySpeed();
		difficultySlider.SetIndex(_difficulty);
		speedSlider.SetIndex(BeatUtil.InternalSpeedToIndex(_speed));
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		// The loading overlay stays up through the whole startup chain; UpdateUI closes it at the
		// end.
		NGUIExUILoading.Show(true);
		BeatAPI.Instance.GetUserInfo(GetUserInfoCallback, true, true);
	}
	
	/// <summary>
	/// OnEnable
	/// </summary>
	void OnEnable()
	{
		// When re-enabled after the shop modal has refreshed user info, that info is fed straight
		// into GetUserInfoCallback instead of being fetched. This reruns the music list and tips
		// fetches and ends in UpdateUI.
		if (ModalManager.Instance != null)
		{
			GameObject shopModal = ModalManager.Instance.GetModal("Shop");
			if (shopModal != null)
			{
				ShopController controller = shopModal.GetComponent<ShopController>();
				if (controller.IsUpdateUserInfo)
				{
					GetUserInfoCallback(controller.UserInfo);
				}
			}
		}
	}
	
	private void GetUserInfoCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			// First link of the startup chain; the music list is requested only after user info
			// succeeds.
			_userInfo = response as UserInfo;
			BeatAPI.Instance.GetMusicList(GetMusicListCallback, false, true);
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}
	
	private void GetMusicListCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			_musicList = response as MusicList;
			BeatAPI.Instance.GetTipsList(GetTipsListCallback, false, true);
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}
	
	private void GetTipsListCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			_tipsList = response as TipsList;
			// Reached only after user info, the music list and tips have all succeeded.
			FinishStartup();
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}
	
	private void FinishStartup()
	{
		_playMusicId = BeatPrefs.GetPlayMusicId();
		_playMusicInfo = _musicList.Get(_playMusicId);
		// Initialize returns early once it has run, so reruns of the chain (after a charge or a
		// shop visit) do not cache the popups again.
		modalManager.Initialize();
		UpdateUI();
	}
	
	private void Update()
	{
		// staminaFull.text stays empty until UpdateUI fills it. CanCharge parses that text, so
		// this check keeps int.Parse from running on an empty label.
		if (_userInfo != null && !string.IsNullOrEmpty(staminaFull.text))
		{
			// Charge is offered only when a stamina item is held and stamina is empty; play is
			// offered while stamina is above zero.
			chargeButton.Activate(CanCharge);
			playButton.Activate(StaminaManager.Instance.Stamina.stamina > 0);
		}
	}

	/// <summary>
	/// Update UI.
	/// </summary>
	private void UpdateUI()
	{
		musicTitle.text = _musicList.GetMusicTitle(_playMusicId);
		exp.text = _userInfo.sum_exp.ToString();
		staminaFull.text = _userInfo.CountPlayItem(PlayItem.Type.StaminaFull).ToString();
		
		int countBonusPlus = _userInfo.CountPlayItem(PlayItem.Type.BonusPlus);
		int countBoostFull = _userInfo.CountPlayItem(PlayItem.Type.BoostFull);
		
		bonusPlus.text = countBonusPlus.ToString();
		boostFull.text = countBoostFull.ToString();
		// A checkbox for an item the user holds none of is cleared and disabled, so StartPlay
		// never reads it as in use.
		if (countBonusPlus == 0)
		{
			useBonusPlus.isChecked = false;
		}
		if (countBoostFull == 0)
		{
			useBoostFull.isChecked = false;
		}
		useBonusPlus.enabled = countBonusPlus != 0;
		useBoostFull.enabled = countBoostFull != 0;
		
		// Fills the level bar from the user's progress toward the next level.
		nextLevel.sliderValue = _userInfo.RatioToNextLevel();

		NGUIExUILoading.Close(true);
	}
	
	private bool CanCharge
	{
		get
		{
			// The item count is read back from the label rather than from _userInfo. For example,
			// "2" with empty stamina gives true; "0" gives false whatever the stamina.
			int count = int.Parse(staminaFull.text);
			return count > 0 && StaminaManager.Instance.Stamina.IsEmpty;
		}
	}		

	/// <summary>
	/// Raises the difficulty slider change event.
	/// </summary>
	/// <param name="index">Index.</param>
	private void OnDifficultyChange(int index)
	{
		// The slider index is stored as the difficulty itself; LoadPlayBGMCallback later turns it
		// into the score name.
		_difficulty = index;
		BeatPrefs.SetPlayDifficulty(_difficulty);
	}

	/// <summary>
	/// Raises the speed slider change event.
	/// </summary>
	/// <param name="index">Index.</param>
	private void OnSpeedChange(int index)
	{
		// The slider index is converted to the internal speed before saving, the reverse of the
		// conversion in Awake.
		_speed = BeatUtil.IndexToInternalSpeed(index);
		BeatPrefs.SetPlaySpeed(_speed);
	}
	
	/// <summary>
	/// Ons the show ranking.
	/// </summary>
	private void OnShowRanking()
	{
		GameObject popup = modalManager.ShowModal("RankingDetail");
		RankingMusicDetailController rankingDetail = popup.GetComponent<RankingMusicDetailController>();
		// Uses the info looked up in FinishStartup, so this needs startup to have finished.
		rankingDetail.Initialize(_playMusicId, _playMusicInfo.title);
	}
	
	/// <summary>
	/// Ons the show shop.
	/// </summary>
	private void OnShowShop()
	{
		modalManager.ShowModal("Shop");
	}
	
	private void OnCharge(GameObject sender)
	{
		// A click while charging isn't allowed explains why instead of calling the server.
		if (!CanCharge)
		{
			NGUIExMessageBox.ShowError(Localization.instance.Get("charge_button_description"));
			return;
		}	
		
		// The request is sent only if the clicked object's UIButton component is enabled.
		if (sender.GetComponent<UIButton>().enabled == true)
		{
			BeatAPI.Instance.UsePlayItem(
										 new PlayItem.Type[] { PlayItem.Type.StaminaFull }, 
										 OnUsePlayItemCallback,
										 true
										);
		}
	}
	
	private void OnUsePlayItemCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			// After the stamina item is used, user info is fetched again. This reruns the whole
			// startup chain, and UpdateUI refreshes the item counts.
			BeatAPI.Instance.GetUserInfo(GetUserInfoCallback, false, true);
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}
	
	private void OnPlay()
	{
		// With a full card box, a shop notice is shown with this object as its target;
		// OnMessageBoxShop and OnMessageBoxOk below are named for that box's two outcomes.
		if (_userInfo.IsCardBoxFull)
		{				
			string message = Localization.instance.Get("card_box_full_onplay");
			BeatMessageBox.ShowShopNotice(message, this.gameObject);
		}
		else
		{
			StartPlaySequence();
		}
	}
	
	/// <summary>
	/// Raises the message box shop event.
	/// </summary>
	private void OnMessageBoxShop()
	{
		GameObject shopObject = modalManager.GetModal("Shop");
		// The card box shop id is set on the cached Shop modal before it is shown, so it opens on
		// that shop.
		shopObject.GetComponent<ShopController>().SetShopId(ShopId.CardBox);
		modalManager.ShowModal("Shop");
	}
	
	/// <summary>
	/// Raises the message box ok event.
	/// </summary>
	private void OnMessageBoxOk()
	{
		StartPlaySequence();
	}
	
	/// <summary>
	/// Starts the play sequence.
	/// </summary>
	private void StartPlaySequence()
	{
		// Recorded so that the tips overlay shown next stays up for at least TipsMinimumDuration.
		_playStartTime = Time.time;
		string tips = _tipsList.GetTips();
		NGUIExUILoading.ShowWithTips(tips, true);
		// Assets are loaded only once the key is loaded. Otherwise Load is given this object and
		// the name "OnKeyLoad" to call when it is done.
		if(BeatEncryptionKey.Instance.IsLoaded)
		{
			OnKeyLoad();
		}
		else
		{
			BeatEncryptionKey.Instance.Load(base.gameObject, "OnKeyLoad");
		}
	}
	
	/// <summary>
	/// Raises the key load event.
	/// </summary>
	private void OnKeyLoad()
	{
		// Checked again here because this also runs after a load attempt, which may not have
		// produced a key.
		if(BeatEncryptionKey.Instance.IsLoaded)
		{
			BeatAssetBundleLoader.Instance.LoadMusicImageBackground(
			                                                        LoadMusicImageBackgroundCallback,
			                                                        _playMusicId, 
			                                                        (int)_playMusicInfo.last_changed_time_background,
			                                                        null
			                                                       );
		}
		else
		{
			NGUIExMessageBox.ShowError(Localization.instance.Get("failed_to_get_data"));
		}
	}

	/// <summary>
	/// Called when the background images have been loaded.
	/// </summary>
	/// <param name="result">Result.</param>
	private void LoadMusicImageBackgroundCallback(SAAssetBundleLoader.Result result)
	{
		// At least one background image is required; every entry is cast to Texture2D.
		if (result.allData != null && result.allData.Length > 0)
		{
			_playBeatBGImages = new Texture2D[result.allData.Length];
			for (int i = 0; i < result.allData.Length; i++)
			{
				_playBeatBGImages[i] = (Texture2D)result.allData[i];
			}

			BeatAssetBundleLoader.Instance.LoadPlayBGM(
			                                           _playMusicId, 
			                                           (int)_playMusicInfo.last_changed_time_play, 
			                                           LoadPlayBGMCallback
			                                          );
		}
		else
		{
			BeatMessageBox.ShowError(result);
		}
	}
	
	private void LoadPlayBGMCallback(SAAssetBundleLoader.Result result)
	{
		if (result.data != null)
		{
			_playBeatAudio = (AudioClip)result.data;
			// The score asset is picked by the difficulty chosen on the slider.
			string scoreName = BeatUtil.DifficultyToString(_difficulty);
			BeatAssetBundleLoader.Instance.LoadMusicScore(
			                                              LoadMusicScoreCallback,
			                                              _playMusicId, 
			                                              scoreName,
			                                              (int)_playMusicInfo.last_changed_time_note
			                                             );
		}
		else
		{
			BeatMessageBox.ShowError(result);
		}
	}
	
	private void LoadMusicScoreCallback(SAAssetBundleLoader.Result result)
	{
		if (result.data != null)
		{
			// Looks in the score bundle for a text asset named from the song id, e.g. id 12 gives
			// "12_NOTE_SETTING". It is optional: if it is missing or empty, _noteSetting is not
			// assigned here.
			string noteSettingName = _playMusicId  + "_NOTE_SETTING";
			TextAsset noteSetting = BeatUtil.GetObjectByName(noteSettingName, result.allData) as TextAsset;
			if (noteSetting != null && !string.IsNullOrEmpty(noteSetting.text))
			{
				_noteSetting = LaneNoteSetting.Create(noteSetting.text);
			}
			_playBeatScore = (TextAsset)result.data;
			BeatAssetBundleLoader.Instance.LoadMusicImageThumb(
			                                                   LoadMusicImageCallback,
			                                                   _playMusicId, 
			                                                   (int)_playMusicInfo.last_changed_time_thumb,
			                                                   null
			                                                  );
		}
		else
		{
			BeatMessageBox.ShowError(result);
		}
	}
	
	private void LoadMusicImageCallback(SAAssetBundleLoader.Result result)
	{
		if (result.data != null)
		{
			_playBeatJacketImage = (Texture2D)result.data;
			
			// Every asset is now held; the coroutine only adds the minimum tips wait.
			StartCoroutine(PreStartPlay());
		}
		else
		{
			BeatMessageBox.ShowError(result);
		}
	}
	
	private IEnumerator PreStartPlay()
	{
		// For example, with a minimum of 3 seconds and 1.2 seconds elapsed, it waits 1.8 seconds;
		// once the minimum has passed, play starts at once.
		float elapsedTime = Time.time - _playStartTime;
		if (elapsedTime < BeatConfig.TipsMinimumDuration)
		{
			yield return new WaitForSeconds(BeatConfig.TipsMinimumDuration - elapsedTime);
		}
		
		StartPlay();
	}

	private void StartPlay()
	{
		// An existing config object with this name is destroyed, and the new one gets the same
		// name.
		GameObject setup = GameObject.Find("SetupMusicalGameConfig");
		if (setup != null)
		{
			GameObject.Destroy(setup);
		}
		setup = Instantiate(Resources.Load("Prefabs/MusicalGame/SetupMusicalGameConfig")) as GameObject;
		setup.name = "SetupMusicalGameConfig";
		SetupMusicGameConfig setupConfig = setup.GetComponent<SetupMusicGameConfig>();
		setupConfig.m_MusicName = musicTitle.text;
		setupConfig.m_MusicalScoreLevel = _difficulty;
		setupConfig.m_HiSpeed = _speed;
		setupConfig.m_useBonusPlus = useBonusPlus.isChecked;
		setupConfig.m_useBoostFull = useBoostFull.isChecked;
		setupConfig.m_bgImages = _playBeatBGImages;
		setupConfig.m_jacketImage = _playBeatJacketImage;
		setupConfig.m_bgm = _playBeatAudio;
		setupConfig.m_musicScore = _playBeatScore;
		// The note setting is assigned only when one was loaded; otherwise the prefab's own value
		// is left.
		if (_noteSetting != null) {
			Debug.Log ("StartPlay: LoadNoteSetting from AssetBundle");
			setupConfig.m_noteSetting = _noteSetting;
		}
		Debug.Log(setupConfig.m_HiSpeed);
		// A calibration saved in PlayerPrefs wins; otherwise the config's default is used.
		if (PlayerPrefs.HasKey("Calibration"))
		{
			Debug.Log("Get");
			setupConfig.m_Calibration = PlayerPrefs.GetFloat("Calibration");
			Debug.Log(setupConfig.m_Calibration.ToString());
		}
		else
		{
			setupConfig.m_Calibration = SetupMusicGameConfig.m_CalibrationDefault;
		}
		// Note prefabs come from Resources. Each _Disable slot loads the same prefab as its
		// enabled slot.
		setupConfig.m_NoteModel_Shot = Resources.Load("Prefabs/2DNoteTest/Note_Basic") as GameObject;
		setupConfig.m_NoteModel_Slide = Resources.Load("Prefabs/2DNoteTest/Note_Slide_Start") as GameObject;
		setupConfig.m_NoteModel_SlideBar = Resources.Load("Prefabs/2DNoteTest/Note_SlideBar") as GameObject;
		setupConfig.m_NoteModel_SlideBar_Disable = Resources.Load("Prefabs/2DNoteTest/Note_SlideBar") as GameObject;
		setupConfig.m_NoteModel_SlideConnector = Resources.Load("Prefabs/2DNoteTest/Note_Connecter") as GameObject;
		setupConfig.m_NoteModel_SlideConnector_Disable = Resources.Load("Prefabs/2DNoteTest/Note_Connecter") as GameObject;
		setupConfig.m_NoteModel_SlideEnd = Resources.Load("Prefabs/2DNoteTest/Note_Slide_End") as GameObject;
		setupConfig.m_NoteModel_SlideEnd_Disable = Resources.Load("Prefabs/2DNoteTest/Note_Slide_End") as GameObject;
		setupConfig.m_NoteModel_Wave = Resources.Load("Prefabs/2DNoteTest/Note_Wave_Start") as GameObject;
		setupConfig.m_NoteModel_WaveBar = Resources.Load("Prefabs/2DNoteTest/Note_SlideWave") as GameObject;
		setupConfig.m_NoteModel_WaveBar_Disable = Resources.Load("Prefabs/2DNoteTest/Note_SlideWave") as GameObject;
		setupConfig.m_NoteModel_WaveEnd = Resources.Load("Prefabs/2DNoteTest/Note_WaveEnd") as GameObject;
		setupConfig.m_NoteModel_WaveEnd_Disable = Resources.Load("Prefabs/2DNoteTest/Note_WaveEnd") as GameObject;
		setupConfig.m_NoteModel_Flick = Resources.Load("Prefabs/2DNoteTest/Note_Flick") as GameObject;
		setupConfig.m_NoteModel_FlickMark = Resources.Load("Prefabs/2DNoteTest/Cursor_Flick") as GameObject;
		setupConfig.m_LaneModel = Resources.Load("Prefabs/GM_Field/Field_LaneLine") as GameObject;
				
		// Leaves this scene once the config object is filled.
		Application.LoadLevel("Introduction");
	}
}
