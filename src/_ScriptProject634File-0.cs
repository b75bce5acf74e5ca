using DeepThought;

/// <summary>
/// On XML load complete.
/// </summary>
public delegate void OnXMLLoadComplete(Neuron parameter, string xml);
