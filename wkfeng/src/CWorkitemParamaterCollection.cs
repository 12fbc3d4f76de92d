/*
 * Holds the parameter values of one workitem task in an OrderedDictionary keyed by parameter name.
 * Entries keep their load order and are exposed both directly and through
 * wkflib.IParameterValueCollection. The host fills the collection through
 * ISerializable.Deserialize in one of three ways: a filter argument queries the task-parameter
 * data source, a list argument reads rows already fetched, and a task-info argument only records
 * the task ID and index. Serialize later hands those recorded IDs to each CWorkitemParameter
 * before saving it. A task-info Deserialize therefore has to come before Serialize for the
 * children to receive a real task ID.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using WkfHelper;

namespace wkfeng
{
	public class CWorkitemParamaterCollection : ISerializable, wkflib.IParameterValueCollection, IEnumerable
	{
		private IWkfDataHandler moDataHandler;
		/// <summary>
		/// Keys are the ParameterName strings exactly as read from the rows, so lookups by name are
		/// case-sensitive.
		/// </summary>
		private OrderedDictionary mColParameter;
		private int mlTaskID;
		private int mlTaskIndex;

		private wkfEditModeEnum meEditMode;

		public CWorkitemParamaterCollection()
		{
			mColParameter = new OrderedDictionary();
			meEditMode = wkfEditModeEnum.emNew;
			// -1 means no CLoadTaskInfoArg has been received yet; Serialize passes this value on
			// unchanged.
			this.mlTaskID = -1;
		}

		private void LoadList(IWkfDataHandler poDP, IListIterator poList)
		{
			if (poList.Count() == 0)
			{
				return;
			}

			poList.Reset();
			CLoadFromDataset oArg = new CLoadFromDataset();
			// One CLoadFromDataset is reused for every row, with ListItem and EditMode overwritten
			// before each parameter reads it.
			while (poList.GetNext())
			{
				oArg.ListItem = poList.CurrentItem();
				oArg.EditMode = meEditMode;

				ISerializable oParam = new CWorkitemParameter();
				oParam.Deserialize(poDP, oArg);

				// When two rows share a ParameterName the first one is kept; later ones are still
				// deserialized but then dropped, so Add never meets a duplicate key.
				if (Exist((string)poList.CurrentItem().GetValue("ParameterName")) == false)
				{
					mColParameter.Add((string)poList.CurrentItem().GetValue("ParameterName"), oParam);
				}
			}
		}

		private bool Load(IWkfDataHandler poDP, string psFilterXML)
		{
			// Clears earlier contents so a reload replaces rather than appends; a null result from
			// the data source leaves the collection empty and still returns true.
			while (mColParameter.Count > 0)
			{
				mColParameter.RemoveAt(0);
			}

			ITaskParamsDP oParamValue;

			oParamValue = (ITaskParamsDP)poDP.GetDataSource(DataSourceEnum.dtTaskParams);
			IListIterator oList = oParamValue.Load(psFilterXML);

			if (oList == null)
			{
				return true;
			}

			LoadList(poDP, oList);

			return true;

		}

		public bool Exist(int piIndexKey)
		{
			// Compares only against the upper bound: with 3 items, Exist(2) is true and Exist(3)
			// is false.
			return piIndexKey < mColParameter.Count;
		}

		public bool Exist(string psIndexKey)
		{
			return mColParameter.Contains(psIndexKey);
		}

		public CWorkitemParameter Item(int piIndexKey)
		{
			return (CWorkitemParameter)mColParameter[piIndexKey];
		}
		public CWorkitemParameter Item(string psIndexKey)
		{
			// OrderedDictionary returns null for an unknown key, so this yields null rather than
			// throwing; the int overload throws for an index past the end.
			return (CWorkitemParameter)mColParameter[psIndexKey];
		}

		public int Count
		{
			get
			{
				return mColParameter.Count;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return mColParameter.Values.GetEnumerator();
		}

		public bool IsDirty
		{
			get
			{
				return ((ISerializable)this).IsDirty;
			}
		}

		public wkfEditModeEnum EditMode
		{
			get
			{
				return meEditMode;
			}
		}

		#region IParameterValueCollection Members

		int wkflib.IParameterValueCollection.Count
		{
			get
			{
				return mColParameter.Count;
			}
		}

		wkflib.EnumObjectState wkflib.IParameterValueCollection.State
		{
			get
			{
				// Converts by underlying integer value, so each wkfEditModeEnum member maps to the
				// EnumObjectState member with the same number.
				return ((wkflib.EnumObjectState)EditMode);
			}
		}

		bool wkflib.IParameterValueCollection.Exist(int piIndexKey)
		{
			return this.Exist(piIndexKey);
		}

		bool wkflib.IParameterValueCollection.Exist(string psIndexKey)
		{
			return this.Exist(psIndexKey);
		}

		wkflib.IParameterValue wkflib.IParameterValueCollection.Item(int piIndexKey)
		{
			return (wkflib.IParameterValue)mColParameter[piIndexKey] ;
		}

		wkflib.IParameterValue wkflib.IParameterValueCollection.Item(string psIndexKey)
		{
            return (wkflib.IParameterValue)mColParameter[psIndexKey];
		}
 
		#endregion

		#region ISerializable Members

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

			// Any other argument type only records the data handler and changes nothing else.
			if (poArgument is CLoadTaskInfoArg)
			{

				CLoadTaskInfoArg oArg = (CLoadTaskInfoArg)poArgument;

				mlTaskID = oArg.TaskID;
				mlTaskIndex = oArg.TaskIndex;
			}


			else
				if (poArgument is CLoadFilterArg)
				{
					CLoadFilterArg oArg = (CLoadFilterArg)poArgument;

					meEditMode = oArg.EditMode;
					Load(poProvider, oArg.FilterXML());

				}

				else
					if (poArgument is CLoadFromList)
					{
						CLoadFromList oArg = (CLoadFromList)poArgument;
						meEditMode = oArg.EditMode;
						LoadList(poProvider, oArg.List);
					}
		}

		void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			CLoadTaskInfoArg oArg = new
			CLoadTaskInfoArg();
			oArg.TaskID = mlTaskID;
			oArg.TaskIndex = mlTaskIndex;

			foreach (ISerializable oObject in this.mColParameter.Values)
			{
				// Deserialize with the task-info argument stamps each parameter with this
				// collection's task ID and index before it is written.
				oObject.Deserialize(poProvider, oArg);
				oObject.Serialize(poProvider, pbResetDirtyFlag);
			}

			// After a save the collection reports emEdit through both EditMode and State.
			meEditMode = wkfEditModeEnum.emEdit;
		}
		#endregion
	}
}
