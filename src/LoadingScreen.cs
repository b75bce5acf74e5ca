/*
 * Loading screen: on activation it restores normal time, stops the music and, unless quitting to a
 * screen, starts loading the level and shows the background for its type. While at Loading it
 * spins the progress icon.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    public GUIEd_Object progressSpinnerCW1;

    public GUIEd_Object bgMovie;
    public GUIEd_Object bgTv;

    float angleCW = 0;

	void OnScreenActivated()
	{
		Time.timeScale = 1f;
		
		Facades<AudioFacade>.Instance.StopMusic();
		if (!LevelLoader.Instance.isQuittingToScreen)
		{
			LevelLoader.Instance.LoadLevel(UpdateLoadingProgress);
	
			bgMovie.visible = LevelLoader.Instance._level == ELevel.NEW;
			bgTv.visible = LevelLoader.Instance._level == ELevel.CLASSIC;
		}
	}
	
    void OnScreenDeactivated()
    {
    }

    void UpdateLoadingProgress(float progress)
	{
	}

    void Update()
    {
        if (Facades<FlowFacade>.Instance == null
            || Facades<FlowFacade>.Instance.CurrentLocation != "Loading")
        {
            return;
        }

        progressSpinnerCW1.imagerot = -angleCW;
        progressSpinnerCW1.PollImageProperties();
        // Turns 270 degrees per second; the image rotation is set to minus this angle, then the
        // image properties are refreshed.
        angleCW += 180f * Time.deltaTime * 1.5f;
    }
}
