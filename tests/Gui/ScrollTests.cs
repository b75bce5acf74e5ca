/*
 * Checks GUIScrollArea with a 200×100 box, a container inside it, 200×400 contents and a vertical
 * bar whose thumb is 20 high. The constructor adds a dragger to the thumb, whose Drag timeline
 * sends the dragger's value to the area's setYPercentageFromDragger synapse. It then adds the
 * scroll area that points at the bar and the dragger, adds a relay under the root's "tick" node
 * that targets the dragger, initialises the "List" dock and gets the area's camera. The tests
 * check the clip rectangle, shifts, dragging, setting the position directly, each area's offscreen
 * slot, and contents that already fit.
 */
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class ScrollTests : GuiTest
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so every test gets its own copy of this
		/// world from the constructor.
		/// </summary>
		GUIEd_Object box, container, contents, bar, thumb;
		GUIScrollArea scroll;
		GUIDragger dragger;
		Camera camera;

		public ScrollTests()
		{
			GuiWorld.Boot();
			box = GuiWorld.Element("ScrollBox", 100, 100, 200, 100);
			container = GuiWorld.Element("ScrollContainer", 0, 0, 200, 100, "", box);
			contents = GuiWorld.Element("ScrollContents", 100, 100, 200, 400);
			bar = GuiWorld.Element("VBar", 300, 100, 20, 100);
			thumb = GuiWorld.Element("Thumb", 0, 0, 20, 20, "", bar);
			thumb.image = new Texture2D(4, 4);
			GuiWorld.Screen("List", box, contents, bar);
			string scrollPath = container._object.getPath() + "/scroll";
			string draggerPath = thumb._object.getPath() + "/dragger";
			dragger = thumb._object.add("<dragger name=\"dragger\"><Timeline name=\"Drag\"><synapse name=\"setYPercentageFromDragger\" target=\"" + scrollPath + "\" value=\"" + draggerPath + "\"/></Timeline></dragger>") as GUIDragger;
			scroll = container._object.add("<scrollarea name=\"scroll\"><node name=\"vScrollBar\" value=\"" + bar._object.getPath() + "\"/><node name=\"vScrollBarDragger\" value=\"" + draggerPath + "\"/></scrollarea>") as GUIScrollArea;
			GuiWorld.Root.getChild("tick").add("<relay name=\"thumb\" target=\"" + draggerPath + "\"/>");
			GuiWorld.Layout.GetDock("List").message(Extensions.CreateMessage("initialise", "down"));
			// The camera's name is the area's name followed by "scrollCamera"; SecondArea's
			// "scroll2" gives "scroll2scrollCamera".
			camera = Facades<GUIRenderFacade>.Instance.GetCamera("scrollscrollCamera");
		}

		[Fact]
		public void ScrollAreaClipsShiftsAndFollowsItsDragger()
		{
			// The clip takes the box's x and size, and its y is counted from the bottom, so the
			// box at GUI y 100 with height 100 gives 400.
			Assert.Equal(new Rect(100, 400, 200, 100), camera.pixelRect);
			// The thumb is 25 high, which is the bar's 100 × visible 100 ÷ contents 400.
			Assert.Equal(25f, thumb._object.screenBounds.height, 3);
			float top = camera.transform.position.y;

			scroll.message("<Neuron name=\"shiftY\" value=\"-150\"/>");
			Assert.Equal(top - 150, camera.transform.position.y, 3);
			// A shift of 150 is half of the 300 scroll range (400 − 100), so the thumb moves half
			// of its 75 of travel (100 − 25): 37.5.
			Assert.Equal(37.5f, thumb.yoffset, 3);

			// The pointer y is given as 600 minus the GUI y, counted from the bottom the same way
			// as the clip rectangle. GUI y 140 lands on the thumb, which covers 137.5 to 162.5.
			Input.SetMouse(310, 600 - 140);
			Input.SetMouseButton(0, true);
			Host.Frame();
			Input.SetMouse(310, 600 - 200);
			Host.Frame();
			// Dragging down by 60 from a thumb already at 37.5 would go past the 75 of travel, so
			// yPercentage is held at 1. The thumb rests 75 below the bar top, and the camera
			// reaches the full 300 of scroll.
			Assert.Equal(1f, dragger.getNumber("yPercentage"), 3);
			Assert.Equal(75f, thumb._object.screenBounds.y - 100, 3);
			Assert.Equal(top - 300, camera.transform.position.y, 3);
		}

		[Fact]
		public void MovedContentsMoveTheClipAndPositionScrolls()
		{
			contents._object.bounds.yoffset = 150;
			// The contents' yoffset changes from 100 to 150, and the clip's bottom-up y drops by
			// the same 50, from 400 to 350.
			Assert.Equal(350f, camera.pixelRect.y, 3);

			float top = camera.transform.position.y;
			scroll.getChild("position").setValue("y", -100f);
			Assert.Equal(top - 100, camera.transform.position.y, 3);
			scroll.getChild("position").setValue("y", -1000f);
			// A position beyond the range is held at −300, the negative of contents 400 minus
			// visible 100.
			Assert.Equal(-300f, scroll.getNumber("position/y"), 3);
		}

		/// <summary>
		/// Builds a second scroll area on screen "Other" with contents of the given height, no
		/// scroll bar and no dragger, and initialises that dock.
		/// </summary>
		GUIScrollArea SecondArea(float contentsHeight, out GUIEd_Object inner)
		{
			GUIEd_Object box2 = GuiWorld.Element("ScrollBox", 100, 100, 200, 100);
			GUIEd_Object container2 = GuiWorld.Element("ScrollContainer", 0, 0, 200, 100, "", box2);
			inner = GuiWorld.Element("ScrollContents", 100, 100, 200, contentsHeight);
			GuiWorld.Screen("Other", box2, inner);
			GUIScrollArea area = container2._object.add("<scrollarea name=\"scroll2\"/>") as GUIScrollArea;
			GuiWorld.Layout.GetDock("Other").message(Extensions.CreateMessage("initialise", "down"));
			return area;
		}

		[Fact]
		public void EachScrollAreaTakesItsOwnOffscreenSlot()
		{
			GUIEd_Object inner;
			SecondArea(400, out inner);
			float slot = GuiWorld.Layout.ScreenWidth * 10f;
			Assert.Equal(100f + slot, contents.xoffset, 3);
			// Each area moves its contents one more slot of 10 screen widths to the right: the
			// first area adds one slot to x 100, the second adds two.
			Assert.Equal(100f + 2 * slot, inner.xoffset, 3);
		}

		[Fact]
		public void ShiftsLeaveContentsThatFitInPlace()
		{
			GUIEd_Object inner;
			GUIScrollArea area = SecondArea(100, out inner);
			Transform cam = Facades<GUIRenderFacade>.Instance.GetCamera("scroll2scrollCamera").transform;
			Vector3 before = cam.position;
			area.message("<Neuron name=\"shiftY\" value=\"-50\"/>");
			area.message("<Neuron name=\"shiftX\" value=\"20\"/>");
			// Contents 100 high and 200 wide fit the 100×200 box, so shifts on either axis leave
			// the camera where it was.
			Assert.Equal(before, cam.position);
		}
	}
}
