/*
 * Shows the GUI, preloads every character prefab and starts the theme; the select key or play
 * button leads to Level Select.
 */
using System;
using UnityEngine;

public class IntroScreen : MonoBehaviour
{
    public GUIEd_Object gui_glow;

    private float glowVel;

	void OnScreenActivated()
	{
        Facades<GUILayoutFacade>.Instance.visible = true;
		
		// preload all characters
        foreach (EElement element in Enum.GetValues(typeof(EElement)))
		{
			ResourceLoader.GetPrefabRef(Character.GetCharacterResourcePath(element));
		}

		Facades<AudioFacade>.Instance.StartMusic("mu_ninja_turtle_theme_short");
	}

    void Update()
    {
        if (Facades<FlowFacade>.Instance == null
            || Facades<FlowFacade>.Instance.CurrentLocation != "Intro")
		{
			return;
		}

		if (Keys.select)
		{
			Facades<FlowFacade>.Instance.FollowLink("Level Select");
		}


        // The glow tracks music loudness as clamp01(level × 5) squared, so 0.1 gives 0.25 and 0.2
        // or more gives 1.
        gui_glow._object.alpha = Mathf.SmoothDamp(gui_glow._object.alpha, Mathf.Pow(Mathf.Clamp01(Facades<AudioFacade>.Instance.musicLevel * 5), 2), ref glowVel, 0.1f);
    }

    void PlayButtonPressed()
    {
        Facades<FlowFacade>.Instance.FollowLink("Level Select");
    }
}
