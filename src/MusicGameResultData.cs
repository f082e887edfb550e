/*
 * Holds one play's score and judgement counts, kept alive across scene loads for later scenes to
 * read.
 */
using UnityEngine;

public class MusicGameResultData : MonoBehaviour {
	public int m_TotalScore;
	public int m_ExcellentCount;
	public int m_GoodCount;
	public int m_MissCount;
	public int m_TotalJudgeNum;

	public bool m_GameOver;

	public int m_BestComboCount;

	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad(gameObject);
	}
}
