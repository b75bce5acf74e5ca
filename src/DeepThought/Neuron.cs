/*
 * A node of the tree built from XML: the tag is the factory key (getType), "name" the name, "value" the
 * value (else the element's text), "values" a comma list of values, and every other attribute a plain
 * child. A node is attached to its parent before its children are built, so a subclass constructor
 * body runs with its parent, earlier siblings and all its own children in place. Paths split on '/',
 * a leading '/' starts at the root. A value change calls onChange on the node and each ancestor with
 * the path from that receiver plus "." and the kind ("music.Boolean", "settings/music.Boolean").
 * A message with propagate="down" reaches the subtree as it was when sent, still attached, pre-order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace DeepThought
{
	/// <summary>
	/// Children keep the order in which they were added, and lookups by name scan in that order, so
	/// with duplicate names the first child added wins.
	/// </summary>
	public class Neuron : IEnumerable<Neuron>
	{
		public const string INITIALISE_STRING = "initialise";
		public const string TICK_STRING = "tick";
		public const string ACTIVATE_STRING = "activate";
		public const string DEACTIVATE_STRING = "deactivate";
		public const string DOWN_STRING = "down";
		public const string TARGET_STRING = "target";
		public const string ENABLED_STRING = "enabled";

		public enum SerializationFormatting { Compact }

		public static bool cheapMode;

		string _name;
		string _type;
		Neuron _parent;
		List<Neuron> _children = new List<Neuron>();
		Value _value;
		List<Value> _values;

		public Neuron(Neuron parent, CreationParameters parameters)
		{
			_name = parameters.name;
			_type = parameters.type;
			// A null value leaves _value unset, so Text reads null, Number 0 and Boolean false
			// until something is assigned.
			if (parameters.value != null)
				_value = new Value(this, parameters.value);
			if (parent != null)
				parent._children.Add(this);
			_parent = parent;

			XElement element = parameters.element;
			if (element == null)
				return;
			// Attributes become children before any child elements do, so for <a b="1"><c/></a>
			// the children are b, then c; an attribute named values fills the value list instead
			// of making a child.
			foreach (XAttribute attribute in element.Attributes())
			{
				string key = attribute.Name.LocalName;
				if (key == "values")
					setValues(attribute.Value);
				else if (key != "name" && key != "value")
					new Neuron(this, new CreationParameters("node", key, attribute.Value) { param = parameters.param });
			}
			// Child elements go through NeuronFactoryStore with the same param, so the tag selects
			// the class.
			foreach (XElement child in element.Elements())
				NeuronFactoryStore.create(this, new CreationParameters(child, parameters.param));
		}

		public static Neuron generate(string xml)
		{
			return generate(xml, null);
		}

		public static Neuron generate(string xml, object param)
		{
			// The result has no parent, so it is the root of its own tree.
			return NeuronFactoryStore.create(null, new CreationParameters(Xml.parse(xml), param));
		}

		public string getName()
		{
			return _name;
		}

		public void setName(string name)
		{
			_name = name;
		}

		public string getType()
		{
			return _type;
		}

		public Neuron getParent()
		{
			return _parent;
		}

		public Neuron getRoot()
		{
			Neuron node = this;
			while (node._parent != null)
				node = node._parent;
			return node;
		}

		/// <summary>
		/// The root's own name never appears: a node named music under settings under the root
		/// gives "/settings/music".
		/// </summary>
		public string getPath()
		{
			if (_parent == null)
				return "/";
			string path = "";
			for (Neuron node = this; node._parent != null; node = node._parent)
				path = "/" + node._name + path;
			return path;
		}

		public int numChildren
		{
			get { return _children.Count; }
		}

		public Neuron tryGetChild(string name)
		{
			foreach (Neuron child in _children)
			{
				if (child._name == name)
					return child;
			}
			return null;
		}

		public Neuron getChild(string name)
		{
			Neuron child = tryGetChild(name);
			if (child == null)
				throw new KeyNotFoundException("'" + getPath() + "' has no child '" + name + "'");
			return child;
		}

		/// <summary>
		/// With create false, a missing child yields null instead of an exception.
		/// </summary>
		public Neuron getChild(string name, bool create)
		{
			Neuron child = tryGetChild(name);
			if (child == null && create)
				child = addChild(name);
			return child;
		}

		/// <summary>
		/// Appends without clearing, so entries already in the list are kept.
		/// </summary>
		public void getChildren(List<Neuron> into)
		{
			into.AddRange(_children);
		}

		/// <summary>
		/// Matches on the type, which is the XML tag, not on the name.
		/// </summary>
		public void getChildren(string type, List<Neuron> into)
		{
			foreach (Neuron child in _children)
			{
				if (child._type == type)
					into.Add(child);
			}
		}

		public Neuron FirstChildOfType(string type)
		{
			foreach (Neuron child in _children)
			{
				if (child._type == type)
					return child;
			}
			return null;
		}

		/// <summary>
		/// Depth-first: each child is checked, then its whole subtree, before the next sibling;
		/// this node itself is never matched.
		/// </summary>
		public Neuron tryFind(string name)
		{
			foreach (Neuron child in _children)
			{
				Neuron found = child._name == name ? child : child.tryFind(name);
				if (found != null)
					return found;
			}
			return null;
		}

		public Neuron tryGetNeuron(string path)
		{
			return find(path, false);
		}

		public Neuron getNeuron(string path)
		{
			return getNeuron(path, false);
		}

		public Neuron getNeuron(string path, bool create)
		{
			Neuron node = find(path, create);
			if (node == null)
				throw new KeyNotFoundException("No node at '" + path + "' from '" + getPath() + "'");
			return node;
		}

		/// <summary>
		/// Empty and "." segments are skipped and ".." moves up, so "../a/./b" goes to the parent,
		/// then to a, then to b; stepping above the root, or reaching a missing child when create
		/// is false, gives null.
		/// </summary>
		Neuron find(string path, bool create)
		{
			// A leading '/' makes Split yield an empty first segment, which is skipped after
			// starting at the root.
			Neuron node = path.StartsWith("/") ? getRoot() : this;
			foreach (string segment in path.Split('/'))
			{
				if (segment == "" || segment == ".")
					continue;
				// With create true, missing segments are added as plain nodes, but ".." past the
				// root still ends in null, which getNeuron turns into an exception.
				node = segment == ".." ? node._parent : node.getChild(segment, create);
				if (node == null)
					return null;
			}
			return node;
		}

		public IEnumerator<Neuron> GetEnumerator()
		{
			// Enumerates a copy of the child list, so a foreach over a node may add or kill
			// children without breaking the loop.
			return ((IEnumerable<Neuron>)_children.ToArray()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public string Text
		{
			get { return _value == null ? null : _value.getText(); }
			set { Value.set(value, null, "Text"); }
		}

		public float Number
		{
			get { return _value == null ? 0f : _value.getNumber(); }
			// Numbers are stored as invariant-culture text, so 1.5 becomes "1.5" in every locale.
			set { Value.set(value.ToString(CultureInfo.InvariantCulture), null, "Number"); }
		}

		public bool Boolean
		{
			get { return _value != null && _value.getBoolean(); }
			set { Value.Bool = value; }
		}

		/// <summary>
		/// Unlike getValue(), this creates and keeps an empty value on first access, so check for
		/// an existing value with getValue().
		/// </summary>
		public Value Value
		{
			get
			{
				if (_value == null)
					_value = new Value(this, null);
				return _value;
			}
		}

		public Value getValue()
		{
			return _value;
		}

		public Value getValue(bool create)
		{
			return create ? Value : _value;
		}

		/// <summary>
		/// Returns null, rather than throwing, for a node without a values list or for an index out
		/// of range.
		/// </summary>
		public Value tryGetValue(int index)
		{
			return _values != null && index >= 0 && index < _values.Count ? _values[index] : null;
		}

		/// <summary>
		/// Replaces any earlier list; items are split on ',' without trimming, so "a, b" gives "a"
		/// and " b".
		/// </summary>
		void setValues(string list)
		{
			_values = new List<Value>();
			foreach (string text in list.Split(','))
				_values.Add(new Value(this, text));
		}

		public Neuron NeuronRef
		{
			get { return _value == null ? null : _value.getNeuron(); }
		}

		/// <summary>
		/// Null when the child is missing or its value does not refer to a node.
		/// </summary>
		public Neuron getNeuronRef(string child)
		{
			Neuron node = tryGetChild(child);
			return node == null ? null : node.NeuronRef;
		}

		// A text value refers to a node only when it resolves: from the owner's parent, else from the root.
		internal Neuron resolveReference(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			// A root has no parent and so looks from itself; a node at /a/b with text "c" tries
			// /a/c first, then /c.
			Neuron start = _parent ?? this;
			return start.tryGetNeuron(path) ?? getRoot().tryGetNeuron(path);
		}

		public void GetRefValue(out string value)
		{
			// Follows a reference one step only: if the value names another node, that node's text
			// or number is used, otherwise the node's own.
			Neuron reference = NeuronRef;
			value = reference != null ? reference.Text : Text;
		}

		public void GetRefValue(out float value)
		{
			Neuron reference = NeuronRef;
			value = reference != null ? reference.Number : Number;
		}

		public void setValue(string child, string value)
		{
			// A missing child is added first, so setValue("volume", 0.5f) on a node without one
			// creates it.
			getChild(child, true).Text = value;
		}

		public void setValue(string child, float value)
		{
			getChild(child, true).Number = value;
		}

		public void setValue(string child, Neuron value)
		{
			getChild(child, true).Value.set(null, value, "NeuronRef");
		}

		public string getText(string path)
		{
			// A missing node gives null here, 0 from getNumber and false from getBoolean, the same
			// as a node that has no value.
			Neuron node = tryGetNeuron(path);
			return node == null ? null : node.Text;
		}

		public float getNumber(string path)
		{
			Neuron node = tryGetNeuron(path);
			return node == null ? 0f : node.Number;
		}

		public bool getBoolean(string path)
		{
			Neuron node = tryGetNeuron(path);
			return node != null && node.Boolean;
		}

		public Neuron message(string xml)
		{
			return message(generate(xml));
		}

		public Neuron message(Neuron messageItem)
		{
			// A fresh result node is made for each call and shared by every receiver, so handlers
			// add their answers to it and the caller reads them from the return.
			Neuron result = new Neuron(null, new CreationParameters("node", "result", null));
			Neuron propagate = messageItem.tryGetChild("propagate");
			if (propagate == null || propagate.Text != DOWN_STRING)
			{
				onMessage(messageItem, result);
				return result;
			}

			List<Neuron> subtree = new List<Neuron>();
			collect(subtree);
			foreach (Neuron node in subtree)
			{
				if (node.isWithin(this))
					node.onMessage(messageItem, result);
			}
			return result;
		}

		void collect(List<Neuron> into)
		{
			into.Add(this);
			foreach (Neuron child in _children)
				child.collect(into);
		}

		bool isWithin(Neuron top)
		{
			for (Neuron node = this; node != null; node = node._parent)
			{
				if (node == top)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The base handles only "setAlive": an alive child that reads false detaches this node,
		/// while a missing alive child or any other message does nothing, which is why overrides
		/// call the base first.
		/// </summary>
		public virtual void onMessage(Neuron messageItem, Neuron resultItem)
		{
			if (messageItem.getName() != "setAlive")
				return;
			Neuron alive = messageItem.tryGetChild("alive");
			if (alive != null && !alive.Boolean)
				kill();
		}

		/// <summary>
		/// changed() ignores the returned flag.
		/// </summary>
		public virtual bool onChange(string changePath)
		{
			return true;
		}

		internal void changed(string kind)
		{
			string path = "";
			// The changed node itself receives just "." and the kind, for example ".Boolean",
			// before its ancestors get their longer paths.
			for (Neuron node = this; node != null; node = node._parent)
			{
				node.onChange(path + "." + kind);
				path = path == "" ? node._name : node._name + "/" + path;
			}
		}

		public Neuron add(string xml)
		{
			return add(xml, null);
		}

		public Neuron add(string xml, object param)
		{
			// Null or empty text adds nothing and returns null.
			if (string.IsNullOrEmpty(xml))
				return null;
			return NeuronFactoryStore.create(this, new CreationParameters(Xml.parse(xml), param));
		}

		public Neuron add(Neuron child)
		{
			// Detaching first means a node moves rather than being shared; re-adding a child to
			// its own parent moves it to the end of the list.
			child.kill();
			_children.Add(child);
			child._parent = this;
			return child;
		}

		public void merge(string xml)
		{
			merge(Xml.parse(xml));
		}

		// Merging keeps an existing value unless the element carries a non-empty one, and never renames.
		void merge(XElement element)
		{
			// Reads the value the same way construction does: the value attribute, else the joined
			// text.
			string value = new CreationParameters(element, null).value;
			if (!string.IsNullOrEmpty(value) && value != Text)
				Text = value;
			foreach (XAttribute attribute in element.Attributes())
			{
				string key = attribute.Name.LocalName;
				if (key == "values")
					setValues(attribute.Value);
				else if (key != "name" && key != "value")
					mergeValue(key, attribute.Value);
			}
			// Child elements match existing children by name alone, not by tag: a match is merged
			// into and a miss is built through the factory, and with duplicate names only the
			// first existing child receives the merge.
			foreach (XElement childElement in element.Elements())
			{
				CreationParameters parameters = new CreationParameters(childElement, null);
				Neuron child = tryGetChild(parameters.name);
				if (child == null)
					NeuronFactoryStore.create(this, parameters);
				else
					child.merge(childElement);
			}
		}

		/// <summary>
		/// An empty attribute value never clears an existing child, but it does create a missing
		/// one with empty text.
		/// </summary>
		void mergeValue(string name, string value)
		{
			Neuron child = tryGetChild(name);
			if (child == null)
				new Neuron(this, new CreationParameters("node", name, value));
			else if (value != "" && value != child.Text)
				child.Text = value;
		}

		public Neuron addChild(string name)
		{
			return addChild(name, null);
		}

		public Neuron addChild(string name, string value)
		{
			// Always a plain Neuron; the three-argument overload uses the factory so the type
			// selects the class.
			return new Neuron(this, new CreationParameters("node", name, value));
		}

		public Neuron addChild(string type, string name, string value)
		{
			return NeuronFactoryStore.create(this, new CreationParameters(type, name, value));
		}

		/// <summary>
		/// Only detaches: the node keeps its subtree and can be added again, and a root is left as
		/// it is.
		/// </summary>
		public void kill()
		{
			if (_parent == null)
				return;
			_parent._children.Remove(this);
			_parent = null;
		}

		public string serialize()
		{
			return serialize(SerializationFormatting.Compact);
		}

		public string serialize(SerializationFormatting formatting)
		{
			StringBuilder xml = new StringBuilder();
			write(xml);
			return xml.ToString();
		}

		/// <summary>
		/// Attribute-made children are written back as child elements, so &lt;a b="1"/&gt; comes
		/// out as &lt;a&gt;&lt;node name="b" value="1"/&gt;&lt;/a&gt;; an empty name or null value
		/// is left out, and a childless node self-closes.
		/// </summary>
		void write(StringBuilder xml)
		{
			xml.Append('<').Append(_type);
			if (_name != "")
				writeAttribute(xml, "name", _name);
			if (Text != null)
				writeAttribute(xml, "value", Text);
			if (_values != null)
			{
				List<string> texts = new List<string>();
				foreach (Value value in _values)
					texts.Add(value.getText());
				writeAttribute(xml, "values", string.Join(",", texts));
			}
			if (_children.Count == 0)
			{
				xml.Append("/>");
				return;
			}
			xml.Append('>');
			foreach (Neuron child in _children)
				child.write(xml);
			xml.Append("</").Append(_type).Append('>');
		}

		static void writeAttribute(StringBuilder xml, string name, string value)
		{
			// SecurityElement.Escape turns &, <, >, " and ' into entities, so the value stays
			// valid inside the double-quoted attribute.
			xml.Append(' ').Append(name).Append("=\"").Append(SecurityElement.Escape(value)).Append('"');
		}
	}
}
