using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class KeyTests : GuiTest
	{
		public KeyTests()
		{
			GuiWorld.Boot();
		}

		static void Tap(KeyCode key)
		{
			Input.SetKey(key, true);
			Host.Frame();
			Input.SetKey(key, false);
			Host.Frame();
		}

		[Fact]
		public void ShortcutRunsItsTimelineOnlyWhileItsDockIsActive()
		{
			GUIEd_Screen menu = GuiWorld.Screen("Menu");
			GuiWorld.Screen("Options");
			menu._object.add("<KeyboardShortcuts name=\"shortcuts\"><node name=\"keys\"><node name=\"options\" key=\"Submit\"><Timeline name=\"onKey\">" +
				"<synapse name=\"followLink\" target=\"/flowFacade\" link=\"Options\" time=\"0.1\"/></Timeline></node></node></KeyboardShortcuts>");
			FlowFacade flow = Facades<FlowFacade>.Instance;

			Tap(KeyCode.Return);
			new GameObject("flow").AddComponent<FlowLoader>().SetStartLocation();
			Host.Frames(10);
			Assert.Equal("Menu", flow.CurrentLocation);

			Input.SetKey(KeyCode.Return, true);
			Host.Frame();
			Assert.True(Keys.select);
			Input.SetKey(KeyCode.Return, false);
			Host.Frame();
			Host.Frames(3);
			Assert.Equal("Menu", flow.CurrentLocation);
			Host.Frames(2);
			Assert.Equal("Options", flow.CurrentLocation);
		}
	}
}
