/*
 * Binds a slider to background music volume. It restores the saved value on load and applies and
 * saves each change.
 */
using UnityEngine;

public class VolumeSlider : MonoBehaviour {
    public NGUIExExclusiveIndicatorController indicator;
    void Awake () {
        UISlider slider = gameObject.GetComponent<UISlider>();
        float volume = BeatPrefs.GetVolume();
        // A negative stored volume leaves the slider at its default position.
        if (volume >= 0) {
            slider.sliderValue = volume;
        }
    }
    
    void OnSliderChange (float stepValue)
    {
        if (indicator != null) {
            if (stepValue == 0) {
                indicator.ResetIndicators();
            } else {
                indicator.SetIndicators(0);
            }
        }
        // Volume is taken from the slider itself rather than stepValue, then applied to the music
        // and saved.
        UISlider slider = gameObject.GetComponent<UISlider>();
        BeatAudioController.Instance.SetBGMVolume (slider.sliderValue);
        BeatPrefs.SetVolume(slider.sliderValue);
    }    
}
