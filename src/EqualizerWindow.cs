/*
 * Shows an audio source's frequency spectrum as stepped bars, each bound to one frequency. Each
 * frame, while the component is active and the source is playing, ShowSpectrum takes a
 * Hamming-windowed FFT and maps each gauge's frequency to a bin. It blends values over three
 * frames and snaps the displayed fill to multiples of sizePerGraduation. OnActivate can pause
 * updates and clear the bars.
 */
using UnityEngine;

public class EqualizerWindow : MonoBehaviour {
    const int averageSampleCount = 2;

    [System.Serializable]
    public class SpectrumGauge {
        public UIFilledSprite sprite;
        public int frequency;
    }
    
    public SpectrumGauge[] gauges;
    public AudioSource audioSource;
    public float sizePerGraduation = 0.2f;
    public int numSamples = 128;
    float _maxFrequency;

    float[] _samples;
    float[] _samplesAverage;
    int _currentSampleCount;
    
    bool _activated = true;
	void Start ()
	{
        _samples = new float[numSamples];
        _samplesAverage = new float[numSamples];
        
        // The highest representable frequency is half the output rate, computed by integer
        // division: 48000 gives 24000.
        _maxFrequency = AudioSettings.outputSampleRate / 2;
        Reset();
	}

    void Update()
    {
        if (_activated && audioSource != null && audioSource.isPlaying) {
            ShowSpectrum();
        }
    }

    /// <summary>
    /// Converts an amplitude to decibels relative to 1.0, then adds shift. 0.1 gives -20 dB, and
    /// zero gives negative infinity.
    /// </summary>
    float CaldDecibel (float value, float shift = 0)
    {
        const float equivalent0dB = 1;    // Full scale sine wave
        float dB = 20.0F*Mathf.Log10(value/equivalent0dB);
        return dB + shift;
    }

    float IndexToFrequency(int index)
    {
        return index * _maxFrequency / numSamples;
    }

    /// <summary>
    /// Bins are spaced _maxFrequency / numSamples apart. At 24000 and 128 bins, 1000 Hz gives 5.33,
    /// which rounds to bin 5. Results past the end are clamped to the last bin.
    /// </summary>
    int FrequencyToIndex (float frequency)
    {
        int index = Mathf.RoundToInt(frequency / _maxFrequency * numSamples);
        if (index >= numSamples) {
            index = numSamples - 1;
        }
        return index;
    }

	void ShowSpectrum ()
	{
        audioSource.GetSpectrumData(_samples, 0, FFTWindow.Hamming);
        
        for (int j=0; j<gauges.Length; j++) {
            SpectrumGauge gauge = gauges[j];
            int index = FrequencyToIndex(gauge.frequency);
            // Spectrum magnitudes are small, so they are scaled by 10 before display.
            float sample = _samples[index] * 10;
            if (_currentSampleCount!=0) {
                sample = (_samplesAverage[index] + sample)/2;
            }
            if (_currentSampleCount >= averageSampleCount) {
                // The factors of ten cancel, so this rounds sample to the nearest graduation. For
                // example, 0.47 with size 0.2 gives 2.35, which rounds to 2 for a fill of 0.4.
                gauge.sprite.fillAmount =  Mathf.RoundToInt((10 * sample)/(10 * sizePerGraduation)) * sizePerGraduation;
                _samplesAverage[index] = 0;
            } else {
                _samplesAverage[index] = sample;
            }
        }
        
        if (_currentSampleCount >= averageSampleCount) {
            _currentSampleCount = 0;
        } else {
            _currentSampleCount++;
        }
	}
	
	public void Reset ()
    {
        foreach (SpectrumGauge gauge in gauges)
        {
            gauge.sprite.fillAmount = 0;
        }
    }
    
    /// <summary>
    /// Deactivating clears every bar at once, because Update stops calling ShowSpectrum and the
    /// bars would otherwise stay frozen.
    /// </summary>
    void OnActivate(bool activated)
    {
    	_activated = activated;
        if (!activated) {
            Reset();
        }
    }
}
