using System.Collections.Generic;
using UnityEngine;
using DeepThought;

/// <summary>
/// Saves the current game state to the server and to the localstate cache
/// </summary>
public class SaveState: AStateServiceRequest
{
	private string mainSaveDataString;
	
	/// <summary>
	/// Stage and difficulty needed to tag the state info to savve on the server
	/// </summary>
	public SaveState(LUFConfig _config, string saveDataString, int stage, int difficulty)
	{
		mainSaveDataString = saveDataString;
		
		Dictionary<string, string> header = new Dictionary<string, string>();
		header.Add("stage", stage.ToString());
		header.Add("difficulty", difficulty.ToString());
		create(_config, "savestate", header, saveDataString, null);
	}
	
	protected override void ResponseSuccess(Neuron eData)
	{
		AStateServiceRequest.cacheState(int.Parse(request.Header["stage"]), int.Parse(request.Header["difficulty"]), mainSaveDataString);
		
		//webserivce success event trigged here
		base.ResponseSuccess(eData);
	}
	
	protected override void destroyUnprogressedPart ()
	{
		base.destroyUnprogressedPart ();
		mainSaveDataString = string.Empty;
	}
}
