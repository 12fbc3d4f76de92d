using System;
using System.Collections;
using System.Collections.Specialized;

namespace mrg
{
	/// <summary>
	/// Summary description for DbColumnMap.
	/// </summary>
	public class DbColumnMap : IEnumerator, IEnumerable
	{
		private int miIndex = -1;
		private OrderedDictionary moColumnMap;
		
		public DbColumnMap()
		{
			moColumnMap = new OrderedDictionary();
		}

		/// <summary>
		/// Add a Map to the DbColumnMap object.
		/// </summary>
		/// <param name="poMap"></param>
		public void AddMap(DbMap poMap)
		{
			moColumnMap.Add(poMap.MapFrom.ColumnName, poMap);
		}
		
		/// <summary>
		/// Add a Map using MapExpression.
		/// </summary>
		/// <param name="poFrom"></param>
		/// <param name="poExpression"></param>
		public void AddExpressionMap(DbColumn poFrom, DbMapExpression poExpression)
		{
			DbMap loMap = new DbMap();
			loMap.MapType = DbMap.MapTypeEnum.mtExpression;
			loMap.MapFrom = poFrom;
			loMap.MapTo = poExpression;
			loMap.Position = moColumnMap.Count + 1;

			moColumnMap.Add(loMap.MapFrom.ColumnName, loMap);
		}
		
		/// <summary>
		/// Add a Map using constant as a replacement for the column.
		/// </summary>
		/// <param name="poFrom"></param>
		/// <param name="pvConstant"></param>
		public void AddConstantMap(DbColumn poFrom, object pvConstant)
		{
			DbMap loMap = new DbMap();
			loMap.MapType = DbMap.MapTypeEnum.mtConstant;
			loMap.MapFrom = poFrom;
			loMap.MapTo = pvConstant;
			loMap.Position = moColumnMap.Count + 1;

			moColumnMap.Add(loMap.MapFrom.ColumnName, loMap);
		}
		
		/// <summary>
		/// Add a Map adapt DbColumn as DbColumn.
		/// </summary>
		/// <param name="poFrom"></param>
		/// <param name="poTo"></param>
		public void AddColumnMap(DbColumn poFrom, DbColumn poTo)
		{
			DbMap loMap = new DbMap();
			loMap.MapType = DbMap.MapTypeEnum.mtColumn;
			loMap.MapFrom = poFrom;
			loMap.MapTo = poTo;
			loMap.Position = moColumnMap.Count + 1;

			moColumnMap.Add(loMap.MapFrom.ColumnName, loMap);
		}

		/// <summary>
		/// Check if DbMap object identified by an index exist in the collection.
		/// </summary>
		/// <param name="vntIndexKey"></param>
		/// <returns></returns>
		public bool Exist(int vntIndexKey)
		{
			return Exist<int>(vntIndexKey);
		}
		
		/// <summary>
		/// Check if DbMap object identified by a key exist in the collection.
		/// </summary>
		/// <param name="vntIndexKey"></param>
		/// <returns></returns>
		public bool Exist(string vntIndexKey)
		{
			return Exist<string>(vntIndexKey);
		}

		/// <summary>
		/// Returns DbMap object identified by an index value.
		/// </summary>
		/// <param name="vntIndexKey"></param>
		/// <returns></returns>
		public DbMap Item(int vntIndexKey)
		{
			return Item<int>(vntIndexKey);
		}
		
		/// <summary>
		/// Returns DbMap object identified by a key value.
		/// </summary>
		/// <param name="vntIndexKey"></param>
		/// <returns></returns>
		public DbMap Item(string vntIndexKey)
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

		private DbMap Item<T>(T vntIndexKey)
		{
			if (vntIndexKey.GetType() == typeof(System.Int32))
				return (DbMap)moColumnMap[Convert.ToInt32(vntIndexKey)];
			else
				return (DbMap)moColumnMap[vntIndexKey.ToString()];
		}
		
		/// <summary>
		/// Return the no. of elements in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return moColumnMap.Count;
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
				return (miIndex >= moColumnMap.Count ? null : (DbMap)moColumnMap[miIndex]);
			}
		}

		/// <summary>
		/// For IEnumerator implementation.
		/// </summary>
		/// <returns></returns>
		public bool MoveNext()
		{
			bool lbMoveNext = false;
            
			if (moColumnMap.Count > 0)
			{
				miIndex++;
				lbMoveNext = (miIndex < moColumnMap.Count);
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
