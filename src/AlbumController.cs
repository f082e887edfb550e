/*
 * Fetches the card list and then the music list, and only after both succeed builds the album
 * grouped by character name. Each regrouping clears the album and rebuilds it in a coroutine over
 * several frames, adding one holder per group and loading thumbnails only for owned cards. The
 * loading overlay is shown before each rebuild and closed at its end. Tapping an owned card fills
 * and opens the CardDetail modal.
 */
using UnityEngine;
using System.Collections;

public class AlbumController : SceneController
{
	public UIDraggableCamera thumbCamera;
	public BeatCachedAssetBundleLoader thumbnailLoader;
	
	/// <summary>
	/// The camera's starting position, restored after every rebuild so each grouping starts from
	/// the same scroll position.
	/// </summary>
	private Vector3 _thumbCameraPosition;
	private CardList _cardList;
	private MusicList _musicList;
	
	
	private enum Grouping { Name, Rank, Music }
	
	private void Awake()
	{
		Album album = GetComponentInChildren<Album>();
		album.RemoveChildren();
	}
	
	private void Start()
	{
		NGUIExUILoading.Show(true);
		
		BeatAPI.Instance.GetCardList(GetCardListCallback, true, true);
		
		if (thumbCamera != null) {
			_thumbCameraPosition = thumbCamera.transform.localPosition;
		}
	}

	private void GetCardListCallback(BeatAPIResponse response)
	{
		if (response.Success) {
			_cardList = response as CardList;
			
			// The music list is requested only after the card list succeeds, because music
			// grouping needs both.
			BeatAPI.Instance.GetMusicList(GetMusicListCallback, true, true);
		} else {
			BeatMessageBox.ShowError(response);
		}
	}
	
	private void GetMusicListCallback(BeatAPIResponse response)
	{
		if (response.Success) {
			_musicList = response as MusicList; 
			
			FinishStartup();
		} else {
			BeatMessageBox.ShowError(response);
		}
	}
	
	private void FinishStartup()
	{
		StartCoroutine(UpdateUI(Grouping.Name));
		ModalManager.Instance.Initialize();
	}
	
	private IEnumerator UpdateUI(Grouping grouping)
	{
		Album album = GetComponentInChildren<Album>();
		
		album.RemoveChildren();
		yield return 0;
		
		_cardList.GroupByCardRank();
		_cardList.GroupByCharacterName();
		_cardList.GroupByMusic();
		
		yield return 0;
		
		if (_cardList != null) {
			// Character-name grouping is the default; the switch replaces it for rank or music.
			var groups = _cardList.GroupByCharacterName();
			
			switch (grouping) {
				case Grouping.Rank:
					groups = _cardList.GroupByCardRank();
					break;
				case Grouping.Music:
					groups = _cardList.GroupByMusic();
					break;
			}
			
			// Drops thumbnail loads still queued by an earlier build, whose tiles have been
			// removed.
			thumbnailLoader.CancelAllQueue();
			
			UserInfo userInfo = BeatCache.GetUserInfo();
			
			foreach (var group in groups) {
				string title = group.Key;
				
				if (grouping == Grouping.Music) {
					// Music groups are keyed by music id as text, so the key is parsed and turned
					// into a title; a non-numeric key makes int.Parse throw.
					title = _musicList.GetMusicTitle(int.Parse(group.Key));
				}
				
				var holder = album.AddCardHolder(title);
				
				foreach (var card in group) {
					var cardView = holder.AddCard(card.card_id);
					
					// Only owned cards get a thumbnail; the others keep the prefab's look.
					if (card.got_flag == CardList.CardInfo.YES_GOT) {
						thumbnailLoader.LoadCardImageThumb(
							LoadCardImageCallback,
							card.card_id,
							(int)card.last_changed_time_thumb,
							cardView
						);
					}
				}
				
				// Yields after each group so a large album builds over several frames.
				yield return 0;
			}
		}
		
		if (thumbCamera != null) {
			thumbCamera.Press(true);
			thumbCamera.transform.localPosition = _thumbCameraPosition;
		}
		
		NGUIExUILoading.Close(true);
		
		yield return 0;
	}
	
	private void LoadCardImageCallback(SAAssetBundleLoader.Result result)
	{
		if (result.data != null) {
			// Expects result.obj to be the tile GameObject handed to LoadCardImageThumb.
			UITexture texture = (result.obj as GameObject).GetComponentInChildren<UITexture>();
		
			if (texture != null) {
				texture.mainTexture = result.data as Texture2D;
			} else {
				Debug.LogError("UITexture is null. Skip");
			}
		}
	}
	
	private void OnSelectCard(GameObject sender)
	{
		AlbumCard albumCard = sender.GetComponent<AlbumCard>();
		
		CardList.CardInfo cardInfo = _cardList.Get(albumCard.CardId);
		
		// Unowned cards open no detail view.
		if (cardInfo != null && cardInfo.got_flag == CardList.CardInfo.YES_GOT) {
			GameObject modal = ModalManager.Instance.GetModal("CardDetail");
			CardDetailController detailController = modal.GetComponent<CardDetailController>();
			
			detailController.InitializeOnlyImage(cardInfo);
			
			ModalManager.Instance.ShowModal("CardDetail");
		}
	}
	
	private void OnSelectNameGroup()
	{
		NGUIExUILoading.Show(true);
		StartCoroutine(UpdateUI(Grouping.Name));
	}
	
	private void OnSelectRankGroup()
	{
		NGUIExUILoading.Show(true);
		StartCoroutine(UpdateUI(Grouping.Rank));
	}
	
	private void OnSelectMusicGroup()
	{
		NGUIExUILoading.Show(true);
		StartCoroutine(UpdateUI(Grouping.Music));
	}
}
