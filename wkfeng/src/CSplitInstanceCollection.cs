/*
 * Loads split instances for a workflow into an insertion-ordered map keyed by their
 * SplitInstanceID text, and gives access to them by position or key. Deserialize chooses the
 * source from the argument type: a filter query through the split-instance data source, or a list
 * of rows that is already open. Each row becomes a CSplitInstance that is deserialized with the
 * collection's current edit mode. The collection only reads; Serialize writes nothing.
 */
using System;
using WkfHelper;
using System.Collections;
using System.Collections.Specialized;
using System.Data;

namespace wkfeng
{
	public class CSplitInstanceCollection : ISerializable, IEnumerable
	{
		#region private instance vars
		/// <summary>
		/// Keys are SplitInstanceID values turned into strings, so look-ups by key must pass the ID
		/// as text, e.g. "42".
		/// </summary>
		private OrderedDictionary mcolSplits;
		private IWkfDataHandler moDataHandler;
		private wkfEditModeEnum meEditMode;
		#endregion
		
		#region private methods
		
		/// <summary>
		/// The iterator is reset before reading, so rows already consumed are read again; a single
		/// argument object is reused for every row.
		/// </summary>
		private void LoadList(IWkfDataHandler poDP, IListIterator poList)
		{
			if (poList.Count() == 0) return;
			poList.Reset();
			ISerializable voSplit;
			CLoadFromDataset voArg = new CLoadFromDataset();
			while (poList.GetNext())
			{
				voArg.ListItem = poList.CurrentItem();
				voArg.EditMode = meEditMode;
				voSplit = new CSplitInstance();
				voSplit.Deserialize(poDP, voArg);
				// OrderedDictionary.Add throws on a duplicate key, so a list holding the same
				// SplitInstanceID twice stops the load part-way.
				mcolSplits.Add(Convert.ToString(poList.CurrentItem().GetValue("SplitInstanceID")), voSplit);
			}
		}
		
		private bool Load(IWkfDataHandler poDP, string psFilterXML)
		{
			// Empties the map first so that reloading with a new filter replaces the old entries
			// instead of adding to them.
			while (mcolSplits.Count >0)
			{
				mcolSplits.RemoveAt(0);
			}
			IListIterator oList;
			oList = ((ISplitInstanceDP)poDP.GetDataSource(DataSourceEnum.dsSplitInstance)).Load(psFilterXML);
			// A null result from the data source leaves the collection empty and still reports
			// success.
			if (oList == null) return true;
			LoadList(poDP, oList);
			return true;
		}
		
		#endregion
		
		#region public methods and properties

        public CSplitInstanceCollection()
        { mcolSplits = new OrderedDictionary(); }

        public IEnumerator GetEnumerator()
        {
            return mcolSplits.Values.GetEnumerator();
        }

        public int Count { get { return mcolSplits.Count; } }

        /// <summary>
        /// Checks only the upper bound: with 3 entries, indexes 0 to 2 give true and 3 gives false.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            return (piIndexKey < mcolSplits.Count);
        }

        public bool Exist(string psIndexKey)
        {
            return mcolSplits.Contains(psIndexKey);
        }

        public CSplitInstance Item(int piIndexKey)
        { return ((CSplitInstance)mcolSplits[piIndexKey]); }

        /// <summary>
        /// With a string key, OrderedDictionary returns null for an absent key, so this gives null
        /// rather than throwing.
        /// </summary>
        public CSplitInstance Item(string psIndexKey)
        { return ((CSplitInstance)mcolSplits[psIndexKey]); }
		#endregion
		
		#region ISerializable implementation

		/// <summary>
		/// Always false, so callers never see the collection as having changes to write.
		/// </summary>
		bool ISerializable.IsDirty
		{
			get { return false;}
		}
		
		/// <summary>
		/// Edit mode has to be set before loading, because LoadList passes it on to every split it
		/// creates.
		/// </summary>
		void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
		{
			moDataHandler = poProvider;
            if (poArgument is CLoadFilterArg)
			{
				CLoadFilterArg oArg = (CLoadFilterArg)poArgument;
				meEditMode = oArg.EditMode;
				Load(poProvider, oArg.FilterXML());
				return;
			}
			if (poArgument is CLoadFromList)
			{
				CLoadFromList oArg = (CLoadFromList)poArgument;
				meEditMode = oArg.EditMode;
				LoadList(poProvider, oArg.List);
			}
		}
		
		void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{

		}
		#endregion
	}
}
