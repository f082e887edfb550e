/*
 * Drives a row of fill sprites from the raw output waveform of an audio source while it plays.
 * Start sizes the buffers and clears the gauges. Each frame, ShowSpectrum reads samples, blends
 * them across frames and writes fill amounts once per averaging cycle.
 */
using UnityEngine;

public class EqualizerGauge : MonoBehaviour {
    public UIFilledSprite[] gauges;
    public AudioSource audioSource;
    int numSamples = 10;
    int averageSampleCount = 2;

    float[] _samples;
    float[] _samplesAverage;
    int _currentSampleCount;
    int _frameCount;

    void Start()
	{
        // The buffer holds at least one sample per gauge, so the gauge loop never reads past its
        // end.
        numSamples = Mathf.Max(numSamples, gauges.Length);
        _samples = new float[numSamples];
        _samplesAverage = new float[numSamples];
        Reset();
	}    
    
	void Update ()
	{
        if (audioSource != null && audioSource.isPlaying) {
            ShowSpectrum();
        }       
	}
	
	void ShowSpectrum ()
	{
		audioSource.GetOutputData(_samples, 0);
        for (int i=0; i<gauges.Length; i++) {
            float sample = Mathf.Abs(_samples[i] * 2.0f);
            // With averageSampleCount 2 the counter runs 0, 1, 2. Frame 0 stores the raw value.
            // Frame 1 averages it with the stored one. Frame 2 averages again, shows the result
            // and clears the slot, so gauges change every third frame.
            if (_currentSampleCount!=0) {
                sample = (_samplesAverage[i] + sample)/2;
            }
            if (_currentSampleCount >= averageSampleCount) {
                gauges[i].fillAmount = sample;
                _samplesAverage[i] = 0;
            } else {
                _samplesAverage[i] = sample;
            }
        }

        if (_currentSampleCount >= averageSampleCount) {
            _currentSampleCount = 0;
        } else {
            _currentSampleCount++;
        }
	}
    
    public void Reset()
    {
        foreach (UIFilledSprite gauge in gauges)
        {
            gauge.fillAmount = 0;
        }
    }
}
