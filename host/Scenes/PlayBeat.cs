// The host's PlayBeat scene: the rhythm game (SimpleMainUpdate on "MainGameUpdate"; the input camera sees the 640x960
// screen as 6.4x9.6 with three lane areas in its lower half; EffectManager and its camera are kept across scenes; the
// HUD's fills, equalizer and FPS label; the field's sprites), and the note, lane, sound (with its waveform bars), result
// and effect prefabs it and the play set-up load.
using System.Linq;
using UnityEngine;

public static partial class SceneTable
{
	[Scene]
	static void PlayBeat()
	{
		GameObject root = UI();
		Bgm(BeatBGMSelector.BgmType.Disabled);
		var hud = Obj("Game", root);
		// MainGameUpdate is not given the UI root as parent. It holds the game, its cameras, the
		// note cache and the field quads, and the buttons and tweens below send their messages to
		// it.
		var go = Obj("MainGameUpdate");
		var game = go.AddComponent<SimpleMainUpdate>();
		game.m_MusicName = "EXILE_PRIDE";
		game.m_MusicalScoreLevel = 1;
		game.m_HiSpeed = 8f;
		// m_LaneNum must agree with the three LaneInputArea quads built in the loop below. Both
		// are written as 3, so changing one means changing the other.
		game.m_LaneNum = 3;
		game.m_LaneLineInterval = 2f;
		// Notes start at y = 10, above the top of the note camera's view, which is set up below.
		game.m_NoteEmitStartPos = new Vector3(0f, 10f, 0f);
		game.m_DrawEndDelay = 10f;
		game.m_TimeScalePerSecond = 1f;
		game.m_MaxTouch = 5;
		game.m_MaxCombo = 9999;
		game.m_FeverCoefficient = 2f;
		game.m_FlickCursorPos_Shot = game.m_FlickCursorPos_Slide = game.m_FlickCursorPos_Wave = 0.6f;
		var input = Add<Camera>(go, "InputCamera");
		input.orthographic = true;
		input.orthographicSize = 4.8f;
		// Each lane is a third of the 6.4 width (about 2.13) and 4.8 tall, centred at x = (i - 1)
		// * 2.13 and y = -2.4. Lane 0 covers x -3.2 to -1.07, lane 1 covers -1.07 to 1.07 and lane
		// 2 covers 1.07 to 3.2, all from y -4.8 to 0.
		for (int i = 0; i < 3; i++) {
			var lane = Obj("Lane" + i, input.gameObject, typeof(MeshFilter));
			lane.AddComponent<OneQuadMesh>().newVertices = BeatQuad(6.4f / 3, 4.8f);
			lane.AddComponent<LaneInputArea>();
			lane.transform.position = new Vector3((i - 1) * 6.4f / 3, -2.4f, 0f);
		}
		game.m_InputCamera = input;
		game.m_NoteBilBoardCamera = Add<Camera>(go, "NoteCamera");
		game.m_NoteBilBoardCamera.orthographic = true;
		game.m_NoteBilBoardCamera.orthographicSize = 4.5f;
		// With size 4.5 at y 2.7, the note camera sees y -1.8 to 7.2. Its view sits higher than
		// the input camera's view of -4.8 to 4.8.
		game.m_NoteBilBoardCamera.transform.position = new Vector3(0f, 2.7f, -10f);
		game.m_CacheRoot = Obj("Notes", go);
		// Each model is loaded from Prefabs/2DNoteTest by the name passed, and the prefab methods
		// further down declare those exact paths. A name that matches none gives a null model,
		// because Resources.Load returns null for a missing path.
		game.NoteModel_Shot = BeatNote("Note_Basic");
		game.NoteModel_Slide = BeatNote("Note_Slide_Start");
		game.NoteModel_SlideBar = BeatNote("Note_SlideBar");
		game.NoteModel_SlideBar_Disable = BeatNote("Note_SlideBar_Disable");
		game.NoteModel_SlideConnector = BeatNote("Note_Connecter");
		game.NoteModel_SlideConnector_Disable = BeatNote("Note_Connecter_Disable");
		game.NoteModel_SlideEnd = BeatNote("Note_Slide_End");
		game.NoteModel_SlideEnd_Disable = BeatNote("Note_Slide_End_Disable");
		game.NoteModel_Wave = BeatNote("Note_Wave_Start");
		game.NoteModel_WaveBar = BeatNote("Note_SlideWave");
		game.NoteModel_WaveBar_Disable = BeatNote("Note_SlideWave_Disable");
		game.NoteModel_WaveEnd = BeatNote("Note_WaveEnd");
		game.NoteModel_WaveEnd_Disable = BeatNote("Note_WaveEnd_Disable");
		game.NoteModel_Flick = BeatNote("Note_Flick");
		game.NoteModel_FlickMark = BeatNote("Cursor_Flick");
		game.NoteModel_FlickMark_Disable = BeatNote("Cursor_Flick_Disable");
		// This is the same Resources path that the FieldLaneLine prefab method below declares.
		game.m_LaneModel = (GameObject)Resources.Load("Prefabs/GM_Field/Field_LaneLine");
		// The returned EffectManager is not kept; the call is made only for the objects it
		// creates.
		Effects();
		Obj("SoundManager", null, typeof(SoundManager));
		// Each BeatEffects call gives a two-element array, with Excellent at index 0 and Good at
		// index 1. The same array instances are then assigned to several fields, so the slide and
		// wave hold effects are one array, not copies.
		GameObject[] hold = BeatEffects("Hold"), release = BeatEffects("Release"), flick = BeatEffects("Flick");
		game.m_EffShot = BeatEffects("Shot");
		game.m_EffSlide = game.m_EffWave = hold;
		// The release pair also serves the LC fields of both slide and wave.
		game.m_EffSlideRelease = game.m_EffWaveRelease = game.m_EffSlideLC = game.m_EffWaveLC = release;
		game.m_EffRightFlick = game.m_EffLeftFlick = flick;
		game.m_EffJudgeBox = BeatEffect("JudgeBox");
		game.m_EffLaneExcellent = BeatEffect("Lane_Excellent");
		// The fever fields take one-element arrays, unlike the Excellent/Good pairs above.
		game.m_EffFeverFull = new[] { BeatEffect("Fever_Full") };
		game.m_EffFeverLoop = new[] { BeatEffect("Fever_Loop") };
		game.m_EffFeverTouch = new[] { BeatEffect("Fever_Touch") };
		// One inactive XffectComponent object is assigned to all four useXffect fields. Because
		// its GameObject is deactivated first, the component does not update in the scene.
		var idle = Obj("IdleEffect", go, typeof(XffectComponent));
		idle.SetActive(false);
		game.useXffectFeverFull = game.useXffectFeverFullLoopRight = game.useXffectFeverFullLoopLeft = game.useXffectFeverTouch = idle.GetComponent<XffectComponent>();
		// 4410 samples at 44100 Hz makes a 0.1 s mono clip, and 8820 samples makes 0.2 s. No
		// sample data is written to either clip.
		AudioClip tap = AudioClip.Create("se_tap", 4410, 1, 44100), slide = AudioClip.Create("se_slide", 8820, 1, 44100);
		// This array and the one on the next line each hold only the tap clip, and each is shared
		// by four fields. The slide clip covers slide and wave hits.
		game.m_AudsShotExcellent = game.m_AudsShotGood = game.m_AudsRightFlickExcellent = game.m_AudsLeftFlickExcellent = new[] { tap };
		game.m_AudsRightFlickGood = game.m_AudsLeftFlickGood = game.m_AudsReleaseExcelllent = game.m_AudsReleaseGood = new[] { tap };
		game.m_AudsSlideExcellent = game.m_AudsSlideGood = game.m_AudsWaveExcellent = game.m_AudsWaveGood = new[] { slide };
		game.m_MusicTitle = Label(hud, "Title");
		game.m_jacketImage = Add<UITexture>(hud, "Jacket");
		game.m_imageChanger = Add<ImageAutoChanger>(hud, "Background");
		// The changer gets a single view: a UITexture on its own object.
		game.m_imageChanger.view = new[] { game.m_imageChanger.gameObject.AddComponent<UITexture>() };
		game.m_equalizer = Add<EqualizerWindow>(hud, "Equalizer");
		// There is one gauge per listed frequency, named Band64 to Band16000. Each is a fill on
		// the equalizer's object using the "equalizer" sprite.
		game.m_equalizer.gauges = new[] { 64, 250, 1000, 4000, 16000 }.Select(f => new EqualizerWindow.SpectrumGauge { frequency = f, sprite = BeatFill(game.m_equalizer.gameObject, "Band" + f, "equalizer") }).ToArray();
		var equalizerSwitch = Obj("EqualizerSwitch", hud, typeof(BoxCollider)).AddComponent<UICheckbox>();
		// The checkbox reports to the equalizer's object and starts checked.
		equalizerSwitch.eventReceiver = game.m_equalizer.gameObject;
		equalizerSwitch.isChecked = true;
		// These fills carry FeverGaugeCtrl and LifeGaugeController. They are separate from the
		// m_feverGauge and m_lifeGauge objects wired further down.
		BeatFill(hud, "FeverFill", "fever_fill").gameObject.AddComponent<FeverGaugeCtrl>();
		BeatFill(hud, "LifeFill", "life_fill").gameObject.AddComponent<LifeGaugeController>();
		Label(hud, "Fever", "FEVER").gameObject.AddComponent<UIFever>();
		var fps = Label(hud, "FPS");
		// The FPS object carries both a GUIText and the NGUI label, and DispFPS is pointed at the
		// label.
		fps.gameObject.AddComponent<GUIText>();
		fps.gameObject.AddComponent<DispFPS>().fpsTextLabel = fps;
		Add<UITiledSprite>(hud, "FieldFrame").spriteName = "field_frame";
		// BeatField's quad is 6.4 by 0.4, so at y -2.4 the judge line spans the whole field width
		// from y -2.6 to -2.2, level with the lane areas' centres. It is given no renderer
		// material; SpriteAnim takes the 512 sheet instead.
		var judgeLine = BeatField(go, "JudgeLine", null, new Vector3(0f, -2.4f, 0f)).AddComponent<SpriteAnim>();
		judgeLine.material = BeatSheet("field_atlas", 512);
		judgeLine.spriteBottom = new Vector2(512f, 64f);
		// The glow quad sits at z = 1, one unit farther along z than the judge line at z = 0.
		var glow = BeatField(go, "LaneGlow", BeatSheet("field_glow", 256), new Vector3(0f, 0f, 1f)).AddComponent<AnimationTiledTexture>();
		// All four tile fields get the value 4 through one chained assignment.
		glow.allRows = glow.allColumns = glow.animationTimes = glow.animationRows = 4;
		game.m_NowScoreLabel = Label(hud, "Score");
		game.m_HoldScoreLabel = Label(hud, "HoldScore");
		game.m_TimeGauge = Add<UIFilledSprite>(hud, "TimeGauge");
		game.m_TimeGauge.spriteName = "time";
		game.m_LeftTimeLabel = Label(game.m_TimeGauge.gameObject, "LeftTime");
		game.m_lifeGauge = Add<LifeGauge>(hud, "LifeGauge");
		// Each gauge gets five sprites: life0 to life4 from the "life" sprite, and life_red0 to
		// life_red4 from "life_red".
		game.m_lifeGauge.gauges = BeatSprites(game.m_lifeGauge.gameObject, "life", 5);
		game.m_lifeGauge.redGauges = BeatSprites(game.m_lifeGauge.gameObject, "life_red", 5);
		game.m_feverGaugeLeft = BeatFever(hud, "FeverLeft", go);
		game.m_feverGaugeRight = BeatFever(hud, "FeverRight", go);
		// The fever effects play in the field's world, beside the top of the lanes.
		game.m_EffFeverAnchorLeft = Obj("FeverAnchorLeft", go);
		// The anchors mirror each other at x ±2.6, which is inside the field's ±3.2 edges.
		game.m_EffFeverAnchorLeft.transform.position = new Vector3(-2.6f, 2f, 0f);
		game.m_EffFeverAnchorRight = Obj("FeverAnchorRight", go);
		game.m_EffFeverAnchorRight.transform.position = new Vector3(2.6f, 2f, 0f);
		// The last argument names the game's method that is called when the label's colour tween
		// ends.
		game.m_JudgeLabel = BeatFadeLabel(hud, "Judge", go, "ResultTextEnQueue");
		game.m_ComboLabel = BeatFadeLabel(hud, "Combo", go, "ComboTextEnQueue");
		game.m_ResultCacheRoot = Obj("JudgeTexts", hud);
		game.m_ComboCacheRoot = Obj("ComboTexts", hud);
		// Pause, resume, retry and home all send to the game object. The last three live in the
		// pause window, which is built next.
		Button(hud, "PauseButton", go, "OnButtonPause");
		game.m_PauseWindowRoot = Obj("PauseWindow", hud);
		Button(game.m_PauseWindowRoot, "ResumeButton", go, "OnButtonResume");
		Button(game.m_PauseWindowRoot, "RetryButton", go, "OnButtonRetry");
		Button(game.m_PauseWindowRoot, "HomeButton", go, "OnButtonHome");
		game.m_CalicrationSlider = Add<UISlider>(game.m_PauseWindowRoot, "CalibrationSlider");
		// The slider calls EventCalibrationSet on the game object.
		game.m_CalicrationSlider.eventReceiver = go;
		game.m_CalicrationSlider.functionName = "EventCalibrationSet";
		game.m_CalibrationLabel = Label(game.m_PauseWindowRoot, "CalibrationLabel");
		// The window is deactivated only after its children are built, so the scene opens with it
		// closed.
		game.m_PauseWindowRoot.SetActive(false);
		game.m_CountDown = Obj("CountDown", hud);
		Label(game.m_CountDown, "CountDownLabel");
		game.m_CountDown.SetActive(false);
		Obj("fadeout", null, typeof(fadeOut)).GetComponent<fadeOut>().hideObj = hud;
	}

	/// <summary>EffectManager (kept across scenes) and its camera, which sees the 640x960 screen as 6.4x9.6 as the input camera does.</summary>
	static EffectManager Effects()
	{
		var effects = Obj("EffectManager");
		var camera = Add<Camera>(effects, "EffectCamera");
		camera.orthographic = true;
		camera.orthographicSize = 4.8f;
		var manager = effects.AddComponent<EffectManager>();
		manager.gameObject_Camera = camera;
		return manager;
	}

	/// <summary>
	/// This adds a UIFilledSprite child named name that shows sprite. It is used for the HUD fills,
	/// the equalizer bands and the SoundEzPlay wave bars.
	/// </summary>
	static UIFilledSprite BeatFill(GameObject parent, string name, string sprite)
	{
		var fill = Add<UIFilledSprite>(parent, name);
		fill.spriteName = sprite;
		return fill;
	}

	/// <summary>
	/// This builds a blank size x size texture inside a material created with a null shader.
	/// Material and texture both take name; for example, "field_atlas" is 512 and "field_glow" is
	/// 256.
	/// </summary>
	static Material BeatSheet(string name, int size) { return new Material((Shader)null) { name = name, mainTexture = new Texture2D(size, size) { name = name } }; }

	/// <summary>A quad across the play field.</summary>
	static GameObject BeatField(GameObject parent, string name, Material material, Vector3 at)
	{
		var quad = Obj(name, parent, typeof(MeshFilter));
		// At 6.4 by 0.4, the quad spans the full field width (x -3.2 to 3.2) and extends 0.2
		// either side of at.y.
		quad.AddComponent<OneQuadMesh>().newVertices = BeatQuad(6.4f, 0.4f);
		quad.AddComponent<MeshRenderer>().sharedMaterial = material;
		quad.transform.position = at;
		return quad;
	}

	/// <summary>
	/// These paths must match the [Prefab] attributes below: Prefabs/2DNoteTest for notes and
	/// Prefabs/EffectData for effects.
	/// </summary>
	static GameObject BeatNote(string name) { return (GameObject)Resources.Load("Prefabs/2DNoteTest/" + name); }
	static GameObject BeatEffect(string name) { return (GameObject)Resources.Load("Prefabs/EffectData/" + name); }
	/// <summary>
	/// This returns { kind_Excellent, kind_Good } in that order.
	/// </summary>
	static GameObject[] BeatEffects(string kind) { return new[] { BeatEffect(kind + "_Excellent"), BeatEffect(kind + "_Good") }; }

	/// <summary>
	/// The four corners are centred on the origin, with z of 0, in the order bottom-left, top-left,
	/// bottom-right, top-right. For w = 2, h = 1 that gives (-1,-0.5), (-1,0.5), (1,-0.5), (1,0.5).
	/// </summary>
	static Vector3[] BeatQuad(float w, float h)
	{
		return new[] { new Vector3(-w / 2, -h / 2), new Vector3(-w / 2, h / 2), new Vector3(w / 2, -h / 2), new Vector3(w / 2, h / 2) };
	}

	/// <summary>
	/// This creates count children named sprite plus index, all showing the same sprite; for "life"
	/// and 5 that is life0 to life4. A count of 0 gives an empty array.
	/// </summary>
	static UISprite[] BeatSprites(GameObject parent, string sprite, int count)
	{
		var sprites = new UISprite[count];
		for (int i = 0; i < count; i++) sprites[i] = Sprite(parent, sprite + i, sprite);
		return sprites;
	}

	/// <summary>
	/// Each fever gauge gets five sprites, fever0 to fever4, and a FeverButton that sends
	/// OnButtonFever to the game object passed in.
	/// </summary>
	static FeverGauge BeatFever(GameObject parent, string name, GameObject game)
	{
		var fever = Add<FeverGauge>(parent, name);
		fever.gauges = BeatSprites(fever.gameObject, "fever", 5);
		Button(fever.gameObject, "FeverButton", game, "OnButtonFever");
		return fever;
	}

	/// <summary>A judge or combo text: it fades and rises, then hands itself back to the game's pool.</summary>
	static LabelFadeOut BeatFadeLabel(GameObject parent, string name, GameObject game, string finished)
	{
		var label = Label(parent, name);
		var fade = label.gameObject.AddComponent<LabelFadeOut>();
		fade.label = label;
		fade.tweenColor = label.gameObject.AddComponent<TweenColor>();
		// The target is white with zero alpha, so the label fades out as it rises.
		fade.tweenColor.to = new Color(1f, 1f, 1f, 0f);
		// Only the colour tween reports to the game. Both tweens last 0.5 s, so its finish also
		// marks the end of the movement.
		fade.tweenColor.eventReceiver = game;
		fade.tweenColor.callWhenFinished = finished;
		fade.tweenPosition = label.gameObject.AddComponent<TweenPosition>();
		fade.tweenPosition.to = new Vector3(0f, 0.2f, 0f);
		fade.tweenColor.duration = fade.tweenPosition.duration = 0.5f;
		// Both tweens start disabled and the label starts inactive, so nothing fades or moves when
		// the scene loads.
		fade.tweenColor.enabled = fade.tweenPosition.enabled = false;
		label.gameObject.SetActive(false);
		return fade;
	}

	/// <summary>A note or lane model: a quad (OneQuadMesh); note heads face the camera the game gives each clone.</summary>
	static GameObject BeatModel(string name, float w, float h, bool billboard)
	{
		var go = Obj(name, null, typeof(MeshFilter), typeof(MeshRenderer));
		go.AddComponent<OneQuadMesh>().newVertices = BeatQuad(w, h);
		if (billboard) go.AddComponent<BilBoardMesh>().cameraToLookAt = Obj("Eye").AddComponent<Camera>();
		return go;
	}

	/// <summary>
	/// Heads and ends are 1.6 x 0.4, which fits within a lane's 2.13 width. Connectors are 1 x 0.4
	/// and flick cursors 0.6 square. Bars are 2 x 1 and are the only note models built without a
	/// billboard.
	/// </summary>
	[Prefab("Prefabs/2DNoteTest/Note_Basic")] static GameObject NoteBasic() { return BeatModel("Note_Basic", 1.6f, 0.4f, true); }
	[Prefab("Prefabs/2DNoteTest/Note_Slide_Start")] static GameObject NoteSlideStart() { return BeatModel("Note_Slide_Start", 1.6f, 0.4f, true); }
	[Prefab("Prefabs/2DNoteTest/Note_SlideBar")] static GameObject NoteSlideBar() { return BeatModel("Note_SlideBar", 2f, 1f, false); }
	[Prefab("Prefabs/2DNoteTest/Note_SlideBar_Disable")] static GameObject NoteSlideBarDisable() { return BeatModel("Note_SlideBar_Disable", 2f, 1f, false); }
	[Prefab("Prefabs/2DNoteTest/Note_Connecter")] static GameObject NoteConnecter() { return BeatModel("Note_Connecter", 1f, 0.4f, true); }
	[Prefab("Prefabs/2DNoteTest/Note_Connecter_Disable")] static GameObject NoteConnecterDisable() { return BeatModel("Note_Connecter_Disable", 1f, 0.4f, true); }
	[Prefab("Prefabs/2DNoteTest/Note_Slide_End")] static GameObject NoteSlideEnd() { return BeatModel("Note_Slide_End", 1.6f, 0.4f, true); }
	[Prefab("Prefabs/2DNoteTest/Note_Slide_End_Disable")] static GameObject NoteSlideEndDisable() { return BeatModel("Note_Slide_End_Disable", 1.6f, 0.4f, true); }
	[Prefab("Prefabs/2DNoteTest/Note_Wave_Start")] static GameObject NoteWaveStart() { return BeatModel("Note_Wave_Start", 1.6f, 0.4f, true); }
	[Prefab("Prefabs/2DNoteTest/Note_SlideWave")] static GameObject NoteSlideWave() { return BeatModel("Note_SlideWave", 2f, 1f, false); }
	[Prefab("Prefabs/2DNoteTest/Note_SlideWave_Disable")] static GameObject NoteSlideWaveDisable() { return BeatModel("Note_SlideWave_Disable", 2f, 1f, false); }
	[Prefab("Prefabs/2DNoteTest/Note_WaveEnd")] static GameObject NoteWaveEnd() { return BeatModel("Note_WaveEnd", 1.6f, 0.4f, true); }
	[Prefab("Prefabs/2DNoteTest/Note_WaveEnd_Disable")] static GameObject NoteWaveEndDisable() { return BeatModel("Note_WaveEnd_Disable", 1.6f, 0.4f, true); }
	[Prefab("Prefabs/2DNoteTest/Note_Flick")] static GameObject NoteFlick() { return BeatModel("Note_Flick", 1.6f, 0.4f, true); }
	[Prefab("Prefabs/2DNoteTest/Cursor_Flick")] static GameObject CursorFlick() { return BeatModel("Cursor_Flick", 0.6f, 0.6f, true); }
	[Prefab("Prefabs/2DNoteTest/Cursor_Flick_Disable")] static GameObject CursorFlickDisable() { return BeatModel("Cursor_Flick_Disable", 0.6f, 0.6f, true); }

	[Prefab("Prefabs/GM_Field/Field_LaneLine")]
	static GameObject FieldLaneLine()
	{
		// The line starts 0.05 wide and 1 tall, is scaled to 10 tall and is lifted to y 5.
		// Unparented, it therefore spans y 0 to 10, up to the y of m_NoteEmitStartPos.
		GameObject line = BeatModel("Field_LaneLine", 0.05f, 1f, false);
		line.transform.localPosition = new Vector3(0f, 5f, 0f);
		line.transform.localScale = new Vector3(1f, 10f, 1f);
		return line;
	}

	[Prefab("Prefabs/SoundEzPlay")]
	static GameObject SoundEzPlayPrefab()
	{
		var go = Obj("SoundEzPlay");
		var source = go.AddComponent<AudioSource>();
		// With playOnAwake off, the source does not start a clip on its own when the object is
		// created.
		source.playOnAwake = false;
		go.AddComponent<SoundEzPlay>().audioSrcObj = source;
		var wave = go.AddComponent<EqualizerGauge>();
		wave.audioSource = source;
		// Four bars, Wave0 to Wave3, all use the "wave" sprite and are fed from the same source.
		wave.gauges = Enumerable.Range(0, 4).Select(i => BeatFill(go, "Wave" + i, "wave")).ToArray();
		return go;
	}

	[Prefab("Prefabs/MusicalGame/MusicGameResultData")]
	static GameObject MusicGameResultDataPrefab() { return Obj("MusicGameResultData", null, typeof(MusicGameResultData)); }

	/// <summary>An effect on the Xffect stand-in: one layer shown for seconds (for ever when negative).</summary>
	static GameObject BeatEffectData(string name, float seconds = 0.4f)
	{
		// The effect object holds the XffectComponent and one child, Layer, whose duration is
		// seconds.
		var go = Obj(name, null, typeof(XffectComponent));
		Add<EffectLayer>(go, "Layer").duration = seconds;
		return go;
	}

	/// <summary>
	/// Hits use the default of 0.4 s, JudgeBox uses 0.2 s, and Fever_Full and Fever_Touch use 1 s.
	/// The Hold effects and Fever_Loop pass -1.
	/// </summary>
	[Prefab("Prefabs/EffectData/Shot_Excellent")] static GameObject ShotExcellentEffect() { return BeatEffectData("Shot_Excellent"); }
	[Prefab("Prefabs/EffectData/Shot_Good")] static GameObject ShotGoodEffect() { return BeatEffectData("Shot_Good"); }
	[Prefab("Prefabs/EffectData/Hold_Excellent")] static GameObject HoldExcellentEffect() { return BeatEffectData("Hold_Excellent", -1f); }
	[Prefab("Prefabs/EffectData/Hold_Good")] static GameObject HoldGoodEffect() { return BeatEffectData("Hold_Good", -1f); }
	[Prefab("Prefabs/EffectData/Release_Excellent")] static GameObject ReleaseExcellentEffect() { return BeatEffectData("Release_Excellent"); }
	[Prefab("Prefabs/EffectData/Release_Good")] static GameObject ReleaseGoodEffect() { return BeatEffectData("Release_Good"); }
	[Prefab("Prefabs/EffectData/Flick_Excellent")] static GameObject FlickExcellentEffect() { return BeatEffectData("Flick_Excellent"); }
	[Prefab("Prefabs/EffectData/Flick_Good")] static GameObject FlickGoodEffect() { return BeatEffectData("Flick_Good"); }
	[Prefab("Prefabs/EffectData/JudgeBox")] static GameObject JudgeBoxEffect() { return BeatEffectData("JudgeBox", 0.2f); }
	[Prefab("Prefabs/EffectData/Lane_Excellent")] static GameObject LaneExcellentEffect() { return BeatEffectData("Lane_Excellent"); }
	[Prefab("Prefabs/EffectData/Fever_Full")] static GameObject FeverFullEffect() { return BeatEffectData("Fever_Full", 1f); }
	[Prefab("Prefabs/EffectData/Fever_Loop")] static GameObject FeverLoopEffect() { return BeatEffectData("Fever_Loop", -1f); }
	[Prefab("Prefabs/EffectData/Fever_Touch")] static GameObject FeverTouchEffect() { return BeatEffectData("Fever_Touch", 1f); }
}
