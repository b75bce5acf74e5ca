/*
 * Routes account actions and their results between the game's neuron tree, a browser page and
 * LEGOIDFacade. The constructor merges an XML resource into this neuron and then resolves each
 * named callback child from it; every action that checks its callback refuses to run without it.
 * Named command messages start an action, which may call LEGOIDFacade and then a script whose text
 * comes from a child node. Result messages named by the constants update the signed-in flag and
 * forward the same message to that action's callback. Dialog helpers store accept and refuse
 * callbacks on ExternalMessageHandler and disable GUI interaction until EndExternalUIAction
 * restores it.
 */
using UnityEngine;
using System.Collections.Generic;
using DeepThought;

/// <summary>
/// Facilitates the user sign in, account registration, save state handling
/// and the polling of the user's friends for the friends list.
/// </summary>
public class UserAccountFacade : Neuron
{
	/// <summary>
	/// Message names that onMessage compares against, so senders must use exactly these strings;
	/// the SIGNIN and SIGNOUT results also change _isSignedIn, while the others only forward to a
	/// callback.
	/// </summary>
	public const string USER_SIGNED_IN           = "USER_SIGNED_IN";
	public const string USER_NOT_SIGNED_IN       = "USER_NOT_SIGNED_IN";
	public const string SIGNIN_SUCCESS           = "SIGNIN_SUCCESS";
	public const string SIGNIN_FAIL              = "SIGNIN_FAIL";
	public const string SIGNOUT_SUCCESS          = "SIGNOUT_SUCCESS";
	public const string SIGNOUT_FAIL             = "SIGNOUT_FAIL";
	public const string REGISTER_ACCOUNT_SUCCESS = "REGISTER_ACCOUNT_SUCCESS";
	public const string REGISTER_ACCOUNT_FAIL    = "REGISTER_ACCOUNT_FAIL";
	/// <summary>
	/// Used both as a message name and as the name of the child holding the number that
	/// OnRedeemCodeComplete reads.
	/// </summary>
	public const string VALIDATION_RESULT		 = "ValidationResult";
	public const string SAVE_STATE_SUCCESS       = "SAVE_STATE_SUCCESS";
	public const string SAVE_STATE_FAIL          = "SAVE_STATE_FAIL";
	public const string LOAD_STATE_SUCCESS       = "LOAD_STATE_SUCCESS";
	public const string LOAD_STATE_FAIL          = "LOAD_STATE_FAIL";

	/// <summary>
	/// Selects which backend each action uses; no code in this class reassigns it, so the
	/// LEGOIDFacade branches run while it keeps this default.
	/// </summary>
	EUserAccountType 	_userAccountType = EUserAccountType.LEGOID;
	/// <summary>
	/// Set true by USER_SIGNED_IN and SIGNIN_SUCCESS and false by USER_NOT_SIGNED_IN, SIGNIN_FAIL
	/// and SIGNOUT_SUCCESS; sign-out failure and registration results leave it unchanged.
	/// </summary>
	bool 				_isSignedIn;
	
	/// <summary>
	/// Resolved once in the constructor; a field is null when the XML lacks the named child, and
	/// the matching action then logs an error and returns.
	/// </summary>
	Neuron 				_checkSignInCallback;
	Neuron 				_signInCallback;
	Neuron 				_signOutCallback;
	Neuron 				_registerNewAccountCallback;
	Neuron 				_addFriendCallback;
	Neuron 				_listFriendsCallback;
	Neuron 				_saveStateCallback;
	Neuron 				_loadStateCallback;
	Neuron				_validateCodeCallback;
	/// <summary>
	/// Hold the most recent friends requests; each ListFriends or AddFriend call replaces the
	/// previous one.
	/// </summary>
	ConfiguredRequest 	_friendshipListRequest;
	ConfiguredRequest 	_requestFriendshipRequest;

	/// <summary>
	/// Registers this object as the shared UserAccountFacade instance and makes LEGOIDFacade
	/// creatable under that name.
	/// </summary>
	public UserAccountFacade( Neuron parent, CreationParameters parameters ) : base( parent, parameters ) { Facades<UserAccountFacade>.Register( this ); 
		NeuronFactoryStore.add<LEGOIDFacade>( "LEGOIDFacade" );

		// Must run before the GetCallback calls below, because the callback children are defined
		// by the merged XML; if the asset is missing, every callback stays null.
		LoadXMLFromResources();

		_checkSignInCallback 			= GetCallback( "checkSignInCallback" );
		_signInCallback 				= GetCallback( "signInCallback" );
		_signOutCallback 				= GetCallback( "signOutCallback" );
		_registerNewAccountCallback 	= GetCallback( "registerNewAccountCallback" );
		_addFriendCallback 				= GetCallback( "addFriendCallback" );
		_listFriendsCallback 			= GetCallback( "listFriendsCallback" );
		_saveStateCallback 				= GetCallback( "saveStateCallback" );
		_loadStateCallback 				= GetCallback( "loadStateCallback" );
		_validateCodeCallback 			= GetCallback( "validateCodeCallback" );
	}

	/// <summary>
	/// Each property exposes the resolved target, which is the referenced neuron rather than the
	/// child node holding the reference.
	/// </summary>
	public Neuron checkSignInCallback
	{
		get { return _checkSignInCallback; }
	}
	public Neuron signInCallback
	{
		get { return _signInCallback; }
	}

	public Neuron signOutCallback
	{
		get { return _signOutCallback; }
	}

	public Neuron registerNewAccountCallback
	{
		get { return _registerNewAccountCallback; }
	}
	
	public Neuron addFriendCallback
	{
		get { return _addFriendCallback; }
	}
	
	public Neuron listFriendsCallback
	{
		get { return _listFriendsCallback; }
	}
	
	public Neuron saveStateCallback
	{
		get { return _saveStateCallback; }
	}
	
	public Neuron loadStateCallback
	{
		get { return _loadStateCallback; }
	}

	public Neuron validateCodeCallback
	{
		get { return _validateCodeCallback; }
	}

	/// <summary>
	/// Returns the neuron that the named child refers to, or null when there is no such child.
	/// </summary>
	private Neuron GetCallback( string name )
	{
		Neuron callback = tryGetChild( name );
		if( callback != null )
		{
			return callback.NeuronRef;
		}
		return null;
	}

	private void LoadXMLFromResources() 
	{
		// The as-cast yields null instead of throwing if the asset exists but is not text, and
		// both cases take the warning path.
		TextAsset textXML = Resources.Load( "UserAccount", typeof (TextAsset)) as TextAsset;
		if (textXML == null) 
		{
			Debug.LogWarning("UserAccount Facade: Could not find SignIn XML asset.");
			return;
		}
		merge(textXML.text); 
	}
	
	/// <summary>
	/// Calls the base handler first and then dispatches by name: result names go to the On
	/// handlers, and command names such as signIn start actions. SaveState, LoadState and
	/// RedeemCode have no command here and are called directly.
	/// </summary>
	public override void onMessage( Neuron messageItem, Neuron resultItem )
	{
		base.onMessage( messageItem, resultItem );
		string name = messageItem.getName();
		switch( name )
		{   
			case INITIALISE_STRING:
                break;
			case USER_SIGNED_IN:
				Debug.LogWarning(name);
				OnUserSignedIn( messageItem );
				break;
			case USER_NOT_SIGNED_IN:
				Debug.LogWarning(name);
				OnUserNotSignedIn( messageItem );
				break;
			case SIGNIN_SUCCESS:
				OnSignInSuccess( messageItem );
				break;
			case SIGNIN_FAIL:
				OnSignInFail( messageItem );
				break;
			case SIGNOUT_SUCCESS:
				OnSignOutSuccess( messageItem );
				break;
			case SIGNOUT_FAIL:
				OnSignOutFail( messageItem );
				break;
			
			case REGISTER_ACCOUNT_SUCCESS:
				OnRegisterNewAccountSuccess( messageItem );
				break;

			case REGISTER_ACCOUNT_FAIL:
				OnRegisterNewAccountFail( messageItem );
				break;

			case VALIDATION_RESULT:
				OnRedeemCodeComplete( messageItem );
				break;

			case "checkSignIn":
				CheckSignIn();
				break;
			case "signIn":
				SignIn();
				break;
			case "signOut":
				SignOut();
				break;
			case "registerNewAccount":
				RegisterNewAccount();
				break;
			case "addFriend":
				// The friend id is the text of the message's friendId child.
				AddFriend( messageItem.getText("friendId") );
				break;
			case "listFriends":
				ListFriends();
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Setup the actions that will occur
	/// when the user uses an external account.
	/// </summary>
	public virtual void CheckSignIn()
	{
		if(_checkSignInCallback  == null)
		{
			Debug.LogError( "Check sign in callback not set" );
			return;
		}
		// The script runs before the account type is checked, so the page is called even when the
		// type is not LEGOID.
		CheckJavaScriptCall("CheckSignInJavaScript");

		// Copies the callback's config text onto this facade as a config child, adding one on
		// every call.
		Neuron config = _checkSignInCallback.tryGetChild("config");
		if( config != null ) 
		{
			addChild("config",config.Text);
		}
		
		if (_userAccountType == EUserAccountType.LEGOID)
		{
			// Passes this facade as the recipient; the USER_SIGNED_IN and USER_NOT_SIGNED_IN
			// handlers below forward whichever result message arrives to the check callback.
			Facades<LEGOIDFacade>.Instance.CheckSignedIn(this);
		}
	}

	public virtual void OnUserSignedIn(Neuron messageItem)
	{
		// The flag is set before the callback runs, so the callback already sees isSignedIn as
		// true.
		_isSignedIn = true;
		if( _checkSignInCallback != null )
		{
			_checkSignInCallback.message(messageItem);
		}
		Debug.LogWarning( "SIGNED IN!!!" );
	}
	
	public virtual void OnUserNotSignedIn(Neuron messageItem)
	{
		_isSignedIn = false;
		if( _checkSignInCallback != null )
		{
			_checkSignInCallback.message(messageItem);
		}
		Debug.LogWarning("UserAccountFacade: User is flagged as 'NOT SIGNED IN'");
	}
	
	/// <summary>
	/// Sign In to this account
	/// </summary>
	public virtual void SignIn()
	{
		if( _signInCallback == null)
		{
			Debug.LogError( "Sign in callback not set" );
			return;
		}
		Debug.LogWarning("UserAccount Facade - SignIn ...");

		// Only the page script is invoked here; onMessage routes SIGNIN_SUCCESS and SIGNIN_FAIL to
		// the handlers below.
		CheckJavaScriptCall("SignInJavaScript");
	}
	
	public virtual void OnSignInSuccess(Neuron successItem)
	{
		_isSignedIn = true;
		if( _signInCallback != null )
		{	 
			_signInCallback.message( successItem );
		}
	}
	
	public virtual void OnSignInFail(Neuron failItem)
	{
		_isSignedIn = false;
		if( _signInCallback != null )
		{
			_signInCallback.message( failItem );
		}
	}
	
	public virtual void SignOut()
	{
		if( _signOutCallback == null)
		{
			Debug.LogError( "Sign out callback not set" );
			return;
		}
		CheckJavaScriptCall("SignOutJavaScript");
	}
	
	public virtual void OnSignOutSuccess(Neuron successItem)
	{
		_isSignedIn = false;
		if( _signOutCallback != null )
		{
			_signOutCallback.message( successItem );
		}
	}
	
	public virtual void OnSignOutFail(Neuron failItem)
	{
		// Leaves _isSignedIn as it was.
		if( _signOutCallback != null )
		{
			_signOutCallback.message( failItem );
		}
	}

	public virtual void RegisterNewAccount()
	{
		if( _registerNewAccountCallback == null)
		{
			Debug.LogError( "Register new account callback not set" );
			return;
		}
		
		CheckJavaScriptCall("RegisterNewAccountJavaScript");
	}
	
	public virtual void OnRegisterNewAccountSuccess(Neuron successItem)
	{
		// Registration results only forward to the callback and never change _isSignedIn.
		if( _registerNewAccountCallback != null )
		{
			 _registerNewAccountCallback.message( successItem );
		}
	}
	
	public virtual void OnRegisterNewAccountFail(Neuron failItem)
	{
		if( _registerNewAccountCallback != null )
		{
			_registerNewAccountCallback.message( failItem );
		}
	}
	
	
	////// State related methods

	/// <summary>
	/// Saves the state.
	/// The save data can be put into the request through the parameters
	/// </summary>
	public virtual void SaveState()
	{
		if( _saveStateCallback == null)
		{
			Debug.LogError( "Save State callback not set" );
			return;
		}
		
		if ( _userAccountType == EUserAccountType.LEGOID )
		{
			// The save target is the neuron referenced by the callback's saveData child; the
			// as-cast passes null if it is not a SaveDataFacade. The SaveState script below runs
			// whatever the account type.
			Facades<LEGOIDFacade>.Instance.SaveState(_saveStateCallback.getNeuronRef("saveData") as SaveDataFacade,_saveStateCallback);
		}
		CheckJavaScriptCall("SaveState");
	}
	
	/// <summary>
	/// Loads the state.
	/// The save data to load can be put in the request using the parameters
	/// </summary>
	public virtual void LoadState()
	{
		if( _loadStateCallback == null)
		{
			Debug.LogError( "Load State callback not set" );
			return;
		}
		
		if ( _userAccountType == EUserAccountType.LEGOID )
		{
			// Mirrors SaveState: the same saveData lookup on the load callback, then the LoadState
			// script.
			Facades<LEGOIDFacade>.Instance.LoadState(_loadStateCallback.getNeuronRef("saveData") as SaveDataFacade, _loadStateCallback );
		}
		CheckJavaScriptCall("LoadState");
	}
	
	/// <summary>
	/// Lists the friends of the user
	/// </summary>
	public virtual void ListFriends()
	{
		if( _listFriendsCallback == null)
		{
			Debug.LogError( "List friends callback not set" );
			return;
		}
		
		if ( _userAccountType == EUserAccountType.LEGOID )
		{
			// A new request is built on every call from the callback and the getFriendshipList
			// name, and the previous one is simply replaced.
			_friendshipListRequest = new ConfiguredRequest( _listFriendsCallback, "getFriendshipList" );
			_friendshipListRequest.execute();
		}
		CheckJavaScriptCall("ListFriendsJavaScript");
	}
	
	public virtual void AddFriend(string friendId)
	{
		if( _addFriendCallback == null)
		{
			Debug.LogError( "Add friend callback not set" );
			return;
		}
		
		if ( _userAccountType == EUserAccountType.LEGOID )
		{
			// The friend id is passed through as received, including null or empty text from the
			// message.
			_requestFriendshipRequest = new ConfiguredRequest( _addFriendCallback, "requestFriendship", friendId);
			_requestFriendshipRequest.execute();
		}
		CheckJavaScriptCall("AddFriendJavaScript");
	}

	public virtual void RedeemCode(string codeToRedeem)
	{
		// Runs no page script; onMessage routes the ValidationResult message to
		// OnRedeemCodeComplete.
		if ( _userAccountType == EUserAccountType.LEGOID )
		{
			Facades<LEGOIDFacade>.Instance.RedeemCode(codeToRedeem, _validateCodeCallback);
		}
	}

	/// <summary>
	/// Callback for validation process
	/// </summary>
	public virtual void OnRedeemCodeComplete( Neuron message )
	{
		// The number is truncated toward zero, so 2.9 logs as 2, and the result is only logged,
		// never forwarded.
		int validationResult = (int)message.getChild(VALIDATION_RESULT).Number;
		Debug.Log("UserAccountFacade: Redeem Code validation result ["+validationResult+"]");
	}

	/// <summary>
	/// Calls a Javascript method if the method name is set.
	/// </summary>
	private void CheckJavaScriptCall( string nodeName )
	{
		// The child's text is the script call itself, so page-side names are set in the XML; a
		// missing node only logs a warning.
		Neuron JSCall = tryGetChild(nodeName);
		if( JSCall == null )
		{
			Debug.LogWarning("CheckJavaScriptCall: Could not find js call: " + nodeName);
			return;
		}
		ExternalMessageHandler.ExternalCall(JSCall.Text);
	}

	//-------------------------------------------------
	public void ShowUserNotification(string title, string message, string okButton, UserNotificationCallback okCallback)
	{
		ShowUserNotificationImpl("ShowSingleButtonDialog", title, message, okButton, okCallback);
	}
	
	//-------------------------------------------------
	public void ShowUserNotification(string title, string message, string okButton, UserNotificationCallback okCallback, string cancelButton, UserNotificationCallback cancelCallback)
	{
		ShowUserNotificationImpl("ShowDualButtonDialog", title, message, okButton, okCallback, cancelButton, cancelCallback);
	}
		
	//-------------------------------------------------
	public void ShowProgressNotification(string title, string message, string acceptButton, UserNotificationCallback acceptCallback, UserNotificationCallback cancelCallback, ProgressInfo progressInfo)
	{
		Neuron jsCall = tryGetChild("ShowProgressDialog");
		if( jsCall == null )
		{
			Debug.LogWarning("ShowProgressNotification: Could not find js call: ShowProgressDialog");
			return;
		}

		// Unlike ShowUserNotificationImpl, both callbacks are always assigned here, even when
		// cancelCallback is null.
		ExternalMessageHandler.Instance.userNotificationCallback_accept = acceptCallback;
		ExternalMessageHandler.Instance.userNotificationCallback_refuse = cancelCallback;

		// Title, message and button are localisation keys resolved here; the four progress strings
		// are passed as given, in the order localProgress, localPoints, legoProgress, legoPoints.
		BeginExternalUIAction( jsCall.Text, Facades<LocalisationFacade>.Instance.GetStringOrEmpty(title), Facades<LocalisationFacade>.Instance.GetStringOrEmpty(message), Facades<LocalisationFacade>.Instance.GetStringOrEmpty(acceptButton), progressInfo.localProgress, progressInfo.localPoints, progressInfo.legoProgress, progressInfo.legoPoints );
	}

	/// <summary>
	/// Four strings shown by the progress dialog; they are not run through localisation.
	/// </summary>
	public struct ProgressInfo
	{
		public string localProgress;
		public string localPoints;
		public string legoProgress;
		public string legoPoints;

		public ProgressInfo(string localProgress_, string localPoints_, string legoProgress_, string legoPoints_)
		{
			localProgress = localProgress_;
			localPoints = localPoints_;
			legoProgress = legoProgress_;
			legoPoints = legoPoints_;
		}
	}

	private void ShowUserNotificationImpl(string jsScriptName, string title, string message, string acceptButton, UserNotificationCallback acceptCallback, string refuseButton = null, UserNotificationCallback refuseCallback = null)
	{
		Neuron jsCall = tryGetChild(jsScriptName);
		if( jsCall == null )
		{
			Debug.LogWarning("ShowUserNotification: Could not find js call: " + jsScriptName);
			return;
		}

		ExternalMessageHandler.Instance.userNotificationCallback_accept = acceptCallback;
		// The refuse callback and a fourth string are used only when both refuseButton and
		// refuseCallback are given; otherwise the dialog gets three strings, and any earlier
		// refuse callback stays in place.
		if (refuseCallback != null && refuseButton != null)
		{
			ExternalMessageHandler.Instance.userNotificationCallback_refuse = refuseCallback;
			BeginExternalUIAction( jsCall.Text, Facades<LocalisationFacade>.Instance.GetStringOrEmpty(title), Facades<LocalisationFacade>.Instance.GetStringOrEmpty(message), Facades<LocalisationFacade>.Instance.GetStringOrEmpty(acceptButton), Facades<LocalisationFacade>.Instance.GetStringOrEmpty(refuseButton) );
		}
		else
		{
			BeginExternalUIAction( jsCall.Text, Facades<LocalisationFacade>.Instance.GetStringOrEmpty(title), Facades<LocalisationFacade>.Instance.GetStringOrEmpty(message), Facades<LocalisationFacade>.Instance.GetStringOrEmpty(acceptButton) );
		}
	}

	/// <summary>
	/// Begins an external user interface action.
	///
	/// Disables the game until the user responds to the external
	/// UI prompt.
	/// </summary>
	/// <param name="fn">Function.</param>
	public static void BeginExternalUIAction(string fn, params object[] args)
	{
		// In the editor the method returns before interaction is disabled, and EndExternalUIAction
		// makes the same check, so the pair stays balanced.
		if (Application.isEditor)
		{
			Debug.Log("TODO: In-editor dialog solution");
			return;
		}

		if (Debug.isDebugBuild)
		{
			Debug.Log(fn);
		}

		// Interaction is switched off before the script call and stays off until
		// EndExternalUIAction runs, so every dialog needs a matching End call.
		Facades<GUILayoutFacade>.Instance.interactive = false;
		ExternalMessageHandler.ExternalCall(fn, args);

	}

	//-------------------------------------------------
	/// <summary>
	/// Ends an external user interface action.
	/// </summary>
	public static void EndExternalUIAction()
	{
		if (Application.isEditor)
		{
			return;
		}
		
		Facades<GUILayoutFacade>.Instance.interactive = true;
	}

	/// <summary>
	/// Reports only whether the device has a network route, not whether any account service
	/// answers.
	/// </summary>
	public bool isOnline { get { return Application.internetReachability != NetworkReachability.NotReachable; } }
	public bool isSignedIn { get { return _isSignedIn; } }
}
