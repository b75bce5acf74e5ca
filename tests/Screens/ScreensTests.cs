/*
 * Boots the whole program from the DeepThought resource and drives its screens with frames, keys
 * and clicks, checking flow locations, GUI object state, player data and the captured console
 * output. Each test gets a fresh PlayerPrefs file, reset static loading state, a time scale of 1
 * and default popup texts, and Dispose restores the console and the prefs path. Click points the
 * mouse at the centre of an object's screen bounds and spends one frame each on moving, pressing
 * and releasing. ToLevelSelect and ToGame give tests a common route to LevelSelect or to a running
 * Game screen with a LevelController in place.
 */
using System;
using System.IO;
using System.Reflection;
using DeepThought;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Screens
{
	// The screens as the program shows them: booted from the DeepThought prefab, driven by keys, clicks and frames.
	public class ScreensTests : IDisposable
	{
		/// <summary>
		/// Kept so Dispose can point PlayerPrefs back at its usual file.
		/// </summary>
		readonly string defaultPrefs = PlayerPrefs.filePath;
		/// <summary>
		/// Everything written to the console goes here, and tests search it for TRACKING, [open]
		/// and [error] lines and for the frame count.
		/// </summary>
		readonly StringWriter log = new StringWriter();
		readonly TextWriter stdout = Console.Out;

		public ScreensTests()
		{
			// A unique temp file per test keeps records and sound toggles written by one test out
			// of the others; Dispose deletes it.
			PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "screens-tests-" + Guid.NewGuid() + ".json");
			Host.Reset();
			// xUnit creates a new instance for each test, but static fields keep their values
			// within the process, so the loading state is set back before the prefab boots again.
			SetStatic(typeof(DeepThoughtBehaviour), "_isLoadFinished", false);
			SetStatic(typeof(DeepThoughtBehaviour), "assetsLoaded", 0);
			SetStatic(typeof(DeepThoughtBehaviour), "totalAssetsToLoad", 0);
			SetStatic(typeof(LoadingBarGUITexture), "shownAlready", false);
			// Earlier tests leave the time scale at 0 or 0.5.
			Time.timeScale = 1f;
			Popup._title = "No Title";
			Popup._message = "No Message";
			// Output is redirected before the prefab is created, so boot-time messages are
			// captured too.
			Console.SetOut(log);
			Object.Instantiate(Resources.Load("DeepThought"));
			// The tests rely on Intro already showing, with its music playing, after these 60
			// frames.
			Host.Frames(60);
		}

		public void Dispose()
		{
			// This static flag is set back to false so later tests start with it off.
			LEGOIDFacade.EMULATE_SERVER_LOCALLY = false;
			Console.SetOut(stdout);
			File.Delete(PlayerPrefs.filePath);
			PlayerPrefs.filePath = defaultPrefs;
		}

		static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
		}

		static string Location
		{
			get { return Facades<FlowFacade>.Instance.CurrentLocation; }
		}

		static GUIObject Find(string path, string screen)
		{
			return GUIObject.Find(path, screen);
		}

		static PlayerDataFacade Player
		{
			get { return Facades<PlayerDataFacade>.Instance; }
		}

		static string Music
		{
			// Reads the audio facade's private _musicId; the tests expect null once a level has
			// been picked.
			get { return (string)typeof(AudioFacade).GetField("_musicId", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Facades<AudioFacade>.Instance); }
		}

		// Moves the mouse onto the object, then presses and releases the left button.
		static void Click(string path, string screen)
		{
			Rect b = Find(path, screen).screenBounds;
			// GUI bounds count y from the top while the mouse counts from the bottom, so the mouse
			// y is ScreenHeight minus the centre y.
			Input.SetMouse(b.center.x, Facades<GUILayoutFacade>.Instance.ScreenHeight - b.center.y);
			// A frame passes with the pointer over the object before the button goes down, and
			// another between press and release.
			Host.Frame();
			Input.SetMouseButton(0, true);
			Host.Frame();
			Input.SetMouseButton(0, false);
			Host.Frame();
		}

		static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			Host.Frame();
			Input.SetKey(key, false);
			Host.Frame();
		}

		static void ToLevelSelect()
		{
			// Return on Intro leads to LevelSelect, as the play button does.
			Press(KeyCode.Return);
		}

		// The level's scene would hold its LevelController; the HUD and results read it.
		static LevelController PlaceLevelController()
		{
			GameObject level = ResourceLoader.Instantiate("LevelControllers/LevelController_1");
			LevelController controller = level.GetComponent<LevelController>();
			// The controller is disabled so it does not run the level on its own; a test that
			// needs it enables it.
			controller.enabled = false;
			// DontDestroyOnLoad keeps the controller alive when ToGame loads the level's scene.
			Object.DontDestroyOnLoad(level);
			return controller;
		}

		// Level set CLASSIC through LevelSelect, its scene loaded, then the Game screen.
		static LevelController ToGame()
		{
			ToLevelSelect();
			LevelController controller = PlaceLevelController();
			// playBtn1 selects CLASSIC level 1. Loading then needs about 90 frames before Game
			// shows, matching the 50 still on Loading and the 90 that reach Game in the loading
			// test.
			Click("playBtn1", "LevelSelect");
			Host.Frames(90);
			Assert.Equal("Game", Location);
			return controller;
		}

		[Fact]
		public void IntroPlayButtonLeadsToLevelSelectWithMusic()
		{
			Assert.Equal("mu_ninja_turtle_theme_short", Music);
			Assert.True(Facades<GUIRenderFacade>.Instance.GetCamera("gui00").enabled);
			Click("playBtn", "Intro");
			Assert.Equal("LevelSelect", Location);
			// Nothing logged during boot or this navigation contains "[error]".
			Assert.DoesNotContain("[error]", log.ToString());
		}

		[Fact]
		public void LevelSelectPlayButtonsSetTheLevelAndStartTheGame()
		{
			ToLevelSelect();
			Click("playBtn2", "LevelSelect");
			Assert.Equal("Loading", Location);
			Assert.Equal(ELevel.NEW, LevelLoader.Instance._level);
			// playBtn2 selects the NEW set and level 3, and goes straight to Loading.
			Assert.Equal(3, LevelLoader.Instance.levelToLoad);

			// Going back returns to LevelSelect, so the second button can be clicked.
			Facades<FlowFacade>.Instance.GoBack(string.Empty);
			Host.Frame();
			Click("playBtn1", "LevelSelect");
			Assert.Equal("Loading", Location);
			Assert.Equal(ELevel.CLASSIC, LevelLoader.Instance._level);
			Assert.Equal(1, LevelLoader.Instance.levelToLoad);
			// Each choice writes its own TRACKING line.
			Assert.Contains("TRACKING: LevelNEW", log.ToString());
			Assert.Contains("TRACKING: LevelCLASSIC", log.ToString());
		}

		[Fact]
		public void MainMenuCarouselShowsPlayerDataAndPlaysTheSelectedLevel()
		{
			// World 1 has 30 kills and world 2 has 60; box1 then shows silver with 30 of the 50
			// needed, box2 shows gold with its gold text in place of the plain one, and box4 stays
			// locked.
			Player.getNeuron("playerStats/worlds/world1/cumulativeKills").Number = 30;
			Player.getNeuron("playerStats/worlds/world2/cumulativeKills").Number = 60;
			ToLevelSelect();
			Click("levelsBtn", "LevelSelect");
			Assert.Equal("MainMenu", Location);
			// The Intro dock has been removed by the time MainMenu shows.
			Assert.Null(Facades<GUILayoutFacade>.Instance.GetDock("Intro"));

			Assert.True(Find("LevelBoxes/box1/medals/silver", "MainMenu").active);
			Assert.False(Find("LevelBoxes/box1/medals/locked", "MainMenu").active);
			Assert.Equal("30", Find("LevelBoxes/box1/enemiesText/enemiesKilledLbl", "MainMenu").guiText);
			Assert.Equal("50", Find("LevelBoxes/box1/enemiesText/enemiesNeededLbl", "MainMenu").guiText);
			Assert.True(Find("LevelBoxes/box2/medals/gold", "MainMenu").active);
			Assert.True(Find("LevelBoxes/box2/enemiesTextGold", "MainMenu").active);
			Assert.False(Find("LevelBoxes/box2/enemiesText", "MainMenu").active);
			Assert.True(Find("LevelBoxes/box4/medals/locked", "MainMenu").active);
			Assert.Equal("Level 1", Find("LevelBoxes/box1/lvlNameLabel", "MainMenu").textData.GetLocalisedText());
			Assert.True(Find("LevelBoxes/box1/playLvlBtn", "MainMenu").active);

			Transform boxes = Find("LevelBoxes", "MainMenu").gameObject.transform;
			Host.Frame();
			Press(KeyCode.RightArrow);
			Host.Frames(40);
			// Each step of the carousel moves the boxes 0.35 screen widths, animated over the 40
			// frames.
			Assert.Equal(-0.35f * Screen.width, boxes.position.x, 0);
			Assert.False(Find("LevelBoxes/box1/playLvlBtn", "MainMenu").active);
			Assert.False(Find("LevelBoxes/box2/playLvlBtn", "MainMenu").active);
			// At this position no play button shows, and Return stays on MainMenu.
			Press(KeyCode.Return);
			Assert.Equal("MainMenu", Location);

			Click("rightArrow", "MainMenu");
			Host.Frames(40);
			Assert.Equal(-0.7f * Screen.width, boxes.position.x, 0);
			Assert.True(Find("LevelBoxes/box3/playLvlBtn", "MainMenu").active);
			Press(KeyCode.A);
			Press(KeyCode.LeftArrow);
			Click("leftArrow", "MainMenu");
			Host.Frames(150);
			// The carousel ends five steps in, at −5 × 0.35 screen widths, where box6's play
			// button stays hidden and Return again starts nothing.
			Assert.Equal(-5 * 0.35f * Screen.width, boxes.position.x, 0);
			Assert.False(Find("LevelBoxes/box6/playLvlBtn", "MainMenu").active);
			Press(KeyCode.Return);
			Assert.Equal("MainMenu", Location);

			Press(KeyCode.RightArrow);
			Host.Frames(60);
			// _level is set to NEW first, so the assertions show that box1's play button sets
			// CLASSIC, level 1, and stops the music.
			LevelLoader.Instance._level = ELevel.NEW;
			Click("LevelBoxes/box1/playLvlBtn", "MainMenu");
			Assert.Equal("Loading", Location);
			Assert.Equal(1, LevelLoader.Instance.levelToLoad);
			Assert.Equal(ELevel.CLASSIC, LevelLoader.Instance._level);
			Assert.Null(Music);
		}

		[Fact]
		public void LoadingShowsTheLevelSetBackgroundSpinsAndLoadsTheLevel()
		{
			ToLevelSelect();
			Click("playBtn2", "LevelSelect");
			// With the NEW set chosen, Loading shows bgMovie and hides bgTv.
			Assert.True(Find("bgMovie", "Loading").active);
			Assert.False(Find("bgTv", "Loading").active);
			Assert.Null(Music);
			Host.Frames(10);
			float angle = Find("spinner", "Loading").imageRot;
			Host.Frame();
			// The spinner's image rotation gets smaller from one frame to the next.
			Assert.True(Find("spinner", "Loading").imageRot < angle);

			Host.Frames(40);
			Assert.Equal("Loading", Location);
			Host.Frames(40);
			// After 50 frames Loading is still showing; after 90 the level3 scene is loaded and
			// the flow is on Game.
			Assert.Equal("level3", Application.loadedLevelName);
			Assert.Equal("Game", Location);
		}

		[Fact]
		public void GameHudShowsScoreLivesTimerElementsHelpAndPauses()
		{
			// A stored record of 4 appears on the HUD before any score.
			PlayerPrefs.SetInt("enemiesKilledRecord1", 4);
			LevelController level = ToGame();
			Assert.Equal("4", Find("TopBar/recordLbl", "Game").guiText);
			// The CLASSIC set shows the classic OFF icons, not the plain or ON ones.
			Assert.True(Find("TopBar/elementHolster/TURTLE_R_CLASSIC_OFF", "Game").visible);
			Assert.False(Find("TopBar/elementHolster/TURTLE_R_OFF", "Game").visible);
			Assert.False(Find("TopBar/elementHolster/TURTLE_R_CLASSIC_ON", "Game").visible);
			// Before the state becomes GAME the timer label holds a single space.
			Assert.Equal(" ", Find("TopBar/timer", "Game").guiText);

			level.state = LevelController.EState.GAME;
			HUD.SetScore(6, true);
			HUD.SetLives(3);
			HUD.ShowElement(EElement.TURTLE_L_CLASSIC, false);
			HUD.ShowHelp(1);
			Host.Frames(30);
			Assert.Equal("6", Find("TopBar/scoreLbl", "Game").guiText);
			// A score of 6 beats the record of 4, so the record label shows 6 as well.
			Assert.Equal("6", Find("TopBar/recordLbl", "Game").guiText);
			Assert.True(HUD.Instance.hearts[2]._object.visible);
			// Three lives show hearts 0 to 2 and hide heart 3.
			Assert.False(HUD.Instance.hearts[3]._object.visible);
			Assert.True(Find("TopBar/elementHolster/TURTLE_L_CLASSIC_ON", "Game").visible);
			Assert.Matches(@"^1:\d\d\.\d\d$", Find("TopBar/timer", "Game").guiText);
			// ShowHelp(1) shows help2 and hides help1.
			Assert.True(Find("help/help2", "Game").active);
			Assert.False(Find("help/help1", "Game").active);
			HUD.Instance.PulseElements();
			Assert.True(Find("TopBar/elementHolster/TURTLE_R_CLASSIC_ON", "Game").visible);
			Assert.False(Find("TopBar/elementHolster/TURTLE_R_ON", "Game").visible);

			HUD.instructionsVisible = true;
			Time.timeScale = 0f;
			Click("instructions/okBtn", "Game");
			// The instructions' OK button hides them and puts the time scale back from 0 to 1.
			Assert.False(HUD.Instance.instructions.gameObject.activeSelf);
			Assert.Equal(1f, Time.timeScale);

			Click("TopBar/pauseBtn", "Game");
			Assert.Equal("Pause", Location);
			// Pause opens on top of Game, and the Game dock stays active.
			Assert.True(Facades<GUILayoutFacade>.Instance.GetDock("Game").active);
		}

		[Fact]
		public void PauseContinuesTogglesSoundAndConfirmsRestartAndQuit()
		{
			LevelController level = ToGame();
			level.enabled = true;
			// One frame with the controller enabled passes before the state is set to GAME.
			Host.Frame();
			level.state = LevelController.EState.GAME;
			Click("TopBar/pauseBtn", "Game");
			Assert.Equal("Pause", Location);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(string.Empty, Find("version", "Pause").guiText);
			Assert.False(Find("musicBtn/noMusic", "Pause").visible);
			Click("musicBtn", "Pause");
			Assert.False(Player.MusicOn);
			Assert.True(Find("musicBtn/noMusic", "Pause").visible);
			Click("sfxBtn", "Pause");
			Assert.False(Player.SfxOn);
			Assert.True(Find("sfxBtn/noSfx", "Pause").visible);
			Click("link2", "Pause");
			// link2 writes an "[open]" line with its address to the console log.
			Assert.Contains("[open] http://localhost/terms", log.ToString());

			Click("restartBtn", "Pause");
			Assert.Equal("popup", Location);
			// The restart popup keeps time stopped, and "no" returns to Pause and closes the popup
			// dock.
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal("Restart?", Find("title", "popup").guiText);
			Assert.Equal("Are you sure you want to restart?", Find("message", "popup").guiText);
			Click("noBtn", "popup");
			Assert.Equal("Pause", Location);
			Assert.False(Facades<GUILayoutFacade>.Instance.GetDock("popup").active);

			Click("continueBtn", "Pause");
			Assert.Equal("Game", Location);
			Assert.Equal(1f, Time.timeScale);
			Click("TopBar/pauseBtn", "Game");
			Host.Frame();
			// Escape on Pause, one frame after it opens, returns to Game.
			Press(KeyCode.Escape);
			Assert.Equal("Game", Location);

			Click("TopBar/pauseBtn", "Game");
			Click("menuBtn", "Pause");
			Assert.Equal("Quit?", Find("title", "popup").guiText);
			Click("yesBtn", "popup");
			Host.Frame();
			// Confirming quit goes to LevelSelect, loads the Blank scene, restores the time scale
			// and leaves the Pause, popup and Game docks inactive.
			Assert.Equal("LevelSelect", Location);
			Assert.Equal("Blank", Application.loadedLevelName);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(Facades<GUILayoutFacade>.Instance.GetDock("Pause").active);
			Assert.False(Facades<GUILayoutFacade>.Instance.GetDock("popup").active);
			Assert.False(Facades<GUILayoutFacade>.Instance.GetDock("Game").active);
		}

		[Fact]
		public void OptionsShowsSoundStateVersionAndLinks()
		{
			// Sound effects are switched off before Options opens, so noSfx shows on arrival and
			// one click switches them back on.
			Player.ToggleSfx();
			ToLevelSelect();
			Click("optionsBtn", "LevelSelect");
			Assert.Equal("Options", Location);
			Assert.False(Find("musicBtn/noMusic", "Options").visible);
			Assert.True(Find("sfxBtn/noSfx", "Options").visible);
			Assert.Equal("46", Find("version", "Options").guiText);
			Assert.Equal("Cookie Policy", Find("link1", "Options").guiText);
			Assert.Equal("Privacy Policy", Find("link3", "Options").guiText);
			Click("link3", "Options");
			Assert.Contains("[open] http://localhost/privacy", log.ToString());
			Click("sfxBtn", "Options");
			Assert.True(Player.SfxOn);
			Assert.False(Find("sfxBtn/noSfx", "Options").visible);
			Click("backBtn", "Options");
			Assert.Equal("LevelSelect", Location);
		}

		[Fact]
		public void ResultsTickKillsUpAndKeepTheRecord()
		{
			PlayerPrefs.SetInt("enemiesKilledRecord1", 5);
			LevelController level = ToGame();
			// Twelve kills are written into the controller's private count, above the stored
			// record of 5.
			typeof(LevelController).GetField("_numEnemiesKilled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(level, 12);
			Facades<FlowFacade>.Instance.FollowLink("Results");
			Host.Frame();
			// The record is saved to PlayerPrefs at once, while the labels start at 0 and the old
			// 5.
			Assert.Equal(12, PlayerPrefs.GetInt("enemiesKilledRecord1", 0));
			Assert.Equal("0", Find("resultsPanel/enemiesDefeated", "Results").guiText);
			Assert.Equal("5", Find("resultsPanel/record", "Results").guiText);
			Host.Frames(60);
			Assert.Equal(Vector3.zero, Find("bottomBar", "Results").gameObject.transform.position);
			Host.Frames(15);
			int shown = int.Parse(Find("resultsPanel/enemiesDefeated", "Results").guiText);
			// The bottom bar settles at the origin within 60 frames, and 15 frames later the count
			// is partway up, between 1 and 11.
			Assert.InRange(shown, 1, 11);
			Host.Frames(30);
			Assert.Equal("12", Find("resultsPanel/enemiesDefeated", "Results").guiText);
			Assert.Equal("12", Find("resultsPanel/record", "Results").guiText);
			// After 105 frames in all, the count reaches 12, the record label shows 12, and the
			// message reads CONGRATULATIONS!.
			Assert.Equal("CONGRATULATIONS!", Find("resultsPanel/message", "Results").guiText);

			Time.timeScale = 0.5f;
			Click("bottomBar/replayBtn", "Results");
			Assert.Equal("Game", Location);
			// Replay sets the time scale back from 0.5 to 1.
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void StatsShowLifetimeTotalsAndTheActionButtonLeadsOn()
		{
			Player.getNeuron("playerStats/worlds/world1/cumulativeKills").Number = 1200;
			Player.getNeuron("playerStats/worlds/world2/cumulativeKills").Number = 34;
			Player.getNeuron("playerStats/worlds/world1/cumulativePickups").Number = 7;
			Player.getNeuron("playerStats/worlds/world3/cumulativeTimePlayed").Number = 125;
			Player.getNeuron("playerStats/totalxp").Number = 250;
			ToLevelSelect();
			Click("levelsBtn", "LevelSelect");
			Click("statsBtn", "MainMenu");
			Assert.Equal("Stats", Location);
			// Kills are summed over worlds, 1200 + 34 = 1234, and formatted with N0, so the
			// separator follows the current culture.
			Assert.Equal(1234.ToString("N0"), Find("totalEnemyKills", "Stats").guiText);
			Assert.Equal("7", Find("totalPickups", "Stats").guiText);
			Assert.Equal("250", Find("totalScore", "Stats").guiText);
			Assert.Equal(Player.GetCumulativeTimeReadable(), Find("totalPlayTime", "Stats").guiText);
			// A total time of 125 reads as 2 minutes.
			Assert.Contains("2 minutes", Find("totalPlayTime", "Stats").guiText);
			Click("actionBtn", "Stats");
			Assert.Equal("Stats", Location);
			Click("actionBtn", "Stats");
			// The first actionBtn click stays on Stats, and the second one goes to MainMenu.
			Assert.Equal("MainMenu", Location);
		}

		[Fact]
		public void CharacterUpgradeShowsBarsAndSpendsAPoint()
		{
			Player.getNeuron("upgrades/speed").Value.Int = 1;
			Player.getNeuron("upgrades/speed/grade").Number = 2;
			ToLevelSelect();
			Click("upgradeBtn", "LevelSelect");
			Assert.Equal("CharacterUpgrade", Location);
			Assert.Equal("Pelrenor_Theme_02", Music);
			// A speed grade of 2 shows Fill1 at full alpha and Fill2 at 0.25; the icons follow the
			// same split.
			Assert.Equal(1f, Find("speed/RankBar/Fill1", "CharacterUpgrade").alpha);
			Assert.Equal(0.25f, Find("speed/RankBar/Fill2", "CharacterUpgrade").alpha);
			Assert.Equal(1f, Find("speed/iconGroup/icon0splash/icon0", "CharacterUpgrade").alpha);
			Assert.Equal(0.25f, Find("speed/iconGroup/icon1splash/icon1", "CharacterUpgrade").alpha);
			Assert.Equal("0", Find("pointsToSpend", "CharacterUpgrade").guiText);
			// With no points to spend, the damage upgrade button is hidden.
			Assert.False(Find("damage/upgradeBtn", "CharacterUpgrade").active);

			Click("backBtn", "CharacterUpgrade");
			Player.getNeuron("playerStats/totalxp").Number = 4000;
			Click("upgradeBtn", "LevelSelect");
			// Setting totalxp to 4000 and reopening the screen gives one point to spend.
			Assert.Equal("1", Find("pointsToSpend", "CharacterUpgrade").guiText);
			Click("damage/upgradeBtn", "CharacterUpgrade");
			Host.Frames(30);
			Assert.Equal(1f, Player.getNumber("upgrades/damage/grade"));
			Assert.Equal(1f, Find("damage/RankBar/Fill0", "CharacterUpgrade").alpha);
			Assert.Equal("0", Find("pointsToSpend", "CharacterUpgrade").guiText);
			Assert.False(Find("damage/upgradeBtn", "CharacterUpgrade").active);
			// Spending the point raises the damage grade to 1, fills its first bar, leaves no
			// points, hides the button again and logs a TRACKING UPGRADE line.
			Assert.Contains("TRACKING: UPGRADE [damage01]", log.ToString());
		}

		[Fact]
		public void AchievementsOpenFromStatsWithANamedRowPerAchievementKeptAcrossALevelLoad()
		{
			ToLevelSelect();
			Click("levelsBtn", "LevelSelect");
			Click("statsBtn", "MainMenu");
			Click("achievementsBtn", "Stats");
			Assert.Equal("Achievements", Location);
			GUIObject progress = Find("clicker/AchievementProgress", "Achievements");
			Assert.Equal("clicker", Find("clicker/AchievementName", "Achievements").textData.GetLocalisedText());
			Assert.Equal("30%", progress.textData.GetLocalisedText()); // the three clicks that got here

			Application.LoadLevel("level1");
			Facades<StatisticsFacade>.Instance.modifyStat("mainMenu", "clicks", 2f);
			Host.Frame();
			// The progress survives loading level1: 3 clicks gave 30%, 3 + 2 = 5 give 50%, and 5 +
			// 5 = 10 give 100%.
			Assert.Equal("50%", progress.textData.GetLocalisedText());
			Facades<StatisticsFacade>.Instance.modifyStat("mainMenu", "clicks", 5f);
			Host.Frame();
			Assert.Equal("100%", progress.textData.GetLocalisedText());
			Assert.True(progress.gameObject.transform.Find("text").GetComponent<Renderer>().enabled);
			// At 100% the progress text is still drawn and the completed icon has image data.
			Assert.True(Find("clicker/CompletedIcon", "Achievements").HasImageData());
		}

		[Fact]
		public void EscapeLeavesTheAchievementsListOnlyWhileItShows()
		{
			ToLevelSelect();
			Click("levelsBtn", "LevelSelect");
			Click("statsBtn", "MainMenu");
			Press(KeyCode.Escape);
			// Escape on Stats leaves the location unchanged.
			Assert.Equal("Stats", Location);
			Click("achievementsBtn", "Stats");
			Press(KeyCode.Escape);
			// Escape on Achievements returns to Stats.
			Assert.Equal("Stats", Location);
		}

		[Fact]
		public void LoadingSplashIsLaidOutWithAFiniteSize()
		{
			object bar = Object.FindObjectOfType(typeof(LoadingBarGUITexture));
			// The boot splash was laid out with a height of 100.
			Assert.Equal(100f, ((Rect)typeof(LoadingBarGUITexture).GetField("splashRect", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bar)).height);
		}

		[Fact]
		public void GameScreenUnderADockLoadsItsSceneAndShowsTheHudDock()
		{
			Neuron root = Facades<GUILayoutFacade>.Instance.getChild("root");
			GUIScreenDock hud = (GUIScreenDock)root.add("<dock name=\"HUD\"/>");
			GUIScreenDock dock = (GUIScreenDock)root.add("<dock name=\"Level\"><Game name=\"game\"/></dock>");
			// The HUD dock is created first and stays inactive after the Level dock is
			// initialised.
			dock.message(Extensions.CreateMessage("initialise", "down"));
			Assert.False(hud.active);

			dock.active = true;
			Host.Frame();
			Assert.Equal("Level_Ice", Application.loadedLevelName);
			// Activating the dock that holds the Game element loads Level_Ice and activates the
			// HUD dock.
			Assert.True(hud.active);

			dock.active = false;
			Host.Frame();
			Assert.Equal("Main", Application.loadedLevelName);
			// Deactivating it loads Main and hides the HUD dock again.
			Assert.False(hud.active);
		}

		[Fact]
		public void FpsCounterLogsFramesPerSecondAndApplyVersionWritesTheLabel()
		{
			// The log is cleared so that only output from the following frames is counted.
			log.GetStringBuilder().Clear();
			Host.Frames(51);
			// After 51 frames a line of exactly "51" appears; adding a newline on both sides
			// matches a whole line, even the first one.
			Assert.Contains(Environment.NewLine + "51" + Environment.NewLine, Environment.NewLine + log);
			ToLevelSelect();
			// LevelSelect's version label reads "v2.0".
			Assert.Equal("v2.0", Find("version", "LevelSelect").guiText);
		}
	}
}
