/*
 * Keeps field values in insertion order under lower-cased keys, so a value can be read by position
 * or by name without regard to case.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace renvevex
{
	/// <summary>
	/// summary of field values
	/// </summary>
	public class CFieldValueList : IEnumerable
	{
		/// <summary>
		/// The col
		/// </summary>
		OrderedDictionary mCol;

		#region "Constructors and Destructors"

		/// <summary>
		/// Initializes a new instance of the <see cref="CFieldValueList" /> class.
		/// </summary>
		public CFieldValueList()
		{
			// OrderedDictionary keeps a key lookup and the insertion order at the same time.
			mCol = new OrderedDictionary();
		}

		#endregion

		#region "Methods, Properties, and Events"

		#region Item method overloads

		/// <summary>
		/// Gets field value at the specified p index key.
		/// </summary>
		/// <param name="piIndexKey">The p index key.</param>
		/// <value></value>
		/// <returns>
		/// 	<see cref="IFieldValue" />
		/// </returns>
		public IFieldValue this[int piIndexKey]
		{
			get
			{
				// The position is the zero-based insertion order. An index outside the range
				// throws ArgumentOutOfRangeException.
				return (IFieldValue)mCol[piIndexKey];
			}
		}

		/// <summary>
		/// Gets field value at the specified p s index key.
		/// </summary>
		/// <param name="psIndexKey">Key of the p s index.</param>
		/// <value></value>
		/// <returns>
		/// 	<see cref="IFieldValue" />
		/// </returns>
		public IFieldValue this[string psIndexKey]
		{
			get
			{
				// The key is lower-cased to match AddColumn, so "Title" finds an entry added as
				// "TITLE". A missing key returns null, and a null key throws.
				return (IFieldValue)mCol[psIndexKey.ToLower()];
			}
		}

		#endregion

		/// <summary>
		/// Gets the count of field values.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get
			{
				return mCol.Count;
			}
		}
		/// <summary>
		/// Returns an enumerator that can iterate through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"></see> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator GetEnumerator()
		{
			// Values come out in the order they were added.
			return mCol.Values.GetEnumerator();
		}

		/// <summary>
		/// Adds the column.
		/// </summary>
		/// <param name="poItem">The po item.</param>
		/// <param name="psKey">The ps key.</param>
		public void AddColumn(IFieldValue poItem, string psKey)
		{
			// A key that differs from an existing one only in case throws ArgumentException,
			// because both become the same lower-cased key.
			mCol.Add(psKey.ToLower(), poItem);
		}

		#endregion
	}
}
