/*
 * Fills the result screen from the saved play data and works out a rank. The retry and home
 * handlers start a fade to the next scene and destroy the saved data objects, because those
 * objects would otherwise survive the scene load.
 */
using UnityEngine;

public class ResultUpdate : MonoBehaviour {
	public UILabel m_TotalScore;
	public UILabel m_ExcellentNum;
	public UILabel m_GoodNum;
	public UILabel m_MissNum;

	public UILabel m_Rank;

	MusicGameResultData m_ResultData;

	private int m_RankIdx;

	string[] m_ResultChar = {"S","A","B","C","D","E","F"};
	float[] m_ResultThreshold = {1,0.9f,0.89f,0.8f,0.79f,0.7f,0.69f,0.6f,0.59f,0.5f};

	// Use this for initialization
	void Start () {
		GameObject gameObj = GameObject.Find("MusicGameResultData");
		
		m_ResultData = gameObj.GetComponent<MusicGameResultData>();

		float judgedScore = m_ResultData.m_ExcellentCount;
		Debug.Log("ExcellentJudgeScore:"+judgedScore + "/" + m_ResultData.m_TotalJudgeNum);
		// Dividing by a total of 0 gives NaN or Infinity. With no excellents this ends at "E", and
		// with some it ends at "S".
		judgedScore /= m_ResultData.m_TotalJudgeNum;
		Debug.Log(judgedScore);
        
		m_TotalScore.text = m_ResultData.m_TotalScore.ToString();

		m_ExcellentNum.text = m_ResultData.m_ExcellentCount.ToString();
		m_GoodNum.text = m_ResultData.m_GoodCount.ToString();
		m_MissNum.text = m_ResultData.m_MissCount.ToString();

		if(!m_ResultData.m_GameOver){
			// Each step compares the score with the odd entries 0.9, 0.8, 0.7, 0.6 and 0.5 in
			// turn. For example, 45 of 60 excellents gives 0.75, which first passes at i = 4, so
			// the rank is 2, "B". Anything below 0.5 gets "E".
			for(int i = 0; i < m_ResultThreshold.Length; i += 2){
				if(judgedScore >= m_ResultThreshold[i + 1])
				{
					Debug.Log("OK");
					m_RankIdx = (i+1)/2;
					break;
				}
				else if(i + 2 >= m_ResultThreshold.Length)
				{
					Debug.Log("Last");
					m_RankIdx = (i+2)/2;
					break;
				}
			}
		}
		else
		{
			// "F" is given only on game over.
			m_RankIdx = m_ResultChar.Length-1;
		}

		m_Rank.text = m_ResultChar[m_RankIdx];
	}

	void OnRetry()
	{
		fadeOut fadeOutObj = GetComponent<fadeOut>();
		fadeOutObj.nextLevel = "PlayBeat";
		fadeOutObj.StartFadeOut();

		Destroy(m_ResultData.gameObject);
		m_ResultData = null;
	}

	void OnHome()
	{
		fadeOut fadeOutObj = GetComponent<fadeOut>();
		fadeOutObj.nextLevel = "MyPage";
		fadeOutObj.StartFadeOut();

		// This object is found by name and is destroyed only when going home; a retry keeps it.
		GameObject setupMusicObj = GameObject.Find("SetupMusicalGameConfig");
		Destroy(setupMusicObj);

		Destroy(m_ResultData.gameObject);
		m_ResultData = null;
	}
}
