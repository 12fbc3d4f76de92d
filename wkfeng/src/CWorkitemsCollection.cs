/*
 * Loads workitems into an OrderedDictionary keyed by the workitem ID as a string, keeping load
 * order. The workitems come either from a filter query or from a list already fetched. Each row
 * becomes a CWorkitem filled through its own Deserialize, using the edit mode given in the load
 * argument. Items are then reached by position or ID, or enumerated in order.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using WkfHelper;

namespace wkfeng
{
	/// <summary>
	/// Summary description for CWorkitemsCollection.
	/// </summary>
	/// 
	public class CWorkitemsCollection : ISerializable, IEnumerable
      {
            /// <summary>
            /// Keys are Convert.ToString of the WorkitemID column, so a lookup by string must use
            /// the same text form; for example, 42 is stored as "42".
            /// </summary>
            private OrderedDictionary mcolWorkitems;
		private IWkfDataHandler moDataHandler;
		private wkfEditModeEnum meEditMode;

            public CWorkitemsCollection()
            {
                  mcolWorkitems = new OrderedDictionary();
            }

            private void LoadList(IWkfDataHandler poDP, IListIterator poList)
            {
                  if (poList.Count() == 0)
                        return;

                  poList.Reset();
                  // Shared across iterations; each CWorkitem reads ListItem and EditMode from it
                  // during its own Deserialize.
                  CLoadFromDataset oArg = new CLoadFromDataset();

                  while (poList.GetNext())
                  {
                        oArg.ListItem = poList.CurrentItem();
				oArg.EditMode = meEditMode;

                        ISerializable oWorkitem = new CWorkitem();
                        oWorkitem.Deserialize(poDP, oArg);

                        // OrderedDictionary.Add throws ArgumentException on a repeated key, so two
                        // rows with the same WorkitemID end the load with an exception and leave
                        // in place the items added before it.
                        mcolWorkitems.Add
                              (Convert.ToString(poList.CurrentItem().GetValue("WorkitemID")), oWorkitem);
                  }
            }

            private bool Load(IWkfDataHandler poDP, string psFilterXML)
            {
                  // Empties the collection first so Load replaces earlier contents; if the data
                  // source returns null, the collection stays empty and true is still returned.
                  while (mcolWorkitems.Count > 0)
                        mcolWorkitems.RemoveAt(0);

                  IWorkitemsDP oDP = (IWorkitemsDP)poDP.GetDataSource
                        (DataSourceEnum.dtWorkitem);
                  IListIterator oList = oDP.Load(psFilterXML);

                  if (oList == null)
                        return true;

                  LoadList(poDP, oList);

                  return true;
            }

            public IEnumerator GetEnumerator()
            {
                  return mcolWorkitems.Values.GetEnumerator();
            }

            public int Count
            {
                  get
                  {
                        return mcolWorkitems.Count;
                  }
            }

            public bool Exist(int piIndexKey)
            {
                  // Checks only the upper bound: with 2 items, indexes 0 and 1 give true and 2
                  // gives false.
                  return (piIndexKey < mcolWorkitems.Count);
            }

            public bool Exist(string psIndexKey)
            {
                  return mcolWorkitems.Contains(psIndexKey);
            }

            public CWorkitem Item(int piIndexKey)
            {
                  return (CWorkitem)mcolWorkitems[piIndexKey];
            }

            public CWorkitem Item(string psIndexKey)
            {
                  // Unknown keys give null; the int overload instead throws
                  // ArgumentOutOfRangeException past the end.
                  return (CWorkitem)mcolWorkitems[psIndexKey];
            }

            bool ISerializable.IsDirty
            {
                  get
                  {
                        return false;
                  }
            }

            void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
            {
                  moDataHandler = poProvider;

                  // Other argument types leave the items and edit mode unchanged and record only
                  // the data handler.
                  if (poArgument is CLoadFilterArg)
                  {
                        CLoadFilterArg oArg = (CLoadFilterArg)poArgument;
				meEditMode = oArg.EditMode;
                        Load(poProvider, oArg.FilterXML());

                  } else if (poArgument is CLoadFromList)
                  {
                        CLoadFromList oArg = (CLoadFromList)poArgument;
				meEditMode = oArg.EditMode;
                        LoadList(poProvider, oArg.List);
                  }
            }

            void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
            {
            }
	}
}
