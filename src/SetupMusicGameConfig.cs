/*
 * Carries the chosen song's settings and assets across scene loads. These include the name,
 * difficulty level, speed, timing calibration, note and lane prefabs, the note setting, flags,
 * background and jacket images, the music clip and the score text.
 */
using UnityEngine;

public class SetupMusicGameConfig : MonoBehaviour
{
    /// <summary>
    /// A const can be used before its declaration, so the default is -0.2.
    /// </summary>
    public float m_Calibration = m_CalibrationDefault;
    public const float m_CalibrationDefault = -0.2f;

    public string m_MusicName;
    public int m_MusicalScoreLevel;
    public float m_HiSpeed;

    public GameObject m_NoteModel_Shot;
    public GameObject m_NoteModel_Slide;
    public GameObject m_NoteModel_SlideBar;
    public GameObject m_NoteModel_SlideBar_Disable;
    /// <summary>
    /// The _Disable prefabs sit next to the normal ones as a second look for the same note part.
    /// </summary>
    public GameObject m_NoteModel_SlideConnector;		// スライドの連結コネクタ
    public GameObject m_NoteModel_SlideConnector_Disable;
    public GameObject m_NoteModel_SlideEnd;
    public GameObject m_NoteModel_SlideEnd_Disable;
    public GameObject m_NoteModel_Wave;
    public GameObject m_NoteModel_WaveBar;
    public GameObject m_NoteModel_WaveBar_Disable;
    public GameObject m_NoteModel_WaveEnd;
    public GameObject m_NoteModel_WaveEnd_Disable;
    public GameObject m_NoteModel_Flick;
    public GameObject m_NoteModel_FlickMark;

    public GameObject m_LaneModel;

    public LaneNoteSetting m_noteSetting = new LaneNoteSetting();

    public bool m_useBoostFull;
    public bool m_useBonusPlus;
    public Texture2D[] m_bgImages;
    public Texture2D m_jacketImage;
    public AudioClip m_bgm;
    public TextAsset m_musicScore;
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
