/*
 * Runs the music selection screen: listing songs with jacket images, sorting, preview, and playing
 * or buying the selected song. Start chains three server requests: user info, music list, then
 * music shop items. Only after all three does FinishStartup build the UI and request store product
 * data. Purchases complete through events from the in-app purchase singleton. These refresh user
 * info, download the song's play audio, then either redraw the list or move to item selection.
 * _buyingMusicId carries the song across that asynchronous chain.
 */
using UnityEngine;

public class MusicSelectController : SceneController {
	public NGUIExUIShowCase showCase;
	public UILabel musicName;
	public UILabel bestScore;
	public UILabel price;
	public UILabel sort;
	public UISprite priceTitle;
	public UISprite bestScoreTitle;
	public NGUIExUIActivator playButton;
	
	UserInfo _userInfo;
	MusicList _musicList;
	UserInfo.MyMusic _myMusic;
	ShopItemList _shopItemList;
	/// <summary>
	/// Set in OnPlayOrBuy and read by the callbacks that follow a purchase, since their responses
	/// are not matched to a song here.
	/// </summary>
	int _buyingMusicId;
	/// <summary>
	/// Records that this screen's own product request succeeded. OnPlayOrBuy accepts either this or
	/// the singleton's flag before starting a paid purchase.
	/// </summary>
	bool _productDataReceived = false;
	MusicList.SortType _currentSortType = MusicList.SortType.ReleaseTime;
	public string sortReleaseTimeText = "On Sale";
	public string sortAlphabetText    = "A to Z";
	public string sortScoreText = "Score";
	
	void Awake()
	{
		// The showcase stays hidden until jacket textures have loaded.
		showCase.SetVisible(false, true);
	}
	
	void Start()
	{
		NGUIExUILoading.Show(true);
		showCase.ClearTextures();
		BeatAPI.Instance.GetUserInfo(GetUserInfoCallback, true);
	}
	
	void OnEnable()
	{
		// These subscriptions are paired with removals in OnDisable and OnDestroy, so a disabled
		// or destroyed screen stops receiving purchase results.
		BeatInAppPurchase.Instance.buyItemCompletedCallback += BuyMusicCallback;
		BeatInAppPurchase.Instance.errorMessageCallback += OnErrorMessage;
	}
	
	void OnDisable()
	{
		BeatInAppPurchase.Instance.buyItemCompletedCallback -= BuyMusicCallback;
		BeatInAppPurchase.Instance.errorMessageCallback -= OnErrorMessage;
	}
	
	void OnDestroy()
	{
		BeatInAppPurchase.Instance.buyItemCompletedCallback -= BuyMusicCallback;
		BeatInAppPurchase.Instance.errorMessageCallback -= OnErrorMessage;
	}
	
	/// <summary>
	/// Each startup step starts the next only on success. On failure, an error is shown and the
	/// chain stops.
	/// </summary>
	void GetUserInfoCallback(BeatAPIResponse response)
	{
		if (response.Success) {
			_userInfo = (UserInfo)response;
			BeatAPI.Instance.GetMusicList(GetMusicListCallback, false, true);
		} else {
			BeatMessageBox.ShowError(response);
		}
	}
	
	void GetMusicListCallback(BeatAPIResponse response)
	{
		if (response.Success) {
			_musicList = (MusicList)response;
			int[] shopIds = {ShopId.Music};
			BeatAPI.Instance.GetShopItemList(shopIds, GetShopItemListCallback, false, true);
		} else {
			BeatMessageBox.ShowError(response);
		}
	}
	
	void GetShopItemListCallback(BeatAPIResponse response)
	{
		if (response.Success) {
			_shopItemList = (ShopItemList)response;
			FinishStartup();
		} else {
			BeatMessageBox.ShowError(response);
		}
	}
	
	void FinishStartup() {
		ModalManager.Instance.Initialize();
		UpdateUI(_currentSortType);
		
		// Product data is requested only if the purchase singleton has not received it yet. The
		// result only sets _productDataReceived or shows an error.
		if (!BeatInAppPurchase.Instance.IsProductDataReceived) {
    	
			Debug.Log("MusicSelect:GetProductData()"); 			
			SAInAppPurchaseManager.Instance.GetProductData( _shopItemList.ProductIds, OnProductDataReceived);							
		}
	}
	
	void OnProductDataReceived(InAppPurchase.ProductListResponse response)
	{
        if (response.Success == true) {
            Debug.Log("GetProductData succeeded");
            _productDataReceived = true;
		}
		else {
			Debug.LogError("GetProductData failed");
            NGUIExMessageBox.ShowError(response.Message);
		}
	}
	
	void UpdateUI(MusicList.SortType sortType, bool resetSelection = true)
	{	
		// Passing false keeps the current song selected, as after a purchase.
		if (resetSelection) {
			showCase.ResetSelection();
		}
		
		if (sortType == MusicList.SortType.Alphabetic) {
			_musicList.SortByRuby();
			sort.text = sortAlphabetText;
			
		} else if (sortType == MusicList.SortType.ReleaseTime) {
			_musicList.SortByReleaseTime();
			sort.text = sortReleaseTimeText;		
		} else if (sortType == MusicList.SortType.UserScore) {
			_musicList.SortByUserScore(BeatCache.GetUserInfo());
			sort.text = sortScoreText;	
		}
		
		// Textures are stored by list position, so a new sort order or any missing texture forces
		// a reload. Otherwise the loading overlay can close now. This comparison must come before
		// _currentSortType is updated below.
		if( !showCase.IsTexturesAllExists ||
			 _currentSortType != sortType) {
			LoadJacketImages();
		} else {
			NGUIExUILoading.Close(true);		
		}

		
		OnItemChanged();
		
		_currentSortType = sortType;

	}

	void LoadJacketImages() {
		showCase.SetVisible(false, false);
		showCase.ResetTextures(_musicList.musics.Length);
		
		int i = 0;
		foreach (MusicList.MusicInfo musicInfo in _musicList.musics) {
				// The loop index travels as the request's user object, so the callback can put
				// each texture in its slot.
				BeatAssetBundleLoader.Instance.LoadMusicImageThumb(LoadMusicImageCallback, musicInfo.music_id, (int)musicInfo.last_changed_time_thumb, i);
				i++;
		}
	}
		
	void LoadMusicImageCallback(SAAssetBundleLoader.Result result)
	{
		// Results can arrive in any order. The showcase becomes visible only after the last
		// missing texture is set.
		int index = (int)result.obj;
		if (result.data!=null) {
			showCase.SetTexture(index, (Texture2D)result.data);

			if (showCase.IsTexturesAllExists) {
				showCase.UpdateImages();					
				showCase.SetVisible(true, true);
				NGUIExUILoading.Close(true);		
			}
		}
		else if(result.errorType == BeatErrorHandleType.Recoverable) {
			// For a recoverable failure, the load is retried if the error panel is already open.
			// Otherwise the panel is opened with this result.
			if (((BeatMessageBox)MessageBox).IsPanelShow) {
				BeatAssetBundleLoader.Instance.Retry(result);
			} else {
				((BeatMessageBox)MessageBox).ShowErrorPanel(result);
			}
		}           
	}	
	
	MusicList.MusicInfo SelectedItem    {
		get {
			// Valid only after the music list has loaded, and the list order must match the
			// showcase after sorting.
			return _musicList.musics[showCase.SelectedIndex];
		}
	}
	
	/// <summary>
	/// An owned song shows its best score and enables play. An unowned song shows its price and
	/// enables play only when free. Both numbers use digit grouping, so 12345 reads as 12,345.
	/// </summary>
	void OnItemChanged() {
		MusicList.MusicInfo musicInfo = SelectedItem;
		ShopItemList.ShopItemInfo shopItemInfo = _shopItemList.GetItemByMusicId(musicInfo.music_id);

		_myMusic = _userInfo.GetMusic(musicInfo.music_id);
	
		musicName.text = musicInfo.title;
		if (_myMusic != null) {
			bestScore.gameObject.SetActive(true);
			price.gameObject.SetActive(false);
			bestScore.text = _myMusic.high_score.ToString("#,0");
			playButton.Activate(true);			
			priceTitle.gameObject.SetActive(false);
			bestScoreTitle.gameObject.SetActive(true);
		}  else {
			if (shopItemInfo.payment_price == 0) {
                playButton.Activate(true);                                                              
			} else {
                playButton.Activate(false);				
			}
			bestScore.gameObject.SetActive(false);			
			price.gameObject.SetActive(true);
			priceTitle.gameObject.SetActive(true);
			bestScoreTitle.gameObject.SetActive(false);

			ShopItemList.ShopItemInfo itemInfo = _shopItemList.GetItemByMusicId(musicInfo.music_id);
			price.text = "￥" + itemInfo.payment_price.ToString("#,0");
		}
	}

	void OnPreviewMusic()
	{
		// Background music stops before the preview loads. The overlay closes only when the clip
		// arrives and is played once.
		NGUIExUILoading.Show(true);		
		int musicId = SelectedItem.music_id;
		MusicList.MusicInfo itemInfo = _musicList.Get(musicId);
		BeatAudioController.Instance.StopBGM();
		BeatAssetBundleLoader.Instance.LoadPreviewBGM(musicId, (int)itemInfo.last_changed_time_preview, PreviewBGMCallback);
	}
	
	void PreviewBGMCallback(SAAssetBundleLoader.Result result)
	{		
		if (result.data!=null) {
			BeatAudioController.Instance.PlayBGMOneShot((AudioClip)result.data);
			NGUIExUILoading.Close(true);		
		} else {
			BeatMessageBox.ShowError(result);
		}        
	}
		
	void OnShowShop()
	{
		ModalManager.Instance.ShowModal(0);
	}
	
	/// <summary>
	/// After a purchase, the refreshed user info includes the new song, and its play audio is then
	/// downloaded by id.
	/// </summary>
	void GetUserInfoCallbackAfterBuy(BeatAPIResponse response)
	{
		if (response.Success) {
			_userInfo = (UserInfo)response;
			MusicList.MusicInfo itemInfo = _musicList.Get(_buyingMusicId);
			BeatAssetBundleLoader.Instance.LoadPlayBGM(_buyingMusicId, (int)itemInfo.last_changed_time_play, LoadPlayBGMCallback);
		} else {
			BeatMessageBox.ShowError(response);
		}
	}
	
	void LoadPlayBGMCallback(SAAssetBundleLoader.Result result)
	{
		if (result.data!=null) {
			ShopItemList.ShopItemInfo shopItemInfo = _shopItemList.GetItemByMusicId(_buyingMusicId);
			// A paid song shows a purchase message and redraws the list, keeping the selection. A
			// free song goes straight to play.
			if (shopItemInfo.payment_price != 0) {
				BeatMessageBox.Show(Localization.instance.Get("buy_music"));
				UpdateUI(_currentSortType, false);
			} else {
				PlayBeat();
			}
		} else {
			Debug.LogError("Failed to download BGM:" + _buyingMusicId);
			BeatMessageBox.ShowError(result);
		}
	}
	
	void OnPlayOrBuy()
	{	
		// Owned songs play at once. Free songs go through PurchaseFreeItem, and paid songs through
		// the store, which is reached only once product data exists. Either way, the result
		// returns through BuyMusicCallback.
		if (_userInfo.HasMusic(SelectedItem.music_id)) {
			PlayBeat();
		} else {
			NGUIExUILoading.Show(true);
			MusicList.MusicInfo itemInfo = SelectedItem;
			ShopItemList.ShopItemInfo shopItemInfo = _shopItemList.GetItemByMusicId(itemInfo.music_id);
			_buyingMusicId = itemInfo.music_id;
			if (shopItemInfo.payment_price == 0) {
				BeatInAppPurchase.Instance.PurchaseFreeItem(shopItemInfo.shop_item_id);
			}
			else {
				if (BeatInAppPurchase.Instance.IsProductDataReceived || _productDataReceived) {
					SAInAppPurchaseManager.Instance.Purchase(shopItemInfo.product_id);
				}
				else {
					NGUIExMessageBox.ShowError(Localization.instance.Get("purchase_preparation_not_finished"));
				}
			}
		}		
	}
			
	void PlayBeat()
	{
		// The chosen id is saved in preferences before switching to the item selection scene.
		BeatPrefs.SetPlayMusicId(SelectedItem.music_id);
		Application.LoadLevel("ItemSelect");
	}
	
	void BuyMusicCallback(BeatAPIResponse response)
	{
		if (response.Success) {
			
			BuyMusicResult result = response as BuyMusicResult;
			// Only a BuyMusicResult continues the chain. Any other successful response is ignored.
			if(result == null) {
				return;
			}
			BeatAPI.Instance.GetUserInfo( GetUserInfoCallbackAfterBuy, false, true);
			BeatPrefs.SetLastDownloadMusicId(_buyingMusicId);
		} else {
			BeatMessageBox.ShowError(response);
		}
	}
	
	void OnErrorMessage (string msg, BeatErrorHandleType errorType)
	{
		BeatMessageBox.ShowError (msg, errorType);
	}
	
	/// <summary>
	/// Sort order cycles from release time to score, then alphabetical, then back to release time.
	/// </summary>
	void OnSortMusic()
	{
		if (_currentSortType == MusicList.SortType.UserScore) {
			UpdateUI(MusicList.SortType.Alphabetic);
		}
		else if(_currentSortType == MusicList.SortType.Alphabetic) {
			UpdateUI(MusicList.SortType.ReleaseTime);

		}  else if(_currentSortType == MusicList.SortType.ReleaseTime) {
			UpdateUI(MusicList.SortType.UserScore);
		}
	}
}
