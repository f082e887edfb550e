/*
 * Unless BeatUtil.DestroyIfAlreadyExists reports an existing copy, marks its object to survive
 * scene loads.
 */
using UnityEngine;

public class ShowTipsOnLoad : MonoBehaviour
{
	void Awake()
	{
		if (!BeatUtil.DestroyIfAlreadyExists(gameObject, GetType()))
		{
			DontDestroyOnLoad(gameObject);
		}
	}
}
