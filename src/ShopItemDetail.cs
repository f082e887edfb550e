using LitJson;
using UnityEngine;

/// <summary>
/// ショップ商品詳細のレスポンス
/// </summary>
public class ShopItemDetail : BeatAPIResponse
{
	/// <summary>
	/// ショップ商品ID
	/// </summary>
	public int shop_item_id;

	/// <summary>
	/// ショップ商品名
	/// </summary>
	public string shop_item_name;

	/// <summary>
	/// 購入に必要なコイン数
	/// </summary>
	public int needed_coin;

	/// <summary>
	/// 新しいレスポンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	public override BeatAPIResponse CreateNew(UnityEngine.WWW www)
	{
		return ShopItemDetail.Create(www);
	}

	public override BeatAPIResponse CreateFromCache(string id)
	{
		// キャッシュからレスポンスを生成する。
		return BeatCache.GetShopItemDetail(id);
	}

	/// <summary>
	/// HTTPレスポンスからインスタンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	/// <returns>生成されたインスタンス</returns>
	public static ShopItemDetail Create(UnityEngine.WWW www)
	{
		ShopItemDetail response = JsonMapper.ToObject<ShopItemDetail>(www.text);

		response.ReadResponseResult(www);

		if (response.Cachable)
		{
			BeatCache.SetShopItemDetail(response.shop_item_id.ToString(), www.text);
		}

		return response;
	}

	public static ShopItemDetail Create(string jsonText)
	{
		return JsonMapper.ToObject<ShopItemDetail>(jsonText);
	}
}
