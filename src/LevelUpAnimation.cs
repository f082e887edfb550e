/*
 * Animates the exp bar and level label from a before state to an after state. StartAnimation sets
 * the start values and unpauses Update, which every sliderFillRate seconds advances the bar by
 * sliderStep and wraps to the next level at 1.0. When the target level and ratio are reached, it
 * waits for the sound, sets IsCompleted and runs the callback.
 */
using UnityEngine;
using System;
using System.Collections;

public class LevelUpAnimation : MonoBehaviour
{
	public UISlider nextExpBar;
	public UILabel level;
	public float sliderFillRate = 0.05f;
	public float sliderStep = 0.025f;
	public AudioClip sliderSound;

	private bool _firstDraw = true;
	private float _elapsedTime;
	private int _currentLevel;
	private int _levelAfter;
	private int _levelBefore;
	private float _cardNextExp;
	private bool _stopLevelUp;	
	private bool _isLevelUp;
	private Action _callback;
	
	/// <summary>
	/// Set only in ShowResultView, and Reset does not clear it, so once true it stays true.
	/// </summary>
	public bool IsCompleted { get; private set; }

	void Awake()
	{
		// Stays paused until StartAnimation is called.
		_stopLevelUp = true;
		if (sliderSound != null)
		{
			if (audio == null)
			{
				gameObject.AddComponent<AudioSource>();
			}
			audio.playOnAwake = false;
			audio.loop = false;
			audio.clip = sliderSound;
		}
	}

	public void StartAnimation(int levelBefore, int levelAfter, float nextExpBefore, float nextExpAfter, Action callback)
	{
		Reset();
		_stopLevelUp = false;
		level.text = levelBefore.ToString();
		// A ratio of 1.0 or more is shown as an empty bar.
		nextExpBar.sliderValue = (nextExpBefore < 1.0f) ? nextExpBefore : 0.0f;
		_currentLevel = levelBefore;
		_levelBefore = levelBefore;
		_levelAfter = levelAfter;
		_cardNextExp = (nextExpAfter < 1.0f) ? nextExpAfter : 0.0f;

		_isLevelUp = (levelBefore < levelAfter);
		_callback = callback;

		// The slider sound plays only if the bar will actually move.
		if (_isLevelUp || nextExpBefore < nextExpAfter)
		{
			if (sliderSound != null)
			{
				audio.clip = sliderSound;
				PlaySE();
			}
		}
	}

	public void Reset()
	{
		_elapsedTime = 0.0f;
		_currentLevel = 0;
		_levelAfter = 0;
		_cardNextExp = 0.0f;
		_firstDraw = true;
	}

	void Update() {
		if (!_stopLevelUp)
		{
			DrawExpBar();
		}
	}

	void DrawExpBar() {
		_elapsedTime += Time.deltaTime;

		if (_elapsedTime >= sliderFillRate)
		{
			float nextExp = nextExpBar.sliderValue;
			// The first tick redraws the start value without stepping. With the defaults 0.025 and
			// 0.05, a full bar takes 40 ticks, about two seconds.
			if (!_firstDraw)
			{
				nextExp += sliderStep;
			}
			_elapsedTime = 0.0f;

			if (nextExp >= 1.0f)
			{
				_currentLevel++;
				nextExp = 0.0f;
				PlaySE();
			}

			// Overshooting the target level snaps to the final level and ratio.
			if (_currentLevel > _levelAfter)
			{
				_currentLevel = _levelAfter;
				nextExp = _cardNextExp;
			}

			if (_currentLevel == _levelAfter && nextExp >= _cardNextExp)
			{
				StartCoroutine(ShowResultView());
				_stopLevelUp = true;
			}

			level.text = _currentLevel.ToString();	
			nextExpBar.sliderValue = nextExp;

			_firstDraw = false;
		}
	}
	
	void PlaySE()
	{
		if (audio != null && audio.clip != null)
		{
			audio.Stop();
			// Stopping first restarts the clip at each level wrap.
			audio.Play();
		}
	}

	IEnumerator ShowResultView()
	{
		// wait until sliderSound is finished
		if (sliderSound != null)
		{
			// Polls once per frame until the sound ends.
			while (audio.isPlaying) { yield return 0; }
		}
		IsCompleted = true;
		if (_callback != null)
		{
			_callback();
		}
	}
}
