using DeepThought;
using UnityEngine;

namespace Tests.Facades
{
	// Builds facades as the program does: the binder registers the tags, the XML makes the tree, initialise goes down.
	static class FacadeTree
	{
		public static DeepThoughtRoot Build(string facadesXml)
		{
			GameObject boot = new GameObject("boot");
			boot.AddComponent<PelrenorApplicationBinder>();
			boot.SendMessage("BindApplicationNeurons");
			DeepThoughtRoot root = Neuron.generate("<root>" + facadesXml + "</root>") as DeepThoughtRoot;
			root.message(Extensions.CreateMessage(Neuron.INITIALISE_STRING, Neuron.DOWN_STRING));
			return root;
		}

		public const string Statistics = "<StatisticsFacade name=\"StatisticsFacade\"><node name=\"statisticDefinitions\">"
			+ "<node name=\"clicks\"><node name=\"categories\"><node name=\"mainMenu\"/></node></node>"
			+ "<node name=\"points\"><node name=\"categories\"><node name=\"mainMenu\"/></node></node>"
			+ "</node></StatisticsFacade>";
	}
}
