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
		return Enumerable.Range(1, 5).Count(i => Commands.Find("Pip" + i + "/On") != null);
	}

	static string Bgm()
	{
		AudioSource source = BeatAudioController.Instance._audioSourceBGM;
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
		Api("users/stamina?reduce_count=2");
		LoadMyPage();
		Assert.Equal(nickname, Label("nickName"));
		UserInfo user = User();
		Assert.Equal(new[] { user.level, user.coin, 1, 1, 1 }.Select(n => n.ToString()), new[] { "level", "coin", "staminaFull", "boostFull", "bonusPlus" }.Select(Label));
		Assert.Equal(3, LitPips());
		Assert.Matches("^1[01]:[0-5][0-9]$", Label("RecoveryTime"));
		Assert.Equal("1", Label("CardLevel"));
		var card = Commands.Find("CardImage").GetComponent<UITexture>();
		Assert.True(WaitFor(() => card.mainTexture != null && card.mainTexture.name == "card_1_original", 3));
		Assert.True(Commands.Find("MessageButton").GetComponent<UIButton>().enabled);
		Assert.Matches("^ログイン1日目のボーナス：.+をプレゼント！$", Box());
		Assert.True(WaitFor(() => Bgm() == "play_1", 3));

		Run("tap CloseButton", "tap ChargeButton");
		Assert.Equal(Text("charge_button_description"), Box());

		// The message shows once per login-day count: another player's first day on this device shows none.
		Register();
		LoadMyPage();
		Run("wait 0.5");
		Assert.Null(Box());
		Assert.Equal(2, Regex.Matches(log.ToString(), "\"login_message\":\"ログイン1日目").Count);
	}

	[Fact]
	public void ChargingWithEmptyStaminaUsesOneStaminaFullAndFillsTheStamina()
	{
		Register();
		Api("users/login_bonus?x=0");
		for (int n = User().CountPlayItem(PlayItem.Type.StaminaFull); n > 1; n--) Api("play_items/use?play_items_id[]=1");
		Api("users/stamina?reduce_count=5");
		LoadMyPage();
		Assert.Equal(0, LitPips());
		Run("tap PlayButton", "wait 0.2");
		Assert.Equal("MyPage", Application.loadedLevelName);
		Run("tap ChargeButton");
		Assert.True(WaitFor(() => Label("staminaFull") == "0" && LitPips() == 5));
		Assert.True(Commands.Find("PlayButton").GetComponent<UIButton>().enabled);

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
		Assert.False(Engine.QuitRequested);
		Assert.NotNull(Commands.Find("MyPage"));
		Run("key Escape down", "key Escape up", "tap YesButton");
		Assert.Null(Commands.Find("MyPage"));
		Assert.True(WaitFor(() => Engine.QuitRequested, 1));
	}

	[Fact]
	public void NewsShowsItsPageStoresDontShowAndThePushTokenIsRegisteredOnce()
	{
		Register();
		Load("News");
		var web = (WebViewObject)UnityEngine.Object.FindObjectOfType(typeof(WebViewObject));
		Assert.True(WaitFor(() => web.visible));
		Assert.EndsWith("/pages/news", web.url);
		Assert.Equal(200, web.status);
		Assert.True(WaitFor(() => !string.IsNullOrEmpty(BeatPrefs.GetDeviceToken())));
		string token = BeatPrefs.GetDeviceToken();
		Assert.Matches("^[0-9A-F]{64}$", token);
		Assert.False(BeatPrefs.IsNotificationRegistered);

		// The title's rule: the same token keeps the registered flag, a new one is stored and registered again.
		BeatPrefs.SetRegisteredNotification(true);
		GameObject.Find("Title").SendMessage("OnNotificationRegistered", token);
		Assert.True(BeatPrefs.IsNotificationRegistered);
		GameObject.Find("Title").SendMessage("OnNotificationRegistered", "ABCD");
		Assert.Equal("ABCD", BeatPrefs.GetDeviceToken());
		Assert.False(BeatPrefs.IsNotificationRegistered);

		Run("check DontShowCheckBox on", "tap NextButton", "wait 0.2");
		Assert.Equal("MyPage", Application.loadedLevelName);
		Assert.True(BeatPrefs.IsNewsDontShow());
		Assert.True(WaitFor(() => BeatPrefs.IsNotificationRegistered));
		Assert.Contains("pushes/regist", log.ToString());
	}

	[Fact]
	public void StaminaRecoversOnePipWhenItsTimeHasPassedAndAsksTheServerAgainAfterAFailure()
	{
		Register();
		Api("users/stamina?reduce_count=3");
		string sid = BeatPrefs.GetSessionId();
		StaminaManager.Instance.Stamina = new Stamina(2, (uint)SADateTimeUtil.ToUnixTime(DateTime.UtcNow.AddSeconds(-1)));
		Engine.Step();
		Assert.Equal(3, StaminaManager.Instance.Stamina.stamina);
		Assert.True(StaminaManager.Instance.Stamina.minashi);
		BeatPrefs.SetSessionId("unknown");
		Assert.True(WaitFor(() => Regex.Matches(log.ToString(), "users/stamina").Count == 1, 4));
		Assert.True(WaitFor(() => StaminaManager.Instance.Stamina.stamina != 3, 2));
		BeatPrefs.SetSessionId(sid);
		Assert.True(WaitFor(() => !StaminaManager.Instance.Stamina.minashi && StaminaManager.Instance.Stamina.stamina == 2, 6));
	}

	[Fact]
	public void ArrivingFromAPlayShowsATipWhileMyPageLoads()
	{
		Register();
		Api("users/login_bonus?x=0");
		new GameObject("ShowTipsOnLoad").AddComponent<ShowTipsOnLoad>();
		Load("MyPage");
		string[] tips = JsonMapper.ToObject<TipsList>(Get("tips/list?x=0").text).body.Select(t => t.body.Replace(' ', '\u00a0')).ToArray();
		Assert.True(WaitFor(() => tips.Contains(NGUIExUILoading.Instance.tips.text), 3));
		Run("wait 3");
		Assert.Contains("[loading]", Run("show"));
		Assert.Equal("", Label("nickName"));
		Assert.True(WaitFor(() => Label("nickName") != "", 4));
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(ShowTipsOnLoad)));
	}

	class KeyWaiter : MonoBehaviour
	{
		public bool loaded;
		void OnKeyLoad() { loaded = true; }
	}

	[Fact]
	public void TheKeyReachesEveryoneWaitingForIt()
	{
		Register();
		KeyWaiter[] waiters = { new GameObject("A").AddComponent<KeyWaiter>(), new GameObject("B").AddComponent<KeyWaiter>() };
		foreach (KeyWaiter w in waiters) BeatEncryptionKey.Instance.Load(w.gameObject, "OnKeyLoad");
		Assert.True(WaitFor(() => waiters.All(w => w.loaded), 3));
		Assert.True(BeatEncryptionKey.Instance.IsLoaded);
	}

	[Fact]
	public void TitlePlaysItsSongOnceCachedFavoriteTheMyCardsSongElseTheLastDownloadedElseDefault()
	{
		Register();
		Load("Title");
		Assert.True(WaitFor(() => Bgm() == "default_bgm", 3));
		LoadMyPage();
		Assert.True(WaitFor(() => Bgm() == "play_1", 3));
		AudioClip favorite = BeatAudioController.Instance._audioSourceBGM.clip;
		Load("Title");
		Assert.True(WaitFor(() => BeatAudioController.Instance._audioSourceBGM.clip != favorite && Bgm() == "play_1", 3));

		UserInfo user = BeatCache.GetUserInfo();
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
