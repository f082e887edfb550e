/*
 * Opens the music ranking list modal when this object is clicked.
 */
using UnityEngine;

public class ShowRankingButton : MonoBehaviour {


	void OnClick () {
        ModalManager.Instance.ShowModal("RankingMusicList");
	}
}
