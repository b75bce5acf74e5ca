/*
 * Carries what a new node is built from: a type, a name and a value, given directly or read from
 * an XML element, plus a caller object that is passed on to every node built below it.
 */
using System.Xml.Linq;

namespace DeepThought
{
	public class CreationParameters
	{
		public object param;
		internal string type;
		internal string name;
		internal string value;
		internal XElement element;

		public CreationParameters(string type, string name, string value)
		{
			this.type = type ?? "node";
			this.name = name ?? "";
			this.value = value;
		}

		internal CreationParameters(XElement element, object param)
		{
			type = element.Name.LocalName;
			name = (string)element.Attribute("name") ?? "";
			value = (string)element.Attribute("value");
			// Without a value attribute, the element's direct text nodes are joined; if there are
			// none, value stays null and the node gets no value.
			if (value == null)
			{
				foreach (XNode node in element.Nodes())
				{
					if (node is XText)
						value += ((XText)node).Value;
				}
			}
			this.element = element;
			this.param = param;
		}
	}
}
