using UnityEngine;

/// <summary>
/// タイトル音楽情報のレスポンス
/// </summary>
public class TitleMusicInfo : BeatAPIResponse
{
	/// <summary>
	/// 楽曲ID
	/// </summary>
	public int music_id;

	/// <summary>
	/// 新しいレスポンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	public override BeatAPIResponse CreateNew(UnityEngine.WWW www)
	{
		return TitleMusicInfo.Create(www);
	}

	/// <summary>
	/// HTTPレスポンスからインスタンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	/// <returns>生成されたインスタンス</returns>
	public static TitleMusicInfo Create(UnityEngine.WWW www)
	{
		TitleMusicInfo response = LitJson.JsonMapper.ToObject<TitleMusicInfo>(www.text);

		response.ReadResponseResult(www);

		return response;
	}
}
