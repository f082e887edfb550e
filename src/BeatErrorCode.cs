/// <summary>
/// APIとアセット読み込みのエラーコード。名前はエラー表示に出る。
/// </summary>
public enum BeatErrorCode
{
	NoError,
	Undefined,
	ApiLoadError,
	InparsableResponse,
	InternalServerError,
	InvalidRequest,
	NoParseMethod,
	UnderMaintenance,
	AssetBundleEmpty,
	ServerTimeout,
	AssetBundleLoadError,
	AssetBundleInvalidResponse
}
