/*
 * At Start, pushes the loaded scene onto the BeatPrefs scene stack, first clearing the stack if
 * this is the root scene.
 */
using UnityEngine;

public class BeatSceneLogger : MonoBehaviour 
{
	public bool ignoreThisScene = false;
	public bool rootScene = false;
	
	// Use this for initialization
	void Start () 
	{
		if (rootScene) {
			BeatPrefs.ClearScenes ();
		}
		
		if (!ignoreThisScene) {
			BeatPrefs.PushScene (Application.loadedLevelName);
		}
	}
}
