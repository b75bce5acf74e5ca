using DeepThought;

// Stands in for the advertising service's facade: it only makes its node tags known; no caller asks it for ads.
public class AdFacade : Neuron
{
	public AdFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}

	public static void StaticInitialise()
	{
		NeuronFactoryStore.add<AdFacade>("AdFacade");
		NeuronFactoryStore.add<AdManager>("AdManager");
		NeuronFactoryStore.add<DebugAdManager>("DebugAdManager");
	}
}
