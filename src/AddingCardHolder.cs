/*
 * Keeps an ordered list of picked cards and fills the slot array in the same order, so card i sits
 * in cards[i]. Cards beyond the slot count or already shown in a slot are ignored, and Reset
 * clears both the list and the slots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AddingCardHolder : MonoBehaviour
{
	public AddingCard[] cards;
	
	private List<UserInfo.MyCard> _myCards = new List<UserInfo.MyCard>();
	
	
	public int[] UserCardsId {
		get {
			List<int> ids = new List<int>();
			
			foreach (var card in _myCards) {
				ids.Add(card.user_card_id);
			}
			
			return ids.ToArray();
		}
	}
	
	public void AddCard(UserInfo.MyCard card, Texture2D texture)
	{
		if (_myCards.Count < cards.Length &&
		    !HasCard(card.user_card_id)) {
			_myCards.Add(card);
			// Example: with two cards already picked, the third goes to cards[2].
			int index = _myCards.Count - 1;
			
			cards[index].SetCard(card, texture);
		}
	}
	
	public void Reset()
	{
		foreach (var card in cards) {
			card.Reset();
		}
		
		_myCards.Clear();
	}
	
	public bool HasCard(int userCardId)
	{
		foreach (var card in cards) {
			if (card.HasCard(userCardId)) {
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsFull {
		get {
			// Counts slots including inactive ones, so full means every slot holds a card.
			AddingCard[] slots = base.GetComponentsInChildren<AddingCard>(true);
			return (slots.Length == _myCards.Count);
		}
	}
	
	public bool IsSet {
		get {
			return _myCards.Count > 0;
		}
	}
	
	public Texture2D[] MainTextures {
		get {
			List<Texture2D> textures = new List<Texture2D>();
			for (int i = 0; i < _myCards.Count; i++) {
				if (i >= cards.Length) {
					break;
				}
				textures.Add(cards[i].MainTexture);
			}
			return textures.ToArray();
		}
	}
}
