using LitJson;
using UnityEngine;

/// <summary>
/// カード詳細のレスポンス
/// </summary>
public class CardDetail : BeatAPIResponse
{
	/// <summary>
	/// カードID
	/// </summary>
	public int card_id;
	/// <summary>
	/// カード名
	/// </summary>
	public string card_name;
	/// <summary>
	/// 楽曲ID
	/// </summary>
	public int music_id;
	/// <summary>
	/// カードのレアリティを表す文字列（N/R/SR/SSR）
	/// </summary>
	public string card_rank;
	/// <summary>
	/// 出演キャラクター名
	/// </summary>
	public string character_name;
	/// <summary>
	/// カードの説明
	/// </summary>
	public string description;

	/// <summary>
	/// 新しいレスポンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	public override BeatAPIResponse CreateNew(UnityEngine.WWW www)
	{
		return CardDetail.Create(www);
	}

	public override BeatAPIResponse CreateFromCache(string id)
	{
		// キャッシュからレスポンスを生成する。
		return BeatCache.GetCardDetail(id);
	}

	/// <summary>
	/// HTTPレスポンスからインスタンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	/// <returns>生成されたインスタンス</returns>
	public static CardDetail Create(UnityEngine.WWW www)
	{
		CardDetail response = JsonMapper.ToObject<CardDetail>(www.text);

		response.ReadResponseResult(www);

		if (response.Cachable)
		{
			BeatCache.SetCardDetail(response.card_id.ToString(), www.text);
		}

		return response;
	}

	public static CardDetail Create(string jsonText)
	{
		return JsonMapper.ToObject<CardDetail>(jsonText);
	}
}
