/*
 * Loads the debug scenes and checks them through host commands, scene objects, the printed show
 * output and the test server's state. The MainMenu tests follow the chosen or default song through
 * the config object into the play and result scenes. The effect viewer test counts effect clones
 * in show output to check how many effects each touch makes. The inventory test reads slot labels
 * and icons while it equips random items and moves items between slots.
 */
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>The debug scenes: MainMenu (SimpleMenu on the Resources fallbacks), the effect viewer and the inventory example.</summary>
public class DebugTests : Fixture
{
	[Fact]
	public void MainMenuPlaysTheChosenFallbackSongOnTheServersStaminaAndEndsInTheResult()
	{
		Register();
		Load("MainMenu");
		Run("tap Songs/1", "tap Difficulty/0", "slide HiSpeedSlider 0.5");
		Assert.Equal("36", Label("HiSpeedLabel"));
		Run("tap PlayButton");
		// The screen fades out over half a second before the play loads.
		Assert.False(WaitFor(() => Application.loadedLevelName == "PlayBeat", 0.4f));
		Assert.True(WaitFor(() => Application.loadedLevelName == "PlayBeat", 3f));
		var game = GameObject.Find("MainGameUpdate").GetComponent<SimpleMainUpdate>();
		Assert.True(WaitFor(() => game.m_MusicEndTime > 0f, 5f));
		// The fallback chart ends 3 seconds into the play.
		Assert.Equal(3f, game.m_MusicEndTime);
		Assert.Equal(new object[] { "TellYourWorld", 0, 36f }, new object[] { game.m_MusicName, game.m_MusicalScoreLevel, game.m_HiSpeed });
		Assert.Contains("SoundEzPlay(Clone): playing TellYourWorld", Run("show"));
		// The server's stamina after the play started is 4.
		Assert.Equal(4, (int)JsonMapper.ToObject(Get("users/show?sid=" + BeatPrefs.GetSessionId()).text)["stamina"]);
		Assert.True(WaitFor(() => Application.loadedLevelName == "GameResult", 6f));
		var result = GameObject.Find("MusicGameResultData").GetComponent<MusicGameResultData>();
		// Nothing is touched during the play, so both judged notes count as misses.
		Assert.Equal(new[] { 2, 2 }, new[] { result.m_TotalJudgeNum, result.m_MissCount });
	}

	[Fact]
	public void MainMenusMenuButtonReloadsItAndPlayWithoutChoicesTakesTheFirstSongsHardChartTheSlidersSpeedAndTheStoredCalibration()
	{
		Load("MainMenu");
		var first = GameObject.Find("MainMenu");
		Run("tap Songs/1", "tap MenuButton");
		// A destroyed GameObject compares equal to null through Object's == operator, so first ==
		// null means the menu was replaced rather than reused.
		Assert.True(WaitFor(() => first == null && GameObject.Find("MainMenu") != null, 3f));
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Run("tap PlayButton");
		var config = GameObject.Find("SetupMusicalGameConfig").GetComponent<SetupMusicGameConfig>();
		// The defaults are the first song, chart 2, speed 64, and a calibration of 0.2 when none
		// is stored.
		Assert.Equal(new object[] { "EXILE_PRIDE", 2, 64f, 0.2f }, new object[] { config.m_MusicName, config.m_MusicalScoreLevel, config.m_HiSpeed, config.m_Calibration });
		Assert.NotNull(Resources.Load("musicalscore/EXILE_PRIDE_hard") as TextAsset);
		// The old config is removed so that the Find below can only return the config made by the
		// second play.
		Object.Destroy(config.gameObject);
		PlayerPrefs.SetFloat("Calibration", -0.1f);
		Load("MainMenu");
		Run("tap PlayButton");
		Assert.Equal(-0.1f, GameObject.Find("SetupMusicalGameConfig").GetComponent<SetupMusicGameConfig>().m_Calibration);
	}

	/// <summary>
	/// Counts the occurrences of part as the number of pieces minus one. Example: "aXbX" split at
	/// "X" gives three pieces, which counts 2.
	/// </summary>
	static int Count(string text, string part) { return text.Split(part).Length - 1; }

	[Fact]
	public void EffectViewerPlaysTheChosenEffectWhereTouchedOncePerTouchOnlyInTestMode()
	{
		Load("EffectTest");
		// Outside test mode the cursor objects are not found.
		Assert.Contains("no object", Run("tap DOWNCursor"));
		Run("tap EffectTestModeButton", "tap UPCursor");
		Assert.Equal("Shot_Excellent(1/8)", Label("SelectEffectLabel"));
		for (int i = 0; i < 8; i++) Run("tap DOWNCursor");
		Run("tap UPCursor");
		// Starting from 1/8, eight taps down and one tap up end on effect 7 of 8.
		Assert.Equal("Fever_Full(7/8)", Label("SelectEffectLabel"));
		string shown = Run("touch 0 480 720", "wait 0.2", "show");
		Assert.Contains("Fever_Full(Clone): effect at 1.60,2.40", shown);
		Assert.Contains("Fever_Full(Clone): effect at 0.50,2.00", shown);
		// A single touch makes two effects, at the two positions printed above.
		Assert.Equal(2, Count(shown, "Fever_Full(Clone)"));
		// Releasing and touching again adds two more effects, so each touch gives exactly one
		// pair.
		Assert.Equal(4, Count(Run("release 0", "wait 0.1", "touch 0 320 480", "wait 0.1", "show"), "Fever_Full(Clone)"));
		// Leaving test mode hides the label; after the wait, a touch makes no effect.
		shown = Run("release 0", "tap EffectTestModeButton", "wait 1.1", "touch 0 320 480", "wait 0.1", "show");
		Assert.DoesNotContain("SelectEffectLabel", shown);
		Assert.DoesNotContain("effect at", shown);
	}

	[Fact]
	public void InventoryEquipsItsItemsARandomOneOnClickAndSlotsSwapOnlyItemsOfTheirKind()
	{
		Load("Inventory");
		Run("wait 0.1");
		// Once the scene has run, the Player carries no EquipItems component.
		Assert.Null(GameObject.Find("Player").GetComponent<EquipItems>());
		Assert.EndsWith(" Sword", Label("WeaponSlot/Label"));
		Assert.Equal("sword", Commands.Find("WeaponSlot/Icon").GetComponent<UISprite>().spriteName);
		Assert.EndsWith(" Helmet", Label("HeadSlot/Label"));
		Assert.Equal("", Label("ShieldSlot/Label"));
		// Equipping is random, so the button is tapped up to 30 times until a shield lands in its
		// slot.
		for (int i = 0; i < 30 && Label("ShieldSlot/Label") == ""; i++) Run("tap EquipRandomButton", "wait 0.05");
		string shield = Label("ShieldSlot/Label");
		Assert.Matches("^(Poor|Common|Fine|Good|Great|Superior|Rare|Epic|Heroic|Mythic|Legendary|Divine) (Buckler|Tower Shield)$", shield);
		string sword = Label("WeaponSlot/Label");
		// Tapping a slot lifts its item and leaves the slot empty.
		Run("tap WeaponSlot", "wait 0.05");
		Assert.Equal("", Label("WeaponSlot/Label"));
		Run("tap ShieldSlot", "wait 0.05");
		// The shield slot refuses the sword and keeps its shield.
		Assert.Equal(shield, Label("ShieldSlot/Label"));
		Run("tap WeaponSlot", "wait 0.05");
		// Tapping the weapon slot again puts the lifted sword back.
		Assert.Equal(sword, Label("WeaponSlot/Label"));
	}
}
