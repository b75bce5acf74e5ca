/*
 * Builds the account-related facades from XML and then gives the localisation facade an empty
 * strings node as its loaded XML. Tests send messages and calls to the facades, and simulate the
 * web page's answers by sending named messages to ExternalMessageHandler. Each test checks sign-in
 * state, dialog locking of the GUI and the saving and loading of game state. The calls made to the
 * page are read from "[page] ..." lines in the captured console output, which Dispose writes back
 * to the real console.
 */
using System;
using System.IO;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Facades
{
	public class AccountTests : IDisposable
	{
		/// <summary>
		/// SaveDataFacade saves the playerStats node and reports load-all completion to
		/// PelrenorUserAccountFacade, which finds the save facade through its saveData path.
		/// </summary>
		const string Accounts = "<node name=\"config\" webLanguage=\"EN_UK\"/><GUILayoutFacade name=\"GUILayoutFacade\" debugMaterial=\"\"><node name=\"fonts\"/><node name=\"root\"/></GUILayoutFacade>"
			+ "<AudioFacade name=\"AudioFacade\"/>" + FacadeTree.Tracking + FacadeTree.LevelData + FacadeTree.PlayerData
			+ FacadeTree.Statistics + "<AchievementsFacade name=\"AchievementsFacade\"/>"
			+ "<SaveDataFacade name=\"SaveDataFacade\"><node name=\"targets\"><node name=\"playerStats\" value=\"/PlayerDataFacade/playerStats\"/></node>"
			+ "<node name=\"loadAllCallback\" value=\"/PelrenorUserAccountFacade\"/></SaveDataFacade>"
			+ "<PelrenorUserAccountFacade name=\"PelrenorUserAccountFacade\" saveData=\"/SaveDataFacade\"/>"
			+ "<LEGOIDFacade name=\"LEGOIDFacade\"/><UserAccountFacade name=\"UserAccountFacade\"/>";
		const string Localisation = "<LocalisationFacade name=\"LocalisationFacade\" currentLanguage=\"EN_UK\" useWarnings=\"false\" useDoubleText=\"false\"><node name=\"fontsets\"/></LocalisationFacade>";

		readonly TextWriter console = Console.Out;
		readonly StringWriter output = new StringWriter();
		UserAccountFacade account;

		public AccountTests()
		{
			PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "facades-tests-" + Guid.NewGuid().ToString("N") + ".json");
			Host.Reset();
			// Every test here uses this fixed title save key.
			SaveDataFacade.TITLE_SAVE_KEY = "pelrenor2012";
			// Makes the LEGO ID calls answer locally; Dispose turns it off again.
			LEGOIDFacade.EMULATE_SERVER_LOCALLY = true;
			Console.SetOut(output);
			Build();
		}

		public void Dispose()
		{
			Console.SetOut(console);
			console.Write(output);
			LEGOIDFacade.EMULATE_SERVER_LOCALLY = false;
			File.Delete(PlayerPrefs.filePath);
		}

		void Build()
		{
			DeepThoughtRoot root = FacadeTree.Build(Accounts);
			Neuron loaded = Extensions.CreateMessage("xmlLoadComplete");
			// The message's xml value is an empty strings node, so the localisation facade has no
			// strings to load.
			loaded.setValue("xml", root.add("<node name=\"strings\"/>"));
			// The localisation facade is added after Build has initialised the tree and then
			// receives the load-complete message directly.
			root.add(Localisation).message(loaded);
			account = Facades<UserAccountFacade>.Instance;
		}

		static void Page(string method, string argument = null)
		{
			// Delivers a page callback by method name, as the page would; argument stays null for
			// callbacks that take none.
			ExternalMessageHandler.Instance.gameObject.SendMessage(method, argument);
		}

		[Fact]
		public void SignInIsWhatThePageReportsAndDialogsHoldTheGui()
		{
			account.message(Extensions.CreateMessage("checkSignIn"));
			Assert.Contains("[page] checkSignIn()", output.ToString());
			Assert.False(account.isSignedIn);
			Assert.False(Facades<PelrenorUserAccountFacade>.Instance.isSignedIn);

			// Once the page reports a session user, checkSignIn signs in and asks the page to load
			// state.
			Page("SessionUser", "bob");
			account.message(Extensions.CreateMessage("checkSignIn"));
			Assert.True(account.isSignedIn);
			Assert.Equal("bob", StateService.Username);
			Assert.Contains("[page] loadState()", output.ToString());

			account.message(Extensions.CreateMessage("signOut"));
			// Sign-out and sign-in take effect only when the page reports the matching result.
			Page("AccountResult", UserAccountFacade.SIGNOUT_SUCCESS);
			Assert.False(account.isSignedIn);
			account.message(Extensions.CreateMessage("signIn"));
			Page("AccountResult", UserAccountFacade.SIGNIN_SUCCESS);
			Assert.True(account.isSignedIn);

			bool accepted = false;
			account.ShowUserNotification("a", "b", "c", () => accepted = true);
			Assert.Contains("[page] showSingleButtonDialog(", output.ToString());
			// The dialog holds the GUI non-interactive until the page reports the user's answer.
			Assert.False(Facades<GUILayoutFacade>.Instance.interactive);
			Page("UserNotificationAccept");
			Assert.True(accepted);
			Assert.True(Facades<GUILayoutFacade>.Instance.interactive);
		}

		[Fact]
		public void WithoutASignedInUserTheScreenHearsFailAndNothingIsGranted()
		{
			string result = "";
			// With no session user, the fail callback runs before CheckSignIn returns.
			Facades<PelrenorUserAccountFacade>.Instance.CheckSignIn(() => result += "success", () => result += "fail");
			Assert.Equal("fail", result);

			Probe probe = (Probe)Facades<DeepThoughtRoot>.Instance.add("<probe name=\"probe\"/>");
			Facades<LEGOIDFacade>.Instance.SaveState(Facades<SaveDataFacade>.Instance, probe);
			Facades<LEGOIDFacade>.Instance.LoadState(Facades<SaveDataFacade>.Instance, probe);
			Facades<LEGOIDFacade>.Instance.RedeemCode("FREE-LEVELS", probe);
			// Each call answers the probe with a failure message, and the redeem result carries 0.
			Assert.Equal(new[] { UserAccountFacade.SAVE_STATE_FAIL, UserAccountFacade.LOAD_STATE_FAIL, UserAccountFacade.VALIDATION_RESULT }, probe.heard);
			Assert.Equal(0f, probe.last.getNumber(UserAccountFacade.VALIDATION_RESULT));

			account.ShowUserNotification("a", "b", "ok", () => result += " ok", "cancel", () => result += " cancel");
			Assert.Contains("[page] showDualButtonDialog(", output.ToString());
			Page("UserNotificationRefuse");
			// Refuse runs the cancel action and closes the dialog, so the Accept after it adds
			// nothing.
			Page("UserNotificationAccept");
			Assert.Equal("fail cancel", result);
			Assert.True(Facades<GUILayoutFacade>.Instance.interactive);
		}

		[Fact]
		public void RedeemedCodeGetsItsValidationResult()
		{
			account.RedeemCode("FREE-LEVELS");
			Assert.Contains("Redeem Code validation result [0]", output.ToString());
		}

		[Fact]
		public void FriendCallsHaveNoEmulationAndAnswerFail()
		{
			Probe probe = (Probe)Facades<DeepThoughtRoot>.Instance.add("<probe name=\"probe\"/>");
			// Friend requests are answered with a message of the same name, and addFriend is
			// passed on to the page.
			new ConfiguredRequest(probe, "getFriendshipList").execute();
			Assert.Equal(new[] { "getFriendshipList" }, probe.heard);

			Neuron addFriend = Extensions.CreateMessage("addFriend");
			addFriend.addChild("friendId", "ann");
			account.message(addFriend);
			Assert.Contains("[page] addFriend()", output.ToString());
		}

		[Fact]
		public void CloudSaveOfASignedInPlayerLoadsIntoANewInstall()
		{
			PelrenorUserAccountFacade game = Facades<PelrenorUserAccountFacade>.Instance;
			game.SaveGame();
			// Before sign-in, SaveGame makes no saveState call to the page.
			Assert.DoesNotContain("[page] saveState()", output.ToString());

			Page("SessionUser", "bob");
			account.CheckSignIn();
			Facades<PlayerDataFacade>.Instance.RecordLevelStats(1, 14, 0, 0f);
			game.SaveGame();
			Assert.Contains("[page] saveState()", output.ToString());

			// The local save is cleared and the tree rebuilt, so the 14 kills can only come back
			// through the signed-in load.
			SaveDataFacade.ClearLocalSaveData(SaveDataFacade.LOCAL_KEY, "playerStats");
			PlayerPrefs.Save();
			Host.Reset();
			Build();
			Page("SessionUser", "bob");
			bool loaded = false;
			Facades<PelrenorUserAccountFacade>.Instance.CheckSignIn(() => loaded = true, null);

			Assert.True(loaded);
			Assert.Equal(14, Facades<PlayerDataFacade>.Instance.GetCumulativeKillsForWorld(1));
		}
	}
}
