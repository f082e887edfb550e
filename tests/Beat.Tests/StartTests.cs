/*
 * Drives the game's start scenes through the fixture's command strings and checks the loaded
 * scene, the message box, the stored session id and the user the server reports. Title must block
 * on a box whose button requests quit. A new player goes Introduction, agreement, Registration,
 * MyPage. An invitation id rewards both players. A restore needs the right password.
 */
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>The start: Title's genuine-app check, then a new player's way to MyPage, and restoring one.</summary>
public class StartTests : Fixture
{
	[Fact]
	public void TitleStopsAtTheGenuineAppCheckAndItsButtonQuits()
	{
		Load("Title");
		// While the Title box is up, StartButton cannot be found, so the scene stays on Title.
		Assert.True(WaitFor(() => BeatMessageBox.IsShow));
		Assert.Equal(Text("aplication_cracked"), Box());
		Assert.Contains("no object", Run("tap StartButton", "wait 0.2"));
		Assert.Equal("Title", Application.loadedLevelName);
		Run("tap CloseButton");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void NewPlayerAgreesRegistersAndReachesMyPage()
	{
		Load("Introduction");
		Run("tap StartButton", "wait 0.2");
		Assert.True(WaitFor(() => Show.Scene().Contains("pages/agreement (200"), 3));
		Run("tap AgreeButton", "wait 0.2");
		Assert.Equal("Registration", Application.loadedLevelName);
		// A nickname of only spaces leaves the register button disabled and no session id is
		// stored.
		Run("type NicknameInput    ", "tap RegisterButton", "wait 0.5");
		Assert.False(Commands.Find("RegisterButton").GetComponent<UIButton>().enabled);
		Assert.False(BeatPrefs.ExistsSessionId());
		Run("type NicknameInput newcomer", "tap RegisterButton");
		Assert.True(WaitFor(() => BeatMessageBox.IsShow));
		Assert.Equal(Text("register_success"), Box());
		Run("tap StartBeatButton", "wait 0.2");
		Assert.Equal("MyPage", Application.loadedLevelName);
		Assert.True(WaitFor(() => Label("nickName") == "newcomer"));
		UserInfo user = User();
		Assert.Equal(user.level.ToString(), Label("level"));
		Assert.Equal(user.coin.ToString(), Label("coin"));
		Assert.Equal(5, StaminaManager.Instance.Stamina.stamina);
	}

	[Fact]
	public void AnInvitationIdGoesToUsersInviteAndRewardsBothPlayers()
	{
		Register();
		UserInfo inviter = User();
		string inviterSid = BeatPrefs.GetSessionId();
		// Clearing the session id lets a second registration act as a new player, while the
		// inviter's saved id still reads its own coins from the server.
		BeatPrefs.SetSessionId("");
		Load("Registration");
		Run("type NicknameInput invitee" + inviter.invitation_id, "type InvitationIdInput " + inviter.invitation_id, "tap RegisterButton");
		Assert.True(WaitFor(() => BeatMessageBox.IsShow));
		Assert.Equal(Text("register_success"), Box());
		Assert.True(WaitFor(() => User(inviterSid).coin > inviter.coin, 3));
		Assert.True(User().coin > inviter.coin);
	}

	[Fact]
	public void RestoringWithTheRightPasswordReachesMyPageAsThatPlayerAndAWrongOneStays()
	{
		string nickname = Register();
		UserInfo user = User();
		BeatPrefs.SetSessionId("");
		Load("Registration");
		// With no password typed, the restore shows no box at all.
		Run("type RestoreNicknameInput " + nickname, "tap RestoreButton", "wait 0.5");
		Assert.False(BeatMessageBox.IsShow);
		Run("type RestorePasswordInput wrong" + user.password, "tap RestoreButton");
		Assert.True(WaitFor(() => BeatMessageBox.IsShow));
		// The expected error is fetched from the same reissue request, so the server's wording is
		// not fixed in the test.
		Assert.Contains(JsonMapper.ToObject(Get("users/reissue?nickname=" + nickname + "&password=wrong").text)["error_messages"][0].ToString(), Box());
		Assert.False(BeatPrefs.ExistsSessionId());
		Run("tap CloseButton", "type RestorePasswordInput " + user.password, "tap RestoreButton");
		Assert.True(WaitFor(() => Box() == Text("restore_success")));
		Run("tap StartBeatButton", "wait 0.2");
		Assert.Equal("MyPage", Application.loadedLevelName);
		Assert.True(WaitFor(() => Label("nickName") == nickname));
		// A matching invitation id shows the restore returned the original account rather than a
		// new one.
		Assert.Equal(user.invitation_id, User().invitation_id);
	}
}
