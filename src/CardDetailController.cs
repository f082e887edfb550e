/*
 * Shows one card's detail modal: the full image and, unless it is image-only, the card's bonus,
 * level, progress to the next level and music title. The evolution button appears only when a
 * CardController is given and its panel is open. Choosing the button hands the card and thumbnail
 * back to that controller and closes the modal.
 */
using UnityEngine;

public class CardDetailController : SceneController {

	public UILabel bonus;
	public UILabel level;
	public UILabel nextExp;
	public UISlider nextExpBar;
	public UILabel musicTitle;
	public NGUIExSpriteChanger reinforceButton;
	public UITexture cardImage;
	public NGUIExUIMove favoriteButton;
	public GameObject infoBox;

	CardController _cardController;
	UserInfo.MyCard _userCard;
	Texture2D _thumbnail;
	CardList.CardInfo _cardInfo;
	MusicList.MusicInfo _musicInfo;
	bool _imageOnly;

	/// <summary>
	/// Hides the image until the full image arrives, keyed by card id and the original-image
	/// timestamp, and fills the labels right away.
	/// </summary>
	public void Initialize(CardController cardController, UserInfo.MyCard userCard,
	                       Texture2D thumbnail, CardList.CardInfo cardInfo, MusicList.MusicInfo musicInfo)
	{
		_cardController = cardController;
		_userCard = userCard;
		_thumbnail = thumbnail;
		_cardInfo = cardInfo;
		_musicInfo = musicInfo;

		cardImage.enabled = false;
		infoBox.SetActive(true);

		BeatAssetBundleLoader.Instance.LoadCardImage(LoadCardImageCallback, _userCard.card_id, (int)_cardInfo.last_changed_time_original, null);

		UpdateUI();
	}

	/// <summary>
	/// With no controller, UpdateUI hides the evolution button and the handlers below skip calling
	/// back.
	/// </summary>
	public void Initialize(UserInfo.MyCard userCard,
	                       CardList.CardInfo cardInfo, MusicList.MusicInfo musicInfo)
	{
		Initialize(null, userCard, null, cardInfo, musicInfo);
	}

	/// <summary>
	/// Image-only mode hides the info box and makes UpdateUI skip every label, so no user card is
	/// needed.
	/// </summary>
	public void InitializeOnlyImage(CardList.CardInfo cardInfo)
	{
		_cardInfo = cardInfo;
		cardImage.transform.SetLocalPositionY(0);

		_imageOnly = true;
		cardImage.enabled = false;
		infoBox.SetActive(false);

		BeatAssetBundleLoader.Instance.LoadCardImage(LoadCardImageCallback, _cardInfo.card_id, (int)_cardInfo.last_changed_time_original, null);

		UpdateUI();
	}

	void LoadCardImageCallback(SAAssetBundleLoader.Result result)
	{
		if(result.data != null)
		{
			cardImage.mainTexture = (Texture2D)result.data;
			cardImage.enabled = true;
		}
	}

	void UpdateUI()
	{
		if(!_imageOnly)
		{
			bonus.text = _userCard.BonusPercentage().ToString();
			level.text = _userCard.level.ToString();
			// Ratio to percent: 0.374 gives 37.
			nextExp.text = Mathf.RoundToInt(_userCard.RatioToNextLevel() * 100).ToString(); // Percentage
			nextExpBar.sliderValue = _userCard.RatioToNextLevel();
			musicTitle.text = _musicInfo.title;

			if(_cardController != null && _cardController.IsEvolutionPanelOpen)
			{
				reinforceButton.gameObject.SetActive(true);
				// Sprite 1 means this card would be added as material, because a base card exists.
				if(_cardController.IsBaseCardSet)
				{
					reinforceButton.SetSprite(1); // Sozai
				}
				else
				{
					reinforceButton.SetSprite(0); // Set base card
				}

				favoriteButton.Restore();
			}
			else
			{
				reinforceButton.gameObject.SetActive(false);

				favoriteButton.Move();
			}
		}
	}

	void OnSetMyCard()
	{
		BeatAPI.Instance.SetMyCard(_userCard.user_card_id, SetMyCardCallback, true);
	}

	void SetMyCardCallback(BeatAPIResponse response)
	{
		if(response.Success)
		{
			BeatMessageBox.Show(Localization.instance.Get("success_set_my_card"), null);

			// Reloading refreshes the card screen; without a controller, only the message shows.
			if(_cardController != null)
			{
				_cardController.ReloadUserInfo();
			}
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	void OnSetCardForEvolution()
	{
		if(_cardController != null)
		{
			_cardController.AddCardForEvolution(_userCard, _thumbnail);
		}

		CloseButton closeButton = GetComponentInChildren<CloseButton>();
		closeButton.Close();
	}
}
