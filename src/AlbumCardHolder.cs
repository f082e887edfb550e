/*
 * Adds card tiles to the grid inside one album group and tags each tile with its card id.
 */
using UnityEngine;

public class AlbumCardHolder : MonoBehaviour
{
	public Vector3 textureSize = new Vector3(95, 95, 1);
	
	public GameObject cardPrefab;
	
	
	public GameObject AddCard(int cardId)
	{
		GameObject obj = Instantiate(cardPrefab) as GameObject;
		obj.transform.parent = GetComponentInChildren<UIGrid>().transform;
		
		// Click messages from the tile go to the UI root object rather than to this holder.
		obj.GetComponent<UIButtonMessage>().target = NGUITools.GetRoot(this.gameObject);
		obj.GetComponent<AlbumCard>().Initialize(cardId);
		
		obj.transform.localScale = new Vector3(1, 1, 1);
		obj.transform.localPosition = new Vector3(0, 0, -5);
		GetComponentInChildren<UIGrid>().Reposition();
		
		return obj;
	}
}
