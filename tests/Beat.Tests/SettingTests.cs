/*
 * Each test starts from Player, which registers and waits for GetUserInfo so the scenes find a
 * cached user. It then loads a scene, drives it with Run and checks labels, scene changes and the
 * URLs opened. Mail reads back the last OpenURL line from the log and unescapes it. This lets the
 * mail checks compare plain text with Text's localized strings.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Setting, its mails and volume, Restore info, the web pages, back navigation and close buttons.</summary>
public class SettingTests : Fixture
{
	// A registered player whose user info the game has cached, as MyPage leaves it.
	static UserInfo Player()
	{
		Register();
		UserInfo user = null;
		BeatAPI.Instance.GetUserInfo(r => user = (UserInfo)r);
		Assert.True(WaitFor(() => user != null));
		return user;
	}

	string Mail()
	{
		// Only the last OpenURL line counts, so each check sees the most recent tap. Last throws
		// if no such line was logged.
		string line = log.ToString().Split('\n').Last(l => l.StartsWith("OpenURL: "));
		return Uri.UnescapeDataString(line.Substring("OpenURL: ".Length).TrimEnd());
	}

	static string Text(string key, params object[] args)
	{
		// Mail unescapes the whole URL, so the encoded line break %0D%0A in the localized text is
		// turned into CR LF to match.
		return string.Format(Localization.instance.Get(key), args).Replace("%0D%0A", "\r\n");
	}

	[Fact]
	public void SettingShowsTheInvitationIdAndItsButtonsMailIt()
	{
		UserInfo user = Player();
		Load("Setting");
		Assert.Equal(user.invitation_id, Label("InvitationId"));
		Run("tap InvitationMailButton");
		// The invitation mail has an empty recipient. The inquiry mail goes to the support address
		// and its body carries the nickname.
		Assert.Equal("mailto:?to=&subject=" + Text("invitation_mail_subject") + "&body=" + Text("invitation_mail_body", user.invitation_id), Mail());
		Run("tap InquiryMailButton");
		Assert.StartsWith("mailto:?to=" + BeatConfig.SupportMailAddress + "&subject=" + Text("inquiry_mail_subject") + "&body=", Mail());
		Assert.Contains(user.nickname, Mail());
	}

	[Fact]
	public void TheVolumeSliderSetsTheMusicVolumeAndKeepsIt()
	{
		Player();
		var bgm = new GameObject("BGM").AddComponent<BeatAudioController>();
		bgm._audioSourceBGM = bgm.gameObject.AddComponent<AudioSource>();
		Load("Setting");
		// 0.3 is applied to the BGM source and shows SoundOn, while 0 hides it. After a reload the
		// slider reads 0.3 again, so the volume is kept between loads.
		Run("slide VolumeSlider 0.3");
		Assert.Equal(0.3f, bgm._audioSourceBGM.volume);
		Assert.NotNull(Commands.Find("SoundOn"));
		Run("slide VolumeSlider 0");
		Assert.Null(Commands.Find("SoundOn"));
		Assert.Equal(0f, bgm._audioSourceBGM.volume);
		Run("slide VolumeSlider 0.3");
		Load("Setting");
		Assert.Equal(0.3f, Commands.Find("VolumeSlider").GetComponent<UISlider>().sliderValue);
	}

	[Fact]
	public void RestoreShowsTheAccountAndMailsItAndBackWalksTheHistory()
	{
		UserInfo user = Player();
		Load("Setting");
		Run("tap RestoreButton", "wait 0.1");
		Assert.Equal("Restore", Application.loadedLevelName);
		Assert.Equal(user.nickname, Label("UserId"));
		Assert.Equal(user.password, Label("Password"));
		Run("tap RestoreMailButton");
		Assert.Equal("mailto:?to=&subject=" + Text("restore_mail_subject") + "&body=" + Text("restore_mail_body", user.nickname, user.password), Mail());
		// Back walks the history in reverse, from Restore to Setting and then to MyPage.
		Run("tap BackButton", "wait 0.1");
		Assert.Equal("Setting", Application.loadedLevelName);
		Run("tap BackButton", "wait 0.1");
		Assert.Equal("MyPage", Application.loadedLevelName);
	}

	// The history skips repeats of the scene being left, and an empty one ends at the root scene.
	[Fact]
	public void BackSkipsRepeatsOfTheCurrentSceneAndEndsAtTheRoot()
	{
		Player();
		BeatPrefs.PushScene("Message");
		BeatPrefs.PushScene("Setting");
		BeatPrefs.PushScene("Setting");
		Load("Setting");
		// The wait lets the scene start before the tap. Both Setting entries are skipped as
		// repeats, so Back lands on Message.
		Run("wait 0.1", "tap BackButton", "wait 0.1");
		Assert.Equal("Message", Application.loadedLevelName);
		BeatPrefs.ClearScenes();
		Load("Help");
		Run("tap BackButton", "wait 0.1");
		Assert.Equal("MyPage", Application.loadedLevelName);
	}

	static WebViewObject WebView()
	{
		// The first WebViewObject among the scene objects, or null if there is none.
		return Engine.SceneObjects.Select(go => go.GetComponent<WebViewObject>()).FirstOrDefault(w => w != null);
	}

	[Fact]
	public void HelpLoadsItsPageFittedToItsRectangleAndAFailedLoadIsReported()
	{
		Player();
		Load("Setting");
		Run("tap HelpButton");
		// The loading indicator is on while the page loads and goes off once the view is visible.
		Assert.True(NGUIExUILoading.IsShow);
		Assert.True(WaitFor(() => WebView().visible));
		Assert.False(NGUIExUILoading.IsShow);
		Assert.Equal(200, WebView().status);
		Assert.Equal("help", WebView().title);
		// The margins in order are left, top, right, bottom.
		Assert.Equal(new[] { 20, 100, 20, 100 }, new[] { WebView().left, WebView().top, WebView().right, WebView().bottom });

		Engine.LoadScene("Faq");
		// An empty Url makes the load fail. The indicator turns off within five seconds and the
		// view stays hidden.
		Commands.Find("WebView").GetComponent<NGUIExWebView>().Url = "";
		Engine.Step();
		Assert.True(NGUIExUILoading.IsShow);
		Assert.True(WaitFor(() => !NGUIExUILoading.IsShow, 5));
		Assert.False(WebView().visible);
	}

	[Fact]
	public void CloseButtonsCloseTheirMessageBox()
	{
		Player();
		Load("Setting");
		BeatMessageBox.Show("x");
		Assert.True(BeatMessageBox.IsShow);
		// Builds a tappable BoxCloseButton under Setting carrying NGUIExCloseButton, and tapping
		// it hides the open box.
		SceneTable.Obj("BoxCloseButton", Commands.Find("Setting"), typeof(BoxCollider), typeof(NGUIExCloseButton));
		Run("tap BoxCloseButton");
		Assert.False(BeatMessageBox.IsShow);
	}
}
