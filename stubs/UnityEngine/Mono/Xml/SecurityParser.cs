// Stand-in for Mono.Xml.SecurityParser (the small XML parser shipped with the engine's class library): XML text to a SecurityElement tree.
using System.Security;
using System.Text;
using System.Xml;

namespace Mono.Xml
{
	public class SecurityParser
	{
		SecurityElement root;

		public void LoadXml(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			root = Convert(doc.DocumentElement);
		}

		public SecurityElement ToXml()
		{
			return root;
		}

		static SecurityElement Convert(XmlElement e)
		{
			SecurityElement s = new SecurityElement(e.Name);
			StringBuilder text = new StringBuilder();
			foreach (XmlAttribute a in e.Attributes)
			{
				s.AddAttribute(a.Name, SecurityElement.Escape(a.Value));
			}
			foreach (XmlNode n in e.ChildNodes)
			{
				if (n is XmlElement)
				{
					s.AddChild(Convert((XmlElement)n));
				}
				else if (n is XmlText || n is XmlCDataSection)
				{
					text.Append(n.Value);
				}
			}
			if (text.Length > 0)
			{
				// Text stays escaped like the attributes: .NET's Text getter unescapes once, so it is escaped twice here.
				s.Text = SecurityElement.Escape(SecurityElement.Escape(text.ToString()));
			}
			return s;
		}
	}
}
