using System.Collections.Generic;
using UnityEngine;
using DeepThought;

/// <summary>
/// A state-service call named callName, made with the LUFConfig that LEGOIDFacade's "config" child refers to;
/// that config's child named callName, if any, is the call's node (its "token" child false: no token needed).
/// The optional argument goes as the header entry "arg". The callback gets the answer as a message named
/// callName: the answer's elements as children, or "status" FAIL. The local emulation has no such calls and
/// answers FAIL.
/// </summary>
public class ConfiguredRequest : AStateServiceRequest
{
	private Neuron _callback;
	private string _callName;
	private string _arg;

	public ConfiguredRequest(Neuron callback, string callName) : this(callback, callName, null)
	{
	}

	public ConfiguredRequest(Neuron callback, string callName, string arg)
	{
		_callback = callback;
		_callName = callName;
		_arg = arg;
	}

	public override void execute()
	{
		if (LEGOIDFacade.EMULATE_SERVER_LOCALLY)
		{
			if (LEGOIDFacade.DO_DEBUG) Debug.LogWarning("No '" + _callName + "' call in the local emulation");
			Failed(null);
			return;
		}

		LUFConfig config = Facades<LEGOIDFacade>.Instance.getNeuronRef("config") as LUFConfig;
		Dictionary<string, string> header = new Dictionary<string, string>();
		if (_arg != null)
		{
			header.Add("arg", _arg);
		}
		create(config, _callName, header, string.Empty, config.tryGetChild(_callName));
		setListeners(Answered, Failed, null, Failed);
		base.execute();
	}

	private void Answered(Neuron eData)
	{
		_callback.message(eData);
	}

	private void Failed(Neuron eData)
	{
		Neuron message = Extensions.CreateMessage(_callName);
		message.addChild("status", "FAIL");
		_callback.message(message);
	}
}
