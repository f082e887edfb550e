using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The scene widgets of the play (fever and life fills, the fever label, the equalizer and its switch, the waveform
/// bars, the FPS label, the field's sprites) and the streaming player, as the host's scenes hold them.
/// </summary>
public class WidgetTests : Fixture
{
	static float Fill(string name) { return Commands.Find(name).GetComponent<UIFilledSprite>().fillAmount; }

	static readonly string[] bands = { "Band64", "Band250", "Band1000", "Band4000", "Band16000" };

	// The debug menu's EASY chart: one X note at 1 s and one at 2 s on a 3 s clip.
	SimpleMainUpdate PlayFromMainMenu(bool boostFull = false)
	{
		Register();
		Load("MainMenu");
		Run("tap Difficulty/0", "tap PlayButton");
		GameObject.Find("SetupMusicalGameConfig").GetComponent<SetupMusicGameConfig>().m_useBoostFull = boostFull;
		Assert.True(WaitFor(() => Application.loadedLevelName == "PlayBeat", 3f));
		var game = GameObject.Find("MainGameUpdate").GetComponent<SimpleMainUpdate>();
		Assert.True(WaitFor(() => game.m_MusicEndTime > 0f, 5f));
		return game;
	}

	[Fact]
	public void FeverFillRisesWithAHitLifeFillFallsWithAMissAndTheFeverLabelStaysGreyUntilFull()
	{
		SimpleMainUpdate game = PlayFromMainMenu();
		string shown = Run("show");
		Assert.Contains("FeverFill: sprite fever_fill fill 0.00", shown);
		Assert.Contains("LifeFill: sprite life_fill fill 1.00", shown);
		Assert.Contains("Fever: \"FEVER\" color 808080", shown);
		Assert.True(WaitFor(() => game.m_musicPlayTime >= 1f, 3f));
		Run("key X down", "key X up");
		Assert.Contains("FeverFill: sprite fever_fill fill 0.02", Run("show"));
		Assert.True(WaitFor(() => Fill("LifeFill") < 1f, 3f));
		shown = Run("show");
		Assert.Contains("LifeFill: sprite life_fill fill 0.90", shown);
		Assert.Contains("Fever: \"FEVER\" color 808080", shown);
	}

	[Fact]
	public void AFullFeverGaugeLightsTheLabelAndTheFeverFillCountsTheFeverTimeDown()
	{
		PlayFromMainMenu(true);
		string shown = Run("show");
		Assert.Contains("FeverFill: sprite fever_fill fill 1.00", shown);
		Assert.Contains("Fever: \"FEVER\" color ff00d1", shown);
		Run("tap FeverLeft/FeverButton", "wait 1");
		Assert.InRange(Fill("FeverFill"), 0.85f, 0.95f);
		Assert.Contains("Fever: \"FEVER\" color ff00d1", Run("show"));
		// The touch effect is mirrored on the left only: played again on the right, it is not.
		Assert.True(TouchEffectScale() < 0f);
		PlayFromMainMenu(true);
		Run("tap FeverRight/FeverButton");
		Assert.True(TouchEffectScale() > 0f);
	}

	static float TouchEffectScale()
	{
		return Engine.SceneObjects.Single(g => g.name == "Fever_Touch(Clone)").GetComponentsInChildren<EffectLayer>(true)[0].OriScaleXMax;
	}

	[Fact]
	public void TheEqualizerAndTheWaveformBarsReadThePlayingClipAndTheSwitchStopsTheEqualizer()
	{
		Register();
		Load("PlayBeat");
		Assert.True(WaitFor(() => Fill("Band64") > 0f, 4f));
		Assert.True(WaitFor(() => Enumerable.Range(0, 4).Any(i => Fill("SoundEzPlay(Clone)/Wave" + i) > 0f), 2f));
		Run("check EqualizerSwitch off");
		Assert.All(bands, b => Assert.Equal(0f, Fill(b)));
		Assert.False(WaitFor(() => bands.Any(b => Fill(b) > 0f), 0.6f));
		Run("check EqualizerSwitch on");
		Assert.True(WaitFor(() => Fill("Band64") > 0f, 2f));
		// Each bar stands at whole graduations of 0.2.
		Assert.All(bands, b => Assert.Equal(0f, Mathf.Abs(Fill(b) / 0.2f - Mathf.Round(Fill(b) / 0.2f)), 3));
	}

	[Fact]
	public void TheFieldsSpritesTakeTheirCellsTheGlowStepsThroughItsSheetAndTheFpsLabelCounts()
	{
		Register();
		Load("PlayBeat");
		Run("wait 0.1");
		GameObject line = Commands.Find("JudgeLine");
		Assert.Null(line.GetComponent<SpriteAnim>());
		Assert.Equal("field_atlas", line.GetComponent<MeshRenderer>().sharedMaterial.mainTexture.name);
		Assert.Equal(new[] { new Vector2(0f, 0f), new Vector2(0f, -0.125f), new Vector2(1f, 0f), new Vector2(1f, -0.125f) }, line.GetComponent<MeshFilter>().mesh.uv);
		Assert.Equal(UISprite.Type.Tiled, Commands.Find("FieldFrame").GetComponent<UISprite>().type);
		Mesh glow = Commands.Find("LaneGlow").GetComponent<MeshFilter>().mesh;
		var cells = new System.Collections.Generic.List<float>();
		for (int i = 0; i < 25; i++) {
			Run("wait 0.05");
			if (cells.Count == 0 || cells[cells.Count - 1] != glow.uv[0].x) cells.Add(glow.uv[0].x);
		}
		Assert.Equal(new[] { 0f, 0.25f, 0.5f, 0.75f, 0f }, cells.Skip(cells.IndexOf(0f)).Take(5));
		Assert.Equal(new[] { -0.25f, -0f }, new[] { glow.uv[0].y, glow.uv[1].y });
		// Each half second the label shows the mean of timeScale / deltaTime over that interval's frames.
		Assert.Contains("FPS: \"60.00 FPS\"", Run("show"));
		Application.targetFrameRate = 30;
		Assert.Contains("FPS: \"30.00 FPS\"", Run("wait 1.1", "show"));
		// A label with no legacy GUI text beside it counts as well.
		var label = new GameObject("PlainFPS").AddComponent<UILabel>();
		label.gameObject.AddComponent<DispFPS>().fpsTextLabel = label;
		Run("wait 1.1");
		Assert.Equal("30.00 FPS", label.text);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void TheStreamingPlayerPlaysTheSongsClipFromTheServerAndStartsItAgainWhenItStops()
	{
		Load("StreamingAudio");
		var source = Commands.Find("StreamingAudio").GetComponent<AudioSource>();
		Run("tap PlayButton");
		Assert.True(WaitFor(() => source.isPlaying, 5f));
		Assert.Equal(9f, source.clip.length);
		Assert.Contains("StreamingAudio: playing", Run("show"));
		source.Stop();
		Run("wait 0.05");
		Assert.True(source.isPlaying);
	}
}
