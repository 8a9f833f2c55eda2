using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.ElementsFilter
{
	/// <summary>
	/// Gives a typed view over a non-generic sequence; each element is converted to T by
	/// TypedEnumerator.
	/// </summary>
	public class TypedEnumerable<T> : IEnumerable<T>
	{
		/// <summary>
		/// When built from an enumerator, that single enumerator is shared, so every GetEnumerator
		/// call continues from wherever it currently stands.
		/// </summary>
		IEnumerator iterator;

		IEnumerable enumerable;

		public TypedEnumerable(IEnumerable enumerable)
		{
			this.enumerable = enumerable;
		}

		public TypedEnumerable(IEnumerator iterator)
		{
			this.iterator = iterator;
		}

		public IEnumerator IEnumerable_GetEnumerator()
		{
			return GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return IEnumerable_GetEnumerator();
		}

		public IEnumerator<T> GetEnumerator()
		{
			IEnumerator source = this.enumerable != null ? this.enumerable.GetEnumerator() : this.iterator;
			return new TypedEnumerator<T>(source);
		}
	}
}
