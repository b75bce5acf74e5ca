/*
 * The caller sets the static title and message before navigating, and on location change they are
 * copied into the labels and a sound plays.
 */
using UnityEngine;

public class Popup : MonoBehaviour
{
    public GUIEd_Object title;
    public GUIEd_Object message;

    public static string _title = "No Title";
    public static string _message = "No Message"; 

    private void OnLocationChange() {
        title._object.guiText = _title;
        message._object.guiText = _message;

        Facades<AudioFacade>.Instance.PlaySound("message_popup", 1f);
    }
}
