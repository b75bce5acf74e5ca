using System.Collections.Generic;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class ScreenListener : MonoBehaviour
	{
		public List<string> calls = new List<string>();
		void OnScreenActivated() { calls.Add("on"); }
		void OnScreenDeactivated() { calls.Add("off"); }
		void OnLocationChange(string[] args) { calls.Add("loc:" + args[0] + "," + args[1]); }
	}

	public class ScreenTests
	{
		public ScreenTests()
		{
			GuiWorld.Boot();
		}

		[Fact]
		public void PrefabBecomesDockAndFlowShowsIt()
		{
			GUIEd_Object title = GuiWorld.Element("title", 10, 10, 200, 40, "menu.title");
			GUIEd_Screen menu = GuiWorld.Screen("Menu(Clone)", title);
			ScreenListener listener = menu.gameObject.AddComponent<ScreenListener>();

			GUIScreenDock dock = GuiWorld.Layout.GetDock("Menu");
			Assert.Same(menu._object, dock);
			Assert.Same(dock, title._object.getParent());
			Assert.False(GuiWorld.TextRenderer(title).enabled);

			FlowLoader loader = new GameObject("flow").AddComponent<FlowLoader>();
			loader.SetStartLocation();

			Assert.True(dock.active);
			Assert.True(GuiWorld.TextRenderer(title).enabled);
			Assert.Equal(new[] { "on", "loc:," }, listener.calls);
		}
	}
}
