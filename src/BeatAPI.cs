/*
 * Builds query-string URLs for the game server's endpoints and runs each request as a coroutine on
 * one persistent object. Every public call goes through Send<T>, which creates an empty response
 * of the expected type to act as a template. The coroutine then either takes a cached copy through
 * that template or downloads the URL with WWW and parses the body with CreateNew. On timeout,
 * network error or unparsable data, it marks the template itself as failed. The callback gets the
 * result in each of these cases, and when showLoading is true a loading indicator is shown before
 * the request and closed after it. Most calls send the session id kept in BeatPrefs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;

public class BeatAPI : MonoBehaviour
{
    /// <summary>
    /// Sent as the os parameter by every call that reports the platform, including purchases and
    /// push registration.
    /// </summary>
    public const int OSID = 2;

    private static BeatAPI mInstance;
    /// <summary>
    /// Returns an existing BeatAPI from the scene if there is one; otherwise it creates a new
    /// object that is kept across scene loads.
    /// </summary>
    public static BeatAPI Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(BeatAPI)) as BeatAPI;
                if (mInstance == null)
                {
                    GameObject singletonObject = new GameObject("_BeatAPI");
                    DontDestroyOnLoad(singletonObject);
                    mInstance = singletonObject.AddComponent<BeatAPI>();
                }
            }
            return mInstance;
        }
    }

    // APIを叩く関数
    private void Send<T>(string url, Callback callback, bool fromCache = false, int[] ids = null, bool showLoading = true) where T : BeatAPIResponse, new()
    {
        // The new T is only a template: the coroutine calls CreateNew or CreateFromCache on it to
        // get the real response, and hands back the template itself, carrying the error, when
        // those steps fail. The cached template starts as null, so fromCache alone decides whether
        // the cache is tried.
        var result = new T();
        T cachedResult = null;
        StartCoroutine(Send(result, cachedResult, url, callback, fromCache, ids, showLoading));
    }

    public void Retry(BeatAPIRetryInfo retryInfo)
    {
        // Repeats a timed-out request with the same URL, callback, ids and loading flag, but with
        // caching off. The timeout path always stores a null cached template, so the retry goes to
        // the network.
        StartCoroutine(Send(retryInfo.responseTemplete, retryInfo.cachedResponseTemplate, retryInfo.url, retryInfo.callback, false, retryInfo.ids, retryInfo.showLoading));
    }

    /// <summary>
    /// Keeps logs to the endpoint alone: "…/users/login?nickname=x" becomes "…/users/login". The
    /// session id, password and receipt values therefore never reach the log.
    /// </summary>
    private static string RemoveQuery(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return url;
        }

        var index = url.IndexOf('?');
        return (index >= 0) ? url.Substring(0, index) : url;
    }

    private IEnumerator Send(BeatAPIResponse response, BeatAPIResponse cachedResponse, string url, Callback callback, bool fromCache = false, int[] ids = null, bool showLoading = true)
    {
        if (showLoading)
        {
            NGUIExUILoading.Show(false);
        }

        if (ids != null)
        {
            // Sorting makes the cache key independent of id order, so {5, 2} and {2, 5} look up
            // the same entry. The caller's array is sorted in place.
            Array.Sort(ids);
        }

        // BeatConfig.NoCache overrides fromCache. A null result from CreateFromCache counts as a
        // miss and falls through to the download.
        if (fromCache && !BeatConfig.NoCache)
        {
            cachedResponse = response.CreateFromCache(BeatUtil.ToString<int>(ids, ','));
        }

        if (cachedResponse == null)
        {
            Debug.Log(RemoveQuery(url));
            WWW www = new WWW(url);
            float startTime = Time.time;
            float elapsedTime = 0;
            float progressBefore = 0.0f;
            var timeout = false;
            // Polls every 0.1 s until the download is done or has failed. The clock restarts
            // whenever progress changes, so ApiTimeout limits how long a download may stall, not
            // its total time. With a 10 s limit, a slow download that advances at least every 10 s
            // never times out.
            while (!www.isDone && www.error == null)
            {
                yield return new WaitForSeconds(0.1f);

                if (progressBefore != www.progress)
                {
                    startTime = Time.time;
                    progressBefore = www.progress;
                }

                elapsedTime = Time.time - startTime;
                if (elapsedTime >= BeatConfig.ApiTimeout)
                {
                    Debug.LogError("Server Timeout");
                    Debug.LogError(RemoveQuery(url));
                    www.Dispose();

                    var retryInfo = new BeatAPIRetryInfo(url, callback, ids, showLoading, response, cachedResponse);
                    // The template becomes the result, marked Recoverable and carrying retry info
                    // so the callback can call Retry. After break, the code skips parsing and goes
                    // on to close the loading indicator and call back.
                    response.SetResponseResult(false, Localization.instance.Get("server_timeout"), BeatErrorCode.ServerTimeout, BeatErrorHandleType.Recoverable, retryInfo);

                    timeout = true;
                    break;
                }
            }

            if (!timeout)
            {
                // When BeatConfig.ApiDebugWait is positive, every finished download waits that
                // many more seconds before it is read.
                if (BeatConfig.ApiDebugWait > 0)
                {
                    yield return new WaitForSeconds(BeatConfig.ApiDebugWait);
                }

                if (www.error == null)
                {
                    try
                    {
                        // CreateNew parses the body into a new object and evaluates its status. If
                        // it throws, the assignment is skipped and the template records the error
                        // instead.
                        response = response.CreateNew(www);
                    }
                    catch (JsonException es)
                    {
                            Debug.LogError(es.Message);
						    Debug.LogError(RemoveQuery(url));
						    Debug.LogError(www.text);
						    response.SetResponseResult(false, Localization.instance.Get("failed_to_get_data"), BeatErrorCode.InparsableResponse, BeatErrorHandleType.Fatal);
                    }
                    catch (MissingMethodException es)
                    {
						    Debug.LogError(es.Message);
						    Debug.LogError(www.text);
						    response.SetResponseResult(false, Localization.instance.Get("failed_to_get_data"), BeatErrorCode.NoParseMethod, BeatErrorHandleType.Fatal);
                    }
                }
                else
                {
                    // The polling loop also ends when WWW reports an error; the template is then
                    // marked as a Fatal ApiLoadError with the localized access-failure message.
                    response.ReadResponseResult(www);
                }

                // クリーンアップ
                www.Dispose();
            }

			www = null;

        }
        else
        {
            // A cache hit skips the network entirely and goes to the callback unchanged.
            response = cachedResponse;
        }

        if (showLoading)
        {
            NGUIExUILoading.Close(false);
        }

        // Reached on success, timeout, network error and the two caught parse errors alike, so
        // callers must check Success rather than expect no call on failure.
        if (callback != null) callback(response);
    }

    public delegate void Callback(BeatAPIResponse response);

    // Registration
    public void Login(string nickname, Callback callback, bool showLoading = true)
    {
        // Needs no session id. LoginResult.Create stores the returned sid in BeatPrefs only on
        // success, and later calls read it from there.
        var urlFormat = BeatConfig.ApiServer + "users/login?nickname={0}";
        var url = string.Format(urlFormat, WWW.EscapeURL(nickname));
        Send<LoginResult>(url, callback, false, null, showLoading);
    }

    public void GetLoginBonus(Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "users/login_bonus?sid={0}";
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId));
        Send<LoginBonus>(url, callback, false, null, showLoading);
    }

    public void GetPresent(int presentId, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "users/present?sid={0}&present_id={1}";
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), presentId);
        Send<GetPresentResult>(url, callback, false, null, showLoading);
    }

    public void Restore(string nickname, string password, Callback callback, bool showLoading = true)
    {
        var urlFormat = BeatConfig.ApiServer + "users/reissue?nickname={0}&password={1}";
        // Both strings are escaped, so characters such as & or spaces in a password cannot split
        // the query.
        var url = string.Format(urlFormat, WWW.EscapeURL(nickname), WWW.EscapeURL(password));
        Send<RestoreResult>(url, callback, false, null, showLoading);
    }

    public void GetUserInfo(Callback callback, bool fromCache = false, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "users/show?sid={0}&detail={1}";
        // The detail value is the only difference from GetSimpleUserInfo, which sends 0; both
        // parse into UserInfo.
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), WWW.EscapeURL("1"));
        Send<UserInfo>(url, callback, fromCache, null, showLoading);
    }

    public void GetSimpleUserInfo(Callback callback, bool fromCache = false, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "users/show?sid={0}&detail={1}";
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), WWW.EscapeURL("0"));
        Send<UserInfo>(url, callback, fromCache, null, showLoading);
    }

    public void Invite(string invitationId, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "users/invite?sid={0}&invitation_id={1}";
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), WWW.EscapeURL(invitationId));
        Send<InvitationResult>(url, callback, false, null, showLoading);
    }

    public void GetStamina(int reduceCount, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "users/stamina?sid={0}&reduce_count={1}";
        // Integer arguments such as reduceCount go in unescaped, since their text holds only
        // digits and a minus sign.
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), reduceCount);
        Send<Stamina>(url, callback, false, null, showLoading);
    }

    public void SendPlayResult(int musicId, string clearRank, string level, int speed, int score, bool bonusPlusUsed, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "musics/send_result?sid={0}&music_id={1}&clear_rank={2}&level={3}&speed={4}&score={5}&used_bonus_plus={6}";

        var plus = bonusPlusUsed ? 1 : 0;
        // clearRank and level are strings and are escaped; the numbers and the 1/0 bonus flag are
        // not.
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), musicId, WWW.EscapeURL(clearRank), WWW.EscapeURL(level), speed, score, plus);
        Send<PlayResult>(url, callback, false, null, showLoading);
    }

    public void LotsCard(int musicId, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "musics/lots_card?sid={0}&music_id={1}";
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), musicId);
        Send<LotsCardResult>(url, callback, false, null, showLoading);
    }

    public void BuyMusic(int musicId, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "musics/buy?sid={0}&music_id={1}";
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), musicId);
        Send<BuyMusicResult>(url, callback, false, null, showLoading);
    }

    public void BuyCoin(string receipt, string signature, int shopItemId, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "coins/buy?sid={0}&receipt={1}&os={2}&signature={3}&shop_item_id={4}";
        // Receipt and signature are escaped like every other string argument, and OSID is sent as
        // os alongside them.
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), WWW.EscapeURL(receipt), OSID, WWW.EscapeURL(signature), shopItemId);
        Send<BuyCoinResult>(url, callback, false, null, showLoading);
    }

    public void BuyShopItem(int shopItemId, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "shop_items/buy?sid={0}&shop_item_id={1}";
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), shopItemId);
        Send<BuyShopItemResult>(url, callback, false, null, showLoading);
    }

    public void EvolveCard(int baseCardId, int[] childrenCardId, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "cards/evolute?sid={0}&base_card_id={1}";

        // Each material card adds a repeated children_card_id[] parameter: base 3 with {7, 9}
        // gives "…&base_card_id=3&children_card_id[]=7&children_card_id[]=9". childrenCardId must
        // not be null; an empty array sends only the base card.
        StringBuilder sb = new StringBuilder(string.Format(urlFormat, WWW.EscapeURL(sessionId), baseCardId));
        
        foreach (var id in childrenCardId)
        {
            sb.Append("&children_card_id[]=");
            sb.Append(id);
        }

        Send<EvolveCardResult>(sb.ToString(), callback, false, null, showLoading);
    }

    public void SetMyCard(int userCardId, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "cards/set_own?sid={0}&user_card_id={1}";
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), userCardId);
        Send<SetMyCardResult>(url, callback, false, null, showLoading);
    }

    public void UsePlayItem(PlayItem.Type[] playItemsId, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "play_items/use?sid={0}";
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId));
        
        foreach (var id in playItemsId)
        {
            // Uses the same repeated-parameter form, with each enum sent as its integer value;
            // playItemsId must not be null.
            url += ("&play_items_id[]=" + (int)id);
        }

        Send<UsePlayItemResult>(url, callback, false, null, showLoading);
    }

    public void GetMessageList(Callback callback, bool fromCache, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "messages/list?sid={0}";
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId));
        Send<MessageList>(url, callback, fromCache, null, showLoading);
    }

    public void GetMessage(int messageId, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "messages/show?sid={0}&message_id={1}";
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), messageId);
        Send<MessageDetail>(url, callback, false, null, showLoading);
    }

    public void GetMusicList(Callback callback, bool fromCache, bool showLoading = true)
    {
        // Needs no session; when fromCache is true, the cache may answer instead of the server.
        var url = BeatConfig.ApiServer + "musics/list?os=" + OSID;
        Send<MusicList>(url, callback, fromCache, null, showLoading);
    }

    public void GetMusicDetail(int musicId, Callback callback, bool fromCache, bool showLoading = true)
    {
        var urlFormat = BeatConfig.ApiServer + "musics/show?music_id={0}&os={1}";
        var url = string.Format(urlFormat, musicId, OSID);
        // The id goes both into the URL and into ids, so cached details are looked up per music
        // id.
        Send<MusicDetail>(url, callback, fromCache, new int[] { musicId }, showLoading);
    }

    public void GetRanking(int musicId, Ranking.Period period, int offset, int limit, int minScore, int maxScore, Callback callback, bool showLoading = true)
    {
        var urlFormat = BeatConfig.ApiServer + "rankings/list?music_id={0}&period={1}&offset={2}&limit={3}";

        // Any period other than Monthly or Weekly is sent as "day".
        var periodText = "day";
        switch (period)
        {
            case Ranking.Period.Monthly:
                periodText = "month";
                break;
            case Ranking.Period.Weekly:
                periodText = "week";
                break;
        }

        var url = string.Format(urlFormat, musicId, WWW.EscapeURL(periodText), offset, limit);

        // A negative bound leaves that filter out. The shorter overload passes -1 for both, so it
        // requests the ranking with no score limits.
        if (minScore >= 0)
        {
            url += "&min_score=" + minScore;
        }

        if (maxScore >= 0)
        {
            url += "&max_score=" + maxScore;
        }

        Send<Ranking>(url, callback, false, null, showLoading);
    }

    public void GetRanking(int musicId, Ranking.Period period, int offset, int limit, Callback callback, bool showLoading = true)
    {
        GetRanking(musicId, period, offset, limit, -1, -1, callback, showLoading);
    }

    public void GetCoinList(Callback callback, bool fromCache, bool showLoading = true)
    {
        var urlFormat = BeatConfig.ApiServer + "coins/list?os={0}";
        urlFormat = string.Format(urlFormat, OSID);
        Send<CoinList>(urlFormat, callback, fromCache, null, showLoading);
    }

    public void GetCardList(Callback callback, bool fromCache, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "cards/list?sid={0}&os={1}";
        urlFormat = string.Format(urlFormat, WWW.EscapeURL(sessionId), OSID);
        Send<CardList>(urlFormat, callback, fromCache, null, showLoading);
    }

    public void GetCardDetail(int cardId, Callback callback, bool fromCache, bool showLoading = true)
    {
        var urlFormat = BeatConfig.ApiServer + "cards/show?card_id={0}&os={1}";
        var url = string.Format(urlFormat, cardId, OSID);
        Send<CardDetail>(url, callback, fromCache, new int[] { cardId }, showLoading);
    }

    public void GetShopItemList(Callback callback, bool fromCache, bool showLoading = true)
    {
        // A null id list sends no shops_id[] filters.
        GetShopItemList(null, callback, fromCache, showLoading);
    }

    public void GetShopItemList(int[] shopIds, Callback callback, bool fromCache, bool showLoading = true)
    {
        var urlFormat = BeatConfig.ApiServer + "shop_items/list?os={0}";
        
        var sb = new StringBuilder(string.Format(urlFormat, OSID));
        if (shopIds != null)
        {
            foreach (var shop in shopIds)
            {
                sb.Append("&shops_id[]=");
                sb.Append(shop);
            }
        }

        // shopIds serves as both the URL filter and the cache ids. Send sorts it after the URL is
        // built, so the URL keeps the caller's order while the cache key does not depend on it.
        Send<ShopItemList>(sb.ToString(), callback, fromCache, shopIds, showLoading);
    }

    public void GetShopItemDetail(int shopItemId, Callback callback, bool fromCache, bool showLoading = true)
    {
        var urlFormat = BeatConfig.ApiServer + "shop_items/show?shop_item_id={0}&os={1}";
        var url = string.Format(urlFormat, shopItemId, OSID);
        Send<ShopItemDetail>(url, callback, fromCache, new int[] { shopItemId }, showLoading);
    }

    public void RegisterNotification(string deviceToken, Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "pushes/regist?sid={0}&os={1}&device_token={2}";
        var url = string.Format(urlFormat, WWW.EscapeURL(sessionId), OSID, WWW.EscapeURL(deviceToken));
        Send<RegisterNotificationResult>(url, callback, false, null, showLoading);
    }

    public void GetTitleImageInfo(Callback callback, bool showLoading = true)
    {
        var urlFormat = BeatConfig.ApiServer + "starts/image?os={0}&cache=1";
        var url = string.Format(urlFormat, OSID);
        // The cache=1 parameter only goes to the server; this call passes fromCache false and
        // always downloads.
        Send<TitleImageInfo>(url, callback, false, null, showLoading);
    }

    public void GetTitleMusicInfo(Callback callback, bool showLoading = true)
    {
        var sessionId = BeatPrefs.GetSessionId();
        var urlFormat = BeatConfig.ApiServer + "starts/audio?os={0}&sid={1}";
        var url = string.Format(urlFormat, OSID, WWW.EscapeURL(sessionId));
        Send<TitleMusicInfo>(url, callback, false, null, showLoading);
    }

    public void GetAppUpdateInfo(Callback callback, bool showLoading = true)
    {
        var urlFormat = BeatConfig.ApiServer + "users/update?os={0}&version={1}";
        var url = string.Format(urlFormat, OSID, BeatConfig.Version);

        var sessionId = BeatPrefs.GetSessionId();
        // The session id is optional here and is appended only when one is stored, so the update
        // check also works before the first login.
        if (!string.IsNullOrEmpty(sessionId))
        {
            url += ("&sid=" + WWW.EscapeURL(sessionId));
        }

        Send<AppUpdateInfo>(url, callback, false, null, showLoading);
    }

    public void GetTipsList(Callback callback, bool fromCache, bool showLoading = true)
    {
        var url = BeatConfig.ApiServer + "tips/list";

        // Needs neither session nor platform; fromCache decides whether a cached list may be used.
        Send<TipsList>(url, callback, fromCache, null, showLoading);
    }
}
