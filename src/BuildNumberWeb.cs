/*
 * Neuron registered under the "build_number" tag that, when constructed, passes its Text to the
 * external SetBuildNumber call and logs its path and text in debug builds.
 */
using UnityEngine;
using DeepThought;

public class BuildNumberWeb : Neuron
{
    public BuildNumberWeb(Neuron parent, CreationParameters parameters)
        : base(parent, parameters)
    {
		if(Debug.isDebugBuild) {				
           
			Debug.Log(getPath () +  " " + Text);
		}
        ExternalMessageHandler.ExternalCall("SetBuildNumber", Text);
    }
    //****************

    public static void StaticInitialise()
    {
        NeuronFactoryStore.add <BuildNumberWeb>("build_number");
    }
    //****************
}
