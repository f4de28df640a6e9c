/*
 * A growable array list that exposes its raw buffer and count. The buffer stays null until the
 * first Add or Insert, starts at 32 slots and then doubles, and removals reset freed slots to
 * default. Enumeration, Contains and IndexOf look only at the first size entries.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class BetterList<T>
{
	public T[] buffer;
	public int size;
	
	[DebuggerHidden]
	[DebuggerStepThrough]
	public IEnumerator<T> GetEnumerator()
	{
		if (buffer != null)
		{
			for (int i = 0; i < size; i++)
			{
				yield return buffer[i];
			}
		}
		yield break;
	}
	
	[DebuggerHidden]
	public T this[int i]
	{
		get
		{
			return this.buffer[i];
		}
		set
		{
			this.buffer[i] = value;
		}
	}
	
	private void AllocateMore()
	{
		// Growth: null becomes 32 slots, 32 becomes 64 and 100 becomes 200. The Max with 32 raises
		// a small buffer, such as 10, straight to 32.
		T[] newBuffer = (this.buffer == null) ? new T[32] : new T[Mathf.Max(this.buffer.Length << 1, 32)];
		if (this.buffer != null && this.size > 0)
		{
			this.buffer.CopyTo(newBuffer, 0);
		}
		this.buffer = newBuffer;
	}
	
	private void Trim()
	{
		if (this.size > 0)
		{
			if (this.size < this.buffer.Length)
			{
				// Shrinks the buffer to exactly size; an empty list drops its buffer altogether.
				T[] trimmed = new T[this.size];
				for (int i = 0; i < this.size; i++)
				{
					trimmed[i] = this.buffer[i];
				}
				this.buffer = trimmed;
			}
		}
		else
		{
			this.buffer = null;
		}
	}
	
	public void Clear()
	{
		// Keeps the buffer, so entries past size still hold their old references.
		this.size = 0;
	}
	
	public void Release()
	{
		this.size = 0;
		this.buffer = null;
	}
	
	public void Add(T item)
	{
		if (this.buffer == null || this.size == this.buffer.Length)
		{
			this.AllocateMore();
		}
		this.buffer[this.size++] = item;
	}
	
	public void Insert(int index, T item)
	{
		if (this.buffer == null || this.size == this.buffer.Length)
		{
			this.AllocateMore();
		}
		// Any index outside 0..size-1, including size itself, appends at the end instead.
		if (index > -1 && index < this.size)
		{
			int i = this.size;
			// Shifts elements up from the end; the capacity check above guarantees that slot size
			// exists.
			while (i > index)
			{
				this.buffer[i] = this.buffer[i - 1];
				i--;
			}
			this.buffer[index] = item;
			this.size++;
		}
		else
		{
			this.Add(item);
		}
	}
	
	public bool Contains(T item)
	{
		if (this.buffer == null)
		{
			return false;
		}
		for (int i = 0; i < this.size; i++)
		{
			if (this.buffer[i].Equals(item))
			{
				return true;
			}
		}
		return false;
	}
	
	public int IndexOf(T item)
	{
		if (this.buffer == null)
		{
			return -1;
		}
		for (int i = 0; i < this.size; i++)
		{
			if (this.buffer[i].Equals(item))
			{
				return i;
			}
		}
		return -1;
	}
	
	public bool Remove(T item)
	{
		if (this.buffer != null)
		{
			// Unlike Contains and IndexOf, which call Equals on each stored element, this comparer
			// also handles null elements.
			EqualityComparer<T> equalityComparer = EqualityComparer<T>.Default;
			for (int i = 0; i < this.size; i++)
			{
				if (equalityComparer.Equals(this.buffer[i], item))
				{
					this.size--;
					this.buffer[i] = default(T);
					for (int j = i; j < this.size; j++)
					{
						this.buffer[j] = this.buffer[j + 1];
					}
					// After the shift, the vacated last slot is cleared.
					this.buffer[this.size] = default(T);
					return true;
				}
			}
		}
		return false;
	}
	
	public void RemoveAt(int index)
	{
		if (this.buffer != null && index > -1 && index < this.size)
		{
			this.size--;
			this.buffer[index] = default(T);
			for (int i = index; i < this.size; i++)
			{
				this.buffer[i] = this.buffer[i + 1];
			}
			this.buffer[this.size] = default(T);
		}
	}
	
	public T Pop()
	{
		if (this.buffer != null && this.size != 0)
		{
			T result = this.buffer[--this.size];
			this.buffer[this.size] = default(T);
			return result;
		}
		// Popping an empty list returns default(T) instead of throwing.
		return default(T);
	}
	
	public T[] ToArray()
	{
		// Returns the internal buffer itself, trimmed to size, or null when the list is empty.
		this.Trim();
		return this.buffer;
	}
	
	[DebuggerStepThrough]
	[DebuggerHidden]
	public void Sort(BetterList<T>.CompareFunc comparer)
	{
		// Bubble sort. A comparer result above 0 swaps the pair, so returning positive when left
		// belongs after right sorts ascending. start moves the next pass's starting point forward
		// past the leading run that needed no swap.
		int start = 0;
		int lastIndex = this.size - 1;
		bool swapped = true;
		while (swapped)
		{
			swapped = false;
			for (int i = start; i < lastIndex; i++)
			{
				if (comparer(this.buffer[i], this.buffer[i + 1]) > 0)
				{
					T temp = this.buffer[i];
					this.buffer[i] = this.buffer[i + 1];
					this.buffer[i + 1] = temp;
					swapped = true;
				}
				else if (!swapped)
				{
					start = ((i != 0) ? (i - 1) : 0);
				}
			}
		}
	}
	public delegate int CompareFunc(T left, T right);
}
