/*
 * Drives the rhythm game from charts built in the tests. Config writes a text chart and a silent
 * clip into a SetupMusicGameConfig object, and Start loads PlayBeat and waits until the song's end
 * time is known. At waits on the game's play time before sending keys or touches, and results are
 * read off MusicGameResultData once GameResult loads. The game field holds the running
 * SimpleMainUpdate and is set by Start, so At and Clip-based checks need Start to have run first.
 */
using System.Globalization;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// The rhythm game (PlayBeat): short charts on silent clips handed over as ItemSelect's set-up does, keys and
/// touches given on the game's own judge clock, the end handed to GameResult.
/// </summary>
public class PlayBeatTests : Fixture
{
	SimpleMainUpdate game;

	// Each note is "type lane time [length [slideTo]]"; a note's id is its line number from 1.
	SetupMusicGameConfig Config(float seconds, params string[] notes)
	{
		// Tests look up this object's name to check that it is removed once the game is left.
		var config = new GameObject("SetupMusicalGameConfig").AddComponent<SetupMusicGameConfig>();
		// The header declares bpm 120 and a num equal to the count of note lines. Each line also
		// gets an index from 0, and a missing length or slide is written as 0; the second note
		// "Shot 1 1.0" becomes "index 1 id 2 type Shot lane 1 time 1.0 length 0 slide 0".
		string chart = "[HEAD]\nversion 1\nbpm 120.0\nnum " + notes.Length + "\ntempoChangeNum 0\n[END]\n[DATA]\n";
		for (int i = 0; i < notes.Length; i++) {
			string[] n = notes[i].Split(' ');
			chart += "index " + i + " id " + (i + 1) + " type " + n[0] + " lane " + n[1] + " time " + n[2]
				+ " length " + (n.Length > 3 ? n[3] : "0") + " slide " + (n.Length > 4 ? n[4] : "0") + "\n";
		}
		config.m_musicScore = new TextAsset(chart + "[END]\n");
		// The clip is a silent mono clip at 8000 samples per second, so 2 seconds gives 16000
		// samples. Its end hands the game over to GameResult.
		config.m_bgm = AudioClip.Create("bgm", (int)(seconds * 8000), 1, 8000);
		config.m_bgImages = new[] { new Texture2D(4, 4) };
		config.m_HiSpeed = 8f;
		// This calibration is what the first test finds stored in the Calibration pref afterwards.
		config.m_Calibration = -0.2f;
		config.m_NoteModel_Shot = Model("Note_Basic");
		config.m_NoteModel_Slide = Model("Note_Slide_Start");
		config.m_NoteModel_SlideBar = Model("Note_SlideBar");
		config.m_NoteModel_SlideConnector = Model("Note_Connecter");
		config.m_NoteModel_SlideEnd = Model("Note_Slide_End");
		config.m_NoteModel_Wave = Model("Note_Wave_Start");
		config.m_NoteModel_WaveBar = Model("Note_SlideWave");
		config.m_NoteModel_WaveEnd = Model("Note_WaveEnd");
		config.m_NoteModel_Flick = Model("Note_Flick");
		config.m_NoteModel_FlickMark = Model("Cursor_Flick");
		config.m_LaneModel = (GameObject)Resources.Load("Prefabs/GM_Field/Field_LaneLine");
		return config;
	}

	static GameObject Model(string name) { return (GameObject)Resources.Load("Prefabs/2DNoteTest/" + name); }

	void Play(float seconds, params string[] notes)
	{
		Register();
		Config(seconds, notes);
		Start();
	}

	// Loads the scene and waits for the clip to start.
	void Start()
	{
		Load("PlayBeat");
		game = GameObject.Find("MainGameUpdate").GetComponent<SimpleMainUpdate>();
		Assert.True(WaitFor(() => game.m_MusicEndTime > 0f, 5f));
	}

	// Waits until the game's judge clock (the clip's time plus the calibration) reaches at, then runs the commands.
	void At(float at, params string[] commands)
	{
		// Gives up after 10 s, so a stalled clock fails the test instead of hanging it.
		Assert.True(WaitFor(() => game.m_musicPlayTime >= at, 10f));
		Run(commands);
	}

	/// <summary>
	/// Reads the clip's own time, which unlike m_musicPlayTime leaves out the calibration.
	/// </summary>
	static float Clip() { return GameObject.Find("SoundEzPlay(Clone)").GetComponent<SoundEzPlay>().GetNowTime(); }

	static JsonData User() { return JsonMapper.ToObject(Get("users/show?sid=" + BeatPrefs.GetSessionId()).text); }

	static MusicGameResultData Result()
	{
		Assert.True(WaitFor(() => Application.loadedLevelName == "GameResult", 15f));
		return GameObject.Find("MusicGameResultData").GetComponent<MusicGameResultData>();
	}

	static void Counts(MusicGameResultData r, int excellent, int good, int miss, int total)
	{
		Assert.Equal(new[] { excellent, good, miss, total }, new[] { r.m_ExcellentCount, r.m_GoodCount, r.m_MissCount, r.m_TotalJudgeNum });
	}

	[Fact]
	public void KeysOnTimeAreExcellentAndTheClipsEndHandsTheResultOn()
	{
		// The chart reads the same on a device whose language writes decimals with a comma.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// Only the chart build and the load run under de-DE. The finally block restores the
		// culture even if they fail.
		try {
			Play(2.3f, "Shot 0 0.5", "Shot 1 1.0", "Shot 2 1.5");
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
		// Starting the game has spent one of the five stamina.
		Assert.Equal(4, (int)User()["stamina"]);
		Run("tap FeverLeft/FeverButton");
		// Z, X and C hit lanes 0, 1 and 2, matching the chart's three notes.
		At(0.5f, "key Z down", "key Z up");
		At(1.0f, "key X down", "key X up");
		At(1.5f, "key C down", "key C up");
		string shown = Run("show");
		// Three excellent hits at 200 each make 600.
		Assert.Contains("Score: \"600\"", shown);
		Assert.Contains("\"COMBO ×3\"", shown);
		Assert.Contains("\"EXCELLENT!! +200\"", shown);
		MusicGameResultData r = Result();
		Counts(r, 3, 0, 0, 3);
		Assert.Equal(600, r.m_TotalScore);
		Assert.Equal(3, r.m_BestComboCount);
		Assert.False(r.m_GameOver);
		Assert.Equal(-0.2f, PlayerPrefs.GetFloat("Calibration"), 3);
	}

	[Fact]
	public void WithNoInputEveryNoteIsMissedAndLifeRunsOutBeforeTheClipEnds()
	{
		// Eleven notes yield 12 judgments because the Normal hold is judged at both press and
		// release. After 10 misses life is gone, which ends the game before the 6 s clip and
		// within 4 s.
		Play(6f, "Shot 0 0.2", "Shot 1 0.3", "Shot 2 0.4", "Shot 0 0.5", "Normal 1 0.6 0.2", "Shot 2 0.7", "Shot 0 0.8",
			"Shot 1 0.9", "Shot 2 1.0", "Shot 0 1.1", "Shot 1 1.2");
		float start = Time.time;
		MusicGameResultData r = Result();
		Assert.True(r.m_GameOver);
		Assert.True(Time.time - start < 4f);
		Counts(r, 0, 0, 10, 12);
		Assert.Equal(0, r.m_TotalScore);
	}

	[Fact]
	public void KeysALittleOffAreGoodAndTooEarlyOnesMiss()
	{
		Play(2.5f, "Shot 0 0.5", "Shot 1 1.0", "Shot 2 1.5");
		// Z is 0.14 s late and X 0.16 s early, so both are good. C is 0.3 s early, so it misses.
		// Two goods at 100 each make 200.
		At(0.64f, "key Z down", "key Z up");
		At(0.84f, "key X down", "key X up");
		At(1.2f, "key C down", "key C up");
		MusicGameResultData r = Result();
		Counts(r, 0, 2, 1, 3);
		Assert.Equal(200, r.m_TotalScore);
	}

	[Fact]
	public void HoldsScoreWhileHeldAndAnEarlyOrOverlongReleaseIsAMiss()
	{
		// Z is held 0.3 to 0.8, matching its 0.5 length, for two excellents. C is released 0.3
		// into a 0.6 hold, and X 0.3 s after its 0.2 hold ends, so each gets an excellent press
		// and a missed release. That gives 4 excellent, 2 miss and a best combo of 3.
		Play(2.8f, "Normal 0 0.3 0.5", "Normal 2 1.0 0.6", "Normal 1 1.9 0.2");
		At(0.3f, "key Z down");
		At(0.8f, "key Z up");
		// Commas are stripped from the score label before parsing; the label and the log go into
		// the failure message.
		Assert.True(int.Parse(Label("Score").Replace(",", "")) > 1000, Label("Score") + log);
		At(1.0f, "key C down");
		At(1.3f, "key C up");
		At(1.9f, "key X down");
		At(2.4f, "key X up");
		MusicGameResultData r = Result();
		Counts(r, 4, 0, 2, 6);
		Assert.Equal(3, r.m_BestComboCount);
	}

	[Fact]
	public void TouchesFlickWaveAndSlideAcrossLanes()
	{
		Play(3.4f, "ShotR 1 0.5", "Wave 1 1.0 0.8", "Normal 0 2.1 0.5 4", "Shot 2 2.6");
		At(0.45f, "touch 1 300 200");
		At(0.5f, "touch 1 340 200", "release 1");
		At(1.0f, "touch 2 300 200");
		// The touch moves between x 340 and 300 at 1.15, 1.3, 1.45, 1.6 and 1.75 s, keeping the
		// wave held until its release at 1.8.
		for (int i = 1; i <= 5; i++) At(1f + i * 0.15f, "touch 2 " + (i % 2 == 1 ? 340 : 300) + " 200");
		At(1.8f, "release 2");
		At(2.1f, "touch 3 107 200");
		At(2.6f, "touch 3 533 200");
		At(2.7f, "release 3");
		MusicGameResultData r = Result();
		Counts(r, 6, 0, 0, 6);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void PauseStopsTheClockResumeCountsDownAndHomeKeepsTheCalibration()
	{
		Play(8f, "Shot 0 7.0");
		At(0.3f, "tap PauseButton");
		float paused = Clip();
		// Resume starts a countdown from 3 while the clip stays frozen, after which the clip runs
		// again.
		Run("wait 0.4", "slide CalibrationSlider 0", "tap ResumeButton", "wait 0.2");
		Assert.Equal(paused, Clip());
		Assert.Equal("3", Label("CountDownLabel"));
		Assert.True(WaitFor(() => Clip() > paused + 0.1f, 4f));
		// The slider at 0 sets the calibration to -0.32, so clip time minus 0.32 must equal the
		// judge clock to within 0.05.
		Assert.InRange(Clip() - 0.32f - game.m_musicPlayTime, -0.05f, 0.05f);
		Run("tap PauseButton", "tap HomeButton");
		Assert.True(WaitFor(() => Application.loadedLevelName == "MyPage", 3f));
		Assert.Equal(-0.32f, PlayerPrefs.GetFloat("Calibration"), 3);
		Assert.Null(GameObject.Find("SetupMusicalGameConfig"));
	}

	[Fact]
	public void RetryFromThePauseWindowGoesBackToItemSelect()
	{
		Play(4f, "Shot 0 3.0");
		At(0.2f, "tap PauseButton", "slide CalibrationSlider 1", "tap RetryButton");
		Assert.True(WaitFor(() => Application.loadedLevelName == "ItemSelect", 3f));
		// The slider at 1 gives -0.08, and Retry stores it just as Home does.
		Assert.Equal(-0.08f, PlayerPrefs.GetFloat("Calibration"), 3);
		Assert.Null(GameObject.Find("SetupMusicalGameConfig"));
	}

	[Fact]
	public void BoostFullFillsTheFeverGaugeWhoseButtonDoublesScores()
	{
		Register();
		SetupMusicGameConfig config = Config(2f, "Shot 0 0.5", "Shot 1 0.8");
		// Both flags are set before Start, so loading uses the items; the three item counts then
		// read 1, 0 and 0.
		config.m_useBoostFull = config.m_useBonusPlus = true;
		Start();
		JsonData items = User()["play_items"];
		Assert.Equal(new[] { 1, 0, 0 }, new[] { (int)items[0]["play_item_number"], (int)items[1]["play_item_number"], (int)items[2]["play_item_number"] });
		Assert.True(game.IsFeverGaugeFull());
		string shown = Run("wait 0.1", "show");
		// Starting with a full gauge shows fever effects at -2.6 and 2.6 on x.
		Assert.Contains("Fever_Loop(Clone): effect at -2.60,2.00", shown);
		Assert.Contains("Fever_Loop(Clone): effect at 2.60,2.00", shown);
		Run("tap FeverRight/FeverButton");
		At(0.5f, "key Z down", "key Z up");
		At(0.8f, "key X down", "key X up");
		// Two notes at 200 each, doubled by the fever button, give 800.
		Assert.Equal(800, Result().m_TotalScore);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void AfterTwentyInARowTheComboDoublesScores()
	{
		var notes = new string[21];
		// Times are written with the invariant culture, so the chart always uses a dot for
		// decimals. There are 21 notes 0.12 s apart, cycling through lanes 0, 1 and 2.
		for (int i = 0; i < 21; i++) notes[i] = "Shot " + i % 3 + " " + (0.3f + i * 0.12f).ToString(System.Globalization.CultureInfo.InvariantCulture);
		Play(3.2f, notes);
		for (int i = 0; i < 21; i++) At(0.3f + i * 0.12f, "key " + "ZXC"[i % 3] + " down", "key " + "ZXC"[i % 3] + " up");
		MusicGameResultData r = Result();
		Assert.Equal(21, r.m_BestComboCount);
		// The first 20 hits score 200 each, and the 21st scores 400 after twenty in a row.
		Assert.Equal(20 * 200 + 400, r.m_TotalScore);
	}

	[Fact]
	public void WithNoStaminaLeftTheGameGoesBackHome()
	{
		Register();
		bool done = false;
		// Waits for the BeatAPI stamina call to answer so the server state is settled before
		// PlayBeat loads.
		BeatAPI.Instance.GetStamina(5, response => done = true, false);
		Assert.True(WaitFor(() => done));
		Config(2f, "Shot 0 0.5");
		Load("PlayBeat");
		Assert.True(WaitFor(() => Application.loadedLevelName == "MyPage", 3f));
		Assert.Null(GameObject.Find("SetupMusicalGameConfig"));
	}
}
