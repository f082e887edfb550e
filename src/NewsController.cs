/*
 * Leaves the news screen for the home screen, saving a don't-show date when checked.
 */
using UnityEngine;

public class NewsController : SceneController {
    public UICheckbox dontShowCheckBox;
    
    void OnNext()
    {
        if (dontShowCheckBox.isChecked) {
            BeatPrefs.SetDontShowNewsDate();
        }
        Application.LoadLevel("MyPage");
    }
}
