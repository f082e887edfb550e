/*
 * Runs one play of a lane-based rhythm game: it loads a chart and music, judges touches against
 * note times, keeps score, life, combo and fever, and hands the totals to a result scene. Update
 * drives a phase machine. Init loads the config, chart, object pools and lane lines, then waits
 * for item and stamina API callbacks, which move it to Init4. Init4 starts the music, and the
 * Update phase then calls UpdateGame every frame until the music stops or life reaches zero. Each
 * game frame reads the playback clock plus the calibration offset, then UpdateTouch rebuilds
 * per-finger state in m_TouchCalcInfoTbl. UpdateNote then uses that state, together with per-lane
 * claims in m_LaneInputData, to judge notes and to place pooled objects taken from
 * m_NoteObjectCacheDic. Button handlers such as OnButtonPause and OnButtonFever change the phase
 * or the fever state from outside this per-frame loop.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Collections.Generic;

public class SimpleMainUpdate : MonoBehaviour {
  //ゲーム情報
	public string m_MusicName;
	public int m_MusicalScoreLevel;

	/// <summary>
	/// Phases run in this order: Init, then Init2 (only when items are used), Init3, Init4, Update.
	/// From Update the game goes to Pause or End, and End and Abadon both finish in FadeOut. Init2
	/// and Init3 do nothing per frame; only the API callbacks move the machine past them.
	/// </summary>
	private enum GAMEPHASE {
		Init,
		Init2,
		Init3,
		Init4,
		Update,
		Pause,
		End,
		Abadon,
		FadeOut,
		Error,
	}
	private GAMEPHASE m_GameState;

	/// <summary>
	/// IncCombo clamps m_ComboCount to this ceiling, and the best combo is taken after the clamp.
	/// </summary>
	public int m_MaxCombo = 8;
	/// <summary>
	/// Not read anywhere in this class; CalcComboCoefficient uses fixed bands instead.
	/// </summary>
	public int m_MaxComboCoef = 8;

	/// <summary>
	/// These base values feed the press scores in UpdateNote, multiplied by m_ExScoreRate on
	/// Excellent and by the current combo coefficient.
	/// </summary>
	public int m_BaseScoreShot = 100;
	public int m_BaseScoreFlick = 200;
	public int m_BaseScoreSlideStart = 100;
	public int m_BaseScoreLaneChange = 100;
	public int m_BaseScoreWaveStart = 100;

	/// <summary>
	/// Added to a held note's stockHoldScore once per frame in which its hold time grows, so the
	/// total depends on frame rate as well as on the hold length.
	/// </summary>
	public int m_SlideHoldScoreRate = 10;
	public int m_WaveHoldScoreRate = 50;

	/// <summary>
	/// Release bonus = stockHoldScore × this rate × m_ComboCoef, with the Excellent or Good rate
	/// chosen by the release timing.
	/// </summary>
	public int m_ExReleaseScoreRate = 10;
	public int m_GoodReleaseScoreRate = 5;
	public int m_ExScoreRate = 2;

	/// <summary>
	/// Life starts at m_MaxLife, gains m_IncreaseLife per success up to the max, loses
	/// m_DecreaseLife per miss down to 0, and reaching 0 ends the game as a game over.
	/// </summary>
	public int m_MaxLife = 100;
	public int m_IncreaseLife = 5;
	public int m_DecreaseLife = 10;
	public int m_LifeWarningThreshold = 50;

	/// <summary>
	/// Fever lasts m_FeverTime seconds once triggered. Each success adds m_FeverIncreaseCount
	/// toward the gauge maximum of 10, so the defaults need 50 successes to fill it.
	/// </summary>
	public float m_FeverTime = 10.0f;
	public float m_FeverIncreaseCount = 0.2f;
	public float m_FeverCoefficient;

	/// <summary>
	/// Thresholds are fractions of Screen.width. For example, at 1280 px a threshold of 0.001 is
	/// 1.28 px of horizontal movement.
	/// </summary>
	public float m_FlickThreshold = 0.001f;
	public float m_FlickLimitTime = 0.5f;
	public float m_WaveThreshold = 0.001f;
	public float m_WaveLimitTime = 0.5f;

	public float m_SEFadeOutDuration = 0.2f;

	//ゲーム内情報
	private struct MusicalScore {
		/// <summary>
		/// One chart entry: press time, hold length, lane, and the runtime judging and drawing
		/// state for that note.
		/// </summary>
		public int id;
		public ScoreNoteType type;
		public int lane;
		public float time;
		public float length;
		/// <summary>
		/// slideToID holds the raw chart id of the next note in a slide chain (0 means none);
		/// SettingSlideLink turns it into array indices.
		/// </summary>
		public int slideToID;
		/// <summary>
		/// slideToIndex and slideFromIndex form a doubly linked chain through the array; -1 marks
		/// the chain's end or start.
		/// </summary>
		public int slideToIndex;
		public int slideFromIndex;
		public int flickWay; // -1=left 0=none 1=right
		/// <summary>
		/// bTouch is set once the press is judged and the note moves to its hold or release phase.
		/// bJudged is set when the note completes, and bJudgeDisable when it has missed.
		/// </summary>
		public bool bTouch;
		public bool bJudged;
		public bool bJudgeDisable;
		/// <summary>
		/// nowHoldTime is the seconds held past the note time. UpdateNote subtracts it when placing
		/// the head, so a held head stays at the judge line.
		/// </summary>
		public float nowHoldTime;
		/// <summary>
		/// stockHoldScore accumulates hold points while held and is passed down a slide chain. It
		/// is paid out with the release multiplier, or as is on a miss.
		/// </summary>
		public int stockHoldScore;
		/// <summary>
		/// Guards the one-time swap to the _Disable models after a miss, so the swap happens only
		/// on the first frame the note is disabled.
		/// </summary>
		public bool bDisableObjectChange;
		/// <summary>
		/// One pooled GameObject slot per NoteObjectType. SetNoteData fills every key with null,
		/// and NoteObjectCacheDequeue and NoteObjectCacheEnqueue fill and empty the slots.
		/// </summary>
		public Dictionary<NoteObjectType, GameObject> useGameObjects;
		public AudioSource useAudioSource;
		public XffectComponent	useXffectData;
	}
	private MusicalScore[] m_MusicalScore;

	/// <summary>
	/// A tempo change: at song time `time` the bar-line interval is recomputed from nextBPM.
	/// </summary>
	private struct BPMData {
		public float time;
		public float nextBPM;
	}
	private BPMData[] m_BPMData;

	private TimeLineData[] m_TimeLineData;

	public string m_missText = "[ff0000]MISS";
	public string m_excellentText = "[ff9b00]EXCELLENT!! +";
	public string m_goodText = "[55ff00]GOOD! +";
	public string m_comboText = "[ffffff]COMBO ×";
	public string m_relaseBonusText = "RELEASE BONUS +";

	private float m_MusicalScoreOffsetTime;
	private int m_MusicalScoreNoteNum;
	/// <summary>
	/// m_TempoChangeNum sizes m_BPMData. m_BeforeTempoChangeIdx marks the first change not yet
	/// applied, so UpdateTimeLine never re-applies an earlier one.
	/// </summary>
	private int m_TempoChangeNum;
	private int m_BeforeTempoChangeIdx;

	public float m_musicPlayTime;
	public float m_HiSpeed;
	public int m_MaxTouch;
	public float m_MusicStartTime;
	public float m_MusicEndTime;
	/// <summary>
	/// m_DrawStartTiming is the number of seconds before its time that a note appears;
	/// m_DrawEndTiming is how long after its time it stays drawn.
	/// </summary>
	private float m_DrawStartTiming;
	private float m_DrawEndTiming;

	private int m_TotalJudgeNum;

	public int m_NowLife;

	private SoundEzPlay m_SoundEzPlay;
	private float m_NowPlayTime;
	/// <summary>
	/// First chart index UpdateNote scans each frame; it advances to the first note still inside
	/// the draw window.
	/// </summary>
	int m_StartNoteCheckIndex;

	private float m_FeverRemainTime;

	private float m_MusicBPM;
	private float m_TimeLineCreateInterval;
	private float m_BeforeTLCreateTime;
	private int m_NowActiveTLNodeNum;
	private int m_CacheObjectMax;

	private Queue<GameObject> m_CacheShotObject;
	private Queue<GameObject> m_CacheSlideObject;
	private Queue<GameObject> m_CacheSlideLaneObject;
	private Queue<GameObject> m_CacheFlickObject;
	private Queue<GameObject> m_CacheTimeLine;

	/// <summary>
	/// Object pools keyed by model name. Pooled instances are renamed to their model's name so they
	/// return to the matching queue.
	/// </summary>
	private Dictionary<string,Queue<GameObject>> m_NoteObjectCacheDic;

	/// <summary>
	/// X position of each lane's centre, filled in Start.
	/// </summary>
	private float[] m_NoteEmitPosXByLane;

	private float m_FlickCursorOffset;

	/// <summary>
	/// Per-finger lifecycle: SET on the first frame the finger is seen on a lane, then FIRSTTOUCH,
	/// HOLD while it stays, OFF on the first frame it is missing, and NONE on the next. Freeing a
	/// slot therefore takes two frames.
	/// </summary>
	private enum TouchPhase {
		NONE = 0,
		SET = 1,
		FIRSTTOUCH = 2,
		HOLD = 3,
		OFF = 4,
	};
	
	/// <summary>
	/// Raw touch for this frame only; ResetTouchInfo clears it and SetTouchInfo refills it each
	/// frame.
	/// </summary>
	private struct TouchData {
		public int id;
		public Vector2 position;
	}
	private TouchData[] m_TouchData;

	
	/// <summary>
	/// Persistent per-finger state matched to frame touches by id. It carries lanes, positions and
	/// the flick and wave detection state between frames.
	/// </summary>
	private struct TouchCalcInfo {
		public TouchPhase phase;
		public int id;
		public Vector2 firstTouchPosition;
		public Vector2 beforeTouchPosition;
		public Vector2 nowTouchPosition;
		public Vector2 flickedPosition;
		public Vector2 wavedPosition;
		public int updateTouchDataIndex;
		/// <summary>
		/// Index of the note this finger is tied to after pressing it, or -1. The held-note branch
		/// of UpdateNote only lets this finger release that note.
		/// </summary>
		public int nowCalcNoteIndex;
		public bool bUsedFlickJudge;

		public int firstTouchLane;
		public int beforeTouchLane;
		public int nowTouchLane;
		public int flickWay; //-1=Left 0=None 1=Right
		public float lastFilckTime;
		public bool bWave;
		//-1=Left 1=Right
		public int nextWaveWay;
		/// <summary>
		/// wavePoint is the movement accumulated in the expected wave direction. Crossing
		/// Screen.width × m_WaveThreshold flips nextWaveWay and sets bWave.
		/// </summary>
		public float wavePoint;
		public float lastWaveTime;
	}
	private TouchCalcInfo[] m_TouchCalcInfoTbl;
	private int m_TouchInfoActiveNum;

	/// <summary>
	/// Lane hit areas found under m_InputCamera. Array order is the lane number used by notes, and
	/// nowCalcNoteIndex on each is the per-frame lane claim.
	/// </summary>
	private LaneInputArea[] m_LaneInputData;

	private bool m_isNowPause;

	public float m_TimeScalePerSecond;
	public float m_DrawEndDelay;

	public Vector3 m_NoteEmitStartPos;

	public float m_JudgeLineY;

	public int m_LaneNum;
	public float m_LaneLineInterval;

	public GameObject FieldModel_TimeLine;
	public GameObject FieldModel_JudgeLine;
	public GameObject FieldModel_JudgeBox;

	public Camera m_InputCamera;


	Queue<GameObject> m_CacheResultText;
	Queue<GameObject> m_CacheComboText;
	public LabelFadeOut m_ComboLabel;
	public LabelFadeOut m_JudgeLabel;
	public UIFilledSprite m_TimeGauge;
	public UILabel m_LeftTimeLabel;

	public GameObject m_CountDown;

	public UILabel m_NowScoreLabel;
	public UILabel m_HoldScoreLabel;

	public FeverGauge m_feverGaugeLeft;
	public FeverGauge m_feverGaugeRight;
	public LifeGauge m_lifeGauge;
	public EqualizerWindow m_equalizer;

	public GameObject m_ResultCacheRoot;
	public GameObject m_ComboCacheRoot;

	public GameObject m_PauseWindowRoot;

	public UILabel m_CalibrationLabel;
	public UISlider m_CalicrationSlider;

	public ImageAutoChanger m_imageChanger;
	public UITexture m_jacketImage;
	public UILabel m_MusicTitle;

	private int m_NowTotalHoldScore;
	private int m_NowScore;
	private int m_ComboCount;
	private int m_ComboCoef;
	private int m_ExcellentCount;
	private int m_GoodCount;
	private int m_MissCount;
	private bool m_GameOver;
	private int m_BestComboCount;

	/// <summary>
	/// Seconds left in the resume countdown; OnButtonResume sets it to 3.
	/// </summary>
	private float m_CountDownNum;

	/// <summary>
	/// Calibration in seconds, added to the playback time before any judging.
	/// </summary>
	private	float  m_JudgeOffset;

	/// <summary>
	/// Slider range in seconds: a slider value of 0..1 maps to the default offset ±0.12 s.
	/// </summary>
	private float m_OffsetScale = 0.24f;

	private AudioClip m_bgm = null;
	private TextAsset m_musicScore = null;

	public UISprite[] m_lanes;
	public UISprite[] m_touchAreas;
	//ノートModel(生成に必要)----------
	public GameObject NoteModel_Shot;
	public GameObject NoteModel_Slide;
	public GameObject NoteModel_SlideBar;
	public GameObject NoteModel_SlideBar_Disable;
	public GameObject NoteModel_SlideConnector;
	public GameObject NoteModel_SlideConnector_Disable;
	public GameObject NoteModel_SlideEnd;
	public GameObject NoteModel_SlideEnd_Disable;
	public GameObject NoteModel_Wave;
	public GameObject NoteModel_WaveBar;
	public GameObject NoteModel_WaveBar_Disable;
	public GameObject NoteModel_WaveEnd;
	public GameObject NoteModel_WaveEnd_Disable;
	public GameObject NoteModel_Flick;
	public GameObject NoteModel_FlickMark;
	public GameObject NoteModel_FlickMark_Disable;
	public float m_FlickCursorPos_Shot;
	public float m_FlickCursorPos_Slide;
	public float m_FlickCursorPos_Wave;
	public Camera m_NoteBilBoardCamera;
	public GameObject m_CacheRoot;
	public GameObject m_LaneModel;
	//----------
	//ノートEffect(生成に必要)----------
	public GameObject[] m_EffShot;
	public GameObject[] m_EffSlide;
	public GameObject[] m_EffSlideRelease;
	public GameObject[] m_EffWave;
	public GameObject[] m_EffWaveRelease;
	public GameObject[] m_EffRightFlick;
	public GameObject[] m_EffLeftFlick;
	public GameObject m_EffJudgeBox;
	public GameObject m_EffLaneExcellent;
	public GameObject[] m_EffSlideLC;
	public GameObject[] m_EffWaveLC;
		//フィーバー----------
	public GameObject[] m_EffFeverFull;
	public GameObject[] m_EffFeverLoop;
	public GameObject[] m_EffFeverTouch;
	public GameObject m_EffFeverAnchorRight;
	public GameObject m_EffFeverAnchorLeft;
	public XffectComponent	useXffectFeverFull;
	public XffectComponent	useXffectFeverFullLoopRight;
	public XffectComponent	useXffectFeverFullLoopLeft;
	public XffectComponent	useXffectFeverTouch;
	private bool m_bFeverFlg;
	private float m_FeverGaugeCnt;
	private bool m_bFeverFullFlg;
	private bool m_bFeverLoopFlg;
	private bool m_bFeverTouchFlg;
	//ノートSE----------
	public AudioClip[] m_AudsShotExcellent;
	public AudioClip[] m_AudsShotGood;
	public AudioClip[] m_AudsSlideExcellent;
	public AudioClip[] m_AudsSlideGood;
	public AudioClip[] m_AudsWaveExcellent;
	public AudioClip[] m_AudsWaveGood;
	public AudioClip[] m_AudsReleaseExcelllent;
	public AudioClip[] m_AudsReleaseGood;
	public AudioClip[] m_AudsRightFlickExcellent;
	public AudioClip[] m_AudsLeftFlickExcellent;
	public AudioClip[] m_AudsRightFlickGood;
	public AudioClip[] m_AudsLeftFlickGood;

	List<GameObject> m_LaneObjects = new List<GameObject>();

	NoteObjectType[] m_NoteObjectTypeArray = (NoteObjectType[])System.Enum.GetValues(typeof(NoteObjectType));

	/// <summary>
	/// The numeric values double as indexes into the effect tables in PlayEffect: 0 is Excellent
	/// and 1 is Good.
	/// </summary>
	public enum NoteJudgeRank {
		Excellent = 0,
		Good,
		NoJudge
	}

	/// <summary>
	/// The L and R variants mark flicks. SetNoteData folds them into Shot, Normal or Wave plus a
	/// flickWay of -1 or 1, so runtime notes never carry them.
	/// </summary>
	public enum ScoreNoteType {
		None = 0,
		Shot,
		ShotL,
		ShotR,
		Normal,
		NormalL,
		NormalR,
		Wave,
		WaveL,
		WaveR,
		TempoChange
	}

	/// <summary>
	/// A bar line: whether it is in use, its song time, and its pooled object.
	/// </summary>
	private struct TimeLineData {
		public bool bActive;
		public float time;
		public GameObject obj;
	}

	/// <summary>
	/// Judging windows in seconds after and before the target time. JudgeTiming tests the Excellent
	/// window first.
	/// </summary>
	public float m_ExcellentTimeAreaTop = 0.1f;
	public float m_ExcellentTimeAreaBottom = 0.1f;
	public float m_GoodTimeAreaTop = 0.2f;
	public float m_GoodTimeAreaBottom = 0.2f;

	/// <summary>
	/// Slots for the parts drawn for one note: head, vertical hold bar, horizontal slide bar, end
	/// connector and flick arrow.
	/// </summary>
	private enum NoteObjectType {
		Main = 0,
		VerticalSlide,
		HorizontalSlide,
		Connector,
		FlickMark,
	}
	
	void Awake () {
	}

	/// <summary>
	/// Sets up layout and touch tables before the first Update. Draw timings divide by m_HiSpeed
	/// here and are computed again in UpdateNote after LoadConfig changes m_HiSpeed.
	/// </summary>
	void Start () {
		m_GameState = GAMEPHASE.Init;
		// For example, with DrawEndDelay 10, JudgeLineY 2 and HiSpeed 2, notes appear 4 s early
		// and stay 1 s after their time.
		m_DrawStartTiming = (m_DrawEndDelay - m_JudgeLineY) / m_HiSpeed;
		m_DrawEndTiming = m_JudgeLineY / m_HiSpeed;

		//ノートのX座標算出
		float allLaneLength = m_LaneNum * m_LaneLineInterval;
		// allLaneLeftPosX is half the total width. For example, 3 lanes with interval 2 and emit x
		// 0 give lane centres -2, 0 and 2.
		float allLaneLeftPosX = allLaneLength / 2.0f;
		m_NoteEmitPosXByLane = new float[m_LaneNum];
		for (int i = 0;i < m_LaneNum;i++) {
			m_NoteEmitPosXByLane[i] = m_NoteEmitStartPos.x - allLaneLeftPosX + (m_LaneLineInterval * i) + (m_LaneLineInterval / 2.0f);
		}

		m_CacheResultText = new Queue<GameObject>();
		m_CacheComboText = new Queue<GameObject>();
		
		m_TimeLineData = null;
		m_GameOver = false;

		//タッチ情報のキャッシュの生成
		m_TouchCalcInfoTbl = new TouchCalcInfo[m_MaxTouch];
		m_TouchData = new TouchData[m_MaxTouch];
		// Marks every touch slot as free with no id, lane or tied note, so the matching in
		// UpdateTouch starts clean.
		for (int i = 0;i < m_TouchCalcInfoTbl.Length;i++) {
			m_TouchCalcInfoTbl[i].phase = TouchPhase.NONE;
			m_TouchCalcInfoTbl[i].id = -1;
			m_TouchCalcInfoTbl[i].updateTouchDataIndex = -1;
			m_TouchCalcInfoTbl[i].firstTouchLane = -1;
			m_TouchCalcInfoTbl[i].nowCalcNoteIndex = -1;
		}

		//指定カメラのオブジェクトからLaneInputAreaスクリプトを取得する
		m_LaneInputData = m_InputCamera.gameObject.GetComponentsInChildren<LaneInputArea>();

		// 1280x800 ロングチェック
		NGUIExScalableUIRoot ExRoot = FindObjectOfType(typeof(NGUIExScalableUIRoot)) as NGUIExScalableUIRoot;
		// Effect scale is 0.9 when a long layout is reported and 1 otherwise; m_effectSizeRatio is
		// passed to the fever effects.
		if (ExRoot != null && ExRoot.longLayout)
		{
			m_effectSizeRatio = 0.9f;
		}
		else
		{
			m_effectSizeRatio = 1f;
		}
	}

	/// <summary>
	/// Creates an empty pool for a model name unless one exists, so two models with the same name
	/// share one queue.
	/// </summary>
	private void SettingNoteCache(GameObject cacheObj) {
		if (cacheObj == null) {
			return;
		}
		if (!m_NoteObjectCacheDic.ContainsKey(cacheObj.name)) {
			m_NoteObjectCacheDic.Add(cacheObj.name,new Queue<GameObject>());
		};
	}
	/// <summary>
	/// Advances the phase machine once per frame; see the GAMEPHASE order.
	/// </summary>
	void Update () {
		switch (m_GameState) {
			case GAMEPHASE.Init:
				//　体力データがEmptyの場合はホーム画面に戻る
				if (StaminaManager.Instance.Stamina != null && StaminaManager.Instance.Stamina.IsEmpty)
				{
					m_GameState = GAMEPHASE.Abadon;
					break;
				}
				// Must run before the pools are set up, because it replaces the note model
				// references whose names key the pools.
				LoadConfig();

				m_NoteObjectCacheDic = new Dictionary<string, Queue<GameObject>>();
				SettingNoteCache(NoteModel_Shot);
				SettingNoteCache(NoteModel_Slide);
				SettingNoteCache(NoteModel_SlideBar);
				SettingNoteCache(NoteModel_SlideBar_Disable);
				SettingNoteCache(NoteModel_SlideEnd);
				SettingNoteCache(NoteModel_SlideEnd_Disable);
				SettingNoteCache(NoteModel_Wave);
				SettingNoteCache(NoteModel_WaveBar);
				SettingNoteCache(NoteModel_WaveBar_Disable);
				SettingNoteCache(NoteModel_WaveEnd);
				SettingNoteCache(NoteModel_WaveEnd_Disable);
				SettingNoteCache(NoteModel_SlideConnector);
				SettingNoteCache(NoteModel_SlideConnector_Disable);
				SettingNoteCache(NoteModel_Flick);
				SettingNoteCache(NoteModel_FlickMark);
				SettingNoteCache(NoteModel_FlickMark_Disable);

				SettingNoteCache(FieldModel_TimeLine);

				// Chart loading must come before the game starts; its return value does not change
				// the flow.
				if (LoadMusicalScoreData()) {
				}
				if (LoadMusicData()) {
				}
				LaneLineSetup();

				// Life and both fever gauges are initialised here. A fever count set by the boost
				// callback arrives later and appears through GetFeverGauge in UpdateGame.
				m_NowLife = m_MaxLife;
				m_lifeGauge.Initialize(m_MaxLife, m_LifeWarningThreshold);

				m_feverGaugeLeft.Initialize(1.0f, GetFeverGauge());
				m_feverGaugeRight.Initialize(1.0f, GetFeverGauge());

                m_MusicTitle.text = BeatPrefs.GetPlayMusicTitle();

				// ブースト、ボーナスの使用確認
				if (UsePlayItem())
				{
					// Items were requested; UsePlayItemCallback will continue to the stamina
					// request.
					m_GameState = GAMEPHASE.Init2;
				}
				else
				{
					m_GameState = GAMEPHASE.Init3;
					// スタミナの消費
					BeatAPI.Instance.GetStamina(1, GetStaminaCallback, true);
				}
			break;
			case GAMEPHASE.Init2:
				// ブースト、ボーナスの使用リクエスト中
			break;
			case GAMEPHASE.Init3:
				// スタミナの消費中
			break;
			// Reached only after GetStaminaCallback succeeds.
			case GAMEPHASE.Init4:
				StartMusicGame();
				m_GameState = GAMEPHASE.Update;
			break;
			case GAMEPHASE.Update:
				UpdateGame();
			break;
			case GAMEPHASE.Pause:
				// Keeps the music paused while the pause window is open. After Resume, the
				// countdown runs and Update resumes once it falls below 0.
				m_SoundEzPlay.Pause(true);
				if(!m_isNowPause) {
					m_CountDownNum -= Time.deltaTime;
					m_CountDown.SetActive(true);
					UILabel label = m_CountDown.GetComponentInChildren<UILabel>();
					// Shows the ceiling of the remaining seconds, so 3.0 down to just above 0
					// displays 3, 2 and 1.
					label.text = Mathf.CeilToInt(m_CountDownNum).ToString();
					if (m_CountDownNum < 0) {
						m_CountDownNum = 0;
						m_GameState = GAMEPHASE.Update;
						m_SoundEzPlay.Pause(false);
						label.text = string.Empty;
						m_CountDown.SetActive(false);
					}
				}
			break;
			case GAMEPHASE.End:
				// Clears the sound and effect caches, writes the totals into a fresh
				// MusicGameResultData object, and fades to GameResult. It then moves to FadeOut so
				// this runs once.
				SoundManager.Instance.ClearCache();
				EffectManager.Instance.ClearCache();

				// Any older result object is destroyed first, so only one object named
				// MusicGameResultData exists when the result scene reads it.
				GameObject Del = GameObject.Find("MusicGameResultData");
				if(Del != null) {
					Destroy(Del);
				}
				Del = Instantiate(Resources.Load("Prefabs/MusicalGame/MusicGameResultData")) as GameObject;
				Del.name = "MusicGameResultData";
				MusicGameResultData rd = Del.GetComponent<MusicGameResultData>();
				rd.m_TotalScore = m_NowScore;
				rd.m_ExcellentCount = m_ExcellentCount;
				rd.m_GoodCount = m_GoodCount;
				rd.m_MissCount = m_MissCount;
				rd.m_TotalJudgeNum = m_TotalJudgeNum;
				rd.m_GameOver = m_GameOver;
				rd.m_BestComboCount = m_BestComboCount;
				fadeOut fade = GameObject.Find("fadeout").GetComponent<fadeOut>();
				fade.nextLevel = "GameResult";
				fade.StartFadeOut();
				// Persists the calibration so the next play starts with the adjusted offset.
				PlayerPrefs.SetFloat("Calibration" , m_JudgeOffset);
				PlayerPrefs.Save();
				m_GameState = GAMEPHASE.FadeOut;
			break;
			case GAMEPHASE.Abadon:
				SoundManager.Instance.ClearCache();
				EffectManager.Instance.ClearCache();
				// Leaves for the root scene and drops the setup config object. Reached on empty
				// stamina in Init or from OnButtonHome.
				GameObject Delete = GameObject.Find("SetupMusicalGameConfig");
				Destroy(Delete);
				fadeOut fadeOut = GameObject.Find("fadeout").GetComponent<fadeOut>();
				fadeOut.nextLevel = BeatConfig.RootSceneName;
				fadeOut.StartFadeOut();
				PlayerPrefs.SetFloat("Calibration" , m_JudgeOffset);
				PlayerPrefs.Save();
				m_GameState = GAMEPHASE.FadeOut;
			break;
			case GAMEPHASE.FadeOut:
				// フェードアウト
			break;
			case GAMEPHASE.Error:
				// エラー
			break;
		}
	}

	/// <summary>
	/// Reads the boost and bonus flags from the setup config. It sends one API request for the
	/// selected items and returns true only when a request was made, so the caller knows whether to
	/// wait in Init2.
	/// </summary>
	private bool UsePlayItem() {
		//ブーストを使用するかどうかを判定して、必要ならBoostを使用して次へ進む
		GameObject configObj = GameObject.Find("SetupMusicalGameConfig");
		if (configObj != null) {
			SetupMusicGameConfig cnf = configObj.GetComponent<SetupMusicGameConfig>();
			List<PlayItem.Type> usePlayItemList = new List<PlayItem.Type>();

			if (cnf.m_useBoostFull == true) { usePlayItemList.Add(PlayItem.Type.BoostFull); }
			if (cnf.m_useBonusPlus == true) { usePlayItemList.Add(PlayItem.Type.BonusPlus); }

			if (usePlayItemList.Count > 0)
			{
				BeatAPI.Instance.UsePlayItem(usePlayItemList.ToArray(), UsePlayItemCallback, true);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// On success, fills the fever gauge if boost was chosen and clears that flag so it is not used
	/// twice, then requests stamina. On failure, moves to Error.
	/// </summary>
	private void UsePlayItemCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			//ブーストの設定がTrueならフィーバーゲージをフルにする
			//次へ進む
			GameObject configObj = GameObject.Find("SetupMusicalGameConfig");
			if (configObj != null) {
				SetupMusicGameConfig cnf = configObj.GetComponent<SetupMusicGameConfig>();
				if (cnf.m_useBoostFull == true) {
					m_FeverGaugeCnt = GetMaxFeverGauge();
					cnf.m_useBoostFull = false;
				}
			}
			m_GameState = GAMEPHASE.Init3;
			// スタミナの消費
			BeatAPI.Instance.GetStamina(1, GetStaminaCallback, true);
		} else {
			// エラー画面表示
			m_GameState = GAMEPHASE.Error;
		}
	}

	/// <summary>
	/// On success the next frame starts the music through Init4; on failure the phase moves to
	/// Error.
	/// </summary>
	private void GetStaminaCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			//ゲームを開始する
			m_GameState = GAMEPHASE.Init4;
		} else {
			//エラー画面表示
			m_GameState = GAMEPHASE.Error;
		}
	}

	/// <summary>
	/// Copies the play settings, note models, background, jacket, chart, music and colour settings
	/// from the setup object. With no setup object the inspector values stay, and it always returns
	/// true.
	/// </summary>
	private bool LoadConfig() {
		GameObject configObj = GameObject.Find("SetupMusicalGameConfig");
		if (configObj != null) {
			SetupMusicGameConfig cnf = configObj.GetComponent<SetupMusicGameConfig>();
			if (cnf != null) {
				m_MusicName = cnf.m_MusicName;
				m_MusicalScoreLevel = cnf.m_MusicalScoreLevel;
				m_HiSpeed = cnf.m_HiSpeed;
				Debug.Log("m_HiSpeed=" + m_HiSpeed);
                m_JudgeOffset = cnf.m_Calibration;
				NoteModel_Shot = cnf.m_NoteModel_Shot;
				NoteModel_Slide = cnf.m_NoteModel_Slide;
				NoteModel_SlideBar = cnf.m_NoteModel_SlideBar;
				NoteModel_SlideConnector = cnf.m_NoteModel_SlideConnector;
				NoteModel_SlideEnd = cnf.m_NoteModel_SlideEnd;
				NoteModel_Wave = cnf.m_NoteModel_Wave;
				NoteModel_WaveBar = cnf.m_NoteModel_WaveBar;
				NoteModel_WaveEnd = cnf.m_NoteModel_WaveEnd;
				NoteModel_Flick = cnf.m_NoteModel_Flick;
				NoteModel_FlickMark = cnf.m_NoteModel_FlickMark;
				m_LaneModel = cnf.m_LaneModel;
				m_imageChanger.Textures = cnf.m_bgImages;

				// ジャケット写真
				if (cnf.m_jacketImage != null)
				{
					m_jacketImage.mainTexture = cnf.m_jacketImage;
				}

				m_musicScore = cnf.m_musicScore;

				m_bgm = cnf.m_bgm;

				m_noteSetting = cnf.m_noteSetting;
			}
		}
		return true;
	}

	/// <summary>
	/// Places the judge line model at m_JudgeLineY if one is assigned; a judge box alone does
	/// nothing.
	/// </summary>
	private bool LoadFieldData() {
		if (FieldModel_JudgeLine != null) {
			Instantiate(FieldModel_JudgeLine, new Vector3(m_NoteEmitStartPos.x,m_JudgeLineY,m_NoteEmitStartPos.z), Quaternion.identity);
		} else if (FieldModel_JudgeBox != null) {
		}
		return true;
	}

	/// <summary>
	/// Parses the chart text into m_MusicalScore and m_BPMData, then links slide chains. A chart
	/// assigned in the config wins; otherwise it loads musicalscore/&lt;name&gt;&lt;level
	/// suffix&gt; from Resources.
	/// </summary>
	private bool LoadMusicalScoreData() {
		TextAsset cdata = null;
		//楽譜ファイル情報取得
		//-------------------------
		if (m_musicScore != null) {
			cdata = m_musicScore;
		} else {
			string fname = m_MusicName;
			string[] exts = {"_easy","_normal","_hard"};
			// m_MusicalScoreLevel indexes the suffixes. For example, name "song" with level 1
			// gives "musicalscore/song_normal", and a level outside 0..2 throws.
			string fpath = "musicalscore/" + fname + exts[m_MusicalScoreLevel];
			Debug.Log("ResourcePath:" + fpath);
			cdata = Resources.Load(fpath) as TextAsset;

			if(!cdata) {
				Debug.Log("Load Failed:" + fpath);
				return false;
			}
		}

		StringReader reader = new StringReader(cdata.text);

		int mode = 0;
		string line;
		int index = 0;
		int bpmIndex = 0;
		// Each line is split on single spaces. mode 0 is outside any section, 1 is inside [HEAD]
		// and 2 is inside [DATA]; [END] returns to mode 0.
		while ((line = reader.ReadLine()) != null) {
			string[] items = line.Split(' ');
			switch (mode) {
				case 0:
					if (items[0] == "[HEAD]") {
						mode = 1;
					}
					else if (items[0] == "[DATA]") {
						mode = 2;
					}
					else if (items[0] == "[END]") {
					}
					break;
				case 1:
					if (items[0] == "[END]") {
						mode = 0;
					}
					else if (items[0] == "version") {
						Debug.Log("ScoreVersion:" + items[1]);
					}
					else if (items[0] == "bpm") {
						Debug.Log("BPM:" + items[1]);
						m_MusicBPM = float.Parse(items[1], CultureInfo.InvariantCulture);
					}
					else if (items[0] == "marginTop") {
					}
					else if (items[0] == "ofsTime") {
						m_MusicalScoreOffsetTime = float.Parse(items[1], CultureInfo.InvariantCulture);
					}
					else if (items[0] == "num") {
						// num and tempoChangeNum must appear in [HEAD] before [DATA], because they
						// allocate the arrays that the data lines fill.
						m_MusicalScoreNoteNum = int.Parse(items[1]);
						m_MusicalScore = new MusicalScore[m_MusicalScoreNoteNum];
					}
					else if (items[0] == "tempoChangeNum") {
						m_TempoChangeNum = int.Parse(items[1]);
						m_BPMData = new BPMData[m_TempoChangeNum];
					}
					break;
				case 2:
					if (items[0] == "[END]") {
						mode = 0;
					}
					else if (items[0] == "index") {
						// Type names must match ScoreNoteType exactly (Enum.Parse here is
						// case-sensitive). Tempo changes read time from field 7 and BPM from field
						// 11.
						ScoreNoteType type = (ScoreNoteType)System.Enum.Parse(typeof(ScoreNoteType),items[5]);
                        if (type == ScoreNoteType.TempoChange)
                        {
						    m_BPMData[bpmIndex].time = float.Parse(items[7], CultureInfo.InvariantCulture);
						    double bpm = double.Parse(items[11], CultureInfo.InvariantCulture);
						    m_BPMData[bpmIndex].nextBPM = (float)bpm;
						    Debug.Log("SetTempoChange:" + m_BPMData[bpmIndex].time + "/" + m_BPMData[bpmIndex].nextBPM);
						    bpmIndex++;
                        }
                        else
                        {
						    // Note fields by position: 3 id, 7 lane, 9 time, 11 length, 13
						    // slideToID. Numbers are parsed with the invariant culture so a comma
						    // locale does not break them.
						    SetNoteData(m_MusicalScore, index, int.Parse(items[3]), type, int.Parse(items[7]),float.Parse(items[9], CultureInfo.InvariantCulture),float.Parse(items[11], CultureInfo.InvariantCulture),int.Parse(items[13]));
						    index++;
                        }
					}
					break;
			}
		}

		// The note count becomes the number of non-tempo entries actually read, which can be lower
		// than the num declared in the header.
		m_MusicalScoreNoteNum = index;
		Debug.Log("TotalJudgeNum:" + m_TotalJudgeNum);
		SettingSlideLink();

		reader.Close();
		return true;

	}

	/// <summary>
	/// Resolves each note's slideToID into indices on both ends. The search starts at the note's
	/// own index, so a link only finds targets at or after the source in the array.
	/// </summary>
	private void SettingSlideLink() {
		for (int i = 0;i < m_MusicalScore.Length;i++) {
			if (m_MusicalScore[i].id == 0) {
				continue;
			}
			if (m_MusicalScore[i].slideToID == 0) {
				continue;
			}
			int toIndex = searchMusicalScoreIndexFromID(m_MusicalScore[i].slideToID,i);
			if (toIndex >= 0) {
				m_MusicalScore[i].slideToIndex = toIndex;
				m_MusicalScore[toIndex].slideFromIndex = i;
			}
		}
	}

	/// <summary>
	/// Linear search for an id from startIndex; returns -1 if it is not found.
	/// </summary>
	private int searchMusicalScoreIndexFromID(int id,int startIndex=0) {
		for (int i = startIndex;i < m_MusicalScore.Length;i++) {
			if (m_MusicalScore[i].id == id) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Creates the music player from a prefab and feeds its audio source to the equalizer display.
	/// </summary>
	private bool LoadMusicData() {
		GameObject soundEzPlayObj = Instantiate(Resources.Load("Prefabs/SoundEzPlay"), new Vector3(0,0,0), Quaternion.identity) as GameObject;
		m_SoundEzPlay = soundEzPlayObj.GetComponent<SoundEzPlay>();
		m_equalizer.audioSource = m_SoundEzPlay.audioSrcObj;
		return true;
	}

	private void AllClearNoteData(MusicalScore[] noteTable) {
		for (int i = 0;i < noteTable.Length;i++) {
			ClearNoteData(noteTable,i);
		}
	}

	/// <summary>
	/// Resets a slot to no links (-1), no objects and not judged before SetNoteData fills it.
	/// </summary>
	private void ClearNoteData(MusicalScore[] noteTable,int index) {
		noteTable[index] = new MusicalScore();
		noteTable[index].id = 0;
		noteTable[index].lane = 0;
		noteTable[index].length = 0;
		noteTable[index].slideFromIndex = -1;
		noteTable[index].slideToID = 0;
		noteTable[index].slideToIndex = -1;
		noteTable[index].time = 0;
		noteTable[index].type = 0;
		noteTable[index].flickWay = 0;
		noteTable[index].useGameObjects = null;
		noteTable[index].bJudged = false;
		noteTable[index].bJudgeDisable = false;
		noteTable[index].bTouch = false;
	}

	/// <summary>
	/// Stores one note, splitting L and R variants into base type plus flickWay. For example, WaveL
	/// becomes Wave with flickWay -1.
	/// </summary>
	private void SetNoteData(MusicalScore[] noteTable,int index,int id,ScoreNoteType type,int lane,float time,float length,int slideToID) {
		ClearNoteData(noteTable,index);
		noteTable[index].id = id;

		ScoreNoteType baseType = type;
		int flickWay = 0;
		switch (baseType) {
			case ScoreNoteType.ShotL:
				flickWay = -1;
				baseType = ScoreNoteType.Shot;
			break;
			case ScoreNoteType.ShotR:
				flickWay = 1;
				baseType = ScoreNoteType.Shot;
				break;
			case ScoreNoteType.NormalL:
				flickWay = -1;
				baseType = ScoreNoteType.Normal;
				break;
			case ScoreNoteType.NormalR:
				flickWay = 1;
				baseType = ScoreNoteType.Normal;
				break;
			case ScoreNoteType.WaveL:
				flickWay = -1;
				baseType = ScoreNoteType.Wave;
				break;
			case ScoreNoteType.WaveR:
				flickWay = 1;
				baseType = ScoreNoteType.Wave;
				break;
		}
		// Shot counts as one judgement, while Normal and Wave count as two (press and release);
		// the total is handed to the result data.
		switch (baseType) {
			case ScoreNoteType.Shot:
				m_TotalJudgeNum++;
			break;
			case ScoreNoteType.Normal:
			case ScoreNoteType.Wave:
				m_TotalJudgeNum += 2;
			break;
		}
		noteTable[index].type = baseType;
		noteTable[index].flickWay = flickWay;
		noteTable[index].lane = lane;
		noteTable[index].time = time;
		noteTable[index].length = length;
		noteTable[index].slideToID = slideToID;
		// A key is added for every NoteObjectType so later lookups by key never miss.
		noteTable[index].useGameObjects = new Dictionary<NoteObjectType,GameObject>();
		for (int i = 0;i < m_NoteObjectTypeArray.Length;i++) {
			noteTable[index].useGameObjects.Add(m_NoteObjectTypeArray[i], null);
		}
	}

	/// <summary>
	/// m_MusicEndTime takes the value returned by the player, and UpdateNote stops scanning at
	/// notes later than it. A clip from the config is preferred over loading by name.
	/// </summary>
	private void StartMusicGame() {
		if (m_bgm != null) {
			m_MusicEndTime = m_SoundEzPlay.Play(m_bgm,false);
		} else {
			m_MusicEndTime = m_SoundEzPlay.Play("BGM/"+m_MusicName,false);		
		}
	}

	/// <summary>
	/// One gameplay frame. The order matters: touches are rebuilt before notes are judged, and
	/// UpdateHoldScoreLabel runs after UpdateNote has added this frame's hold totals.
	/// </summary>
	void UpdateGame() {
		//ステートがゲームアップデートの時
		m_NowPlayTime = m_SoundEzPlay.GetNowTime();//現在の曲の再生時間を取得(秒)
        // The calibration shifts every judge and draw time. For example, an offset of 0.05 makes a
        // note at 10.00 judge as if it were heard 0.05 s earlier.
        m_NowPlayTime = m_NowPlayTime + m_JudgeOffset;
		m_musicPlayTime = m_NowPlayTime;
		UpdateTouch();
		UpdateNote();

		UpdateTimeLine();

		UpdateHoldScoreLabel();
		UpdateScoreLabel();
			
		if(m_TimeGauge != null) {
			// Fraction of the song left. For example, start 0, end 120 and now 30 give 0.75.
			m_TimeGauge.fillAmount = (m_MusicEndTime - m_NowPlayTime) / (m_MusicEndTime - m_MusicStartTime);
		}
		if (m_lifeGauge != null) {
			m_lifeGauge.Set(m_NowLife);
		}
		if (m_feverGaugeLeft != null) {
			m_feverGaugeLeft.Set(GetFeverGauge());
		}
		if (m_feverGaugeRight != null) {
			m_feverGaugeRight.Set(GetFeverGauge());
		}

		//---------------------------
		//ゲームオーバー処理
		//再生終端判定
		if(!m_SoundEzPlay.IsPlay()) {
			m_GameState = GAMEPHASE.End;
		}
		// Zero life ends the game with the game-over flag. It is checked after the end-of-music
		// test, so both lead to End.
		if (m_NowLife <= 0) {
			m_GameOver = true;
			m_GameState = GAMEPHASE.End;
		}

		// Fever runs last so a fever that ends this frame recolours notes already placed by
		// UpdateNote.
		UpdateFever();
	}

	/// <summary>
	/// Applies due tempo changes, then schedules and positions bar lines spaced one interval apart
	/// using the same time-to-y mapping as notes.
	/// </summary>
	private void UpdateTimeLine() {
		float nowTime = m_NowPlayTime;//現在の曲の再生時間を取得(秒)

		for (int i = m_BeforeTempoChangeIdx;i < m_TempoChangeNum;i++) {
			if (nowTime >= m_BPMData[i].time) {
				m_MusicBPM = m_BPMData[i].nextBPM;
				// 240 / BPM is four beats in seconds. For example, 120 BPM gives a 2 s bar-line
				// interval.
				m_TimeLineCreateInterval = 240.0f / m_MusicBPM;
				Debug.Log("小節線間隔が更新されました:" + m_TimeLineCreateInterval);
				m_BeforeTempoChangeIdx = i + 1;
			}
		}

		bool nextGenerateReserve = false;
		// Requests at most one new bar line per frame, which the first inactive slot below takes.
		if (m_BeforeTLCreateTime + m_TimeLineCreateInterval >= nowTime - m_DrawStartTiming) {
			nextGenerateReserve = true;
		}
		if (m_TimeLineData != null) {
			int activeCount = 0;
			for (int i = 0;i < m_TimeLineData.Length;i++) {
				
				//まだ作成されていない場合で次の小節線を作成する場合の処理
				if (nextGenerateReserve == true && m_TimeLineData[i].bActive == false) {
					m_TimeLineData[i].bActive = true;
					m_TimeLineData[i].time = m_BeforeTLCreateTime + m_TimeLineCreateInterval;
					m_NowActiveTLNodeNum++;
					nextGenerateReserve = false;
					m_BeforeTLCreateTime += m_TimeLineCreateInterval;
				}

				if (m_TimeLineData[i].bActive == true) {
					//表示範囲内入っている小節線の制御
					if (nowTime + m_DrawStartTiming >= m_TimeLineData[i].time && nowTime - m_DrawEndTiming <= m_TimeLineData[i].time) {
						//ここに座標の計算
						float srcTimingTime = nowTime + m_DrawStartTiming;
						// y moves linearly from m_NoteEmitStartPos.y at appearance to
						// m_DrawEndDelay × m_TimeScalePerSecond lower when the line leaves the
						// window.
						float yPos = m_NoteEmitStartPos.y - (m_DrawEndDelay * m_TimeScalePerSecond * ((srcTimingTime - m_TimeLineData[i].time) / (m_DrawStartTiming + m_DrawEndTiming)));
						if (m_TimeLineData[i].obj == null && FieldModel_TimeLine != null) {
							Queue<GameObject> cacheQueue = m_NoteObjectCacheDic[FieldModel_TimeLine.name];
							if(cacheQueue != null) {
								GameObject generateObj;
								if (cacheQueue.Count == 0) {
									generateObj = Instantiate(FieldModel_TimeLine) as GameObject;
									if (generateObj != null) {
										generateObj.name = FieldModel_TimeLine.name;
									}
								} else {
									generateObj = cacheQueue.Dequeue();
								}
								generateObj.SetActive(true);
								m_TimeLineData[i].obj = generateObj;
							}
						}
						m_TimeLineData[i].obj.transform.position = new Vector3(0,yPos,0);
					} else if (nowTime + m_DrawStartTiming >= m_TimeLineData[i].time) {
						if (m_TimeLineData[i].obj != null && FieldModel_TimeLine != null) {
							Queue<GameObject> cacheQueue = m_NoteObjectCacheDic[FieldModel_TimeLine.name];
							if(cacheQueue != null) {
								m_TimeLineData[i].obj.SetActive(false);
								cacheQueue.Enqueue(m_TimeLineData[i].obj);
								m_TimeLineData[i].obj = null;
							}
						}
						m_TimeLineData[i].bActive = false;
						m_NowActiveTLNodeNum--;
					}
					activeCount++;
					
				}
				// Stops scanning once more active lines have been visited than are counted and no
				// new line is still waiting for a slot.
				if (activeCount > m_NowActiveTLNodeNum && nextGenerateReserve == false) {
					break;
				}
			}
		}
	}
		
	private void UpdateScoreLabel() {
		if (m_NowScoreLabel != null) {
			// Formats with group separators, for example 1234567 becomes "1,234,567".
			m_NowScoreLabel.text = string.Format("{0:#,0}",m_NowScore);
		}
	}
	private void AddTotalHoldScore(int score) {
		m_NowTotalHoldScore += score;
	}
	/// <summary>
	/// Shows the hold total gathered since the previous frame and then zeroes it, so the label only
	/// stays filled while holds keep adding to it.
	/// </summary>
	private void UpdateHoldScoreLabel() {
				//前回表示時に登録されたスコアを表示する
		if (m_HoldScoreLabel != null) {
			//0以上の時加点更新
			if (m_NowTotalHoldScore > 0) {
				m_HoldScoreLabel.text = "[FF6600]" + m_NowTotalHoldScore;
			//0の時はリセット
			} else {
				m_HoldScoreLabel.text = string.Empty;
			}
		}
		m_NowTotalHoldScore = 0;
	}

	/// <summary>
	/// Counts down an active fever and restores the normal colours when it ends. It also starts the
	/// gauge-full burst once and keeps the looping full effect alive only while the gauge is full
	/// or fever is on.
	/// </summary>
	private void UpdateFever() {

		if (m_bFeverFlg) {
			m_FeverRemainTime -= Time.deltaTime;
			if (m_FeverRemainTime <= 0) {
				m_FeverRemainTime = 0;
				m_bFeverFlg = false;
				m_bFeverFullFlg = false;
				UpdateNoteColor(m_bFeverFlg);
				UpdateLaneColor(m_bFeverFlg);
			}
		}

		if (m_EffFeverFull != null) {
			// m_bFeverFullFlg makes the burst play once per fill; it is cleared when fever ends,
			// so the next fill plays it again.
			if (m_bFeverFullFlg == false && IsFeverGaugeFull()) {
				m_bFeverFullFlg = true;
				if (m_EffFeverFull.Length > 0 && m_EffFeverFull[0] != null) {
					EffectManager eff = EffectManager.Instance;
					Vector3 pos = m_EffFeverAnchorRight.transform.position;
					useXffectFeverFull = eff.PlayEffect(m_EffFeverFull[0],pos,false, m_effectSizeRatio);

					pos = m_EffFeverAnchorLeft.transform.position;
					XffectComponent leftEff = eff.PlayEffect(m_EffFeverFull[0],pos,true, m_effectSizeRatio);
				}
			}
		}
		if (m_EffFeverLoop != null) {
			if (IsFeverGaugeFull()) {
				if (m_bFeverLoopFlg == false) {
					m_bFeverLoopFlg = true;
					if (m_EffFeverLoop.Length > 0 && m_EffFeverLoop[0] != null) {
						EffectManager eff = EffectManager.Instance;
						Vector3 pos = m_EffFeverAnchorRight.transform.position;
						useXffectFeverFullLoopRight = eff.PlayEffect(m_EffFeverLoop[0],pos,false, m_effectSizeRatio);
						pos = m_EffFeverAnchorLeft.transform.position;
						useXffectFeverFullLoopLeft = eff.PlayEffect(m_EffFeverLoop[0],pos,true, m_effectSizeRatio);
					}
				}
			} else {
				if (useXffectFeverFullLoopRight != null) {
					// Clearing the loop flag here lets the loop restart the next time the gauge is
					// full.
					useXffectFeverFullLoopRight.DeActive();
					m_bFeverLoopFlg = false;
					useXffectFeverFullLoopRight = null;
				}
				if (useXffectFeverFullLoopLeft != null) {
					useXffectFeverFullLoopLeft.DeActive();
					useXffectFeverFullLoopLeft = null;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the frame's touch list and then steps every finger slot through its TouchPhase,
	/// computing lanes, flick direction and wave state for UpdateNote.
	/// </summary>
	void UpdateTouch() {
		ResetTouchInfo();
		// Keyboard keys stand in for touches with fixed ids 50 to 52 at 1/6, 3/6 and 5/6 of the
		// screen width and 1/5 of its height.
		if (Input.GetKey(KeyCode.Z)) {
			SetTouchInfo(50,new Vector2(Screen.width/6,Screen.height/5));
		}
		if (Input.GetKey(KeyCode.X)) {
			SetTouchInfo(51,new Vector2(Screen.width/6*3,Screen.height/5));
		}
		if (Input.GetKey(KeyCode.C)) {
			SetTouchInfo(52,new Vector2(Screen.width/6*5,Screen.height/5));
		}

		// Touches beyond m_MaxTouch are dropped by SetTouchInfo.
		ReadOnlyCollection<CrossTouch.TouchClick> clickInfo =  CrossTouch.GetTouchClickInfo();
		for (int i = 0;i < clickInfo.Count;i++) {
			SetTouchInfo(clickInfo[i].fingerId, clickInfo[i].position);
		}

		// Clears every lane claim; UpdateNote reassigns them this frame, so a note keeps a lane
		// only while it stays first in line.
		for (int i = 0;i < m_LaneInputData.Length;i++) {
			m_LaneInputData[i].nowCalcNoteIndex = -1;
		}

		//new touch/hold/offの判定
		int emptyTouchCalcInfoIndex = -1;
		bool IsCheckTouchInfo = false;
		// Matches each frame touch to a slot by id. While scanning, it remembers the first free
		// slot seen before any match, for use if the touch is new.
		for (int i = 0;i < m_TouchInfoActiveNum;i++) {
			//入力済みタッチか？
			for (int j = 0;j < m_TouchCalcInfoTbl.Length;j++) {
				if (m_TouchCalcInfoTbl[j].id == m_TouchData[i].id) {
					//入力済みタッチなので、ここから処理
					//Hold状態に変更
					int useIndex = -1;
					// Only the first lane hit is taken. beforeTouchLane is updated only when a
					// lane is hit, and nowTouchLane becomes -1 off all lanes.
					for (int k = 0;k < m_LaneInputData.Length;k++) {
						if (m_LaneInputData[k].CollisionCheck(m_TouchData[i].position)) {
							m_TouchCalcInfoTbl[j].beforeTouchLane = m_TouchCalcInfoTbl[j].nowTouchLane;
							useIndex = k;
							m_LaneInputData[k].nowTouchID = m_TouchData[i].id;
							break;
						}
					}
					m_TouchCalcInfoTbl[j].nowTouchLane = useIndex;
					m_TouchCalcInfoTbl[j].updateTouchDataIndex = i;
					IsCheckTouchInfo = true;
					break;
				} else if (emptyTouchCalcInfoIndex == -1) {
					//未使用の配列情報を記憶
					if (m_TouchCalcInfoTbl[j].phase == TouchPhase.NONE) {
						emptyTouchCalcInfoIndex = j;
					}
				}
			}
			//未入力
			if (IsCheckTouchInfo == false && emptyTouchCalcInfoIndex != -1) {
				//タッチレーンの判定
				for (int j = 0;j < m_LaneInputData.Length;j++) {
					// A new touch gets a slot only if it lands on a lane. The loop does not stop
					// at a hit, so if areas overlap the last matching lane wins.
					if (m_LaneInputData[j].CollisionCheck(m_TouchData[i].position)) {
						Debug.Log("NEWHIT:" + m_LaneInputData[j].gameObject.name);
						m_TouchCalcInfoTbl[emptyTouchCalcInfoIndex].firstTouchLane = j;
						m_TouchCalcInfoTbl[emptyTouchCalcInfoIndex].nowTouchLane = j;
						m_LaneInputData[j].nowTouchID = m_TouchData[i].id;
						m_TouchCalcInfoTbl[emptyTouchCalcInfoIndex].updateTouchDataIndex = i;
						m_TouchCalcInfoTbl[emptyTouchCalcInfoIndex].id = m_TouchData[i].id;
						//ノートの認識領域設定を初期化
						m_TouchCalcInfoTbl[emptyTouchCalcInfoIndex].nowCalcNoteIndex = -1;
						m_TouchCalcInfoTbl[emptyTouchCalcInfoIndex].phase = TouchPhase.SET;
					}
				}
			}
			// Resets the per-touch search state before the next frame touch.
			emptyTouchCalcInfoIndex = -1;
			IsCheckTouchInfo = false;
		}

		//touch/hold/off情報から移行して、phaseの基礎情報を生成する
		for (int j = 0;j < m_TouchCalcInfoTbl.Length;j++) {
			// updateTouchDataIndex is -1 when no frame touch matched the slot. Such slots go
			// HOLD/SET/FIRSTTOUCH to OFF, then OFF to NONE with their state cleared.
			if (m_TouchCalcInfoTbl[j].phase == TouchPhase.NONE) {
				continue;
			}
			if (m_TouchCalcInfoTbl[j].updateTouchDataIndex == -1) {
				if (m_TouchCalcInfoTbl[j].phase == TouchPhase.OFF) {
					Debug.Log("TouchCalc:" + j + ":NONE");
					m_TouchCalcInfoTbl[j].phase = TouchPhase.NONE;
					m_TouchCalcInfoTbl[j].id = -1;
					m_TouchCalcInfoTbl[j].firstTouchLane = -1;
					m_TouchCalcInfoTbl[j].bWave = false;
					m_TouchCalcInfoTbl[j].flickWay = 0;
					m_TouchCalcInfoTbl[j].lastFilckTime = 0;
					m_TouchCalcInfoTbl[j].lastWaveTime = 0;
					m_TouchCalcInfoTbl[j].nextWaveWay = 0;
					m_TouchCalcInfoTbl[j].wavePoint = 0;
					m_TouchCalcInfoTbl[j].bUsedFlickJudge = false;
				} else {
					Debug.Log("TouchCalc:" + j + ":OFF");
					m_TouchCalcInfoTbl[j].phase = TouchPhase.OFF;
				}
			} else {
				switch (m_TouchCalcInfoTbl[j].phase) {
					// OFF is handled here too, so a finger missing for one frame and back the next
					// restarts as a new first touch.
					case TouchPhase.SET:
					case TouchPhase.OFF:
						Debug.Log("TouchPhase[" + j + "]:SET->FIRSTTOUCH");
						m_TouchCalcInfoTbl[j].phase = TouchPhase.FIRSTTOUCH;
						m_TouchCalcInfoTbl[j].firstTouchPosition = m_TouchData[m_TouchCalcInfoTbl[j].updateTouchDataIndex].position;
						m_TouchCalcInfoTbl[j].nowTouchPosition = m_TouchData[m_TouchCalcInfoTbl[j].updateTouchDataIndex].position;
						m_TouchCalcInfoTbl[j].nextWaveWay = 1;
						m_TouchCalcInfoTbl[j].bWave = true;
						m_TouchCalcInfoTbl[j].nowCalcNoteIndex = -1;
						m_TouchCalcInfoTbl[j].lastWaveTime = m_NowPlayTime;
						if (m_EffJudgeBox != null) {
							// Flashes the judge box on the lane first touched.
							EffectManager.Instance.PlayEffect(m_EffJudgeBox,new Vector3(m_NoteEmitPosXByLane[m_TouchCalcInfoTbl[j].firstTouchLane],m_JudgeLineY,0),false, 1f);
						}
						break;
					// flickedPosition is taken from the current position before the comparison, so
					// this frame sets no flick direction; detection starts in HOLD.
					case TouchPhase.FIRSTTOUCH:
						Debug.Log("TouchPhase[" + j + "]:FIRSTTOUCH->HOLD");
						m_TouchCalcInfoTbl[j].phase = TouchPhase.HOLD;
						m_TouchCalcInfoTbl[j].beforeTouchPosition = m_TouchCalcInfoTbl[j].nowTouchPosition;
						m_TouchCalcInfoTbl[j].nowTouchPosition = m_TouchData[m_TouchCalcInfoTbl[j].updateTouchDataIndex].position;
						m_TouchCalcInfoTbl[j].flickedPosition = m_TouchData[m_TouchCalcInfoTbl[j].updateTouchDataIndex].position;
						m_TouchCalcInfoTbl[j].wavedPosition = m_TouchData[m_TouchCalcInfoTbl[j].updateTouchDataIndex].position;
						
						//FlickWay判定
						if (m_TouchCalcInfoTbl[j].flickedPosition.x < m_TouchCalcInfoTbl[j].nowTouchPosition.x) {
							if (m_TouchCalcInfoTbl[j].nowTouchPosition.x - m_TouchCalcInfoTbl[j].flickedPosition.x >= Screen.width * m_FlickThreshold) {
								Debug.Log("Flick Way Right");
								m_TouchCalcInfoTbl[j].flickWay = 1;
								m_TouchCalcInfoTbl[j].flickedPosition = m_TouchCalcInfoTbl[j].nowTouchPosition;
							}
						} else if (m_TouchCalcInfoTbl[j].flickedPosition.x > m_TouchCalcInfoTbl[j].nowTouchPosition.x) {
							if (m_TouchCalcInfoTbl[j].flickedPosition.x - m_TouchCalcInfoTbl[j].nowTouchPosition.x >= Screen.width * m_FlickThreshold) {
								Debug.Log("Flick Way Left");
								m_TouchCalcInfoTbl[j].flickWay = -1;
								m_TouchCalcInfoTbl[j].flickedPosition = m_TouchCalcInfoTbl[j].nowTouchPosition;
							}
						}
						break;
					// The judge box flashes whenever a held finger moves onto a different lane.
					case TouchPhase.HOLD:

						if (m_EffJudgeBox != null) {
							if (m_TouchCalcInfoTbl[j].nowTouchLane != -1 && m_TouchCalcInfoTbl[j].nowTouchLane != m_TouchCalcInfoTbl[j].beforeTouchLane) {
								EffectManager.Instance.PlayEffect(m_EffJudgeBox,new Vector3(m_NoteEmitPosXByLane[m_TouchCalcInfoTbl[j].nowTouchLane],m_JudgeLineY,0),false, 1f);
								Debug.Log(m_TouchCalcInfoTbl[j].nowTouchLane);
							}
						}

						m_TouchCalcInfoTbl[j].beforeTouchPosition = m_TouchCalcInfoTbl[j].nowTouchPosition;
						m_TouchCalcInfoTbl[j].nowTouchPosition = m_TouchData[m_TouchCalcInfoTbl[j].updateTouchDataIndex].position;

						// Compares against the last flick anchor. Movement of at least
						// Screen.width × m_FlickThreshold sets flickWay and moves the anchor.
						// Smaller movement resets flickWay to 0, so a flick lasts one frame.
						if (m_TouchCalcInfoTbl[j].flickedPosition.x < m_TouchCalcInfoTbl[j].nowTouchPosition.x) {
							if (m_TouchCalcInfoTbl[j].nowTouchPosition.x - m_TouchCalcInfoTbl[j].flickedPosition.x >= Screen.width * m_FlickThreshold) {
								Debug.Log("Flick Way Right");
								m_TouchCalcInfoTbl[j].flickWay = 1;
								m_TouchCalcInfoTbl[j].flickedPosition = m_TouchCalcInfoTbl[j].nowTouchPosition;
							} else {
								m_TouchCalcInfoTbl[j].flickWay = 0;
							}
						} else if (m_TouchCalcInfoTbl[j].flickedPosition.x > m_TouchCalcInfoTbl[j].nowTouchPosition.x) {
							if (m_TouchCalcInfoTbl[j].flickedPosition.x - m_TouchCalcInfoTbl[j].nowTouchPosition.x >= Screen.width * m_FlickThreshold) {
								Debug.Log("Flick Way Left");
								m_TouchCalcInfoTbl[j].flickWay = -1;
								m_TouchCalcInfoTbl[j].flickedPosition = m_TouchCalcInfoTbl[j].nowTouchPosition;
							} else {
								m_TouchCalcInfoTbl[j].flickWay = 0;
							}
						}
						// Waving alternates the expected direction. Movement that way within
						// m_WaveLimitTime of the last wave accumulates; reaching the threshold
						// flips the direction and keeps bWave true. Missing the time limit clears
						// bWave, which ends a held Wave note.
						if (m_TouchCalcInfoTbl[j].nextWaveWay == 1) {
							if (m_NowPlayTime - m_TouchCalcInfoTbl[j].lastWaveTime <= m_WaveLimitTime) {
								if (m_TouchCalcInfoTbl[j].nowTouchPosition.x - m_TouchCalcInfoTbl[j].beforeTouchPosition.x >= 0) {
									m_TouchCalcInfoTbl[j].wavePoint += m_TouchCalcInfoTbl[j].nowTouchPosition.x - m_TouchCalcInfoTbl[j].beforeTouchPosition.x;
								}
								if (m_TouchCalcInfoTbl[j].wavePoint >= Screen.width * m_WaveThreshold) {
									Debug.Log("WAVE Way Right");
									m_TouchCalcInfoTbl[j].nextWaveWay = -1;
									m_TouchCalcInfoTbl[j].wavedPosition = m_TouchCalcInfoTbl[j].nowTouchPosition;
									m_TouchCalcInfoTbl[j].wavePoint = 0;
									m_TouchCalcInfoTbl[j].bWave = true;
									m_TouchCalcInfoTbl[j].lastWaveTime = m_NowPlayTime;
								}
							} else {
								m_TouchCalcInfoTbl[j].lastWaveTime = m_NowPlayTime;
								m_TouchCalcInfoTbl[j].wavedPosition = m_TouchCalcInfoTbl[j].nowTouchPosition;
								m_TouchCalcInfoTbl[j].bWave = false;
							}
						} else if (m_TouchCalcInfoTbl[j].nextWaveWay == -1) {
							if (m_NowPlayTime - m_TouchCalcInfoTbl[j].lastWaveTime <= m_WaveLimitTime) {
								if (m_TouchCalcInfoTbl[j].beforeTouchPosition.x - m_TouchCalcInfoTbl[j].nowTouchPosition.x >= 0) {
									m_TouchCalcInfoTbl[j].wavePoint += m_TouchCalcInfoTbl[j].beforeTouchPosition.x - m_TouchCalcInfoTbl[j].nowTouchPosition.x;
								}
								if (m_TouchCalcInfoTbl[j].wavePoint >= Screen.width * m_WaveThreshold) {
									Debug.Log("WAVE Way LEFT");
									m_TouchCalcInfoTbl[j].nextWaveWay = 1;
									m_TouchCalcInfoTbl[j].wavedPosition = m_TouchCalcInfoTbl[j].nowTouchPosition;
									m_TouchCalcInfoTbl[j].wavePoint = 0;
									m_TouchCalcInfoTbl[j].bWave = true;
									m_TouchCalcInfoTbl[j].lastWaveTime = m_NowPlayTime;
								}
							} else {
								m_TouchCalcInfoTbl[j].lastWaveTime = m_NowPlayTime;
								m_TouchCalcInfoTbl[j].wavedPosition = m_TouchCalcInfoTbl[j].nowTouchPosition;
								m_TouchCalcInfoTbl[j].bWave = false;
							}
						}
						break;
				}
				//読み込んだ配列情報を初期化
				m_TouchCalcInfoTbl[j].updateTouchDataIndex = -1;
			}
		}
	}

	/// <summary>
	/// Judges and draws notes from m_StartNoteCheckIndex forward. Each note first claims its lane.
	/// Touches are then tested either for the press (bTouch false) or for completing a held note
	/// (bTouch true). Then comes the late-miss test, and finally pooled objects are placed or
	/// returned.
	/// </summary>
	void UpdateNote() {
		//ノート判定にアサインされるトラックかどうかの判定
		float nowTime = m_NowPlayTime;
		int startNoteCheckIndex = m_StartNoteCheckIndex;
		
		//----------
		//StartIndexの更新
		bool useIndexUpdateFlg = false;
		// Clamps hi-speed to at least 0.1 so the draw timings below stay finite.
		if (m_HiSpeed < 0.1f) {
			m_HiSpeed = 0.1f;
		}
		m_DrawStartTiming = ((m_DrawEndDelay - m_JudgeLineY)) / (m_HiSpeed);
		m_DrawEndTiming = (m_JudgeLineY) / (m_HiSpeed);
		// Notes later than the song end are neither judged nor drawn.
		for (int i = startNoteCheckIndex;i < m_MusicalScore.Length;i++) {
			if (m_MusicalScore[i].time > m_MusicEndTime) {
				break;
			}
			//ノーツ判定
			if (m_MusicalScore[i].bJudged == false && m_MusicalScore[i].bJudgeDisable == false && m_LaneInputData[m_MusicalScore[i].lane].nowCalcNoteIndex == -1) {
				// The first unjudged, enabled note met on a lane claims it. Later notes on that
				// lane wait until this one is judged or disabled.
				m_LaneInputData[m_MusicalScore[i].lane].nowCalcNoteIndex = i;				
				//タッチ判定
				for (int touchIndex = 0;touchIndex < m_TouchCalcInfoTbl.Length;touchIndex++) {
					if (m_TouchCalcInfoTbl[touchIndex].phase == TouchPhase.NONE) {
						continue;
					}
					// Once a note is held, only the finger tied to it through nowCalcNoteIndex may
					// finish it.
					if (m_MusicalScore[i].bTouch == true && m_TouchCalcInfoTbl[touchIndex].nowCalcNoteIndex != i) {
						continue;
					}
					// Held-note completion. A finger that is no longer in HOLD always triggers a
					// release judgement. The flags below add further triggers by the note's place
					// in its chain.
					if (m_MusicalScore[i].bTouch == true) {
						bool downJudgeFlg = false;
						bool isFlickCalc = false;
						bool nextLaneChange = false;
						bool usedLaneChange = false;
						bool usedWave = false;
						//私は始点よ 誰かを待たなきゃいけないノーツではないの
						if (m_MusicalScore[i].slideFromIndex == -1 && m_MusicalScore[i].slideToIndex != -1) {
							downJudgeFlg = true;
							usedLaneChange = true;
						//私も始点だよ 次のノーツもスライドだったはずだよ
						} else if (m_MusicalScore[i].slideFromIndex != -1 && m_MusicalScore[i].slideToIndex != -1) {
							downJudgeFlg = true;
							usedLaneChange = true;
						//私は終点<=スライド繫がり持ち場 昔はnormalだったの
						} else if (m_MusicalScore[i].slideFromIndex != -1  && m_MusicalScore[i].slideToIndex == -1) {
							downJudgeFlg = true;
							if (m_MusicalScore[i].flickWay != 0) {
								isFlickCalc = true;
							} else {
								nextLaneChange = true;
							}
						} else {
							//alone<= Only
							downJudgeFlg = true;
							if (m_MusicalScore[i].flickWay != 0) {
								isFlickCalc = true;
							} else {
								nextLaneChange = true;
							}
						}
						// Wave notes do not finish by leaving the lane; they finish when waving
						// stops (bWave false) or on release.
						if (m_MusicalScore[i].type == ScoreNoteType.Wave) {
							usedWave = true;
							nextLaneChange = false;
						}
						//キャッシュからレーンを見て探した結果、
						bool nextJudgeSuccess = false;
						bool usedFlickJudge = false;
						if (downJudgeFlg == true && m_TouchCalcInfoTbl[touchIndex].phase != TouchPhase.HOLD) {
							nextJudgeSuccess = true;
						}
						// Chain ends and single notes without a flick complete when the finger
						// moves off the note's lane.
						if (nextLaneChange == true && m_TouchCalcInfoTbl[touchIndex].nowTouchLane != m_MusicalScore[i].lane) {
							nextJudgeSuccess = true;
						}
						// Chain starts and middles complete when the finger reaches the lane of
						// the next linked note.
						if (usedLaneChange == true && m_TouchCalcInfoTbl[touchIndex].nowTouchLane == m_MusicalScore[m_MusicalScore[i].slideToIndex].lane) {
							nextJudgeSuccess = true;
						}
						// Flick endings complete only with a matching flick inside the timing
						// window at the hold's end, and each finger gets one flick judgement.
						if (isFlickCalc == true && m_TouchCalcInfoTbl[touchIndex].flickWay == m_MusicalScore[i].flickWay && m_TouchCalcInfoTbl[touchIndex].bUsedFlickJudge == false) {
							NoteJudgeRank flickJudge = JudgeTiming(nowTime,m_MusicalScore[i].time + m_MusicalScore[i].length);
							if (flickJudge != NoteJudgeRank.NoJudge) {
								nextJudgeSuccess = true;
								usedFlickJudge = true;
								m_TouchCalcInfoTbl[touchIndex].bUsedFlickJudge = true;
							}
						}
						if (usedWave == true) {
							if (m_TouchCalcInfoTbl[touchIndex].bWave == false) {
								nextJudgeSuccess = true;
							}
						}

						// Any trigger stops the hold's sound and effect, then judges against time
						// + length. For example, a note at 10 s of length 2 is judged around 12 s.
						if (nextJudgeSuccess == true) {
							bool judgeFlg = false;

							SoundFadeOut(i);
							StopEffect(i);
							NoteJudgeRank release = JudgeTiming(nowTime,m_MusicalScore[i].time + m_MusicalScore[i].length);
							if (release != NoteJudgeRank.NoJudge) {
								judgeFlg = true;
								// A flick ending released without its flick counts as a miss even
								// inside the window.
								if (isFlickCalc == true) {
									if (usedFlickJudge == false) {
										judgeFlg = false;
									}
								}
							}

							if (judgeFlg == true) {
								int score = 0;
								bool isReleaseJudgeOnly = true;
								if (release == NoteJudgeRank.Excellent) {
									IncCombo();
									// Only the last note of a chain pays the release bonus. For
									// example, stock 300 × Excellent rate 10 × coefficient 1 gives
									// 3000. Chain starts and middles score 0 here but still count
									// the judgement.
									if (m_MusicalScore[i].slideToIndex == -1) {
										score = m_MusicalScore[i].stockHoldScore * m_ExReleaseScoreRate * m_ComboCoef;
										isReleaseJudgeOnly = false;
									} 
									if (m_bFeverFlg) {
										score = (int)(score * m_FeverCoefficient);
									}
									AddScore(score);
								} else if (release == NoteJudgeRank.Good) {
									IncCombo();
									if (m_MusicalScore[i].slideToIndex == -1) {
										score = m_MusicalScore[i].stockHoldScore * m_GoodReleaseScoreRate * m_ComboCoef;
										isReleaseJudgeOnly = false;
									}
									if (m_bFeverFlg) {
										score = (int)(score * m_FeverCoefficient);
									}
									AddScore(score);
								}
								if (isReleaseJudgeOnly == false) {
									SetResultText(true,release,score);
								}

								AddJudgeCount(release);
								PlayEffect(i,release,true);//最終判定を使ってエフェクト再生
								PlaySE(i,release,true);
								m_MusicalScore[i].bJudged = true;
								LifeIncrease();
								FeverCountUp();
								
							} else {
								//離すタイミングで判定ができなかった場合は、全部ミス扱いで処理
								SetJudgeDisable(i);//追加したプロパティをtrueに
								// A failed release disables the whole chain. It still adds the
								// stock hold score, unmultiplied by any release rate.
								ResetCombo();
								AddJudgeCount(NoteJudgeRank.NoJudge);
								SetJudgeLabel(m_missText);
								int dscore = m_MusicalScore[i].stockHoldScore;
								if (m_bFeverFlg) {
									dscore = (int)(dscore * m_FeverCoefficient);
								}
								AddScore(dscore);	// Miss判定時でも加点
								Debug.Log("MISS!!");
								LifeDecrease();
							}
						} else {
							//次の判定がない場合は、HOLD時間加点の計算を行い、Disable状態で猶予時間内過ぎ足らMiss判定
							//HoldTime加点計算
							float lastHoldTime = m_NowPlayTime - m_MusicalScore[i].time;
							// Hold time grows with the song clock but is capped at the note length
							// once passed. Each frame with a positive gain adds the type's hold
							// rate once.
							if (m_MusicalScore[i].nowHoldTime > m_MusicalScore[i].length) {
								lastHoldTime = m_MusicalScore[i].length;
							}
							float remainHoldTime = (lastHoldTime - m_MusicalScore[i].nowHoldTime);
							m_MusicalScore[i].nowHoldTime = lastHoldTime;
							int holdScore = 0;
							if (remainHoldTime > 0) {
								switch (m_MusicalScore[i].type) {
									
									case ScoreNoteType.Normal:
										holdScore = m_SlideHoldScoreRate;
										break;
									case ScoreNoteType.Wave:
										holdScore = m_WaveHoldScoreRate;
										break;
								}
							}
							m_MusicalScore[i].stockHoldScore += holdScore;
							// Adds the note's whole stock to this frame's label total, so the
							// label shows the running stock rather than only this frame's gain.
							AddTotalHoldScore(m_MusicalScore[i].stockHoldScore);
							

							// Holding past the end window without a trigger misses and disables
							// the chain.
							if (nowTime > m_MusicalScore[i].time + m_MusicalScore[i].length + m_GoodTimeAreaBottom) {
								SetJudgeDisable(i);
								StopEffect(i);
								SoundFadeOut(i);
								ResetCombo();
								SetJudgeLabel(m_missText);
								AddJudgeCount(NoteJudgeRank.NoJudge);
								LifeDecrease();
								int dscore = m_MusicalScore[i].stockHoldScore;
								if (m_bFeverFlg) {
									dscore = (int)(dscore * m_FeverCoefficient);
								}
								AddScore(dscore);
								Debug.Log("MISS!!");
							}
						}
					} else {
						// Press judging. Starts and single notes need a first touch on their own
						// lane. Chain middles and ends need a held finger that is free or tied to
						// the previous note, on this note's lane, after the previous note is
						// judged.
						bool downJudgeFlg = false;
						bool shotJudgeFlg = false;
						bool flickJudgeFlg = false;
						bool nextLaneChangeFlg = false;
						bool usedLaneChange = false;
						bool useFlickChange = false;
						bool startUsedLaneChange = false;
						//私は始点よ 誰かを待たなきゃいけないノーツではないの
						if (m_MusicalScore[i].slideFromIndex == -1 && m_MusicalScore[i].slideToIndex != -1) {
							downJudgeFlg = true;
							startUsedLaneChange = true;
						//私も始点だよ 次のノーツもスライドだったはずだよ
						} else if (m_MusicalScore[i].slideFromIndex != -1 && m_MusicalScore[i].slideToIndex != -1) {
							shotJudgeFlg = true;
							usedLaneChange = true;
							useFlickChange = true;
						//私は終点<=スライド繫がり持ち場 昔はnormalだったの
						} else if (m_MusicalScore[i].slideFromIndex != -1  && m_MusicalScore[i].slideToIndex == -1) {
							shotJudgeFlg = true;
							usedLaneChange = true;
							useFlickChange = true;
							if (m_MusicalScore[i].type == ScoreNoteType.Shot) {
								nextLaneChangeFlg = true;
							}
						} else {
							downJudgeFlg = true;
							startUsedLaneChange = true;
							if (m_MusicalScore[i].type == ScoreNoteType.Shot) {
								nextLaneChangeFlg = true;
								if (m_MusicalScore[i].flickWay != 0) {
									flickJudgeFlg = true;
									shotJudgeFlg = true;
								}
							}
						}

						bool nextJudgeSuccess = false;
						if (downJudgeFlg == true && m_TouchCalcInfoTbl[touchIndex].phase == TouchPhase.FIRSTTOUCH) {
							nextJudgeSuccess = true;
						}
						// shotJudgeFlg lets a finger already in HOLD hit the note, which is how a
						// slide passes from one linked note to the next.
						if (shotJudgeFlg == true) {
							if (m_TouchCalcInfoTbl[touchIndex].phase == TouchPhase.HOLD) {
								if (m_TouchCalcInfoTbl[touchIndex].nowCalcNoteIndex == -1 || m_MusicalScore[i].slideFromIndex == m_TouchCalcInfoTbl[touchIndex].nowCalcNoteIndex) {
									nextJudgeSuccess = true;
								}
							}
						}
						// Single flick Shots also need this frame's flick direction to match and
						// the finger's flick not to be used yet.
						if (flickJudgeFlg == true) {
							if (m_TouchCalcInfoTbl[touchIndex].flickWay != m_MusicalScore[i].flickWay || m_TouchCalcInfoTbl[touchIndex].bUsedFlickJudge == true) {
								nextJudgeSuccess = false;
							}
						}
						// Enforces chain order: a later note cannot be hit before the note leading
						// into it is judged.
						if (usedLaneChange == true) {
							if (m_MusicalScore[m_MusicalScore[i].slideFromIndex].bJudged == false) {
								nextJudgeSuccess = false;
							}
						}
						if (startUsedLaneChange == true) {
							if (m_TouchCalcInfoTbl[touchIndex].firstTouchLane != m_MusicalScore[i].lane) {
								nextJudgeSuccess = false;
							}
						}
						if (useFlickChange == true) {
							if (m_TouchCalcInfoTbl[touchIndex].nowTouchLane != m_MusicalScore[i].lane) {
								nextJudgeSuccess = false;
							}
						}
						if (nextJudgeSuccess == true) {
							//条件に合致している場合は、判定を調べ最終判定を行う(NoJudgeならスルー)
							NoteJudgeRank shotJudge = JudgeTiming(nowTime,m_MusicalScore[i].time);
							// The press is judged at the note's own time, not its end.
							if (shotJudge != NoteJudgeRank.NoJudge) {
								//ショット・フリックの判定を行い、result等の演出を出す
								if (nextLaneChangeFlg == true) {
									// Shot chain ends and single Shots finish on the press itself
									// and become judged at once; other notes move on to the hold
									// phase.
									bool useExSuccess = false;
									bool isLaneChange = false;
									int exScore = 0;
									int lastScore = 0;
									if (flickJudgeFlg == true) {
										useExSuccess = true;
										if (m_MusicalScore[i].slideFromIndex != -1) {
											isLaneChange = true;
											if (shotJudge == NoteJudgeRank.Excellent) {
												lastScore = m_MusicalScore[i].stockHoldScore * m_ExReleaseScoreRate * m_ComboCoef;
											} else if (shotJudge == NoteJudgeRank.Good) {
												lastScore = m_MusicalScore[i].stockHoldScore * m_GoodReleaseScoreRate * m_ComboCoef;
											}
										} else {
											if (shotJudge == NoteJudgeRank.Excellent) {
												IncCombo();
												// For example, an Excellent flick with combo
												// coefficient 1 scores 200 × 2 × 1 = 400.
												exScore = m_BaseScoreFlick * m_ExScoreRate * m_ComboCoef;
												m_TouchCalcInfoTbl[touchIndex].bUsedFlickJudge = true;
											} else if (shotJudge == NoteJudgeRank.Good) {
												IncCombo();
												exScore = m_BaseScoreFlick * m_ComboCoef;
												m_TouchCalcInfoTbl[touchIndex].bUsedFlickJudge = true;
											}
										}
									} else {
										if (m_MusicalScore[i].slideFromIndex != -1) {
											useExSuccess = true;
											isLaneChange = true;
											// A Shot chain end takes the stock from the previous
											// note, because Shots never hold and so have no stock
											// of their own.
											int lastHoldScore = m_MusicalScore[m_MusicalScore[i].slideFromIndex].stockHoldScore;
											if (shotJudge == NoteJudgeRank.Excellent) {
												lastScore = lastHoldScore * m_ExReleaseScoreRate * m_ComboCoef;
											} else if (shotJudge == NoteJudgeRank.Good) {
												lastScore = lastHoldScore * m_GoodReleaseScoreRate * m_ComboCoef;
											}
										} else {
											if (shotJudge == NoteJudgeRank.Excellent) {
												IncCombo();
												// For example, an Excellent tap scores 100 × 2 × 1 =
												// 200, and a Good one 100 × 1.
												exScore = m_BaseScoreShot * m_ExScoreRate * m_ComboCoef;
											} else if (shotJudge == NoteJudgeRank.Good) {
												IncCombo();
												exScore = m_BaseScoreShot * m_ComboCoef;
											}
										}
									}
									LifeIncrease();
									FeverCountUp();

									if (m_bFeverFlg) {
										exScore = (int)(exScore * m_FeverCoefficient);
										lastScore = (int)(lastScore * m_FeverCoefficient);
									}
									AddScore(exScore+lastScore);
									SetResultText(isLaneChange,shotJudge,exScore+lastScore);//リザルト演出出す

									AddJudgeCount(shotJudge);
									PlayEffect(i,shotJudge,useExSuccess);
									PlaySE(i,shotJudge,useExSuccess);
									m_MusicalScore[i].bJudged = true;
								//スイッチの判定を行い、result等の演出を出す
								} else {
									// Normal, Wave and slide-start Shot notes enter the hold phase
									// after scoring the press.
									bool IsShotResultScore = false;
									int baseScore = 0;
									switch (m_MusicalScore[i].type) {
										case ScoreNoteType.Shot:
											baseScore = m_BaseScoreShot;
										break;
										case ScoreNoteType.Normal:
											baseScore = m_BaseScoreSlideStart;
										break;
										case ScoreNoteType.Wave:
											baseScore = m_BaseScoreWaveStart;
										break;
									}
									//LaneCHANGE成立
									if (usedLaneChange == true) {
										//result画面表示あり
										IsShotResultScore = true;
										// A linked note adds the lane-change bonus and inherits
										// the chain's stock, so the release bonus covers the whole
										// chain.
										baseScore += m_BaseScoreLaneChange;
										//CacheHold情報を引き継ぎ
										m_MusicalScore[i].stockHoldScore = m_MusicalScore[m_MusicalScore[i].slideFromIndex].stockHoldScore;
									} 
									//コマンド入力成立
									if (shotJudge == NoteJudgeRank.Excellent) {
										//始点ならスコア計算
										if (m_MusicalScore[i].slideFromIndex == -1) {
											IncCombo();
											// Only chain starts are multiplied and raise the
											// combo. For example, an Excellent Normal start scores
											// 100 × 2 × 1 = 200, while a linked middle scores 100
											// + 100 = 200 unmultiplied.
											baseScore = baseScore * m_ExScoreRate * m_ComboCoef;
										}
									} else if (shotJudge == NoteJudgeRank.Good) {
										//始点ならスコア計算
										if (m_MusicalScore[i].slideFromIndex == -1) {
											IncCombo();
											baseScore *= m_ComboCoef;
										}
									}
									if (m_bFeverFlg) {
										baseScore = (int)(baseScore * m_FeverCoefficient);
									}
									AddScore(baseScore);
									if (IsShotResultScore == false) {
										//result演出
										SetResultText(false,shotJudge,baseScore);//リザルト演出出す
									}
									AddJudgeCount(shotJudge);
									PlayEffect(i,shotJudge,false);
									PlaySE(i,shotJudge,false);
									// Ties the note to this finger so the held branch handles it
									// from the next note pass on.
									m_MusicalScore[i].bTouch = true;
									m_TouchCalcInfoTbl[touchIndex].nowCalcNoteIndex = i;
								
								}
							}
						}
					}
					//判定が行われている場合は、処理を抜ける
					if(m_MusicalScore[i].bJudged == true || m_MusicalScore[i].bJudgeDisable == true) {
						// Stops testing other fingers once this note is settled, so one note
						// cannot be judged twice.
						break;
					}
				}
			}
			//Miss判定(判定対象のノートが判定されないまま判定ラインを過ぎた場合)
			if (m_MusicalScore[i].bTouch == false && m_MusicalScore[i].bJudgeDisable == false && m_LaneInputData[m_MusicalScore[i].lane].nowCalcNoteIndex == i) {
				// An untouched note that kept its lane claim past time + the Good window is a
				// miss, and the whole chain is disabled.
				if (nowTime > m_MusicalScore[i].time + m_GoodTimeAreaBottom) {
					//判定が遅れた場合
					SetJudgeDisable(i);//追加したプロパティをtrueに
					ResetCombo();
					//Missの演出(コンボリセットMissのエフェクトと判定)
					SetJudgeLabel(m_missText);
					AddJudgeCount(NoteJudgeRank.NoJudge);
					LifeDecrease();
				}
			}


			//ノートとHoldLineの表示処理
			if (nowTime + m_DrawStartTiming >= m_MusicalScore[i].time &&
				nowTime - m_DrawEndTiming <= m_MusicalScore[i].time + m_MusicalScore[i].length + m_GoodTimeAreaBottom &&
				m_MusicalScore[i].bJudged == false) {
				//イベント用構造体に持たせるために、座標を算出

				if (useIndexUpdateFlg == false) {
					// The first note still in the draw window becomes next frame's starting index;
					// notes before it are no longer scanned.
					startNoteCheckIndex = i;
					useIndexUpdateFlg = true;
				}

				float xpos = m_NoteEmitPosXByLane[m_MusicalScore[i].lane];
				//m_NowPlayTime+m_DrawStartTimingだと再生時間がnoteのタイミングよりあとになってしまう
				float srcTimingTime = nowTime + m_DrawStartTiming;
				// Subtracting nowHoldTime keeps a held head at the judge line. For example, with
				// start 4 and end 1, the fraction stays at 0.8 while held.
				float ypos = m_NoteEmitStartPos.y - (m_DrawEndDelay * m_TimeScalePerSecond * ((srcTimingTime - m_MusicalScore[i].nowHoldTime - m_MusicalScore[i].time) / (m_DrawStartTiming + m_DrawEndTiming)));
				// srcTimingY is the note's unheld position, used for a Shot's slide bar.
				float srcTimingY = m_NoteEmitStartPos.y - (m_DrawEndDelay * m_TimeScalePerSecond * ((srcTimingTime - m_MusicalScore[i].time) / (m_DrawStartTiming + m_DrawEndTiming)));
				float zpos = m_NoteEmitStartPos.z;
				Vector3 calcPos1 = new Vector3(xpos,ypos,zpos);
				Vector3 calcPos2 = new Vector3();
				float calcScaleX = 0.0f;
				Vector3 calcPos3 = new Vector3();
				float calcScaleXShot = 0.0f;
				Vector3 calcPos4 = new Vector3();
				// The horizontal bar's x scale is half the lane span and its centre lies halfway
				// toward the target lane. For example, lanes 0 to 2 with interval 2 give scale 2,
				// centred 2 units right.
				if (m_MusicalScore[i].type == ScoreNoteType.Shot && m_MusicalScore[i].slideToIndex != -1) {
				 	float slideLaneLineNum = 0.0f;
					int slideLaneNum = 0;
					slideLaneNum = m_MusicalScore[i].lane - m_MusicalScore[m_MusicalScore[i].slideToIndex].lane;
					int realSlideLaneNum = Math.Abs(slideLaneNum);
					slideLaneLineNum = slideLaneNum < 0 ? 1:-1;
					calcScaleXShot = m_LaneLineInterval/2.0f*realSlideLaneNum;
					xpos = calcPos1.x + (calcScaleXShot * slideLaneLineNum);
					ypos = srcTimingY;
					zpos = calcPos1.z;
					calcPos3 = new Vector3(xpos,ypos,zpos);
				} else if (m_MusicalScore[i].type == ScoreNoteType.Normal || m_MusicalScore[i].type == ScoreNoteType.Wave) {
					if (m_MusicalScore[i].slideToIndex != -1) {
						// slideLastHoldY is the y of the hold's end. Once the hold time passes the
						// length, the head snaps there.
						float slideLastHoldY = m_NoteEmitStartPos.y - (m_DrawEndDelay * m_TimeScalePerSecond * ((srcTimingTime - (m_MusicalScore[i].time+m_MusicalScore[i].length)) / (m_DrawStartTiming + m_DrawEndTiming)));
						if(m_MusicalScore[i].nowHoldTime > m_MusicalScore[i].length) {
							calcPos1.y = slideLastHoldY;
						}

						float slideLaneLineNum = 0.0f;
						int slideLaneNum = 0;
						slideLaneNum = m_MusicalScore[i].lane - m_MusicalScore[m_MusicalScore[i].slideToIndex].lane;
						int realSlideLaneNum = Math.Abs(slideLaneNum);
						slideLaneLineNum = slideLaneNum < 0 ? 1:-1;
						calcScaleXShot = m_LaneLineInterval/2.0f * realSlideLaneNum;
						xpos = calcPos1.x + (calcScaleXShot * slideLaneLineNum);
						ypos = slideLastHoldY;
						zpos = calcPos1.z;
						calcPos3 = new Vector3(xpos,ypos,zpos);

						xpos = calcPos1.x;
						zpos = calcPos1.z;
						ypos = slideLastHoldY;
						calcPos2 = new Vector3(xpos,ypos,zpos);

						ypos = (slideLastHoldY + calcPos1.y) / 2.0f;
						calcPos4 = new Vector3(xpos,ypos,zpos);
						// The vertical bar is rotated 90° about z, so its x scale stretches along
						// y; half the end-to-head distance is used and the bar is centred at their
						// midpoint.
						calcScaleX = (slideLastHoldY - calcPos1.y) / 2.0f;
					} else {
						float slideLastHoldY = m_NoteEmitStartPos.y - (m_DrawEndDelay * m_TimeScalePerSecond * ((srcTimingTime - (m_MusicalScore[i].time+m_MusicalScore[i].length)) / (m_DrawStartTiming + m_DrawEndTiming)));
						if(m_MusicalScore[i].nowHoldTime > m_MusicalScore[i].length) {
							calcPos1.y = slideLastHoldY;
						}
						xpos = calcPos1.x;
						zpos = calcPos1.z;
						ypos = slideLastHoldY;
						calcPos2 = new Vector3(xpos,ypos,zpos);

						ypos = (slideLastHoldY + calcPos1.y) / 2.0f;
						calcPos4 = new Vector3(xpos,ypos,zpos);
						calcScaleX = (slideLastHoldY - calcPos1.y) / 2.0f;
					}
				}
				Vector3 flickPos = new Vector3();
				float flickRot = 0.0f;
				// The flick arrow is offset by the type's cursor distance in the flick direction
				// and sits at the head for Shots and at the hold end otherwise.
				if (m_MusicalScore[i].flickWay != 0) {
					float flickCalc = 0.0f;
					switch (m_MusicalScore[i].type) {
						case ScoreNoteType.Shot:
							flickCalc = m_FlickCursorPos_Shot;
							ypos = calcPos1.y;
							break;
						case ScoreNoteType.Normal:
							flickCalc = m_FlickCursorPos_Slide;
							ypos = calcPos2.y;
							break;
						case ScoreNoteType.Wave:
							flickCalc = m_FlickCursorPos_Wave;
							ypos = calcPos2.y;
							break;
					}
					xpos = calcPos1.x + flickCalc * m_MusicalScore[i].flickWay;
					zpos = calcPos1.z;
					flickPos = new Vector3(xpos,ypos,zpos);
					// Left arrows are turned -180° about y, and right arrows keep 0°.
					flickRot = m_MusicalScore[i].flickWay == -1 ? m_MusicalScore[i].flickWay * 180 : 0;
				}
				// Existing objects are moved each frame. After a miss, each part is swapped once
				// for its _Disable model by NoteObjectCacheDequeue, which returns the old object
				// to its pool.
				if (m_MusicalScore[i].useGameObjects[NoteObjectType.Main] != null) {
					//存在している場合
					//--以下情報をDisable時に更新する
					if (m_MusicalScore[i].useGameObjects[NoteObjectType.Main].activeSelf == true) {
						if (m_MusicalScore[i].slideFromIndex != -1) {
							if (m_MusicalScore[i].bJudgeDisable == true && m_MusicalScore[i].bDisableObjectChange == false) {
								NoteObjectCacheDequeue(i,NoteObjectType.Main,NoteModel_SlideConnector_Disable,calcPos1,Quaternion.identity, NoteModel_SlideConnector_Disable.transform.localScale);
							}
						}

						//仮でタッチしたらオブジェクト非アクティブにしている。
						if (m_MusicalScore[i].bTouch == true) {
							// A pressed head is hidden while its bars and connector keep being
							// drawn.
							m_MusicalScore[i].useGameObjects[NoteObjectType.Main].SetActive(false);
						}
					}
					m_MusicalScore[i].useGameObjects[NoteObjectType.Main].transform.position = calcPos1;

					if (m_MusicalScore[i].useGameObjects[NoteObjectType.FlickMark] != null) {
						m_MusicalScore[i].useGameObjects[NoteObjectType.FlickMark].transform.position = flickPos;
						if (m_MusicalScore[i].bJudgeDisable == true && m_MusicalScore[i].bDisableObjectChange == false) {
							NoteObjectCacheDequeue(i,NoteObjectType.FlickMark,NoteModel_FlickMark_Disable,flickPos,Quaternion.Euler(new Vector3(0.0f,flickRot,0.0f)),NoteModel_FlickMark_Disable.transform.localScale);
						}
					}
					if (m_MusicalScore[i].useGameObjects[NoteObjectType.VerticalSlide] != null) {
						if (m_MusicalScore[i].bJudgeDisable == true && m_MusicalScore[i].bDisableObjectChange == false) {
							switch (m_MusicalScore[i].type) {
								case ScoreNoteType.Normal:
									NoteObjectCacheDequeue(i,NoteObjectType.VerticalSlide,NoteModel_SlideBar_Disable,calcPos1,Quaternion.Euler(new Vector3(0.0f,0.0f,90.0f)),NoteModel_SlideBar_Disable.transform.localScale);
									break;
								case ScoreNoteType.Wave:
									NoteObjectCacheDequeue(i,NoteObjectType.VerticalSlide,NoteModel_WaveBar_Disable,calcPos1,Quaternion.Euler(new Vector3(0.0f,0.0f,90.0f)),NoteModel_WaveBar_Disable.transform.localScale);
									break;
							}
						}
						GameObject verticalObj = m_MusicalScore[i].useGameObjects[NoteObjectType.VerticalSlide];
						Vector3 scale2 = verticalObj.transform.localScale;
						verticalObj.transform.localScale = new Vector3(calcScaleX,scale2.y,scale2.z);
						m_MusicalScore[i].useGameObjects[NoteObjectType.VerticalSlide].transform.position = calcPos4;
					}
					if (m_MusicalScore[i].useGameObjects[NoteObjectType.HorizontalSlide] != null) {
						if (m_MusicalScore[i].bJudgeDisable == true && m_MusicalScore[i].bDisableObjectChange == false) {
							switch (m_MusicalScore[i].type) {
								case ScoreNoteType.Normal:
									NoteObjectCacheDequeue(i,NoteObjectType.HorizontalSlide,NoteModel_SlideBar_Disable,calcPos1,Quaternion.identity,NoteModel_SlideBar_Disable.transform.localScale);
									break;
								case ScoreNoteType.Wave:
									NoteObjectCacheDequeue(i,NoteObjectType.HorizontalSlide,NoteModel_WaveBar_Disable,calcPos1,Quaternion.identity,NoteModel_WaveBar_Disable.transform.localScale);
									break;
							}
						}
						GameObject horizontalObj = m_MusicalScore[i].useGameObjects[NoteObjectType.HorizontalSlide];
						Vector3 scale1 = horizontalObj.transform.localScale;
						horizontalObj.transform.localScale = new Vector3(calcScaleXShot,scale1.y,scale1.z);
						m_MusicalScore[i].useGameObjects[NoteObjectType.HorizontalSlide].transform.position = calcPos3;
					}
					if (m_MusicalScore[i].useGameObjects[NoteObjectType.Connector] != null) {
						if (m_MusicalScore[i].bJudgeDisable == true && m_MusicalScore[i].bDisableObjectChange == false) {
							if (m_MusicalScore[i].slideToIndex != -1) {
								NoteObjectCacheDequeue(i,NoteObjectType.Connector,NoteModel_SlideConnector_Disable,calcPos1,Quaternion.identity, NoteModel_SlideConnector_Disable.transform.localScale);
							} else {
								switch (m_MusicalScore[i].type) {
									case ScoreNoteType.Normal:
										NoteObjectCacheDequeue(i,NoteObjectType.Connector,NoteModel_SlideEnd_Disable,calcPos1,Quaternion.identity,NoteModel_SlideEnd_Disable.transform.localScale);
										break;
									case ScoreNoteType.Wave:
										NoteObjectCacheDequeue(i,NoteObjectType.Connector,NoteModel_WaveEnd_Disable,calcPos1,Quaternion.identity,NoteModel_WaveEnd_Disable.transform.localScale);
										break;
								}
							}
						}
						m_MusicalScore[i].useGameObjects[NoteObjectType.Connector].transform.position = calcPos2;
					}
					// Marks the disabled swap done so later frames only move the parts.
					if (m_MusicalScore[i].bJudgeDisable == true) {
						m_MusicalScore[i].bDisableObjectChange = true;
					}
				}	else {
					//存在していない場合
					//--以下情報をプールから取得(新規作成)し、インスタンス登録
					if (m_MusicalScore[i].slideFromIndex != -1) {
						// First frame in the window: builds the parts from pools. The head model
						// depends on chain position, type and flick, and bars and connector are
						// added for slides and holds.
						if (m_MusicalScore[i].slideToIndex != -1) {
							NoteObjectCacheDequeue(i,NoteObjectType.Main,NoteModel_SlideConnector,calcPos1,Quaternion.identity,NoteModel_SlideConnector.transform.localScale);
						} else {
							switch (m_MusicalScore[i].type) {
								case ScoreNoteType.Shot:
									NoteObjectCacheDequeue(i,NoteObjectType.Main,NoteModel_SlideEnd,calcPos1,Quaternion.identity,NoteModel_SlideEnd.transform.localScale);
								break;
								case ScoreNoteType.Normal:
									NoteObjectCacheDequeue(i,NoteObjectType.Main,NoteModel_SlideConnector,calcPos1,Quaternion.identity,NoteModel_SlideConnector.transform.localScale);
								break;
								case ScoreNoteType.Wave:
									NoteObjectCacheDequeue(i,NoteObjectType.Main,NoteModel_SlideConnector,calcPos1,Quaternion.identity,NoteModel_SlideConnector.transform.localScale);
								break;
							}
						}
					} else {
						switch (m_MusicalScore[i].type) {
							case ScoreNoteType.Shot:
								if (m_MusicalScore[i].flickWay == 0) {
									if (m_MusicalScore[i].slideToIndex != -1) {
										NoteObjectCacheDequeue(i,NoteObjectType.Main,NoteModel_Slide,calcPos1,Quaternion.identity,NoteModel_Slide.transform.localScale);
									} else {
										NoteObjectCacheDequeue(i,NoteObjectType.Main,NoteModel_Shot,calcPos1,Quaternion.identity,NoteModel_Shot.transform.localScale);
									}
								} else {
									NoteObjectCacheDequeue(i,NoteObjectType.Main,NoteModel_Flick,calcPos1,Quaternion.identity, NoteModel_Flick.transform.localScale);
								}
							break;
							case ScoreNoteType.Normal:
								NoteObjectCacheDequeue(i,NoteObjectType.Main,NoteModel_Slide,calcPos1,Quaternion.identity,NoteModel_Slide.transform.localScale);
							break;
							case ScoreNoteType.Wave:
								NoteObjectCacheDequeue(i,NoteObjectType.Main,NoteModel_Wave,calcPos1,Quaternion.identity,NoteModel_Wave.transform.localScale);
							break;
						}
					}
					if (m_MusicalScore[i].flickWay != 0) {
						NoteObjectCacheDequeue(i,NoteObjectType.FlickMark,NoteModel_FlickMark,flickPos,Quaternion.Euler(new Vector3(0.0f,flickRot,0.0f)),NoteModel_FlickMark.transform.localScale);
					}
					if(m_MusicalScore[i].type == ScoreNoteType.Shot && m_MusicalScore[i].slideToIndex != -1) {
						NoteObjectCacheDequeue(i,NoteObjectType.HorizontalSlide,NoteModel_SlideBar,calcPos3,Quaternion.identity, new Vector3(calcScaleXShot,NoteModel_SlideBar.transform.localScale.y,NoteModel_SlideBar.transform.localScale.z));
					} else if (m_MusicalScore[i].type == ScoreNoteType.Normal || m_MusicalScore[i].type == ScoreNoteType.Wave) {
						if (m_MusicalScore[i].slideToIndex != -1) {
							GameObject useModel = null;
							switch (m_MusicalScore[i].type) {
								case ScoreNoteType.Wave:
									useModel = NoteModel_WaveBar;
									break;
								case ScoreNoteType.Normal:
									useModel = NoteModel_SlideBar;
									break;
							}
							NoteObjectCacheDequeue(i,NoteObjectType.VerticalSlide,useModel,calcPos4,Quaternion.Euler(new Vector3(0.0f,0.0f,90.0f)), new Vector3(calcScaleX,useModel.transform.localScale.y,useModel.transform.localScale.z));
							NoteObjectCacheDequeue(i,NoteObjectType.Connector,NoteModel_SlideConnector,calcPos2,Quaternion.identity, NoteModel_SlideConnector.transform.localScale);
							NoteObjectCacheDequeue(i,NoteObjectType.HorizontalSlide,NoteModel_SlideBar,calcPos3,Quaternion.identity, new Vector3(calcScaleXShot,NoteModel_SlideBar.transform.localScale.y,NoteModel_SlideBar.transform.localScale.z));
						} else {
							GameObject useModel = null;
							GameObject connObj = null;
							switch (m_MusicalScore[i].type) {
								case ScoreNoteType.Wave:
									useModel = NoteModel_WaveBar;
									connObj = NoteModel_WaveEnd;
									break;
								case ScoreNoteType.Normal:
									useModel = NoteModel_SlideBar;
									connObj = NoteModel_SlideEnd;
									break;
							}
							// A hold ending in a flick shows the flick model at its end instead of
							// the usual end cap.
							if (m_MusicalScore[i].flickWay != 0) {
								connObj = NoteModel_Flick;
							}
							NoteObjectCacheDequeue(i,NoteObjectType.VerticalSlide,useModel,calcPos4,Quaternion.Euler(new Vector3(0.0f,0.0f,90.0f)), new Vector3(calcScaleX,useModel.transform.localScale.y,useModel.transform.localScale.z));
							NoteObjectCacheDequeue(i,NoteObjectType.Connector,connObj,calcPos2,Quaternion.identity, connObj.transform.localScale);
						}
					}
				}
			} else if (m_MusicalScore[i].bJudgeDisable == true || m_MusicalScore[i].bJudged == true) {
				//判定が終わった奴キャッシュに入れる処理
				if(m_MusicalScore[i].useGameObjects[NoteObjectType.Main] != null) {
					// Once outside the window and settled, every part returns to its pool.
					NoteObjectCacheEnqueue(i);
				}
			}
		}
		// Saved for the next frame; if no note was in the window, the start index stays where it
		// was.
		m_StartNoteCheckIndex = startNoteCheckIndex;
	}

	/// <summary>
	/// ノートの判定ランクによる判定カウンタの加算
	/// </summary>
	/// <param name="rank"></param>
	private void AddJudgeCount(NoteJudgeRank rank) {
		// NoJudge counts as a miss in the result totals.
		switch (rank) {
			case NoteJudgeRank.Excellent:
				m_ExcellentCount++;
				break;
			case NoteJudgeRank.Good:
				m_GoodCount++;
				break;
			case NoteJudgeRank.NoJudge:
				m_MissCount++;
				break;
		}
	}

	private void AddScore(int score) {
		m_NowScore += score;
		Debug.Log("NowScore:" + m_NowScore);
	}

	/// <summary>
	/// 判定結果のテキストとコンボの演出を表示する。
	/// </summary>
	private void SetResultText(bool release,NoteJudgeRank rank, int score) {

		// Shows a pooled judge text: a release bonus when `release` is true, otherwise Excellent
		// or Good with the score. New labels are parented under m_ResultCacheRoot.
		if (m_JudgeLabel != null) {
			LabelFadeOut useResultTxtCmpt = null;
			if (m_CacheResultText.Count > 0) {
				useResultTxtCmpt = m_CacheResultText.Dequeue().GetComponent<LabelFadeOut>();
			} else {
				GameObject newObj = Instantiate(m_JudgeLabel.gameObject) as GameObject;
				newObj.transform.parent = m_ResultCacheRoot.transform;
				newObj.transform.localScale = m_JudgeLabel.gameObject.transform.localScale;
				useResultTxtCmpt = newObj.GetComponent<LabelFadeOut>();
			}
			useResultTxtCmpt.gameObject.SetActive(true);
			if (release == true) {
				useResultTxtCmpt.SetText(m_relaseBonusText + score);
			} else {
				switch (rank) {
					case NoteJudgeRank.Excellent:
						useResultTxtCmpt.SetText(m_excellentText + score);
						break;
					case NoteJudgeRank.Good:
						useResultTxtCmpt.SetText(m_goodText + score);
						break;
				}
			}
			useResultTxtCmpt.BeginTween();
		}
		// The combo popup appears only for press results with a combo of 2 or more.
		if (m_ComboLabel != null && release == false) {
			switch (rank) {
				case NoteJudgeRank.Excellent:
				case NoteJudgeRank.Good:
					if (m_ComboCount >= 2) {
						ShowComboResult();
					}
				break;
			}
		}
	}

	/// <summary>
	/// Reuses a pooled combo label if one is queued, otherwise clones m_ComboLabel under
	/// m_ComboCacheRoot.
	/// </summary>
	private void ShowComboResult() {
		LabelFadeOut useComboTxtCmpt = null;
		if (m_CacheComboText.Count > 0) {
			useComboTxtCmpt = m_CacheComboText.Dequeue().GetComponent<LabelFadeOut>();
		} else {
			GameObject newObj = Instantiate(m_ComboLabel.gameObject) as GameObject;
			newObj.transform.parent = m_ComboCacheRoot.transform;
			newObj.transform.localScale = m_ComboLabel.gameObject.transform.localScale;
			useComboTxtCmpt = newObj.GetComponent<LabelFadeOut>();
		}
		useComboTxtCmpt.SetText(m_comboText + m_ComboCount);
		useComboTxtCmpt.gameObject.SetActive(true);
		useComboTxtCmpt.BeginTween();
	}

	/// <summary>
	/// Puts the tweener's object back in the result-text pool so SetResultText can reuse it instead
	/// of cloning.
	/// </summary>
	void ResultTextEnQueue(UITweener tweener) {
		m_CacheResultText.Enqueue(tweener.gameObject);
	}
	void ComboTextEnQueue(UITweener tweener) {
		m_CacheComboText.Enqueue(tweener.gameObject);
	}


	/// <summary>
	/// Returns the first note later than `time`, or -1.
	/// </summary>
	private int GetFirstIndexByTime(float time) {
		for (int i = 0;i < m_MusicalScore.Length;i++) {
			if (m_MusicalScore[i].time > time) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Marks the note and every note linked before and after it as disabled, so a miss anywhere
	/// ends the whole slide.
	/// </summary>
	private void SetJudgeDisable(int index) {
		int disableIndex = index;
		m_MusicalScore[disableIndex].bJudgeDisable = true;
		while (m_MusicalScore[disableIndex].slideFromIndex != -1) {
			m_MusicalScore[m_MusicalScore[disableIndex].slideFromIndex].bJudgeDisable = true;
			disableIndex = m_MusicalScore[disableIndex].slideFromIndex;
		}
		disableIndex = index;
		while (m_MusicalScore[disableIndex].slideToIndex != -1) {
			m_MusicalScore[m_MusicalScore[disableIndex].slideToIndex].bJudgeDisable = true;
			disableIndex = m_MusicalScore[disableIndex].slideToIndex;
		}
	}

	/// <summary>
	/// Raises the combo up to m_MaxCombo, records the best, and refreshes the score coefficient.
	/// </summary>
	void IncCombo(){
		m_ComboCount++;
		if (m_ComboCount > m_MaxCombo)
		{
			m_ComboCount = m_MaxCombo;
		}
		if (m_BestComboCount < m_ComboCount)
		{
			m_BestComboCount = m_ComboCount;
		}
		m_ComboCoef = CalcComboCoefficient();
	}
	/// <summary>
	/// Bands: up to 20 gives 1, 21–40 gives 2, 41–60 gives 4, and above 60 gives 8, applied to the
	/// clamped count.
	/// </summary>
	private int CalcComboCoefficient() {
		if (m_ComboCount <= 20) {
			return 1;
		} else if (m_ComboCount <= 40) {
			return 2;
		} else if (m_ComboCount <= 60) {
			return 4;
		}
		return 8;
	}
	/// <summary>
	/// The coefficient is 0 until the next IncCombo.
	/// </summary>
	void ResetCombo(){
		m_ComboCount = 0;
		m_ComboCoef = 0;
	}

	void SetJudgeLabel(string text) {
		if (m_JudgeLabel != null) {
			m_JudgeLabel.gameObject.SetActive(true);
			m_JudgeLabel.SetText(text);
			m_JudgeLabel.BeginTween();
		}
	}

	/// <summary>
	/// Shows the plain combo count on the shared label when it is above 0.
	/// </summary>
	void SetComboLabel() {
		if (m_ComboLabel != null && m_ComboCount > 0) {
			m_ComboLabel.gameObject.SetActive(true);
			m_ComboLabel.SetText(m_ComboCount.ToString());
			m_ComboLabel.BeginTween();
		}
	}

	/// <summary>
	/// Chooses a press or release effect table by note type, flick and chain position. It plays the
	/// entry for the rank at the note's lane on the judge line and keeps the handle so StopEffect
	/// can end it.
	/// </summary>
	void PlayEffect(int index, NoteJudgeRank rank,bool release=false) {
		EffectManager eff = EffectManager.Instance;
		GameObject[] useTable = null;
		Vector3 pos = new Vector3();
		switch (m_MusicalScore[index].type) {
			case ScoreNoteType.Shot:
				if (release == false) {
					useTable = m_EffShot;
				} else {
					if (m_MusicalScore[index].flickWay == 1) {
						useTable = m_EffRightFlick;
					} else if (m_MusicalScore[index].flickWay == -1) {
						useTable = m_EffLeftFlick;
					} else if (m_MusicalScore[index].slideToIndex == -1) {
						useTable = m_EffSlideRelease;
					} else {
						useTable = m_EffSlideLC;
					}
				}
			break;
			case ScoreNoteType.Normal:
				if (release == false) {
					useTable = m_EffSlide;
				} else {
					if (m_MusicalScore[index].flickWay == 1) {
						useTable = m_EffRightFlick;
					} else if (m_MusicalScore[index].flickWay == -1) {
						useTable = m_EffLeftFlick;
					} else if (m_MusicalScore[index].slideToIndex == -1) {
						useTable = m_EffSlideRelease;
					} else {
						useTable = m_EffSlideLC;
					}
				}
			break;
			case ScoreNoteType.Wave:
				if (release == false) {
					useTable = m_EffWave;
				} else {
					if (m_MusicalScore[index].flickWay == 1) {
						useTable = m_EffRightFlick;
					} else if (m_MusicalScore[index].flickWay == -1) {
						useTable = m_EffLeftFlick;
					} else if (m_MusicalScore[index].slideToIndex == -1) {
						useTable = m_EffWaveRelease;
					} else {
						useTable = m_EffWaveLC;
					}
				}
			break;
		}

		if (rank == NoteJudgeRank.Excellent) {
			if (m_EffLaneExcellent != null) {
				eff.PlayEffect(m_EffLaneExcellent,new Vector3(m_NoteEmitPosXByLane[m_MusicalScore[index].lane],m_JudgeLineY,0), false, 1f);
			}
		}
		if(useTable != null && useTable.Length > 0) {
			pos = new Vector3(m_NoteEmitPosXByLane[m_MusicalScore[index].lane],m_JudgeLineY,0);
			// The rank is the table index, so tables need two entries for Good to play.
			m_MusicalScore[index].useXffectData = eff.PlayEffectFromOtherCamera(useTable[Convert.ToInt32(rank)],pos,m_NoteBilBoardCamera);
		}
	}
	void StopEffect(int index) {
		if (m_MusicalScore[index].useXffectData != null) {
			m_MusicalScore[index].useXffectData.DeActive();
		}
	}

	/// <summary>
	/// Fades the note's last sound over m_SEFadeOutDuration when its hold ends.
	/// </summary>
	void SoundFadeOut(int index) {
		SoundManager sound = SoundManager.Instance;
		sound.FadeOutStart(m_MusicalScore[index].useAudioSource, m_SEFadeOutDuration);
	}

	/// <summary>
	/// Picks the clip set by type, rank and release or flick. It plays a random clip on a source
	/// from SoundManager and keeps that source on the note for SoundFadeOut.
	/// </summary>
	void PlaySE(int index, NoteJudgeRank rank, bool release = false) {
		SoundManager sound = SoundManager.Instance;
		AudioSource source = null;
		int useID = 0;
		AudioClip[] useSEArray = null;
		switch (m_MusicalScore[index].type) {
			case ScoreNoteType.Shot:
				switch (rank) {
					case NoteJudgeRank.Excellent:
						if (m_MusicalScore[index].flickWay == 1) {
							useSEArray = m_AudsRightFlickExcellent;
						} else if (m_MusicalScore[index].flickWay == -1) {
							useSEArray = m_AudsLeftFlickExcellent;
						} else {
							useSEArray = m_AudsShotExcellent;
						}
						break;
					case NoteJudgeRank.Good:
						if (m_MusicalScore[index].flickWay == 1) {
							useSEArray = m_AudsRightFlickGood;
						} else if (m_MusicalScore[index].flickWay == -1) {
							useSEArray = m_AudsLeftFlickGood;
						} else {
							useSEArray = m_AudsShotGood;
						}
						break;
				}
				break;
			case ScoreNoteType.Normal:
				switch (rank) {
					case NoteJudgeRank.Excellent:
						if (release == false) {
							useSEArray = m_AudsSlideExcellent;
						} else {
							if (m_MusicalScore[index].flickWay == 1) {
								useSEArray = m_AudsRightFlickExcellent;
							} else if (m_MusicalScore[index].flickWay == -1) {
								useSEArray = m_AudsLeftFlickExcellent;
							} else {
								useSEArray = m_AudsReleaseExcelllent;
							}
						}
						break;
					case NoteJudgeRank.Good:
						if (release == false) {
							useSEArray = m_AudsSlideGood;
						} else {
							if (m_MusicalScore[index].flickWay == 1) {
								useSEArray = m_AudsRightFlickGood;
							} else if (m_MusicalScore[index].flickWay == -1) {
								useSEArray = m_AudsLeftFlickGood;
							} else {
								useSEArray = m_AudsReleaseGood;
							}
						}
						break;
				}
				break;
			case ScoreNoteType.Wave:
				switch (rank) {
					case NoteJudgeRank.Excellent:
						if (release == false) {
							useSEArray = m_AudsWaveExcellent;
						} else {
							if (m_MusicalScore[index].flickWay == 1) {
								useSEArray = m_AudsRightFlickExcellent;
							} else if (m_MusicalScore[index].flickWay == -1) {
								useSEArray = m_AudsLeftFlickExcellent;
							} else {
								useSEArray = m_AudsReleaseExcelllent;
							}
						}
						break;
					case NoteJudgeRank.Good:
						if (release == false) {
							useSEArray = m_AudsWaveGood;
						} else {
							if (m_MusicalScore[index].flickWay == 1) {
								useSEArray = m_AudsRightFlickGood;
							} else if (m_MusicalScore[index].flickWay == -1) {
								useSEArray = m_AudsLeftFlickGood;
							} else {
								useSEArray = m_AudsReleaseGood;
							}
						}
						break;
				}
				break;
		}
		if (useSEArray.Length == 0) {
			return;
		}
		// The int Range excludes the maximum, so every clip in the set can be picked.
		useID = UnityEngine.Random.Range(0,useSEArray.Length);
		source = sound.GetAudioSource(useSEArray[useID]);
		m_MusicalScore[index].useAudioSource = source;
		source.Play();
	}


	/// <summary>
	/// Puts a pooled or newly cloned instance of noteModel into the note's slot with the given
	/// transform and colour. Any object already in the slot goes back to its own pool.
	/// </summary>
	private bool NoteObjectCacheDequeue(int index, NoteObjectType objectType, GameObject noteModel, Vector3 position, Quaternion rotation, Vector3 scale) {
		// The indexer throws for a name never registered by SettingNoteCache, so every model used
		// here must be among those registered in Init.
		Queue<GameObject> cacheQueue = m_NoteObjectCacheDic[noteModel.name];
		if (cacheQueue == null) {
			return false;
		}
		GameObject generateObj;
		if (cacheQueue.Count == 0) {
			generateObj = Instantiate(noteModel) as GameObject;
			if (generateObj == null) {
				return false;
			}
			generateObj.name = noteModel.name;
			// New instances are renamed to the model name and parented to m_CacheRoot; billboards
			// are pointed at the note camera.
			generateObj.transform.parent = m_CacheRoot.transform;
			BilBoardMesh mesh = generateObj.GetComponent<BilBoardMesh>();
			if (mesh != null) {
				mesh.cameraToLookAt = m_NoteBilBoardCamera;
			}
		} else {
			generateObj = cacheQueue.Dequeue();
		}

		generateObj.transform.position = position;
		generateObj.transform.rotation = rotation;
		generateObj.transform.localScale = scale;
		
		// Colour comes from the normal or fever table by model name; models missing from the table
		// keep their colour.
		OneQuadMesh om = generateObj.GetComponent<OneQuadMesh>();
		if (om != null) {
			Color32 color;
			SortedList<string, Color32> colors = m_noteSetting.normalColors;
			if (m_bFeverFlg)
			{
				colors = m_noteSetting.feverColors;
			}
			if (colors.TryGetValue(noteModel.name, out color))
			{
				om.Color = color;
			}
		}
		generateObj.SetActive(true);

		if (m_MusicalScore[index].useGameObjects[objectType] == null) {
			//キャッシュに登録
			m_MusicalScore[index].useGameObjects[objectType] = generateObj;
		} else {
			//登録されていた既存のキャッシュを解放する
			GameObject removeObj = m_MusicalScore[index].useGameObjects[objectType];
			m_MusicalScore[index].useGameObjects[objectType] = null;
			removeObj.SetActive(false);
			m_NoteObjectCacheDic[removeObj.name].Enqueue(removeObj);
			//キャッシュに登録
			m_MusicalScore[index].useGameObjects[objectType] = generateObj;
		}

		return true;
	}

	/// <summary>
	/// Returns every part of a note to its pool by name and clears the slots and the sound
	/// reference.
	/// </summary>
	private bool NoteObjectCacheEnqueue(int index) {
		for (int i = 0;i < m_NoteObjectTypeArray.Length;i++) {
			if (m_MusicalScore[index].useGameObjects.ContainsKey(m_NoteObjectTypeArray[i])) {
				GameObject cacheObj = m_MusicalScore[index].useGameObjects[m_NoteObjectTypeArray[i]];
				m_MusicalScore[index].useGameObjects[m_NoteObjectTypeArray[i]] = null;
				if (cacheObj != null) {
					cacheObj.SetActive(false);
					m_NoteObjectCacheDic[cacheObj.name].Enqueue(cacheObj);
				}
			}
		}
		m_MusicalScore[index].useAudioSource = null;
		return true;
	}

	/// <summary>
	/// Recolours every live note part for normal or fever. The struct copies share each note's
	/// dictionary, so the real objects are reached.
	/// </summary>
	private void UpdateNoteColor(bool isFever)
	{
		foreach (MusicalScore score in m_MusicalScore)
		{
			for (int i = 0; i < m_NoteObjectTypeArray.Length; i++)
			{
				if (score.useGameObjects.ContainsKey(m_NoteObjectTypeArray[i]))
				{
					GameObject noteObject = score.useGameObjects[m_NoteObjectTypeArray[i]];
					if (noteObject != null) {
						OneQuadMesh om = noteObject.GetComponent<OneQuadMesh>();
						if (om != null)
						{
							Color32 color;
							SortedList<string, Color32> colors = m_noteSetting.normalColors;
							if (isFever)
							{
								colors = m_noteSetting.feverColors;
							}
							if (colors.TryGetValue(noteObject.name, out color))
							{
								om.Color = color;
							}
						}
					}
				}

			}
		}
	}
	/// <summary>
	/// Recolours lane and touch-area sprites with the "Lane" and "TouchArea" entries, if present.
	/// </summary>
	private void UpdateLaneColor(bool isFever)
	{
		SortedList<string, Color32> colors = m_noteSetting.normalColors;
		if (isFever)
		{
			colors = m_noteSetting.feverColors;
		}
		Color32 color;
		if (m_lanes != null && colors.TryGetValue("Lane", out color))
		{
			foreach (UISprite sp in m_lanes)
			{
				sp.color = color;
			}
		}
		if (m_touchAreas != null && colors.TryGetValue("TouchArea", out color))
		{
			foreach (UISprite sp in m_touchAreas)
			{
				sp.color = color;
			}
		}
	}

	/// <summary>
	/// Going to the background pauses the game, but only during the Update phase (see
	/// OnButtonPause).
	/// </summary>
	void OnApplicationPause() {
		OnButtonPause();
	} 

	//入力されたタッチの情報をクリアして次のフレームからの計算でもう一度登録されるまでポチポチしないようにする
	private void ResetTouchInfo() {
		// Clears frame touches; ids of -1 are what UpdateTouch treats as unmatched.
		m_TouchInfoActiveNum = 0;
		for (int i = 0;i < m_TouchData.Length;i++) {
			m_TouchData[i].id = -1;
		}
	}

	//入力されたタッチをキャッシュに保持
	private bool SetTouchInfo(int touchID,Vector2 position) {
		// Returns false and drops the touch when all m_MaxTouch entries are used.
		if (m_TouchInfoActiveNum + 1 > m_TouchData.Length) {
			return false;
		}
		m_TouchData[m_TouchInfoActiveNum].id = touchID;
		m_TouchData[m_TouchInfoActiveNum].position = position;
		m_TouchInfoActiveNum++;
		return true;
	}
	
	/// <summary>
	/// 引数で渡された時間でノートの最終判定をする。
	/// </summary>
	/// <param name="nowTime"></param>
	/// <param name="judgeTime"></param>
	/// <returns></returns>
	private NoteJudgeRank JudgeTiming(float nowTime,float judgeTime) {
		// Windows are open at both ends. With defaults and a target of 10, 10.05 is Excellent,
		// 10.15 (or exactly 10.1) is Good, and 10.25 is NoJudge.
		if (m_ExcellentTimeAreaTop + judgeTime > nowTime && nowTime > judgeTime - m_ExcellentTimeAreaBottom) {
			Debug.Log("Excellent");
			return NoteJudgeRank.Excellent;
		} else if (m_GoodTimeAreaTop + judgeTime > nowTime && nowTime > judgeTime - m_GoodTimeAreaBottom) {
			Debug.Log("GREAT");
			return NoteJudgeRank.Good;
		} else {
			return NoteJudgeRank.NoJudge;
		}
	}
	

	//UI制御用関数--------------------------------------------
	void OnButtonPause() {
		// Only a running game can pause. The slider is set from the current offset so the player
		// adjusts from where they are.
		if (m_GameState != GAMEPHASE.Update) {
			return;
		}
		m_GameState = GAMEPHASE.Pause;
		m_isNowPause = true;
		Debug.Log("Music Stop");
		m_SoundEzPlay.Pause(true);

		if (m_CalicrationSlider != null) {
			// Inverse of EventCalibrationSet. For example, an offset equal to the default gives
			// 0.5.
			m_CalicrationSlider.sliderValue = (((m_JudgeOffset - SetupMusicGameConfig.m_CalibrationDefault) / m_OffsetScale) + 0.5f);
			Debug.Log("NowCalib:" + m_JudgeOffset);
		}

		m_PauseWindowRoot.SetActive(true);
	}

	/// <summary>
	/// Starts the 3 s countdown that the Pause phase runs before resuming.
	/// </summary>
	void OnButtonResume() {
		m_CountDownNum = 3.0f;
		m_isNowPause = false;
		m_PauseWindowRoot.SetActive(false);
	}

	/// <summary>
	/// Saves the calibration to the config and to prefs, removes the config object and fades to
	/// item selection.
	/// </summary>
	void OnButtonRetry() {
		m_PauseWindowRoot.SetActive(false);
		fadeOut fadeOut = GameObject.Find("fadeout").GetComponent<fadeOut>();
		fadeOut.nextLevel = "ItemSelect";
		GameObject delete = GameObject.Find("SetupMusicalGameConfig");
		if (delete != null) {
			SetupMusicGameConfig cnfg = delete.GetComponent<SetupMusicGameConfig>();
			cnfg.m_Calibration = m_JudgeOffset;
		}
		PlayerPrefs.SetFloat("Calibration" , m_JudgeOffset);
		PlayerPrefs.Save();
		Destroy(delete);
		fadeOut.StartFadeOut();
	}

	/// <summary>
	/// The Abadon phase does the cleanup and the scene change on the next frame.
	/// </summary>
	void OnButtonHome() {
		m_GameState = GAMEPHASE.Abadon;
		m_PauseWindowRoot.SetActive(false);
	}

	/// <summary>
	/// Starts fever only while playing, not already in fever, with a full gauge. The effect is
	/// mirrored to the left anchor when pressed on the left gauge.
	/// </summary>
	void OnButtonFever(GameObject sender) {
		Debug.Log("OnButtonFever:GaugeCnt" + m_FeverGaugeCnt + ",scorenote:" + m_MusicalScoreNoteNum);
		if (m_GameState != GAMEPHASE.Update) {
			return;
		}
		if (m_bFeverFlg) {
			return;
		}
		// Rounding lets a count such as 9.9999 from adding 0.2 repeatedly count as full.
		if (Mathf.RoundToInt(m_FeverGaugeCnt) != GetMaxFeverGauge()) {
			return;
		}
		m_bFeverFlg = true;
		m_FeverRemainTime = m_FeverTime;
		m_FeverGaugeCnt = 0;
		if (m_EffFeverTouch != null && m_EffFeverTouch.Length > 0 && m_EffFeverTouch[0] != null) {
			EffectManager eff = EffectManager.Instance;
			Vector3 pos = m_EffFeverAnchorRight.transform.position;
			Debug.Log(sender.transform.parent.name);
			bool isFlip = false;
			if (sender.transform.parent.gameObject == m_feverGaugeLeft.gameObject) {
				pos = m_EffFeverAnchorLeft.transform.position;
				isFlip = true;
			}
			useXffectFeverTouch = eff.PlayEffect(m_EffFeverTouch[0],pos,isFlip, m_effectSizeRatio);
		}
		UpdateNoteColor(m_bFeverFlg);
		UpdateLaneColor(m_bFeverFlg);
	}

	private int GetMaxFeverGauge() {
		return 10;
	}

	/// <summary>
	/// Returns the fever time left as a fraction during fever, otherwise the fill fraction. For
	/// example, a count of 4 gives 0.4.
	/// </summary>
	public float GetFeverGauge() {
		float percent;
		if (m_bFeverFlg) {
			percent = m_FeverRemainTime / m_FeverTime;
		} else {
			percent = m_FeverGaugeCnt / GetMaxFeverGauge();
		}
		return percent;
	}

	/// <summary>
	/// Also true during fever, so the full-gauge effects keep running then.
	/// </summary>
	public bool IsFeverGaugeFull() {
		if (m_bFeverFlg) {
			return true;
		}
		if (m_FeverGaugeCnt / GetMaxFeverGauge() >= 1.0f) {
			return true;
		}
		return false;
	}

	private void LifeIncrease() {
		m_NowLife += m_IncreaseLife;
		if (m_NowLife > m_MaxLife) {
			m_NowLife = m_MaxLife;
		}
	}

	private void LifeDecrease() {
		m_NowLife -= m_DecreaseLife;
		if (m_NowLife < 0) {
			m_NowLife = 0;
		}
	}

	/// <summary>
	/// Fills only outside fever and below the maximum; the last step may pass 10 slightly.
	/// </summary>
	private void FeverCountUp() {
		if (m_bFeverFlg == false && m_FeverGaugeCnt < GetMaxFeverGauge()) {
			m_FeverGaugeCnt += m_FeverIncreaseCount;
		}
	}

	/// <summary>
	/// Places m_LaneNum + 1 boundary lines. For example, 3 lanes with interval 2 at x 0 give lines
	/// at -3, -1, 1 and 3.
	/// </summary>
	private void LaneLineSetup() {
		if (m_LaneModel == null) {
			return;
		}
		float allLaneLength = m_LaneNum * m_LaneLineInterval;
		float allLaneLeftPosX = allLaneLength / 2.0f;
		for (int i = 0;i < m_LaneNum+1;i++) {
			GameObject laneObj = Instantiate(m_LaneModel) as GameObject;
			if (laneObj != null) {
				laneObj.transform.parent = m_CacheRoot.transform;
				float ypos = m_LaneModel.transform.localPosition.y;
				laneObj.transform.position = new Vector3(m_NoteEmitStartPos.x - allLaneLeftPosX + (m_LaneLineInterval * i),ypos,m_NoteEmitStartPos.z);
				laneObj.transform.rotation = m_LaneModel.transform.localRotation;
				laneObj.transform.localScale = m_LaneModel.transform.localScale;
				laneObj.SetActive(true);
				m_LaneObjects.Add(laneObj);
			}
		}
		UpdateLaneColor(m_bFeverFlg);
	}

	/// <summary>
	/// Replaced by the config's colour setting in LoadConfig; used for all note and lane colours.
	/// </summary>
	private LaneNoteSetting m_noteSetting = new LaneNoteSetting();
	public float m_effectSizeRatio = 0.9f;

	/// <summary>
	/// Maps slider 0..1 to the default ±0.12 s. For example, 0.75 gives the default + 0.06.
	/// </summary>
	private void EventCalibrationSet(float stepValue) {
		m_JudgeOffset = ((stepValue - 0.5f) * m_OffsetScale) + SetupMusicGameConfig.m_CalibrationDefault;
		Debug.Log(m_JudgeOffset + "sec");
	}
}
