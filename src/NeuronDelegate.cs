/*
 * A neuron that runs the base handling for each message and then passes the message's name to
 * stringDelegate, if one is assigned.
 */
using UnityEngine;
using DeepThought;

public class NeuronDelegate : Neuron
{
	// Add delegates here
	public delegate void StringDelegate( string value );
	/// <summary>
	/// A multicast delegate, so several listeners can be added with +=. When it is null, messages
	/// get only the base handling.
	/// </summary>
	public StringDelegate stringDelegate;
	
	
	public NeuronDelegate( Neuron parent, CreationParameters parameters ) : base( parent, parameters )
	{
	}
	
	
	public override void onMessage( Neuron messageItem, Neuron resultItem )
	{
		base.onMessage( messageItem, resultItem );
		
		if (stringDelegate != null)
		{
			stringDelegate(messageItem.getName());
		}
	}
}
