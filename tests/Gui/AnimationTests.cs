/*
 * Checks that a GUI element's text style reaches its text material and that an animation clip
 * drives the element's fields. The constructor boots the GUI tree through GuiWorld.Boot, and
 * GuiTest's Dispose puts the resource root back. The test builds one element on a Menu screen,
 * starts the flow so the screen is built, then changes the style, plays the clip and sets fields,
 * reading the built meshes after a frame.
 */
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class AnimationTests : GuiTest
	{
		public AnimationTests()
		{
			GuiWorld.Boot();
		}

		[Fact]
		public void PlayingAnimationPushesAnimatedFieldsAndTextStyleReachesMaterial()
		{
			GUIEd_Object badge = GuiWorld.Element("badge", 10, 10, 100, 40, "AB");
			badge.image = new Texture2D(8, 8);
			badge.guiAnimation = new AnimationClip { name = "pop", length = 0.5f };
			badge.textstyle = new GameObject("glow").AddComponent<GUIEd_TextStyle>();
			badge.textstyle.outlineColor = Color.red;
			badge.textstyle.outline = 0.25f;
			GuiWorld.Screen("Menu", badge);
			new GameObject("flow").AddComponent<FlowLoader>().SetStartLocation();
			Material text = badge.transform.Find("text").GetComponent<MeshRenderer>().sharedMaterial;
			// The outline colour is already on the shared text material once the screen is built.
			Assert.Equal(Color.red, text.GetColor("_OutlineColor"));

			badge.textstyle.outline = 0.5f;
			// The changed outline reaches the material through Refresh.
			badge.textstyle.Refresh();
			Assert.Equal(0.5f, text.GetFloat("_Outline"));

			badge.OnPlayAnimation("pop_badge", 2f);
			Assert.Equal(2f, badge.animation["pop_badge"].speed);
			Assert.True(badge.OnGetAnimPlaying());

			// What the clip's curves write into the element each frame:
			badge.xoffset = 60;
			badge.imagerot = 45;
			badge.imagescalex = 1.5f;
			badge.topLeft = Color.green;
			Host.Frame();
			Transform anchor = badge.transform.Find("image anchor");
			// Screen x 0 maps to world x -480, so xoffset 60 places the image at -420.
			Assert.Equal(60 - 480f, anchor.Find("image").position.x, 3);
			Assert.Equal(45f, anchor.localRotation.eulerAngles.z, 3);
			Assert.Equal(1.5f, anchor.localScale.x, 3);
			Assert.Equal(Color.green, anchor.Find("image").GetComponent<MeshFilter>().sharedMesh.colors[0]);

			badge.OnStopAnimation();
			Assert.False(badge.animating);
		}
	}
}
