/*
 * Options screen that, on activation, sets the no-music and no-sfx icons from the PlayerDataFacade
 * settings, fills the three link labels from localised strings and writes a fixed version label.
 * Clicking a link maps its object name to one of three URL keys, looks up the localised URL and
 * opens it.
 */
using UnityEngine;
 
public class OptionsScreen : MonoBehaviour
{
    public GUIEd_Object versionLabel;
    public GUIEd_Object noMusicIcon;
    public GUIEd_Object noSfxIcon;
    public GUIEd_Object link1;
    public GUIEd_Object link2;
    public GUIEd_Object link3;

    private bool _showing = false;

    protected virtual void OnScreenActivated() {
        // Each toggle handler only reads the current setting and sets its icon's visibility, so
        // calling it twice gives the same result as calling it once.
        OnMusicToggle();
        OnMusicToggle();
		OnSfxToggle();
		OnSfxToggle();
        link1._object.guiText = Facades<LocalisationFacade>.Instance.
            GetStringOrEmpty("PauseScreen.CookiePolicy");
        link2._object.guiText = Facades<LocalisationFacade>.Instance.
            GetStringOrEmpty( "PauseScreen.TermsOfUse");
        link3._object.guiText = Facades<LocalisationFacade>.Instance.
            GetStringOrEmpty("PauseScreen.PrivacyPolicy");

        _showing = true;

        versionLabel._object.guiText = "46";
    }

    protected virtual void OnScreenDeactivated() {
        if (_showing) {
            _showing = false;
        }
    }

    private void OnMusicToggle() {
        PlayerDataFacade pdf = Facades<PlayerDataFacade>.Instance;
        noMusicIcon._object.visible = !pdf.MusicOn;
    }

    private void OnSfxToggle() {
		PlayerDataFacade pdf = Facades<PlayerDataFacade>.Instance;
		noSfxIcon._object.visible = !pdf.SfxOn;
    }

    // These are the 3 links
    private void PrivacyLinkClicked(GUIEd_Object clicked) {
        // example clicked._object.name: "link_1". 

        string index = clicked.name.Substring(4);
        // The characters after the fourth are parsed as a 1-based index into keys, so only 1 to 3
        // select a URL.
        int Index = int.Parse(index);

        string[] keys = new string[] { "CookiePolicyURL", "TermsAndConditionsURL", "PrivacyPolicyURL" };

        string key = string.Format("Url.{0}", keys[Index - 1]);

        // look up string value in localisation file
        string url = Facades<LocalisationFacade>.Instance.GetStringOrEmpty(key);

        Application.OpenURL(url);
    }
}
