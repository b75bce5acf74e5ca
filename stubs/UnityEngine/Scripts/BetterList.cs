// Stand-in for the outside BetterList<T> script: a list whose indexer reaches its whole buffer, not just the first Count items.
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
	private T[] _buffer;
	private int _size;

	public BetterList() : this(32)
	{
	}

	public BetterList(int capacity)
	{
		_buffer = new T[capacity > 0 ? capacity : 1];
	}

	public int Count
	{
		get { return _size; }
	}

	public T this[int index]
	{
		get { return _buffer[index]; }
		set { _buffer[index] = value; }
	}

	public void Add(T item)
	{
		if (_size == _buffer.Length)
		{
			System.Array.Resize(ref _buffer, _buffer.Length * 2);
		}
		_buffer[_size++] = item;
	}

	public void Clear()
	{
		_size = 0;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < _size; i++)
		{
			yield return _buffer[i];
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
