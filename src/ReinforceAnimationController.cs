/*
 * Plays the card-enhancement result. Initialize sets the card images, the labels and the starting
 * experience bar, and hides the result widgets. Play activates the object. Update then waits until
 * targetAnimation has stopped and steps the bar through DrawExpBar. Each step adds 0.1 to the bar;
 * at 1 the bar wraps to 0, the level goes up and a sound plays. Stepping stops once the final
 * level and its target fraction are reached, and the result widgets and next button appear. Bar
 * values are fractions from 0 to 1, shown as percentages.
 */
using UnityEngine;

public class ReinforceAnimationController : MonoBehaviour
{
    public Animation targetAnimation;
    public UIButtonMessage nextButton;
    public MeshRenderer baseCard;
    public UITexture[] sozaiCards;
    public UILabel levelBefore;
    public UILabel levelAfter;
    public UILabel title;
    public UILabel level;
    public UISprite success;
    public UILabel bonus;
    public UILabel nextExp;
    public UISlider nextExpBar;
    /// <summary>
    /// Seconds between bar steps, not an amount of fill: each step adds 0.1, so a full bar takes
    /// ten steps, about 0.5 s at the default.
    /// </summary>
    public float sliderFillRate = 0.05f;

    private float _elapsedTime;
    private bool _firstDraw = true;
    private int _currentLevel;
    private int _levelAfter;
    private float _cardNextExp;
    private bool _stopLevelUp = false;
    private bool _soundPlayed = false;

    void Awake()
    {
    }

    void Start()
    {

    }

    public void Initialize(GameObject caller, 
                           Texture2D baseCardImage, 
                           Texture2D[] sozaiCardImages, 
                           string cardName, 
                           int cardLevelBefore, 
                           int cardLevelAfter, 
                           int cardBonus, 
                           float cardNextExpAfter, 
                           float cardNextExpBefore)
    {
        nextButton.target = caller;

        if (baseCardImage != null)
        {
            baseCard.material.mainTexture = baseCardImage;
        }

        if (sozaiCardImages != null)
        {
            for (int i = 0; i < sozaiCards.Length; i++)
            {
                // Slots beyond the supplied images are hidden; with a null array every slot keeps
                // its current texture.
                if (sozaiCardImages.Length > i)
                {
                    sozaiCards[i].mainTexture = sozaiCardImages[i];
                }
                else
                {
                    sozaiCards[i].gameObject.SetActive(false);
                }
            }
        }

		Debug.Log(cardNextExpAfter);
		Debug.Log(cardNextExpBefore);

        bonus.text = cardBonus.ToString();
        level.text = levelBefore.text = cardLevelBefore.ToString();
        levelAfter.text = cardLevelAfter.ToString();
        // A value of 1 or more starts the bar empty, and the same rule sets the target in
        // _cardNextExp.
        nextExpBar.sliderValue = (cardNextExpBefore < 1) ? cardNextExpBefore : 0;
        nextExp.text = (nextExpBar.sliderValue * 100).ToString();
        title.text = cardName;

        EnableResultView(false);

        _currentLevel = cardLevelBefore;
        _levelAfter = cardLevelAfter;
        _cardNextExp = (cardNextExpAfter < 1) ? cardNextExpAfter : 0;
        _firstDraw = true;
		// Passes the number of material images supplied to the animation's AnimationController, or
		// 0 for a null array.
		targetAnimation.GetComponent<AnimationController>().jumpNumber = (sozaiCardImages != null) ? sozaiCardImages.Length : 0; 
    }

    public void Play()
    {
		this.gameObject.SetActive (true); 
    }

    void Update()
    {
        // Nothing advances while targetAnimation plays. The first idle frame plays the sound once,
        // and each frame after that steps the bar until _stopLevelUp is set.
        if (!_stopLevelUp && !targetAnimation.GetComponent<Animation>().isPlaying)
        {
            if (!_soundPlayed)
            {
                PlaySE();
                _soundPlayed = true;
            }

            DrawExpBar();
        }
    }

    private void PlaySE()
    {
        if (audio != null)
        {
            audio.Play();
        }
    }

    private void DrawExpBar()
    {
        _elapsedTime += Time.deltaTime;
        if (_elapsedTime >= sliderFillRate)
        {
            float nextValue = nextExpBar.sliderValue;
            // The first step redraws the starting value without adding to it.
            if (!_firstDraw)
            {
                nextValue += 0.1f;
            }

            nextExp.text = Mathf.RoundToInt(nextValue * 100).ToString();

            _elapsedTime = 0.0f;
            if (nextValue >= 1)
            {
                _currentLevel++;
                nextValue = 0;
                nextExp.text = "0";

                PlaySE();
            }

            // Reached when the bar wraps at the final level, for example when the levels before
            // and after are both 5. The level is pulled back and the bar jumps to the target,
            // which ends the count-up below.
            if (_currentLevel > _levelAfter)
            {
                _currentLevel = _levelAfter;
                nextValue = _cardNextExp;
            }

            // Example: level 3 at 0.35 before, level 4 at 0.2 after. The steps show 0.35, 0.45 …
            // 0.95. Then 1.05 wraps to level 4 at 0, followed by 0.1 and 0.2. At that point this
            // branch shows 20, reveals the results and stops further drawing.
            if (_currentLevel == _levelAfter && nextValue >= _cardNextExp)
            {
                nextExp.text = Mathf.RoundToInt(_cardNextExp * 100).ToString();
                EnableResultView(true);
                _stopLevelUp = true;
            }

            level.text = _currentLevel.ToString();
            nextExpBar.sliderValue = nextValue;
            _firstDraw = false;
        }
    }

    private void EnableResultView(bool enabled)
    {
        levelAfter.transform.parent.gameObject.SetActive(enabled);
        success.gameObject.SetActive(enabled);
        nextButton.gameObject.SetActive(enabled);
        bonus.gameObject.SetActive(enabled);
    }
}
