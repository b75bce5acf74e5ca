using DeepThought;

// Stands in for an advertising service's manager node; it shows no ads.
public class AdManager : Neuron
{
	public AdManager(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}
}
