/*
 * Holds textures by string key for the life of the component and empties the list when the
 * component is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SATextureCache : MonoBehaviour {

	private SortedList<string, Texture2D> objects = new SortedList<string, Texture2D>(); 

	void OnDestroy()
	{
		Clear ();
	}

	public void Add(string key, Texture2D obj)
	{
		// Null textures and keys already stored are ignored, so the first texture stored under a
		// key wins.
		if(obj == null || Exists (key))
		{
			return;
		}
		objects.Add (key, obj);
	}
	
	public bool Exists(string key)
	{
		return objects.ContainsKey (key);
	}

	public Texture2D Get(string key)
	{
		Texture2D obj;
		if(objects.TryGetValue(key, out obj))
		{
			return obj;
		}
		// Unknown keys give null.
		return null;
	}

	public void Clear()
	{
		objects.Clear ();
	}
}
