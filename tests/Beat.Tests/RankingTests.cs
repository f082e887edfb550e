/*
 * Checks the ranking modals against a live server, and Ranking.Merge on rows built in the test.
 * TwoPlayers registers two players and posts song-2 scores above the current daily best, so both
 * sit at the top. Each test then opens the list from MyPage, the detail from the list or from
 * ItemSelect, and compares the rows. Rows and Texts read a grid's child rows and one label from
 * each, returning empty when the grid is absent. Cached waits for ModalManager to hold a modal
 * before a button opens it. The rival, me and score fields are set by TwoPlayers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The ranking modals: the song list from MyPage, one song's ranking from the list and from ItemSelect, the
/// modal machinery they run on (cached once, slide in, the scene below off and on), and the rank merge.
/// </summary>
public class RankingTests : Fixture
{
	string rival, me;
	int rivalScore, myScore;

	// Two players at the top of song 2's ranking (the server lives for the whole run); the game then runs as the
	// second, whose score is lower.
	void TwoPlayers()
	{
		var top = (Ranking)new Ranking().CreateNew(Get("rankings/list?music_id=2&period=day&offset=0&limit=1"));
		// An empty ranking gives a best of 0. Adding 2000 and 1000 puts the rival first and me
		// second above anything earlier runs posted.
		int best = top.rankings.Length == 0 ? 0 : top.rankings[0].high_score;
		rival = Register();
		rivalScore = Play(2, best + 2000);
		me = Register();
		myScore = Play(2, best + 1000);
	}

	static int Play(int music, int score)
	{
		WWW www = Get("musics/send_result?sid=" + WWW.EscapeURL(BeatPrefs.GetSessionId()) + "&music_id=" + music + "&clear_rank=A&level=EASY&speed=1&score=" + score);
		// Returns the score the server echoes back rather than the one sent.
		return ((PlayResult)new PlayResult().CreateNew(www)).score;
	}

	// The scene's ModalManager has loaded that modal (MyPage and ItemSelect start it once they have the user).
	static void Cached(string modal)
	{
		Assert.True(WaitFor(() => ModalManager.Instance.GetModal(modal) != null));
	}

	static GameObject[] Rows(string grid)
	{
		GameObject holder = Commands.Find(grid);
		return holder == null ? new GameObject[0] : holder.transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
	}

	static string[] Texts(string grid, string label)
	{
		return Rows(grid).Select(r => r.transform.Find(label).GetComponent<UILabel>().text).ToArray();
	}

	void OpenList()
	{
		Load("MyPage");
		Cached("RankingMusicList");
		Run("tap CloseButton", "tap RankingButton");
		// Four rows, one for each song.
		Assert.True(WaitFor(() => Rows("ItemHolder").Length == 4));
	}

	[Fact]
	public void ListFromMyPageShowsMyBestSortsAndClosesBackToMyPage()
	{
		TwoPlayers();
		OpenList();
		// The RankingButton is hidden while the modal is open.
		Assert.Null(Commands.Find("RankingButton"));
		Assert.Equal(new[] { "ほしのリズム", "そらのうた", "ながいよる", "はじまりのビート" }, Texts("ItemHolder", "Title"));
		// Only song 2, third in the default order, has a score for me; the other rows read 0. Its
		// thumbnail confirms which row it is.
		Assert.Equal(new[] { "0", "0", myScore.ToString(), "0" }, Texts("ItemHolder", "Score"));
		Assert.True(WaitFor(() => Rows("ItemHolder")[2].transform.Find("Thumbnail").GetComponent<UITexture>().mainTexture != null));
		Assert.Equal("music_2_thumb", Rows("ItemHolder")[2].transform.Find("Thumbnail").GetComponent<UITexture>().mainTexture.name);

		Run("tap SortNameButton");
		Assert.Equal(new[] { "そらのうた", "ながいよる", "はじまりのビート", "ほしのリズム" }, Texts("ItemHolder", "Title"));
		Run("tap SortScoreButton");
		// The score sort puts my only scored song first, and the zero-score rows keep their name
		// order.
		Assert.Equal(new[] { "ながいよる", "そらのうた", "はじまりのビート", "ほしのリズム" }, Texts("ItemHolder", "Title"));

		Run("tap ListCloseButton", "wait 0.6");
		Assert.NotNull(Commands.Find("RankingButton"));
		Assert.Null(Commands.Find("ItemHolder"));

		// ShowRankingButton opens the same cached modal again, and the list reloads.
		Run("tap RankingBanner");
		Assert.True(WaitFor(() => Rows("ItemHolder").Length == 4 && Commands.Find("RankingButton") == null));
		// Opening the modal again reuses it, leaving a single controller in the scene.
		Assert.Single(Object.FindObjectsOfType(typeof(RankingMusicController)));
	}

	[Fact]
	public void DetailFromListRanksBothPlayersHighlightsMineAndGoesBack()
	{
		TwoPlayers();
		OpenList();
		// After the score sort, the first item is song 2.
		Run("tap SortScoreButton", "tap ItemHolder/Item(RankingList)(Clone)");
		Assert.True(WaitFor(() => Rows("UserRanking").Length > 1));
		Assert.Equal("ながいよる", Label("MusicTitle"));
		Assert.Null(Commands.Find("SortNameButton"));
		// A y of 0 means the detail panel has slid fully in.
		Assert.Equal(0f, Commands.Find("RankingDetailPanel").transform.localPosition.y);

		// Today first; each other period reloads both grids, with the same scores (all played today).
		foreach (string period in new[] { "", "Week", "Month", "Today" }) {
			// A reload is detected when no TopRanking row is one of the objects recorded here
			// before the tap.
			GameObject[] before = Rows("TopRanking").Concat(Rows("UserRanking")).ToArray();
			if (period != "") Run("tap " + period + "Button");
			Assert.True(WaitFor(() => Rows("UserRanking").Length > 1 && (period == "" || !Rows("TopRanking").Intersect(before).Any())), period);
			foreach (string grid in new[] { "TopRanking", "UserRanking" }) {
				Assert.Equal(new[] { rival, me }, Texts(grid, "Nickname").Take(2));
				Assert.Equal(new[] { "1", "2" }, Texts(grid, "Rank").Take(2));
				// "#,0" adds group separators in the current culture, for example 12345 as 12,345.
				Assert.Equal(new[] { rivalScore.ToString("#,0"), myScore.ToString("#,0") }, Texts(grid, "Score").Take(2));
			}
			var highlighted = Rows("TopRanking").Concat(Rows("UserRanking")).Where(r => r.transform.Find("Nickname").GetComponent<UILabel>().color != Color.white);
			// Exactly one row has a nickname that is not white: my row, second in UserRanking. My
			// row in TopRanking stays white.
			Assert.Same(Rows("UserRanking")[1], highlighted.Single());
			Assert.Equal((Color)new Color32(255, 210, 0, 255), highlighted.Single().transform.Find("Score").GetComponent<UILabel>().color);
		}

		Run("tap BackButton", "wait 0.2");
		Assert.Null(GameObject.Find("RankingDetail"));
		Assert.Equal(4, Rows("ItemHolder").Length);
		Assert.Null(Commands.Find("RankingButton"));
	}

	[Fact]
	public void DetailFromItemSelectOpensThroughInitializeAndCloses()
	{
		TwoPlayers();
		BeatPrefs.SetPlayMusicId(2);
		Load("ItemSelect");
		Cached("RankingDetail");
		Run("tap RankingButton");
		Assert.True(WaitFor(() => Rows("UserRanking").Length > 1));
		Assert.Equal("ながいよる", Label("RankingDetailPanel/MusicTitle"));
		// Opened from ItemSelect, the detail panel has no BackButton.
		Assert.Null(Commands.Find("RankingDetailPanel/BackButton"));
		Assert.Null(Commands.Find("RankingButton"));
		Assert.Equal(new[] { rival, me }, Texts("TopRanking", "Nickname").Take(2));

		Run("tap DetailCloseButton", "wait 0.6");
		Assert.NotNull(Commands.Find("RankingButton"));
		Assert.Null(Commands.Find("RankingDetailPanel"));
	}

	[Fact]
	public void MergePutsMeInScoreOrderAndRenumbersFromTheFirstRank()
	{
		// For song 2 the user's overall best is 900, the daily best 700 and the weekly best 800,
		// with no monthly value.
		UserInfo user = UserInfo.Create("{\"nickname\":\"me\",\"level\":4,\"my_user_card_id\":7,\"cards\":[{\"user_card_id\":7,\"card_id\":3,\"level\":2}],"
			+ "\"musics\":[{\"music_id\":2,\"high_score\":900,\"high_score_day\":700,\"high_score_week\":800}]}");
		var around = new Ranking(new[] { Row("a", 900, 3), Row("b", 800, 4), Row("me", 700, 5), Row("c", 700, 5), Row("d", 600, 7) });
		around.Merge(user, 2, Ranking.Period.Daily);
		// The daily 700 ties with c, and me goes after c. Ranks renumber from the first row's rank
		// 3: a 3, b 4, c 5, me 6, d 7, and the old me row is gone.
		Assert.Equal(new[] { "a 3", "b 4", "c 5", "me 6", "d 7" }, around.rankings.Select(r => r.nickname + " " + r.rank));
		Ranking.RankingItem mine = around.rankings[3];
		// My row takes 700 and level 4 from the user, plus card 3 and its level 2 from the user
		// card with id 7.
		Assert.Equal(new[] { 700, 4, 3, 2 }, new[] { mine.high_score, mine.user_level, mine.my_card_id, mine.card_level });

		var below = new Ranking(new[] { Row("a", 900, 1), Row("b", 850, 2) });
		below.Merge(user, 2, Ranking.Period.Weekly);
		// The weekly 800 is below b's 850, so me is appended with rank 3.
		Assert.Equal(new[] { "a 1", "b 2", "me 3" }, below.rankings.Select(r => r.nickname + " " + r.rank));

		var empty = new Ranking(new Ranking.RankingItem[0]);
		empty.Merge(user, 2, Ranking.Period.Daily);
		// Into an empty ranking, me goes in at rank 1.
		Assert.Equal("me 1", empty.rankings.Single().nickname + " " + empty.rankings.Single().rank);

		var none = new Ranking(new[] { Row("a", 900, 1) });
		none.Merge(user, 2, Ranking.Period.Monthly);
		// With no monthly score for song 2, nothing is added.
		Assert.Equal("a", none.rankings.Single().nickname);
	}

	static Ranking.RankingItem Row(string nickname, int score, int rank)
	{
		// Builds a song-2 row with the given nickname, rank and score; the other arguments are
		// fixed at 1, 0 and 0.
		return new Ranking.RankingItem(2, nickname, 1, 0, rank, score, 0);
	}
}
