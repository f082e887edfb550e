using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 店IDの定義
/// </summary>
public class ShopId
{
	/// <summary>
	/// プレミアムEXカード
	/// </summary>
	public const int PremiumExCard = 1;

	/// <summary>
	/// カードボックス
	/// </summary>
	public const int CardBox = 2;

	/// <summary>
	/// プレイアイテム
	/// </summary>
	public const int PlayItem = 3;

	/// <summary>
	/// 楽曲
	/// </summary>
	public const int Music = 4;

	/// <summary>
	/// EXカード
	/// </summary>
	public const int ExCard = 5;
}

/// <summary>
/// ショップ商品一覧のレスポンス
/// </summary>
public class ShopItemList : BeatAPIResponse
{
	/// <summary>
	/// ショップ商品リスト
	/// </summary>
	public ShopItemInfo[] items;

	/// <summary>
	/// ショップ商品リスト　リスト内に存在する商品を抽出したもの
	/// </summary>
	public ShopItemInfo[] selectedItems;

	/// <summary>
	/// 所持ショップのIDリスト(重複なし・昇順ソート)
	/// </summary>
	public int[] shops_id;

	/// <summary>
	/// ショップ商品
	/// </summary>
	public class ShopItemInfo
	{
		/// <summary>
		/// ショップID
		/// </summary>
		public int shop_id;

		/// <summary>
		/// ショップ商品ID
		/// </summary>
		public int shop_item_id;

		/// <summary>
		/// ショップ商品名
		/// </summary>
		public string shop_item_name;

		/// <summary>
		/// アイテムＩＤ
		/// </summary>
		public int play_item_id;

		/// <summary>
		/// 楽曲ID
		/// </summary>
		public int music_id;

		/// <summary>
		/// アプリ内課金アイテムID
		/// </summary>
		public string product_id;

		/// <summary>
		/// 商品価格（日本円表記）
		/// </summary>
		public int payment_price;

		/// <summary>
		/// 獲得カードボックス数
		/// </summary>
		public int card_box_number;

		/// <summary>
		/// 画像 サムネイル 変更時間
		/// </summary>
		public uint last_changed_time_thumb;

		/// <summary>
		/// 画像 ディスクリプション 変更時間
		/// </summary>
		public uint last_changed_time_description;
	}

	public ShopItemList(ShopItemInfo[] items_)
	{
		this.items = items_;
	}

	/// <summary>
	/// 中身のないインスタンスの生成。
	/// </summary>
	public ShopItemList() : base()
	{
	}

	/// <summary>
	/// 新しいレスポンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	public override BeatAPIResponse CreateNew(UnityEngine.WWW www)
	{
		return ShopItemList.Create(www);
	}

	public override BeatAPIResponse CreateFromCache(string id)
	{
		// キャッシュからレスポンスを生成する。
		return BeatCache.GetShopItemList(id);
	}

	private int[] ReadShopIds()
	{
		List<int> ids = new List<int>();
		foreach (ShopItemInfo item in this.items)
		{
			ids.Add(item.shop_id);
		}

		{
			int[] wk = ids.Distinct().ToArray();
			Array.Sort(wk);
			return wk;
		}
	}

	/// <summary>
	/// アプリ内課金アイテムIDのリスト
	/// </summary>
	public List<string> ProductIds
	{
		get
		{
			List<string> productIds = new List<string>();
			foreach (ShopItemInfo item in this.items)
			{
				productIds.Add(item.product_id);
			}
			return productIds;
		}
	}


	/// <summary>
	/// HTTPレスポンスからインスタンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	/// <returns>生成されたインスタンス</returns>
	public static ShopItemList Create(UnityEngine.WWW www)
	{
		ShopItemList response = Create(www.text);
		response.ReadResponseResult(www);

		if (response.Cachable)
		{
			BeatCache.SetShopItemList(BeatUtil.ToString(response.shops_id, ','), www.text);
		}

		return response;
	}

	public static ShopItemList Create(string jsonText)
	{
		ShopItemList response = null;
		// 日本語処理でのハマり回避のため、２つの書式で変換を試みる
		try
		{
			ShopItemInfo[] _items = JsonMapper.ToObject<ShopItemInfo[]>(jsonText);
			response = new ShopItemList(_items);
			response.shops_id = response.ReadShopIds();
		}
		catch (System.MissingMethodException)
		{
			response = JsonMapper.ToObject<ShopItemList>(jsonText);
		}

		return response;
	}

	public ShopItemInfo Get(int shopItemId)
	{
		if (this.items != null)
		{
			foreach (ShopItemInfo item in this.items)
			{
				if (item.shop_item_id == shopItemId)
				{
					return item;
				}
			}
		}
		return null;
	}

	public ShopItemInfo GetItemByMusicId(int musicId)
	{
		if (this.items != null)
		{
			foreach (ShopItemInfo item in this.items)
			{
				if (item.music_id == musicId)
				{
					return item;
				}
			}
		}
		return null;
	}

	public ShopItemInfo GetItemByProductId(string productId)
	{
		if (this.items != null)
		{
			foreach (ShopItemInfo item in this.items)
			{
				if (item.product_id == productId)
				{
					return item;
				}
			}
		}
		return null;
	}

	public ShopItemInfo[] SelectItems(int shopId)
	{
		if (shopId == ShopId.ExCard)
		{	// カードガチャは「カードのみ」+「プレミアムEXカード」で扱う。
			this.selectedItems = this.items.Where(
				(n) => n.shop_id == shopId
				|| n.shop_id == ShopId.PremiumExCard
				).ToArray();
		}
		else
		{
			this.selectedItems = this.items.Where(n => n.shop_id == shopId).ToArray();
		}

		return this.selectedItems;
	}
}
