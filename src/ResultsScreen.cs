/*
 * End-of-level results screen. On activation it stores a new per-level kill record, sends tracking
 * data and slides the bottom bar and results panel in from off screen. After one second it starts
 * a ticker that counts the kill total up on screen with a looping scroll sound. Update runs only
 * while the flow is at "Results" and drives both the ticker and the slide. prevRecord is read
 * before the record is saved, so the labels compare against the old best.
 */
using UnityEngine;
using System.Collections;
 
public class ResultsScreen : MonoBehaviour
{
    public GUIEd_Object bottomBar;
    public GUIEd_Object resultsPanel;
    public GUIEd_Object enemiesDefeated;              // label
    public GUIEd_Object record;
    public GUIEd_Object message;
    private float _transitionTime;
    private bool _transitioning;                
    private const float TRANSITION_TIME = 0.6f;
    private const float SCORE_TICKS_PER_SECOND = 20f;
    private float tickerStartTime = -1;
    private bool isRestarting = false;
    private int prevRecord;

	private OneShotAudio textScroll;

    private Vector3 OFFSCREEN_BAR;                              // set in StartTransition because Screen.height not available at construction
    private Vector3 OFFSCREEN_RESULTS  ;                        // set in StartTransition because Screen.height not available at construction

    void OnScreenActivated ()
    {
		// Using play sound rather than start effect as cannot stop a sound
		// triggered by FSA.
        textScroll = Facades<AudioFacade>.Instance.PlaySound("text_scroll",
            Facades<AudioFacade>.Instance.audioController.transform, false, 1f, true);
        // The looping sound starts silent and only StartTicker makes it audible.
        textScroll.audio.volume = 0;

        bottomBar._object.gameObject.transform.position = Vector3.zero;     
        resultsPanel._object.gameObject.transform.position = Vector3.zero;  

        tickerStartTime = -1;           // disabled

        prevRecord = PlayerPrefs.GetInt(_pRecordSaveKey, 0);
        // A tie does not overwrite the stored record.
        if(LevelController.Instance.numEnemiesKilled > PlayerPrefs.GetInt(_pRecordSaveKey, 0)) {
            PlayerPrefs.SetInt(_pRecordSaveKey, LevelController.Instance.numEnemiesKilled);
        }

        if (Facades<TrackingFacade>.Instance != null) {
            Facades<TrackingFacade>.Instance.setMetricData("tier", Facades<TrackingFacade>.Instance.
                getScoreTier(LevelController.Instance.numEnemiesKilled));
            Facades<TrackingFacade>.Instance.LogCustomMetric("Score" + LevelLoader.Instance._level);
        }

        UpdateText(0);

        StartTransition();

        Invoke("StartTicker", 1.0f);            // wait for movement to complete
    }


    void OnScreenDeactivated ()
    {
		textScroll.Stop();
        // When restarting, the panel positions and timeScale are left as they are.
        if (!isRestarting ) {
            bottomBar._object.gameObject.transform.position = Vector3.zero;     // cancel any movement
            resultsPanel._object.gameObject.transform.position = Vector3.zero;  // cancel any movement
            _transitioning = false;                                             // cancel transitioning, so controllers dont't get activated if ending the game finally.
            Time.timeScale = 1;                                                 // game back to normal
        }
    }

    IEnumerator SaveGame()
    {
        // Need to wait for the end of the frame before saving, otherwise the renderer is still active
        yield return new WaitForEndOfFrame();

        Facades<PelrenorUserAccountFacade>.Instance.SaveGame();
    }


    void StartTransition()
    {


        // For example, with a screen 800 pixels high the bar starts 400 below the origin and the
        // panel 720 above it.
        OFFSCREEN_BAR = new Vector3(0, -Screen.height / 2f, 0);
        OFFSCREEN_RESULTS = new Vector3(0, Screen.height * 0.9f, 0);

        _transitionTime = Time.time;
        _transitioning = true;

        bottomBar._object.gameObject.transform.position = OFFSCREEN_BAR;
        resultsPanel._object.gameObject.transform.position = OFFSCREEN_RESULTS;
    }


    void EndTransition()
    {
        _transitioning = false;

        bottomBar._object.gameObject.transform.position = Vector3.zero;
        resultsPanel._object.gameObject.transform.position = Vector3.zero;
    }


    void Update ()
    {
        if (Facades<FlowFacade>.Instance == null ||
            Facades<FlowFacade>.Instance.CurrentLocation != "Results") {

            return;
        }

        if(tickerStartTime != -1) {         // initialized to -1  -- meaning disabled.
            // At 20 ticks per second, 50 kills take 2.5 seconds to count up, and the count stops
            // at the kill total once it is reached.
            int currTicks = (int)((Time.time - tickerStartTime) * SCORE_TICKS_PER_SECOND);
            if(currTicks >= LevelController.Instance.numEnemiesKilled) {        // finished ticker
                UpdateText(LevelController.Instance.numEnemiesKilled);
                // Only a score below the old record gets this message, and an equal score keeps
                // the blank set by UpdateText.
                if (LevelController.Instance.numEnemiesKilled < prevRecord) {
                    message._object.guiText = "BETTER LUCK NEXT TIME...";
                }
                tickerStartTime = -1;
                textScroll.audio.volume = 0;
            }
            else {
                UpdateText(currTicks);
            }
        }

        if (!_transitioning)
        {
            return;
        }

        float t = (Time.time - _transitionTime) / TRANSITION_TIME;

        if (t > 1)
        {
            EndTransition();
        }
        else
        {
            // Cosine ease-in-out: t values of 0, 0.5 and 1 map to 0, 0.5 and 1, with slow movement
            // at the start and end.
            t = Mathf.Cos(Mathf.Lerp(-Mathf.PI, 0, t)) * 0.5f + 0.5f;

            bottomBar._object.gameObject.transform.position = Vector3.Lerp(OFFSCREEN_BAR, Vector3.zero, t);
            resultsPanel._object.gameObject.transform.position = Vector3.Lerp(OFFSCREEN_RESULTS, Vector3.zero, t);
        }
    }


    /// <summary>
    /// Sets isRestarting so that OnScreenDeactivated leaves the panel positions and timeScale
    /// alone.
    /// </summary>
    private void Replay() // Event Handler
    {
        isRestarting = true;

        LevelLoader.Instance.Restart();
    }


    private void MainMenu() // Event Handler
    {
        LevelLoader.Instance.QuitToMainMenu();
    }

    void StartTicker() {
        tickerStartTime = Time.time;
		// With no kills the ticker finishes on its first check, so the sound stays silent.
		if(LevelController.Instance.numEnemiesKilled > 0) {
            textScroll.audio.volume = 1;
        }
    }

    private void UpdateText(int score) {
        enemiesDefeated._object.guiText = score.ToString("N0");
        record._object.guiText = Mathf.Max(score, prevRecord).ToString("N0");
        // The congratulations message shows only while the displayed count is above zero and above
        // the old record, so it can appear partway through the count.
        message._object.guiText = (score > 0 && score > prevRecord) ? "CONGRATULATIONS!" : " ";
    }

    /// <summary>
    /// The key includes levelToLoad, so each level keeps its own stored best.
    /// </summary>
    public static string _pRecordSaveKey {
        get {
            return "enemiesKilledRecord" + LevelLoader.Instance.levelToLoad;        // that maps to level in LevelLoader.levelConfigs
        }
    }

}
