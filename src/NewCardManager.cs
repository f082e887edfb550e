/*
 * Remembers which user card ids are new so card items can show a badge. Instance finds an existing
 * manager or creates one on a persistent object. Ids are kept in a set, so repeated adds change
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewCardManager : MonoBehaviour {

	private static NewCardManager mInstance;
	public static NewCardManager Instance
	{
		get
		{
			if(mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(NewCardManager)) as NewCardManager;
				if(mInstance == null)
				{
					GameObject obj = new GameObject("_NewCardManager");
					DontDestroyOnLoad(obj);
					mInstance = obj.AddComponent<NewCardManager>();
				}
			}
			return mInstance;
		}
	}

	HashSet<int> _newCardList = new HashSet<int>();

	public void Add(int userCardId)
	{
		Debug.Log("NEW CARD ADD: " + userCardId);
		_newCardList.Add(userCardId);
	}

	public bool IsNew(int userCardId)
	{
		return _newCardList.Contains(userCardId);
	}

	public void Clear()
	{
		_newCardList.Clear();
	}
}
