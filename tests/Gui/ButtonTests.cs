/*
 * Drives a GUI button with mouse positions and button states one frame at a time and checks its
 * rollover and down children, its press signal, its sounds and the flow link its release follows.
 * PlayButton builds the element with both children, a press signal to a SignalLog and a release
 * event that sends followLink Options to the flow facade. The second test checks that a modal
 * overlay blocks the button and that dragging off before release neither fires it nor leaves it
 * pressed.
 */
using System.Collections.Generic;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class SignalLog : MonoBehaviour
	{
		/// <summary>
		/// Names of elements whose press signal reached OnPressed, in order of arrival.
		/// </summary>
		public List<string> got = new List<string>();
		void OnPressed(GUIEd_Object o) { got.Add(o.name); }
	}

	public class ButtonTests : GuiTest
	{
		public ButtonTests()
		{
			// The AudioFacade lets the button's sounds play; the first hover must create
			// AudioController.
			GuiWorld.Boot("<AudioFacade name=\"AudioFacade\"/>");
		}

		static GUIEd_Object PlayButton(SignalLog log)
		{
			// The button covers x 100 to 300 and y 100 to 150.
			GUIEd_Object play = GuiWorld.Element("play", 100, 100, 200, 50);
			GuiWorld.Element("Rollover", 0, 0, 200, 50, "", play);
			GuiWorld.Element("Down", 0, 0, 200, 50, "", play);
			Button button = play.gameObject.AddComponent<Button>();
			button.overSound = "over";
			button.downSound = "click";
			button.releaseSound = button.outSound = "";
			play.onReleaseEvents = new[] { new GUIEd_Event { target = "/flowFacade", message = "followLink", arguments = new[] { new GUIEd_EventArg { key = "link", value = "Options" } } } };
			play.onPressSignals = new SignalSender { receivers = new[] { new ReceiverItem { receiver = log.gameObject, action = "OnPressed" } } };
			return play;
		}

		static void Mouse(float x, float y, bool down)
		{
			// GUI y runs down from the top of a 600-high screen and mouse y up from the bottom,
			// hence 600 - y.
			Input.SetMouse(x, 600 - y);
			Input.SetMouseButton(0, down);
			Host.Frame();
		}

		[Fact]
		public void HoverPressReleaseReachButtonSignalsAndFlow()
		{
			SignalLog log = new GameObject("log").AddComponent<SignalLog>();
			GUIEd_Object play = PlayButton(log);
			GuiWorld.Screen("Menu", play);
			GuiWorld.Screen("Options");
			new GameObject("flow").AddComponent<FlowLoader>().SetStartLocation();
			Host.Frame();

			Mouse(150, 120, false);
			Assert.True(play.transform.Find("Rollover").gameObject.activeSelf);
			Assert.NotNull(GameObject.Find("AudioController"));

			Mouse(150, 120, true);
			// One more frame lets the down state show and the press signal arrive.
			Host.Frame();
			Assert.True(play.transform.Find("Down").gameObject.activeSelf);
			Assert.False(play.transform.Find("Rollover").gameObject.activeSelf);
			Assert.Equal(new[] { "play" }, log.got);

			Mouse(150, 120, false);
			Assert.Equal("Options", Facades<FlowFacade>.Instance.CurrentLocation);
		}

		[Fact]
		public void NonInteractiveDockButtonsDoNothingAndDragOutLeaves()
		{
			SignalLog log = new GameObject("log").AddComponent<SignalLog>();
			GUIEd_Object play = PlayButton(log);
			GuiWorld.Screen("Menu", play);
			GuiWorld.Screen("Options");
			GUIEd_Screen pause = new GameObject("Pause").AddComponent<GUIEd_Screen>();
			// A modal overlay shown over Menu must keep the button under it from reacting.
			pause.overlay = pause.modal = true;
			pause.Initialise();
			new GameObject("flow").AddComponent<FlowLoader>().SetStartLocation();
			Facades<FlowFacade>.Instance.FollowLink("Pause");
			Host.Frame();

			Mouse(150, 120, false);
			Mouse(150, 120, true);
			Mouse(150, 120, false);
			Assert.False(play.transform.Find("Rollover").gameObject.activeSelf);
			Assert.Empty(log.got);
			Assert.Equal("Pause", Facades<FlowFacade>.Instance.CurrentLocation);

			Facades<FlowFacade>.Instance.GoBack("");
			Mouse(150, 120, false);
			Mouse(150, 120, true);
			// x 400 is outside the 100 to 300 span, so the release happens off the button.
			Mouse(400, 120, true);
			Mouse(400, 120, false);
			Assert.False(play.transform.Find("Down").gameObject.activeSelf);
			// Releasing off the button follows no link and leaves Down hidden.
			Assert.Equal("Menu", Facades<FlowFacade>.Instance.CurrentLocation);
		}
	}
}
