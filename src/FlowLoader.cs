/*
 * Builds the FlowFacade on the boot object: flowXml holds one <FlowFacade name="..."> element whose
 * children are the locations (see FlowFacade); it is added under the root. The first location is
 * the start.
 */
using UnityEngine;
using DeepThought;

public class FlowLoader : MonoBehaviour
{
	public TextAsset flowXml;

	public void Initialise()
	{
		NeuronFactoryStore.add<FlowFacade>("FlowFacade");
		Facades<DeepThoughtRoot>.Instance.add(flowXml.text);
	}

	public void SetStartLocation()
	{
		FlowFacade flow = Facades<FlowFacade>.Instance;
		foreach (Neuron location in flow)
		{
			flow.SetLocation(location.getName());
			return;
		}
		Debug.LogError("FlowLoader: the flow has no locations");
	}
}
