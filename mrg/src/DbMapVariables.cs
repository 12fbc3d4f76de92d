/*
 * Holds mapping variables in insertion order under generated GUID keys and exposes lookup by
 * position and enumeration. DbMapExpression reads them with foreach, which uses a snapshot from
 * GetEnumerator, and its regex search relies on positions 0 and 1.
 */
using System;
using System.Collections.Specialized;

namespace mrg
{
	/// <summary>
	/// Contains a collection of the DbMapVariable class.
	/// </summary>
	public class DbMapVariables : System.Collections.IEnumerator, System.Collections.IEnumerable
	{
		private OrderedDictionary mcolMapVariables;
		int miIndex = -1;

		public DbMapVariables()
		{
			mcolMapVariables = new OrderedDictionary();
		}

		public void Add(DbMapVariable poVariable)
		{
			mcolMapVariables.Add(Guid.NewGuid().ToString(), poVariable);
		}

		public bool Exist(int vntIndexKey) { return Exist<int>(vntIndexKey); }
		/// <summary>
		/// Returns false instead of throwing when the position lies outside 0 to Count - 1.
		/// </summary>
		bool Exist<T>(T vntIndexKey)
		{
			bool Flag = false;
			try
			{
				Flag = Item<T>(vntIndexKey) == null ? false : true;
			}
			catch (IndexOutOfRangeException)
			{
				Flag = false;
			}
			catch (ArgumentOutOfRangeException)
			{
				Flag = false;
			}
			catch (NullReferenceException)
			{
				Flag = false;
			}
			return Flag;
		}

		public DbMapVariable Item(int vntIndexKey) { return Item<int>(vntIndexKey); }
		private DbMapVariable Item<T>(T vntIndexKey)
		{
			if (vntIndexKey.GetType() == typeof(int))
				return (DbMapVariable)mcolMapVariables[Convert.ToInt32(vntIndexKey)];
			else
				return (DbMapVariable)mcolMapVariables[vntIndexKey.ToString()];
		}

		public int Count { get { return mcolMapVariables.Count; } }
		/// <summary>
		/// Copying the values into an ArrayList lets several foreach loops run without touching
		/// miIndex.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator() 
        { return new System.Collections.ArrayList(mcolMapVariables.Values).GetEnumerator(); }

		/// <summary>
		/// Uses the cursor advanced by MoveNext and cleared by Reset; read it only after MoveNext
		/// has returned true, since at -1 the indexer throws.
		/// </summary>
		public object Current
		{
			get
			{
				object loItem = null;
				if (miIndex < mcolMapVariables.Count)
					loItem = (DbMapVariable)mcolMapVariables[miIndex];
				if (loItem == null) { return null; }
				return (DbMapVariable)loItem;
			}
		}
		public bool MoveNext()
		{
			bool lContinue = false;
			if (mcolMapVariables.Count > 0)
			{
				miIndex++;
				if (miIndex < mcolMapVariables.Count) { lContinue = true; }
			}
			return lContinue;
		}
		public void Reset() { miIndex = -1; }
	}
}
