/*
 * NGUI callbacks record the chosen song index, difficulty and note speed. OnPlay then creates the
 * SetupMusicalGameConfig prefab, fills its component with those choices, the saved Calibration
 * offset and the note and lane prefabs, and starts the fade-out. The fade-out's nextLevel decides
 * which scene loads afterwards, and OnMenu points it at MainMenu.
 */
using UnityEngine;

/// <summary>
/// Simple menu.
/// メニュー用スクリプト
/// fadeOut使ってます
/// </summary>
public class SimpleMenu : MonoBehaviour {
		public UISlider m_SliderObject;
		public UILabel m_SliderNumLabel;
		private int m_SelectMusic;
		/// <summary>
		/// Stays 0 until the slider reports a change.
		/// </summary>
		private float m_HiSpeed;
		/// <summary>
		/// Used as is when OnDifficultCheck never fires.
		/// </summary>
		private int Difficulty=2;
		/// <summary>
		/// Indexed by m_SelectMusic in OnPlay, so song button names must be 0 or 1.
		/// </summary>
		private string[] m_MusicNameList={
				"EXILE_PRIDE",
				"TellYourWorld"
		};
		public fadeOut fadeOut;
	
	private void OnMusicSelect(GameObject obj){
			// The button object's name is parsed as the song index; a non-numeric name throws
			// FormatException.
			m_SelectMusic = int.Parse(obj.name);

	}
	private void OnHiSpeedSliderChange(float stepValue){
			// Maps slider 0..1 onto speeds 8..64, rounded to a whole number; a value of 0.5 gives
			// 8 + 28 = 36.
			m_HiSpeed = 8f + stepValue * 56f;
			m_HiSpeed =  Mathf.Round(m_HiSpeed);
			m_SliderNumLabel.text = m_HiSpeed.ToString();
	}
		private void OnDifficultCheck(GameObject obj){
				Difficulty = int.Parse(obj.name);
		}
		
		private void OnPlay(){
				GameObject setupConfigObj = Instantiate(Resources.Load("Prefabs/MusicalGame/SetupMusicalGameConfig")) as GameObject;
				// Drops the "(Clone)" suffix that Instantiate appends.
				setupConfigObj.name="SetupMusicalGameConfig";
				
				SetupMusicGameConfig setupConfig = setupConfigObj.GetComponent<SetupMusicGameConfig>();
				setupConfig.m_MusicName = m_MusicNameList[m_SelectMusic];
		setupConfig.m_MusicalScoreLevel = Difficulty;
		setupConfig.m_HiSpeed = m_HiSpeed;
		// A stored Calibration value overrides the 0.2 default.
		if(PlayerPrefs.HasKey("Calibration"))
		{
			Debug.Log("Get");
			setupConfig.m_Calibration =  PlayerPrefs.GetFloat("Calibration");
			Debug.Log(setupConfig.m_Calibration.ToString());
		}
		else{
			setupConfig.m_Calibration = 0.2f;
		}
		setupConfig.m_NoteModel_Shot = Resources.Load("Prefabs/2DNoteTest/Note_Basic") as GameObject ;
		setupConfig.m_NoteModel_Slide = Resources.Load("Prefabs/2DNoteTest/Note_Slide_Start") as GameObject ;
		setupConfig.m_NoteModel_SlideBar = Resources.Load("Prefabs/2DNoteTest/Note_SlideBar") as GameObject ;
		// The disabled variants reuse the same prefabs as the enabled ones.
		setupConfig.m_NoteModel_SlideBar_Disable = Resources.Load("Prefabs/2DNoteTest/Note_SlideBar") as GameObject;
		setupConfig.m_NoteModel_SlideConnector = Resources.Load("Prefabs/2DNoteTest/Note_Connecter") as GameObject ;
		setupConfig.m_NoteModel_SlideConnector_Disable = Resources.Load("Prefabs/2DNoteTest/Note_Connecter") as GameObject ;
		setupConfig.m_NoteModel_SlideEnd = Resources.Load("Prefabs/2DNoteTest/Note_Slide_End") as GameObject ;
		setupConfig.m_NoteModel_SlideEnd_Disable = Resources.Load("Prefabs/2DNoteTest/Note_Slide_End") as GameObject ;
		setupConfig.m_NoteModel_Wave = Resources.Load("Prefabs/2DNoteTest/Note_Wave_Start") as GameObject;
		setupConfig.m_NoteModel_WaveBar = Resources.Load("Prefabs/2DNoteTest/Note_SlideWave") as GameObject ;
		setupConfig.m_NoteModel_WaveBar_Disable = Resources.Load("Prefabs/2DNoteTest/Note_SlideWave") as GameObject ;
		setupConfig.m_NoteModel_WaveEnd = Resources.Load("Prefabs/2DNoteTest/Note_WaveEnd") as GameObject ;
		setupConfig.m_NoteModel_WaveEnd_Disable = Resources.Load("Prefabs/2DNoteTest/Note_WaveEnd") as GameObject ;
		setupConfig.m_NoteModel_Flick = Resources.Load("Prefabs/2DNoteTest/Note_Flick") as GameObject ;
		setupConfig.m_NoteModel_FlickMark = Resources.Load("Prefabs/2DNoteTest/Cursor_Flick") as GameObject ;
		setupConfig.m_LaneModel = Resources.Load("Prefabs/GM_Field/Field_LaneLine") as GameObject ;
				
				// No nextLevel is set here, so the scene loaded after the fade is whatever
				// fadeOut.nextLevel already holds.
				fadeOut.StartFadeOut();
	}
	private void OnMenu(){
		fadeOut.nextLevel = "MainMenu";
				fadeOut.StartFadeOut();
	}
}
