/*
 * Loads XML text, either bundled as a resource or fetched over a URL, and adds it as nodes under a
 * parent. With "nodesAsNames" it first rewrites the element tags. After adding, it sends
 * "xmlLoadComplete" to that parent, runs an optional "postLoad" step, then initialises any loader
 * children of its own. When a load runs depends on "create": "self" loads at construction, "init"
 * on the initialise message, and anything else only when Initialise is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using DeepThought;
using Mono.Xml;
using UnityEngine;

public class XMLLoader : Neuron
{
	public XMLLoader(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		// Loaders nested directly under another loader wait for that loader's LoadChildren to
		// start them after its own load.
		if (getParent() is XMLLoader)
		{
			return;
		}
		
		if (Create == "self")
			Initialise();
	}
	
	/// <summary>
	/// Outside the web player the data path gets a file URL prefix, so local files go through the
	/// same URL loader.
	/// </summary>
	static string PREPEND_FILE_PATH	=	Application.isWebPlayer ? string.Empty : "file:///";
	static string FULL_DATA_PATH	=	PREPEND_FILE_PATH + Application.dataPath;
	
	public string Create
	{
		get
		{
			Neuron create = tryGetChild("create");
			if (create == null)
				return string.Empty;
			return create.Text;
		}
	}
	
	public bool NodesAsNames
	{
		get
		{
			Neuron nodesAsNames = tryGetChild("nodesAsNames");
			if (nodesAsNames == null)
				return false;
			return nodesAsNames.Boolean;
		}
	}
	
	public bool Cheap
	{
		get
		{
			Neuron cheap = tryGetChild("cheap");
			if (cheap == null)
				return false;
			return cheap.Boolean;
		}
	}
	
	public Neuron Parent
	{
		get
		{
			Neuron parent = tryGetChild("parent");
			if (parent == null)
				return getParent();
			return parent.NeuronRef;
		}
	}
	
	/// <summary>
	/// Priority order: the "weboverride" reference value, then a web boot parameter, and last this
	/// node's own reference value.
	/// </summary>
	private string Location
	{
		get
		{
			string location = string.Empty;
			Neuron webOverride = tryGetChild("weboverride");
			if (webOverride != null)
			{
				webOverride.GetRefValue(out location);
				Debug.Log("XML overridden for web version: " + location);
				return location;
			}
			
			Neuron bootParamOverride = tryGetChild("bootParamOverride");
			if (bootParamOverride != null)
			{
				Debug.Log("Looking for boot param " + bootParamOverride.Text);
				location = GetBootParam(bootParamOverride.Text);
				if (location != null)
				{
					return location;
				}
				else
					Debug.LogWarning("Boot param not found, using default");
			}
			
			this.GetRefValue(out location);
			return location;
		}
	}
	
	/// <summary>
	/// Reads the query part after the first '?' of the player's source address. For example,
	/// "game.unity3d?level=a.xml&amp;x=1" with value "level" gives "a.xml", then passed through
	/// ValidateURL. Outside the web player this returns null.
	/// </summary>
	public string GetBootParam(string value)
	{
		if (!Application.isWebPlayer)
			return null;
		
		string[] answers = Application.srcValue.Split(new char[] {'?'});
		if (answers.Length > 1)
		{
			answers = answers[1].Split(new char[] {'&'});
			foreach (string answer in answers)
			{
				string[] parameters = answer.Split(new char[] {'='});
				if (parameters[0] == value && parameters.Length > 1)
				{
					Debug.Log("Found boot param '" + value + "': " + parameters[1]);
					return ValidateURL(parameters[1]);
				}
			}
		}
		return null;
	}
	
	public static string ValidateURL(string url)
	{
		url = WWW.UnEscapeURL(url); // Since Unity removes %20s but replaces with actual spaces, which break
		// Any location not starting with "http" is treated as relative and placed under the data
		// path, with "%20" turned back into spaces.
		if (!url.StartsWith("http"))
			return string.Format("{0}/{1}", FULL_DATA_PATH.Replace("%20", " "), url);
		return url;
	}
	
	public override void onMessage (Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);
		
		string message = messageItem.getName();
		switch (message)
		{
		case INITIALISE_STRING:
			if (Create == "init")
				Initialise();
			break;
		}
	}
	
	public void Initialise()
	{
		LoadUnder(this.Parent);
	}
	
	public void LoadUnder(Neuron neuron)
	{
		string xmlLocation = Location;
		// Only these three prefixes go through WWW; every other string is used as a Resources
		// path.
		if (xmlLocation.StartsWith("http://") || xmlLocation.StartsWith("https://") || xmlLocation.StartsWith("file:///"))
		{
			LoadXMLURLUnder(xmlLocation, neuron);
		}
		else
		{
			LoadXMLResourceUnder(xmlLocation, neuron);
		}
	}
	
	GameObject _tempEditorLoaderObject;
	
	private void LoadXMLURLUnder(string xmlLocation, Neuron neuron)
	{
		// In play mode the root's loader behaviour fetches asynchronously. In the editor a hidden
		// temporary object does a blocking fetch, and OnLoadComplete destroys it.
		if (Application.isPlaying)
		{
			Facades<DeepThoughtRoot>.Instance.DeepThought.XMLLoader.LoadXML(xmlLocation, neuron, OnLoadComplete);
		}
		else
		{
			_tempEditorLoaderObject = new GameObject("_tempEditorLoaderObject");
			_tempEditorLoaderObject.hideFlags = HideFlags.HideInHierarchy;
			XMLLoaderBehaviour loader = _tempEditorLoaderObject.AddComponent<XMLLoaderBehaviour>();
			loader.LoadXML(xmlLocation, neuron, OnLoadComplete);
		}
	}
	
	void OnLoadComplete(Neuron parameter, string xml)
	{
		if (!Application.isPlaying)
		{
			if (_tempEditorLoaderObject != null)
				GameObject.DestroyImmediate(_tempEditorLoaderObject);
		}
		
		// Cheap mode is a static flag, so it is set only around this one add and then reset to
		// false, even when the add throws.
		Neuron.cheapMode = Cheap;
		Neuron child;
		try
		{
			child = parameter.add(Preprocess(xml), null);
		}
		finally
		{
			Neuron.cheapMode = false;
		}
		HandleLoadComplete(parameter, child);
		LoadChildren();
	}
	
	private void LoadXMLResourceUnder(string xmlLocation, Neuron neuron)
	{
		TextAsset asset = Resources.Load(xmlLocation,typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("Could not find XML asset " + xmlLocation);
			return;
		}
		
		OnLoadComplete(neuron, asset.text);
	}
	
	Synapse _onPostLoad;
	
	/// <summary>
	/// The "xml" value on the message points at the newly added node. The postLoad synapse is
	/// looked up once and cached.
	/// </summary>
	protected virtual void HandleLoadComplete(Neuron parent, Neuron child)
	{
		// Send message that the LoadXML is complete and pass the parameter with it
		Neuron message = Extensions.CreateMessage("xmlLoadComplete", null);
		message.setValue("xml", child);
		parent.message(message);
		
		if (_onPostLoad == null)
			_onPostLoad = tryGetChild("postLoad") as Synapse;
		if (_onPostLoad != null)
		{
			_onPostLoad.Send();
		}
	}
	
	public static string PreprocessXML(string xml)
	{
		SecurityParser parser = new SecurityParser();
		parser.LoadXml(xml);
		SecurityElement node = PreprocessElement(parser.ToXml());
		
		return node.ToString();
	}
	
	string Preprocess(string xml)
	{
		if (NodesAsNames)
		{
			return PreprocessXML(xml);
		}
		else
		{
			return xml;
		}
	}
	
	/// <summary>
	/// Each element's tag becomes its "name" attribute, and its "type" attribute, or "node",
	/// becomes the new tag. Its text becomes "value" unless a value attribute exists. For example,
	/// &lt;speed type="float"&gt;3&lt;/speed&gt; becomes &lt;float name="speed" value="3"/&gt;.
	/// Children are converted recursively.
	/// </summary>
	static SecurityElement PreprocessElement(SecurityElement parent)
	{
		string type = "node";
		if (parent.Attributes != null && parent.Attributes.Count > 0)
			foreach (DictionaryEntry entry in parent.Attributes)
				if (entry.Key as string == "type")
				{
					type = entry.Value as string;
					break;
				}
		
		SecurityElement node = new SecurityElement(type);
		node.AddAttribute("name", parent.Tag);
		bool ignoreValues = false;
		
		if (parent.Attributes != null && parent.Attributes.Count > 0)
		{
			foreach (DictionaryEntry entry in parent.Attributes)
			{
				switch (entry.Key as string)
				{
				case "type":
					break;
				case "value":
					node.AddAttribute(entry.Key as string, entry.Value as string);
					ignoreValues = true;
					break;
				default:
					node.AddAttribute(entry.Key as string, entry.Value as string);
					break;
				}
			}
		}
		
		if (parent.Text != string.Empty && parent.Text != null && !ignoreValues)
		{
			node.AddAttribute("value", parent.Text);
		}
		
		if (parent.Children != null && parent.Children.Count > 0)
		{
			foreach (SecurityElement e in parent.Children)
			{
				node.AddChild(PreprocessElement(e));
			}
		}
		
		return node;
	}
	
	/// <summary>
	/// Runs after this loader's XML has been added, so nested loaders load in order after their
	/// parent.
	/// </summary>
	void LoadChildren()
	{
		List<Neuron> xmlLoaders = new List<Neuron>();
		this.getChildren(xmlLoaders);
		foreach (Neuron loader in xmlLoaders)
		{
			if (loader is XMLLoader)
				((XMLLoader)loader).Initialise();
		}
	}
}

public delegate void OnXMLLoadComplete(Neuron parameter, string xml);

[ExecuteInEditMode]
public class XMLLoaderBehaviour : MonoBehaviour
{
	/// <summary>
	/// Returns silently on a null or empty location or a null callback. In edit mode it busy-waits
	/// up to 45 seconds, since coroutines do not run there.
	/// </summary>
	public void LoadXML(string location, Neuron parameter, OnXMLLoadComplete callback)
	{
		if (location != null && location != string.Empty && callback != null)
		{
			if (Application.isPlaying)
			{
				StartCoroutine(LoadXMLCoroutine(location, parameter, callback));
			}
			else
			{
				WWW www = new WWW(location);
				
				DateTime startTime = DateTime.Now;
				while (!www.isDone)
				{
					DateTime now = DateTime.Now;
					if ((now - startTime).TotalSeconds > 45.0d)
					{
						Debug.LogError("Editor: XML Load Timeout!");
						return;
					}
				}
				
				callback(parameter, www.text);
			}
		}
	}
	
	/// <summary>
	/// Yielding the WWW suspends the coroutine until the download finishes.
	/// </summary>
	IEnumerator LoadXMLCoroutine(string location, Neuron parameter, OnXMLLoadComplete callback)
	{
		var xmlRequest = new WWW(location);
		yield return xmlRequest;
		callback(parameter, xmlRequest.text);
	}
}
