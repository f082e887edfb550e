/*
 * One slot showing a picked card's texture; the slot is active only while it holds a card, and
 * Reset empties and hides it.
 */
using UnityEngine;

public class AddingCard : MonoBehaviour
{
	private UITexture _uiTexture;
	
	
	public UserInfo.MyCard Card { get; private set; }
	
	private void Awake()
	{
		// Cached once; a slot without a UITexture still records its card but shows no image.
		_uiTexture = GetComponentInChildren<UITexture>();
	}
	
	public void SetCard(UserInfo.MyCard card_, Texture2D texture)
	{
		Card = card_;
		gameObject.SetActive(true);
		
		if (_uiTexture != null) {
			_uiTexture.mainTexture = texture;
		}
	}
	
	public void Reset()
	{
		Card = null;
		gameObject.SetActive(false);
	}
	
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
			return _uiTexture != null ? _uiTexture.mainTexture as Texture2D : null;
		}
	}
}
