using UnityEngine;

/// <summary>
/// タイトル画像情報のレスポンス
/// </summary>
public class TitleImageInfo : BeatAPIResponse
{
	/// <summary>
	/// 画像詳細ファイル　最終変更日時
	/// </summary>
	public uint last_changed_time;

	/// <summary>
	/// 新しいレスポンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	public override BeatAPIResponse CreateNew(UnityEngine.WWW www)
	{
		return TitleImageInfo.Create(www);
	}

	/// <summary>
	/// HTTPレスポンスからインスタンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	/// <returns>生成されたインスタンス</returns>
	public static TitleImageInfo Create(UnityEngine.WWW www)
	{
		TitleImageInfo response = LitJson.JsonMapper.ToObject<TitleImageInfo>(www.text);

		response.ReadResponseResult(www);

		return response;
	}
}
