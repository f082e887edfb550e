/*
 * Lights a number of sprites in proportion to a fever value, rounding down to whole segments.
 * Initialize must run before Set, since it computes the value each segment represents.
 */
using UnityEngine;

public class FeverGauge : MonoBehaviour {
    public UISprite[] gauges;
    public float maxFever = 100.0f;
    
    float _feversPerIndex;
    float _currentFever;

    public void Initialize(float maxFever_, float currentFever)
    {
        // Reset zeros _currentFever, so a following Set(0) returns early, but every segment is
        // already hidden by then.
        Reset();
        maxFever = maxFever_;
        _feversPerIndex = maxFever/gauges.Length;
        
        Set(currentFever);
    }

    public void Set(float fever)
    {
        if (_currentFever == fever) {
            return;
        }
        
        // With maxFever 100 and 10 sprites, each segment covers 10, so fever 35 lights the first
        // 3.
        int count = Mathf.FloorToInt(fever/_feversPerIndex);
        for (int i=0; i<gauges.Length; i++) {
            UISprite gauge = gauges[i];
            if (i < count) {
                gauge.gameObject.SetActive(true);
            } else {
                gauge.gameObject.SetActive(false);
            }
        }
        
        _currentFever = fever;
    }
    
    public void Reset()
    {
        foreach (UISprite gauge in gauges)
        {
            gauge.gameObject.SetActive(false);
        }
        _currentFever = 0;
    }
}
