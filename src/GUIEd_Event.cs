/*
 * Turns editor-configured events into an XML sequence string, with each event becoming a numbered
 * node that wraps a synapse element whose message, target and arguments are attributes.
 */
using System.Security;
using System.Text;

[System.Serializable]
public class GUIEd_Event
{
	public string target;
	public string message;
	public GUIEd_EventArg[] arguments;

	public static string GetEventXml(string eventName, GUIEd_Event[] eventList)
	{
		// A null or empty list yields an empty string rather than an empty sequence element.
		if (eventList == null || eventList.Length == 0) return string.Empty;

		StringBuilder str = new StringBuilder ();
		str.AppendFormat("<sequence name=\"{0}\">", eventName);

		int i = 0;
		foreach (GUIEd_Event e in eventList)
		{
			str.AppendFormat("<node name=\"{2}\"><synapse name=\"{0}\" target=\"{1}\"", SecurityElement.Escape(e.message), SecurityElement.Escape(e.target), i++);
			
			foreach (GUIEd_EventArg arg in e.arguments)
			{
				// An argument is written only when both key and value are non-empty; any other
				// argument is dropped without notice.
				if (arg.key != null && arg.key != string.Empty && arg.value != null && arg.value != string.Empty)
				{
					str.AppendFormat(" {0}=\"{1}\"", arg.key, SecurityElement.Escape(arg.value));
				}
			}
			str.Append("/></node>");
		}

		str.Append("</sequence>");
		return str.ToString ();
	}
}

[System.Serializable]
public class GUIEd_EventArg
{
	public string key;
	public string value;
}
