/*
 * Loads process instances into an ordered list keyed by the process ID as text. Deserialize
 * chooses the source by argument type. A CLoadFilterArg queries the process-instance data source
 * with its filter XML, while a CLoadFromList reuses a list already fetched. Either way, each row
 * becomes a CProcess through that object's own Deserialize. Serialize does nothing and IsDirty is
 * always false, so the collection itself is never written back.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Specialized;

using wkflib;
using WkfHelper;

namespace wkfeng
{
	public class CProcessCollection : ISerializable, IEnumerable
	{
		private IWkfDataHandler moDataHandler = null;
		OrderedDictionary mcolProcess         = null;
		int               meEditMode          = (int) wkfEditModeEnum.emReadOnly;

		public CProcessCollection()
		{
			mcolProcess = new OrderedDictionary();
			meEditMode  = (int) wkfEditModeEnum.emReadOnly;
		}

		private void LoadList(IWkfDataHandler poDP, IListIterator poList)
		{
			// An empty list returns before Reset is called.
			if (poList.Count()==0)
			{
				return;
			}
		    poList.Reset();
			// One argument object serves every row, with its ListItem replaced before each
			// CProcess reads it.
			CLoadFromDataset poLoadArgument = new CLoadFromDataset();

			while (poList.GetNext())
			{
				poLoadArgument.ListItem = poList.CurrentItem();
				poLoadArgument.EditMode = (wkfEditModeEnum) meEditMode;

				ISerializable poProc = (ISerializable) new CProcess();
				poProc.Deserialize(poDP, poLoadArgument);

				// The key is ProcInstanceID as a string; a repeated ID makes OrderedDictionary.Add
				// throw ArgumentException.
				mcolProcess.Add(System.Convert.ToString(poList.CurrentItem().GetValue("ProcInstanceID")), poProc);

			}
		}

		private bool Load(IWkfDataHandler poDP, string psFilterXML)
		{
			// A filter load empties the collection first, so it replaces the contents, whereas a
			// CLoadFromList load adds to whatever is already there.
			while (mcolProcess.Count > 0)
			{
				mcolProcess.RemoveAt(0);
			}
			
			IProcInstanceDP poProcInstanceDP = (IProcInstanceDP) poDP.GetDataSource(DataSourceEnum.seProcessInstance);

			IListIterator poList = poProcInstanceDP.Load(psFilterXML);
			
			// A null list counts as success and leaves the collection empty.
			if (poList==null)
			{
				return true;
			}

			LoadList(poDP, poList);

			
			return true;
		}

		public IEnumerator GetEnumerator() 
		{ 
			return mcolProcess.Values.GetEnumerator(); 
		}
		
		public int Count
		{
			get { return mcolProcess.Count; }
		}

		public bool IsDirty
		{
			get{ return ((ISerializable)this).IsDirty; }
		}

		/// <summary>
		/// Treats the int as a position in load order, matching Item(int).
		/// </summary>
		public bool Exist(int piIndexKey)
		{
			return piIndexKey < mcolProcess.Count;
		}

		public bool Exist(String psIndexKey)
		{
			return mcolProcess.Contains(psIndexKey);
		}

		public CProcess Item(int piIndexKey)
		{
			return (CProcess)mcolProcess[piIndexKey];
		}
		
		/// <summary>
		/// For a missing key, the OrderedDictionary indexer gives null.
		/// </summary>
		public CProcess Item(string psIndexKey)
		{
			return (CProcess)mcolProcess[psIndexKey];
		}

		#region ISerializable
		void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
		{
			moDataHandler = poProvider;

			if (poArgument is CLoadFilterArg)
			{
				CLoadFilterArg poLoadArgument = (CLoadFilterArg)poArgument;
				Load(poProvider, poLoadArgument.FilterXML());
			}
			else if (poArgument is CLoadFromList)
			{
				CLoadFromList poLoadArgument = (CLoadFromList)poArgument;
				LoadList(poProvider, poLoadArgument.List);
			}
		}

		void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
		}
		bool ISerializable.IsDirty
		{
			get
			{
				return false;
			}
		}
		#endregion
	}
}
