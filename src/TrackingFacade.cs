using DeepThought;

/// <summary>
/// Collects metric data (key/value pairs kept under "metricData") and hands every custom metric, with the
/// current metric data, to its tracker children.
/// </summary>
public class TrackingFacade : Neuron
{
	public TrackingFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<TrackingFacade>.Register(this);
	}

	public static void StaticInitialise()
	{
		NeuronFactoryStore.add<TrackingFacade>("TrackingFacade");
		NeuronFactoryStore.add<AnalyticsTracker>("AnalyticsTracker");
		NeuronFactoryStore.add<DebugTracker>("DebugTracker");
		NeuronFactoryStore.add<GaTracker>("GaTracker");
	}

	public void setMetricData(string key, string value)
	{
		getChild("metricData", true).setValue(key, value);
	}

	public void LogCustomMetric(string name)
	{
		Neuron metricData = getChild("metricData", true);
		foreach (Neuron child in this)
		{
			AnalyticsTracker tracker = child as AnalyticsTracker;
			if (tracker != null)
			{
				tracker.LogCustomMetric(name, metricData);
			}
		}
	}

	public void EndSession()
	{
		foreach (Neuron child in this)
		{
			AnalyticsTracker tracker = child as AnalyticsTracker;
			if (tracker != null)
			{
				tracker.EndSession();
			}
		}
	}

	/// <summary>
	/// The name of the last child of "scoreTiers" whose value is at most score (children in rising order),
	/// or "" when none is.
	/// </summary>
	public string getScoreTier(int score)
	{
		string tier = string.Empty;
		Neuron tiers = tryGetChild("scoreTiers");
		if (tiers != null)
		{
			foreach (Neuron threshold in tiers)
			{
				if (score >= threshold.Number)
				{
					tier = threshold.getName();
				}
			}
		}
		return tier;
	}
}
