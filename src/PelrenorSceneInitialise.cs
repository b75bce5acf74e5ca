/*
 * Boots the scene. When a FlowLoader is present, it initialises the flow and registers the layout
 * facade for location changes before setting the start location. It then sets the save key and
 * loads all save data.
 */
using UnityEngine;
using DeepThought;

public class PelrenorSceneInitialise : MonoBehaviour
{
	public string titleSaveKey = "pelrenor2012";
	
	public void Initialise()
	{
		FlowLoader flowLoader = GetComponent<FlowLoader>();
		if( flowLoader != null )
		{
			flowLoader.Initialise();
			Facades<FlowFacade>.Instance.AddLocationChangeTarget(Facades<GUILayoutFacade>.Instance);
			flowLoader.SetStartLocation();
		}
		
		LEGOIDFacade.EMULATE_SERVER_LOCALLY = true;
		Debug.Log("Setting title save key to " + titleSaveKey);
        // Set before LoadAll, so loading already uses this key.
        SaveDataFacade.TITLE_SAVE_KEY = titleSaveKey;
        Facades<SaveDataFacade>.Instance.LoadAll();
	}
}
