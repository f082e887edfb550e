/*
 * Shows life as two sets of segment sprites, each lighting a count rounded up. The normal set is
 * used above redThreashold, and the red set at or below it. Initialize computes the value per
 * segment and fills the gauge to maxLife. Set skips all work when the life value is unchanged.
 */
using UnityEngine;

public class LifeGauge : MonoBehaviour {
    public UISprite[] gauges;
    public UISprite[] redGauges;
    public int redThreashold = 50;
    public int maxLife = 200; // max life

    float _lifesPerIndex;
    int _currentLife;

    public void Initialize(int maxLife_, int redThreashold_)
    {
        Reset();    
        maxLife = maxLife_;
        redThreashold = redThreashold_;
        // Segment size comes from the normal gauge count and is reused for the red set.
        _lifesPerIndex = (float)maxLife/gauges.Length;
        
        Set(maxLife);
    }

    public void Set(int life)
    {
        if (_currentLife == life) {
            return;
        }
        
        // With maxLife 200 and 10 segments, each covers 20, so life 45 rounds 2.25 up to 3
        // segments. If redThreashold is 50, those 3 are drawn in red and every normal segment is
        // hidden.
        int count = Mathf.CeilToInt(life/_lifesPerIndex);
        for (int i=0; i<gauges.Length; i++) {
            UISprite gauge = gauges[i];
            if (life <= redThreashold) {
                gauge.gameObject.SetActive(false);
            }
            else if (i < count) {
                gauge.gameObject.SetActive(true);
            } else {
                gauge.gameObject.SetActive(false);
            }
        }
        
                
        for (int i=0; i<redGauges.Length; i++) {
            UISprite gauge = redGauges[i];
            if (life > redThreashold) {
                gauge.gameObject.SetActive(false);
            }
            else if (i < count) {
                gauge.gameObject.SetActive(true);
            } else {
                gauge.gameObject.SetActive(false);
            }
        }
        
        _currentLife = life;
    }
    
    public void Reset()
    {
        foreach (UISprite gauge in gauges)
        {
            gauge.gameObject.SetActive(false);
        }
        
        foreach (UISprite gauge in redGauges)
        {
            gauge.gameObject.SetActive(false);
        }
        // Zeroing here means that a following Set with any non-zero life redraws the gauge.
        _currentLife = 0;
    }
}
