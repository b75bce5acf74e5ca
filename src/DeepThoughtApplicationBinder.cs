using UnityEngine;
using DeepThought;
using DtUplink;
 
public class DeepThoughtApplicationBinder : MonoBehaviour        //       renamed from DeepThoughtApplication because we now  have DeepThought.DeepThoughtApplication  clashes with using directive
{
    protected virtual void BindApplicationNeurons ()                    // called externally by a child that might be adding more later 
    {
        StaticInitialise () ;                                              // static

        if(Debug.isDebugBuild) {
            Debug.Log ("Base application Neurons added to Neuron Factory");
        }

        // Static initializers for the general Neurons we have, especially all the Classes we expect to find in the XML 
        NeuronFactoryStore.add<LEGOIDFacade>("LEGOIDFacade");
        NeuronFactoryStore.add<StatisticsFacade>("StatisticsFacade");
        NeuronFactoryStore.add<AchievementsFacade>("AchievementsFacade");
        NeuronFactoryStore.add<UserAccountFacade>("UserAccountFacade");

        if(Debug.isDebugBuild) {
            Debug.Log ("SnS Neurons added to Neuron Factory");
        }
    }
    /// <summary>
    /// Initializers for General Neurons
    /// </summary>
     public static void StaticInitialise () 
    {
        NeuronFactoryStore.add<Neuron>("node");                          // Key: node (used as a tag in the xml) -->> STORES CLASS Neuron -- which can create :) So instantiate using this as a generic type
        NeuronFactoryStore.add<Neuron>("Neuron");                             
        NeuronFactoryStore.add<EncryptedNeuron>("EncryptedNeuron");
		NeuronFactoryStore.add<TimelineNeuron>("Timeline");
		NeuronFactoryStore.add<Synapse>("synapse");		
		NeuronFactoryStore.add<Sequence>("sequence");
		NeuronFactoryStore.add<Relay>("relay");					// Sometimes useful, could be the next frame etc.
        NeuronFactoryStore.add<DeepThoughtRoot>("root");
        NeuronFactoryStore.add<XMLLoader>("xml"); 
        NeuronFactoryStore.add<UplinkFacade>("UplinkFacade");

        NeuronFactoryStore.add<GUILayoutFacade>("GUILayoutFacade");
        NeuronFactoryStore.add<GUIRenderFacade>("GUIRenderFacade");
        NeuronFactoryStore.add<TimelineCarousel>("TimelineCarousel");
        NeuronFactoryStore.add<VectorNeuron>("vector4");
        NeuronFactoryStore.add<TransformNeuron>("transform"); 
        NeuronFactoryStore.add<SignalProcessorNeuron>("proc");                // continued in BuildNumberWeb
                                                                                    // note I have used the tag to partition a massive XML tree with tags, thus the exact type of Neuron it can be is not so important - (Neuron really for everything).
        BuildNumberWeb.StaticInitialise();						
        LocalisationFacade.StaticInitialise (null); 					
		
		GUILayoutFacade		.StaticInitialise();
        GUIRenderFacade		.StaticInitialise ();
        SaveDataFacade		.StaticInitialise();				// Neuron Neurons
        TrackingFacade        .StaticInitialise();
        AdFacade.StaticInitialise();
    }
}  
