/*
 * Holds child mapping expressions in insertion order, each under a freshly generated lowercase
 * GUID key, so callers reach them by position or by that generated key. foreach goes through
 * GetEnumerator, which walks a snapshot of the values. The explicit IEnumerator members use a
 * separate cursor stored in the collection itself.
 */
using System;
using System.Collections.Specialized;

namespace mrg
{
	/// <summary>
	/// Contains a collection of the DbMapExpression class.
	/// </summary>
	public class DbMapExpressions:System.Collections.IEnumerator, System.Collections.IEnumerable
	{
		private OrderedDictionary mcolMapExpression;
		int miIndex = -1;

		public DbMapExpressions()
		{
			mcolMapExpression = new OrderedDictionary();
		}

		public void Add(DbMapExpression poMapExpression)
		{
			// The caller supplies no key, so adding the same object twice stores it twice.
			mcolMapExpression.Add(Guid.NewGuid().ToString().ToLower(), poMapExpression);
		}

		public bool Exist(int vntIndexKey) { return Exist<int>(vntIndexKey); }
		public bool Exist(string vntIndexKey) { return Exist<string>(vntIndexKey); }
		/// <summary>
		/// Reports false instead of throwing when a position is out of range; a string key that is
		/// not present gives null from the dictionary and so also false.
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

		public DbMapExpression Item(int vntIndexKey) { return Item<int>(vntIndexKey); }
		public DbMapExpression Item(string vntIndexKey) { return Item<string>(vntIndexKey); }
		private DbMapExpression Item<T>(T vntIndexKey)
		{
			// An int argument selects by position; any other value is used as a string key.
			if (vntIndexKey.GetType() == typeof(int))
				return (DbMapExpression)mcolMapExpression[Convert.ToInt32(vntIndexKey)];
			else
				return (DbMapExpression)mcolMapExpression[vntIndexKey.ToString()];
		}

		public void Remove(int vntIndexKey) { mcolMapExpression.RemoveAt(vntIndexKey); }
		public void Remove(string vntIndexKey) { mcolMapExpression.Remove(vntIndexKey.ToLower()); }

		public int Count { get { return mcolMapExpression.Count; } }
		public System.Collections.IEnumerator GetEnumerator() 
        { return new System.Collections.ArrayList(mcolMapExpression.Values).GetEnumerator(); }

		/// <summary>
		/// Valid only after MoveNext has returned true, because before that the cursor is -1.
		/// </summary>
		object System.Collections.IEnumerator.Current
		{
			get
			{
				if (miIndex >= mcolMapExpression.Count)
					return null;
				else
					return (DbMapExpression)mcolMapExpression[miIndex];
			}
		}
		public bool MoveNext()
		{
			bool lContinue = false;
			if (mcolMapExpression.Count > 0)
			{
				miIndex++;
				if (miIndex < mcolMapExpression.Count) { lContinue = true; }
			}
			return lContinue;
		}
		void System.Collections.IEnumerator.Reset() { miIndex = -1; }
	}
}
