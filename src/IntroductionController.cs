/*
 * Chooses the screen's title and next scene by whether a SetupMusicGameConfig object exists. With
 * one, it shows the how-to-play title and OnStart loads PlayBeat; without one, it shows the
 * introduction title and OnStart loads Agreement.
 */
using UnityEngine;

public class IntroductionController : SceneController
{
	public NGUIExExclusiveIndicatorController indicatorController;

	public UISprite introductionTitle;
	public UISprite howToPlayTitle;

	public GameObject howToPlayImages;

	private string _nextScene;

	void Awake()
	{
		SetupMusicGameConfig setup = FindObjectOfType(typeof(SetupMusicGameConfig)) as SetupMusicGameConfig;
		if(setup != null)
		{
			introductionTitle.gameObject.SetActive(false);
			howToPlayTitle.gameObject.SetActive(true);
			_nextScene = "PlayBeat";
		}
		else
		{
			introductionTitle.gameObject.SetActive(true);
			howToPlayTitle.gameObject.SetActive(false);
			_nextScene = "Agreement";
		}
	}

	// Use this for initialization
	void Start () {
		if (indicatorController != null)
		{
			indicatorController.SetIndicators(0);
		}
	}

	void OnStart() {
		Application.LoadLevel(_nextScene);
	}
}
