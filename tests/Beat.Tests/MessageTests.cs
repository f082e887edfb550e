/*
 * Checks the inbox end to end against the server: the list items and their new marks, opening a
 * message that carries a card or shop-item present, a present already taken elsewhere, and whether
 * the first-visit tutorial is kept or hidden. Items finds the active clones of the list item, and
 * OpenItem loads the inbox and taps the Nth one. CardCount and the users/show lookups ask the
 * server directly, so a gift is confirmed where it is stored and not only on screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The inbox, a message with its present, and the inbox's first-visit tutorial.</summary>
public class MessageTests : Fixture
{
	static GameObject[] Items()
	{
		// Inactive clones are left out, so the count matches what is shown.
		return Engine.SceneObjects.Where(go => go.activeInHierarchy && go.name == "Item(Message)(Clone)").ToArray();
	}

	static string Sid() { return BeatPrefs.GetSessionId(); }

	static int CardCount()
	{
		// Reads the card count fresh from the server, not from the cache, each time it is called.
		return ((UserInfo)new UserInfo().CreateNew(Get("users/show?detail=1&sid=" + Sid()))).cards.Length;
	}

	// The inbox as the player opens it; a tap on its Nth item opens that message.
	void OpenItem(int nth)
	{
		Load("Message");
		// A freshly registered player's inbox holds three messages.
		Assert.True(WaitFor(() => Items().Length == 3));
		Run("tap Item(Message)(Clone)#" + nth);
		Assert.True(WaitFor(() => Application.loadedLevelName == "MessageDetail"));
	}

	[Fact]
	public void ACardPresentIsReceivedOnceAndTheInboxThenReadsItOpened()
	{
		Register();
		int cards = CardCount();
		Load("Message");
		Assert.True(WaitFor(() => Items().Length == 3));
		GameObject first = Items()[0];
		Assert.Equal("運営事務局", first.transform.Find("Label(Sender)").GetComponent<UILabel>().text);
		// The body preview is cut short and ends with an ellipsis.
		Assert.EndsWith("…", first.transform.Find("Label(Body)").GetComponent<UILabel>().text);
		Assert.True(first.transform.Find("NewMark").gameObject.activeSelf);

		Run("tap Item(Message)(Clone)");
		Assert.True(WaitFor(() => Commands.Find("CardImage") != null && !NGUIExUILoading.IsShow));
		Assert.StartsWith("ようこそ", Label("MessageLabel"));
		Assert.Equal("card_3_original", Commands.Find("CardImage").GetComponent<UITexture>().mainTexture.name);
		// The server's card count rising by exactly one shows the present was granted.
		Assert.Equal(cards + 1, CardCount());

		Run("tap BackButton");
		Assert.True(WaitFor(() => Application.loadedLevelName == "Message" && Items().Length == 3));
		Assert.False(Items()[0].transform.Find("NewMark").gameObject.activeSelf);
		// The cached message list now marks message 1 as accepted.
		Assert.Equal(1, BeatCache.GetMessageList().GetMessage(1).accepted_flag);

		// Opened again: the card received is shown, nothing is given twice.
		Run("tap Item(Message)(Clone)");
		Assert.True(WaitFor(() => Commands.Find("CardImage") != null && !NGUIExUILoading.IsShow));
		Assert.Equal(cards + 1, CardCount());
		Assert.DoesNotContain("users/present", log.ToString().Split("users/present")[1]);
	}

	[Fact]
	public void AShopItemPresentShowsItsThumbnailAndAPlainMessageOnlyItsText()
	{
		Register();
		OpenItem(2);
		Assert.True(WaitFor(() => Commands.Find("ItemImage") != null && !NGUIExUILoading.IsShow));
		Assert.Equal("item_32_thumb", Commands.Find("ItemImage").GetComponent<UITexture>().mainTexture.name);
		Assert.Contains("ボーナスプラス", Label("MessageLabel"));
		var user = (UserInfo)new UserInfo().CreateNew(Get("users/show?detail=1&sid=" + Sid()));
		// The shop-item present raises play item 3's count to 4 on the server.
		Assert.Equal(4, user.play_items.First(i => i.play_item_id == 3).play_item_number);

		OpenItem(3);
		Assert.True(WaitFor(() => Label("MessageLabel") != null && !NGUIExUILoading.IsShow));
		Assert.Null(Commands.Find("CardImage"));
		Assert.Null(Commands.Find("ItemImage"));
		// With neither image shown, the message text sits at 480.
		Assert.Equal(480f, Commands.Find("MessageLabel").transform.localPosition.y);
	}

	// The list is read before the present was taken elsewhere: the server refuses it and the player is told.
	[Fact]
	public void APresentTakenMeanwhileIsRefusedWithTheServersMessage()
	{
		Register();
		Load("Message");
		Assert.True(WaitFor(() => Items().Length == 3));
		// Taking present 1 through the API after the list has loaded makes the in-app tap the
		// second claim.
		Assert.Null(Get("users/present?present_id=1&sid=" + Sid()).error);
		Run("tap Item(Message)(Clone)");
		Assert.True(WaitFor(() => BeatMessageBox.IsShow));
		// Non-breaking spaces in the label are turned back into plain spaces before the text is
		// matched.
		Assert.Contains("already received", Label("Message").Replace('\u00a0', ' '));
		Assert.Null(Commands.Find("CardImage"));
	}

	[Fact]
	public void TheTutorialClosedWithNoStaysHiddenAndWithYesComesBack()
	{
		Register();
		Load("Message");
		Assert.NotNull(Commands.Find("TutorialImage"));
		Run("tap TutorialCloseButton");
		Assert.Null(Commands.Find("TutorialImage"));
		Assert.Contains(Localization.instance.Get("tutorial_confirm"), Label("Message").Replace('\u00a0', ' '));
		// Yes keeps the tutorial enabled, so the next load shows it again.
		Run("tap YesButton", "wait 0.1");
		Assert.Null(Commands.Find("Tutorial"));
		Assert.True(BeatPrefs.IsTutorialEnabled("Message"));

		Load("Message");
		Assert.NotNull(Commands.Find("TutorialImage"));
		// No disables it, and after a 0.1 s wait the next load shows no tutorial.
		Run("tap TutorialCloseButton", "tap NoButton", "wait 0.1");
		Assert.False(BeatPrefs.IsTutorialEnabled("Message"));
		Load("Message");
		Run("wait 0.1");
		Assert.Null(Commands.Find("Tutorial"));
	}
}
