/*
 * Lists every song so the player can pick one and open its ranking. On a forward transition the
 * song list is fetched, stored in _musicList and rendered by UpdateUI with the remembered sort
 * type. The three sort handlers re-render that stored list, so they rely on it having been loaded
 * first. Clicking a row stores the song's ID and title in the public properties and adds the
 * RankingDetail scene, whose controller reads them back from this component.
 */
using UnityEngine;

/// <summary>
/// 曲別ランキングのシーンを制御するコントローラー
/// </summary>
public class RankingMusicController : SceneController
{
    public UIGrid itemHolder;
    public UIDraggableCamera draggableCamera;

    /// <summary>
    /// 選択された楽曲のID
    /// </summary>
    public int SelectedMusicId { get; private set; }

    /// <summary>
    /// 選択された楽曲のタイトル
    /// </summary>
    public string SelectedMusicTitle { get; private set; }

    private MusicList _musicList;

    /// <summary>
    /// Remembered across rebuilds, so a list fetched again on a later transition keeps the player's
    /// last sort choice.
    /// </summary>
    private MusicList.SortType _selectedSortType = MusicList.SortType.ReleaseTime;

    private void OnTransitionEnd(bool reverse)
    {
        // Only a forward transition fetches the list; with reverse true the rows already built are
        // left as they are.
        if (reverse == false)
        {
            NGUIExUILoading.Show(true);
            // 楽曲一覧を取得
            BeatAPI.Instance.GetMusicList(GetMusicListCallback, false);
        }
    }

    private void GetMusicListCallback(BeatAPIResponse response)
    {
        if (response.Success)
        {
            _musicList = (MusicList)response;
            UpdateUI(_selectedSortType);
        }
        else
        {
            BeatMessageBox.ShowError(response);
        }
    }

    private void UpdateUI(MusicList.SortType sortType)
    {
        // ソート処理
        MusicList.MusicInfo[] musicList;
        if (sortType == MusicList.SortType.Alphabetic)
        {
            musicList = _musicList.SortByRuby(false);
        }
        else if (sortType == MusicList.SortType.ReleaseTime)
        {
            musicList = _musicList.SortByReleaseTime(true);
        }
        else
        {
            // Score ordering needs the cached user info to look up the player's own scores for
            // each song.
            musicList = _musicList.SortByUserScore(BeatCache.GetUserInfo(), true);
        }

        // 一覧を出力
        Object prefab = Resources.Load("Prefabs/Ranking/Item(RankingList)");
        // Old rows are removed before new ones are added, so each sort shows every song once
        // rather than appending a second copy.
        BeatUtil.RemoveChildren(itemHolder.gameObject);
        UserInfo userInfo = BeatCache.GetUserInfo();
        foreach (MusicList.MusicInfo music in musicList)
        {
            GameObject go = Instantiate(prefab) as GameObject;
            go.transform.parent = itemHolder.transform;
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.GetComponent<UIDragCamera>().draggableCamera = draggableCamera;
            // Routes the row's button message to this controller, where OnClickItem reads the
            // RankingListItem from the sender.
            go.GetComponent<UIButtonMessage>().target = gameObject;
            RankingListItem uiItem = go.GetComponent<RankingListItem>();
            // Period.None is passed here, while the detail scene asks for a high score per daily,
            // weekly or monthly period.
            uiItem.scoreLabel.text = userInfo.GetHighScore(music.music_id, Ranking.Period.None).ToString();
            uiItem.titleLabel.text = music.title;
            uiItem.MusicId = music.music_id;

            // The thumbnail loads asynchronously; go is handed back as result.obj so the callback
            // knows which row to fill.
            BeatAssetBundleLoader.Instance.LoadMusicImageThumb(
                LoadMusicImageBundleCallback,
                music.music_id,
                (int)music.last_changed_time_thumb,
                go);
        }

        // Called once after all rows are parented so the grid lays them out together.
        itemHolder.Reposition();

        _selectedSortType = sortType;

        NGUIExUILoading.Close(true);
    }

    /// <summary>
    /// A row removed by a later sort is destroyed, and the cast to GameObject then compares equal
    /// to null under Unity's destroyed-object check, so late thumbnails are dropped.
    /// </summary>
    private void LoadMusicImageBundleCallback(SAAssetBundleLoader.Result result)
    {
        // 並べ替えで消えた項目には設定しない
        if (result.data != null && (GameObject)result.obj != null)
        {
            ((GameObject)result.obj).GetComponent<RankingListItem>().thumbnail.mainTexture =
                (Texture2D)result.data;
        }
    }

    private void OnClickItem(GameObject sender)
    {
        RankingListItem item = sender.GetComponent<RankingListItem>();
        SelectedMusicId = item.MusicId;
        SelectedMusicTitle = item.titleLabel.text;

        // Loading additively keeps this scene alive; RankingMusicDetailController.Start finds the
        // object named RankingMusicList and copies SelectedMusicId and SelectedMusicTitle from its
        // RankingMusicController.
        Application.LoadLevelAdditive("RankingDetail");
    }

    private void OnSortScore()
    {
        UpdateUI(MusicList.SortType.UserScore);
    }

    private void OnSortAlphabetic()
    {
        UpdateUI(MusicList.SortType.Alphabetic);
    }

    private void OnSortReleaseTime()
    {
        UpdateUI(MusicList.SortType.ReleaseTime);
    }
}
