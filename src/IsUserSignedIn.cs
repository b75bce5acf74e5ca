using UnityEngine;
using DeepThought;

/// <summary>
/// returns the current logged in status of the user.
/// </summary>
	public class IsUserSignedIn: AStateServiceRequest
	{
		/// <summary>
		/// sends the request to the server to get the current user tstatus ([logged in], [password if remembered])
		/// </summary>
		public IsUserSignedIn(LUFConfig _config)
		{
			create(_config, "isuserloggedin", null, string.Empty, null);
			
			if (LEGOIDFacade.DO_DEBUG) Debug.LogWarning("isuserloggedin "+_config.getName()+" "+_config.url+" "+_config.iv_ID);
		}
		
		public override void execute()
		{
			request.startRequest(Config.encryption);
		}
		
		/// <summary>
		/// user is signed in to start retrieving the state
		/// </summary>
		/// <param name="eData"></param>
		protected override void ResponseSuccess(Neuron eData)
		{
			fireUserIsLoggedIn(eData);
		}
	}
