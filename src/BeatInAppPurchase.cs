/*
 * Handles in-app purchases. Awake registers for store completion events, fetches the shop item
 * list, then asks the store for product data for that list's product ids. A completed store
 * purchase is matched to a shop item by product id, and its receipt and signature go to BuyCoin. A
 * successful BuyCoin is followed by BuyMusic or BuyShopItem, whose success reaches
 * buyItemCompletedCallback. A failure at each step goes to errorMessageCallback with an error
 * type.
 */
using InAppPurchase;
using UnityEngine;

public class BeatInAppPurchase : MonoBehaviour {
  public delegate void Callback(BeatAPIResponse response);
  public delegate void TErrorMessageCallback(string msg, BeatErrorHandleType errorType);

  private static BeatInAppPurchase mInstance;

  /// <summary>
  /// Unlike the other singletons here, this only searches the scene, so it returns null when no
  /// instance exists.
  /// </summary>
  public static BeatInAppPurchase Instance {
    get {
      if (null == mInstance) {
        mInstance = FindObjectOfType(typeof(BeatInAppPurchase)) as BeatInAppPurchase;
      }
      return mInstance;
    }
  }

  public bool IsProductDataReceived { get; private set; }
  private ShopItemList _shopItemList;
  /// <summary>
  /// Empty default delegates let the class invoke both callbacks without null checks, and assigning
  /// a new one replaces them.
  /// </summary>
  public Callback buyItemCompletedCallback = delegate (BeatAPIResponse a) {};
  public TErrorMessageCallback errorMessageCallback = delegate (string a, BeatErrorHandleType b) {};

  private void Awake() {
    if (BeatUtil.DestroyIfAlreadyExists(gameObject, GetType())) {
      return;
    }

    // Destoryを防止
    DontDestroyOnLoad(gameObject);

    SAInAppPurchaseManager.Instance.RegisterInAppPurchaseCompletedCallback(OnInAppPurchaseCompleted);

    // The product data request waits on this list, so IsProductDataReceived stays false until both
    // calls succeed.
    BeatAPI.Instance.GetShopItemList((int[])null, GetShopItemListCallback, false, false);
    mInstance = this;
  }

  private void GetShopItemListCallback(BeatAPIResponse response) {
    if (response.Success) {
      _shopItemList = (ShopItemList)response;
      SAInAppPurchaseManager.Instance.GetProductData(_shopItemList.ProductIds, OnProductDataReceived);
    } else {
      Debug.Log("GetShopItemList error: " + response.Message);
      errorMessageCallback(response.Message, BeatErrorHandleType.Fatal);
    }
  }

  private void OnProductDataReceived(ProductListResponse response) {
    if (response.Success) {
      Debug.Log("GetProductData succeeded");
      IsProductDataReceived = true;
    } else {
      // A failed product request only logs. IsProductDataReceived stays false and no error
      // callback runs.
      Debug.LogError("GetProductData failed");
    }
  }

  public void PurchaseFreeItem(int shopItemId) {
    // Free items skip the store: BuyCoin gets an empty receipt and signature, then continues
    // through BuyCoinCallback like a paid purchase.
    BeatAPI.Instance.BuyCoin(string.Empty, string.Empty, shopItemId, resp => BuyCoinCallback(resp, shopItemId), true);
  }

  private void OnInAppPurchaseCompleted(ProductPurchaseResponse response) {
    Debug.Log("***************** OnInAppPurchaseCompleted *********************");
    if (response.Success) {
      var response_transaction = response.transaction;
      Debug.Log("purchase succeeded:\n  productId: " + response_transaction.ProductId + "\n  transactionId: " + response_transaction.TransactionId);

      var shopItemInfo = _shopItemList.GetItemByProductId(response_transaction.ProductId);
      // A product id with no matching shop item only logs. No BuyCoin request is made and no error
      // callback runs.
      if (shopItemInfo == null) {
        Debug.Log("Item not found for productId: " + response_transaction.ProductId);
        return;
      }
      var shopItemId = shopItemInfo.shop_item_id;
      BeatAPI.Instance.BuyCoin(response_transaction.Receipt, response_transaction.Signature, shopItemId, resp => BuyCoinCallback(resp, shopItemId), true);
    } else {
      Debug.Log("InAppPurchaseCallback failed: " + response.Message);
      errorMessageCallback(response.Message, BeatErrorHandleType.Exceptional);
    }
  }

  private void BuyCoinCallback(BeatAPIResponse response, int shopItemId) {
    if (response.Success) {
      Debug.Log("BuyCoinCallback succeeded");
      var selectShopItemInfo = _shopItemList.Get(shopItemId);
      // 楽曲購入の場合
      if (selectShopItemInfo.shop_id == 4) {
        BeatAPI.Instance.BuyMusic(selectShopItemInfo.music_id, BuyShopItemCallback, true);
      } else {
        BeatAPI.Instance.BuyShopItem(shopItemId, BuyShopItemCallback, true);
      }
    } else {
      Debug.Log("BuyCoinCallback failed: " + response.Message);
      // Only an Exceptional error type is passed through, and every other failure is reported as
      // Fatal.
      var errorType = BeatErrorHandleType.Fatal;
      if (response.ErrorType == BeatErrorHandleType.Exceptional) {
        errorType = BeatErrorHandleType.Exceptional;
      }
      errorMessageCallback(response.Message, errorType);
    }
  }

  private void BuyShopItemCallback(BeatAPIResponse response) {
    if (response.Success) {
      buyItemCompletedCallback(response);
    } else {
      Debug.Log("BuyShopItemCallback failed: " + response.Message);
      var errorType = BeatErrorHandleType.Fatal;
      if (response.ErrorType == BeatErrorHandleType.Exceptional) {
        errorType = BeatErrorHandleType.Exceptional;
      }
      errorMessageCallback(response.Message, errorType);
    }
  }
}
