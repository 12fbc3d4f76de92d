using System;
using System.Collections;
using System.Collections.Specialized;

namespace mrg
{
	/// <summary>
	/// Summary description for DbConditions.
	/// </summary>
	public class DbConditions : IEnumerator, IEnumerable
	{
		private OrderedDictionary mcolCondition;
		private int miIndex = -1;

		public DbConditions()
		{
			mcolCondition = new OrderedDictionary();
		}
		
		/// <summary>
		/// Add a Condition object to the collection of Conditions.
		/// </summary>
		/// <param name="poCondition"></param>
		public void Add(DbCondition poCondition)
		{
			mcolCondition.Add(Guid.NewGuid().ToString(), poCondition);
		}

		/// <summary>
		/// Check if DbCondition object identified by an index exist in the collection.
		/// </summary>
		/// <param name="vntIndexKey"></param>
		/// <returns></returns>
		public bool Exist(int vntIndexKey)
		{
			return Exist<int>(vntIndexKey);
		}
		
		/// <summary>
		/// Check if DbCondition object identified by a key exist in the collection.
		/// </summary>
		/// <param name="vntIndexKey"></param>
		/// <returns></returns>
		public bool Exist(string vntIndexKey)
		{
			return Exist<string>(vntIndexKey);
		}

		/// <summary>
		/// Returns DbCondition object identified by an index value.
		/// </summary>
		/// <param name="vntIndexKey"></param>
		/// <returns></returns>
		public DbCondition Item(int vntIndexKey)
		{
			return Item<int>(vntIndexKey);
		}
		
		/// <summary>
		/// Returns DbCondition object identified by a key value.
		/// </summary>
		/// <param name="vntIndexKey"></param>
		/// <returns></returns>
		public DbCondition Item(string vntIndexKey)
		{
			return Item<string>(vntIndexKey);
		}

		private bool Exist<T>(T vntIndexKey)
		{
			bool lbIsExist = false;

			try
			{
				lbIsExist = (Item<T>(vntIndexKey) != null);
			}
			catch (System.IndexOutOfRangeException ex)
			{
				lbIsExist = false; 
			}
			catch (System.ArgumentOutOfRangeException ex)
			{
				lbIsExist = false; 
			}
			catch (System.NullReferenceException ex)
			{
				lbIsExist = false; 
			}
			return lbIsExist;
		}

		private DbCondition Item<T>(T vntIndexKey)
		{
			if (vntIndexKey.GetType() == typeof(System.Int32))
				return (DbCondition)mcolCondition[Convert.ToInt32(vntIndexKey)];
			else
				return (DbCondition)mcolCondition[vntIndexKey.ToString()];
		}
		
		/// <summary>
		/// Return the no. of elements in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return mcolCondition.Count;
			}
		}

		/// <summary>
		/// Required to satisfy IEnumerable interface.
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			IEnumerator loEnumerator = this as IEnumerator;
			loEnumerator.Reset();
			return loEnumerator;
		}

		/// <summary>
		/// For IEnumerator implementation.
		/// </summary>
		public Object Current 
		{
			get 
			{
				return (miIndex >= mcolCondition.Count ? null : (DbCondition)mcolCondition[miIndex]);
			}
		}

		/// <summary>
		/// For IEnumerator implementation.
		/// </summary>
		/// <returns></returns>
		public bool MoveNext()
		{
			bool lbMoveNext = false;
            
			if (mcolCondition.Count > 0)
			{
				miIndex++;
				lbMoveNext = (miIndex < mcolCondition.Count);
			}

			return lbMoveNext;
		}

		/// <summary>
		/// For IEnumerator implementation.
		/// </summary>
		public void Reset()
		{
			miIndex = -1;
		}	
	}
}
