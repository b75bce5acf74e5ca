using DeepThought;

/// <summary>
/// The answer to one state-service call: a node whose children are the answer's elements, with the error and
/// the raw answer text beside them.
/// </summary>
public class StateServiceEventData : Neuron
{
	public bool responseIsDeepThoughtXML;
	public string ErrorText;
	public string ResponseText;

	public StateServiceEventData(Neuron parent, string errorText, string responseText) : base(parent, new CreationParameters("node", "", null))
	{
		ErrorText = errorText;
		ResponseText = responseText;
	}
}
