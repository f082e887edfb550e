/*
 * Shows a looping carousel of textures on a fixed row of item slots. index is an offset into
 * textures that OnStep shifts by one per step. UpdateImages maps slot i to texture GetIndex(i +
 * index), wrapping around, and tints the chosen dark texture. It then sets SelectedIndex to the
 * texture in the centerIndex slot. ResetTextures fills textures with null entries and turns on
 * only as many slots as there are textures, from the centre outward.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/NGUI Extension/UIShowcase")]
public class NGUIExUIShowCase : MonoBehaviour {
		
	public int centerIndex = 3;
	public NGUIExUIShowCaseItem[] items;
	public string functionName = "OnItemChanged";
	public GameObject eventReceiver;
	public Camera viewCamera;
	public List<Texture2D> textures;
	private int index = 3;
	private Texture2D _darkColorTexture;
	
	public int SelectedIndex
	{
		get; private set;
	}
	
	void Start () {
		ResetSelection();
		UpdateImages();
	}
	
	public void ResetSelection()
	{
		// Puts texture 0 in the centre slot, since that slot reads GetIndex(centerIndex + index).
		index = -centerIndex;
		UpdateImages();
	}
	
	public void ResetTextures(int count)
	{
		ClearTextures();
		
		for (int i = 0; i < count; i++)
		{
			textures.Add(null);
		}
		
		// With 7 items and centerIndex 3 the order is 3,4,2,5,1,6,0, so count 3 turns on slots 3,
		// 4 and 2.
		int[] indices = GeneratePriorityIndices();
		for (int i=0; i < items.Length; i++)
		{
			NGUIExUIShowCaseItem item = items[indices[i]];
			 
			if (i < count)
			{
				item.gameObject.SetActive(true);
			}
			else
			{
				item.gameObject.SetActive(false);
			}
		}
	}

	int[] GeneratePriorityIndices()
	{
		List<int> retVal = new List<int>();

		retVal.Add(centerIndex);
		
		int i = 1;
		// Alternates right then left of the centre and stops once the list holds items.Length
		// entries.
		while (retVal.Count < items.Length)
		{
			retVal.Add(centerIndex + i);
			if (retVal.Count >= items.Length)
			{
				break;
			}
			retVal.Add(centerIndex - i);
			
			i++;
		}

		return retVal.ToArray();
	}

	public void ClearTextures()
	{
		textures.Clear();
		foreach (NGUIExUIShowCaseItem item in items)
		{
			item.ClearTexture();
		}
	}
	
	public void AddTexture(Texture2D texture)
	{
		textures.Add(texture);
	}

	public void SetTexture(int index, Texture2D texture, bool darkColor = false)
	{
		// An index at or past the count is ignored; entries come from ResetTextures or AddTexture
		// first.
		if (textures.Count > index)
		{
			textures[index] = texture;

			if (darkColor)
			{
				_darkColorTexture = texture;
			}
		}
	}

	public void SetDarkColor (int index)
	{
		_darkColorTexture = textures[index];

		UpdateImages();
	}
	
	public bool IsTexturesAllExists
	{
		get
		{
			if (textures == null || textures.Count == 0)
			{
				return false;
			}
			
			foreach (Texture2D texture in textures)
			{
				if (texture == null)
				{
					return false;
				}
			}
			
			return true;
		}
	}

	public void UpdateImages () {
		if (items != null)
		{
			int i = 0;
			bool darkColor = false;
			foreach (NGUIExUIShowCaseItem item in items)
			{
				int textureIndex = GetIndex(i + index);
				// GetIndex only returns an out-of-range 0 when textures is empty, so then every
				// slot is skipped.
				if (textures.Count <= textureIndex)
				{
					i++;
					continue;
				}
				
				darkColor = false;

				if (_darkColorTexture == textures[textureIndex])
				{
					darkColor = true;
				}
				
				item.SetTexture(textures[textureIndex], darkColor);
				i++;
			}
			
			SelectedIndex = GetIndex(centerIndex + index);
		}
	}
	
	public void SetVisible(bool visible, bool withCamera = false)
	{
		gameObject.SetActive(visible);
		
		if (viewCamera != null && withCamera)
		{
			viewCamera.enabled = visible;
		}
	}

	int GetIndex(int i)
	{
		if (textures == null || textures.Count == 0)
		{
			return 0;
		}

		// C# % keeps the sign, so negatives wrap: with 5 textures, -3 becomes 2.
		i %= textures.Count;
		if (i < 0)
		{
			i = textures.Count + i;
		}
		
		return i;
	}
	
	void OnStep(float magnitude)
	{
		// A positive magnitude lowers index, bringing earlier textures into the slots.
		if (magnitude > 0f)
		{
			index--;
		}
		else
		{
			index++;
		}

		UpdateImages();
		
		// notify
		if (eventReceiver != null)
		{
			eventReceiver.SendMessage(functionName, this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
