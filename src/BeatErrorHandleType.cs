/// <summary>
/// エラーの扱い。BeatMessageBox.ConvertFromがボタンの種類に変換する。
/// </summary>
public enum BeatErrorHandleType
{
	// エラーではない(閉じる)
	NotError,
	// 致命的(閉じるとタイトルへ)
	Fatal,
	// 再試行できる
	Recoverable,
	// 現在のシーンを再読み込み
	SceneReloadable,
	// 閉じてその画面に留まる
	Exceptional,
	// アプリを終了
	QuitApplication
}
