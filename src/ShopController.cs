using UnityEngine;

/// <summary>
/// ショップのモーダルを制御するコントローラー。
/// </summary>
public class ShopController : SceneController
{
	public UIGrid itemHolder;
	public GameObject itemPrefab;
	public GameObject cardgetAnimationPrefab;
	public NGUIExUIScreen animationScreen;

	private int _shopId = ShopId.ExCard;
	private ShopItemList _shopItemList;
	private CardList _cardList;
	private GotCardInfo[] _gotCards;
	private Texture2D[] _cardImages;
	private int _loadedCardCount;

	// 購入でユーザー情報が変わったか
	public bool IsUpdateUserInfo { get; private set; }
	// 購入後に取得したユーザー情報
	public UserInfo UserInfo { get; private set; }

	public void SetShopId(int shopId)
	{
		_shopId = shopId;
	}

	private void OnTransitionStart(bool reverse)
	{
		if (reverse == false)
		{
			// 開くたびに購入結果をリセットして商品一覧を取得
			IsUpdateUserInfo = false;
			UserInfo = null;
			BeatInAppPurchase.Instance.buyItemCompletedCallback += BuyItemCompletedCallback;
			BeatInAppPurchase.Instance.errorMessageCallback += OnErrorMessage;
			NGUIExUILoading.Show(true);
			BeatAPI.Instance.GetShopItemList(GetShopItemListCallback, false);
		}
		else
		{
			// 閉じたら購入結果の受け取りをやめ、店を既定に戻す
			BeatInAppPurchase.Instance.buyItemCompletedCallback -= BuyItemCompletedCallback;
			BeatInAppPurchase.Instance.errorMessageCallback -= OnErrorMessage;
			_shopId = ShopId.ExCard;
		}
	}

	private void OnDestroy()
	{
		BeatInAppPurchase.Instance.buyItemCompletedCallback -= BuyItemCompletedCallback;
		BeatInAppPurchase.Instance.errorMessageCallback -= OnErrorMessage;
	}

	private void GetShopItemListCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			_shopItemList = (ShopItemList)response;
			UpdateUI();
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	private void UpdateUI()
	{
		BeatUtil.RemoveChildren(itemHolder.gameObject);
		foreach (ShopItemList.ShopItemInfo item in _shopItemList.SelectItems(_shopId))
		{
			GameObject go = Instantiate(itemPrefab) as GameObject;
			go.name = item.shop_item_id.ToString();
			go.transform.parent = itemHolder.transform;
			go.transform.localScale = new Vector3(1f, 1f, 1f);
			go.GetComponent<UIButtonMessage>().target = gameObject;
			BeatUtil.GetComponentByNameInChildren<UILabel>(go, "Label(Name)").text = item.shop_item_name;
			BeatUtil.GetComponentByNameInChildren<UILabel>(go, "Label(Price)").text = "￥" + item.payment_price.ToString("#,0");
			UITexture thumbnail = BeatUtil.GetComponentByNameInChildren<UITexture>(go, "Texture(Thumbnail)");
			BeatAssetBundleLoader.Instance.LoadShopItemImageThumb(LoadShopItemImageCallback, item.shop_item_id, (int)item.last_changed_time_thumb, thumbnail);
		}
		itemHolder.Reposition();
		NGUIExUILoading.Close(true);
	}

	private void LoadShopItemImageCallback(SAAssetBundleLoader.Result result)
	{
		if (result.data != null)
		{
			((UITexture)result.obj).mainTexture = (Texture2D)result.data;
		}
		else
		{
			BeatMessageBox.ShowError(result);
		}
	}

	/// <summary>
	/// 商品がクリックされた時に実行されるメソッド
	/// </summary>
	private void OnBuy(GameObject sender)
	{
		ShopItemList.ShopItemInfo item = _shopItemList.Get(int.Parse(sender.name));
		if (item.payment_price == 0)
		{
			NGUIExUILoading.Show(true);
			BeatInAppPurchase.Instance.PurchaseFreeItem(item.shop_item_id);
		}
		else if (BeatInAppPurchase.Instance.IsProductDataReceived)
		{
			NGUIExUILoading.Show(true);
			SAInAppPurchaseManager.Instance.Purchase(item.product_id);
		}
		else
		{
			NGUIExMessageBox.ShowError(Localization.instance.Get("purchase_preparation_not_finished"));
		}
	}

	private void BuyItemCompletedCallback(BeatAPIResponse response)
	{
		// 楽曲購入の結果は楽曲選択が受け取る
		BuyShopItemResult result = response as BuyShopItemResult;
		if (result == null)
		{
			return;
		}
		_gotCards = result.cards;
		BeatAPI.Instance.GetUserInfo(GetUserInfoCallback, false, true);
	}

	private void GetUserInfoCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			UserInfo = (UserInfo)response;
			IsUpdateUserInfo = true;
			if (_gotCards != null && _gotCards.Length > 0)
			{
				BeatAPI.Instance.GetCardList(GetCardListCallback, true, true);
			}
			else
			{
				BeatMessageBox.Show(Localization.instance.Get("buy_shop_item"));
			}
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	private void GetCardListCallback(BeatAPIResponse response)
	{
		if (response.Success)
		{
			_cardList = (CardList)response;
			_cardImages = new Texture2D[_gotCards.Length];
			_loadedCardCount = 0;
			for (int i = 0; i < _gotCards.Length; i++)
			{
				int cardId = _gotCards[i].card_id;
				BeatAssetBundleLoader.Instance.LoadCardImage(LoadCardImageCallback, cardId, (int)_cardList.Get(cardId).last_changed_time_original, i);
			}
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	private void LoadCardImageCallback(SAAssetBundleLoader.Result result)
	{
		if (result.data != null)
		{
			_cardImages[(int)result.obj] = (Texture2D)result.data;
			if (++_loadedCardCount == _cardImages.Length)
			{
				GameObject obj = (GameObject)Instantiate(cardgetAnimationPrefab);
				CardGetAnimationController script = obj.GetComponent<CardGetAnimationController>();
				script.Initialize(gameObject, _cardImages, _cardList.GetCardRankIndices(_gotCards));
				animationScreen.Show(false);
				animationScreen.destroyOnClose = obj;
				script.Play();
				NGUIExUILoading.Close(true);
			}
		}
		else
		{
			BeatMessageBox.ShowError(result);
		}
	}

	private void OnCardGetNext()
	{
		animationScreen.Close(true);
	}

	private void OnErrorMessage(string msg, BeatErrorHandleType errorType)
	{
		BeatMessageBox.ShowError(msg, errorType);
	}
}
