/*
 * Builds a GUIEd_Layout by hand with play mode switched off and checks what it sets up on
 * activation: an orthographic camera, the list of screen names, one active screen chosen by index,
 * each element parented under its screen's GUI object, glyph meshes for the text, and an updater
 * object. The constructor boots the GUI world, empties two static facade registries by reflection,
 * then sets Application.isPlaying to false. The test ends by editing an element's offset and
 * checking that the text follows.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class LayoutPreviewTests : GuiTest
	{
		public LayoutPreviewTests()
		{
			GuiWorld.Boot();
			// Reflection empties the private static "facades" list of both generic facade types,
			// so no layout or localisation facade is registered when the test's own layout starts.
			foreach (System.Type t in new[] { typeof(Facades<GUILayoutFacade>), typeof(Facades<LocalisationFacade>) })
				((System.Collections.IList)t.GetField("facades", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
			Application.isPlaying = false;
		}

		[Fact]
		public void EditModeLayoutBuildsItsCameraAndCurrentScreen()
		{
			GameObject camObject = new GameObject("GUICamera");
			camObject.AddComponent<Camera>();
			GUIEd_Camera cam = camObject.AddComponent<GUIEd_Camera>();
			GameObject root = new GameObject("Layout");
			// The root stays inactive while its fields and child screens are set, and becomes
			// active at the end, so the components start up only once everything is in place.
			root.SetActive(false);
			GUIEd_Layout layout = root.AddComponent<GUIEd_Layout>();
			layout.GuiCamera = cam.camera;
			layout.fonts = new[] { GuiWorld.Font };
			layout.localisationXML = "Localisation/Strings";
			layout.screens = new List<GUIEd_Screen>();
			// Index 1 selects "Options", the second of the two screens created below.
			layout.currentScreen = 1;
			foreach (string name in new[] { "Menu", "Options" })
			{
				GUIEd_Screen screen = new GameObject(name).AddComponent<GUIEd_Screen>();
				screen.localisationRoot = "menu";
				GuiWorld.Element("title", 10, 10, 200, 40, "title").transform.parent = screen.transform;
				screen.transform.parent = root.transform;
			}
			root.SetActive(true);
			Host.Frame();

			Assert.True(cam.camera.orthographic);
			Assert.Equal(300.5f, cam.camera.orthographicSize);
			Assert.Equal(new[] { "Menu", "Options" }, layout.screenNames);
			GUIEd_Screen options = layout.CurrentScreen;
			Assert.Equal("Options", options.name);
			Assert.True(options.gameObject.activeSelf);
			Assert.False(layout.screens[0].gameObject.activeSelf);
			GUIEd_Object title = options.GetGUIObject("title");
			Assert.Same(options._object, title._object.getParent());
			// Eight vertices are two glyph quads of four vertices each.
			Assert.Equal(8, title.transform.Find("text").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
			Assert.NotNull(GameObject.Find("GUIEd_ExternalUpdater"));

			float x = title.transform.Find("text").position.x;
			title.xoffset = 50;
			title.UpdateNodeValues();
			// The element was made at x 10, so setting xoffset to 50 and pushing it with
			// UpdateNodeValues moves the text 40 to the right.
			Assert.Equal(x + 40, title.transform.Find("text").position.x, 3);
		}
	}
}
