/*
 * Drives the card list screen and its evolution panel. Start chains three server requests (card
 * list, then user info, then music list), each callback issuing the next, and FinishStartup builds
 * the UI once all three are stored. UpdateUI fills the member filter once and restarts the
 * UpdateCards coroutine, which adds one card item per frame and queues its thumbnail. Cards chosen
 * for evolution go first to the base slot and then to the adding holder, and the card holder greys
 * each one out. OnEvolution sends them to the server, and EvolutionCallback plays the result
 * animation and clears the selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CardController : SceneController {

	public CardHolder cardHolder;
	public NGUIExImageTransporter transporter;
	public AddingCardHolder addingCardHolder;
	public BaseCard baseCard;
	public UILabel cardCount;
	public UILabel cardBoxCount;
	public NGUIExScaleExtender cardWindow;
	public GameObject footerMask;
	public UILabel toolTipUpper;
	public UILabel toolTipBellow;
	public NGUIExUIActivator evolutionButton;
	public TweenAlpha evolutionOpenButtonTween;
	public GameObject evolutionAnimationPrefab;
	public NGUIExUIScreen animationScreen;
	public NGUIExUIStepScroll memberSelector;
	public MemberSelectItemHolder memberSelectItemHolder;
	public Transform animationWindowBottomRight;
	public Transform animationWindowTopLeft;
	public TutorialController tutorialInOpen;
	public BeatCachedAssetBundleLoader thumbnailLoader;
	public UIDraggableCamera thumbCamera;

	/// <summary>
	/// Member name passed to UpdateCards; "ALL" lists every card and also adds the empty card box
	/// slots. It is set at the end of each build, and FinishStartup rebuilds with it.
	/// </summary>
	string _currentSelection = "ALL";

	/// <summary>
	/// Captured in Start, then shifted by half the transition move amount each time the panel opens
	/// or closes, and restored after every rebuild and transition.
	/// </summary>
	Vector3 _thumbCameraPosition;

	UserInfo _userInfo;
	CardList _cardList;
	MusicList _musicList;

	/// <summary>
	/// Result animation watched by Update so the animation screen may close once it stops.
	/// </summary>
	Animation _playingAnimation;
	/// <summary>
	/// Set once the filter items exist; later UpdateUI calls keep them, and OnSelectMember ignores
	/// clicks before then.
	/// </summary>
	bool _sortDisplayInitialized = false;

	SATransition _transition;

	void Awake()
	{
		_transition = GetComponentInChildren<SATransition>();
	}

	void Start () {
		// The drag transporter stays off until OnOpenEvolution opens the panel.
		GetComponentInChildren<NGUIExImageTransporter>().enabled = false;

		BeatAPI.Instance.GetCardList(GetCardListCallback, false, true);

		cardWindow.Extend(true);
		NGUIExUILoading.Show(true);

		if(thumbCamera != null)
		{
			_thumbCameraPosition = thumbCamera.transform.localPosition;
		}
	}

	void OnEnable()
	{
		// ModalManager may not exist yet, since Unity calls OnEnable before Start.
		if(ModalManager.Instance != null)
		{
			// Not changed on Card box shop
			GameObject shopModal = ModalManager.Instance.GetModal("Shop");
			if(shopModal != null)
			{
				ShopController shopController = shopModal.GetComponent<ShopController>();
				if(shopController.IsUpdateUserInfo)
				{
					// Treats the shop's user info as a server reply, which also refetches the
					// music list and rebuilds through FinishStartup.
					GetUserInfoCallback(shopController.UserInfo);
				}
			}
		}
	}

	void OnDestroy()
	{
		// Clear new card
		NewCardManager.Instance.Clear();
	}

	void GetCardListCallback(BeatAPIResponse response)
	{
		if(response.Success)
		{
			_cardList = (CardList)response;
			BeatAPI.Instance.GetUserInfo(GetUserInfoCallback, true, true);
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	void GetUserInfoCallback(BeatAPIResponse response)
	{
		if(response.Success)
		{
			_userInfo = (UserInfo)response;
			BeatAPI.Instance.GetMusicList(GetMusicListCallback, false, true);
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	/// <summary>
	/// Unlike GetUserInfoCallback, this skips the music list request and rebuilds with the stored
	/// list.
	/// </summary>
	void ReloadUserInfoCallback(BeatAPIResponse response)
	{
		if(response.Success)
		{
			_userInfo = (UserInfo)response;
			FinishStartup();
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	void GetMusicListCallback(BeatAPIResponse response)
	{
		if(response.Success)
		{
			_musicList = (MusicList)response;
			FinishStartup();
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	void FinishStartup()
	{
		// Runs after every successful startup or reload, so the modal manager is initialized and
		// the UI rebuilt each time.
		ModalManager.Instance.Initialize();
		StartCoroutine(UpdateUI(_currentSelection));
	}

	public void ReloadUserInfo()
	{
		BeatAPI.Instance.GetUserInfo(ReloadUserInfoCallback, false, false);
	}

	/// <summary>
	/// Refreshes the counts and the button, builds the filter on the first run only, then clears
	/// the evolution selection and rebuilds the list for memberName.
	/// </summary>
	IEnumerator UpdateUI(string memberName)
	{
		cardCount.text = _userInfo.CardCount.ToString();
		cardBoxCount.text = _userInfo.sum_card_box.ToString();

		// Evolution button
		UpdateEvolutionButton();

		// Sort
		if(!_sortDisplayInitialized)
		{
			memberSelectItemHolder.RemoveChildren();

			// The first argument is the key used for filtering; the second is only the label
			// shown.
			memberSelectItemHolder.AddMember("ALL", "EXILE", gameObject);

			IEnumerable<IGrouping<string, CardList.CardInfo>> sortedCardList = _cardList.GroupByCharacterName();
			if(sortedCardList != null)
			{
				foreach (IGrouping<string, CardList.CardInfo> group in sortedCardList)
				{
					string title = group.Key;
					memberSelectItemHolder.AddMember(title, title, gameObject);
				}
				// Waits one frame so the new items exist before the step scroller initializes over
				// them.
				yield return 0; // Wait add ends

				memberSelector.Initialize();
			}
			_sortDisplayInitialized = true;
		}

		// Card
		OnResetCards();
		// Started by name so OnSelectMember can stop it with StopCoroutine.
		StartCoroutine("UpdateCards", memberName);
	}

	void UpdateEvolutionButton()
	{
		evolutionButton.Activate(CanEvolution);
	}

	/// <summary>
	/// True only when a base card is chosen and the adding holder reports IsSet.
	/// </summary>
	bool CanEvolution
	{
		get { return baseCard.Card != null && addingCardHolder.IsSet; }
	}

	/// <summary>
	/// Cards come ordered by level, one per frame. Each is wired to the transporter and scroll
	/// camera, and its thumbnail is requested with the card list's thumbnail timestamp. The item is
	/// passed along so the callback can find it. Inside this method, cardCount is the local int,
	/// not the label field.
	/// </summary>
	IEnumerator UpdateCards(string memberName)
	{
		cardHolder.RemoveChildren();

		int cardCount = 0;
		IEnumerable<UserInfo.MyCard> cards = _userInfo.SelectCardByMemberNameOrderByLevel(_cardList, memberName);
		if(cards != null)
		{
			int index = 0;
			foreach (UserInfo.MyCard card in cards)
			{
				index++;
				GameObject cardItem = cardHolder.AddCard(card);
				cardItem.GetComponent<NGUIExTransportable>().transporter = transporter;
				cardItem.GetComponent<UIDragCamera>().draggableCamera = cardHolder.draggableCamera;

				uint timestamp = _cardList.Get(card.card_id).last_changed_time_thumb;
				thumbnailLoader.LoadCardImageThumb(LoadCardImageCallback, card.card_id, (int)timestamp, cardItem);

				// Give a time for view because very heavy loading..
				yield return 0;
			}

			cardCount = _userInfo.cards.Length;
		}

		// Card box, ALL only
		if(memberName == "ALL")
		{
			// For example, 50 boxes and 30 cards add 20 placeholder items with no user card; a
			// negative result adds none.
			int boxCount = _userInfo.sum_card_box - cardCount;
			for(int i = 0; i < boxCount; i++)
			{
				GameObject cardItem = cardHolder.AddCard(null);
				cardItem.GetComponent<UIDragCamera>().draggableCamera = cardHolder.draggableCamera;
			}
		}

		_currentSelection = memberName;

		if(thumbCamera != null)
		{
			thumbCamera.Press(true);
			thumbCamera.transform.localPosition = _thumbCameraPosition;
		}

		NGUIExUILoading.Close(true);
	}

	/// <summary>
	/// result.obj is the item given to LoadCardImageThumb; its first child texture gets the
	/// thumbnail, and failed loads leave the item unchanged.
	/// </summary>
	void LoadCardImageCallback(SAAssetBundleLoader.Result result)
	{
		if(result.data != null && (GameObject)result.obj != null)
		{
			GameObject cardItem = (GameObject)result.obj;
			UITexture uiTexture = cardItem.GetComponentInChildren<UITexture>();
			if(uiTexture != null)
			{
				uiTexture.mainTexture = (Texture2D)result.data;
			}
		}
	}

	/// <summary>
	/// Open whenever the transition is away from its initial position.
	/// </summary>
	public bool IsEvolutionPanelOpen
	{
		get { return !_transition.IsInitialPosition; }
	}

	public bool IsBaseCardSet
	{
		get { return baseCard.Card != null; }
	}

	/// <summary>
	/// A full adding holder ignores the card, without refreshing the tooltip. With no base card,
	/// this card becomes the base, the filter scrolls to its character and the card is greyed out.
	/// Otherwise it is added as material only if IsMyCard is false, it is not already used, and it
	/// shares the base card's character name. A card already used is ignored silently; the other
	/// cases show an error.
	/// </summary>
	public void AddCardForEvolution(UserInfo.MyCard card, Texture2D thumbnail)
	{
Debug.Log(card.user_card_id);

		CardList.CardInfo cardInfo = _cardList.Get(card.card_id);

		// Check addingCardHolder is full
		if(addingCardHolder.IsFull)
		{
			return;
		}

		// Check baseCard is empty
		if(!baseCard.ExistsCard)
		{
			baseCard.SetCard(card, cardInfo);

			// Move to selected card
			memberSelector.MoveTo(cardInfo.character_name);

			// Grayout
			cardHolder.Grayout(card.user_card_id);
		}
		// Check same as card in my card list
		else if(!_userInfo.IsMyCard(card.user_card_id))
		{
			// Not added same id yet
			if(!baseCard.HasCard(card.user_card_id) && !addingCardHolder.HasCard(card.user_card_id))
			{
				CardList.CardInfo targetCardInfo = _cardList.Get(card.card_id);
				CardList.CardInfo baseCardInfo = _cardList.Get(baseCard.Card.card_id);

				// Character name on targetCardInfo is same as on baseCard
				if(baseCardInfo.character_name.Equals(targetCardInfo.character_name))
				{
					addingCardHolder.AddCard(card, thumbnail);

					UpdateEvolutionButton();

					// Grayout
					cardHolder.Grayout(card.user_card_id);
				}
				else
				{
					MessageBox.ShowErrorPanel(Localization.instance.Get("sozaicard_needs_to_equal_basecard"));
				}
			}
		}
		else
		{
			MessageBox.ShowErrorPanel(Localization.instance.Get("mycard_cannot_be_sozai"));
		}

		UpdateToolTip();
	}

	public void ResetAddingCards()
	{
		addingCardHolder.Reset();

		UpdateToolTip();
		UpdateEvolutionButton();
	}

	/// <summary>
	/// reverse true means the panel closed: the window extends and the open-button tween restarts.
	/// Otherwise the window shrinks, the button hides and the tutorial shows. The saved camera
	/// position moves by half the move amount in opposite directions, so opening and then closing
	/// returns it to the same spot.
	/// </summary>
	void OnTransitionEnd(bool reverse)
	{
		if(reverse)
		{
			cardWindow.Extend(true);
			_thumbCameraPosition += _transition.MoveAmount / 2f;
			if(evolutionOpenButtonTween != null)
			{
				evolutionOpenButtonTween.enabled = true;
			}
		}
		else
		{
			cardWindow.Extend(false);
			_thumbCameraPosition -= _transition.MoveAmount / 2f;
			if(evolutionOpenButtonTween != null)
			{
				evolutionOpenButtonTween.alpha = 0f;
				evolutionOpenButtonTween.enabled = false;
			}

			if(tutorialInOpen != null)
			{
				tutorialInOpen.Show();
			}
		}
		thumbCamera.Press(true);
		thumbCamera.transform.localPosition = _thumbCameraPosition;
	}

	void OnShowAlbum()
	{
		Application.LoadLevel("Album");
	}

	/// <summary>
	/// Toggles the panel; dragging cards through the transporter works only while it is open.
	/// </summary>
	void OnOpenEvolution()
	{
		if(!IsEvolutionPanelOpen)
		{
			_transition.StartTransitionIn(0f);
			GetComponentInChildren<NGUIExImageTransporter>().enabled = true;
		}
		else
		{
			_transition.StartTransitionOut(0f);
			GetComponentInChildren<NGUIExImageTransporter>().enabled = false;
		}
	}

	/// <summary>
	/// A card item dropped on the panel takes the same path as a choice from the detail window,
	/// using the texture it displays.
	/// </summary>
	void OnTransported(GameObject obj)
	{
		NGUIExTransportable transportable = obj.GetComponent<NGUIExTransportable>();
		CardItem item = transportable.GetComponent<CardItem>();
		UserInfo.MyCard card = item.UserCard;
		AddCardForEvolution(card, (Texture2D)transportable.texture.mainTexture);
	}

	void OnResetCards()
	{
		baseCard.Reset();
		addingCardHolder.Reset();
		UpdateToolTip();
		UpdateEvolutionButton();
		cardHolder.ResetGrayout();
	}

	/// <summary>
	/// Shows the button description when evolution is not possible; otherwise sends the base card
	/// id with the material card ids.
	/// </summary>
	void OnEvolution()
	{
		if(!CanEvolution)
		{
			NGUIExMessageBox.ShowError(Localization.instance.Get("evolution_button_description"));
			return;
		}

		if(baseCard.Card != null)
		{
			BeatAPI.Instance.EvolveCard(baseCard.Card.user_card_id, addingCardHolder.UserCardsId, EvolutionCallback, true);
		}
	}

	/// <summary>
	/// Builds the result animation, binds its viewport to the main camera inside the animation
	/// window corners, and passes the textures, levels before and after, and the ratios.
	/// </summary>
	void EvolutionCallback(BeatAPIResponse response)
	{
		if(response.Success)
		{
			EvolveCardResult result = (EvolveCardResult)response;

			GameObject evolutionAnimation = (GameObject)Instantiate(evolutionAnimationPrefab);
			evolutionAnimation.transform.SetLocalPositionX(-10f);

			// Setting parameters from result
			ReinforceAnimationController reinforceController = evolutionAnimation.GetComponent<ReinforceAnimationController>();

			// UIViewport setting
			UIViewport viewPort = evolutionAnimation.GetComponentInChildren<UIViewport>();
			viewPort.sourceCamera = Camera.main;
			viewPort.topLeft = animationWindowTopLeft;
			viewPort.bottomRight = animationWindowBottomRight;

			// These reads use baseCard and addingCardHolder, so they must come before OnResetCards
			// clears both below.
			CardList.CardInfo baseCardInfo = _cardList.Get(baseCard.Card.card_id);
			int bonus = result.BonusPercentage();
			float nextLevelMax = result.RatioToNextLevel();
			float nextLevelCurrent = baseCard.Card.RatioToNextLevel();
			reinforceController.Initialize(gameObject, baseCard.MainTexture, addingCardHolder.MainTextures,
			                         baseCardInfo.character_name, baseCard.Card.level, result.card_level,
			                         bonus, nextLevelMax, nextLevelCurrent);

			evolutionAnimation.SetActive(true);

			_playingAnimation = evolutionAnimation.GetComponentInChildren<Animation>();

			animationScreen.gameObject.SetActive(true);
			animationScreen.Show(false);
			// The screen destroys the animation object when it closes.
			animationScreen.destroyOnClose = evolutionAnimation;

			// Reset
			OnResetCards();
		}
		else
		{
			BeatMessageBox.ShowError(response);
		}
	}

	/// <summary>
	/// The reference is never cleared, so after the animation stops this sets Closable every frame.
	/// </summary>
	void Update()
	{
		if(_playingAnimation != null && !_playingAnimation.isPlaying)
		{
			animationScreen.Closable = true;
		}
	}

	/// <summary>
	/// Shows the material prompt once a base card is set, and the base-card prompt before that.
	/// </summary>
	void UpdateToolTip()
	{
		if(IsBaseCardSet)
		{
			toolTipUpper.text = "素材にするカードを";
			toolTipBellow.text = "選択してください";
		}
		else
		{
			toolTipUpper.text = "強化するカードを";
			toolTipBellow.text = "設定してください";
		}
	}

	/// <summary>
	/// Empty box slots have no user card and are ignored. The item's current texture serves as the
	/// thumbnail.
	/// </summary>
	void OnSelectCard(GameObject sender)
	{
		CardItem cardItem = sender.GetComponent<CardItem>();
		if(cardItem != null && cardItem.UserCard != null)
		{
			// Show card detail
			GameObject window = ModalManager.Instance.GetModal("CardDetail");
			CardDetailController detailController = window.GetComponent<CardDetailController>();

			UITexture uiTexture = sender.GetComponentInChildren<UITexture>();
			int cardId = cardItem.UserCard.card_id;
			int musicId = _cardList.Get(cardId).music_id;

			detailController.Initialize(this, cardItem.UserCard, (Texture2D)uiTexture.mainTexture, _cardList.Get(cardId), _musicList.Get(musicId));
			ModalManager.Instance.ShowModal("CardDetail");

			Debug.Log(cardItem.UserCard.user_card_id);
		}
	}

	void OnShowCardBoxShop()
	{
		GameObject shop = ModalManager.Instance.ShowModal("Shop");
		shop.GetComponent<ShopController>().SetShopId(ShopId.CardBox);
	}

	void OnShowCardShop()
	{
		GameObject shop = ModalManager.Instance.ShowModal("Shop");
		shop.GetComponent<ShopController>().SetShopId(ShopId.ExCard);
	}

	void OnMemberMoveLeft()
	{
		memberSelector.MoveLeft(1);
	}

	void OnMemberMoveRight()
	{
		memberSelector.MoveRight(1);
	}

	/// <summary>
	/// Stops the running build and drops queued thumbnail loads, so a half-finished build stops
	/// adding items before the new member's list starts.
	/// </summary>
	void OnSelectMember(GameObject sender)
	{
		// Update UI with button set stats by member selection
		if(_sortDisplayInitialized)
		{
			MemberSelectItem memberSelectItem = sender.GetComponent<MemberSelectItem>();

			StopCoroutine("UpdateCards");

			thumbnailLoader.CancelAllQueue();

			StartCoroutine("UpdateCards", memberSelectItem.MemberName);
		}
	}

	/// <summary>
	/// Reloads user info so the list shows the evolved card.
	/// </summary>
	void OnCloseAnimation()
	{
		ReloadUserInfo();

		animationScreen.Close(true);
	}
}
