/*
 * Persists each child of the "targets" node as compact XML in PlayerPrefs, one key per section,
 * and reads those strings back onto the live nodes. Saving serializes a target and stores it under
 * a key prefixed with the title key. Loading parses the stored string, unwraps it if needed, and
 * copies values onto the target tree by matching child names. Server exchange goes through the
 * same store: SerializeForServer joins the stored sections into one wrapper, and
 * LoadFromServerData writes the server sections to the store before running LoadAll.
 * TITLE_SAVE_KEY must be set before any store access.
 */
using UnityEngine;
using System.Text;
using DeepThought;

/// <summary>
/// Does not sit in the heirarchy. Just has to implement all required functions
/// </summary>
public class SaveDataFacade : Neuron
{
	public enum PlayerPrefsSaveMode { SavingOne, SavingMany };


	/// <summary>
	/// Prefix for every PlayerPrefs key this class writes. While it is null, every read, write and
	/// clear logs an error and does nothing.
	/// </summary>
	public static string TITLE_SAVE_KEY = null;

	public const string SAVE_DATA_FACADE_LOADALL_COMPLETE = "LOADALL_COMPLETE";
	public const string SAVE_STATE_SUCCESS = "SAVE_STATE_SUCCESS";
	public const string SAVE_STATE_FAIL = "SAVE_STATE_FAIL";
	public const string LOAD_STATE_SUCCESS = "LOAD_STATE_SUCCESS";
	public const string LOAD_STATE_FAIL = "LOAD_STATE_FAIL";

	// We do not upload to one key (eg "save") any longer.
	// We upload each part separately to be more easily compatible with Game Progress.
	// i.e. unlockedthemes, setting, etc.

	// Init hardcoded single LOCAL key as there is no authentication before this point
	public const string LOCAL_KEY = "local";

	/// <summary>
	/// Each child's name is its section name, and its NeuronRef is the live node that is saved and
	/// loaded.
	/// </summary>
	private Neuron _targets = null;
	private Neuron _loadAllCallback = null;

	private Neuron _savemessage = null;
    private Neuron _loadMessage = null;

	/// <summary>
	/// Set by InitialiseCallbackMessage, so the callback lookup and message creation happen only
	/// once, on the first LoadAll.
	/// </summary>
	private bool _hasSetCallback = false;

    public Neuron loadAllCallback
    {
        get { return _loadAllCallback; }
    }

	// DeepThought version of Awake
	public SaveDataFacade (Neuron parent, CreationParameters parameters)
        : base(parent, parameters)
	{
		_targets = getChild("targets");

        if (Debug.isDebugBuild) Debug.Log("Save Data Facade Initialised");

        Facades<SaveDataFacade>.Register (this);
	}

	public static void StaticInitialise ()
	{
		// Registers both types under these names in NeuronFactoryStore.
		NeuronFactoryStore.add<SaveDataFacade> ("SaveDataFacade");
		NeuronFactoryStore.add<StatNeuron> ("stat");
	}

	//
	// INIT
	// 

	private void InitialiseCallbackMessage ()
	{
		_loadAllCallback = GetCallback ("loadAllCallback");

		_loadMessage = Extensions.CreateMessage (SAVE_DATA_FACADE_LOADALL_COMPLETE);
		_loadMessage.addChild ("status", LOAD_STATE_SUCCESS);

        _hasSetCallback = true;
	}

	private Neuron GetCallback (string name)
	{
		Neuron n = tryGetChild (name);
		// Returns the referenced node rather than the child itself, or null when no child of that
		// name exists.
		return n != null ? n.NeuronRef : null;
	}

    private Neuron GetTargetNode(string name)
    {
		Neuron n = _targets.tryGetChild(name);
        if (n == null)
        {
        	if (Debug.isDebugBuild) Debug.LogWarning("No such save node '" + name + "'");
            return null;
        }
        return n.NeuronRef;
    }

	//
	//  HELPERS
	//

	private static Neuron XMLToNeuron (string xml)
	{
		// cheapMode is switched on only around the generate call and reset afterwards.
		DeepThought.Neuron.cheapMode = true;
		Neuron n = Neuron.generate(xml);
		DeepThought.Neuron.cheapMode = false;
		return n;
	}

	private static string NeuronToXML (Neuron node)
	{
		return node.serialize(Neuron.SerializationFormatting.Compact);
	}

    private void OverwriteTargetWithData(Neuron target, Neuron data)
    {
		// This check also ends recursion where the target has a child that data lacks. In that
		// case tryGetChild returns null, so the branch is skipped with a warning.
		if (target == null || data == null)
		{
			Debug.LogWarning("OverwriteTargetWithData: target=" + (target==null?"null":target.getPath()) + ", data=[" + data + "]");
			return;
		}

		// Stop writing onto itself
		if (data == target)
			return;

		// Overridable nodes receive the whole data node and handle it themselves. All other nodes
		// only get the value copied, so the target object and any references to it stay in place.
		if (target is IOverridable)
		{
			(target as IOverridable).Override (data);
		}
		else
		{
			// Do not replace neuron, just set value
			target.getValue(true).copy(data.getValue(true));
		}

		// Recurse data
		foreach(Neuron n in target)
			// Match names exactly. Do not loop through data children in case they're out of order
			OverwriteTargetWithData (n, data.tryGetChild(n.getName()));
    }

	private Neuron CheckForOldDataFormat (string section, Neuron data)
	{
		// Accepts either a node already named after the section or a wrapper, normally "root",
		// holding a child of that name. Example: for section "settings", a "root" node with a
		// "settings" child returns that child; a wrapper without one yields null.
		if (data.getName() != section)
		{
			if (data.getName() != "root")
				Debug.LogWarning("This save data is not in the old 'root' wrapped format. Looking for data in children anyway");

			data = data.tryGetChild(section); // Is it in the children?
			if (data == null || data.getName() != section)
			{
				Debug.LogError ("The save data format is unexpected, cannot load it.");
				return null;
			}
		}
		return data;
	}

	//
	// SAVE FUNCTIONS
	//

	public void SaveAll ()
	{
        // SavingMany skips the flush after each key, so the single PlayerPrefs.Save below commits
        // every section at once.
        foreach (Neuron target in _targets)
			Save(target, PlayerPrefsSaveMode.SavingMany);

        // This saves it all to local storage
		// Done every iteration if saving in PlayerPrefsSaveMode.SavingOne mode
        PlayerPrefs.Save();
	}

	// Only used when custom saving from outside
	public void Save (string section, PlayerPrefsSaveMode mode = PlayerPrefsSaveMode.SavingOne)
	{
		Neuron target = GetTargetNode (section);
		if (target != null)
		{
			SaveNodeToLocalStore(section, target, mode);
		}
	}

	// Save just one of the targets
	private void Save(Neuron node, PlayerPrefsSaveMode mode = PlayerPrefsSaveMode.SavingOne)
	{
		SaveNodeToLocalStore (node.getName(), node.NeuronRef, mode);
	}

    private void SaveNodeToLocalStore(string section, Neuron target, PlayerPrefsSaveMode mode = PlayerPrefsSaveMode.SavingOne)
    {
		if (target == null)
		{
			Debug.LogWarning("Cannot save " + section + " as target is NULL");
			return;
		}

		// LOCAL_KEY is passed as section and the section name as node, giving the key
		// TITLE_SAVE_KEY_section_local, for example "mygame_settings_local".
		SetLocalSaveData (LOCAL_KEY, section, NeuronToXML(target), mode);
    }

	// Generate a complete XML + header/footer so server doesn't need to concatenate the parts
	public string SerializeForServer ()
	{
		StringBuilder sb = new StringBuilder ();

		// Each stored section is the serialized target named after its section. The result
		// therefore has one child per section, which is the shape LoadServerDataIntoLocal looks up
		// by name.
		sb.AppendFormat("<node name=\"{0}\">", TITLE_SAVE_KEY);

		// This is as a child of 'local' but with its 'local' wrapper stripped away, as these requests are for pure server messages
		foreach (Neuron target in _targets)
		{
			string section = target.getName();

			string localData = SaveDataFacade.GetLocalSaveData(SaveDataFacade.LOCAL_KEY, section);
			// Null means the title key is unset, and empty means the section was never saved. In
			// either case the section is left out instead of being sent empty.
			if (localData == null || localData == string.Empty)
			{
				Debug.LogWarning("No data found for " + section);
				continue;
			}

			sb.Append(localData);
		}

		sb.Append ("</node>");

		string output = sb.ToString ();

		Debug.Log ("SerializeForServer: savedata=[" + output.PrintFormatXML() + "]");

		return output;
	}

	//
	// LOAD FUNCTIONS
	//

	public void LoadAll ()
	{
        if (!_hasSetCallback)
        	InitialiseCallbackMessage ();

        foreach (Neuron target in _targets)
        {
            LoadLocalStoreIntoGame(target.getName(), target.NeuronRef);
        }
            
        if (_loadAllCallback != null)
        {
            // The status is reset on each call because the same message object is reused.
            _loadMessage.getChild("status").Text = LOAD_STATE_SUCCESS;
            _loadAllCallback.message(_loadMessage);
        }
        else
        {
			Debug.LogWarning ("Post-Load All Callback Not Set");
		}
	}

    // Load just one of the targets, non-async
    private void LoadLocalStoreIntoGame(string section, Neuron target)
    {
		string localData = SaveDataFacade.GetLocalSaveData(SaveDataFacade.LOCAL_KEY, section);
		if (localData == null || localData == string.Empty)
		{
			Debug.LogWarning ("No save data found for section");
			return;
		}

		Neuron root = XMLToNeuron (localData);

		// Any one of these can override the data to be as their needs
		Neuron data = CheckForOldDataFormat (section, root);
		// Loading still continues with null data; OverwriteTargetWithData then logs a warning and
		// leaves the target unchanged.
		if (data == null)
			Debug.LogError ("Cannot load pre-existing save data for " + section);

        OverwriteTargetWithData(target, data);
    }

	// returns the server data, with a debug warning if it is missing
	public static Neuron ValidateServerData (Neuron server_data)
	{
		if (server_data == null)
		{
			Debug.LogWarning ("Could not create server data from XML");
			return null;
		}
		return server_data;
	}

	// Overwrite local store first, then load as per regular LoadAll
	public void LoadFromServerData (Neuron server_data)
	{
		server_data = ValidateServerData (server_data);
		if (server_data == null)
		{
			Debug.Log ("LoadFromServerXML: no data");
			return;
		}

		// This must run first, because LoadAll reads only from the local store and the server
		// sections have to be there before it starts.
		LoadServerDataIntoLocal (server_data); // overwrite entire save with server data
		LoadAll ();
	}

	// Load server XML into local install, making sure it is organised in child nodes (not like from native web site)
	private void LoadServerDataIntoLocal (Neuron server_data)
	{
		foreach(Neuron target in _targets)
		{
			Neuron locationtobind = target.NeuronRef;
			string section = target.getName();

			// A section missing from the server data keeps its current local save.
			Neuron server_data_node = server_data.tryGetChild(section);
			if (server_data_node == null)
			{
				Debug.LogWarning ("Could not find (" + section + ") in server data");
				continue;
			}

			Debug.Log ("Saving server version of '" + section + "' to local save");
			// SavingOne flushes PlayerPrefs after each section is written.
			SaveNodeToLocalStore(section, server_data_node, SaveDataFacade.PlayerPrefsSaveMode.SavingOne);
		}
	}

	// Generates then compares the full XML + header/footer for an easy comparison
	public bool ServerDataMatchesLocalSave (Neuron server_data)
	{
		// Compares the locally built string with the server node's serialization as whole strings,
		// so any difference in the text makes the result false.
		bool result = SerializeForServer () == server_data.serialize();
		Debug.Log ("ServerDataMatchesLocalSave: " + result);
		return result;
	}

	//
	// LOCAL DICTIONARY
	//

	public static string GetLocalSaveData (string section, string node)
	{
		if (TITLE_SAVE_KEY == null)
		{
			Debug.LogError("Application TITLE_SAVE_KEY not set!");
			return null;
		}

		string key = GetLocalKey (section, node);

		if (PlayerPrefs.HasKey (key))
		{
			return PlayerPrefs.GetString (key);
		}
		// Returns empty, not null, for a missing key; null only signals an unset TITLE_SAVE_KEY.
		return string.Empty;
	}

	public static void SetLocalSaveData (string section, string node, string data, PlayerPrefsSaveMode mode = PlayerPrefsSaveMode.SavingOne)
	{
		if (TITLE_SAVE_KEY == null)
		{
			Debug.LogError("Application TITLE_SAVE_KEY not set!");
			return;
		}

		string key = GetLocalKey(section, node);
		if (Debug.isDebugBuild) Debug.Log("Saving locally to '" + key + "' : " + data);

		// Registers the key in the list used for clearing saves. In SavingOne mode that list is
		// committed by the same Save call below.
		UpdateTitleSaveKeys_Add(key);

		PlayerPrefs.SetString (key, data);

		// Done every iteration if saving in PlayerPrefsSaveMode.SavingOne mode
		if (mode == PlayerPrefsSaveMode.SavingOne)
			PlayerPrefs.Save();
	}

    private static string GetKey(string section, string node)
    {
		// Node comes first, so GetKey("local", "settings") gives "settings_local".
		return node + "_" + section;
    }

	private static string GetLocalKey (string section, string node)
	{
		return TITLE_SAVE_KEY + "_" + GetKey (section, node);
	}

	private static void UpdateTitleSaveKeys_Add (string titlekey)
	{
		string[] keys = GetTitleSaveKeys ();
		// The keys are kept as one ";"-separated string, and a key already in the list returns
		// without writing. Example: with list "a;b", adding "c" stores "a;b;c".
		string newkeylist = titlekey; // Initialise as single if does not exist

		if (keys != null)
		{
			foreach(string key in keys)
			{
				if (key == titlekey)
					return;
			}

			newkeylist = string.Join (";", keys) + ";" + titlekey;
		}

		PlayerPrefs.SetString (GetTitleSaveKeysKey (), newkeylist);
	}

	private static void UpdateTitleSaveKeys_Remove (string titlekey)
	{
		string[] keys = GetTitleSaveKeys ();

		if (keys != null)
		{
			string newkeylist = string.Empty;

			foreach(string key in keys)
			{
				// Rebuilds the list without any occurrence of titlekey.
				if (key != titlekey)
					newkeylist += (newkeylist == string.Empty ? string.Empty : ";") + key;
			}

			// Update PlayerPrefs and with new data
   			PlayerPrefs.SetString (GetTitleSaveKeysKey (), newkeylist);
		}
	}

	// Store a list of the save keys made for this app, allowing us to clear the save easily
	private static string GetTitleSaveKeysKey ()
	{
		if (TITLE_SAVE_KEY == null)
		{
			Debug.LogError("Application TITLE_SAVE_KEY not set!");
			return string.Empty;
		}

		// For title "mygame", the list is stored under "mygame_keys".
		return TITLE_SAVE_KEY + "_keys";
	}

	public static string[] GetTitleSaveKeys ()
	{
		string key = GetTitleSaveKeysKey ();
		// An empty key means TITLE_SAVE_KEY is unset.
		if (key == string.Empty)
			return null;

		string keylist = string.Empty;
		if (PlayerPrefs.HasKey (key))
		{
			keylist = PlayerPrefs.GetString(key);
		}

		// A missing or empty list returns null, not an empty array.
		if (keylist != string.Empty)
			return keylist.Split (';');

		return null;
	}

	public static void ClearLocalSaveData (string section, string node)
	{
		if (TITLE_SAVE_KEY == null)
		{
			Debug.LogError("Application TITLE_SAVE_KEY not set!");
			return;
		}

		ClearLocalSaveData(GetLocalKey(section, node));
	}

	public static void ClearLocalSaveData (string playerPrefsKey)
	{
		// The key list is only changed when the key was actually present.
		if (PlayerPrefs.HasKey (playerPrefsKey))
		{
			PlayerPrefs.DeleteKey (playerPrefsKey);
			UpdateTitleSaveKeys_Remove (playerPrefsKey);
		}
	}

}
