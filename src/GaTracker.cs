using DeepThought;

// Stands in for the tracker that fronts a web analytics service; nothing is sent anywhere.
public class GaTracker : AnalyticsTracker
{
	public GaTracker(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}
}
