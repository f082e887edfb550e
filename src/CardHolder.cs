/*
 * Builds the card grid and tracks items by user card id for grey-out. RemoveChildren clears the
 * item map but not the grey-out list. Each real card added re-applies that list, so greyed cards
 * stay grey across rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardHolder : MonoBehaviour {

	public GameObject cardPrefab;
	public UIDraggableCamera draggableCamera;

	SortedList<int, CardItem> _cardItemDictionary = new SortedList<int, CardItem>();
	List<int> _grayoutItems = new List<int>();

	/*
	 * Cards
	 */
	public GameObject AddCard(UserInfo.MyCard userCard)
	{
		// A null card makes a silent, untracked box slot; a repeated user card id makes
		// SortedList.Add throw.
		GameObject cardItem = Instantiate(cardPrefab) as GameObject;
		cardItem.transform.parent = GetComponentInChildren<UIGrid>().transform;
		cardItem.GetComponent<UIButtonMessage>().target = NGUITools.GetRoot(gameObject);

		CardItem item = cardItem.GetComponent<CardItem>();
		item.Initialize(userCard);

		cardItem.transform.localScale = new Vector3(1f, 1f, 1f);
		if(userCard == null)
		{
			UIButtonSound sound = cardItem.GetComponent<UIButtonSound>();
			if(sound != null)
			{
				sound.enabled = false;
			}
		}

		GetComponentInChildren<UIGrid>().Reposition();

		if(userCard != null)
		{
			// Add item to dictionary by card id
			_cardItemDictionary.Add(userCard.user_card_id, item);

			// Grayout grayout task items
			foreach(int id in _grayoutItems)
			{
				CardItem find;
				if(_cardItemDictionary.TryGetValue(id, out find))
				{
					find.Grayout(true);
				}
			}
		}

		return cardItem;
	}

	public void RemoveChildren()
	{
		BeatUtil.RemoveChildren(gameObject);
		_cardItemDictionary.Clear();
	}

	/// <summary>
	/// Only ids with an item currently in the grid are recorded.
	/// </summary>
	public void Grayout(int userCardId)
	{
		CardItem cardItem;
		if(_cardItemDictionary.TryGetValue(userCardId, out cardItem))
		{
			cardItem.Grayout(true);
			_grayoutItems.Add(userCardId);
		}
	}

	public void ResetGrayout()
	{
		foreach(int id in _grayoutItems)
		{
			CardItem cardItem;
			if(_cardItemDictionary.TryGetValue(id, out cardItem))
			{
				cardItem.Grayout(false);
			}
		}
		_grayoutItems.Clear();
	}
}
