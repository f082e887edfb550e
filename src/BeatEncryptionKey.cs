/*
 * Loads a key and IV as byte lists from an asset fetched through BeatAssetBundleLoader, then
 * notifies waiting GameObjects by SendMessage once parsing succeeds. Callers either check IsLoaded
 * or call Load with a handler name. Load needs a session id. A failed or malformed load leaves
 * IsLoaded false and notifies no one, so queued handlers wait for a later load that succeeds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BeatEncryptionKey : MonoBehaviour {
  private static BeatEncryptionKey mInstance;

  public static BeatEncryptionKey Instance {
    get {
      if (null == mInstance) {
        mInstance = FindObjectOfType(typeof(BeatEncryptionKey)) as BeatEncryptionKey;
        if (null == mInstance) {
          var baseObject = new GameObject("_BeatEncryptionKey");
          mInstance = baseObject.AddComponent<BeatEncryptionKey>();
        }
      }
      return mInstance;
    }
  }

  public List<byte> encryptionKey = new List<byte>();
  public List<byte> encryptionIV = new List<byte>();

  public bool IsLoaded { get; private set; }

  public GameObject eventHandler;
  public string functionName = "OnKeyLoad";
  public bool loadOnAwake;
  // 読み込み中に別の呼び出し元が来ても、それぞれに通知する
  private readonly List<KeyValuePair<GameObject, string>> _handlers = new List<KeyValuePair<GameObject, string>>();

  private void Awake() {
    // Destoryを防止
    DontDestroyOnLoad(gameObject);

    if (loadOnAwake) {
      Load();
    }
  }

  public void Load() {
    // Reset first, so callers see false while a reload is pending.
    IsLoaded = false;
    if (!BeatPrefs.ExistsSessionId()) {
      Debug.LogWarning("NO SESSION ID");
      return;
    }
    BeatAssetBundleLoader.Instance.LoadEncryptionKey(LoadEncryptionKeyCallback);
  }

  public void Load(GameObject eventHandler_, string functionName_) {
    // Each call with a handler still starts its own load. All queued handlers are notified
    // together by the first load that succeeds.
    _handlers.Add(new KeyValuePair<GameObject, string>(eventHandler_, functionName_));
    Load();
  }

  public void LoadEncryptionKeyCallback(SAAssetBundleLoader.Result loaderResult) {
    encryptionKey.Clear();
    encryptionIV.Clear();

    if (loaderResult.data == null) {
      Debug.LogError("mainAsset is null.");
      BeatMessageBox.ShowError(loaderResult);
      return;
    }

    TextAsset mainAsset = (TextAsset)loaderResult.data;
    string keyText = mainAsset.text;

    // Parsing
    char[] cs = { '\r', '\n' };
    // The text needs at least two non-empty lines. CR and LF both split, so either line ending
    // works.
    string[] lines = keyText.Split(cs, StringSplitOptions.RemoveEmptyEntries);
    if (lines.Length < 2) {
      Debug.LogError("invalid format: " + keyText);
      return;
    }

    char[] divs = { ',' };
    // Each line holds comma-separated decimal bytes, so "10,20\r\n30" gives key [10,20] and IV
    // [30]. byte.Parse throws on text outside 0 to 255, such as "256", and IsLoaded then stays
    // false.
    string[] keys = lines[0].Split(divs);
    foreach (string k in keys) {
      encryptionKey.Add(byte.Parse(k));
    }

    string[] ivs = lines[1].Split(divs);
    foreach (string iv in ivs) {
      encryptionIV.Add(byte.Parse(iv));
    }

    IsLoaded = true;

    // 渡されているなら送信
    if (eventHandler) {
      // The handler set in the Inspector is notified on every successful load and is never
      // removed.
      eventHandler.SendMessage(functionName);
    }
    // The list is copied and cleared before sending, so a handler that calls Load again is queued
    // for the next load instead of changing this loop. Destroyed GameObjects are skipped.
    var handlers = _handlers.ToArray();
    _handlers.Clear();
    foreach (var handler in handlers) {
      if (handler.Key) {
        handler.Key.SendMessage(handler.Value);
      }
    }
  }
}
