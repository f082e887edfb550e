/*
 * Builds asset-server URLs for music audio, note charts, card, music, shop and title images and an
 * encryption-key bundle, then hands each one to the inherited Load along with its caching and
 * decryption choices. Each loader follows the same steps. It reads the session id (the title image
 * skips this) and fills a query string that always sends BeatOs.IOS as the os value. It derives a
 * file name from the path and query through GenerateFileName, then joins server, path, escaped
 * file name and query in GenerateUrl. A single shared instance lives on a GameObject created on
 * first access, and DecryptAssetBundle uses the key and IV held by BeatEncryptionKey.Instance.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

public class BeatAssetBundleLoader : SAAssetBundleLoader
{
	public bool clearCacheNow;

	private static BeatAssetBundleLoader mInstance;

	public static BeatAssetBundleLoader Instance
	{
		get {
			// Creates the GameObject "_BeatAssetBundleLoader" and adds the component on first
			// access; Unity's overloaded == makes a destroyed component count as null here too.
			if (mInstance == null)
			{
				GameObject go = new GameObject("_BeatAssetBundleLoader");
				mInstance = go.AddComponent<BeatAssetBundleLoader>();
			}
			return mInstance;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Clearing the static lets the next Instance access build a fresh object instead of
		// returning a destroyed one.
		mInstance = null;
	}

	protected override float Timeout
	{
		get {
			return BeatConfig.ApiTimeout;
		}
	}

	protected string GenerateUrl(string path, string fileName, string queries)
	{
		// There is no separator between AssetServer and path; e.g. path "cards/image", file name F
		// and query Q give AssetServer + "cards/image/" + escaped F + "?" + Q. Only the file name
		// is escaped here, so callers escape sid themselves.
		return string.Format("{0}{1}/{2}?{3}", BeatConfig.AssetServer, path, WWW.EscapeURL(fileName), queries);
	}

	// ゲーム用プレビュー音楽
	public void LoadPreviewBGM(int musicId, int bundleVersion, Callback callback)
	{
		var sid = BeatPrefs.GetSessionId();
		var queries = "sid={0}&music_id={1}&os={2}&audio_type={3}";
		var path = "musics/audio";

		// audio_type "preview" is what separates this URL from the one LoadPlayBGM builds.
		queries = string.Format(queries, WWW.EscapeURL(sid), musicId, (int)BeatOs.IOS, "preview");
		var fileName = GenerateFileName(path, queries);
		var url = GenerateUrl(path, fileName, queries);

		// Preview audio is neither cached nor encrypted, unlike play audio.
		this.Load(callback: callback,
			url: url,
			version: bundleVersion,
			useCache: false,
			fileName: fileName,
			assetName: null,
			obj: null,
			encrypted: false);
	}

	// ゲーム用プレイ音楽
	public void LoadPlayBGM(int musicId, int bundleVersion, Callback callback)
	{
		var sid = BeatPrefs.GetSessionId();
		var queries = "sid={0}&music_id={1}&os={2}&audio_type={3}";
		var path = "musics/audio";

		queries = string.Format(queries, WWW.EscapeURL(sid), musicId, (int)BeatOs.IOS, "play");
		var fileName = GenerateFileName(path, queries);
		var url = GenerateUrl(path, fileName, queries);

		// This is the only load in this class with encrypted set, and it is cached under
		// bundleVersion.
		this.Load(callback: callback,
			url: url,
			version: bundleVersion,
			useCache: true,
			fileName: fileName,
			assetName: null,
			obj: null,
			encrypted: true);
	}

	// ゲーム用プレイ音楽のURLを生成
	private string CreatePlayBGMUrl(int musicId)
	{
		var sid = BeatPrefs.GetSessionId();
		var queries = "sid={0}&music_id={1}&os={2}&audio_type={3}";
		var path = "musics/audio";

		// Must produce exactly the string LoadPlayBGM builds, because IsPlayBGMCached checks
		// against it; changing one query without the other makes the check miss.
		queries = string.Format(queries, WWW.EscapeURL(sid), musicId, (int)BeatOs.IOS, "play");
		var fileName = GenerateFileName(path, queries);
		return GenerateUrl(path, fileName, queries);
	}

	// ゲーム用プレイ音楽のキャッシュ有無
	public bool IsPlayBGMCached(int musicId, int bundleVersion)
	{
		var url = this.CreatePlayBGMUrl(musicId);
		// IsVersionCached matches on URL and version, and the URL embeds the current sid, so an
		// entry stored under an earlier session id is not found.
		return UnityEngine.Caching.IsVersionCached(url, bundleVersion);
	}

	// ゲーム用楽曲譜面
	public void LoadMusicScore(Callback callback, int musicId, string level, int bundleVersion)
	{
		var sid = BeatPrefs.GetSessionId();
		var queries = "sid={0}&music_id={1}&os={2}";
		var path = "musics/note";

		queries = string.Format(queries, WWW.EscapeURL(sid), musicId, (int)BeatOs.IOS);
		var fileName = GenerateFileName(path, queries);
		var url = GenerateUrl(path, fileName, queries);
		// level is not in the query, so all levels come from one bundle and only this name picks
		// the asset, e.g. 12 and "hard" give "12_HARD". A null level throws at ToUpper.
		var assetName = musicId.ToString() + "_" + level.ToUpper();

		this.Load(callback: callback,
			url: url,
			version: bundleVersion,
			useCache: true,
			fileName: fileName,
			assetName: assetName,
			obj: null,
			encrypted: false);
	}

	// カード画像
	public void LoadCardImage(Callback callback, int cardId, int bundleVersion, System.Object obj)
	{
		// The short card overloads fix img_type to "original", "thumb", "mid" or "background" and
		// defer to the five-argument form.
		this.LoadCardImage(callback, cardId, "original", bundleVersion, obj);
	}

	// カード画像（サムネイル）
	public void LoadCardImageThumb(Callback callback, int cardId, int bundleVersion, System.Object obj)
	{
		this.LoadCardImage(callback, cardId, "thumb", bundleVersion, obj);
	}

	// カード画像（ミドル）
	public void LoadCardImageMid(Callback callback, int cardId, int bundleVersion, System.Object obj)
	{
		this.LoadCardImage(callback, cardId, "mid", bundleVersion, obj);
	}

	// カード画像（背景）
	public void LoadCardImageBackground(Callback callback, int cardId, int bundleVersion, System.Object obj)
	{
		this.LoadCardImage(callback, cardId, "background", bundleVersion, obj);
	}

	// カード画像
	public void LoadCardImage(Callback callback, int cardId, string type, int bundleVersion, System.Object obj)
	{
		var sid = BeatPrefs.GetSessionId();
		var queries = "sid={0}&img_type={1}&card_id={2}&os={3}";
		var path = "cards/image";

		// type goes into the query unescaped, so it must already be URL-safe.
		queries = string.Format(queries, WWW.EscapeURL(sid), type, cardId, (int)BeatOs.IOS);
		var fileName = GenerateFileName(path, queries);
		var url = GenerateUrl(path, fileName, queries);

		this.Load(callback: callback,
			url: url,
			version: bundleVersion,
			useCache: true,
			fileName: fileName,
			assetName: null,
			obj: obj,
			encrypted: false);
	}

	// 楽曲画像
	public void LoadMusicImage(Callback callback, int musicId, int bundleVersion, System.Object obj)
	{
		this.LoadMusicImage(callback, musicId, "original", bundleVersion, obj);
	}

	// 楽曲画像（サムネイル）
	public void LoadMusicImageThumb(Callback callback, int musicId, int bundleVersion, System.Object obj)
	{
		this.LoadMusicImage(callback, musicId, "thumb", bundleVersion, obj);
	}

	// 楽曲画像（バックグラウンド）
	public void LoadMusicImageBackground(Callback callback, int musicId, int bundleVersion, System.Object obj)
	{
		this.LoadMusicImage(callback, musicId, "background", bundleVersion, obj);
	}

	// 楽曲画像
	public void LoadMusicImage(Callback callback, int musicId, string type, int bundleVersion, System.Object obj)
	{
		var sid = BeatPrefs.GetSessionId();
		var queries = "sid={0}&img_type={1}&music_id={2}&os={3}";
		var path = "musics/image";

		queries = string.Format(queries, WWW.EscapeURL(sid), type, musicId, (int)BeatOs.IOS);
		var fileName = GenerateFileName(path, queries);
		var url = GenerateUrl(path, fileName, queries);

		this.Load(callback: callback,
			url: url,
			version: bundleVersion,
			useCache: true,
			fileName: fileName,
			assetName: null,
			obj: obj,
			encrypted: false);
	}

	// ショップ商品画像
	public void LoadShopItemImageThumb(Callback callback, int shopItemId, int bundleVersion, System.Object obj)
	{
		// Shop images use img_type "thumb" here and "description" in the overload below.
		this.LoadShopItemImage(callback, shopItemId, "thumb", bundleVersion, obj);
	}

	// ショップ商品画像
	public void LoadShopItemImage(Callback callback, int shopItemId, int bundleVersion, System.Object obj)
	{
		this.LoadShopItemImage(callback, shopItemId, "description", bundleVersion, obj);
	}

	// ショップ商品画像
	public void LoadShopItemImage(Callback callback, int shopItemId, string type, int bundleVersion, System.Object obj)
	{
		var sid = BeatPrefs.GetSessionId();
		var queries = "sid={0}&img_type={1}&shop_item_id={2}&os={3}";
		var path = "shop_items/image";

		queries = string.Format(queries, WWW.EscapeURL(sid), type, shopItemId, (int)BeatOs.IOS);
		var fileName = GenerateFileName(path, queries);
		var url = GenerateUrl(path, fileName, queries);

		this.Load(callback: callback,
			url: url,
			version: bundleVersion,
			useCache: true,
			fileName: fileName,
			assetName: null,
			obj: obj,
			encrypted: false);
	}

	// タイトル画像
	public void LoadTitleImage(Callback callback, int bundleVersion, System.Object obj)
	{
		// No session id is sent, only os and a fixed cache=0, so this URL is the same for every
		// session.
		var queries = "os={0}&cache=0";
		var path = "starts/image";

		queries = string.Format(queries, (int)BeatOs.IOS);
		var fileName = GenerateFileName(path, queries);
		var url = GenerateUrl(path, fileName, queries);

		this.Load(callback: callback,
			url: url,
			version: bundleVersion,
			useCache: true,
			fileName: fileName,
			assetName: null,
			obj: obj,
			encrypted: false);
	}

	protected override byte[] DecryptAssetBundle(byte[] encryptedData)
	{
		// Null or empty input logs an error and returns null instead of throwing.
		if (encryptedData == null || encryptedData.Length <= 0)
		{
			Debug.LogError("Failed to decrypt assetbundle. Encrypted Data is empty.");
			return null;
		}

		// Rijndael.Create keeps its defaults (128-bit block, CBC, PKCS7 padding), so the data must
		// have been encrypted with those settings and this key and IV.
		using (var myRijndael = System.Security.Cryptography.Rijndael.Create())
		{
			myRijndael.Key = BeatEncryptionKey.Instance.encryptionKey.ToArray();
			myRijndael.IV = BeatEncryptionKey.Instance.encryptionIV.ToArray();

			var decryptor = myRijndael.CreateDecryptor(myRijndael.Key, myRijndael.IV);

			using (System.IO.MemoryStream outputStream = new System.IO.MemoryStream())
			using (System.IO.MemoryStream inputStream = new System.IO.MemoryStream(encryptedData))
			using (CryptoStream cryptoStream = new CryptoStream(inputStream, decryptor, CryptoStreamMode.Read))
			{
				// Reads in 1024-byte chunks until Read returns 0; padding is checked on the last
				// block, so a wrong key or corrupted data surfaces as a CryptographicException
				// from Read.
				byte[] curBuff = new byte[1024];
				int readSize = cryptoStream.Read(curBuff, 0, curBuff.Length);
				while (readSize > 0)
				{
					outputStream.Write(curBuff, 0, readSize);
					readSize = cryptoStream.Read(curBuff, 0, curBuff.Length);
				}
				cryptoStream.Flush();
				// ToArray copies the decrypted bytes out before the streams are disposed.
				return outputStream.ToArray();
			}
		}
	}

	// ゲーム用AssetBundle暗号化キー
	public void LoadEncryptionKey(Callback callback)
	{
		// サーバに送るのはセッションＩＤのみ。
		// UUIDやデバイス名等の個人に結びつく情報は送らない。

		var sid = BeatPrefs.GetSessionId();
		var queries = "sid={0}&os={1}";
		var path = "musics/mybgm";

		queries = string.Format(queries, WWW.EscapeURL(sid), (int)BeatOs.IOS);
		// Version is fixed at 1 and useCache is false; the key is read from the asset named
		// "encryption_key".
		var version = 1;
		var fileName = GenerateFileName(path, queries);
		var assetName = "encryption_key";
		var url = GenerateUrl(path, fileName, queries);

		this.Load(callback: callback,
			url: url,
			version: version,
			useCache: false,
			fileName: fileName,
			assetName: assetName,
			obj: null,
			encrypted: false);
	}
}
