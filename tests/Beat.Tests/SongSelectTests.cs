/*
 * Tests register a player and set up server state with raw Get calls. Clear posts a send_result,
 * and other calls spend stamina, use items or draw cards. They then load MusicSelect or ItemSelect
 * and steer them with Run. OpenMusicSelect waits for the Wheel, after loading the encryption key
 * first when asked; the song-buying tests ask for it. Shown judges a modal by whether any of its
 * children is active. Store payment is driven by hand through StoreKitManager events, and
 * disabling SAInAppPurchaseManager keeps the product list from arriving.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Song select and play set-up: MusicSelect, getting a song, ItemSelect and starting a play.</summary>
public class SongSelectTests : Fixture
{
	/// <summary>
	/// Not escaped, unlike the shop tests.
	/// </summary>
	static string Sid { get { return BeatPrefs.GetSessionId(); } }

	static void Clear(int music)
	{
		// An EASY clear, rank A with score 1234, for the given song. This gives the song a best
		// score and makes one lots_card draw possible.
		Get("musics/send_result?sid=" + Sid + "&music_id=" + music + "&clear_rank=A&level=EASY&speed=1&score=1234");
	}

	static T Find<T>(string name) where T : Component
	{
		return Commands.Find(name).GetComponent<T>();
	}

	// A modal is shown when ModalController has switched its children on.
	static bool Shown(string modal)
	{
		GameObject root = ModalManager.Instance.GetModal(modal);
		// The root itself stays active, so a modal counts as shown only when a direct child is
		// active. A missing root counts as not shown.
		return root != null && root.transform.Cast<Transform>().Any(t => t.gameObject.activeSelf);
	}

	// MusicSelect with its jackets shown; MyPage, which opens it, has loaded the encryption key.
	static void OpenMusicSelect(bool key)
	{
		if (key) {
			BeatEncryptionKey.Instance.Load();
			Assert.True(WaitFor(() => BeatEncryptionKey.Instance.IsLoaded));
		}
		Load("MusicSelect");
		Assert.True(WaitFor(() => Commands.Find("Wheel") != null));
	}

	static string Jacket()
	{
		Texture texture = Find<UITexture>("Jacket3/Main").mainTexture;
		// Null while the jacket hasn't loaded yet.
		return texture == null ? null : texture.name;
	}

	[Fact]
	public void SwipesShowEachSongsScoreOrPriceAndSortCyclesScoreNameAndRelease()
	{
		Register();
		Clear(1);
		OpenMusicSelect(false);
		// In the On Sale order song 1 comes first. Its best score is formatted with thousands
		// separators, and there is no price because the player owns it.
		Assert.Equal(new[] { "はじまりのビート", "On Sale", "music_1_thumb" }, new[] { Label("MusicName"), Label("Sort"), Jacket() });
		Assert.Equal(User().GetMusic(1).high_score.ToString("#,0"), Label("BestScore"));
		Assert.Null(Label("Price"));
		// Two drags land on song 3, which is free (￥0), has no best score and can be played. A
		// third drag reaches song 4 at ￥250, with Play disabled.
		Run("drag Wheel 100 0", "drag Wheel 100 0");
		Assert.Equal(new[] { "そらのうた", "￥0", null }, new[] { Label("MusicName"), Label("Price"), Label("BestScore") });
		Assert.True(Find<UIButton>("PlayButton").enabled);
		Run("drag Wheel 100 0");
		Assert.Equal(new[] { "ほしのリズム", "￥250", "music_4_thumb" }, new[] { Label("MusicName"), Label("Price"), Jacket() });
		Assert.False(Find<UIButton>("PlayButton").enabled);

		// Ascending: the player's best score (song 1 has one), the ruby, the release time.
		Run("tap SortButton");
		Assert.Equal(new[] { "ながいよる", "Score" }, new[] { Label("MusicName"), Label("Sort") });
		Run("tap SortButton");
		Assert.Equal(new[] { "そらのうた", "A to Z" }, new[] { Label("MusicName"), Label("Sort") });
		// Song 3's jacket loads asynchronously.
		Assert.True(WaitFor(() => Commands.Find("Wheel") != null && Jacket() == "music_3_thumb"));
		Run("tap SortButton");
		Assert.Equal(new[] { "はじまりのビート", "On Sale" }, new[] { Label("MusicName"), Label("Sort") });

		// The Shop modal must be cached before the tap can show it.
		Assert.True(WaitFor(() => ModalManager.Instance.GetModal("Shop") != null));
		Run("tap MusicSelect/ShopButton");
		Assert.True(Shown("Shop"));
	}

	[Fact]
	public void PreviewPlaysOnceOverTheStoppedBgmWhichThenResumes()
	{
		Register();
		OpenMusicSelect(false);
		AudioSource source = ((BeatAudioController)Object.FindObjectOfType(typeof(BeatAudioController)))._audioSourceBGM;
		AudioClip bgm = source.clip;
		Assert.True(source.isPlaying);
		Run("tap PreviewButton");
		// The preview swaps in the non-looping clip preview_1. Once it ends, within five seconds,
		// the BGM clip returns and loops.
		Assert.True(WaitFor(() => source.clip != bgm));
		Assert.Equal("preview_1", source.clip.name);
		Assert.True(source.isPlaying && !source.loop);
		Assert.True(WaitFor(() => source.clip == bgm && source.isPlaying, 5f));
		Assert.True(source.loop);
	}

	[Fact]
	public void AFreeSongIsBoughtItsClipDownloadedAndItLeadsToItemSelect()
	{
		Register();
		OpenMusicSelect(true);
		// Buying the free song also downloads its play clip, which is cached under the song's
		// last_changed_time_play.
		Run("drag Wheel 100 0", "drag Wheel 100 0", "tap PlayButton");
		Assert.True(WaitFor(() => Label("MusicTitle") == "そらのうた"));
		Assert.Equal(3, BeatPrefs.GetPlayMusicId());
		Assert.True(User().HasMusic(3));
		MusicList.MusicInfo song = MusicList.Create(Get("musics/list?os=2").text).Get(3);
		Assert.True(BeatAssetBundleLoader.Instance.IsPlayBGMCached(3, (int)song.last_changed_time_play));
	}

	[Fact]
	public void APricedSongWaitsForTheStoreAndEndsUnpaidUnlessTheStorePays()
	{
		Register();
		Load("MusicSelect");
		// A store that has not answered the product list yet.
		var store = (SAInAppPurchaseManager)Object.FindObjectOfType(typeof(SAInAppPurchaseManager));
		store.enabled = false;
		Assert.True(WaitFor(() => Commands.Find("Wheel") != null));
		Run("drag Wheel 100 0", "drag Wheel 100 0", "drag Wheel 100 0", "tap PlayButton");
		// Without a product list, Play on song 4 only shows the not-ready message.
		Assert.Equal(Text("purchase_preparation_not_finished"), Box());
		store.enabled = true;

		OpenMusicSelect(true);
		Run("wait 1", "drag Wheel 100 0", "drag Wheel 100 0", "drag Wheel 100 0", "tap PlayButton");
		Assert.True(WaitFor(() => Box() != null));
		// The unpaid answer names product example.item.42. Closing it keeps MusicSelect, and the
		// song stays unowned.
		Assert.Contains("example.item.42", Box());
		Run("tap MessageBox/CloseButton", "wait 0.5");
		Assert.Equal("MusicSelect", Application.loadedLevelName);
		Assert.False(User().HasMusic(4));

		// Only a test makes the store pay.
		StoreKitManager.purchaseFailedEvent = null;
		// Play starts the purchase, and the success event fired by hand makes it go through.
		// buy_music shows, the best score starts at 0 and the song is owned.
		Run("tap PlayButton");
		StoreKitManager.purchaseSuccessfulEvent(new StoreKitTransaction { productIdentifier = "example.item.42", transactionIdentifier = "t1", base64EncodedTransactionReceipt = "cmVjZWlwdA==", quantity = 1 });
		Assert.True(WaitFor(() => Box() == Text("buy_music")));
		Assert.Equal("0", Label("BestScore"));
		Assert.True(User().HasMusic(4));
	}

	[Fact]
	public void ItemSelectShowsThePlayerKeepsTheChosenDifficultyAndSpeedAndOpensRankingAndShop()
	{
		Register();
		Clear(2);
		// Uses play item 3 on the server before the scene loads.
		Get("play_items/use?sid=" + Sid + "&play_items_id[]=3");
		UserInfo user = User();
		BeatPrefs.SetPlayMusicId(2);
		Load("ItemSelect");
		Assert.True(WaitFor(() => Label("MusicTitle") == "ながいよる"));
		Assert.Equal(new[] { user.sum_exp.ToString(), "1", "0", "1" }, new[] { Label("Exp"), Label("StaminaFull"), Label("BonusPlus"), Label("BoostFull") });
		Assert.Equal(user.RatioToNextLevel(), Find<UISlider>("NextLevel").sliderValue);
		// BonusPlus, with a count of 0, stays unchecked, while BoostFull, with 1, checks.
		Run("check UseBonusPlus on", "check UseBoostFull on");
		Assert.False(Find<UICheckbox>("UseBonusPlus").isChecked);
		Assert.True(Find<UICheckbox>("UseBoostFull").isChecked);

		Assert.Equal(new[] { "NORMAL", "1" }, new[] { Label("DifficultyLabel"), Label("SpeedLabel") });
		// Slider positions 0.34, 0.67, 1 and 0 store speeds 12, 16, 20 and 8 in BeatPrefs.
		Assert.Equal(new[] { 12, 16, 20, 8 }, new[] { "0.34", "0.67", "1", "0" }.Select(v => { Run("slide SpeedSlider " + v); return BeatPrefs.GetPlaySpeed(); }));
		// Difficulty position 1 stores 2 (HARD). After a reload, the label and slider come back
		// from BeatPrefs.
		Run("slide DifficultySlider 1", "slide SpeedSlider 1");
		Assert.Equal(2, BeatPrefs.GetPlayDifficulty());
		Load("ItemSelect");
		Assert.Equal(new[] { "HARD", "4" }, new[] { Label("DifficultyLabel"), Label("SpeedLabel") });
		Assert.Equal(1f, Find<UISlider>("SpeedSlider").sliderValue);

		Assert.True(WaitFor(() => ModalManager.Instance.GetModal("RankingDetail") != null));
		Run("tap ItemSelect/RankingButton");
		Assert.True(Shown("RankingDetail"));
		Assert.True(WaitFor(() => ModalManager.Instance.GetModal("RankingDetail").GetComponent<RankingMusicDetailController>().title.text == "ながいよる"));
		// Closed through its ModalController, after which ItemSelect's buttons are back.
		ModalManager.Instance.GetModal("RankingDetail").GetComponent<ModalController>().OnClose();
		Assert.True(WaitFor(() => Commands.Find("ItemSelect/ShopButton") != null && !Shown("RankingDetail")));
		Run("tap ItemSelect/ShopButton");
		Assert.True(Shown("Shop"));
	}

	[Fact]
	public void ChargeNeedsEmptyStaminaAndAnItemAndAFailedLoadShowsItsError()
	{
		Register();
		// Reducing by 5 empties the stamina, which turns Play off and Charge on while a charge
		// item is held.
		Get("users/stamina?sid=" + Sid + "&reduce_count=5");
		BeatPrefs.SetPlayMusicId(1);
		Load("ItemSelect");
		Assert.True(WaitFor(() => Label("StaminaFull") == "1" && Find<UIButton>("ChargeButton").enabled));
		Assert.False(Find<UIButton>("PlayButton").enabled);
		Run("tap ChargeButton");
		Assert.True(WaitFor(() => Label("StaminaFull") == "0"));
		// Charging restores 5 stamina and uses the only item, so Play turns on and Charge off.
		// Tapping Charge again shows only its description.
		Assert.Equal(5, StaminaManager.Instance.Stamina.stamina);
		Assert.True(WaitFor(() => Find<UIButton>("PlayButton").enabled && !Find<UIButton>("ChargeButton").enabled));
		Run("tap ChargeButton");
		Assert.Equal(Text("charge_button_description"), Box());
		Run("tap MessageBox/CloseButton");

		// An invalid session makes the play request fail. failed_to_get_data shows, and no play
		// config is created.
		BeatPrefs.SetSessionId("expired");
		Run("tap ItemSelect/PlayButton");
		Assert.True(WaitFor(() => Box() != null));
		Assert.StartsWith(Text("failed_to_get_data"), Box());
		Assert.Null(GameObject.Find("SetupMusicalGameConfig"));
	}

	[Fact]
	public void PlayAsksFirstWithAFullCardBoxThenHandsTheChosenSetUpToIntroduction()
	{
		Register();
		// Nine clear-and-draw rounds fill the card box.
		for (int i = 0; i < 9; i++) {
			Clear(1);
			Get("musics/lots_card?sid=" + Sid + "&music_id=1");
		}
		BeatPrefs.SetPlayMusicId(1);
		BeatPrefs.SetPlayDifficulty(2);
		BeatPrefs.SetPlaySpeed(16);
		Load("ItemSelect");
		Assert.True(WaitFor(() => Label("MusicTitle") == "はじまりのビート" && ModalManager.Instance.GetModal("Shop") != null));
		Run("check UseBoostFull on", "tap ItemSelect/PlayButton");
		// The full-box notice comes first, and its ShopButton opens the shop with the box item.
		Assert.Equal(Text("card_box_full_onplay"), Box());
		Run("tap MessageBox/ShopButton");
		Assert.True(WaitFor(() => Run("show").Contains("カードボックス+5")));
		ModalManager.Instance.GetModal("Shop").GetComponent<ModalController>().OnClose();
		Assert.True(WaitFor(() => Commands.Find("ItemSelect/PlayButton") != null && !Shown("Shop")));

		// RightCloseButton continues to the play. The loading screen with tips stays up for at
		// least TipsMinimumDuration (0.1 s tolerance) before Introduction, which may take up to 12
		// s.
		Run("tap ItemSelect/PlayButton", "tap MessageBox/RightCloseButton");
		float pressed = Time.time;
		Assert.True(NGUIExUILoading.IsShow && NGUIExUILoading.IsTipsEnabled);
		Assert.True(WaitFor(() => Application.loadedLevelName == "Introduction", 12f));
		Assert.True(Time.time - pressed >= BeatConfig.TipsMinimumDuration - 0.1f);
		var setup = GameObject.Find("SetupMusicalGameConfig").GetComponent<SetupMusicGameConfig>();
		// The config carries the song, difficulty 2, speed 16, boost on, bonus off and a
		// calibration of -0.2.
		Assert.Equal(new object[] { "はじまりのビート", 2, 16f, true, false, -0.2f },
			new object[] { setup.m_MusicName, setup.m_MusicalScoreLevel, setup.m_HiSpeed, setup.m_useBoostFull, setup.m_useBonusPlus, setup.m_Calibration });
		// The chart asset is named by music id and difficulty, so song 1 on HARD gives 1_HARD.
		Assert.Equal("1_HARD", setup.m_musicScore.name);
		Assert.Contains("num 10\n", setup.m_musicScore.text);
		Assert.Equal(9f, setup.m_bgm.length, 1);
		Assert.Equal(2, setup.m_bgImages.Length);
		Assert.Equal("music_1_thumb", setup.m_jacketImage.name);
		Assert.True(((IntroductionController)Object.FindObjectOfType(typeof(IntroductionController))).howToPlayTitle.gameObject.activeSelf);
		Run("tap StartButton");
		Assert.Equal("PlayBeat", Application.loadedLevelName);
	}
}
