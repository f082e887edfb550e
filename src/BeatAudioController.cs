/*
 * Keeps one background-music and sound-effect player alive across scenes and chooses which track
 * it plays. The favorite and title paths chain asynchronous API callbacks, and each step falls
 * back to defaultBgm when it fails. Both end in LoadBGM, which stores the chosen id and cache flag
 * in fields and waits for BeatEncryptionKey. It then fetches the music list and loads the clip
 * through BeatAssetBundleLoader before handing it to PlayBGM. Public methods that touch an
 * AudioSource check it for null first.
 */
using UnityEngine;

public class BeatAudioController : MonoBehaviour {
  public AudioClip defaultBgm;
  public AudioSource _audioSourceBGM;
  public AudioSource _audioSourceSE;
  private static BeatAudioController mInstance;

  /// <summary>
  /// On first use this searches the scene. If no controller is found it creates a new GameObject
  /// with the component, and that object has no AudioSources assigned, so its playback calls do
  /// nothing.
  /// </summary>
  public static BeatAudioController Instance {
    get {
      if (null == mInstance) {
        mInstance = FindObjectOfType(typeof(BeatAudioController)) as BeatAudioController;
        if (null == mInstance) {
          var baseObject = new GameObject("_BeatBGMController");
          mInstance = baseObject.AddComponent<BeatAudioController>();
        }
      }
      return mInstance;
    }
  }

  private UserInfo _userInfo;
  private MusicList _musicList;
  private int _playMusicId;
  private bool _cacheOnly;
  private bool _stoppedBGM;

  private void Awake() {
    // When the helper reports a duplicate, this copy returns before claiming mInstance, so the
    // first controller stays in charge.
    if (BeatUtil.DestroyIfAlreadyExists(gameObject, GetType())) {
      return;
    }

    mInstance = this;

    DontDestroyOnLoad(gameObject);

    // Add AudioListener if not in scene
    var listener = FindObjectOfType(typeof(AudioListener)) as AudioListener;
    // Only adds a listener when the scene has none, which avoids a second listener.
    if (listener == null) {
      gameObject.AddComponent<AudioListener>();
    }
  }

  private void Start() {
    if (_audioSourceBGM == null) {
      return;
    }

    // A negative stored volume is skipped, which leaves the AudioSource's own volume in place.
    var volume = BeatPrefs.GetVolume();
    if (volume >= 0) {
      SetBGMVolume(volume);
    }
  }

  /// <summary>
  /// 音楽をかける場合はTrue。
  /// </summary>
  /// <param name="enabled">If set to <c>true</c> enabled.</param>
  public void SetEnabled(bool enabled) {
    // Disabling the components silences them but keeps their clips assigned.
    if (_audioSourceBGM != null) {
      _audioSourceBGM.enabled = enabled;
    }
    if (_audioSourceSE != null) {
      _audioSourceSE.enabled = enabled;
    }

    // AudioListenerがコンポーネントのままだとScene移動後にエラーがでる。
    var listener = GetComponent<AudioListener>();
    if (listener != null) {
      listener.enabled = enabled;
    }
  }

  public void PlayDefaultBGM() {
    PlayBGM(defaultBgm);
  }

  public void StopBGM() {
    if (_audioSourceBGM == null) {
      return;
    }
    // The flag tells a running one-shot coroutine not to resume the looping track when it ends.
    // Only StartPlayOneShot clears it.
    _stoppedBGM = true;
    _audioSourceBGM.Stop();
  }

  public void PlayBGMOneShot(AudioClip audioClip) {
    if (_audioSourceBGM == null) {
      return;
    }
    // Started by method name, with the clip as its single argument.
    StartCoroutine("StartPlayOneShot", audioClip);
  }

  /// <summary>
  /// Plays audioClip once on the BGM source, polling once per frame until it stops. It then puts
  /// back the clip that was there before and restores looping.
  /// </summary>
  private System.Collections.IEnumerator StartPlayOneShot(AudioClip audioClip) {
    var oldClip = _audioSourceBGM.clip;
    _audioSourceBGM.Stop();

    _audioSourceBGM.clip = audioClip;
    _audioSourceBGM.loop = false;
    _audioSourceBGM.Play();
    // Cleared here so that only a StopBGM issued during the one-shot blocks the resume at the end.
    _stoppedBGM = false;
    while (_audioSourceBGM.isPlaying) {
      yield return 0;
      // If another call swapped the clip mid-play, looping is restored for that new clip and the
      // old clip is not put back.
      if (_audioSourceBGM.clip != audioClip) {
        _audioSourceBGM.loop = true;
        yield break; // stop playing oneShot
      }
    }

    // A one-shot that StopBGM or SetEnabled(false) ended leaves the old clip set but not playing.
    _audioSourceBGM.clip = oldClip;
    _audioSourceBGM.loop = true;
    if (!_stoppedBGM && _audioSourceBGM.enabled) {
      _audioSourceBGM.Play();
    }
  }

  /// <summary>
  /// When the same clip is already playing, the call returns without restarting it. A stopped
  /// source with the same clip is started again.
  /// </summary>
  public void PlayBGM(AudioClip audioClip) {
    if (_audioSourceBGM == null) {
      return;
    }
    // If playing the same song, do not switch.
    if (_audioSourceBGM.isPlaying && _audioSourceBGM.clip.Equals(audioClip)) {
      return;
    }
    _audioSourceBGM.clip = audioClip;
    _audioSourceBGM.Play();
  }

  public void PlaySE(AudioClip audioClip) {
    if (_audioSourceSE == null) {
      return;
    }
    // Stopping first means a new effect cuts off any effect still playing on this single source.
    _audioSourceSE.Stop();
    _audioSourceSE.clip = audioClip;
    _audioSourceSE.Play();
  }

  public void PlayFavoriteBGM() {
    if (_audioSourceBGM == null) {
      return;
    }
    BeatAPI.Instance.GetUserInfo(GetUserInfoCallback, true, false);
  }

  public void PlayTitleBGM() {
    if (_audioSourceBGM == null) {
      return;
    }
    // Without a session id the API route is skipped and the default track plays.
    if (BeatPrefs.ExistsSessionId()) {
      BeatAPI.Instance.GetTitleMusicInfo(GetTitleMusicInfoCallback, false);
    } else {
      PlayDefaultBGM();
    }
  }

  private void GetTitleMusicInfoCallback(BeatAPIResponse response) {
    if (response.Success) {
      var titleMusicInfo = (TitleMusicInfo)response;
      Debug.Log("BeatAudioController: Title music id=" + titleMusicInfo.music_id);
      // cacheOnly is true here, so an uncached title track plays the default instead of calling
      // LoadPlayBGM.
      LoadBGM(titleMusicInfo.music_id, true);
    } else {
      PlayDefaultBGM();
    }
  }

  public void SetBGMVolume(float volume) {
    if (_audioSourceBGM == null) {
      return;
    }
    _audioSourceBGM.volume = volume;
  }

  public float GetBGMVolume() {
    if (_audioSourceBGM == null) {
      return 0f;
    }
    return _audioSourceBGM.volume;
  }

  public bool IsPlayingBGM() {
    if (_audioSourceBGM == null) {
      return false;
    }
    return _audioSourceBGM.isPlaying;
  }

  // Load Favorite Card
  private void GetUserInfoCallback(BeatAPIResponse response) {
    if (response.Success) {
      _userInfo = (UserInfo)response;
      // Without a favorite card, the last downloaded track is tried, then the default.
      var myCard = _userInfo.GetMyCard();
      if (myCard != null) {
        Debug.Log("BeatAudioController: Play Favorite Music");
        BeatAPI.Instance.GetCardDetail(myCard.card_id, GetCardDetailCallback, false, false);
      } else {
        PlayDownloadedMusic();
      }
    } else {
      PlayDefaultBGM();
    }
  }

  private void PlayDownloadedMusic() {
    var lastDlMusic = BeatPrefs.GetLastDownloadMusicId();
    // Zero is treated as no recorded download.
    if (lastDlMusic != 0) {
      Debug.Log("BeatAudioController: Play Last Downloaded Music");
      LoadBGM(lastDlMusic);
    } else {
      Debug.Log("BeatAudioController: Play Default Music");
      PlayDefaultBGM();
    }
  }

  private void GetCardDetailCallback(BeatAPIResponse response) {
    if (response.Success) {
      var cardDetail = (CardDetail)response;
      // The card's track is loaded only when HasMusic reports the user owns it.
      if (_userInfo.HasMusic(cardDetail.music_id)) {
        LoadBGM(cardDetail.music_id);
      } else {
        // We don't have the music, play last downloaded music or default
        PlayDownloadedMusic();
      }
    } else {
      PlayDefaultBGM();
    }
  }

  /// <summary>
  /// The request is stored in fields that GetMusicListCallback reads later, so a second call before
  /// the callbacks arrive replaces the id and flag for the first. The key must be loaded before the
  /// music list is requested. If it is not, Load calls OnKeyLoad back on this GameObject by name.
  /// </summary>
  private void LoadBGM(int musicId, bool cacheOnly = false) {
    _cacheOnly = cacheOnly;
    _playMusicId = musicId;
    if (BeatEncryptionKey.Instance.IsLoaded) {
      OnKeyLoad();
    } else {
      BeatEncryptionKey.Instance.Load(gameObject, "OnKeyLoad");
    }
  }

  private void OnKeyLoad() {
    // Checked again before the list request. If the key is missing, this only logs and the current
    // music keeps playing.
    if (BeatEncryptionKey.Instance.IsLoaded) {
      BeatAPI.Instance.GetMusicList(GetMusicListCallback, false, false);
    } else {
      Debug.LogError("Failed to load encryption key");
    }
  }

  private void GetMusicListCallback(BeatAPIResponse response) {
    if (response.Success) {
      var musicList = (MusicList)response;
      var musicInfo = musicList.Get(_playMusicId);
      // last_changed_time_play is cast to int and serves as the version for both the cache check
      // and the load.
      if (_cacheOnly
        && !BeatAssetBundleLoader.Instance.IsPlayBGMCached(_playMusicId, (int)musicInfo.last_changed_time_play)) {
        Debug.Log("BeatAudioController: No Cache. Play Default BGM");
        PlayDefaultBGM();
      } else {
        BeatAssetBundleLoader.Instance.LoadPlayBGM(_playMusicId, (int)musicInfo.last_changed_time_play, LoadMyCardBGMCallback);
      }
    } else {
      PlayDefaultBGM();
    }
  }

  private void LoadMyCardBGMCallback(SAAssetBundleLoader.Result result) {
    // A load without data leaves whatever music is already playing.
    if (result.data != null) {
      PlayBGM((AudioClip)result.data);
    }
  }
}
