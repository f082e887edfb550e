/*
 * Extends NGUI's Localization with its own singleton. The instance getter first looks for an
 * existing component in the scene. Otherwise it builds a persistent object that hosts a new
 * component.
 */
using UnityEngine;

public class NGUIExLocalization : Localization {

	private static NGUIExLocalization mInstance;

	public string startingLanguage = "Japanease";

	public static NGUIExLocalization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(NGUIExLocalization)) as NGUIExLocalization;
				if (mInstance == null)
				{
					GameObject go = new GameObject("_NGUIExLocalization");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<NGUIExLocalization>();
				}
			}
			return mInstance;
		}
	}
}
