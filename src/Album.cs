/*
 * Builds the album as a grid of titled card holders under this object and clears them before each
 * rebuild.
 */
using UnityEngine;

public class Album : MonoBehaviour
{
	public GameObject cardHolderPrefab;
	
	public UIDraggableCamera draggableCamera;
	
	
	public AlbumCardHolder AddCardHolder(string title)
	{
		GameObject obj = Instantiate(cardHolderPrefab) as GameObject;
		
		obj.GetComponentInChildren<UILabel>().text = title;
		// Dragging a holder scrolls the album's shared draggable camera.
		obj.GetComponent<UIDragCamera>().draggableCamera = this.draggableCamera;
		
		obj.transform.parent = this.transform;
		obj.transform.localScale = new Vector3(1f, 1f, 1f);
		
		// Re-lays the grid so the new holder takes its place.
		GetComponent<UIGrid>().Reposition();
		
		return obj.GetComponent<AlbumCardHolder>();
	}
	
	public void RemoveChildren()
	{
		BeatUtil.RemoveChildren(this.gameObject);
	}
}
