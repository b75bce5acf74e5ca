/*
 * Checks how a GUI element's image is built on a Menu screen: quad position, vertices, corner
 * colours, rotation and scale, material sharing between elements with one texture, and cropping.
 * The constructor boots the GUI tree via GuiWorld.Boot. The tests read the built image mesh right
 * after GuiWorld.Screen; the crop test then changes the bounds to see the mesh refit, and a last
 * test refreshes an element with no screen.
 */
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class ImageTests : GuiTest
	{
		public ImageTests()
		{
			GuiWorld.Boot();
		}

		[Fact]
		public void ImageQuadSitsAtItsRectWithColoursAndSharedMaterial()
		{
			Texture2D tex = new Texture2D(64, 32);
			tex.name = "panel";
			GUIEd_Object a = GuiWorld.Element("a", 10, 20, 100, 50);
			a.image = tex;
			a.zdepth = 5;
			a.imagerot = 90;
			a.imagescalex = 2;
			a.topLeft = Color.red;
			GUIEd_Object b = GuiWorld.Element("b", 0, 0, 30, 30);
			b.image = tex;
			GuiWorld.Screen("Menu", a, b);

			Transform anchor = a.transform.Find("image anchor");
			Transform image = anchor.Find("image");
			Mesh mesh = image.GetComponent<MeshFilter>().sharedMesh;
			// GUI (10, 20) maps to world (-470, 280) from origins at -480 and 300; zdepth 5 gives
			// z 95.
			Assert.Equal(new Vector3(10 - 480, 300 - 20, 95), image.position);
			// Vertex 3 is the far corner: 100 to the right and 50 down from the top-left.
			Assert.Equal(100f, mesh.vertices[3].x, 3);
			Assert.Equal(-50f, mesh.vertices[3].y, 3);
			// A red top-left zeroes green only at vertex 0; vertex 3 keeps green 1.
			Assert.Equal(0f, mesh.colors[0].g, 3);
			Assert.Equal(1f, mesh.colors[3].g, 3);
			Assert.Equal(new Rect(10, 20, 100, 50), a._object.screenBounds);
			// Two elements with the same texture share one material.
			Assert.Same(image.GetComponent<MeshRenderer>().sharedMaterial, b.transform.Find("image anchor/image").GetComponent<MeshRenderer>().sharedMaterial);
			Assert.Same(tex, image.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
			Assert.Equal(2f, anchor.localScale.x);
			Assert.Equal(90f, anchor.localRotation.eulerAngles.z, 3);
			Assert.Equal(10f, Facades<GUIRenderFacade>.Instance.GetCamera("gui00").depth);

			a._object.alphaInShader = 0.5f;
			Assert.Equal(0.5f, a._object.alphaInShader);
			// Setting a's shader alpha to 0.5 leaves the shared material's _Alpha at another
			// value.
			Assert.NotEqual(0.5f, b.transform.Find("image anchor/image").GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_Alpha"));
		}

		[Fact]
		public void CroppedImageShowsItsTopLeftPartAtEachRefit()
		{
			GUIEd_Object c = GuiWorld.Element("c", 10, 20, 40, 20);
			c.image = new Texture2D(64, 32);
			c.imagefitting = GUIObjectImageData.Fitting.CROP;
			GuiWorld.Screen("Menu", c);
			Mesh mesh = c.transform.Find("image anchor/image").GetComponent<MeshFilter>().sharedMesh;
			// Cropping a 40 by 20 rect from a 64 by 32 texture takes u 0 to 0.625 and v from 1
			// down to 0.375, the top-left part.
			Assert.Equal(40f / 64f, mesh.uv[1].x, 4);
			Assert.Equal(1f, mesh.uv[1].y, 4);
			Assert.Equal(1f - 20f / 32f, mesh.uv[2].y, 4);

			// Widening the bounds to 50 refits the same mesh: the right edge moves to 50 and u to
			// 50/64 = 0.78125.
			c._object.bounds.width = 50;
			Assert.Equal(50f, mesh.vertices[1].x, 3);
			Assert.Equal(50f / 64f, mesh.uv[1].x, 4);
		}

		[Fact]
		public void ElementOutsideAScreenKeepsItsBoundsAndReadsFullAlpha()
		{
			GUIEd_Object free = GuiWorld.Element("free", 10, 20, 100, 50);
			free.Refresh(null, GuiWorld.Root);
			Assert.Equal(new Rect(10, 20, 100, 50), free._object.screenBounds);
			// Reading the bounds a second time must give the same rect.
			Assert.Equal(new Rect(10, 20, 100, 50), free._object.screenBounds);
			Assert.Equal(1f, free._object.alpha);
		}
	}
}
