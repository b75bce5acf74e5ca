/*
 * Checks the glyph mesh on an element's "text" child. A localised key becomes quads with atlas UVs
 * and kerned spacing, and clearing the text empties the mesh and destroys the old one. The shader
 * alpha, hidden state and per-element baked texture survive a rebuild. Font loading skips a pack
 * that is missing or lacks a usable font set, and still ends the asset-loading pause.
 */
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class TextTests : GuiTest
	{
		public TextTests()
		{
			GuiWorld.Boot();
		}

		static Mesh TextMesh(GUIEd_Object o)
		{
			return o.transform.Find("text").GetComponent<MeshFilter>().sharedMesh;
		}

		[Fact]
		public void LocalisedStringBecomesKernedGlyphQuads()
		{
			GUIEd_Object title = GuiWorld.Element("title", 10, 10, 200, 40, "title");
			// The screen is built by hand with localisationRoot "menu", so the element's "title"
			// text is looked up under it; Initialise runs after the element is parented.
			GUIEd_Screen screen = new GameObject("Menu").AddComponent<GUIEd_Screen>();
			screen.localisationRoot = "menu";
			title.transform.parent = screen.transform;
			screen.Initialise();

			Vector3[] v = TextMesh(title).vertices;
			Vector2[] uv = TextMesh(title).uv;
			Assert.Equal(8, v.Length);
			// UVs are pixel positions divided by 256 across and 128 down, with v counted from the
			// top as 1 − y/128: the first glyph starts at u 64/256 and is 8/256 wide.
			Assert.Equal(64f / 256f, uv[0].x, 4);
			Assert.Equal(8f / 256f, uv[1].x - uv[0].x, 4);
			Assert.Equal(1f - 32f / 128f, uv[0].y, 4);
			// v[4] is the first vertex of the second quad, which starts 8 to the right of the
			// first.
			Assert.Equal(8f, v[4].x - v[0].x, 3);

			Mesh glyphs = TextMesh(title);
			title._object.guiText = "";
			Assert.Empty(TextMesh(title).vertices);
			// Setting empty text leaves a mesh with no vertices and destroys the previous mesh;
			// Unity's == compares a destroyed object as null.
			Assert.True(glyphs == null, "the replaced glyph mesh is destroyed");
		}

		[Fact]
		public void TextAlphaReadsTheRendererMaterialBeforeAndAfterARebuild()
		{
			GUIEd_Object score = GuiWorld.Element("score", 10, 10, 200, 40, "A");
			GuiWorld.Screen("Menu", score);
			Assert.Equal(1f, score._object.alphaInShader);
			score._object.alphaInShader = 0.5f;
			score._object.guiText = "AB";
			// The 0.5 set on the old material is read back after "AB" rebuilds the text.
			Assert.Equal(0.5f, score._object.alphaInShader);
		}

		[Fact]
		public void BakedTextsEachShowTheirOwnBakedImage()
		{
			GUIEd_Object first = GuiWorld.Element("[BAKED]first", 10, 10, 200, 40, "A");
			GUIEd_Object second = GuiWorld.Element("[BAKED]second", 10, 60, 200, 40, "AB");
			GuiWorld.Screen("Menu", first, second);

			Material one = GuiWorld.TextRenderer(first).sharedMaterial;
			Material two = GuiWorld.TextRenderer(second).sharedMaterial;
			Assert.Equal("Custom/VertexColorUnlit", one.shader.name);
			Assert.NotEqual("testfont_0", one.mainTexture.name);
			// Each "[BAKED]" element draws with a vertex-colour shader and its own texture, which
			// is not the font texture named testfont_0.
			Assert.NotSame(one.mainTexture, two.mainTexture);
		}

		[Fact]
		public void HiddenTextStaysHiddenWhenRebuilt()
		{
			GUIEd_Object score = GuiWorld.Element("score", 10, 10, 200, 40, "A");
			GuiWorld.Screen("Menu", score);
			// Starting the flow shows the screen, so the text is visible before it is hidden.
			new GameObject("flow").AddComponent<FlowLoader>().SetStartLocation();
			score._object.visible = false;
			Assert.False(GuiWorld.TextRenderer(score).enabled);

			score._object.guiText = "AB";
			Assert.False(GuiWorld.TextRenderer(score).enabled);
			score._object.visible = true;
			Assert.True(GuiWorld.TextRenderer(score).enabled);
		}

		[Fact]
		public void FontsWithNoPackOrNoFontSetAreSkippedAndLoadingGoesOn()
		{
			FontPack noSet = new GameObject("NoSet").AddComponent<FontPack>();
			// The "NoSet" pack holds only a "cyrillic" set, and "Missing" names no pack at all.
			noSet.fontsets = new[] { new FontSet { name = "cyrillic", font = GuiWorld.Font.fontsets[0].font, textures = GuiWorld.Font.fontsets[0].textures } };
			GUIFont.StaticInitialise(-1, new[] { GuiWorld.Font, noSet });
			DeepThought.Neuron fonts = GuiWorld.Layout.getChild("fonts");
			fonts.add("<GUIFont name=\"Missing\" value=\"Missing\"/>", null);
			fonts.add("<GUIFont name=\"NoSet\" value=\"NoSet\"/>", null);
			// The pause flag is set beforehand, so the assertion shows that OnLocalisationLoaded
			// clears it even with both bad fonts present.
			DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = true;

			GuiWorld.Layout.OnLocalisationLoaded();
			Assert.False(DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING);
		}
	}
}
