using UnityEngine;

using DeepThought;

public class StateService
{
	/// <summary>
	/// login name of user on lego site
	/// </summary>
	public static string Username
	{
		get { return Facades<LEGOIDFacade>.Instance.Username; }
	}
	
	/// <summary>
	/// returns the current logged in state of the user, true if loggged in
	/// </summary>
	public static bool IsSignedIn 
	{
		get
		{
			return Facades<LEGOIDFacade>.Instance.isSignedIn;
		}
	}
	
	public static void clearCache()
	{
		AStateServiceRequest.clearCache();
	}
}
