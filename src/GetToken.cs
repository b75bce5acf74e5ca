using UnityEngine;

using DeepThought;

/// <summary>
/// Requests the coreit authentication token from the server
/// </summary>
public class GetToken: AStateServiceRequest
{
	public static bool UseTestUser = false;
	
	/// <summary>
	/// creates the token request from the supplied config
	/// </summary>
	public GetToken(LUFConfig _config)
	{
		create(_config, "gettoken", null, string.Empty, null);
		
		if (LEGOIDFacade.DO_DEBUG) Debug.LogWarning("gettoken "+_config.getName()+" "+_config.url+" "+_config.iv_ID);
	}
	
	/// <summary>
	/// run the server request
	/// </summary>
	public override void execute()
	{
		request.startRequest(Config.encryption);
	}
	
	/// <summary>
	/// if we get a token back for a named user, report success; otherwise the user is not signed in
	/// </summary>
	/// <param name="eData"></param>
	protected override void ResponseSuccess(Neuron eData)
	{
		data = eData.getChild("token", true).Text;
		
		string username = eData.getChild("username", true).Text;
		if (LEGOIDFacade.DO_DEBUG) Debug.LogWarning("token username ["+username+"], token received ["+(data != null && data.Length > 0)+"]");
		
		if (username.Length == 0)
		{
			fireUserNotLoggedIn (eData);
			return;
		}
		
		base.ResponseSuccess(eData);
	}
}
