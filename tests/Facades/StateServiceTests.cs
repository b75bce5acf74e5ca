/*
 * Tests state-service requests and the account facade against a separately started stub process.
 * The constructor picks a free loopback port, finds the stub's built assembly by walking up to the
 * solution folder, and starts it with that port. It waits for the stub's first line of output,
 * then builds a tree with a probe and the account facade and points the loaded config at the stub.
 * Requests run asynchronously, so Until pumps host frames until a listener has fired. Dispose
 * kills the stub and deletes the PlayerPrefs file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Collections.Generic;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Facades
{
	// Runs the requests against the state service stand-in (stubs/StateService), started on a free loopback port.
	public class StateServiceTests : IDisposable
	{
		readonly Process server;
		readonly string url;
		readonly LUFConfig config;
		readonly Probe probe;
		readonly List<string> heard = new List<string>();

		public StateServiceTests()
		{
			// Binding to port zero lets the OS choose a free port. It is released at once so the
			// stub can bind it.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			url = "http://127.0.0.1:" + port + "/";
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Game.slnx")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			// The base directory's parent folder is the build configuration, so the stub is taken
			// from the same configuration as the tests.
			string build = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
			server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(dir, "stubs", "StateService", "bin", build, "net10.0", "StateService.dll") + "\" --port " + port)
			{
				RedirectStandardOutput = true,
				UseShellExecute = false
			});
			// Blocks until the stub prints its banner, so that no request is sent before it
			// listens.
			Assert.StartsWith("State service stand-in", server.StandardOutput.ReadLine());

			PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "facades-tests-" + Guid.NewGuid().ToString("N") + ".json");
			Host.Reset();
			LEGOIDFacade.EMULATE_SERVER_LOCALLY = false;
			// The request cache is static and survives between tests, so it is emptied here.
			AStateServiceRequest.clearCache();
			DeepThoughtRoot root = FacadeTree.Build("<probe name=\"probe\"/><LEGOIDFacade name=\"LEGOIDFacade\" config=\"/stateService\"/>");
			// The service config comes from the StateService text asset; its url is then replaced
			// so every request reaches this test's stub.
			config = (LUFConfig)root.add(((TextAsset)Resources.Load("StateService", typeof(TextAsset))).text);
			config.url = url;
			probe = (Probe)root.getNeuron("probe");
			probe.heard.Clear();
		}

		public void Dispose()
		{
			server.Kill();
			server.WaitForExit();
			File.Delete(PlayerPrefs.filePath);
		}

		/// <summary>
		/// Posts the method and username as a form to the stub, standing in for a sign-in page.
		/// EnsureSuccessStatusCode turns a refused call into a test failure.
		/// </summary>
		void Page(string method, string user = "bob")
		{
			using (HttpClient page = new HttpClient())
			{
				page.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> { { "method", method }, { "username", user } })).Result.EnsureSuccessStatusCode();
			}
		}

		/// <summary>
		/// Pumps frames with 5 ms sleeps for up to ten seconds. On timeout it returns silently,
		/// leaving the next assert to fail.
		/// </summary>
		static void Until(Func<bool> done)
		{
			for (Stopwatch clock = Stopwatch.StartNew(); !done() && clock.ElapsedMilliseconds < 10000; )
			{
				Host.Frame();
				System.Threading.Thread.Sleep(5);
			}
		}

		void Listen(AStateServiceRequest request)
		{
			// The four callbacks record success with its data, failure with its error, signed in
			// and not signed in. The tests read the first entry.
			request.setListeners(e => heard.Add("success " + e.getText("data")), e => heard.Add("failed " + e.getText("error")),
				e => heard.Add("signed in"), e => heard.Add("not signed in"));
			request.execute();
			Until(() => heard.Count > 0);
		}

		[Fact]
		public void SignedInPlayerSavesAndGetsStateWithATokenAndACache()
		{
			Page("signin");
			Facades<LEGOIDFacade>.Instance.CheckSignedIn(probe);
			Until(() => probe.heard.Count > 0);
			Assert.Equal(new[] { UserAccountFacade.USER_SIGNED_IN }, probe.heard);
			Assert.True(StateService.IsSignedIn);
			Assert.Equal("bob", StateService.Username);

			Listen(new SaveState(config, "<node name=\"pelrenor2012\"/>", 0, 0));
			Assert.Equal("success ", heard[0]);
			// Clearing the cache makes this GetState go to the stub, and its answer is cached for
			// the check after the kill.
			AStateServiceRequest.clearCache();
			heard.Clear();
			Listen(new GetState(config, 0, 0));
			Assert.Equal("success <node name=\"pelrenor2012\"/>", heard[0]);

			server.Kill();
			server.WaitForExit();
			heard.Clear();
			// With the stub killed, GetState with the same arguments still succeeds from the
			// cache. The call with a first argument of 1 is not cached and fails.
			Listen(new GetState(config, 0, 0));
			Assert.Equal("success <node name=\"pelrenor2012\"/>", heard[0]);
			heard.Clear();
			Listen(new GetState(config, 1, 0));
			Assert.StartsWith("failed ", heard[0]);
		}

		[Fact]
		public void SignInServiceKeepsTheCloudSaveOnTheService()
		{
			Page("signin");
			SaveDataFacade.TITLE_SAVE_KEY = "pelrenor2012";
			Facades<DeepThoughtRoot>.Instance.add("<node name=\"settings\" music=\"true\"/>");
			SaveDataFacade save = (SaveDataFacade)Facades<DeepThoughtRoot>.Instance.add("<SaveDataFacade name=\"SaveDataFacade\"><node name=\"targets\"><node name=\"settings\" value=\"/settings\"/></node></SaveDataFacade>");
			save.Save("settings");
			Facades<LEGOIDFacade>.Instance.SaveState(save, probe);
			Until(() => probe.heard.Count > 0);
			Assert.Equal(UserAccountFacade.SAVE_STATE_SUCCESS, probe.heard[0]);

			AStateServiceRequest.clearCache();
			Facades<LEGOIDFacade>.Instance.LoadState(save, probe);
			Until(() => probe.heard.Count > 1);
			Assert.Equal(UserAccountFacade.LOAD_STATE_SUCCESS, probe.heard[1]);
			Assert.Equal("true", probe.last.getText("savedata/settings/music"));
		}

		[Fact]
		public void AnotherUserSignedInGetsTheirOwnState()
		{
			Page("signin", "alice");
			SaveDataFacade.TITLE_SAVE_KEY = "pelrenor2012";
			SaveDataFacade save = (SaveDataFacade)Facades<DeepThoughtRoot>.Instance.add("<SaveDataFacade name=\"SaveDataFacade\"><node name=\"targets\"><node name=\"probe\" value=\"/probe\"/></node></SaveDataFacade>");
			save.Save("probe");
			Facades<LEGOIDFacade>.Instance.CheckSignedIn(probe);
			Until(() => probe.heard.Count > 0);
			Facades<LEGOIDFacade>.Instance.SaveState(save, probe);
			Until(() => probe.heard.Count > 1);

			// A different user now signs in. Loading succeeds but has no probe child, showing the
			// first user's save is not returned.
			Page("signin");
			Facades<LEGOIDFacade>.Instance.CheckSignedIn(probe);
			Until(() => probe.heard.Count > 2);
			Facades<LEGOIDFacade>.Instance.LoadState(save, probe);
			Until(() => probe.heard.Count > 3);
			Assert.Equal(UserAccountFacade.LOAD_STATE_SUCCESS, probe.heard[3]);
			Assert.Null(probe.last.getChild("savedata").tryGetChild("probe"));
		}

		[Fact]
		public void NobodySignedInIsRefused()
		{
			Listen(new IsUserSignedIn(config));
			Assert.Equal("failed Not signed in", heard[0]);

			heard.Clear();
			// GetState with nobody signed in calls the not-signed-in listener rather than the
			// failure listener, unlike IsUserSignedIn above.
			Listen(new GetState(config, 0, 0));
			Assert.Equal("not signed in", heard[0]);

			Facades<LEGOIDFacade>.Instance.CheckSignedIn(probe);
			Until(() => probe.heard.Count > 0);
			Assert.Equal(new[] { UserAccountFacade.USER_NOT_SIGNED_IN }, probe.heard);
			Assert.False(StateService.IsSignedIn);

			Page("signin");
			heard.Clear();
			Listen(new IsUserSignedIn(config));
			Assert.Equal("signed in", heard[0]);
		}
	}
}
