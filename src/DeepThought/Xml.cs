/*
 * Parses XML text into an XElement without comments or whitespace, sharing one NameTable across
 * parses so repeated names are stored once; Release drops it until the next parse.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace DeepThought
{
	public static class Xml
	{
		static NameTable _names;

		internal static XElement parse(string xml)
		{
			if (_names == null)
				_names = new NameTable();
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.NameTable = _names;
			settings.IgnoreComments = true;
			settings.IgnoreWhitespace = true;
			using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
				return XElement.Load(reader);
		}

		public static void Release()
		{
			_names = null;
		}
	}
}
