/*
 * Handles sign-in and save state between screens and the account service. Screens call CheckSignIn
 * or SignIn with a success callback and a fail callback. Replies arrive as neuron messages in
 * onMessage: a sign-in message leads to LoadState, and a load result applies the server save data
 * and fires one callback. Only one pair of callbacks is held, so a new request replaces any
 * pending one, and each callback is cleared once it fires. SaveGame always writes local data and
 * writes to the server only after a signed-in message.
 */
using UnityEngine;
using DeepThought;

public class PelrenorUserAccountFacade : Neuron
{
	public delegate void ReturnFunction();
	
	private bool				_signedIn; 
	private bool				_checkedSignInOnceAlready; 
	private ReturnFunction		_screenCallbackSuccess; 
	private ReturnFunction		_screenCallbackFail;
	private Neuron				_server_data;
	
	
	public PelrenorUserAccountFacade( Neuron parent, CreationParameters parameters ) : base( parent, parameters )
	{
        // Registers itself as the shared Facades instance on construction, so later Facades
        // lookups return this object.
        Facades<PelrenorUserAccountFacade>.Register(this);
	}
	
	/// <summary>
	/// Outside the editor this defers to UserAccountFacade. In the editor it reports the flag last
	/// set by the sign-in messages.
	/// </summary>
	public bool isSignedIn
	{
		get
		{
			 // We can't talk to the accounts server inside the editor, so return back the state we tried to force.
			if ( UnityEngine.Application.isEditor )
				return _signedIn;

			return Facades<UserAccountFacade>.Instance.isSignedIn;
		}
	}
	
	override public void onMessage( Neuron messageItem, Neuron resultItem )
	{
		base.onMessage ( messageItem, resultItem );
		
		// Messages are matched by name; any unlisted name is ignored after the base handling.
		switch( messageItem.getName() )
		{
		case "USER_NOT_SIGNED_IN":
			HandleNotSignedIn();
			break;
			
		case "USER_SIGNED_IN":
			HandleSignedIn();
			break;
		
		case "LOAD_STATE_SUCCESS":
			HandleLoadSuccess(messageItem.tryGetChild("savedata"));
			break;
			
		case "LOAD_STATE_FAIL":
			HandleLoadFail();
			break;
			
		case "SAVE_STATE_SUCCESS":
			Debug.LogWarning( "Save successful" );
			break;

		case "SAVE_STATE_FAIL":
			Debug.LogError( "Failed to save" );
			break;

		case "LOADALL_COMPLETE":
			OnPostLoad();
			break;
			
		default:
			break;
		}
	}
	
	public void CheckSignIn(ReturnFunction screenCallbackSuccess, ReturnFunction screenCallbackFail)
	{
		_screenCallbackSuccess = screenCallbackSuccess;
		_screenCallbackFail = screenCallbackFail;
		Facades<UserAccountFacade>.Instance.CheckSignIn();
	}
	
	public void SignIn(ReturnFunction screenCallbackSuccess, ReturnFunction screenCallbackFail)
	{
		_screenCallbackSuccess = screenCallbackSuccess;
		_screenCallbackFail = screenCallbackFail;
		Facades<UserAccountFacade>.Instance.SignIn();
	}
	
	/// <summary>
	/// Calls SignIn again and shows a notification built from the given strings. Pressing its
	/// button runs the pending fail callback, at most once.
	/// </summary>
	public void SignInFailed()
	{
		Facades<UserAccountFacade>.Instance.SignIn();
		Facades<UserAccountFacade>.Instance.ShowUserNotification("SaveFlow.Prompt4_LEGOID", "SaveFlow.Prompt3", "QuestionPopUp.OkButton", OnNotSignedInDialogPressed);
	}
	
	private void OnNotSignedInDialogPressed()
	{
		if (_screenCallbackFail != null)
		{
			_screenCallbackFail();
			_screenCallbackFail = null;
		}
	}
	
	/// <summary>
	/// Clears any server data held from an earlier load before reloading everything locally.
	/// </summary>
	public void LoadGame()
	{	
		_server_data = null;
		Facades<SaveDataFacade>.Instance.LoadAll();
	}
	
    public void SaveGame()
	{
		// Always save local data.
		Facades<SaveDataFacade>.Instance.SaveAll();

        if ( _signedIn )
        { 
            Facades<UserAccountFacade>.Instance.SaveState();
        }
	}
	
	private void OnPostLoad()
	{
		Debug.Log ("Pelrenor UA: OnPostLoad");
		Facades<AchievementsFacade>.Instance.AddSaveData(Facades<AchievementsFacade>.Instance.getCurrentPlayerAchievementsAsString());
	}
	
	/// <summary>
	/// Only the success callback is cleared here. A fail callback from the same request stays set
	/// and would still fire on a later failure.
	/// </summary>
	private void HandleLoadSuccess(Neuron server_data)
	{
		_server_data = server_data;
		Facades<SaveDataFacade>.Instance.LoadFromServerData(server_data);
		if (_screenCallbackSuccess != null)
		{
			_screenCallbackSuccess();
			_screenCallbackSuccess = null;
		}
	}
	
	private void HandleLoadFail()
	{
		Debug.LogWarning( "PelrenorUserAccountFacade: Something went wrong when loading a state from a LEGO ID" );
		_server_data = null;
		if (_screenCallbackFail != null)
		{
			_screenCallbackFail();
			_screenCallbackFail = null;
		}
	}
	
	/// <summary>
	/// A successful sign-in goes straight to LoadState, so the success callback runs only after the
	/// load reply, not at sign-in.
	/// </summary>
	private void HandleSignedIn()
	{
		_signedIn = true;
		
		Debug.Log( "PelrenorUserAccountFacade: " + Facades<LEGOIDFacade>.Instance.Username + " is signed into LEGO ID" );
		Facades<UserAccountFacade>.Instance.LoadState();
	}
	
	/// <summary>
	/// Fires the fail callback for a failed check or sign-in and records that a check has
	/// completed.
	/// </summary>
	private void HandleNotSignedIn()
	{
		_signedIn = false;
		
		if (_screenCallbackFail != null)
		{
			_screenCallbackFail();
			_screenCallbackFail = null;
		}
		_checkedSignInOnceAlready = true;
		
		Debug.LogWarning("Unable To Sign In");
	}
}
