/*
 * Builds the GUI layout, render and localisation facades from generated XML at editor time, then
 * shows one child screen at a time. Start records the selected screen and language and, outside
 * play mode, calls Refresh, which clears the external updater and runs CreateLayout. Once
 * localisation has loaded, OnLocalisationLoaded rebuilds the screen list from the children and
 * activates only the selected screen. The private _currentScreen and _currentLanguage fields hold
 * the last applied values, so UpdateNodeValues can detect inspector edits and either recreate the
 * facades or switch screens. Build repeats the activation pass with buildAssets reading true.
 */
using DeepThought;
using UnityEngine;
using System.Collections.Generic;
using System;

[ExecuteInEditMode]
public class GUIEd_Layout : MonoBehaviour
{
	private const float REFRESH_AFTER_RESIZE_DELAY = 1f;

	public Camera GuiCamera;
	private GUILayoutFacade _facade = null;
	public FontPack[] fonts;

	/// <summary>
	/// Set from the inspector; _currentScreen holds the index last applied, and UpdateNodeValues
	/// compares the two.
	/// </summary>
	public int currentScreen = 0;
	private int _currentScreen;
	public List<GUIEd_Screen> screens = null;
	public string[] screenNames = null;

	public bool refresh = false;
	public bool dirtyObject = false;

	public string currentLanguage = "EN_UK";
	private string _currentLanguage;
	public string localisationXML = "http://localisation.example/screens.xml";

	public string assetRoot;
	/// <summary>
	/// True only while Build runs its activation pass; Refresh also resets it to false.
	/// </summary>
	private bool _buildAssets = false;
	public bool buildAssets
	{
		get { return _buildAssets; }
	}
	private float prevScreenWidth;
	private float prevScreenHeight;
	private float lastResizeTime = float.PositiveInfinity;

	void Start()
	{
		_currentScreen = currentScreen;
		_currentLanguage = currentLanguage;

		// In play mode only the applied-value fields are initialised; the layout is built only
		// outside play mode.
		if (Application.isPlaying) return;
		Refresh();
	}

	public void Refresh(bool force=false)
	{
		if (Application.isPlaying) return;
		
		// force clear gui ExternalUpdater
		_buildAssets = false;
		GUIEd_ExternalUpdater.Instance.Clear();

		CreateLayout(force);
	}

	private void CreateLayout(bool force)
	{
		if (Application.isPlaying) return;

		if (fonts == null || fonts.Length == 0)
		{
			Debug.LogError("Cannot create a ui layout facade with no fonts!");
			return;

		}
		// GuiCamera must carry a GUIEd_Camera; it is refreshed first so that Width and Height are
		// current when passed to the facade.
		GUIEd_Camera cam = GuiCamera.GetComponent<GUIEd_Camera>();
		cam.Refresh();

		float width = cam.Width;
		float height = cam.Height;

		// An already registered facade is reused unless force is set, so repeated Refresh calls do
		// not regenerate the facades.
		if (force || Facades<GUILayoutFacade>.Instance == null)
		{
			if (UnityEngine.Debug.isDebugBuild) UnityEngine.Debug.Log("Creating layout: (" + width + ", " + height + ")");

			DeepThoughtApplicationBinder.StaticInitialise();
			GUILayoutFacade.StaticInitialise();

			GUIFont.StaticInitialise(-1, fonts);

			// The first font pack becomes the default, and each pack is then added as a GUIFont
			// whose name and value are both the pack name; packs A and B give default="A" followed
			// by two GUIFont elements.
			string facadeXML = string.Format("<GUILayoutFacade name=\"guiLayoutFacade\" debugMaterial=\"Materials/Debug/DebugRender\"><node name=\"root\"/><node name=\"fonts\" default=\"{0}\">", fonts[0].name);
			foreach (FontPack font in fonts)
			{
				facadeXML += string.Format(
					"<GUIFont name=\"{0}\" value=\"{0}\"/>", font.name
				);
			}
			facadeXML += "</node></GUILayoutFacade>";

			_facade = Neuron.generate(facadeXML) as GUILayoutFacade;
			_facade.message("<node name=\"initialise\"/>");
			_facade.SetScreenDimensions(width, height);

			Neuron.generate("<GUIRenderFacade name=\"guiRenderFacade\"><node name=\"guiCameras\" guiCamStartDepth=\"10\"/></GUIRenderFacade>");

			Facades<GUILayoutFacade>.Register(_facade);

			LocalisationFacade.StaticInitialise(this);



			string localisationFacadeXML = "<LocalisationFacade name=\"localisationFacade\">";
			// The language is baked into the facade XML at creation, which is why a language
			// change in UpdateNodeValues forces CreateLayout.
			localisationFacadeXML += "<node name=\"currentLanguage\" value=\"" + currentLanguage + "\" />";
			localisationFacadeXML += "<node name=\"useWarnings\" value=\"false\" />";
			localisationFacadeXML += "<node name=\"useDoubleText\" value=\"false\" />";
			localisationFacadeXML += "<node name=\"fontsets\"><node name=\"default\" values=\"EN_UK,EN_US,FR,IT,DE,ES,RU\"/></node>";
			localisationFacadeXML += "<node name=\"fontsets\"><node name=\"CJK\" values=\"ZHSI,JP,KO\"/></node>";
			localisationFacadeXML += "<xml name=\"localisationXML\" value=\"" + localisationXML + "\" create=\"self\" nodesAsNames=\"true\"/>";
			localisationFacadeXML += "</LocalisationFacade>";

			Neuron.generate(localisationFacadeXML);

		}
	}

	public void OnLocalisationLoaded()
	{
		// Applies the selected language and notifies the layout facade before the screen list is
		// rebuilt and screens are toggled.
		Facades<LocalisationFacade>.Instance.Language = currentLanguage;

		Facades<GUILayoutFacade>.Instance.OnLocalisationLoaded(true);

		RefreshScreenArrays();
	
		int screenNo = 0;
		foreach (GUIEd_Screen screen in screens)
		{
			// Only the screen at _currentScreen is activated and refreshed, with its _object
			// activated afterwards; every other screen, and its _object when set, is deactivated.
			if (screenNo == _currentScreen)
			{
				screen.gameObject.SetActive(true);

				screen.Refresh();

				screen._object.gameObject.SetActive(true);
			}
			else
			{
				screen.gameObject.SetActive(false);
				if (screen._object != null)
					screen._object.gameObject.SetActive(false);
			}
			screenNo++;
		}

		GetLanguages();
	}

	private void RefreshScreenArrays()
	{
		// Only direct children with a GUIEd_Screen are collected, in sibling order, so screen
		// indices follow the hierarchy. screenNames mirrors that list, or holds one placeholder
		// entry when there are no screens.
		int childrenCount = transform.childCount;

		screens.Clear();

		int i = 0;
		for (i = 0; i < childrenCount; i++)
		{
			GameObject child = transform.GetChild(i).gameObject;
			GUIEd_Screen screen = child.GetComponent<GUIEd_Screen>();
			if (screen != null) screens.Add(screen);
		}

		if (screens.Count > 0)
		{
			i = 0;
			screenNames = new string[screens.Count];
			foreach (GUIEd_Screen screen in screens)
			{
				screenNames[i++] = screen.name;
			}
		}
		else
		{
			screenNames = new string[1] { "no screens" };
		}
	}

	public GUIEd_Screen CurrentScreen
	{
		// Indexes by the applied _currentScreen rather than the inspector value, and the list
		// indexer throws if that index is out of range.
		get { return screens[_currentScreen]; }
	}
	public GUIEd_Screen OnChangeScreen()
	{
		int screenNo = 0;
		GUIEd_Screen change = null;
		foreach (GUIEd_Screen screen in screens)
		{
			// This pass also sets every descendant Transform, inactive ones included, to the same
			// state; it returns null when no screen matches the index.
			bool isCurrent = screenNo == _currentScreen;
			screen.gameObject.SetActive(isCurrent);
			Transform[] children = screen.gameObject.GetComponentsInChildren<Transform>(true);
			foreach (Transform child in children) child.gameObject.SetActive(isCurrent);

			if (isCurrent) change = screen;
			screenNo++;
		}
		Refresh();

		return change;
	}

	public void Build()
	{
		int screenNo = 0;
		GUIEd_ExternalUpdater.Instance.Clear();
		_buildAssets = true;
		foreach (GUIEd_Screen screen in screens)
		{
			if (screenNo == _currentScreen)
			{
				screen.gameObject.SetActive(true);

				screen.Refresh();

				screen._object.gameObject.SetActive(true);
			}
			else
			{
				screen.gameObject.SetActive(false);
				if (screen._object != null)
					screen._object.gameObject.SetActive(false);
			}
			screenNo++;
		}
		_buildAssets = false;
	}

	public string[] GetLanguages()
	{
		// Returns a one-element placeholder when the facade, the Languages metadata node or its
		// text is missing; otherwise it splits the text on '|', so "EN_UK|FR" gives two entries.
		if (Facades<LocalisationFacade>.Instance != null)
		{
			Neuron node = Facades<LocalisationFacade>.Instance.GetMetadata("Languages", "list");
			if (node != null)
			{
				string str = node.Text;
				if (str != null)
				{
					string[] languages = str.Split('|');
					return languages;
				}
				else
				{
					return new string[1] { "language list empty" };
				}
			}
			else
			{
				return new string[1] { "no languages list" };
			}
		}
		else
		{
			return new string[1] { "loading languages..." };
		}
	}

	private void UpdateNodeValues()
	{
		// The language is checked first and recreates the facades with force; a screen change then
		// switches the active screen, which itself calls Refresh.
		if (_currentLanguage != currentLanguage)
		{
			_currentLanguage = currentLanguage;
			CreateLayout(true);
		}

		if (_currentScreen != currentScreen)
		{
			_currentScreen = currentScreen;
			OnChangeScreen();
		}
	}
}
