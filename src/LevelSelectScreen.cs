/*
 * Level select screen: on activation it restores normal time and starts the theme, and each play
 * button logs a metric and loads its level type. The glow follows music loudness while the screen
 * is current.
 */
using UnityEngine;

public class LevelSelectScreen : MonoBehaviour
{
    public GUIEd_Object gui_glow;

    private float glowVel;

    void OnScreenActivated()
    {
        Time.timeScale = 1f;

        Facades<GUILayoutFacade>.Instance.visible = true;

        Facades<AudioFacade>.Instance.StartMusic("mu_ninja_turtle_theme_short");
    }

    void Update()
    {
        if (Facades<FlowFacade>.Instance == null
            || Facades<FlowFacade>.Instance.CurrentLocation != "LevelSelect")
        {
            return;
        }

        gui_glow._object.alpha = Mathf.SmoothDamp(gui_glow._object.alpha, Mathf.Pow(Mathf.Clamp01(Facades<AudioFacade>.Instance.musicLevel * 5), 2), ref glowVel, 0.1f);
    }

    void PlayButtonPressed1()
    {
        Facades<TrackingFacade>.Instance.LogCustomMetric("Level" + ELevel.CLASSIC.ToString());
        LoadLevel(ELevel.CLASSIC);
    }

    void PlayButtonPressed2()
    {
        Facades<TrackingFacade>.Instance.LogCustomMetric("Level" + ELevel.NEW.ToString());
        LoadLevel(ELevel.NEW);
    }

    /// <summary>
    /// Sets the level type and the matching number from _levelNumbers before following the
    /// StartGame link.
    /// </summary>
    void LoadLevel(ELevel level)
    {
        LevelLoader.Instance._level = level;
        LevelLoader.Instance.levelToLoad = LevelLoader._levelNumbers[level];

        Facades<FlowFacade>.Instance.FollowLink("StartGame");
    }
}
