/*
 * Shows exactly one sprite from the list. SetSprite hides all the sprites and then activates the
 * chosen one, ignoring indexes past the end. Awake does the same for defaultActiveSpriteIndex.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Sprite Changer")]
public class NGUIExSpriteChanger : MonoBehaviour {

	public UISprite[] sprites;

	public int defaultActiveSpriteIndex;

	void Awake()
	{
		if(sprites != null && sprites.Length > defaultActiveSpriteIndex)
		{
			Reset ();
			sprites[defaultActiveSpriteIndex].gameObject.SetActive (true);
		}
	}

	public void SetSprite(int index)
	{
		if(sprites != null && sprites.Length > index)
		{
			Reset ();
			sprites[index].gameObject.SetActive (true);
		}
	}

	public void Reset ()
	{
		if(sprites != null)
		{
			foreach(var s in sprites)
			{
				s.gameObject.SetActive (false);
			}
		}
	}
}
