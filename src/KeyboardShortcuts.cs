using UnityEngine;
using DeepThought;

public class KeyboardShortcuts : Neuron 
{
	#region Member Variables
	
	private Neuron				_active		= null;
	
	private System.Collections.Generic.List<Neuron>		
								_keys		= new System.Collections.Generic.List<Neuron>();
	
	#endregion
	#region Message Methods
	
	/// <summary>
	/// Messaging is asynchronous, and all messages should be handled in one of these methods.
	/// Handle messages relative to the local neuron where possible. use a full path only when
	/// absolutely needed
	/// \see Neuron::onMessage
	/// </summary>
	public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        base.onMessage(messageItem, resultItem);

        string name = messageItem.getName();
        switch (name)
        {
			case "guiEvent":
			{
				OnGuiEvent();
				break;
			}
			case ACTIVATE_STRING:
			{
				_active.Boolean = true;
				break;
			}
			case DEACTIVATE_STRING:
			{
				_active.Boolean = false;
				break;
			}
			default:
				break;
		}
	}

	/// <summary>
	/// Change messages are all asynchronous and are received in this method. 
	/// It is recommended that change messages return immediately if an appropriate 
	/// string is not found in the changePath
	/// <returns>return false if your code must revert any changes</returns>
	/// \see Neuron::onChange
	/// </summary>
	public override bool onChange(string changePath) 		
	{
		if (changePath.Contains("keys"))
		{
			RefreshKeys();
		}
		return true;
	}
	
	#endregion
	#region Keyboard Interraction
	
	private void RefreshKeys()
	{
		_keys.Clear();
		
		getChild("keys").getChildren(_keys);
	}
	
				
	private void CheckKeys()
	{
		if (!_active.Boolean)
		{
			return;
		}
		
		foreach(Neuron key in _keys)
		{
			if (Input.GetButtonUp(key.getText("key")))
			{
				TimelineNeuron n = key.getChild("onKey") as TimelineNeuron;
				
				n.reset();
				n.start();
			}
		}
	}
	private void OnGuiEvent()
	{
		switch (Event.current.type) 
		{
			case EventType.KeyUp:
			{
				CheckKeys();
				break;
			}
			default:
				break;
		}
	}
	
	#endregion
	#region Constructor
	
	public KeyboardShortcuts(Neuron parent, CreationParameters parameters ) : base(parent, parameters)
	{
		_active				= this.VerifyProperty("active", false);

		RefreshKeys();
	}
	#endregion
}
