using UnityEngine;
using DeepThought;

/// <summary>
/// Front of the sign-in service and its state service; each answer goes to the given node as a message
/// named as UserAccountFacade names it. With EMULATE_SERVER_LOCALLY the service is emulated here: the signed-in
/// user is the one the hosting page last reported, and the state is kept in PlayerPrefs per user. Without it,
/// every call goes through the state-service requests, using the LUFConfig that the "config" child refers to.
/// </summary>
public class LEGOIDFacade : Neuron
{
	public static bool DO_DEBUG = false;
	public static bool EMULATE_SERVER_LOCALLY = false;

	private const int STAGE = 0;
	private const int DIFFICULTY = 0;

	private string _username = string.Empty;

	public LEGOIDFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<LEGOIDFacade>.Register(this);
		NeuronFactoryStore.add<LUFConfig>("LUFConfig");
	}

	public string Username
	{
		get { return _username; }
	}

	public bool isSignedIn
	{
		get { return _username.Length > 0; }
	}

	/// <summary>
	/// The page reports who signed in ("" for nobody); only the emulated service takes its word.
	/// </summary>
	public void SetEmulatedUser(string username)
	{
		if (DO_DEBUG) Debug.Log("Sign-in service: page reports user [" + username + "]");
		if (EMULATE_SERVER_LOCALLY)
		{
			_username = username ?? string.Empty;
		}
	}

	public void CheckSignedIn(Neuron recipient)
	{
		if (EMULATE_SERVER_LOCALLY)
		{
			Reply(recipient, isSignedIn ? UserAccountFacade.USER_SIGNED_IN : UserAccountFacade.USER_NOT_SIGNED_IN);
			return;
		}

		StateServiceEvent notSignedIn = eData =>
		{
			_username = string.Empty;
			Reply(recipient, UserAccountFacade.USER_NOT_SIGNED_IN);
		};
		GetToken request = new GetToken(config);
		request.setListeners(eData =>
		{
			string username = eData.getChild("username", true).Text;
			if (username != _username)
			{
				StateService.clearCache();
			}
			_username = username;
			Reply(recipient, UserAccountFacade.USER_SIGNED_IN);
		}, notSignedIn, null, notSignedIn);
		request.execute();
	}

	public void SaveState(SaveDataFacade saveData, Neuron callback)
	{
		if (saveData == null)
		{
			Reply(callback, UserAccountFacade.SAVE_STATE_FAIL);
			return;
		}

		if (EMULATE_SERVER_LOCALLY)
		{
			if (!isSignedIn)
			{
				Reply(callback, UserAccountFacade.SAVE_STATE_FAIL);
				return;
			}
			PlayerPrefs.SetString(EmulatedStateKey, saveData.SerializeForServer());
			PlayerPrefs.Save();
			Reply(callback, UserAccountFacade.SAVE_STATE_SUCCESS);
			return;
		}

		StateServiceEvent failed = eData => Reply(callback, UserAccountFacade.SAVE_STATE_FAIL);
		global::SaveState request = new global::SaveState(config, saveData.SerializeForServer(), STAGE, DIFFICULTY);
		request.setListeners(eData => Reply(callback, UserAccountFacade.SAVE_STATE_SUCCESS), failed, null, failed);
		request.execute();
	}

	/// <summary>
	/// Answers LOAD_STATE_SUCCESS with a "savedata" child whose children are the saved sections (none when
	/// nothing is saved), for SaveDataFacade.LoadFromServerData.
	/// </summary>
	public void LoadState(SaveDataFacade saveData, Neuron callback)
	{
		if (EMULATE_SERVER_LOCALLY)
		{
			if (!isSignedIn)
			{
				Reply(callback, UserAccountFacade.LOAD_STATE_FAIL);
				return;
			}
			SendState(PlayerPrefs.GetString(EmulatedStateKey, string.Empty), callback);
			return;
		}

		StateServiceEvent failed = eData => Reply(callback, UserAccountFacade.LOAD_STATE_FAIL);
		GetState request = new GetState(config, STAGE, DIFFICULTY);
		request.setListeners(eData => SendState(request.GetStateString, callback), failed, null, failed);
		request.execute();
	}

	/// <summary>
	/// No code service is known, so every code is refused: the answer's ValidationResult is 0.
	/// </summary>
	public void RedeemCode(string code, Neuron callback)
	{
		if (callback == null)
		{
			return;
		}
		Neuron message = Extensions.CreateMessage(UserAccountFacade.VALIDATION_RESULT);
		message.addChild(UserAccountFacade.VALIDATION_RESULT, "0");
		callback.message(message);
	}

	private LUFConfig config
	{
		get { return getNeuronRef("config") as LUFConfig; }
	}

	private string EmulatedStateKey
	{
		get { return SaveDataFacade.TITLE_SAVE_KEY + "_serverState_" + _username; }
	}

	private static void SendState(string data, Neuron callback)
	{
		if (callback == null)
		{
			return;
		}
		Neuron message = Extensions.CreateMessage(UserAccountFacade.LOAD_STATE_SUCCESS);
		if (string.IsNullOrEmpty(data))
		{
			message.addChild("savedata");
		}
		else
		{
			Neuron.cheapMode = true;
			Neuron savedata = Neuron.generate(data);
			Neuron.cheapMode = false;
			savedata.setName("savedata");
			message.add(savedata);
		}
		callback.message(message);
	}

	private static void Reply(Neuron recipient, string name)
	{
		if (recipient != null)
		{
			recipient.message(Extensions.CreateMessage(name));
		}
	}
}
