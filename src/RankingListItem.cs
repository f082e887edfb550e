/*
 * Holds the labels, thumbnail and music id for one ranking list row.
 */
using UnityEngine;

public class RankingListItem : MonoBehaviour {
    public UILabel titleLabel;
    public UILabel scoreLabel;
    public UITexture thumbnail;
    public int MusicId { get; set; }
}
