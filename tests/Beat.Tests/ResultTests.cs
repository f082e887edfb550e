/*
 * Each GameResult test registers a player and rebuilds the state the play left behind through
 * Played. It then loads the scene and checks the labels and buttons against what the server
 * stored, read fresh through User. Played has to run before Load so that the scene finds the
 * cached user, the spent stamina, BeatPrefs and both carriers. Result on its own builds only the
 * MusicGameResultData carrier. The ResultUpdate test keeps one carrier and changes its counts
 * between loads. Popups are closed with a tap on CloseButton before buttons are checked.
 */
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>The result screens after a play: GameResult (send_result, exp bar, card draw, buttons) and ResultUpdate.</summary>
public class ResultTests : Fixture
{
	static string Sid { get { return BeatPrefs.GetSessionId(); } }

	static JsonData User()
	{
		// Asks the server again on each call, so it shows what send_result and the card draw
		// stored, not what the scene has cached.
		return JsonMapper.ToObject(Get("users/show?sid=" + Sid).text);
	}

	static bool Enabled(string button)
	{
		GameObject go = Commands.Find(button);
		// A missing button reads as disabled rather than failing the lookup.
		return go != null && go.GetComponent<UIButton>().enabled;
	}

	static string Message()
	{
		// Returns null when no box is shown, so Assert.Null(Message()) checks that no popup
		// appeared. Non-breaking spaces become plain ones so the text can be compared with Text.
		return BeatMessageBox.IsShow ? Label("Message").Replace('\u00a0', ' ') : null;
	}

	static string Text(string key, params object[] args)
	{
		// Fills the placeholders first, then turns each literal backslash-n into a real newline
		// for comparison with the shown message.
		return string.Format(Localization.instance.Get(key), args).Replace("\\n", "\n");
	}

	// What ItemSelect and PlayBeat leave behind: the cached users/show, the stamina spent at the start, the
	// chosen song in BeatPrefs and the two DontDestroyOnLoad carriers.
	static MusicGameResultData Played(int difficulty, int excellent, int good, int miss, int score, bool gameOver = false, int stamina = 1)
	{
		bool done = false;
		// Both calls are asynchronous and each waits on its own callback. Resetting done between
		// them keeps the second wait from passing at once.
		BeatAPI.Instance.GetUserInfo(r => done = true, false, false);
		WaitFor(() => done);
		done = false;
		// Passing 5 spends the whole stamina, which a charge later brings back to 5. Two tests
		// rely on this to block the replay.
		BeatAPI.Instance.GetStamina(stamina, r => done = true, false);
		WaitFor(() => done);
		BeatPrefs.SetPlayMusicId(1);
		BeatPrefs.SetPlayDifficulty(difficulty);
		BeatPrefs.SetPlaySpeed(BeatConfig.PlaySpeedDefault);
		// The object is named SetupMusicalGameConfig because the ResultUpdate test looks it up by
		// that name.
		var config = new GameObject("SetupMusicalGameConfig").AddComponent<SetupMusicGameConfig>();
		config.m_MusicalScoreLevel = difficulty;
		return Result(excellent, good, miss, score, gameOver);
	}

	static MusicGameResultData Result(int excellent, int good, int miss, int score, bool gameOver)
	{
		var data = new GameObject("MusicGameResultData").AddComponent<MusicGameResultData>();
		// The best combo is set to the excellent count, so ComboNum reads the same as ExcellentNum
		// (18 and 18).
		data.m_ExcellentCount = data.m_BestComboCount = excellent;
		data.m_GoodCount = good;
		data.m_MissCount = miss;
		data.m_TotalJudgeNum = excellent + good + miss;
		data.m_TotalScore = score;
		data.m_GameOver = gameOver;
		return data;
	}

	[Fact]
	public void ClearedPlayShowsTheServersTotalLevelsUpDrawsACardAndReplays()
	{
		Register();
		// Difficulty 2, with 18 excellent and 2 good out of 20 judged and a score of 9000. This
		// ranks S and is the player's first high score, so the high-score box opens.
		Played(2, 18, 2, 0, 9000);
		Load("GameResult");
		Assert.True(WaitFor(() => BeatMessageBox.IsShow));
		Assert.EndsWith(Text("high_score"), Message());
		Assert.Equal(new[] { "9000", "18", "2", "0", "18", "S" }, new[] { "BaseScore", "ExcellentNum", "GoodNum", "MissNum", "ComboNum", "ClearRank" }.Select(Label));
		Assert.NotNull(Commands.Find("StageClear"));
		Assert.NotNull(Commands.Find("HighScore"));
		JsonData user = User();
		Assert.Equal((int)user["musics"][0]["high_score"], int.Parse(Label("TotalScore")));
		// TotalScore must match both the base 9000 plus the four bonus labels and the high_score
		// the server stored.
		Assert.Equal(9000 + new[] { "ItemBonus", "LevelBonus", "CardBonus", "GameBonus" }.Sum(b => int.Parse(Label(b))), int.Parse(Label("TotalScore")));
		Assert.Equal(120, (int)user["sum_exp"]);
		Assert.Equal(2, (int)user["level"]);

		// The exp bar starts at level 1. The level-up box for 1 to 2 comes within six seconds, and
		// the draw button stays off until then.
		Run("tap CloseButton");
		Assert.Equal("1", Label("Level"));
		Assert.False(Enabled("DrawCardButton"));
		Assert.True(WaitFor(() => BeatMessageBox.IsShow, 6));
		Assert.EndsWith(Text("level_up", 1, 2), Message());
		Assert.Equal("2", Label("Level"));
		// The bar's value must lie between 20/150 (about 0.133) and 0.025 above that, which leaves
		// room for the animation.
		Assert.InRange(Commands.Find("NextExpBar").GetComponent<UISlider>().sliderValue, 20f / 150, 20f / 150 + 0.025f);

		Run("tap CloseButton", "tap DrawCardButton");
		Assert.True(WaitFor(() => Commands.Find("CardAnimation") != null));
		Assert.Null(Commands.Find("OKButton"));
		// The OK button shows up only once the card animation has run, which may take up to four
		// seconds.
		Assert.True(WaitFor(() => Commands.Find("OKButton") != null, 4));
		Assert.Equal(2, User()["cards"].Count);
		// The second card entry is the one just drawn, and the animation's texture name is built
		// from its card_id.
		var drawn = (int)User()["cards"][1]["card_id"];
		Assert.Equal("card_" + drawn + "_original", Commands.Find("CardAnimation/Card").GetComponent<MeshRenderer>().material.mainTexture.name);
		Run("tap OKButton", "wait 0.1");
		Assert.Null(Commands.Find("CardAnimation"));
		Assert.Null(Commands.Find("DrawCardButton"));
		Assert.True(Enabled("ReplayButton"));
		Assert.True(Enabled("MyPageButton"));
		Run("tap ReplayButton", "wait 0.1");
		Assert.Equal("ItemSelect", Application.loadedLevelName);
	}

	[Fact]
	public void LowerGameOverPlayRanksFWithoutPopupsOrDrawAndEmptyStaminaStopsReplay()
	{
		Register();
		// Stores an earlier EASY clear scoring 5000 before the weaker game-over play.
		Get("musics/send_result?sid=" + Sid + "&music_id=1&clear_rank=S&level=EASY&speed=1&score=5000&used_bonus_plus=0");
		// Difficulty 0 with 9 of 10 excellent, game over, and all 5 stamina spent.
		Played(0, 9, 1, 0, 1000, true, 5);
		Load("GameResult");
		// With no popup expected, an enabled ShopButton is taken as the sign that the screen has
		// settled.
		Assert.True(WaitFor(() => Enabled("GameResult/ShopButton"), 4));
		Run("wait 0.1");
		Assert.Null(Message());
		// Game over gives F even though 9 of 10 notes were excellent, a ratio that ranks S in
		// ResultUpdate.
		Assert.Equal("F", Label("ClearRank"));
		Assert.NotNull(Commands.Find("NotCleared"));
		Assert.Null(Commands.Find("StageClear"));
		Assert.Null(Commands.Find("HighScore"));
		Assert.Null(Commands.Find("DrawCardButton"));
		Assert.Equal("1", Label("Level"));
		Assert.Equal(46, (int)User()["sum_exp"]);
		Assert.Equal(5005, (int)User()["musics"][0]["high_score"]);
		// An uncleared play earns no draw, and the server refuses lots_card.
		Assert.Contains("Clear this music", Get("musics/lots_card?sid=" + Sid + "&music_id=1").text);

		Run("tap ReplayButton", "wait 0.1");
		// Stamina is empty, so the replay shows stamina_empty and the scene stays GameResult.
		Assert.EndsWith(Text("stamina_empty"), Message());
		Assert.Equal("GameResult", Application.loadedLevelName);
	}

	[Fact]
	public void FullCardBoxOffersNoDrawAndChargeRefillsStaminaForReplay()
	{
		Register();
		// Nine purchases of item 51 add nine cards to the starting one, which fills the card box,
		// so no draw is offered.
		for (int i = 0; i < 9; i++) Get("shop_items/buy?sid=" + Sid + "&shop_item_id=51");
		// 5 excellent, 3 good and 2 miss rank D.
		Played(0, 5, 3, 2, 3000, false, 5);
		Load("GameResult");
		Assert.True(WaitFor(() => BeatMessageBox.IsShow));
		Run("tap CloseButton");
		Assert.True(WaitFor(() => Enabled("GameResult/ShopButton"), 4));
		Run("wait 0.1");
		Assert.Equal("D", Label("ClearRank"));
		Assert.Null(Commands.Find("DrawCardButton"));
		Assert.True(Enabled("MyPageButton"));
		Assert.False(Enabled("ReplayButton"));
		Assert.True(Enabled("ChargeButton"));

		Run("tap ChargeButton");
		// StaminaFull counts charge items, and it drops to 0 once the single item is used.
		Assert.True(WaitFor(() => Label("StaminaFull") == "0"));
		Run("wait 0.1");
		Assert.Equal(5, (int)User()["stamina"]);
		Assert.True(Enabled("ReplayButton"));
		Assert.False(Enabled("ChargeButton"));
	}

	[Fact]
	public void ResultUpdateShowsTheRankOfTheCountsRetriesTheChartAndGoesHome()
	{
		// The pairs below are excellent and good counts. 9 of 10 (90%) ranks S, while 899 of 1000
		// (89.9%) ranks A. Then 80%, 70%, 60% and 50% give A, B, C and D, and 49 of 100 gives E.
		var data = Result(0, 0, 0, 4321, false);
		foreach (var c in new[] { (9, 1, "S"), (899, 101, "A"), (8, 2, "A"), (7, 3, "B"), (6, 4, "C"), (5, 5, "D"), (49, 51, "E") }) {
			data.m_ExcellentCount = c.Item1;
			data.m_GoodCount = c.Item2;
			// Each Load reads the same carrier again, so only the counts change between rounds.
			data.m_TotalJudgeNum = c.Item1 + c.Item2;
			Load("ResultUpdate");
			Assert.Equal(c.Item3, Label("Rank"));
		}
		// With game over set, the last counts (49 and 51) still show, but the rank becomes F.
		data.m_GameOver = true;
		Load("ResultUpdate");
		Assert.Equal(new[] { "4321", "49", "51", "0", "F" }, new[] { "TotalScore", "ExcellentNum", "GoodNum", "MissNum", "Rank" }.Select(Label));

		// Retry hands this music name on to PlayBeat's SimpleMainUpdate and removes the result
		// carrier.
		new GameObject("SetupMusicalGameConfig").AddComponent<SetupMusicGameConfig>().m_MusicName = "Played";
		Run("tap RetryButton");
		Assert.True(WaitFor(() => Application.loadedLevelName == "PlayBeat", 2));
		Assert.Null(GameObject.Find("MusicGameResultData"));
		var game = GameObject.Find("MainGameUpdate").GetComponent<SimpleMainUpdate>();
		Assert.True(WaitFor(() => game.m_MusicName == "Played", 1));

		// A fresh carrier for the Home path, which removes both carriers.
		Result(1, 0, 0, 100, false);
		Load("ResultUpdate");
		Run("tap HomeButton");
		Assert.True(WaitFor(() => Application.loadedLevelName == "MyPage", 2));
		Assert.Null(GameObject.Find("MusicGameResultData"));
		Assert.Null(GameObject.Find("SetupMusicalGameConfig"));
	}
}
