/*
 * Serves card images and thumbnails from an in-memory SATextureCache. On a miss it falls back to
 * BeatAssetBundleLoader and adds the loaded texture to the cache before passing the result on.
 * Awake finds or adds both helpers on the same GameObject and must run before any load call.
 */
using UnityEngine;

// テクスチャをメモリキャッシュしてから、BeatAssetBundleLoaderを呼ぶ。
public class BeatCachedAssetBundleLoader : MonoBehaviour {
  private SATextureCache textureCache;
  private BeatAssetBundleLoader loader;

  private void Awake() {
    textureCache = GetComponent<SATextureCache>();
    if (textureCache == null) {
      textureCache = gameObject.AddComponent<SATextureCache>();
    }
    loader = GetComponent<BeatAssetBundleLoader>();
    if (loader == null) {
      loader = gameObject.AddComponent<BeatAssetBundleLoader>();
    }
  }

  /// <summary>
  /// Full images and thumbnails use different prefixes, so one card id caches both separately.
  /// bundleVersion is not part of the key, so a cached texture is returned whatever version is
  /// asked for.
  /// </summary>
  private string MakeCardImageKey(int cardId) {
    return "card_" + cardId;
  }

  private string CardImageThumbKey(int cardId) {
    return "cardt_" + cardId;
  }

  public void CancelAllQueue() {
    loader.CancelAllQueue();
  }

  public void LoadCardImage(SAAssetBundleLoader.Callback callback,
    int cardId,
    int bundleVersion,
    object obj) {
    string key = MakeCardImageKey(cardId);
    Texture2D texture = textureCache.Get(key);
    // A hit calls back at once, inside this call, with a result built around the cached texture
    // and no error.
    if (texture != null) {
      callback(new SAAssetBundleLoader.Result(null, texture, new Object[] { texture }, obj, null,
        BeatErrorCode.NoError, BeatErrorHandleType.NotError, string.Empty));
      return;
    }
    loader.LoadCardImage((resp) => LoadCardImageCallback(resp, key, callback),
      cardId, bundleVersion, obj);
  }

  private void LoadCardImageCallback(
    SAAssetBundleLoader.Result result,
    string key,
    SAAssetBundleLoader.Callback callback) {
    // Data that is not a Texture2D is cached as null. The callback still receives the original
    // result.
    textureCache.Add(key, result.data as Texture2D);
    callback(result);
  }

  public void LoadCardImageThumb(SAAssetBundleLoader.Callback callback,
      int cardId,
      int bundleVersion,
      object obj) {
    string key = CardImageThumbKey(cardId);
    Texture2D texture = textureCache.Get(key);
    if (texture != null) {
      callback(new SAAssetBundleLoader.Result(null, texture, new Object[] { texture }, obj, null,
        BeatErrorCode.NoError, BeatErrorHandleType.NotError, string.Empty));
      return;
    }
    loader.LoadCardImageThumb((resp) => LoadCardImageCallback(resp, key, callback),
      cardId, bundleVersion, obj);
  }
}
