/*
 * Writes a fixed version string into the assigned label when its screen is activated, unless the
 * label has no object.
 */
using UnityEngine;

public class ApplyVersion : MonoBehaviour {
	public GUIEd_Object versionLabel;

	void OnScreenActivated(){
		if(versionLabel._object == null)
			return;

		versionLabel._object.guiText = "v2.0";
	}

}
