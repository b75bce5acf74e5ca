/*
 * Checks screens and navigation. A screen prefab named "Menu(Clone)" is registered as dock "Menu",
 * and FlowLoader then shows the start screen, whose GameObject receives messages that
 * ScreenListener logs in order. FlowFacade follows known links, ignores unknown ones and goes
 * back. An overlay keeps the screen under it shown, modal makes that screen non-interactive, and
 * solo turns every other screen off.
 */
using System.Collections.Generic;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class ScreenListener : MonoBehaviour
	{
		/// <summary>
		/// Messages are appended in the order they arrive, so the tests can check the sequence and
		/// not only whether a message came.
		/// </summary>
		public List<string> calls = new List<string>();
		void OnScreenActivated() { calls.Add("on"); }
		void OnScreenDeactivated() { calls.Add("off"); }
		/// <summary>
		/// args holds at least two items; on the start location both are empty, which gives
		/// "loc:,".
		/// </summary>
		void OnLocationChange(string[] args) { calls.Add("loc:" + args[0] + "," + args[1]); }
	}

	public class ScreenTests : GuiTest
	{
		public ScreenTests()
		{
			GuiWorld.Boot();
		}

		[Fact]
		public void PrefabBecomesDockAndFlowShowsIt()
		{
			GUIEd_Object title = GuiWorld.Element("title", 10, 10, 200, 40, "menu.title");
			// "(Clone)" is dropped from the name, so the dock is found as "Menu".
			GUIEd_Screen menu = GuiWorld.Screen("Menu(Clone)", title);
			ScreenListener listener = menu.gameObject.AddComponent<ScreenListener>();

			GUIScreenDock dock = GuiWorld.Layout.GetDock("Menu");
			Assert.Same(menu._object, dock);
			Assert.Same(dock, title._object.getParent());
			// The text renderer stays off until the flow shows the screen.
			Assert.False(GuiWorld.TextRenderer(title).enabled);

			FlowLoader loader = new GameObject("flow").AddComponent<FlowLoader>();
			loader.SetStartLocation();

			Assert.True(dock.active);
			Assert.True(GuiWorld.TextRenderer(title).enabled);
			// Activation comes first, then a location change with two empty arguments.
			Assert.Equal(new[] { "on", "loc:," }, listener.calls);
		}

		[Fact]
		public void FlowFollowsLinksGoesBackAndRefusesUnknownLinks()
		{
			GUIEd_Screen menu = GuiWorld.Screen("Menu");
			GUIEd_Screen options = GuiWorld.Screen("Options");
			FlowFacade flow = Facades<FlowFacade>.Instance;
			new GameObject("flow").AddComponent<FlowLoader>().SetStartLocation();

			flow.FollowLink("Options");
			Assert.Equal("Options", flow.CurrentLocation);
			Assert.Equal("Menu", flow.PreviousLocation);
			Assert.False(menu._object.active);
			Assert.True(options._object.active && options._object.interactive);

			// An unknown link leaves the current location as it was.
			flow.FollowLink("Nowhere");
			Assert.Equal("Options", flow.CurrentLocation);

			// Sending a "goBack" message to the facade has the same effect as calling GoBack.
			flow.message(Extensions.CreateMessage("goBack"));
			Assert.Equal("Menu", flow.CurrentLocation);
			Assert.True(menu._object.active);
			Assert.False(options._object.active);
		}

		[Fact]
		public void OverlayKeepsScreenModalLocksItSoloClearsAll()
		{
			GUIEd_Object item = GuiWorld.Element("item", 0, 0, 50, 50, "A");
			GUIEd_Screen menu = GuiWorld.Screen("Menu", item);
			GUIEd_Screen options = GuiWorld.Screen("Options");
			GUIEd_Screen pause = new GameObject("Pause").AddComponent<GUIEd_Screen>();
			pause.overlay = true;
			pause.modal = true;
			pause.Initialise();
			ScreenListener listener = menu.gameObject.AddComponent<ScreenListener>();
			FlowFacade flow = Facades<FlowFacade>.Instance;
			new GameObject("flow").AddComponent<FlowLoader>().SetStartLocation();
			// The start-up messages are cleared, so only the messages caused by the following
			// steps are checked.
			listener.calls.Clear();

			// Pause is an overlay, so Menu stays active with its text shown, and because Pause is
			// modal Menu stops being interactive; Menu gets no on or off message.
			flow.FollowLink("Pause");
			Assert.True(menu._object.active);
			Assert.False(menu._object.interactive);
			Assert.True(GuiWorld.TextRenderer(item).enabled);
			Assert.Empty(listener.calls);

			flow.GoBack("");
			// Options is set to solo after going back to Menu, so following the link to it turns
			// off both Menu and Pause, and Menu gets exactly one "off".
			options.solo = true;
			flow.FollowLink("Options");
			Assert.False(menu._object.active || pause._object.active);
			Assert.False(GuiWorld.TextRenderer(item).enabled);
			Assert.Equal(new[] { "off" }, listener.calls.FindAll(c => c == "off"));
		}
	}
}
