using System.Collections;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.ElementsFilter {
/// <summary>
/// A wrapper for a non-generic enumerator class.
/// </summary>
public class TypedEnumerator<T> : IEnumerator<T> {

	#region Fields

	/// <summary>
	/// The wrapped enumerator. All movement and reset calls go straight to it.
	/// </summary>
	IEnumerator _iterator;

	#endregion // Fields

	#region Constructor

	/// <summary>
	/// Construct from a given enumerator object.
	/// </summary>
	public TypedEnumerator( IEnumerator iterator )
	{
		_iterator = iterator;
	}

	#endregion // Constructor

	#region Interface

	/// <summary>
	/// Reset the enumerator.
	/// </summary>
	public void Reset()
	{
		_iterator.Reset();
	}

	/// <summary>
	/// Move to the next element.
	/// </summary>
	public bool MoveNext()
	{
		return _iterator.MoveNext();
	}

	/// <summary>
	/// Dispose the enumerator.
	/// </summary>
	public void Dispose()
	{
	}

	/// <summary>
	/// Return a non-generic view of the current element.
	/// </summary>
	public object IEnumerator_Current
	{
		get
		{
			return _iterator.Current;
		}
	}

	/// <summary>
	/// Return a non-generic view of the current element.
	/// </summary>
	object IEnumerator.Current
	{
		get
		{
			return this.IEnumerator_Current;
		}
	}

	/// <summary>
	/// Return a type-safe view of the current element.
	/// </summary>
	public T Current
	{
		get
		{
			// An unchecked cast, so an element that is not a T throws InvalidCastException when
			// read, not when MoveNext is called.
			return (T) _iterator.Current;
		}
	}

	#endregion // Interface
}
}
