/*
 * Parses a tips response given either as a bare JSON array of items or as an object with a body
 * field. It caches the raw text through BeatCache when the response is cachable, and returns one
 * random tip text on request.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// Tipsリストのレスポンス
/// </summary>
public class TipsList : BeatAPIResponse
{
	/// <summary>
	/// 内容
	/// </summary>
	public Item[] body;

	public class Item
	{
		/// <summary>
		/// 内容
		/// </summary>
		public string body;
	}

	public TipsList(Item[] body_)
	{
		this.body = body_;
	}

	/// <summary>
	/// 中身のないインスタンスの生成。
	/// </summary>
	public TipsList() : base()
	{
	}

	/// <summary>
	/// 新しいレスポンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	public override BeatAPIResponse CreateNew(UnityEngine.WWW www)
	{
		return TipsList.Create(www);
	}

	public override BeatAPIResponse CreateFromCache(string id)
	{
		// キャッシュからレスポンスを生成する。
		return BeatCache.GetTipsList();
	}

	/// <summary>
	/// HTTPレスポンスからインスタンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	/// <returns>生成されたインスタンス</returns>
	public static TipsList Create(UnityEngine.WWW www)
	{
		TipsList response = Create(www.text);
		response.ReadResponseResult(www);

		if (response.Cachable)
		{
			BeatCache.SetTipsList(www.text);
		}

		return response;
	}

	public static TipsList Create(string jsonText)
	{
		TipsList response = null;
		// 日本語処理でのハマり回避のため、２つの書式で変換を試みる
		try
		{
			// Same two-shape fallback as CardList: a MissingMethodException from the array mapping
			// switches to object mapping.
			Item[] _items = JsonMapper.ToObject<Item[]>(jsonText);
			response = new TipsList(_items);
		}
		catch (System.MissingMethodException)
		{
			response = JsonMapper.ToObject<TipsList>(jsonText);
		}
		return response;
	}

	/// <summary>
	/// ランダムにTips内容を取得する
	/// </summary>
	public string GetTips()
	{
		if (this.body == null || this.body.Length == 0)
		{
			return string.Empty;
		}
		// Random.Range with int arguments excludes the upper bound, so with 3 items the index is
		// 0, 1 or 2; a null or empty body has already returned string.Empty.
		var item = this.body[UnityEngine.Random.Range(0, this.body.Length)];
		return item.body;
	}

}
