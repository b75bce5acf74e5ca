/*
 * Tests the XML loader node and the localisation facade it can load. The constructor resets the
 * host, binds the tags and points Resources at the test data, and Dispose restores the resources
 * root. The loader is checked in several ways: loading at initialise, at creation, into another
 * parent, in cheap mode, and from a file URL through the boot object. The localisation tests load
 * a facade file, switch languages and check lookups, fallbacks and font sets.
 */
using System;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
	public class LoaderTests : IDisposable
	{
		readonly string resources;

		public LoaderTests()
		{
			Host.Reset();
			resources = Host.ResourcesRoot;
			Fw.Bind();
			Host.ResourcesRoot = Fw.Data;
		}

		public void Dispose()
		{
			Host.ResourcesRoot = resources;
			DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = false;
		}

		[Fact]
		public void LoaderAddsItsXmlUnderItsParentOnInitialise()
		{
			DeepThoughtRoot root = Fw.Root("<recorder name=\"host\"><xml name=\"load\" value=\"Fw/Items\" create=\"init\" nodesAsNames=\"true\">" +
				"<synapse name=\"postLoad\" target=\"/done\"/></xml></recorder><recorder name=\"done\"/>");
			Recorder host = (Recorder)root.getChild("host");
			// The load-complete message to the host carries the loaded node under xml, checked
			// with Assert.Same below.
			Neuron complete = host.messages.Find(m => m.getName() == "xmlLoadComplete");

			Assert.Equal("Oak", host.getText("items/shield"));
			Assert.Equal(3f, host.getNumber("items/sword/power"));
			Assert.IsType<Synapse>(host.getNeuron("items/sword"));
			Assert.Same(host.getChild("items"), complete.getNeuronRef("xml"));
			// The postLoad synapse inside the loader fires once, after loading.
			Assert.Equal(1, ((Recorder)root.getChild("done")).Count("postLoad"));
		}

		[Fact]
		public void LoaderModesParentCheapAndNestedLoaders()
		{
			// The root is only generated, never initialised, so the next checks show which modes
			// load at creation.
			Neuron root = Neuron.generate("<root><node name=\"elsewhere\"/><node name=\"nested\"/>" +
				"<xml name=\"self\" value=\"Fw/Plain\" create=\"self\"><xml name=\"inner\" value=\"Fw/Items\" parent=\"/nested\" nodesAsNames=\"true\"/></xml>" +
				"<xml name=\"later\" value=\"Fw/Items\" parent=\"/elsewhere\" nodesAsNames=\"true\" cheap=\"true\"/></root>");

			Assert.Equal("p", root.getText("plain"));
			Assert.Equal("Oak", root.getText("nested/items/shield"));
			// The cheap loader with a parent of elsewhere has not loaded yet; it waits for its own
			// Initialise.
			Assert.Null(root.tryGetNeuron("elsewhere/items"));
			((XMLLoader)root.getChild("later")).Initialise();
			Assert.Equal("Blade", root.getText("elsewhere/items/sword"));
			// In cheap mode the sword node is not a Synapse, unlike the initialise-mode load
			// above. The global cheap flag is off again afterwards.
			Assert.IsNotType<Synapse>(root.getNeuron("elsewhere/items/sword"));
			Assert.False(Neuron.cheapMode);
		}

		[Fact]
		public void MissingAssetIsReportedAndNothingIsAdded()
		{
			Neuron root = null;
			string log = Fw.Capture(() => root = Fw.Root("<recorder name=\"host\"><xml value=\"Fw/Nope\" create=\"init\"/></recorder>"));

			Assert.Contains("[error] Could not find XML asset Fw/Nope", log);
			// A missing asset gets no load-complete message, so listeners never see a partial
			// load.
			Assert.Equal(0, ((Recorder)root.getChild("host")).Count("xmlLoadComplete"));
		}

		[Fact]
		public void FileUrlLoadsThroughTheBootObjectsLoaderCoroutine()
		{
			DeepThoughtBehaviour boot = Fw.Boot(false, 0);
			string url = "file://" + System.IO.Path.Combine(Fw.Data, "Fw", "Items.xml");
			Neuron host = boot.RootNeuron.add("<recorder name=\"host\"><xml value=\"" + url + "\" create=\"self\" nodesAsNames=\"true\"/></recorder>");
			// Recorded right after add; true shows a file URL does not load synchronously.
			bool waited = host.tryGetChild("items") == null;

			// Waits up to 200 frames with 5 ms sleeps while the boot object's coroutine reads the
			// file.
			for (int i = 0; i < 200 && host.tryGetChild("items") == null; i++)
			{
				System.Threading.Thread.Sleep(5);
				Host.Frame();
			}

			Assert.True(waited);
			Assert.Equal("Oak", host.getText("items/shield"));
			Assert.Equal(1, ((Recorder)host).Count("xmlLoadComplete"));
		}

		[Fact]
		public void LocalisationFacadeLoadedAtInitialiseServesStrings()
		{
			DeepThoughtRoot root = Fw.Root("<node name=\"config\" webLanguage=\"DE\"/><recorder name=\"listener\"/>" +
				"<xml name=\"localisation\" value=\"Fw/LocFacade\" create=\"init\"/>");
			LocalisationFacade loc = Facades<LocalisationFacade>.Instance;
			// The starting language comes from the config node's webLanguage, DE here. The German
			// string and font set are read before switching to English.
			string german = loc.GetString("Menu.Play");
			string germanFonts = loc.CurrentFontSet;

			loc.Language = "EN_UK";

			Assert.Same(root.getChild("localisationFacade"), loc);
			Assert.Equal(1, ((Recorder)root.getChild("listener")).Count("onLocalisationLoaded"));
			Assert.Equal("Spielen", german);
			Assert.Equal("default", germanFonts);
			Assert.Equal("Play", loc.GetString("Menu.Play"));
			Assert.Equal("Play", loc.GetStringOrEmpty("Menu.Play"));
			// An empty key gives an empty string instead of a lookup failure.
			Assert.Equal("", loc.GetStringOrEmpty(""));
			Assert.Equal("Starts a level", loc.GetStringDescription("Menu.Play"));
			Assert.Equal("EN_UK|DE|JP", loc.GetMetadata("Languages", "list").Text);
			Assert.Equal("Play", loc.GetNode("Menu").GetString("Play"));
			// Escaped characters in the XML come back decoded in the returned string.
			Assert.Equal("Don't & \"go\" <now>", loc.GetString("Menu.Quit"));
		}

		[Fact]
		public void LocalisationUnknownKeysFontSetsAndDoubleText()
		{
			Fw.Root("<node name=\"config\" webLanguage=\"EN_UK\"/><recorder name=\"listener\"/><xml value=\"Fw/LocFacade\" create=\"init\"/>");
			LocalisationFacade loc = Facades<LocalisationFacade>.Instance;
			string log = Fw.Capture(() => Assert.Null(loc.GetNode("Menu.Nope")));

			// An unknown key returns its path and the current language in brackets, here
			// [Menu/Stop/EN_UK]. It does not return null.
			Assert.Equal("[Menu/Stop/EN_UK]", loc.GetString("Menu.Stop"));
			Assert.Null(loc.GetMetadata("Languages", "none"));
			Assert.Contains("[warning] Could not find localisation path", log);
			loc.UseDoubleText = true;
			// Double text repeats each character, so Play becomes PPllaayy.
			Assert.Equal("PPllaayy", loc.GetString("Menu.Play"));
			loc.Language = "JP";
			Assert.Equal("CJK", loc.CurrentFontSet);
		}
	}
}
