/*
 * Starts scenes named "level" plus a number after a 1.5-second wait, then follows the FlowFacade
 * "Complete" link. It restarts a level by replacing the LevelController with a new one from its
 * prefab, and quits by following "Main Menu" and loading the Blank scene. Instance points to
 * whichever loader ran Awake last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Level loader behaviour that loads the specified level, runs it, and cleans up on exit
/// </summary>
public class LevelLoader : MonoBehaviour
{
	/// <summary>
	/// Maps each ELevel to its level number: CLASSIC to 1 and NEW to 3.
	/// </summary>
	public static Dictionary<ELevel, int> _levelNumbers = new Dictionary<ELevel, int>()
	{
		{ELevel.CLASSIC, 1},
		{ELevel.NEW, 3}
	};
	
	/// <summary>
	/// The level to load.
	/// </summary>
	public int levelToLoad;
	public ELevel _level;
	
	public static LevelLoader Instance;
		
	void Awake ()
	{
		Instance = this;
	}
		
	/// <summary>
	/// Loads the level when our loading screen is done fading out
	/// </summary>
	public void LoadLevel (UpdateLoadingProgress opFn)
	{
		// For example, levelToLoad = 3 loads the scene "level3".
		StartCoroutine (LoadLevel (opFn, "level" + levelToLoad));
	}
	
	/// <summary>
	/// Load the actual level, with future support for a loading bar by supplying an action
	/// </summary>
	/// <param name="name">
	/// Level file name.
	/// </param>
	IEnumerator LoadLevel (UpdateLoadingProgress opFn, string name)
	{
		// don't load in first frame because for some reason there is a stupidly slow frame rate!
		yield return new WaitForSeconds (1.5f);
		
		AsyncOperation loadLevel = Application.LoadLevelAsync (name);
		yield return loadLevel;
		
		// This link is followed only after the asynchronous load has finished.
		Facades<FlowFacade>.Instance.FollowLink ("Complete");
	}
	
	public int loadedLevelNumber
	{
		get
		{
			// Substring(5) drops the five-character "level" prefix, so "level3" gives 3; int.Parse
			// throws on any other kind of name.
			return int.Parse(Application.loadedLevelName.Substring(5));
		}
	}
	
	public void Restart()
	{
		// The time scale is reset so that a paused game runs again.
		Time.timeScale = 1;
		
		Facades<FlowFacade>.Instance.FollowLink ("Replay");
		
		// DestroyImmediate removes the old controller at once, before its replacement is created
		// from LevelControllers/LevelController_ plus levelToLoad.
		DestroyImmediate(LevelController.Instance.gameObject);
		ResourceLoader.Instantiate("LevelControllers/LevelController_" + levelToLoad);
		LevelController.Instance.doSkipIntro = true;
	}
	
	void UpdateLoadingProgresss (float progress)
	{
	}
	
	public void QuitToMainMenu ()
	{
		Time.timeScale = 1;
		Facades<FlowFacade>.Instance.FollowLink ("Main Menu");
		Application.LoadLevel ("Blank");
	}
	
	IEnumerator LoadMainScene ()
	{
		yield return Application.LoadLevelAsync("Main");
		Facades<FlowFacade>.Instance.FollowLink(quitToScreenLink);
		quitToScreenLink = null;
	}
	
	/// <summary>
	/// LoadMainScene follows this link after Main loads and then clears it; isQuittingToScreen is
	/// true while it is set.
	/// </summary>
	string quitToScreenLink = null;
	
	public bool isQuittingToScreen
	{
		get
		{
			return quitToScreenLink != null;
		}
	}
	
	public delegate void UpdateLoadingProgress (float progress);
}
