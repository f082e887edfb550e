using UnityEngine;

/// <summary>
/// アプリアップデートのフラグ
/// </summary>
public class BeatUpdateFlag
{
	/// <summary>
	/// アプリアップデートが必要
	/// </summary>
	public const int NeedToUpdate = 1;

	/// <summary>
	/// アプリアップデートが不要
	/// </summary>
	public const int NoUpdate = 0;
}

/// <summary>
/// アプリアップデート情報のレスポンス
/// </summary>
public class AppUpdateInfo : BeatAPIResponse
{
	/// <summary>
	/// URLスキーマ
	/// </summary>
	public string url_scheme;

	/// <summary>
	/// アプリ Version ApiVersionとは異なる
	/// </summary>
	public int version;

	/// <summary>
	/// アプリアップデートが必要かどうか
	/// </summary>
	public int update_flag;

	/// <summary>
	/// 新しいレスポンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	public override BeatAPIResponse CreateNew(UnityEngine.WWW www)
	{
		return AppUpdateInfo.Create(www);
	}

	/// <summary>
	/// HTTPレスポンスからインスタンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	/// <returns>生成されたインスタンス</returns>
	public static AppUpdateInfo Create(UnityEngine.WWW www)
	{
		AppUpdateInfo response = LitJson.JsonMapper.ToObject<AppUpdateInfo>(www.text);

		response.ReadResponseResult(www);

		return response;
	}
}
