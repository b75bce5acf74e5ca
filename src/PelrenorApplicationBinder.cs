/*
 * Wires the game's neuron types into the DeepThought neuron factory. BindApplicationNeurons
 * installs ApplicationFactory as the application factory and lets the base class register its own
 * neurons. It then registers the game-specific types under string keys and initialises the static
 * GUI fonts from the inspector font packs. ApplicationFactory turns a Type into a new instance by
 * matching its short name against a fixed list and calling that type's (parent, parameters)
 * constructor. Any name not listed produces null and a console warning, so a new neuron class
 * needs a case there before this factory can build it.
 */
using UnityEngine;
using DeepThought;
using System;
using DtUplink;

public class PelrenorApplicationBinder : DeepThoughtApplicationBinder
{
	/// <summary>
	/// Font packs set in the inspector and handed to GUIFont.StaticInitialise once registration is
	/// done.
	/// </summary>
	public FontPack[] fonts;
	
	
	protected override void BindApplicationNeurons()
	{
		// Installed before the base call, so the factory delegate is already in place while the
		// base class registers its neurons.
		NeuronFactoryStore.applicationFactory = new DeepThought.NeuronFactoryStore.ApplicationFactory( ApplicationFactory );
				
		// Call up to base to register base Neurons first.
		base.BindApplicationNeurons();

		// Register Pelrenor application Neurons
		DeepThought.NeuronFactoryStore.add<PlayerDataFacade>( "PlayerDataFacade" );
		// Keys are the names used to request these types and need not match the class name, as
		// "Game" and "stat" show.
		DeepThought.NeuronFactoryStore.add<LevelDataFacade>( "LevelDataFacade" );
		DeepThought.NeuronFactoryStore.add<GameScreen>( "Game" );
		DeepThought.NeuronFactoryStore.add<AchievementUI>( "AchievementUI" );
		DeepThought.NeuronFactoryStore.add<SaveDataFacade>( "SaveDataFacade" );
		DeepThought.NeuronFactoryStore.add<PelrenorUserAccountFacade>( "PelrenorUserAccountFacade" );
		DeepThought.NeuronFactoryStore.add<NeuronDelegate>( "NeuronDelegate" );
		NeuronFactoryStore.add<StatNeuron>("stat");
		DeepThought.NeuronFactoryStore.add<AudioFacade>( "AudioFacade" );
        
		Debug.Log("Pelrenor application Neurons added to Neuron Factory");
		GUIFont.StaticInitialise( -1, fonts );
	}
	
	#region [Neuron Factory]
	/// <summary>
	/// Matching uses t.Name, the short class name without namespace, and is case-sensitive. The
	/// registration key plays no part, so StatNeuron is found here by its class name even though it
	/// is registered as "stat".
	/// </summary>
	private DeepThought.Neuron ApplicationFactory( Type t, Neuron parent, CreationParameters parameters )
	{
		switch( t.Name )
		{               
            case "Neuron":
                return new Neuron( parent, parameters );
                
            case "GUIObject":
                return new GUIObject( parent, parameters );
				
			case "GUIFont":
				return new GUIFont( parent, parameters );
				
			case "GUIInputButton":
				return new GUIInputButton( parent, parameters );
				
			case "Synapse":
				return new Synapse( parent, parameters );

			case "Sequence":
				return new Sequence( parent, parameters );

			case "EncryptedNeuron":
				return new EncryptedNeuron( parent, parameters );

			case "TimelineNeuron":
				return new TimelineNeuron( parent, parameters );

			case "Relay":
				return new Relay( parent, parameters );

			case "LocalisationFacade":
				return new LocalisationFacade( parent, parameters );

			case "LocalisationNode":
				return new LocalisationNode( parent, parameters );

			case "KeyboardShortcuts":
				return new KeyboardShortcuts( parent, parameters );

			case "AudioFacade":
				return new AudioFacade(parent, parameters);

            case "PelrenorUserAccountFacade":
                return new PelrenorUserAccountFacade( parent, parameters );
            
          	case "BuildNumberWeb":
				return new BuildNumberWeb(parent, parameters);
			
			case "StatisticsFacade":
				return new StatisticsFacade(parent, parameters);
				
			case "AchievementsFacade":
				return new AchievementsFacade(parent, parameters);
				
            case "UserAccountFacade":
                return new UserAccountFacade(parent, parameters);

            case "DeepThoughtRoot":
                return new DeepThoughtRoot(parent, parameters);
            
			case "XMLLoader":
				return new XMLLoader(parent, parameters);
			
			case "UplinkFacade":
				return new UplinkFacade(parent, parameters);

			case "GUILayoutFacade":
				return new GUILayoutFacade(parent, parameters);

			case "GUIRenderFacade":
				return new GUIRenderFacade(parent, parameters);
			
			case "TimelineCarousel":
				return new TimelineCarousel(parent, parameters);	
				
			case "VectorNeuron":
				return new VectorNeuron(parent, parameters);
				
			case "TransformNeuron":
				return new TransformNeuron(parent, parameters);
			
			case "SignalProcessorNeuron":
				return new SignalProcessorNeuron(parent, parameters);
			
            case "AdManager":
                return new AdManager(parent, parameters);
            
            case "DebugAdManager":
                return new DebugAdManager(parent, parameters);
            
            case "AdFacade":
                return new AdFacade(parent, parameters);
            
            case "AnalyticsTracker":
                return new AnalyticsTracker(parent, parameters);
            
            case "DebugTracker":
                return new DebugTracker(parent, parameters);
                
            case "GaTracker":
                return new GaTracker(parent, parameters);
                
            case "TrackingFacade":
                return new TrackingFacade(parent, parameters);
                
            case "FlowFacade":
                return new FlowFacade(parent, parameters);
                
            case "LUFConfig":
                return new LUFConfig( parent, parameters );
                
            case "RequirementNode":
                return new RequirementNode( parent, parameters );

            case "AchievementNode":
                return new AchievementNode( parent, parameters );
            
			case "SaveDataFacade":
				return new SaveDataFacade(parent, parameters) ;
				
			case "StatNeuron":
				return new StatNeuron(parent, parameters);
			
			case "LEGOIDFacade":
				return new LEGOIDFacade( parent, parameters );
			
			case "GUIScreenDock":
				return new GUIScreenDock(parent, parameters);
            
			case "GUILoader":
				return new GUILoader( parent, parameters );
				
			case "GUIScrollArea":
				return new GUIScrollArea( parent, parameters );
				
			case "GUIDragger":
				return new GUIDragger(parent, parameters);
			
			case "PlayerDataFacade":
				return new PlayerDataFacade( parent, parameters );
			
			case "LevelDataFacade":
				return new LevelDataFacade( parent, parameters );
				
			// Unknown names are written to the standard console rather than Unity's log, and the
			// method returns null instead of a neuron.
			default:
				Console.WriteLine("Warning: Could not find specific creator for type " + t.Name);
				return null;
		}
	}
	#endregion
}
