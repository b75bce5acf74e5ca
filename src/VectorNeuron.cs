/*
 * Keeps a cached Vector4 built from the x, y, z and w number children; onChange rebuilds the cache
 * unless the write came from the vector setter.
 */
using UnityEngine;
using DeepThought;

public class VectorNeuron : NeuronEx
{
	private bool _refreshEnabled = true;
	private Vector4 _vector;
	
	public VectorNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		RefreshVectorValue();
	}
	
	public Vector4 vector
	{
		get {return _vector; }
		set 
		{
			SetVectorValue(value);
		}
	}
	
	public float x
	{
		get{ return _vector.x; }
		// Writes the child only; the getter reads the cache, which changes only through onChange
		// or the vector setter.
		set { setValue("x", value); }
	}
	
	public float y
	{
		get{ return _vector.y; }
		set { setValue("y", value); }
	}
	
	public float z
	{
		get{ return _vector.z; }
		set { setValue("z", value); }
	}
	
	public float w
	{
		get{ return _vector.w; }
		set { setValue("w", value); }
	}
	
	private void SetVectorValue(Vector4 value)
	{
		_vector = value;
		// Any onChange fired during the four one-at-a-time writes skips rebuilding from
		// half-written children, keeping the value already stored.
		_refreshEnabled = false;
		x = value.x;
		y = value.y;
		z = value.z;
		w = value.w;
		_refreshEnabled = true;
	}

	private void RefreshVectorValue()
	{
		UnityEngine.Debug.Log("Refresh Vector!");
		_vector = new Vector4(getNumber("x"), getNumber("y"), getNumber("z"), getNumber("w"));
	}
	
	public override bool onChange(string changePath)
	{
		if (_refreshEnabled)
		{
			RefreshVectorValue();
		}
		return false;
	}
}
