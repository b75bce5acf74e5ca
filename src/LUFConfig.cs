using DeepThought;

/// <summary>
/// Loads an xml config file to load the web service file configuration
/// </summary>
public class LUFConfig: Neuron
{
		public string Xml_Header = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>";
		public string Xml_RootName = "root";
		
		public LUFConfig(Neuron parent, CreationParameters parameters): base(parent, parameters)
	{
		Neuron xmlHeader = tryGetChild("xmlHeader");
		if (xmlHeader != null)
		{
			Xml_Header = xmlHeader.Text;
		}
		
		Neuron xmlRootName = tryGetChild("xmlRootName");
		if (xmlRootName != null)
		{
			Xml_RootName = xmlRootName.Text;
		}
	}

	/// <summary>
	/// Sets the url for this config node from the values in the overall endpoint config file
	/// </summary>
	public void InitEndpoint(Neuron endpointConfig)
	{
		string myPath = url;
		UnityEngine.Debug.Log("Looking up "+myPath);
		Neuron endpointNode = endpointConfig.tryGetNeuron(myPath);
		url = UnityEngine.WWW.UnEscapeURL(endpointNode.Text);
		UnityEngine.Debug.Log("Found : "+url);
	}

	/// <summary>
	/// Gets or sets the URL.
	/// </summary>
	/// <value>
	/// The URL.
	/// </value>
	public string url
	{
		get { return getChild("url", true).Text; }
		set { getChild("url", true).Text = value; }
	}

	/// <summary>
	/// Gets or sets the key.
	/// </summary>
	/// <value>
	/// The key.
	/// </value>
	public string key
	{
		get { return getChild("key", true).Text; }
		set { getChild("key", true).Text = value; }
	}

	/// <summary>
	/// Gets or sets the encryption [none, 3des].
	/// </summary>
	/// <value>
	/// The encryption.
	/// </value>
	public string encryption
	{
		get { return getChild("encryption").Text; }
		set { setValue("encryption",value); }
	}

	/// <summary>
	/// Gets or sets the game identifier.
	/// </summary>
	/// <value>
	/// The game identifier.
	/// </value>
	public string iv_ID
	{
		get { return getChild("iv_ID", true).Text; }
		set { getChild("iv_ID", true).Text = value; }
	}

	/// <summary>
	/// Gets the call.
	/// </summary>
	/// <value>
	/// The call.
	/// </value>
	public string call
	{
		get { return getChild("call").Text; }
	}
}
