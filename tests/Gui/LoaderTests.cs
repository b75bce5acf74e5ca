/*
 * Checks that a GUILoader tag added under a screen loads the GUI/Panel resource as a child of that
 * screen, with the panel's bounds and its isActive setting, and that a resource whose root is not
 * GUI is not attached.
 */
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class LoaderTests : GuiTest
	{
		public LoaderTests()
		{
			GuiWorld.Boot();
		}

		[Fact]
		public void LoaderPutsXmlGuiUnderItsDock()
		{
			GUIEd_Screen menu = GuiWorld.Screen("Menu");
			new GameObject("flow").AddComponent<FlowLoader>().SetStartLocation();
			GUILoader loader = menu._object.add("<GUILoader name=\"loader\" value=\"GUI/Panel\" create=\"self\" isActive=\"false\"/>") as GUILoader;

			GUIObject panel = menu._object.getChild("Panel") as GUIObject;
			Assert.Same(panel, loader.Root);
			Assert.Equal(new Rect(10, 20, 100, 50), panel.screenBounds);
			Assert.Equal(new Rect(15, 25, 10, 10), (panel.getChild("Icon") as GUIObject).screenBounds);
			// isActive="false" on the loader tag leaves the loaded panel inactive.
			Assert.False(panel.active);
		}

		[Fact]
		public void LoaderRejectsANonGuiRoot()
		{
			GUIEd_Screen menu = GuiWorld.Screen("Menu");
			menu._object.add("<GUILoader name=\"loader\" value=\"GUI/Wrong\" create=\"self\"/>");
			// GUI/Wrong has a root named "NotGui", and it must not appear under the screen.
			Assert.Null(menu._object.tryGetChild("NotGui"));
		}
	}
}
