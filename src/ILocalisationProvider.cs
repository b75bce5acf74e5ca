/// <summary>
/// Localisation provider interface.
/// </summary>
public interface ILocalisationProvider
{

	/// <summary>
	/// Gets the string based on path from XML & /Localisation directory.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="path">Path.</param>
	string GetString( string path );

    /// <summary>
    /// Gets the string based on path from XML & /Localisation directory or an empty string if not found.
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="path">Path.</param>
    string GetStringOrEmpty(string path);

    /// <summary>
    /// Gets the string description based on path from XML & /Localisation directory.
    /// </summary>
    /// <returns>The string description.</returns>
    /// <param name="path">Path.</param>
    string GetStringDescription( string path );

    /// <summary>
    /// Gets the metadata.
    /// </summary>
    /// <returns>The metadata.</returns>
    /// <param name="path">Path.</param>
    /// <param name="data">Data.</param>
    DeepThought.Neuron GetMetadata(string path, string data); 

}//end ILocalisationProvider interface
