using System;
using System.Collections.Generic;
using UnityEngine;
using DeepThought;

/// <summary>
/// Handles making a request for the requested state from the server.
/// Attempts to retrieve the current state of the requested stage and state
/// </summary>
public abstract class AStateServiceRequest
{	
	private static bool isSignedIn = false;
	private static string username = string.Empty;
	public string data;
	
	protected StateServiceHTTPRequest request;
	protected StateServiceEvent responseSuccessEvent;
	protected StateServiceEvent responseFailureEvent;
	protected StateServiceEvent userSignedInEvent;
	protected StateServiceEvent userNotSignedInEvent;
	
	protected static Dictionary<string, string> stateDictionary;
	
	private GetToken _tokenRequest;
	private LUFConfig _config;
	private bool _requiresToken = true;
	
	/// <summary>
	/// Creates the request state service using the parameters passed in
	/// </summary>
	/// <param name='config'>config neuron</param>
	/// <param name='method'>method called by web services</param>
	/// <param name='header'>name value pair for header values</param>
	/// <param name='dataString'>the data sent to the service</param>
	protected void create(LUFConfig config, string method, Dictionary<string, string> header, string dataString, Neuron methodConfig = null)
	{
		if (LEGOIDFacade.DO_DEBUG)
		{
			Debug.Log("create request: config '"+config+"' method '"+method+"' dataString '"+dataString+"'");
		}
		
		//Create a gameObject to hold the component
		//this gameObject will be added to the DontDestroyOnLoad list for the duration of our application
		//to enable the components lifetime
		GameObject gObj = new GameObject();
		GameObject.DontDestroyOnLoad(gObj);	
		gObj.name = "AStateServiceRequest - "+method;
		
		//Create the component supplying the url,if encrypted, password and cypher type to use for encryption
		request = gObj.AddComponent<StateServiceHTTPRequest>();
		request.method = method;
		request.Header = header;
		request.dataString = dataString;
		this.Config = config;
		request.methodConfig = methodConfig;
		//attach delegates to accept the result of the request from and failure of the request as events
		request.CallSuccess += ResponseSuccess;
		request.CallFailed += ResponseFailure;
		
		// Check if the request needs a token
		CheckTokenRequirement(method, methodConfig);
	}
	
	private void CheckTokenRequirement(string method, Neuron methodConfig)
	{
		if (this is GetToken)
		{
			_requiresToken = false;
			return;
		}
		
		if (methodConfig != null)
		{
			Neuron tokenConfigNode = methodConfig.tryGetChild("token");
			if (tokenConfigNode != null && tokenConfigNode.Boolean == false)
			{
				_requiresToken = false;
			}
			else
			{
				if (LEGOIDFacade.DO_DEBUG) Debug.LogWarning("Token setting not found for call node '"+methodConfig.getName()+"'");
			}
			
			if (LEGOIDFacade.DO_DEBUG) Debug.Log("Created request with call node : method="+method+", requiresToken="+_requiresToken);
		}
		else
		{
			_requiresToken = true;
		}
	}
	
	/// <summary>
	/// Sets the handlers that receive the results of the request
	/// </summary>
	public void setListeners(StateServiceEvent successEvent, StateServiceEvent failureEvent, StateServiceEvent signedInEvent, StateServiceEvent notSignedInEvent)
	{
		responseSuccessEvent = successEvent;
		responseFailureEvent = failureEvent;
		userSignedInEvent = signedInEvent;
		userNotSignedInEvent = notSignedInEvent;
	}
	
	/// <summary>
	/// Makes the webservice call to the server
	/// </summary>
	public virtual void execute()
	{
		if (LEGOIDFacade.DO_DEBUG) Debug.Log("executing...");
		
		// Ignore token if not required by this method
		if (_requiresToken)
		{
			getToken();
		}
		else
		{
			request.startRequest(_config.encryption);
		}
	}
	
	/// <summary>
	/// Function handles the success branch of the service call
	/// </summary>
	/// <param name="eData"></param>
	protected virtual void ResponseSuccess(Neuron eData)
	{
		if (responseSuccessEvent != null)
		{
			responseSuccessEvent(eData);
		}
	}	
	
	/// <summary>
	/// Function handles the failure branch of the service call
	/// </summary>
	/// <param name="eData"></param>
	protected virtual void ResponseFailure(Neuron eData)
	{
		if (responseFailureEvent != null)
		{
			responseFailureEvent(eData);
		}
	}
	
	/// <summary>
	/// Retrieves the game token  for the service call
	/// </summary>
	private void getToken()
	{
		_tokenRequest = new GetToken(_config);
		_tokenRequest.responseSuccessEvent += tokenResponseSuccess;
		_tokenRequest.responseFailureEvent += tokenResponseFailure;
		_tokenRequest.userNotSignedInEvent += userNotSignedInEvent;
		
		_tokenRequest.execute();
	}
	
	/// <summary>
	/// Handles the successfull receipt of the token,
	/// after the token is retrieved the original service that called the request is executed
	/// the token is attachd to that original request
	/// </summary>
	/// <param name="eData"></param>
	protected void tokenResponseSuccess(Neuron eData)
	{
		request.Header["token"] = eData.getChild("token", true).Text;
		request.Header["username"] = eData.getChild("username",true).Text;
		
		request.startRequest(_config.encryption);
	}
	
	/// <summary>
	/// Responsible for failure handling when the token cannot be retreived.
	/// </summary>
	///  reports the error back up the chain using the responseFailureEvent
	/// <param name="eData"></param>
	protected void tokenResponseFailure(Neuron eData)
	{
		if (LEGOIDFacade.DO_DEBUG) Debug.LogError("token failure...");
		ResponseFailure (eData);
	}
	
	/// <summary>
	/// fires the uerIsLoggedIn event and returns an eventdata object
	/// </summary>
	/// <param name="eData">
	/// A <see cref="EventData"/>
	/// </param>
	protected void fireUserIsLoggedIn(Neuron eData)
	{
		if (userSignedInEvent != null)
		{
			userSignedInEvent(eData);
		}
	}
	
	/// <summary>
	/// fires the userNotLoggedIn event and returns an eventdata object
	/// </summary>
	/// <param name="eData">
	/// A <see cref="EventData"/>
	/// </param>
	protected void fireUserNotLoggedIn(Neuron eData)
	{
		if (LEGOIDFacade.DO_DEBUG) Debug.LogWarning("User not signed in!");
		if (userNotSignedInEvent != null)
		{
			userNotSignedInEvent(eData);
		}
	}
	
	/// <summary>
	/// returns the developer authentication token
	/// </summary>
	public string Token
	{
		get { return request.Header["token"]; }
	}
	
	/// <summary>
	/// Adds a state constructed from an array of values to the state dictionary
	/// if the state already exists, update it with the new values
	/// </summary>
	/// <param name='stage'>
	/// stage id
	/// </param>
	/// <param name='difficulty'>
	/// easy = 0, medium = 1, hard = 2
	/// </param>
	/// <param name='saveData'>
	/// long list of pseudo random numbers that represent the save data.
	/// </param>
	protected static void cacheState(int stage, int difficulty, string saveData)
	{
		if (stateDictionary == null)
		{
			stateDictionary = new Dictionary<string, string>();
		}
		
		string stateKey = getStateKey(stage,difficulty);
			
		if (stateDictionary.ContainsKey(stateKey))
		{
			stateDictionary[stateKey] = saveData;
		}
		else
		{
			stateDictionary.Add(stateKey, saveData);
		}
	}
	
	/// <summary>
	/// Finds the state based on the stage and difficulty supplied from the local state dictionary.
	/// Always do this prior to attempting to retrieve state from the server
	/// </summary>
	/// <returns>
	/// A <see cref="String"/>
	/// </returns>
	protected static string retrieveCachedState(int stage, int difficulty)
	{
		if (stateDictionary == null)
		{
			return null;
		}
		
		string stateKey = getStateKey(stage,difficulty);
		
		if (stateDictionary.ContainsKey(stateKey))
		{
			return stateDictionary[stateKey];
		}
		
		return null;
	}
	
	/// <summary>
	/// returns the key based on stage and difficulty
	/// </summary>
	/// <returns>
	/// A <see cref="String"/>
	/// </returns>
	private static string getStateKey(int stage, int difficulty)
	{
        return "S" + stage + "D" + difficulty;
    }
	
	/// <summary>
	/// Clears the state cache
	/// </summary>
	public static void clearCache()
	{
		stateDictionary = new Dictionary<string, string>();
	}
	
	/// <summary>
	/// this method cleans the unprogressedParts of the component up
	/// and allows the progressed parts to be accessed throughout the run time of the game
	/// </summary>
	protected virtual void destroyUnprogressedPart()
	{
		clean();
	}
	
	/// <summary>
	/// this methods destroys progress save data
	/// </summary>
	protected virtual void destroyProgressedPart()
	{
		data = string.Empty;
	}
	
	
	/// <summary>
	/// cleans the loader for the component
	/// </summary>
	protected void clean()
	{
		request = null;
	}
	
	public LUFConfig Config
	{
		get { return _config; }
		set 
		{ 
			_config = value; 
			
			if (request != null)
			{
				request.config = _config;
			}
		}
	}
}
