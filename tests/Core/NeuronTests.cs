/*
 * Tests the Neuron tree. XML attributes and child elements become child neurons, and the tests
 * cover path lookup, references, serialising round trips, change notifications that travel up to
 * ancestors, messages that can travel down, and the factory that picks each tag's class. Probe
 * records what it sees during construction, and every change and message it receives.
 */
using System.Collections.Generic;
using System.Xml;
using DeepThought;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Its constructor reads its parent, a child's text and a sibling, which shows what already
	/// exists when a subclass constructor runs.
	/// </summary>
	public class Probe : Neuron
	{
		public List<string> changes = new List<string>();
		public List<string> messages = new List<string>();
		public Neuron seenParent;
		public string seenChildText;
		public Neuron seenSibling;

		public Probe(Neuron parent, CreationParameters parameters) : base(parent, parameters)
		{
			seenParent = getParent();
			seenChildText = getText("inner/v");
			// A root has no parent, so no sibling is looked for.
			seenSibling = parent == null ? null : parent.tryGetChild("first");
		}

		public override bool onChange(string changePath)
		{
			changes.Add(changePath);
			// Returning false still lets the change reach ancestors: in the edits test both
			// settings and top record it.
			return false;
		}

		public override void onMessage(Neuron messageItem, Neuron resultItem)
		{
			// The +result suffix marks messages delivered with a result node.
			messages.Add(messageItem.getName() + (resultItem == null ? "" : "+result"));
			if (messageItem.getName() == "grow")
				addChild("probe", "grown", null);
			base.onMessage(messageItem, resultItem);
		}
	}

	public class NeuronTests
	{
		public NeuronTests()
		{
			// FacadeTree.Build also registers a different Probe class under this tag, so
			// registering before every test keeps the casts below to this Probe valid.
			NeuronFactoryStore.add<Probe>("probe");
		}

		[Fact]
		public void GeneratedTreeReadsBack()
		{
			Neuron root = Neuron.generate(
				"<root>" +
				"<node name=\"config\" lang=\"EN\" speed=\"2.5\" on=\"true\"/>" +
				"<node name=\"fonts\" values=\"a,b,c\"/>" +
				"<node name=\"stats\"><node name=\"xp\" value=\"10\"/><node name=\"note\">hello</node></node>" +
				"<node name=\"link\" value=\"/stats/xp\"/>" +
				"<synapse name=\"s\" target=\"../stats\"/>" +
				"<xml name=\"loader\" value=\"Localisation/strings\"/>" +
				"</root>");
			Neuron xp = root.getNeuron("stats/xp");

			Assert.Equal("", root.getName());
			Assert.Equal("synapse", root.getChild("s").getType());
			// Each attribute becomes a child neuron whose Text is the attribute value.
			Assert.Equal("EN", root.getChild("config").getChild("lang").Text);
			Assert.Equal(2.5f, root.getNumber("config/speed"));
			Assert.True(root.getBoolean("config/on"));
			// A comma-separated values attribute is read by index; index 3 of "a,b,c" is past the
			// end and gives null.
			Assert.Equal("b", root.getChild("fonts").tryGetValue(1).getText());
			Assert.Null(root.getChild("fonts").tryGetValue(3));
			Assert.Equal(10, xp.Value.Int);
			Assert.Equal("hello", root.getText("stats/note"));
			Assert.Null(root.getChild("stats").getValue());
			Assert.Equal("/stats/xp", xp.getPath());
			// Relative paths start from the neuron itself: from /stats/xp, ".." is stats and
			// "../.." is the root.
			Assert.Same(root.getChild("config"), xp.getNeuron("../../config"));
			Assert.Same(root.getChild("config"), xp.getNeuron("/config"));

			// A value that is a path such as "/stats/xp" resolves to the neuron at that path.
			Assert.Same(xp, root.getChild("link").NeuronRef);
			// The synapse target "../stats" is resolved from the synapse, whose parent is the
			// root.
			Assert.Same(root.getChild("stats"), root.getChild("s").getNeuronRef("target"));
			float number;
			root.getChild("link").GetRefValue(out number);
			Assert.Equal(10f, number);
			string location;
			root.getChild("loader").GetRefValue(out location);
			Assert.Equal("Localisation/strings", location);

			// Stores a neuron as a value; after serialising and regenerating, the reference points
			// into the copy, not the original tree.
			root.getChild("config").setValue("best", xp);
			string xml = root.serialize();
			Neuron copy = Neuron.generate(xml);
			Assert.Equal(xml, copy.serialize());
			Assert.Same(copy.getNeuron("stats/xp"), copy.getNeuron("config/best").NeuronRef);
		}

		[Fact]
		public void EditsReachTheTreeAndNotifyAncestors()
		{
			Probe top = (Probe)Neuron.generate("<probe name=\"top\"><probe name=\"settings\"><node name=\"music\" value=\"true\"/></probe></probe>");
			Probe settings = (Probe)top.getChild("settings");

			top.getNeuron("settings/music").Value.Bool = false;
			// Change paths are relative to the neuron receiving them and end with the kind of
			// value that changed.
			Assert.Equal(new[] { "music.Boolean" }, settings.changes);
			Assert.Equal(new[] { "settings/music.Boolean" }, top.changes);

			top.add("<node name=\"a\" x=\"1\"/>");
			top.addChild("k", "v");
			top.getChild("c", true);
			// Adding nodes or creating a child through getChild(..., true) records no change, so
			// only the first entry exists.
			Assert.Single(top.changes);
			Assert.Equal(1f, top.getNumber("a/x"));
			Assert.Equal("v", top.getText("k"));

			top.setValue("c", 3f);
			top.getChild("c").Value.Int += 1;
			top.setValue("d", "text");
			// Skips the first entry; the += on Int records a second Number change and takes 3 to
			// 4.
			Assert.Equal(new[] { "c.Number", "c.Number", "d.Text" }, top.changes.GetRange(1, 3));
			Assert.Equal(4f, top.getNumber("c"));

			// Merging keeps top's name and the existing settings object, does not overwrite music
			// with the empty value, and adds extra and b.
			top.merge("<probe name=\"other\"><node name=\"settings\" extra=\"e\"><node name=\"music\" value=\"\"/></node><node name=\"b\" value=\"1\"/></probe>");
			Assert.Equal("top", top.getName());
			Assert.Same(settings, top.getChild("settings"));
			Assert.Equal("false", top.getText("settings/music"));
			Assert.Equal("e", top.getText("settings/extra"));
			Assert.Equal("1", top.getText("b"));

			Probe observer = (Probe)Extensions.CreateNode("watcher", "probe", null, null);
			top.getChild("b").Value.addObserver(observer);
			// Changing b through a merge sends valueChanged, with a result node, to the observer
			// of b's value.
			top.merge("<probe><node name=\"b\" value=\"2\"/></probe>");
			Assert.Equal(new[] { "valueChanged+result" }, observer.messages);

			top.getChild("b").kill();
			Assert.Null(top.tryGetChild("b"));
		}

		[Fact]
		public void ChildrenAreBuiltBeforeTheSubclassConstructorRuns()
		{
			Neuron root = Neuron.generate("<root><node name=\"first\"/><probe name=\"p\"><node name=\"inner\" v=\"1\"/></probe></root>");
			Probe probe = (Probe)root.getChild("p");

			Assert.Same(root, probe.seenParent);
			Assert.Same(root.getChild("first"), probe.seenSibling);
			Assert.Equal("1", probe.seenChildText);
		}

		[Fact]
		public void MessagesReachHandlersAndPropagateDown()
		{
			Probe top = (Probe)Neuron.generate("<probe name=\"top\"><probe name=\"child\"><probe name=\"leaf\"/></probe></probe>");
			Probe child = (Probe)top.getChild("child");
			Probe leaf = (Probe)child.getChild("leaf");

			top.message("<node name=\"ping\" value=\"1\"/>");
			// By default a message is handled only where it is sent, so child hears nothing.
			Assert.Equal(new[] { "ping+result" }, top.messages);
			Assert.Empty(child.messages);

			Neuron grow = Extensions.CreateMessage("grow", Neuron.DOWN_STRING);
			top.message(grow);
			Assert.Equal(new[] { "grow+result" }, leaf.messages);
			Assert.Equal(0, top.getNeuron("grown").numChildren);
			// The only child the message node holds is its propagate setting, which reads "down".
			Assert.Equal(1, grow.numChildren);
			Assert.Equal("down", grow.getText("propagate"));

			// setAlive with alive false removes the leaf from its parent.
			leaf.message("<node name=\"setAlive\" alive=\"false\"/>");
			Assert.Null(child.tryGetChild("leaf"));
		}

		[Fact]
		public void FactoryAsksTheApplicationFirst()
		{
			List<string> asked = new List<string>();
			// The application factory is asked first, with the class the tag maps to; returning
			// null falls back to the normal construction.
			NeuronFactoryStore.applicationFactory = delegate(System.Type t, Neuron parent, CreationParameters parameters)
			{
				asked.Add(t.Name);
				return null;
			};
			try
			{
				Assert.IsType<Probe>(Neuron.generate("<probe/>"));
				Assert.Equal(new[] { "Probe" }, asked);

				// In cheap mode the tag still becomes a plain Neuron that keeps the tag as its
				// type.
				Neuron.cheapMode = true;
				Neuron cheap = Neuron.generate("<probe/>");
				Assert.Equal(typeof(Neuron), cheap.GetType());
				Assert.Equal("probe", cheap.getType());
			}
			finally
			{
				// Both are static, so they are reset even if an assertion fails, keeping later
				// tests unaffected.
				Neuron.cheapMode = false;
				NeuronFactoryStore.applicationFactory = null;
			}
		}

		[Fact]
		public void ErrorPaths()
		{
			// An unregistered tag becomes a plain Neuron.
			Neuron root = Neuron.generate("<unknownTag name=\"r\"><node name=\"a\"/></unknownTag>");

			Assert.Equal(typeof(Neuron), root.GetType());
			Assert.Equal("unknownTag", root.getType());
			// The get methods throw for missing names, while the try methods and add of an empty
			// string return null.
			Assert.Throws<KeyNotFoundException>(() => root.getChild("missing"));
			Assert.Throws<KeyNotFoundException>(() => root.getNeuron("a/missing"));
			Assert.Null(root.tryGetNeuron("a/missing"));
			Assert.Null(root.add(""));
			Assert.Throws<XmlException>(() => Neuron.generate("<root><node></root>"));
		}
	}
}
