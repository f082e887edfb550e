/*
 * Shows one song's top ranking and the ranking around the player, switchable between daily, weekly
 * and monthly periods. The song comes either from the list scene, read in Start, or from
 * Initialize when opened by a push notification. Data loads as a chain of callbacks: card list,
 * then user info, then UpdateRanking, then the top ranking, then the player's nearby ranking only
 * if they have a score for the period. The UpdateUI coroutine renders whichever rankings are
 * non-null. It needs _cardList for card thumbnail versions and _userInfo for highlighting the
 * player's own row.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 曲別ランキングの詳細シーンを制御するコントローラー
/// </summary>
public class RankingMusicDetailController : SceneController
{
    public UIGrid topRankingItemHolder;
    public UIGrid userRankingItemHolder;
    public UIDraggableCamera topRankingDraggableCamera;
    public UIDraggableCamera userRankingDraggableCamera;
    public UILabel title;
    public GameObject backButton;

    /// <summary>
    /// Start positions captured in Start so every rebuild scrolls both lists back to where they
    /// began.
    /// </summary>
    private Vector3 topRankingDraggableCameraPosition;
    private Vector3 userRankingDraggableCameraPosition;

    private int _selectedMusicId;
    private string _selectedMusicTitle;
    private Ranking _topRanking;
    private Ranking _userRanking;
    /// <summary>
    /// Daily is shown first; the period handlers compare against this to skip redundant reloads.
    /// </summary>
    private Ranking.Period _selectedPeriod = Ranking.Period.Daily;
    /// <summary>
    /// Card lookup table used to get each ranked card's last_changed_time_thumb for thumbnail
    /// loading.
    /// </summary>
    private CardList _cardList;
    /// <summary>
    /// The player's info from the API response; its nickname picks which nearby row is highlighted.
    /// </summary>
    private UserInfo _userInfo;

    private void Start()
    {
        topRankingDraggableCameraPosition = topRankingDraggableCamera.transform.localPosition;
        userRankingDraggableCameraPosition = userRankingDraggableCamera.transform.localPosition;
        
        // 曲別ランキング一覧から開かれた場合
        GameObject go = GameObject.Find("RankingMusicList");
        // The list object only exists when this scene was added from the song list; otherwise the
        // song must come from Initialize.
        if (go != null)
        {
            // 自身のModalのCameraClearFlagをSolidColorに設定
            gameObject.GetComponent<ModalController>().SetClearFlag(CameraClearFlags.SolidColor);
            // 親階層のModalを無効にする
            go.GetComponent<ModalController>().SetDisabled();
            RankingMusicController controller = go.GetComponent<RankingMusicController>();
            _selectedMusicId = controller.SelectedMusicId;
            _selectedMusicTitle = controller.SelectedMusicTitle;
            // 自分のユーザー情報とカードの一覧を取得
            BeatAPI.Instance.GetCardList(GetCardListCallback, true);
        }
    }

    /// <summary>
    /// プッシュ通知からシーンが開かれたときの初期化処理。
    /// </summary>
    /// <param name="musicId">表示する楽曲ID</param>
    /// <param name="musicTitle">表示する楽曲タイトル</param>
    public void Initialize(int musicId, string musicTitle)
    {
        _selectedMusicId = musicId;
        _selectedMusicTitle = musicTitle;
        // Opened from a push notification there is no list scene underneath to return to, so the
        // back button is hidden.
        backButton.SetActive(false);

    }
    
    private void OnTransitionEnd(bool reverse)
    {
        if (reverse == false)
        {
            Debug.Log("RankingMusicDetailController.OnTransitionEnd()");
            // Forward transitions also start the load chain that Start begins when opened from the
            // list.
            BeatAPI.Instance.GetCardList(GetCardListCallback, true);
        }
    }

    private void GetCardListCallback(BeatAPIResponse response)
    {
        if (response.Success)
        {
            _cardList = (CardList)response;
            // User info is requested only after the card list arrives, so both _cardList and
            // _userInfo are set before any ranking is drawn.
            BeatAPI.Instance.GetUserInfo(GetUserInfoCallback, true);
        }
        else
        {
            BeatMessageBox.ShowError(response);
        }
    }

    private void GetUserInfoCallback(BeatAPIResponse response)
    {
        if (response.Success)
        {
            _userInfo = (UserInfo)response;
            UpdateRanking();
        }
        else
        {
            BeatMessageBox.ShowError(response);
        }
    }

    private void OnSortMonth()
    {
        // Tapping the already-selected period does nothing, avoiding a needless reload; the weekly
        // and daily handlers below work the same way.
        if (_selectedPeriod != Ranking.Period.Monthly)
        {
            _selectedPeriod = Ranking.Period.Monthly;
            UpdateRanking();
        }
    }

    private void OnSortWeek()
    {
        if (_selectedPeriod != Ranking.Period.Weekly)
        {
            _selectedPeriod = Ranking.Period.Weekly;
            UpdateRanking();
        }
    }

    private void OnSortToday()
    {
        if (_selectedPeriod != Ranking.Period.Daily)
        {
            _selectedPeriod = Ranking.Period.Daily;
            UpdateRanking();
        }
    }

    private void UpdateRanking()
    {
        // ランキング情報の初期化
        BeatUtil.RemoveChildren(topRankingItemHolder.gameObject);
        BeatUtil.RemoveChildren(userRankingItemHolder.gameObject);
        // Both rankings are cleared so UpdateUI never draws stale rows, for example a nearby
        // ranking from the previous period when the player has no score in the new one.
        _userRanking = _topRanking = null;

        NGUIExUILoading.Show();
        // トップランキングを取得
        BeatAPI.Instance.GetRanking(_selectedMusicId, _selectedPeriod, 0, 10, GetRankingTopCallback);
    }

    private void GetRankingTopCallback(BeatAPIResponse response)
    {
        if (response.Success)
        {
            _topRanking = (Ranking)response;
            
            // 自分のスコアが取得できていたら自分のランキングを取得にいく
            UserInfo userInfo = BeatCache.GetUserInfo();
            // The cached user info is used here rather than _userInfo; a null result means the
            // player has no record for this song, so only the top ranking is shown.
            UserInfo.MyMusic music = userInfo.GetMusic(_selectedMusicId);
            if (music != null)
            {
                int highScore = userInfo.GetHighScore(music.music_id, _selectedPeriod);
                // A high score of 0 means no score in the selected period, so the nearby ranking
                // is skipped and only the top list is rendered.
                if (highScore > 0)
                {
                    // The player's high score for the period is sent with this request.
                    BeatAPI.Instance.GetRanking(_selectedMusicId, _selectedPeriod, -5, 11, -1, highScore, GetRankingUserCallback, true);
                }
                else
                {
                    StartCoroutine(UpdateUI());
                }
            }
            else
            {
                StartCoroutine(UpdateUI());
            }
        }
        else
        {
            BeatMessageBox.ShowError(response);
        }
    }

    private void GetRankingUserCallback(BeatAPIResponse response)
    {
        if (response.Success)
        {
            _userRanking = (Ranking)response;
            // The nearby ranking is combined with the cached user info for this song and period
            // before it is rendered.
            _userRanking.Merge(BeatCache.GetUserInfo(), _selectedMusicId, _selectedPeriod);
            StartCoroutine(UpdateUI());
        }
        else
        {
            BeatMessageBox.ShowError(response);
        }
    }

    // 1フレーム遅延を入れないと、1番最初に表示されるものが最終フレームで正しく表示されない。
    private IEnumerator UpdateUI()
    {
        title.text = _selectedMusicTitle;
        // The cameras are pressed, returned to their start positions and hidden while rows are
        // rebuilt, then shown again at the end.
        topRankingDraggableCamera.Press(true);
        userRankingDraggableCamera.Press(true);
        topRankingDraggableCamera.transform.localPosition = topRankingDraggableCameraPosition;
        userRankingDraggableCamera.transform.localPosition = userRankingDraggableCameraPosition;
        topRankingDraggableCamera.gameObject.SetActive(false);
        userRankingDraggableCamera.gameObject.SetActive(false);

        yield return 0;

        // The same row prefab serves both lists; only the parent grid and the drag camera differ.
        Object prefab = Resources.Load("Prefabs/Ranking/Item(Ranking)");

        // トップランキングの作成
        if (_topRanking != null)
        {
            foreach (Ranking.RankingItem rankingItem in _topRanking.rankings)
            {
                GameObject go = Instantiate(prefab) as GameObject;
                go.transform.parent = topRankingItemHolder.transform;
                go.transform.localScale = new Vector3(1f, 1f, 1f);
                go.GetComponent<UIDragCamera>().draggableCamera = topRankingDraggableCamera;
                RankingItem uiItem = go.GetComponent<RankingItem>();
                uiItem.cardLevelLabel.text = rankingItem.card_level.ToString();
                uiItem.levelLabel.text = rankingItem.user_level.ToString();
                uiItem.nicknameLabel.text = rankingItem.nickname;
                uiItem.nicknameLabel.FitText();
                // The "#,0" format adds thousands separators and keeps at least one digit, so
                // 1234567 becomes "1,234,567" and 0 becomes "0".
                uiItem.rankLabel.text = string.Format("{0:#,0}", rankingItem.rank);
                uiItem.scoreLabel.text = string.Format("{0:#,0}", rankingItem.high_score);

                // A card ID of 0 loads no thumbnail; any other ID must be found in _cardList,
                // since its thumbnail version is read from the result.
                if (rankingItem.my_card_id != 0)
                {
                    CardList.CardInfo cardInfo = _cardList.Get(rankingItem.my_card_id);
                    BeatAssetBundleLoader.Instance.LoadCardImageThumb(
                        LoadCardImageBundleCallback,
                        rankingItem.my_card_id,
                        (int)cardInfo.last_changed_time_thumb,
                        go);
                }
            }
        }

        // 自分近接ランキングの作成
        if (_userRanking != null)
        {
            foreach (Ranking.RankingItem rankingItem in _userRanking.rankings)
            {
                GameObject go = Instantiate(prefab) as GameObject;
                go.transform.parent = userRankingItemHolder.transform;
                go.transform.localScale = new Vector3(1f, 1f, 1f);
                go.GetComponent<UIDragCamera>().draggableCamera = userRankingDraggableCamera;
                // The player's row is found by nickname equality with _userInfo, and only that
                // freshly created row gets the highlight colour.
                if (rankingItem.nickname == _userInfo.nickname) {
                    go.GetComponent<RankingItem>().SetLabelsColorOn();
                }
                RankingItem uiItem = go.GetComponent<RankingItem>();
                uiItem.cardLevelLabel.text = rankingItem.card_level.ToString();
                uiItem.levelLabel.text = rankingItem.user_level.ToString();
                uiItem.nicknameLabel.text = rankingItem.nickname;
                uiItem.nicknameLabel.FitText();
                uiItem.rankLabel.text = string.Format("{0:#,0}", rankingItem.rank);
                uiItem.scoreLabel.text = string.Format("{0:#,0}", rankingItem.high_score);

                if (rankingItem.my_card_id != 0)
                {
                    CardList.CardInfo cardInfo = _cardList.Get(rankingItem.my_card_id);
                    BeatAssetBundleLoader.Instance.LoadCardImageThumb(
                        LoadCardImageBundleCallback,
                        rankingItem.my_card_id,
                        (int)cardInfo.last_changed_time_thumb,
                        go);
                }
            }
        }
        
        // Setting repositionNow lets each grid lay out its new rows on its next update instead of
        // immediately.
        topRankingItemHolder.repositionNow = true;
        userRankingItemHolder.repositionNow = true;
        topRankingDraggableCamera.gameObject.SetActive(true);
        userRankingDraggableCamera.gameObject.SetActive(true);

        NGUIExUILoading.Close();
    }

    /// <summary>
    /// Rows destroyed by a period change compare equal to null, so thumbnails arriving afterwards
    /// are discarded.
    /// </summary>
    private void LoadCardImageBundleCallback(SAAssetBundleLoader.Result result)
    {
        // 期間の切り替えで消えた項目には設定しない
        if (result.data != null && (GameObject)result.obj != null)
        {
            ((GameObject)result.obj).GetComponent<RankingItem>().thumbnail.mainTexture =
                (Texture2D)result.data;
        }
    }
}
