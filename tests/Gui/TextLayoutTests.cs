/*
 * Checks text layout with the test font, all on one screen. Word wrap moves the "AB" of "A AB" to
 * a second line in a 20-wide box. Right/bottom and centre/centre alignment are placed inside a
 * 200×100 box. A long string with wrapping off is shrunk to fit a 50-wide box, and a character the
 * font lacks produces no quad.
 */
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class TextLayoutTests : GuiTest
	{
		public TextLayoutTests()
		{
			GuiWorld.Boot();
		}

		[Fact]
		public void WrapAlignAnchorFitAndMissingGlyphs()
		{
			GUIEd_Object wrap = GuiWorld.Element("wrap", 0, 0, 20, 100, "A AB");
			GUIEd_Object right = GuiWorld.Element("right", 0, 0, 200, 100, "AB");
			right.textalign = GUIObject.GUIObjectTextData.Alignment.RIGHT;
			right.textanchor = GUIObject.GUIObjectTextData.Anchor.BOTTOM;
			GUIEd_Object centre = GuiWorld.Element("centre", 0, 0, 200, 100, "AB");
			centre.textalign = GUIObject.GUIObjectTextData.Alignment.CENTRE;
			centre.textanchor = GUIObject.GUIObjectTextData.Anchor.CENTRE;
			GUIEd_Object fit = GuiWorld.Element("fit", 0, 0, 50, 100, "ABABABABABABABABABAB");
			fit.wordwrap = false;
			GUIEd_Object missing = GuiWorld.Element("missing", 0, 0, 200, 100, "AxB");
			GuiWorld.Screen("Menu", wrap, right, centre, fit, missing);

			GUIObject w = wrap._object, r = right._object, c = centre._object;
			// Character 2 is the "A" of "AB", which starts the next line at the same x, 20 lower.
			Assert.Equal(w.GetCharacterPosition(0).x, w.GetCharacterPosition(2).x);
			Assert.Equal(20f, w.GetCharacterPosition(2).y - w.GetCharacterPosition(0).y, 3);
			// The right edge of the last glyph lands within half a unit of the box width 200.
			Assert.InRange(r.GetCharacterPosition(1).x + r.GetCharacterWidth(1), 199.5f, 200.5f);
			// The midpoint between the first glyph's left edge and the last glyph's right edge
			// sits at the box centre, 100.
			Assert.InRange((c.GetCharacterPosition(0).x + c.GetCharacterPosition(1).x + c.GetCharacterWidth(1)) / 2f, 99.5f, 100.5f);
			// The first glyph's y is greatest for the bottom anchor, then for the centre anchor,
			// and least for the wrap element, which keeps the default anchor.
			Assert.True(r.GetCharacterPosition(0).y > c.GetCharacterPosition(0).y && c.GetCharacterPosition(0).y > w.GetCharacterPosition(0).y);
			// Twenty characters with wrapping off are too wide for 50, so the text child is scaled
			// down on x.
			Assert.InRange(fit.transform.Find("text").localScale.x, 0.25f, 0.3f);
			// "x" has no glyph, so "AxB" produces only two quads, eight vertices.
			Assert.Equal(8, missing.transform.Find("text").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
		}
	}
}
