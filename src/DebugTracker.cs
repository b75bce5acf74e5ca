using System.Text;
using UnityEngine;
using DeepThought;

/// <summary>
/// A tracker that prints each metric and the end of the session.
/// </summary>
public class DebugTracker : AnalyticsTracker
{
	public DebugTracker(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}

	public override void LogCustomMetric(string name, Neuron metricData)
	{
		StringBuilder line = new StringBuilder("TRACKING: " + name);
		foreach (Neuron data in metricData)
		{
			line.Append(" " + data.getName() + "=" + data.Text);
		}
		Debug.Log(line.ToString());
	}

	public override void EndSession()
	{
		Debug.Log("TRACKING: END SESSION");
	}
}
