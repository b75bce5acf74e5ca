/*
 * Resolves dotted localisation paths against a loaded Neuron tree in which each entry holds one
 * child per language plus optional metadata children such as "description". GetNode returns a new
 * node rooted at a subtree that shares its creator's language, warning, double-text and fontset
 * nodes, so lookups stay relative while settings stay common. Misses and doubled text come back in
 * one reused "__temp" node, so a Neuron returned by one call can be overwritten by the next call
 * on the same node. Setting Language also picks the matching font set.
 */
using System;
using System.Text;

using DeepThought;

/// <summary>
/// Node to house localisation behaviours
/// </summary>
public class LocalisationNode : Neuron, ILocalisationProvider
{
	protected Neuron _currentLanguage;
	protected Neuron _useWarnings;
	protected Neuron _useDoubleText;
	/// <summary>
	/// Parented to this node; its Text is rewritten on every miss or doubled lookup, and
	/// GetMetadata compares against it by reference to detect a miss.
	/// </summary>
	protected Neuron _temporaryResult;
	
	// Specialised data
	protected Neuron _localisation;

	protected Neuron _fontsets;
	protected string _currentFontSet;
	
	public LocalisationNode(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		_temporaryResult = Extensions.CreateNode("__temp", "node", this, string.Empty);
	}
	
	public void InitialiseNode(Neuron currentLanguage_, Neuron useWarnings_, Neuron useDoubleText_, Neuron localisation_, Neuron fontsets_)
	{
		_currentLanguage = currentLanguage_;
		_useWarnings = useWarnings_;
		_useDoubleText = useDoubleText_;
		_localisation = localisation_;
		_fontsets = fontsets_;
	}
	
	#region Publics
	
	/// <summary>
	/// holds the current font set
	/// </summary>
	public string CurrentFontSet 
	{
		get { return _currentFontSet; }
		set { _currentFontSet = value; }
	}
	
	public string Language
	{
		get { return _currentLanguage.Text; }
		set 
		{
			_currentLanguage.Text = value;
			RefreshFontSet();
			
			UnityEngine.Debug.Log("Set language to: "+Language);
			UnityEngine.Debug.Log("Set font-set to: "+_currentFontSet);
		}
	}
	
	
	/// <summary>
	/// The first fontset child, in child order, listing the language as one of its values wins; for
	/// example a child named F holding values A and B is chosen when Language is B, and a language
	/// no child lists leaves "default".
	/// </summary>
	private void RefreshFontSet()
	{		
		_currentFontSet = "default"; // Assume default is latin based
		
		foreach (Neuron fontSet in _fontsets)
		{
			int counter = 0;
			Value value = fontSet.tryGetValue(counter);
			// Values are read by index until tryGetValue returns null.
			while (value != null)
			{
				string stringValue = value.getText();
				if (stringValue == Language)
				{
					_currentFontSet = fontSet.getName();
					return;
				}
					
				counter++;
				value = fontSet.tryGetValue (counter);
			}
		}
	}
	
	public bool UseDoubleText
	{
		get { return _useDoubleText.Boolean; }
		set { _useDoubleText.Boolean = value; }
	}
	
	public bool UseWarnings
	{
		get { return _useWarnings.Boolean; }
		set { _useWarnings.Boolean = value; }
	}
	
	// ILocalisationProvider
	
	public LocalisationNode GetNode(string path)
	{
		if (_localisation == null)
		{
			UnityEngine.Debug.LogWarning("This localisation node has no localisation data");
			return null;
		}
		
		Neuron result = _localisation.tryGetNeuron(path);
		if (result == null)
		{
			UnityEngine.Debug.LogWarning(string.Format ("Could not find localisation path '{0}' relative to {1}",path,_localisation.getPath()));
			return null;
		}
		
		// Instantiate new node
		LocalisationNode locNode = Extensions.CreateNode(result.getName(), "LocalisationNode", null, string.Empty) as LocalisationNode;
		// The settings nodes are shared objects, so setting Language on the child changes it for
		// the parent too, but only the node whose setter ran refreshes its own _currentFontSet
		// string.
		locNode.InitialiseNode(_currentLanguage, _useWarnings, _useDoubleText, result, _fontsets);
		
		return locNode;
	}
	
	public string GetString(string path)
	{
		// With warnings off, a missing entry yields null rather than text.
		return GetStringSubNode(path, UseWarnings, UseDoubleText, Language).Text;
	}
	
	/// <summary>
	/// Returns a string stored at the path, or empty string if path is null or empty
	/// </summary>
	public string GetStringOrEmpty(string path)
	{
		// Warnings are forced off here, so a missing entry still gives null Text, not the
		// bracketed path.
		if (path == null || path == string.Empty)
		{
			return string.Empty;
		}
		
		return GetStringSubNode(path, false, UseDoubleText, Language).Text;
	}
	
	/// <summary>
	/// Returns a string description for the path
	/// </summary>
	public string GetStringDescription(string path)
	{
		// Reads the "description" child, never doubled and never bracketed on a miss.
		return GetStringSubNode(path, false, false, "description").Text;
	}
	
	/// <summary>
	/// Returns a value from some additional localisation related meta-data
	/// </summary>
	public Neuron GetMetadata(string path, string data)
	{
		Neuron result = GetStringSubNode(path, false, false, data);
		// A found entry is returned directly because double text is off, so only a miss yields the
		// scratch node.
		if (result == _temporaryResult)
		{
			// Not found
			return null;
		}
		
		return result;
	}
	
	public string GetFullStringPath(string path)
	{
		return GetSubNodePath(path,Language);
	}
	
	#endregion
	
	#region Privates
	
	private string GetSubNodePath(string path, string subNode)
	{
		// Every dot becomes a slash, so "menu.title" with "EN_UK" gives "menu/title/EN_UK"; keys
		// therefore cannot contain a literal dot.
		return string.Format("{0}/{1}",path.Replace('.', '/'),subNode);
	}
	
	private Neuron GetStringSubNode(string path, bool useWarnings_, bool useDoubleText_, string subNode)
	{
		string pathValue = GetSubNodePath(path, subNode);
		
		Neuron result = _localisation == null ? null : _localisation.tryGetNeuron(pathValue);
		
		// Warn on null result
		if (result == null)
		{			
			if (useWarnings_)
			{
				// With warnings on, the example above returns the text "[menu/title/EN_UK]".
				_temporaryResult.Text = string.Format("[{0}]",pathValue);
			}
			else
			{
				_temporaryResult.Text = null;
			}
		}
		else
		{
			if (useDoubleText_)
			{
				// The doubled text goes into the scratch node, leaving the source entry unchanged.
				_temporaryResult.Text = DoubleUp(result.Text);
			}
			else
			{
				return result;
			}
		}
		
		return _temporaryResult;
	}
	
	/// <summary>
	/// Doubles up characters in strings, currently used for eye-candy.
	/// </summary>
	private string DoubleUp(string s)
	{
		// Problems:
		// - Formatting operators need extra attention
		// - Method does not support unicode
		
		StringBuilder builder = new StringBuilder(s.Length * 2);
		char[] letters = s.ToCharArray();
		
		foreach (char letter in letters)
		{
			// Each UTF-16 char is doubled on its own, so "Hi" becomes "HHii".
			builder.AppendFormat("{0}{1}", letter, letter);
		}
		
		return builder.ToString();
	}
	
	#endregion
}
