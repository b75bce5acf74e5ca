/*
 * Helpers for making nodes: a bare parentless message, optionally with a propagate child; a node
 * built through the factory; child lookups that add a default when the child is missing; and XML
 * indenting that returns the text unchanged if it cannot be parsed.
 */
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace DeepThought
{
	public static class Extensions
	{
		public static Neuron CreateMessage(string name)
		{
			return new Neuron(null, new CreationParameters("node", name, null));
		}

		public static Neuron CreateMessage(string name, string propagate)
		{
			Neuron message = CreateMessage(name);
			if (propagate != null)
				message.addChild("propagate", propagate);
			return message;
		}

		public static Neuron CreateNode(string name, string type, Neuron parent, string value)
		{
			// An empty value is passed as null, so the node is made with no value rather than
			// empty text.
			return NeuronFactoryStore.create(parent, new CreationParameters(type, name, value == "" ? null : value));
		}

		public static Neuron VerifyProperty(this Neuron node, string name)
		{
			return node.getChild(name, true);
		}

		public static Neuron VerifyProperty(this Neuron node, string name, float defaultValue)
		{
			// An existing child keeps its own value; a missing one gets the default as
			// invariant-culture text, so 0.5f is stored as "0.5" even where the locale uses a
			// comma.
			return node.tryGetChild(name) ?? node.addChild(name, defaultValue.ToString(CultureInfo.InvariantCulture));
		}

		public static Neuron VerifyProperty(this Neuron node, string name, bool defaultValue)
		{
			return node.tryGetChild(name) ?? node.addChild(name, defaultValue ? "true" : "false");
		}

		public static string PrintFormatXML(this string xml)
		{
			try
			{
				return XElement.Parse(xml).ToString();
			}
			catch (XmlException)
			{
				return xml;
			}
		}
	}
}
