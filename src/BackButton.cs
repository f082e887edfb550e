/*
 * Returns to the previous scene or, when set up for it, shows a named modal again and destroys
 * this button's own UI root; the Escape key on Android does the same.
 */
using UnityEngine;

public class BackButton : MonoBehaviour 
{
	public bool isBackToPreviousModal = false;
	public string previousModalName;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	private void OnClick()
	{
		if (!enabled) {
			return;
		}
		
		if (isBackToPreviousModal) {
			BackToPreviousModal();
		} else {
			// The first pop is the current scene's own entry. Entries equal to the loaded scene
			// are skipped as well, and an empty history falls back to the root scene.
			string curScene = BeatPrefs.PopScene();
			string prevScene = BeatPrefs.PopScene();
			
			while ((prevScene == Application.loadedLevelName) && (prevScene != null)) {
				prevScene = BeatPrefs.PopScene();
			}
			
			if (!string.IsNullOrEmpty(prevScene)) {
				Application.LoadLevel(prevScene);
			} else {
				Application.LoadLevel(BeatConfig.RootSceneName);
			}
		}
	}
	
	void Update()
	{
		if (Application.platform == RuntimePlatform.Android) {
        	if (Input.GetKeyDown(KeyCode.Escape)) {
				OnClick();
			}
    	}
	}
	
	
	private void BackToPreviousModal()
	{
		GameObject prevObj = GameObject.Find(previousModalName);
		prevObj.GetComponent<ModalController>().ShowImmidiately();
		NGUITools.Destroy(NGUITools.GetRoot(this.gameObject));
	}
}
