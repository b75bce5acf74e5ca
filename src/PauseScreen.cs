/*
 * Pause screen built on the options screen. Activation freezes the game by setting Time.timeScale
 * to 0, and deactivation restores the saved scale unless the flow is moving to a popup. The menu
 * and restart buttons record which question was asked, set Popup's static title and message, and
 * follow the "Quit Dialog" link. A "Yes" answer then arrives through OnLocationChange and either
 * restarts the level or quits to the main menu.
 */
using UnityEngine;
 
public class PauseScreen : OptionsScreen
{
    private float _timeScaleAtPause;
    private bool keysEnabled;
    private string lastPopup = string.Empty;

    protected override void OnScreenActivated()
    {
        base.OnScreenActivated();

        // Returning from the popup leaves timeScale at 0, so the scale is saved only when coming
        // from elsewhere. Otherwise the saved value would be overwritten with 0.
        if (Facades<FlowFacade>.Instance.PreviousLocation != "popup")
        {
            _timeScaleAtPause = Time.timeScale;
        }
        Time.timeScale = 0;
        keysEnabled = false;

        versionLabel._object.guiText = string.Empty;
    }

    protected override void OnScreenDeactivated()
    {
        base.OnScreenDeactivated();

        // Carry on the game doing what it was before pausing
        if (Time.timeScale == 0 && Facades<FlowFacade>.Instance.CurrentLocation != "popup")
        {
            Time.timeScale = _timeScaleAtPause;
        }
    }

    private void OnLocationChange(string[] args)
    {
        if (args[0] == "popup" && args[1] == "Yes") {
            // Any other confirmed popup, including "menu", quits.
            if (lastPopup == "restart") {
                Replay();
            }
            else {
                Quit();
            }
        }
    }

    private void Replay() 
    {
        LevelLoader.Instance.Restart();
    }

    private void Quit() 
    {
        LevelLoader.Instance.QuitToMainMenu();
    }

    private void Update() {
        if (Facades<FlowFacade>.Instance == null || 
            Facades<FlowFacade>.Instance.CurrentLocation != "Pause") {

            return;
        }

        if (keysEnabled) {
            if (Keys.pause) {
                Facades<FlowFacade>.Instance.GoBack(string.Empty);
            }
        }
        // The first Update after activation ignores the pause key.
        keysEnabled = true;
    }

    // These are the 3 links
    private void PrivacyLinkClicked(GUIEd_Object clicked) {
        // example clicked._object.name: "link_1". 
        
        string index = clicked.name.Substring(4);
        int Index = int.Parse(index);

        string[] keys = new string[] { "CookiePolicyURL", "TermsAndConditionsURL", "PrivacyPolicyURL" };

        string key = string.Format("Url.{0}", keys[Index - 1]);

        // look up string value in localisation file
        string url = Facades<LocalisationFacade>.Instance.GetStringOrEmpty(key);

        Application.OpenURL(url);
    }

    private void OnMenuClicked() {
        lastPopup = "menu";
        Popup._title = "Quit?";
        Popup._message = "Are you sure you want to return to the main menu?";

        Facades<FlowFacade>.Instance.FollowLink("Quit Dialog");
    }

    private void OnRestartClicked() {
        lastPopup = "restart";
        Popup._title = "Restart?";
        Popup._message = "Are you sure you want to restart?";

        Facades<FlowFacade>.Instance.FollowLink("Quit Dialog");
    }

    private void OnContinueClicked() {
        Facades<FlowFacade>.Instance.GoBack(string.Empty);
    }
}
