/*
 * Chooses a scene's background music in Awake by calling the persistent BeatAudioController
 * according to the type set in the Inspector.
 */
using UnityEngine;

public class BeatBGMSelector : MonoBehaviour {
  public enum BgmType {
    Default,
    Favorite,
    Disabled,
    Title
  };

  public BgmType type;

  private void Awake() {
    // Uses FindObjectOfType rather than Instance, so a scene without a controller only logs a
    // warning instead of creating one.
    var bgmController = FindObjectOfType(typeof(BeatAudioController)) as BeatAudioController;
    if (bgmController == null) {
      Debug.LogWarning("Not Found BeatAudioController");
      return;
    }
    switch (type) {
      case BgmType.Default:
        bgmController.SetEnabled(true);
        bgmController.PlayDefaultBGM();
        break;
      case BgmType.Favorite:
        bgmController.SetEnabled(true);
        bgmController.PlayFavoriteBGM();
        break;
      case BgmType.Title:
        bgmController.SetEnabled(true);
        bgmController.PlayTitleBGM();
        break;
      // Disabled turns off the sources and listener without changing the assigned clip.
      case BgmType.Disabled:
        bgmController.SetEnabled(false);
        break;
    }
  }
}
