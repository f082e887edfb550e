/*
 * Shows one message's full text and, when it carries a present, the image of its card or item.
 * Start reads the message id left in prefs and the accepted flag from the cached message list,
 * then fetches the detail. An unaccepted present is claimed first. The claim result, or the detail
 * itself when there is nothing to claim, goes to LoadPresentItemImage. That fetches the card or
 * shop item list to get the image's change time and then loads the image. Each path ends by
 * showing the label and closing the loading overlay; all three views start hidden.
 */
using UnityEngine;

/// <summary>
///  メッセージ詳細コントローラ
/// </summary>
public class MessageDetailController : SceneController
{
    /// <summary>
    ///  メッセージ本文のラベルオブジェクト
    /// </summary>
    public UILabel messageLabel;
    
    /// <summary>
    ///  カード画像を格納するテクスチャオブジェクト
    /// </summary>
    public UITexture cardImage;
    
    /// <summary>
    ///  アイテム画像を格納するテクスチャオブジェクト
    /// </summary>
    public UITexture itemImage;
    
    /// <summary>
    ///  受取済みフラグ
    /// </summary>
    private int _acceptedFlag;
    
    /// <summary>
    /// プレゼントカードID
    /// </summary>
    private int _gotCardId;
    
    /// <summary>
    /// プレゼントアイテムID
    /// </summary>
    private int _gotShopItemId;

    /// <summary>
    ///  Awake時に呼ばれるメソッド
    /// </summary>
    private void Awake()
    {
        // Hidden until the data arrives, so nothing shows half-filled.
        cardImage.gameObject.SetActive(false);
        itemImage.gameObject.SetActive(false);
        messageLabel.gameObject.SetActive(false);
    }
    
    /// <summary>
    ///  シーン開始時に実行されるメソッド
    /// </summary>
    private void Start()
    {
        NGUIExUILoading.Show(true);
        
        // メッセージIDと受取済みフラグ取得
        int messageId = BeatPrefs.GetOpeningMessageId();
        // The accepted flag comes from the cached list, not from the detail reply, and LoadMessage
        // keeps it for SetMessage.
        MessageList messageList = BeatCache.GetMessageList();
        MessageList.MessageInfo message = messageList.GetMessage(messageId);
        LoadMessage(messageId, message.accepted_flag);
    }

    /// <summary>
    ///  メッセージを表示をセットするメソッド
    /// </summary>
    /// <param name='message'>
    ///  メッセージ
    /// </param>
    private void SetMessage(MessageDetail message)
    {
        if (message != null)
        {
            // メッセージをセット
            messageLabel.text = message.message_body;
            
            // 受取済みフラグをチェック
            if (message.present_id != 0 && _acceptedFlag == MessageList.MessageInfo.NotAccepted)
            {
                // 未受取の場合
                // プレゼント受取
                BeatAPI.Instance.GetPresent(message.present_id, GetPresentCallback, true);
            }
            else if (!LoadPresentItemImage(message.shop_item_id, message.cards))
            {
                messageLabel.gameObject.SetActive(true);
                // With no image shown, the label is shifted on Y by the card image's local Y
                // scale.
                messageLabel.transform.MoveLocalPositionY(cardImage.transform.localScale.y);
                NGUIExUILoading.Close(true);
            }
        }
    }
    
    /// <summary>
    ///  メッセージを読み込むメソッド
    /// </summary>
    /// <param name='messageId'>
    ///  メッセージID
    /// </param>
    /// <param name='acceptedFlag'>
    ///  受取済みフラグ
    /// </param>
    private void LoadMessage(int messageId, int acceptedFlag)
    {
        // 受取済みフラグを保存
        _acceptedFlag = acceptedFlag;
        
        // メッセージ詳細
        BeatAPI.Instance.GetMessage(messageId, GetMessageCallback, true);
    }

    /// <summary>
    ///  メッセージ詳細を取得時に実行されるメソッド
    /// </summary>
    /// <param name='response'>
    ///  APIレスポンス
    /// </param>
    private void GetMessageCallback(BeatAPIResponse response)
    {
        if (response.Success)
        {
            SetMessage(response as MessageDetail);
        }
        else
        {
            BeatMessageBox.ShowError(response);
        }
    }

    /// <summary>
    ///  プレゼントが受取済みにした場合に実行されるメソッド
    /// </summary>
    /// <param name='response'>
    ///  APIレスポンス
    /// </param>
    private void GetPresentCallback(BeatAPIResponse response)
    {
        if (response.Success)
        {
            GetPresentResult result = response as GetPresentResult;
            // Uses the card and item returned by the claim, with the same text-only fallback as
            // SetMessage.
            if (!LoadPresentItemImage(result.shop_item_id, result.cards))
            {
                messageLabel.gameObject.SetActive(true);
                messageLabel.transform.MoveLocalPositionY(cardImage.transform.localScale.y);
                NGUIExUILoading.Close(true);
            }
        }
        else
        {
            BeatMessageBox.ShowError(response);
        }
    }
    
    /// <summary>
    ///  プレゼントアイテム画像を読み込むメソッド
    /// </summary>
    /// <returns>
    ///  プレゼント取得のときはtrue、それ以外はfalse
    /// </returns>
    /// <param name='shopItemId'>
    ///  ショップアイテムID
    /// </param>
    /// <param name='cards'>
    ///  カード
    /// </param>
    private bool LoadPresentItemImage(int shopItemId, GotCardInfo[] cards)
    {
        // Cards take priority over a shop item, and only the first card is shown; e.g. with three
        // cards, only cards[0] is loaded.
        if (cards != null && cards.Length > 0)
        {
            // カードをプレゼントされた場合
            _gotCardId = cards[0].card_id;
            BeatAPI.Instance.GetCardList(GetCardListCallback, true, true);
            // True means an image load has started, and its callback will show the label and close
            // the overlay.
            return true;
        }
        else if (shopItemId != 0)
        {
            // アイテムをプレゼントされた場合
            _gotShopItemId = shopItemId;
            BeatAPI.Instance.GetShopItemList(GetShopItemListCallback, true, true);
            return true;
        }
        return false;
    }

    /// <summary>
    ///  カードリストを取得時に実行されるメソッド
    /// </summary>
    /// <param name='response'>
    ///  APIレスポンス
    /// </param>
    private void GetCardListCallback(BeatAPIResponse response)
    {
        if (response.Success)
        {
            CardList cardList = response as CardList;
            // The card's last_changed_time_original is passed with the id to the image load.
            CardList.CardInfo card = cardList.Get(_gotCardId);
            BeatAssetBundleLoader.Instance.LoadCardImage(
                                                         LoadCardImageCallback,
                                                         _gotCardId,
                                                         (int)card.last_changed_time_original,
                                                         null
                                                        );
        }
        else
        {
            BeatMessageBox.ShowError(response);
        }
    }

    /// <summary>
    ///  ショップアイテムリストを取得時に実行されるメソッド
    /// </summary>
    /// <param name='response'>
    ///  APIレスポンス
    /// </param>
    private void GetShopItemListCallback(BeatAPIResponse response)
    {
        if (response.Success)
        {
            ShopItemList shopItemList = response as ShopItemList;
            // The item's thumbnail change time is passed with its id to the image load.
            ShopItemList.ShopItemInfo shopItem = shopItemList.Get(_gotShopItemId);
            BeatAssetBundleLoader.Instance.LoadShopItemImageThumb(
                                                                  LoadItemImageCallback,
                                                                  _gotShopItemId,
                                                                  (int)shopItem.last_changed_time_thumb,
                                                                  null
                                                                 );
        }
        else
        {
            BeatMessageBox.ShowError(response);
        }
    }

    /// <summary>
    ///  カード画像取得時に実行されるメソッド
    /// </summary>
    /// <param name='result'>
    ///  リザルト
    /// </param>
    private void LoadCardImageCallback(SAAssetBundleLoader.Result result)
    {
        // A failed image load only leaves the image hidden; the label is still shown and the
        // overlay closed.
        if (result.data != null)
        {
            cardImage.mainTexture = (Texture2D)result.data;
            cardImage.gameObject.SetActive(true);
        }
        messageLabel.gameObject.SetActive(true);
        NGUIExUILoading.Close(true);
    }

    /// <summary>
    ///  アイテム画像取得時に実行されるメソッド
    /// </summary>
    /// <param name='result'>
    ///  リザルト
    /// </param>
    private void LoadItemImageCallback(SAAssetBundleLoader.Result result)
    {
        if (result.data != null)
        {
            itemImage.mainTexture = (Texture2D)result.data;
            itemImage.gameObject.SetActive(true);
        }
        messageLabel.gameObject.SetActive(true);
        NGUIExUILoading.Close(true);
    }
    
    /// <summary>
    ///  画面切り替えアニメーション開始で実行されるイベントメソッド
    /// </summary>
    /// <param name='reverse'>
    ///  画面切り替えアニメーションが逆向きならtrue、それ以外はfalse
    /// </param>
    private void OnTransitionStart(bool reverse)
    {
    }
    
    /// <summary>
    ///  画面切り替えアニメーション終了で実行されるイベントメソッド
    /// </summary>
    /// <param name='reverse'>
    ///  画面切り替えアニメーションが逆向きならtrue、それ以外はfalse
    /// </param>
    private void OnTransitionEnd(bool reverse)
    {
        // Only a forward transition re-activates the loading overlay's object.
        if (!reverse)
        {
            NGUIExUILoading.Instance.gameObject.SetActive(true);
        }
    }
}
