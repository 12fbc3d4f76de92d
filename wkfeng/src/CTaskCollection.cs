/*
 * Keeps a process's tasks in an insertion-ordered map keyed by their ActivityInstanceID text, and
 * gives access by position or key. Deserialize reacts to three argument types: parent info only
 * records the process ID, a filter reloads from the activity-instance data source, and a row list
 * appends tasks. Every CTask it creates is deserialized with the collection's edit mode, which
 * defaults to read-only. Serialize first pushes the recorded process ID into each task and then
 * has each task write itself, so a parent-info Deserialize has to come before Serialize.
 */
using System;
using WkfHelper;
using System.Collections;
using System.Collections.Specialized;
using System.Data;

namespace wkfeng
{
	public class CTaskCollection : ISerializable, IEnumerable
	{
		#region private instance vars
		/// <summary>
		/// Keys are ActivityInstanceID values turned into strings, for example "17".
		/// </summary>
		private OrderedDictionary mcolActivityInstance;
		private IWkfDataHandler moDataHandler;
		private int mlProcessID;
		private wkfEditModeEnum meEditMode;
		#endregion
		
		#region private methods
		
		private void LoadList(IWkfDataHandler poDP, IListIterator poList)
		{
			if (poList.Count() == 0) return;
			poList.Reset();
			ISerializable voTask;
			CLoadFromDataset voArg = new CLoadFromDataset();
			// One argument object is reused for all rows; each CTask copies the values it needs
			// during its own Deserialize call.
			while (poList.GetNext())
			{
				voArg.ListItem = poList.CurrentItem();
				voArg.EditMode = meEditMode;
				voTask = new CTask();
				voTask.Deserialize(poDP, voArg);
				// A repeated ActivityInstanceID makes OrderedDictionary.Add throw, which ends the
				// load part-way through.
				mcolActivityInstance.Add(Convert.ToString(poList.CurrentItem().GetValue("ActivityInstanceID")), voTask);
			}
		}
		
		private bool Load(IWkfDataHandler poDP, string psFilterXML)
		{
			// Cleared only for filter loads; a list load through CLoadFromList adds to the
			// existing entries.
			while (mcolActivityInstance.Count >0)
			{
				mcolActivityInstance.RemoveAt(0);
			}
			IListIterator oList;
			oList = ((IActivityInstanceDP)poDP.GetDataSource(DataSourceEnum.dsActivityInstance)).Load(psFilterXML);
			if (oList == null) return true;
			LoadList(poDP, oList);
			return true;
		}
		
		#endregion
		
		#region public methods and properties

        public CTaskCollection()
        {
            mcolActivityInstance = new OrderedDictionary();
			// Read-only is the default, so tasks loaded before any argument sets a mode cannot be
			// edited.
			meEditMode = wkfEditModeEnum.emReadOnly;
        }

        public IEnumerator GetEnumerator()
        {
            return mcolActivityInstance.Values.GetEnumerator();
        }

        public int Count { get { return mcolActivityInstance.Count; } }

        public bool Exist(int piIndexKey)
        {
            // Only the upper bound is checked: with 2 tasks, index 1 gives true and 2 gives false.
            return (piIndexKey < mcolActivityInstance.Count);
        }

        public bool Exist(string psIndexKey)
        {
            return mcolActivityInstance.Contains(psIndexKey);
        }

        public CTask Item(int piIndexKey)
        { return ((CTask)mcolActivityInstance[piIndexKey]); }

        /// <summary>
        /// Returns null when no task has that key.
        /// </summary>
        public CTask Item(string psIndexKey)
        { return ((CTask)mcolActivityInstance[psIndexKey]); }
		#endregion
		
		#region ISerializable implementation

		/// <summary>
		/// Always false; the real change tracking is held by each task.
		/// </summary>
		bool ISerializable.IsDirty
		{
			get { return false;}
		}
		
		void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
		{
			moDataHandler = poProvider;
			if (poArgument is CLoadParentInfo)
			{
				CLoadParentInfo oArg = (CLoadParentInfo)poArgument;
				// Only the process ID is recorded here; it is passed to the tasks when Serialize
				// runs.
				mlProcessID = Convert.ToInt32(oArg.Parent);
				return;
			}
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
			if (this.mcolActivityInstance != null)
			{
				CLoadParentInfo oArg = new CLoadParentInfo();
				oArg.Parent = this.mlProcessID.ToString();
				// Each task is first given the process ID and then decides for itself whether to
				// write, since a clean task returns at once.
				foreach(ISerializable voTask in this.mcolActivityInstance.Values)
				{
					voTask.Deserialize(poProvider, oArg);
					voTask.Serialize(poProvider, pbResetDirtyFlag);
				}
			}
		}
		#endregion
	}
}
