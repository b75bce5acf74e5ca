/*
 * Checks typing into a GUIEd_Textfield. Type feeds one frame with a string and a key held down,
 * then one frame with the key released. The tests read the field's Text, the label's glyph mesh
 * and the carat position while arrows, Backspace and Delete edit the text. Return sends
 * onEnterText to EntryLog, a click inside the text moves the carat there, and Clear followed by
 * BeginEntry starts again from empty. EntryLog records the Text of the field each time it receives
 * OnEntered.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class EntryLog : MonoBehaviour
	{
		public List<string> got = new List<string>();
		void OnEntered(GUIEd_Textfield field) { got.Add(field.Text); }
	}

	public class TextfieldTests : GuiTest
	{
		GUIEd_Textfield field;
		GUIEd_Object label;
		GUIEd_Object carat;
		EntryLog log;

		public TextfieldTests()
		{
			GuiWorld.Boot();
			// The box is 300×40 at 100,200; the label is a child of the box, and the carat is a
			// child of the label with an image.
			GUIEd_Object box = GuiWorld.Element("name", 100, 200, 300, 40);
			label = GuiWorld.Element("Text", 0, 0, 300, 40, "", box);
			label.fontPack = GuiWorld.Font;
			carat = GuiWorld.Element("Carat", 0, 0, 2, 40, "", label);
			carat.image = new Texture2D(2, 2);
			log = new GameObject("log").AddComponent<EntryLog>();
			field = box.gameObject.AddComponent<GUIEd_Textfield>();
			field.selectedState = new TextFieldState { text = "", topLeft = Color.red, topRight = Color.red, bottomLeft = Color.red, bottomRight = Color.red };
			field.deselectedState = new TextFieldState { text = "", topLeft = Color.white, topRight = Color.white, bottomLeft = Color.white, bottomRight = Color.white };
			// When entry ends on Return, onEnterText calls OnEntered on the log's GameObject.
			field.onEnterText = new SignalSender { receivers = new[] { new ReceiverItem { receiver = log.gameObject, action = "OnEntered" } } };
			GuiWorld.Screen("Menu", box);
			// Starting the flow shows Menu, and one frame lets the field start up before any
			// typing.
			new GameObject("flow").AddComponent<FlowLoader>().SetStartLocation();
			Host.Frame();
		}

		static void Type(string s, KeyCode key)
		{
			// The whole string arrives as the frame's typed input together with the key press, so
			// "AB" enters two characters in one frame.
			Input.SetString(s);
			Input.SetKey(key, true);
			Host.Frame();
			Input.SetKey(key, false);
			Host.Frame();
		}

		float CaratX()
		{
			return carat.transform.Find("image anchor/image").position.x + 480;
		}

		[Fact]
		public void TypedTextShowsMovesCaratAndEntersOnReturn()
		{
			field.BeginEntry();
			Type("AB", KeyCode.A);
			Assert.Equal("AB", field.Text);
			// Two glyphs, A and B, give eight vertices.
			Assert.Equal(8, label.transform.Find("text").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
			float end = CaratX();
			Assert.True(end > 110, "carat at " + end);

			// Left arrow moves the carat between A and B, so Backspace removes A and leaves "B".
			// The carat is then before B, so Delete removes B.
			Type("", KeyCode.LeftArrow);
			Assert.True(CaratX() < end);
			Type("\b", KeyCode.Backspace);
			Assert.Equal("B", field.Text);
			Type("", KeyCode.Delete);
			Assert.Equal("", field.Text);

			Type("A\n", KeyCode.Return);
			// An extra frame passes before the log is read; it holds one entry, "A", without the
			// newline.
			Host.Frame();
			Assert.Equal(new[] { "A" }, log.got);
		}

		[Fact]
		public void ClickInsideTextPutsTheCaratThereAndClearStartsItAgain()
		{
			field.BeginEntry();
			Type("ABAB", KeyCode.A);
			// The pointer is 14 into the box's x and at the middle of its height, given from the
			// bottom as 600 − 220. That point falls inside "ABAB", so B is inserted and not
			// appended, which would give "ABABB".
			Input.SetMouse(100 + 14, 600 - 220);
			Input.SetMouseButton(0, true);
			Host.Frame();
			Input.SetMouseButton(0, false);
			Type("B", KeyCode.B);
			Assert.Equal("ABBAB", field.Text);

			Type("\n", KeyCode.Return);
			// Return ends entry, and Clear with BeginEntry starts a new one, so typing A gives "A"
			// rather than adding to the old text.
			field.Clear();
			field.BeginEntry();
			Type("A", KeyCode.A);
			Assert.Equal("A", field.Text);
		}
	}
}
