/*
 * Keeps server JSON text in ZDatabase.instance, writing with WriteEnc and reading back with
 * ReadEncString. Lists use one fixed field name each, and per-item details use a prefix plus the
 * id. Each typed getter returns null when nothing or an empty string is stored, and otherwise
 * parses the text with that type's Create.
 */
using UnityEngine;

public static class BeatCache {
  public static void SetUserInfo(string userInfo) {
    ZDatabase.instance.WriteEnc("user_info", userInfo);
  }

  /// <summary>
  /// GetSimpleUserInfo returns this value as a plain string without parsing it, and ClearUserInfo
  /// leaves it in place.
  /// </summary>
  public static void SetSimpleUserInfo(string userInfo) {
    ZDatabase.instance.WriteEnc("simple_user_info", userInfo);
  }

  public static UserInfo GetUserInfo() {
    string jsonText = ZDatabase.instance.ReadEncString("user_info");
    // Null and empty both count as no cached value, so callers get null rather than a parse of
    // blank text.
    if (string.IsNullOrEmpty(jsonText)) {
      return null;
    }
    return UserInfo.Create(jsonText);
  }

  public static void ClearUserInfo() {
    // Only the user_info field is removed.
    ZDatabase.instance.RemoveField("user_info");
  }

  public static string GetSimpleUserInfo() {
    return ZDatabase.instance.ReadEncString("simple_user_info");
  }

  public static void SetMusicList(string jsonText) {
    ZDatabase.instance.WriteEnc("music_list", jsonText);
  }

  public static MusicList GetMusicList() {
    string jsonText = ZDatabase.instance.ReadEncString("music_list");
    if (string.IsNullOrEmpty(jsonText)) {
      return null;
    }
    return MusicList.Create(jsonText);
  }

  public static void SetMusicDetail(string musicId, string jsonText) {
    // The id is appended with no separator, so musicId "12" is stored under "music_detail12".
    ZDatabase.instance.WriteEnc("music_detail" + musicId, jsonText);
  }

  public static MusicDetail GetMusicDetail(string musicId) {
    string jsonText = ZDatabase.instance.ReadEncString("music_detail" + musicId);
    if (string.IsNullOrEmpty(jsonText)) {
      return null;
    }
    return MusicDetail.Create(jsonText);
  }

  public static void SetCoinList(string jsonText) {
    ZDatabase.instance.WriteEnc("coin_list", jsonText);
  }

  public static CoinList GetCoinList() {
    string jsonText = ZDatabase.instance.ReadEncString("coin_list");
    if (string.IsNullOrEmpty(jsonText)) {
      return null;
    }
    return CoinList.Create(jsonText);
  }

  public static void SetPlayItemList(string jsonText) {
    ZDatabase.instance.WriteEnc("play_item_list", jsonText);
  }

  public static PlayItemList GetPlayItemList() {
    string jsonText = ZDatabase.instance.ReadEncString("play_item_list");
    if (string.IsNullOrEmpty(jsonText)) {
      return null;
    }
    return PlayItemList.Create(jsonText);
  }

  public static void SetCardList(string jsonText) {
    ZDatabase.instance.WriteEnc("card_list", jsonText);
  }

  public static CardList GetCardList() {
    string jsonText = ZDatabase.instance.ReadEncString("card_list");
    if (string.IsNullOrEmpty(jsonText)) {
      return null;
    }
    return CardList.Create(jsonText);
  }

  /// <summary>
  /// Named the same way as music details: cardId "7" uses "card_detail7".
  /// </summary>
  public static void SetCardDetail(string cardId, string jsonText) {
    ZDatabase.instance.WriteEnc("card_detail" + cardId, jsonText);
  }

  public static CardDetail GetCardDetail(string cardId) {
    string jsonText = ZDatabase.instance.ReadEncString("card_detail" + cardId);
    if (string.IsNullOrEmpty(jsonText)) {
      return null;
    }
    return CardDetail.Create(jsonText);
  }

  public static void SetShopItemList(string shopsId, string jsonText) {
    // An empty id would write to the bare prefix "shop_item_list", so the write is refused and
    // logged. GetShopItemList has no such check.
    if (string.IsNullOrEmpty(shopsId)) {
      Debug.LogError("shopsId is empty.");
      return;
    }
    ZDatabase.instance.WriteEnc("shop_item_list" + shopsId, jsonText);
  }

  public static ShopItemList GetShopItemList(string shopsId) {
    string jsonText = ZDatabase.instance.ReadEncString("shop_item_list" + shopsId);
    if (string.IsNullOrEmpty(jsonText)) {
      return null;
    }
    return ShopItemList.Create(jsonText);
  }

  public static void SetShopItemDetail(string shopItemId, string jsonText) {
    ZDatabase.instance.WriteEnc("shop_item_detail" + shopItemId, jsonText);
  }

  public static ShopItemDetail GetShopItemDetail(string shopItemId) {
    string jsonText = ZDatabase.instance.ReadEncString("shop_item_detail" + shopItemId);
    if (string.IsNullOrEmpty(jsonText)) {
      return null;
    }
    return ShopItemDetail.Create(jsonText);
  }

  public static void SetMessageList(string jsonText) {
    ZDatabase.instance.WriteEnc("message_list", jsonText);
  }

  public static MessageList GetMessageList() {
    string jsonText = ZDatabase.instance.ReadEncString("message_list");
    if (string.IsNullOrEmpty(jsonText)) {
      return null;
    }
    return MessageList.Create(jsonText);
  }

  public static void SetTipsList(string jsonText) {
    ZDatabase.instance.WriteEnc("tips_list", jsonText);
  }

  public static TipsList GetTipsList() {
    string jsonText = ZDatabase.instance.ReadEncString("tips_list");
    if (string.IsNullOrEmpty(jsonText)) {
      return null;
    }
    return TipsList.Create(jsonText);
  }

}
