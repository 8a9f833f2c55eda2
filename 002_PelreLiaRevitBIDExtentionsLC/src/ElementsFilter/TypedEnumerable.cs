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
		/// A single enumerator is captured and shared, so every GetEnumerator call continues from
		/// wherever that enumerator currently stands.
		/// </summary>
		IEnumerator iterator;

		public TypedEnumerable(IEnumerable enumerable)
		{
			this.iterator = enumerable.GetEnumerator();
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
			return new TypedEnumerator<T>(this.iterator) as IEnumerator<T>;
		}
	}
}
