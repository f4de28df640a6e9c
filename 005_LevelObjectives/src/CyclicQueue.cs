using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

/// <summary>
/// A fixed-capacity ring buffer. Logical index i lives at slot (_start + i) % capacity, and pushing
/// onto a full queue throws instead of overwriting.
/// </summary>
public class CyclicQueue<T>
{
	private int _start = 0;
	private int _count = 0;
	private T[] _elts;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _capacity;

	public CyclicQueue(int capacity)
	{
		this.capacity = capacity;
		this._elts = new T[capacity];
	}

	public int count
	{
		get {
			return _count;
		}
		private set {
			_count = value;
		}
	}

	public int capacity
	{
		get {
			return _capacity;
		}
		private set {
			_capacity = value;
		}
	}

	public T PeekFront()
	{
		if (this.count == 0) throw new Exception("Queue is empty");
		return this._elts[col(0)];
	}

	public T PopFront()
	{
		if (this.count == 0) throw new Exception("Queue is empty");
		int index = col(0);
		T result = _elts[index];
		// The slot is cleared so the array stops holding a reference to the removed element.
		_elts[index] = default(T);

		//removes the first element
		_start = (_start + 1) % capacity;
		count--;
		return result;
	}

	public T PeekBack()
	{
		if (this.count == 0) throw new Exception("Queue is empty");
		return this._elts[col((count - 1))];
	}

	public T PopBack()
	{
		if (this.count == 0) throw new Exception("Queue is empty");
		int index = col(count - 1);
		T result = _elts[index];
		_elts[index] = default(T);
		count--;
		return result;
	}

	public void PushBack(T elt)
	{
		if (count >= capacity) throw new Exception("Queue is full");
		// count goes up before col is called, because col rejects any index >= count.
		count++; //increment size
		this._elts[col(count - 1)] = elt;
	}

	public void PushFront(T elt)
	{

		if (count >= capacity) throw new Exception("Queue is full");
		_start--; // move front back to make from for the extra elt
		// Wraps the front back to the last slot. With capacity 4, _start 0 becomes 3.
		if (_start < 0) _start = capacity - 1;
		count++; // increase the size
		_elts[col(0)] = elt;
	}

	private int col(int i)
	{
		if (i < 0) throw new Exception("inernal error: Negative index in circular array");
		if (i >= count) throw new Exception(string.Format("Index out of bounds: {0} >= {1}", i, count));

		// _start and i are both below capacity, so one modulo always lands in range.
		return (_start + i) % capacity;
	}

	public T this[int i]
	{
		get {
			return _elts[col(i)];
		}
		private set {
			_elts[col(i)] = value;
		}
	}

	public void Insert(int index, T elt)
	{
		if (count >= capacity) throw new Exception("Queue is full");
		// increment size
		count++;

		// move all the elements after index one place to the right
		for (var i = count; --i > index;)
		{
			// Copying from the back reads each element before it is overwritten. index must be
			// from 0 to the count before insertion, and that count appends.
			this[i] = this[i - 1];
		}

		// set the elt at index
		this[index] = elt;
	}

	public void Swap(int i, int j)
	{
		int col_i = col(i);
		int col_j = col(j);

		T temp = this._elts[col_i];
		this._elts[col_i] = this._elts[col_j];
		this._elts[col_j] = temp;
	}

	public int IndexOf(T elt)
	{
		for (int i = 0; i < count; i++)
		{
			if (EqualityComparer<T>.Default.Equals(this[i], elt))
				return i;
		}
		return -1; // magic value to mean not-found
	}

	/// <summary>
	/// Only elements between the two indices shift by one, and both indices must be below count.
	/// </summary>
	public void Move(int sourceIndex, int destIndex)
	{
		if (sourceIndex < destIndex)
		{
			T temp = this[sourceIndex];
			// move all the ones on the right one place to left
			for (int i = sourceIndex; i < destIndex; i++)
			{
				this[i] = this[i + 1];
			}
			// insert at the end
			this[destIndex] = temp;
		}
		else if (sourceIndex > destIndex)
		{
			T temp = this[sourceIndex];
			// move all the ones on the left one place to right until we reach the start
			for (int i = sourceIndex; i > destIndex; i--)
			{
				this[i] = this[i - 1];
			}
			// insert at the start
			this[destIndex] = temp;
		}
	}

	public void Clear()
	{
		// Every slot is cleared, not just the live ones, so no stale references remain.
		for (int i = 0; i < _elts.Length; i++)
		{
			_elts[i] = default(T);
		}
		count = 0;
		_start = 0;
	}
}
