/*
 * Checks MyPage against a registered player's server state: status labels, stamina pips and the
 * recovery timer, charging with a StaminaFull item, the quit prompt, the News page, push-token
 * storage and registration, stamina recovery with a retried server call, the loading tip and which
 * song plays. Each test shapes the state through Api calls or the caches, loads a scene and reads
 * labels, boxes, prefs and the request log. LitPips and Bgm sum up the pip display and the playing
 * clip. LoadMyPage treats a filled nickname label as the page having loaded.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>MyPage and what sits around it: stamina, quit, News, the push token and the background music.</summary>
public class MyPageTests : Fixture
{
	static int LitPips()
	{
		// Counts the lit pips among Pip1 to Pip5 by their active On child, giving 0 to 5.
		return Enumerable.Range(1, 5).Count(i => Commands.Find("Pip" + i + "/On") != null);
	}

	static string Bgm()
	{
		AudioSource source = BeatAudioController.Instance._audioSourceBGM;
		// Returns null when nothing is playing or no clip is set, so a stopped source never
		// matches a clip name.
		return source.isPlaying && source.clip != null ? source.clip.name : null;
	}

	static void LoadMyPage()
	{
		Load("MyPage");
		Assert.True(WaitFor(() => Label("nickName") != ""));
	}

	[Fact]
	public void MyPageShowsTheServersValuesAndTheLoginBonusOncePerLoginDay()
	{
		string nickname = Register();
		// Spends 2 of the 5 stamina, which leaves 3 pips lit.
		Api("users/stamina?reduce_count=2");
		LoadMyPage();
		Assert.Equal(nickname, Label("nickName"));
		UserInfo user = User();
		// Level and coin come from the server user, and a new player holds one of each of the
		// three items.
		Assert.Equal(new[] { user.level, user.coin, 1, 1, 1 }.Select(n => n.ToString()), new[] { "level", "coin", "staminaFull", "boostFull", "bonusPlus" }.Select(Label));
		Assert.Equal(3, LitPips());
		// The recovery countdown must read between 10:00 and 11:59.
		Assert.Matches("^1[01]:[0-5][0-9]$", Label("RecoveryTime"));
		Assert.Equal("1", Label("CardLevel"));
		var card = Commands.Find("CardImage").GetComponent<UITexture>();
		Assert.True(WaitFor(() => card.mainTexture != null && card.mainTexture.name == "card_1_original", 3));
		Assert.True(Commands.Find("MessageButton").GetComponent<UIButton>().enabled);
		Assert.Matches("^ログイン1日目のボーナス：.+をプレゼント！$", Box());
		Assert.True(WaitFor(() => Bgm() == "play_1", 3));

		// CloseButton dismisses the login-bonus box first. Since stamina is not empty, charging
		// only shows its description.
		Run("tap CloseButton", "tap ChargeButton");
		Assert.Equal(Text("charge_button_description"), Box());

		// The message shows once per login-day count: another player's first day on this device shows none.
		Register();
		LoadMyPage();
		Run("wait 0.5");
		Assert.Null(Box());
		// Both players' login answers carried the day-one message, as the two log matches show,
		// yet only the first was put on screen.
		Assert.Equal(2, Regex.Matches(log.ToString(), "\"login_message\":\"ログイン1日目").Count);
	}

	[Fact]
	public void AfterARestartMyPageAndItsSongBothGetTheKeyTheyWaitFor()
	{
		Register();
		LoadMyPage();
		// A new start with a cached player who has no card of their own: the song (the last downloaded one) and MyPage
		// both wait for the key in the first frame.
		Restart();
		UserInfo user = BeatCache.GetUserInfo();
		user.my_user_card_id = 0;
		BeatCache.SetUserInfo(user.ToJsonString());
		BeatPrefs.SetLastDownloadMusicId(1);
		LoadMyPage();
		Assert.True(WaitFor(() => Bgm() == "play_1", 3));
	}

	[Fact]
	public void ChargingWithEmptyStaminaUsesOneStaminaFullAndFillsTheStamina()
	{
		Register();
		Api("users/login_bonus?x=0");
		// Uses StaminaFull items until one is left; with 3 held it uses 2. Then it drains all five
		// stamina, so the charge below must use up the last item.
		for (int n = User().CountPlayItem(PlayItem.Type.StaminaFull); n > 1; n--) Api("play_items/use?play_items_id[]=1");
		Api("users/stamina?reduce_count=5");
		LoadMyPage();
		Assert.Equal(0, LitPips());
		// With no stamina, Play leaves the player on MyPage.
		Run("tap PlayButton", "wait 0.2");
		Assert.Equal("MyPage", Application.loadedLevelName);
		Run("tap ChargeButton");
		Assert.True(WaitFor(() => Label("staminaFull") == "0" && LitPips() == 5));
		Assert.True(Commands.Find("PlayButton").GetComponent<UIButton>().enabled);

		// Stamina is set to 0 with recovery 12 minutes away and no StaminaFull left. Charging then
		// only explains itself, and the count stays at 0.
		StaminaManager.Instance.Stamina = new Stamina(0, (uint)SADateTimeUtil.ToUnixTime(DateTime.UtcNow.AddMinutes(12)));
		Run("tap ChargeButton", "wait 0.5");
		Assert.Equal(Text("charge_button_description"), Box());
		Assert.Equal("0", Label("staminaFull"));
	}

	[Fact]
	public void EscapeAsksToQuitNoKeepsPlayingAndYesQuits()
	{
		Register();
		LoadMyPage();
		Run("tap CloseButton", "key Escape down", "key Escape up");
		Assert.Equal(Text("inquiry_quit_app"), Box());
		Run("tap NoButton", "wait 0.5");
		// No leaves QuitRequested unset and MyPage in place. Yes then removes MyPage and requests
		// the quit.
		Assert.False(Engine.QuitRequested);
		Assert.NotNull(Commands.Find("MyPage"));
		Run("key Escape down", "key Escape up", "tap YesButton");
		Assert.Null(Commands.Find("MyPage"));
		Assert.True(WaitFor(() => Engine.QuitRequested, 1));
	}

	[Fact]
	public void NewsShowsItsPageAndStoresDontShow()
	{
		Register();
		Load("News");
		var web = (WebViewObject)UnityEngine.Object.FindObjectOfType(typeof(WebViewObject));
		Assert.True(WaitFor(() => web.visible));
		Assert.EndsWith("/pages/news", web.url);
		Assert.Equal(200, web.status);
		// Ticking DontShow and going on returns to MyPage and stores the flag in prefs.
		Run("check DontShowCheckBox on", "tap NextButton", "wait 0.2");
		Assert.Equal("MyPage", Application.loadedLevelName);
		Assert.True(BeatPrefs.IsNewsDontShow());
	}

	[Fact]
	public void APushTokenTitleReceivesIsStoredAndMyPageRegistersItOnce()
	{
		Register();
		Load("Title");
		Assert.Equal(Text("aplication_cracked"), Box());
		// The push service hands Title the device's token, as it would once Title has passed the genuine-app check.
		GameObject.Find("Title").SendMessage("OnNotificationRegistered", "0A1B2C");
		Assert.Equal("0A1B2C", BeatPrefs.GetDeviceToken());
		// A newly stored token counts as unregistered until MyPage sends it.
		Assert.False(BeatPrefs.IsNotificationRegistered);
		LoadMyPage();
		Assert.True(WaitFor(() => BeatPrefs.IsNotificationRegistered));

		// The same token keeps the registered flag, so MyPage does not register it again; a new one is stored unregistered.
		Load("Title");
		GameObject.Find("Title").SendMessage("OnNotificationRegistered", "0A1B2C");
		Assert.True(BeatPrefs.IsNotificationRegistered);
		LoadMyPage();
		Run("wait 1");
		// Across both MyPage loads there is only one pushes/regist request.
		Assert.Single(Regex.Matches(log.ToString(), "pushes/regist"));
		Load("Title");
		GameObject.Find("Title").SendMessage("OnNotificationRegistered", "3D4E5F");
		Assert.Equal("3D4E5F", BeatPrefs.GetDeviceToken());
		Assert.False(BeatPrefs.IsNotificationRegistered);
	}

	[Fact]
	public void StaminaRecoversOnePipWhenItsTimeHasPassedAndAsksTheServerAgainAfterAFailure()
	{
		Register();
		Api("users/stamina?reduce_count=3");
		string sid = BeatPrefs.GetSessionId();
		// Stamina is 2 and its next recovery was due a second ago. One step raises it to 3 and
		// sets minashi.
		StaminaManager.Instance.Stamina = new Stamina(2, (uint)SADateTimeUtil.ToUnixTime(DateTime.UtcNow.AddSeconds(-1)));
		Engine.Step();
		Assert.Equal(3, StaminaManager.Instance.Stamina.stamina);
		Assert.True(StaminaManager.Instance.Stamina.minashi);
		// An unknown session id makes the server check fail.
		BeatPrefs.SetSessionId("unknown");
		Assert.True(WaitFor(() => Regex.Matches(log.ToString(), "users/stamina").Count == 1, 4));
		// The failed answer leaves the recovered pip as it was.
		Assert.True(WaitFor(() => log.ToString().Contains("Retry Start"), 2));
		Assert.Equal(3, StaminaManager.Instance.Stamina.stamina);
		BeatPrefs.SetSessionId(sid);
		// With the real session restored, the retry takes the server's value: 5 less the 3 spent
		// is 2, and minashi clears.
		Assert.True(WaitFor(() => !StaminaManager.Instance.Stamina.minashi && StaminaManager.Instance.Stamina.stamina == 2, 6));
	}

	[Fact]
	public void ArrivingFromAPlayShowsATipWhileMyPageLoads()
	{
		Register();
		Api("users/login_bonus?x=0");
		// A ShowTipsOnLoad object present before Load makes the loading screen show a tip. It is
		// gone once MyPage has loaded.
		new GameObject("ShowTipsOnLoad").AddComponent<ShowTipsOnLoad>();
		Load("MyPage");
		// Spaces in the server's tips are swapped for non-breaking spaces so they compare equal to
		// the label text.
		string[] tips = JsonMapper.ToObject<TipsList>(Get("tips/list?x=0").text).body.Select(t => t.body.Replace(' ', '\u00a0')).ToArray();
		Assert.True(WaitFor(() => tips.Contains(NGUIExUILoading.Instance.tips.text), 3));
		Run("wait 3");
		Assert.Contains("[loading]", Run("show"));
		Assert.Equal("", Label("nickName"));
		Assert.True(WaitFor(() => Label("nickName") != ""));
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(ShowTipsOnLoad)));
	}

	[Fact]
	public void TitlePlaysItsSongOnceCachedFavoriteTheMyCardsSongElseTheLastDownloadedElseDefault()
	{
		Register();
		Load("Title");
		Assert.True(WaitFor(() => Bgm() == "default_bgm", 3));
		LoadMyPage();
		Assert.True(WaitFor(() => Bgm() == "play_1", 3));
		// Keeps this clip object, so the Title check below can require a different clip instance
		// with the same name.
		AudioClip favorite = BeatAudioController.Instance._audioSourceBGM.clip;
		Load("Title");
		Assert.True(WaitFor(() => BeatAudioController.Instance._audioSourceBGM.clip != favorite && Bgm() == "play_1", 3));

		UserInfo user = BeatCache.GetUserInfo();
		// With song 1 removed from the cached user, PlayFavoriteBGM falls back to the last
		// downloaded id, 2. Setting that id to 0 falls back to default_bgm.
		user.musics = user.musics.Where(m => m.music_id != 1).ToArray();
		BeatCache.SetUserInfo(user.ToJsonString());
		BeatPrefs.SetLastDownloadMusicId(2);
		BeatAudioController.Instance.PlayFavoriteBGM();
		Assert.True(WaitFor(() => Bgm() == "play_2", 3));
		BeatPrefs.SetLastDownloadMusicId(0);
		BeatAudioController.Instance.PlayFavoriteBGM();
		Assert.True(WaitFor(() => Bgm() == "default_bgm", 3));
	}
}
