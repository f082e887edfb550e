/*
 * Remembers which card id an album tile shows, set by Initialize.
 */
using UnityEngine;

public class AlbumCard : MonoBehaviour
{
	public int CardId { get; private set; }
	
	
	public void Initialize(int cardId)
	{
		CardId = cardId;
	}
}
