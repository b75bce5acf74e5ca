using DeepThought;

/// <summary>
/// A tracker under TrackingFacade; this base one records nothing.
/// </summary>
public class AnalyticsTracker : Neuron
{
	public AnalyticsTracker(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}

	public virtual void LogCustomMetric(string name, Neuron metricData)
	{
	}

	public virtual void EndSession()
	{
	}
}
