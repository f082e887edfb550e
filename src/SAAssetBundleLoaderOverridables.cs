/// <summary>
/// SAAssetBundleLoaderのうち、派生クラスが決める部分。
/// </summary>
public abstract partial class SAAssetBundleLoader
{
	/// <summary>
	/// ダウンロードが進まなくなってからタイムアウトまでの秒数
	/// </summary>
	protected abstract float Timeout { get; }

	/// <summary>
	/// 暗号化AssetBundleの復号化。失敗したらnull
	/// </summary>
	protected abstract byte[] DecryptAssetBundle(byte[] encryptedData);
}
