/*
 * Moves the scene object whose name is this neuron's text. On the initialise message and on every
 * change it finds the GameObject once, caching its transform and starting local position, then
 * writes either the position vector as the local position or the starting position plus the offset
 * vector. Position wins when both children exist, and a change path only triggers a write when it
 * names the child in use.
 */
using UnityEngine;

using DeepThought;

/// <summary>
/// Applies position or offset values from vector neurons to a named scene transform
/// </summary>
public class TransformNeuron : NeuronEx
{
	private Transform _transform;
	private VectorNeuron _position;
	private VectorNeuron _offset;
	private Vector4 _initialPosition;
	
	public TransformNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		_position = tryGetChild("position") as VectorNeuron;
		_offset = tryGetChild("offset") as VectorNeuron;
	}
	
	private bool FindTransform()
	{
		if (_transform == null)
		{
			string value = this.Text;
			GameObject go = GameObject.Find(value);
			
			if (go != null)
			{
				_transform = go.transform;
				
				// Captured at the first successful find only, so offsets are always relative to
				// this and never accumulate.
				_initialPosition = _transform.localPosition;
				UnityEngine.Debug.Log("Found transform! "+value);
				return true;
			}
			else
			{
				UnityEngine.Debug.LogWarning("Could not find transform "+value);
			}
		}
		return false;
	}
	
	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);
		
		string value = messageItem.getName();
		switch (value)
		{
		case INITIALISE_STRING:
		{
			Refresh(null);
			break;
		}
		default:
			break;
		}
	}
	
	private void Refresh(string changePath)
	{
		UnityEngine.Debug.Log("Transform change!");
		// Lookup is retried on every refresh until the object exists.
		if (_transform == null && !FindTransform())
		{
			return;
		}
		
		if (_position != null)
		{
			if (changePath == null || changePath.Contains("position"))
			{
				// The Vector4 converts to Vector3, dropping w.
				_transform.localPosition = _position.vector;
			}
		}
		else if (_offset != null)
		{
			if (changePath == null || changePath.Contains("offset"))
			{
				// Starting position (1,0,0) with offset (0,2,0) gives (1,2,0) every time, however
				// often this runs.
				_transform.localPosition = _initialPosition + _offset.vector;	
			}
		}
	}
	
	public override bool onChange(string changePath)
	{
		Refresh(changePath);
		
		return true;
	}
}
