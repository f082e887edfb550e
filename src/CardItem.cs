/*
 * Holds one grid card's user card, shows the new badge only for real cards that NewCardManager
 * marks new, and toggles the grey-out overlay.
 */
using UnityEngine;

public class CardItem : MonoBehaviour {

	public UISprite newNotice;
	public UISprite grayout;

	public UserInfo.MyCard UserCard { get; private set; }

	public void Initialize(UserInfo.MyCard userCard)
	{
		UserCard = userCard;

		if(userCard != null && NewCardManager.Instance.IsNew(userCard.user_card_id))
		{
			newNotice.gameObject.SetActive(true);
		}
		else
		{
			newNotice.gameObject.SetActive(false);
		}

		grayout.gameObject.SetActive(false);
	}

	public void Grayout(bool enabled)
	{
		grayout.gameObject.SetActive(enabled);
	}
}
