/*
 * Builds a RegisterNotificationResult from an HTTP response: CreateNew defers to the static
 * Create, which maps the body text with LitJson and then reads the response result onto that
 * instance.
 */
using UnityEngine;

public class RegisterNotificationResult : BeatAPIResponse
{
	/// <summary>
	/// 新しいレスポンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	public override BeatAPIResponse CreateNew(UnityEngine.WWW www)
	{
		return RegisterNotificationResult.Create(www);
	}

	/// <summary>
	/// HTTPレスポンスからインスタンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	/// <returns>生成されたインスタンス</returns>
	public static RegisterNotificationResult Create(UnityEngine.WWW www)
	{
		RegisterNotificationResult response = LitJson.JsonMapper.ToObject<RegisterNotificationResult>(www.text);

		// Called only after mapping, because it needs the instance that ToObject created; unlike
		// CardDetail, nothing here is written to BeatCache.
		response.ReadResponseResult(www);

		return response;
	}
}
