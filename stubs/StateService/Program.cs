// Stands in for the game's state service: answers gettoken, isuserloggedin, getstate and savestate (form POST
// fields method/game/key/token/username/stage/difficulty/data) with <root><status>OK</status>…</root>, keeping
// each user's state in memory. Sign-in happens on the hosting page, not in the game: the methods signin (field
// username) and signout stand for that page and set who the session belongs to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Linq;

static class Program
{
	static string sessionUser = "";
	static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
	static readonly Dictionary<string, string> states = new Dictionary<string, string>();

	static int Main(string[] args)
	{
		int port = 8642;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--port")
				port = int.Parse(args[i + 1]);
		}
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("State service stand-in (stands in for the game's state service) on http://127.0.0.1:" + port + "/");
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			byte[] reply = Encoding.UTF8.GetBytes(Answer(HttpUtility.ParseQueryString(body)));
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.OutputStream.Write(reply, 0, reply.Length);
			context.Response.Close();
		}
	}

	static string Answer(System.Collections.Specialized.NameValueCollection form)
	{
		string method = form["method"] ?? "";
		string user = form["username"] ?? "";
		Console.WriteLine("[state service] " + method + " " + user);
		XElement root = new XElement("root", new XElement("status", "OK"));
		switch (method)
		{
			case "signin":
				sessionUser = user;
				break;
			case "signout":
				sessionUser = "";
				break;
			case "gettoken":
				string token = "";
				if (sessionUser != "")
				{
					token = Guid.NewGuid().ToString("N");
					tokens[token] = sessionUser;
				}
				root.Add(new XElement("token", token), new XElement("username", sessionUser));
				break;
			case "isuserloggedin":
				if (sessionUser == "")
					return Fail(root, "Not signed in");
				break;
			case "getstate":
			case "savestate":
				string owner;
				if (!tokens.TryGetValue(form["token"] ?? "", out owner) || owner != user || owner != sessionUser)
					return Fail(root, "Invalid token");
				string key = user + "/" + form["stage"] + "/" + form["difficulty"];
				if (method == "savestate")
					states[key] = form["data"] ?? "";
				else
					root.Add(new XElement("data", states.TryGetValue(key, out string data) ? data : ""));
				break;
			default:
				return Fail(root, "Unknown method '" + method + "'");
		}
		return "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + root.ToString(SaveOptions.DisableFormatting);
	}

	static string Fail(XElement root, string error)
	{
		root.Element("status").Value = "FAIL";
		root.Add(new XElement("error", error));
		return "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + root.ToString(SaveOptions.DisableFormatting);
	}
}
