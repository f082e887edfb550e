using UnityEngine;

public class ShowRankingButton : MonoBehaviour {


	void OnClick () {
        Application.LoadLevel("RankingMusicList");
	}
}
