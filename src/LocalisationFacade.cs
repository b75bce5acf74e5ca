/*
 * Serves localisation strings once the XML data arrives. The constructor binds the language,
 * warning, double-text and fontset children from its own config and sets the language, then
 * overrides it with config/webLanguage from the DeepThoughtRoot facade while the application is
 * playing. An "xmlLoadComplete" message carrying an "xml" reference makes that tree the lookup
 * data; the facade then registers itself with Facades, sends its optional onLocalisationLoaded
 * synapse and, outside play mode, notifies the static layout. StaticInitialise registers both node
 * types by name and stores that layout.
 */
using UnityEngine;

using DeepThought;

/// <summary>
/// This is the facade that loads and serves strings from localisation XML data file
/// </summary>
public sealed class LocalisationFacade : LocalisationNode
{
	// SynapseItems
	private Synapse _onLocalisationLoaded;
	
	/// <summary>
	/// Shared by every instance; set only through StaticInitialise and used only outside play mode.
	/// </summary>
	private static GUIEd_Layout _layout;
	
	#region LocalisationFacade	
	
	public LocalisationFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Initialise();
	}
	
	private void Initialise()
	{	
		_currentLanguage = getChild("currentLanguage");
		_useWarnings = getChild("useWarnings");
		_useDoubleText = getChild("useDoubleText");
		_onLocalisationLoaded = tryGetChild("onLocalisationLoaded") as Synapse;
		
		// Must be read before Language is set below, because the Language setter walks _fontsets
		// to pick a font set.
		_fontsets = getChild ("fontsets");	
		
		Language = _currentLanguage.Text;	

		if (UnityEngine.Application.isPlaying)
		{
			Language = Facades<DeepThoughtRoot>.Instance.getText("config/webLanguage");
			UnityEngine.Debug.Log("WEBPLAYER: set language to "+Language);
		}
	}
	
	public string LookUp_OUR_LocalisationLanguageCode(string languageString)
	{
		string languageCode;
		switch(languageString)
		{
		case "enGB":
		// The default label shares this case, so every input, known or not, maps to "EN_UK".
		default:
			languageCode = "EN_UK";
			break;
		}
		return languageCode;
	}
	
	#endregion
	
	#region Data-Flow	
	
	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);
		
		string value = messageItem.getName();
		switch (value)
		{
		case "xmlLoadComplete":
			
			Neuron localisation = messageItem.getNeuronRef("xml");
			if (localisation == null)
			{
				Debug.LogWarning("XML loading problem");
			}
			else
			{
				localisationLoadComplete(localisation);
			}
			break;
					
		default:
			break;
		}
	}
	
	#endregion
	
	#region Load-Localisation
	
	private void localisationLoadComplete(Neuron localisation)
	{
		// Save xml data
		_localisation = localisation;
		
		// Rebinds the config children if the language node is unset, so Language and the font set
		// are valid before other code reads them.
		if (_currentLanguage == null)
    	{
    		Initialise();
    	}
		
		if (ApplicationSettings.DO_DEBUG) Debug.Log("Localisation XML loaded: "+_localisation.serialize(Neuron.SerializationFormatting.Compact));
		

		// Register facade
		Facades<LocalisationFacade>.Register(this);
		
		// Inform others that we are ready
		if (_onLocalisationLoaded != null)
		{
			_onLocalisationLoaded.Send();
		}

		
		// The layout only hears about the load in the editor, and only if StaticInitialise was
		// given one.
		if (!UnityEngine.Application.isPlaying && _layout != null)
		{
			_layout.OnLocalisationLoaded();
		}
	}
	
		public static void StaticInitialise(GUIEd_Layout layout = null)
	{				
		NeuronFactoryStore.add<LocalisationFacade>("LocalisationFacade");
		NeuronFactoryStore.add<LocalisationNode>("LocalisationNode");
		_layout = layout;
	}
	
	#endregion
}
