/*
 * Drives the card box, card detail, evolution panel, album and card shops with host commands, on
 * players that the server builds through its own login, present, result and draw calls. Player
 * builds the starting cards, and Catalogue maps card ids to members. Grid, Picked and Selected
 * turn the live scene into short strings or values, and BoxOf gives the grid a player's
 * server-side cards should produce. Each test compares those strings and then checks the server's
 * view again through User. LoadCardBox has to run before any tile-based step, because it waits
 * until the box's slots and textures have settled.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The card box, the card detail, evolution and the album, with players given cards by the server's own paths.</summary>
public class CardTests : Fixture
{
	/// <summary>
	/// Read again on every use, so it follows Register whenever Register switches the game to a new
	/// session.
	/// </summary>
	static string Sid { get { return BeatPrefs.GetSessionId(); } }

	static CardList Catalogue()
	{
		// Api appends the session id itself, so only the os query is written here.
		return CardList.Create(Api("cards/list?os=2"));
	}

	/// <summary>
	/// A new player: card 1 (my card, user card 1), card 3 of the same member from the message-1 present (user card 2,
	/// NEW), then draws after cleared plays of song 2 until it holds that many cards of the other member (card 4).
	/// </summary>
	static UserInfo Player(int others = 0)
	{
		// The Get calls below add sid by hand, because Get sends the path as given, unlike Api.
		Register();
		// The parsed result is discarded; only the server-side effect of receiving present 1
		// matters.
		GetPresentResult.Create(Get("users/present?present_id=1&sid=" + Sid));
		CardList catalogue = Catalogue();
		// The loop runs at most 8 rounds and stops once enough cards belong to a member other than
		// card 1's. With others = 0 the condition already fails, so no song is played. With others
		// = 2 it keeps playing and drawing until two such cards exist, or until 8 rounds pass.
		for (int i = 0; i < 8 && User().cards.Count(c => catalogue.Get(c.card_id).character_name != catalogue.Get(1).character_name) < others; i++) {
			Api("musics/send_result?music_id=2&clear_rank=A&level=EASY&speed=1&score=100");
			LotsCardResult.Create(Get("musics/lots_card?music_id=2&sid=" + Sid));
		}
		return User();
	}

	/// <summary>The card box's tiles: card (or - for an empty slot), ! when NEW, # when greyed out.</summary>
	static string Grid()
	{
		// Only tiles on active objects are listed, so slots hidden by a member tab drop out. Tiles
		// come in the order in which their objects were created.
		return string.Join(" ", Object.FindObjectsOfType(typeof(CardItem)).Cast<CardItem>().Select(c => {
			Texture t = c.GetComponentInChildren<UITexture>().mainTexture;
			// A thumbnail called card_3_thumb on a NEW tile that is greyed out reads as card_3!#.
			return (t == null ? "-" : t.name.Replace("_thumb", "")) + (c.newNotice.gameObject.activeSelf ? "!" : "") + (c.grayout.gameObject.activeSelf ? "#" : "");
		}));
	}

	/// <summary>The evolution panel's picks: the base card's card id (- when none), then the materials'.</summary>
	static string Picked()
	{
		// This expects one active BaseCard. The cast gives null when there is none, and the next
		// line then throws.
		var baseCard = (BaseCard)Object.FindObjectOfType(typeof(BaseCard));
		return string.Join(" ", new[] { baseCard.Card == null ? "-" : baseCard.Card.card_id.ToString() }
			.Concat(Object.FindObjectsOfType(typeof(AddingCard)).Cast<AddingCard>().Select(a => a.Card.card_id.ToString())));
	}

	/// <summary>The box a player's cards should fill: highest level first (else the server's order), NEW but card 1, then empty slots.</summary>
	static string BoxOf(UserInfo user)
	{
		// OrderByDescending is stable, so cards of equal level keep the server's order. Example:
		// cards 1, 3 and 4 all at level 1 in a box of 10 give card_1 card_3! card_4! followed by
		// seven dashes. When there are more cards than slots, Repeat gets a negative count and
		// throws.
		return string.Join(" ", user.cards.OrderByDescending(c => c.level).Select(c => "card_" + c.card_id + (c.user_card_id > 1 ? "!" : "")).Concat(Enumerable.Repeat("-", user.sum_card_box - user.cards.Length)));
	}

	static void LoadCardBox(string grid)
	{
		Load("Card");
		// The box is built behind its own loading overlay, which closes once every slot is there.
		Assert.True(WaitFor(() => Show.Hidden(Commands.Find("UI Root/Loading"))));
		// The tiles are counted right after the overlay hides, so the number of slots must already
		// be final even when textures are still loading.
		Assert.Equal(grid.Split(' ').Length, Object.FindObjectsOfType(typeof(CardItem)).Length);
		// The wait's result is ignored on purpose: on a timeout, the Assert.Equal that follows
		// reports both grids.
		WaitFor(() => Grid() == grid);
		Assert.Equal(grid, Grid());
	}

	static string Image(string name)
	{
		GameObject go = Commands.Find(name);
		// Gives null both when the object is missing and when its texture has not arrived, so
		// callers can poll it in WaitFor.
		return go == null || go.GetComponent<UITexture>().mainTexture == null ? null : go.GetComponent<UITexture>().mainTexture.name;
	}

	static string Selected()
	{
		// Single throws when no tab or more than one tab shows focus, so this also checks that
		// exactly one tab is focused.
		return Object.FindObjectsOfType(typeof(MemberSelectItem)).Cast<MemberSelectItem>().Single(m => m.focus.gameObject.activeSelf).MemberName;
	}

	[Fact]
	public void CardBoxShowsTheCardsCountsEmptySlotsAndNewBadgesOnce()
	{
		Player();
		LoadCardBox("card_1 card_3! - - - - - - - -");
		// Two cards are owned and the box has 10 slots.
		Assert.Equal(new[] { "2", "10" }, new[] { Label("CardCount"), Label("CardBoxCount") });
		// Loading the same player a second time shows card 3 without its NEW badge.
		LoadCardBox("card_1 card_3 - - - - - - - -");
		// Another player on this phone, with my card alone.
		BeatCache.ClearUserInfo();
		// The new session gets only the starting card, so the box shows card 1 and nine empty
		// slots.
		Register();
		LoadCardBox("card_1 - - - - - - - - -");
	}

	[Fact]
	public void MemberTabsFilterTheBoxByLevelAndFollowArrowsAndSwipes()
	{
		UserInfo user = Player(2);
		int other = user.cards.First(c => c.card_id == 4).user_card_id;
		// Makes the first card 4 this player's own card, which is why the evolution below uses the
		// last card 4 instead.
		Api("cards/set_own?user_card_id=" + other);
		// User card 2 holds card 3, so evolving it raises card 3 and consumes one card 4.
		Api("cards/evolute?base_card_id=2&children_card_id[]=" + user.cards.Last(c => c.card_id == 4).user_card_id);
		user = User();
		CardList catalogue = Catalogue();
		string[] names = user.cards.Select(c => catalogue.Get(c.card_id).character_name).ToArray();
		LoadCardBox(BoxOf(user));
		// The tabs are ALL, the member of the player's first card, and the member of card 2.
		Assert.Equal(new[] { "ALL", names[0], catalogue.Get(2).character_name }, Object.FindObjectsOfType(typeof(MemberSelectItem)).Cast<MemberSelectItem>().Select(m => m.MemberName));
		Assert.Equal("ALL", Selected());

		// From ALL, the right arrow moves to the first member's tab.
		Run("tap MemberRightButton", "wait 0.5");
		Assert.Equal(names[0], Selected());
		// Drags under the threshold move nothing, however many there are.
		Run("drag MemberItem(Clone) -30 0", "wait 0.5", "drag MemberItem(Clone) -30 0", "wait 0.5");
		Assert.Equal(names[0], Selected());
		// Card 3 was raised to level 2: it leads its member's cards, before card 1.
		Assert.StartsWith("card_3! card_1 ", Grid() + " ");
		// A member's tab lists only that member's cards, with no empty slots after them.
		Assert.Equal(names.Count(n => n == names[0]), Grid().Split(' ').Length);
		// A 300-pixel drag is past the threshold, so the tabs move on to the next member.
		Run("drag MemberItem(Clone) -300 0", "wait 0.5");
		Assert.Equal(catalogue.Get(2).character_name, Selected());
		Assert.Equal(string.Join(" ", Enumerable.Repeat("card_4!", names.Count(n => n != names[0]))), Grid());
		// Starting from the second member, two taps reach ALL. The third tap still leaves ALL
		// selected, which shows the arrow does not wrap around.
		Run("tap MemberLeftButton", "wait 0.5", "tap MemberLeftButton", "wait 0.5", "tap MemberLeftButton", "wait 0.5");
		Assert.Equal("ALL", Selected());
		// All 10 slots of the box come back under ALL.
		Assert.Equal(10, Grid().Split(' ').Length);
	}

	[Fact]
	public void CardDetailShowsTheCardAndSetsItAsMyCardThatMyPageShows()
	{
		UserInfo user = Player(1);
		// One card 4 is fed to user card 2 (card 3), so BoxOf, which sorts by level, puts card 3
		// on tile 1.
		Api("cards/evolute?base_card_id=2&children_card_id[]=" + user.cards.First(c => c.card_id == 4).user_card_id);
		LoadCardBox(BoxOf(User()));
		Run("tap CardItem(Clone)#1", "wait 0.5");
		// The detail shows level 2, bonus 3, no experience left to the next level, and the card's
		// song title.
		Assert.Equal(new[] { "2", "3", "0", "はじまりのビート" }, new[] { "Level", "Bonus", "NextExp", "MusicTitle" }.Select(n => Label("InfoBox/" + n)));
		Assert.True(WaitFor(() => Image("CardDetail/Window/CardImage") == "card_3_original", 3));
		// A detail opened from the box without the evolution panel offers no pick button.
		Assert.Null(Commands.Find("EvolutionPickButton"));

		Run("tap SetMyCardButton", "wait 1");
		Assert.Equal(Text("success_set_my_card"), Box());
		// The server now records user card 2 as this player's own card.
		Assert.Equal(2, User().my_user_card_id);
		Load("MyPage");
		Assert.True(WaitFor(() => Image("CardBase/CardImage") == "card_3_original"));
		Assert.Equal("2", Label("CardLevel"));
	}

	[Fact]
	public void EvolvingConsumesTheMaterialAndRaisesTheBaseAsTheServerComputed()
	{
		Player();
		LoadCardBox("card_1 card_3! - - - - - - - -");
		// The tutorial image only appears once the evolution panel is opened.
		Assert.Null(Commands.Find("TutorialImage"));
		Run("tap EvolutionOpenButton", "wait 0.5");
		Assert.NotNull(Commands.Find("TutorialImage"));
		Run("tap CardItem(Clone)#1", "wait 0.5");
		Assert.Equal("btn_set_base", Commands.Find("EvolutionPickButton/SetBase").GetComponent<UISprite>().spriteName);
		Run("tap EvolutionPickButton", "wait 0.5");
		// With card 1 set as base, tile 2 (card 3) is offered as material.
		Run("tap CardItem(Clone)#2", "wait 0.5");
		Assert.NotNull(Commands.Find("EvolutionPickButton/SetMaterial"));
		Run("tap EvolutionPickButton", "wait 0.5");
		Assert.Equal("1 3", Picked());
		// Both picked tiles are greyed out, and card 3 keeps its NEW badge.
		Assert.Equal("card_1# card_3!#", Grid());

		Run("tap EvolutionButton");
		Assert.True(WaitFor(() => Commands.Find("NextButton") != null));
		// The result screen shows level 1 before, level 2 after, and level 2 in the animation.
		Assert.Equal(new[] { "1", "2", "2" }, new[] { "LevelBefore", "LevelAfter", "ReinforceAnimation(Clone)/Level" }.Select(Label));
		Run("tap NextButton");
		Assert.True(WaitFor(() => Grid() == "card_1"));
		Assert.Equal("1", Label("CardCount"));
		UserInfo.MyCard raised = User().cards.Single();
		// The material is gone. The base is card 1, now at level 2 with 100 points, as the server
		// computed.
		Assert.Equal(new[] { 1, 2, 100 }, new[] { raised.card_id, raised.level, raised.point });
	}

	[Fact]
	public void DraggingACardOntoTheOpenPanelPicksItAndMovesTheTabsToItsMember()
	{
		UserInfo user = Player(1);
		LoadCardBox(BoxOf(user));
		// Tile numbers count from 1. All cards are at level 1, so the box keeps the server's order
		// and card 4's list index plus one is its tile. The drag moves 540 pixels down in 0.5
		// seconds.
		string drag = "drag CardItem(Clone)#" + (user.cards.ToList().FindIndex(c => c.card_id == 4) + 1) + " 0 -540 0.5";
		Run(drag, "wait 0.5");
		// While the panel is closed, the drop picks nothing.
		Assert.Equal("-", Picked());
		Run("tap EvolutionOpenButton", "wait 0.5", drag, "wait 0.5");
		Assert.Equal("4", Picked());
		Assert.Equal(Catalogue().Get(4).character_name, Selected());
		// The tabs have moved to card 4's member, so only its tile shows, greyed out because it is
		// picked.
		Assert.Equal("card_4!#", Grid());
		Run("tap MemberLeftButton", "wait 0.5", "tap MemberLeftButton", "wait 0.5");
		Assert.Equal("ALL", Selected());
		// A failing drag handler would only be logged, not thrown, so the log is checked here.
		Assert.DoesNotContain("[Exception]", log.ToString());
	}

	[Fact]
	public void MaterialsMustBeOtherCardsOfTheBasesMemberAndNotMyCard()
	{
		UserInfo user = Player(1);
		LoadCardBox(BoxOf(user));
		Run("tap EvolutionOpenButton", "wait 0.5", "tap EvolutionButton");
		// Evolving with nothing picked only shows the explanation box.
		Assert.Equal(Text("evolution_button_description"), Box());
		Run("tap CloseButton");
		Run("tap CardItem(Clone)#2", "wait 0.5");
		Run("tap EvolutionPickButton", "wait 0.5");
		Run("tap CardItem(Clone)#2", "wait 0.5");
		Run("tap EvolutionPickButton", "wait 0.5");
		// Tile 1 is card 1, this player's own card, so it is refused as material.
		Run("tap CardItem(Clone)#1", "wait 0.5");
		Run("tap EvolutionPickButton", "wait 0.5");
		Assert.Equal(Text("mycard_cannot_be_sozai"), Box());
		// On the other member's tab, tile 1 is card 4, which is refused because its member differs
		// from the base's.
		Run("tap CloseButton", "tap MemberRightButton", "wait 0.5");
		Run("tap CardItem(Clone)#1", "wait 0.5");
		Run("tap EvolutionPickButton", "wait 0.5");
		Assert.Equal(Text("sozaicard_needs_to_equal_basecard"), Box());
		Run("tap CloseButton", "tap EvolutionButton", "wait 0.5");
		// After both refusals, only card 3 is picked, as the base.
		Assert.Equal("3", Picked());
		Assert.Equal(Text("evolution_button_description"), Box());
		// No card was consumed on the server.
		Assert.Equal(user.cards.Length, User().cards.Length);
	}

	[Fact]
	public void AlbumGroupsTheCatalogueAndOpensOwnedCards()
	{
		Player();
		LoadCardBox("card_1 card_3! - - - - - - - -");
		Run("tap AlbumButton");
		// The album is its own scene, so the test waits for the scene change and for the loading
		// overlay to close.
		Assert.True(WaitFor(() => Application.loadedLevelName == "Album" && !NGUIExUILoading.IsShow));
		Run("tap MusicGroupButton");
		Assert.True(WaitFor(() => !NGUIExUILoading.IsShow));
		Run("tap RankGroupButton");
		Assert.True(WaitFor(() => !NGUIExUILoading.IsShow));
		var groups = Object.FindObjectsOfType(typeof(AlbumCardHolder)).Cast<AlbumCardHolder>().Select(h => h.GetComponentInChildren<UILabel>().text + ":"
			+ string.Join(",", h.GetComponentsInChildren<AlbumCard>().Select(c => c.CardId + (c.GetComponentInChildren<UITexture>().mainTexture != null ? "*" : ""))));
		// Grouped by rank, the catalogue reads N, R, SR, SSR; a star marks a shown thumbnail,
		// which here is only on the owned cards 1 and 3.
		Assert.Equal(new[] { "N:1*,2,7,9", "R:3*,4", "SR:5,6", "SSR:8" }, groups);
		// Album card 2 is not owned, so tapping it opens no detail.
		Run("tap AlbumCard(Clone)#2", "wait 0.5");
		Assert.Null(Commands.Find("CardDetail/Window"));
		// Album card 5 is card 3, the first entry after the four N cards.
		Run("tap AlbumCard(Clone)#5");
		Assert.True(WaitFor(() => Image("CardDetail/Window/CardImage") == "card_3_original", 3));
		// A detail opened from the album shows the image without the info box.
		Assert.Null(Commands.Find("InfoBox"));
	}

	[Fact]
	public void CardShopButtonsOpenTheirShopsAndABoughtBoxReloadsTheBox()
	{
		Player();
		LoadCardBox("card_1 card_3! - - - - - - - -");
		// The shop modal arrives after the box loads, and both shop buttons need it.
		Assert.True(WaitFor(() => ModalManager.Instance.GetModal("Shop") != null));
		Run("tap CardShopButton");
		// The card shop lists item 51 and not the box item 21.
		Assert.True(WaitFor(() => Commands.Find("51") != null));
		Assert.Null(Commands.Find("21"));
		Run("tap ShopCloseButton", "wait 1", "tap CardBoxShopButton");
		Assert.True(WaitFor(() => Commands.Find("21") != null));
		Assert.Null(Commands.Find("51"));
		Run("tap 21");
		Assert.True(WaitFor(() => BeatMessageBox.IsShow));
		Run("tap CloseButton", "tap ShopCloseButton");
		// The bought box raises the capacity from 10 to 15, and the box reloads.
		Assert.True(WaitFor(() => Label("CardBoxCount") == "15"));
		// This wait's result is ignored; the assertion that follows reports the grid if it fails.
		WaitFor(() => Grid().Split(' ').Length == 15, 3);
		Assert.Equal("card_1 card_3! " + string.Join(" ", Enumerable.Repeat("-", 13)), Grid());
	}
}
