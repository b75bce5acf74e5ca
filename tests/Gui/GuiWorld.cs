/*
 * Builds the smallest DeepThought root that drives GUI screens in tests: flow, render, layout,
 * font and localisation facades, with resources read from tests/Gui/Data. Boot resets the host,
 * points resources there, registers the factories and a test font, generates and initialises the
 * root, then adds localisation and a Ticker that updates the root each frame. Screen and Element
 * build GUIEd objects directly, and GuiTest's Dispose undoes the resource redirect after each test
 * class.
 */
using System.IO;
using DeepThought;
using UnityEngine;

namespace Tests.Gui
{
	// Ticks the small root that GuiWorld builds, as DeepThoughtBehaviour's Update and LateUpdate tick the booted root.
	public class Ticker : MonoBehaviour
	{
		void Update() { Facades<DeepThoughtRoot>.Instance.Update(); }
		void LateUpdate() { Facades<DeepThoughtRoot>.Instance.LateUpdate(); }
	}

	// Puts back what GuiWorld.Boot points elsewhere, so later test classes find Assets/Resources again.
	public abstract class GuiTest : System.IDisposable
	{
		public void Dispose()
		{
			// A null root sends resource loads back to the default folder, and isPlaying is set
			// back to true for what runs afterwards.
			Host.ResourcesRoot = null;
			Application.isPlaying = true;
		}
	}

	// Boots the GUI part of the root tree as the game's root XML and boot do, and builds screens as CreatePrefab does.
	public static class GuiWorld
	{
		/// <summary>
		/// Menu links to Options and Pause; the Options and Pause locations have no links of their
		/// own.
		/// </summary>
		public const string Flow = "<FlowFacade name=\"flowFacade\"><node name=\"Menu\"><node name=\"Options\" value=\"Options\"/><node name=\"Pause\" value=\"Pause\"/></node><node name=\"Options\"/><node name=\"Pause\"/></FlowFacade>";

		public static DeepThoughtRoot Root;
		public static GUILayoutFacade Layout;
		public static FontPack Font;

		public static void Boot(string extra = "")
		{
			Host.Reset();
			string dir = System.AppContext.BaseDirectory;
			// Climbs from the test binary's folder until one contains tests/Gui/Data.
			while (!Directory.Exists(Path.Combine(dir, "tests", "Gui", "Data")))
				dir = Path.GetDirectoryName(dir);
			Host.ResourcesRoot = Path.Combine(dir, "tests", "Gui", "Data");
			DeepThoughtApplicationBinder.StaticInitialise();
			NeuronFactoryStore.add<FlowFacade>("FlowFacade");
			NeuronFactoryStore.add<AudioFacade>("AudioFacade");
			Font = new GameObject("TestFont").AddComponent<FontPack>();
			Texture2D page = new Texture2D(256, 128);
			page.name = "testfont_0";
			// One font set named default with a single page texture named testfont_0; the
			// localisation fontsets below map default to EN_UK.
			Font.fontsets = new[] { new FontSet { name = "default", font = Resources.Load("Fonts/TestFont") as TextAsset, textures = new[] { page } } };
			GUIFont.StaticInitialise(-1, new[] { Font });
			// guiCamStartDepth 10 is the depth ImageTests reads back from camera gui00.
			Root = Neuron.generate("<root><node name=\"config\" webLanguage=\"EN_UK\"/><node name=\"tick\"/><node name=\"lateTick\"/>" +
				"<GUIRenderFacade name=\"guiRenderFacade\"><node name=\"guiCameras\" guiCamStartDepth=\"10\"><node name=\"gui00\"/></node></GUIRenderFacade>" +
				"<GUILayoutFacade name=\"guiLayoutFacade\" debugMaterial=\"Materials/Debug/DebugRender\"><node name=\"root\"/><node name=\"fonts\"><GUIFont name=\"TestFont\" value=\"TestFont\"/></node></GUILayoutFacade>" +
				Flow + extra + "</root>") as DeepThoughtRoot;
			Root.Initialise(null);
			Layout = Facades<GUILayoutFacade>.Instance;
			// Registering the layout as a location-change target lets each flow move reach it.
			Facades<FlowFacade>.Instance.AddLocationChangeTarget(Layout);
			// Localisation is added after initialisation; its onLocalisationLoaded synapse points
			// at the layout facade.
			Root.add("<LocalisationFacade name=\"localisationFacade\" currentLanguage=\"EN_UK\" useWarnings=\"false\" useDoubleText=\"false\">" +
				"<node name=\"fontsets\"><node name=\"default\" value=\"EN_UK\"/></node>" +
				"<synapse name=\"onLocalisationLoaded\" target=\"/guiLayoutFacade\"/>" +
				"<xml name=\"localisationXML\" value=\"Localisation/Strings\" create=\"self\" nodesAsNames=\"true\"/></LocalisationFacade>");
			new GameObject("DeepThought").AddComponent<Ticker>();
		}

		public static GUIEd_Screen Screen(string name, params GUIEd_Object[] elements)
		{
			// Elements are parented before Initialise, so the screen already holds them when it
			// sets itself up.
			GUIEd_Screen screen = new GameObject(name).AddComponent<GUIEd_Screen>();
			foreach (GUIEd_Object element in elements)
				element.transform.parent = screen.transform;
			screen.Initialise();
			return screen;
		}

		public static GUIEd_Object Element(string name, float x, float y, float w, float h, string text = "", GUIEd_Object parent = null)
		{
			GUIEd_Object o = new GameObject(name).AddComponent<GUIEd_Object>();
			o.xoffset = x;
			o.yoffset = y;
			o.width = w;
			o.height = h;
			o.textid = text;
			// Only an element with text gets the test font pack.
			if (text != "")
				o.fontPack = Font;
			if (parent != null)
				o.transform.parent = parent.transform;
			return o;
		}

		public static Renderer TextRenderer(GUIEd_Object o)
		{
			Transform t = o.transform.Find("text");
			// Null when the element has no text child.
			return t == null ? null : t.GetComponent<MeshRenderer>();
		}
	}
}
