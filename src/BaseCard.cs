/*
 * Shows one owned card's level, its progress to the next level and its full image, which loads
 * asynchronously; Reset blanks the view and forgets the card.
 */
using UnityEngine;

public class BaseCard : MonoBehaviour
{
	public UILabel level;
	public UISlider nextLevelExp;
	public UITexture cardImage;
	
	
	public UserInfo.MyCard Card { get; private set; }
	
	public bool ExistsCard {
		get {
			return Card != null;
		}
	}
	
	public bool HasCard(int userCardId)
	{
		if (Card == null) {
			return false;
		}
		
		return Card.user_card_id == userCardId;
	}
	
	public Texture2D MainTexture {
		get {
			return cardImage.mainTexture as Texture2D;
		}
	}
	
	public void SetCard(UserInfo.MyCard card_, CardList.CardInfo cardInfo)
	{
		Card = card_;
		
		GetComponentInChildren<UITexture>().enabled = true;
		
		level.text = Card.level.ToString();
		
		nextLevelExp.sliderValue = Card.RatioToNextLevel();
		
		// The image stays hidden until the loader callback supplies a texture, so an earlier
		// card's picture is not shown meanwhile; when the load returns no data it stays hidden.
		// The card goes with the request, so a late callback for a card no longer set is ignored.
		cardImage.enabled = false;
		BeatAssetBundleLoader.Instance.LoadCardImage(LoadCardImageCallback, Card.card_id,
			(int)cardInfo.last_changed_time_original, Card);
	}
	
	private void LoadCardImageCallback(SAAssetBundleLoader.Result result)
	{
		if (result.data != null && result.obj == Card) {
			cardImage.mainTexture = result.data as Texture2D;
			cardImage.enabled = true;
		}
	}
	
	public void Reset()
	{
		GetComponentInChildren<UITexture>().enabled = false;
		
		// Reset clears the level and progress too, so an empty slot shows neither.
		level.text = string.Empty;
		nextLevelExp.sliderValue = 0;
		
		Card = null;
	}
}
