using System.Collections.Generic;
using UnityEngine;

using DeepThought;

/// <summary>
/// Makes a request to the server to get the current user state
/// </summary>
public class GetState: AStateServiceRequest
{
	/// <summary>
	/// Stage and difficulty ar required to locate the user state
	/// </summary>
	/// <param name='_config'>
	/// Service config.
	/// </param>
	/// <param name='stage'>
	/// Stage id.
	/// </param>
	/// <param name='difficulty'>
	/// Difficulty.
	/// </param>
	public GetState(LUFConfig _config, int stage, int difficulty)
	{
		Dictionary<string, string> header = new Dictionary<string, string>();
		header.Add("stage", stage.ToString());
		header.Add("difficulty", difficulty.ToString());
		
		create(_config, "getstate", header, string.Empty, null);
	}
	
	/// <summary>
	/// Attempt to retrieve the user state locally first.
	/// </summary>
	public override void execute()
	{
		string state = AStateServiceRequest.retrieveCachedState(int.Parse(request.Header["stage"]), int.Parse(request.Header["difficulty"]));
		if (state != null && state != string.Empty)
		{
			data = state;
			
			//construct the minimum amount of neuron data needed
			StateServiceEventData e = new StateServiceEventData(null, string.Empty, "OK");
			e.responseIsDeepThoughtXML = true;
			e.addChild("data", state);
			
			// Basically execute the CallSuccess method (which will invoke the responseSuccessEvent handler set in AStateServiceRequest.setListeners())
			if (responseSuccessEvent != null)
			{
				responseSuccessEvent(e);
			}
		}
		else
		{
			base.execute();
		}
	}
	
	/// <summary>
	/// Responsible for the success handling of the GetState
	/// </summary>
	/// <param name="eData"></param>
	protected override void ResponseSuccess(Neuron eData)
	{
		data = eData.getChild("data", true).Text;
		AStateServiceRequest.cacheState(int.Parse(request.Header["stage"]), int.Parse(request.Header["difficulty"]), data);
		
		base.ResponseSuccess(eData);
	}
	
	/// <summary>
	/// returns the state data
	/// </summary>
	public string GetStateString
	{
		get {return data;}
	}
}
