using DeepThought;

// Stands in for the debugging advertising manager node; it shows no ads.
public class DebugAdManager : AdManager
{
	public DebugAdManager(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}
}
