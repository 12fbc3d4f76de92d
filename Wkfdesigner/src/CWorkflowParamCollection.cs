/*
 * Keeps the parameters of one workflow definition in insertion order, keyed by parameter name.
 * Deserialize picks its work from the argument type: some arguments only set the parent definition
 * ID, others reload the collection from a filter or from a list. Add and Remove mark the
 * collection dirty, and Remove also queues the removed IDs in a comma-separated string. Serialize
 * first deletes the queued IDs and then hands the parent ID to each parameter before saving it, so
 * the parent ID must be set before Serialize, or 0 is used.
 */
using System;
using System.Collections.Specialized;
using WkfHelper;

namespace Wkfdesigner
{
	/// <summary>
	/// Lets late-bound callers use Item as the default indexed member.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	public class CWorkflowParamCollection : WkfHelper.ISerializable, System.Collections.IEnumerable
	{
		/// <summary>
		/// OrderedDictionary allows lookup both by position and by name, which the int and string
		/// overloads below rely on.
		/// </summary>
		private OrderedDictionary mcolParameters; // local collection to hold
												// CParameter objects
		private int mlWkfDefID;
		/// <summary>
		/// Comma-separated IDs waiting for deletion; removing parameters with IDs 7 and then 12
		/// gives "7,12".
		/// </summary>
		private string msDeleted = string.Empty;
		private wkfEditModeEnum meEditMode;
		private bool mbIsDirty;


		internal CWorkflowParamCollection()
		{
			this.mcolParameters = new OrderedDictionary();
			this.meEditMode = wkfEditModeEnum.emEdit;
			this.mbIsDirty = false;
		}

		/// <summary>
		/// Wraps each list row in a CLoadFromDataset, builds a CParameter from it and adds it under
		/// the row's "ParameterName" value. It does not clear existing entries, and a name already
		/// present makes OrderedDictionary.Add throw ArgumentException. Setting poList to null
		/// through ref also clears the caller's variable.
		/// </summary>
		private void LoadList(WkfHelper.IWkfDataHandler poDP, ref IListIterator poList)
		{
			WkfHelper.ISerializable loParam = null;
			if (poList == null)
			{
				return;
			}
			poList.Reset();
			var loLoadParentID = new CLoadFromDataset();
			while (poList.GetNext())
			{
				loLoadParentID.ListItem = (poList.CurrentItem());
				loParam = new CParameter();
				loParam.Deserialize(poDP, loLoadParentID);
				this.mcolParameters.Add((string) poList.CurrentItem().GetValue("ParameterName"), loParam);
				loParam = null;
			}
			loLoadParentID = null;
			poList = null;
		}

		private bool Load(WkfHelper.IWkfDataHandler poDP, string psFilterXML)
		{
			// Clears the entries one at a time without recording them in msDeleted, so a reload
			// never queues database deletes.
			while (this.mcolParameters.Count > 0)
			{
				this.mcolParameters.RemoveAt(0);
			}
			var loList = ((IProcessParamsDP) poDP.GetDataSource(DataSourceEnum.edsWkfProcessParams)).Load(psFilterXML);
			if (loList == null)
			{
				// Both paths return true; a null list just leaves the collection empty.
				return true;
			}
			this.LoadList(poDP, ref loList);
			return true;
		}

		/// <summary>
		/// Keyed by Name, so two parameters with the same name cannot be added;
		/// OrderedDictionary.Add throws ArgumentException.
		/// </summary>
		public void Add(CParameter poParameter)
		{
			if (this.meEditMode == wkfEditModeEnum.emReadOnly)
			{
				Renrato.Common.modErrorHandling.RaiseError(8192, "CWorkflowParamCollection:Add", System.Array.Empty<string>());
			}
			// add the item to the collection
			this.mcolParameters.Add(poParameter.Name, poParameter);
			this.mbIsDirty = true;
		}
		public void Remove(int vntindexKey)
		{
			if (this.meEditMode == wkfEditModeEnum.emReadOnly)
			{
				Renrato.Common.modErrorHandling.RaiseError(8192, "CWorkflowParamCollection:Remove", System.Array.Empty<string>());
			}
			// Store the delete items in the delete string which contains the items which are required to be
			// deleted from the database
			var loParameter = (CParameter) this.mcolParameters[vntindexKey];
			// Only parameters with a non-empty name have their ID queued for deletion; others are
			// simply dropped from memory.
			if (loParameter.Name.Length != 0)
			{
				if (String.IsNullOrEmpty(this.msDeleted))
				{
					this.msDeleted += loParameter.ID;
				}
				else
				{
					this.msDeleted = this.msDeleted + "," + loParameter.ID;
				}
			}
			loParameter = null;
			// Removing by position shifts every later entry down by one.
			this.mcolParameters.RemoveAt(vntindexKey);
			this.mbIsDirty = true;
		}
		public void Remove(string vntindexKey)
		{
			if (this.meEditMode == wkfEditModeEnum.emReadOnly)
			{
				Renrato.Common.modErrorHandling.RaiseError(8192, "CWorkflowParamCollection:Remove", System.Array.Empty<string>());
			}
			// Store the delete items in the delete string which contains the items which are required to be
			// deleted from the database
			var loParameter = (CParameter) this.mcolParameters[vntindexKey];
			if (loParameter.Name.Length != 0)
			{
				if (String.IsNullOrEmpty(this.msDeleted))
				{
					this.msDeleted += loParameter.ID;
				}
				else
				{
					this.msDeleted = this.msDeleted + "," + loParameter.ID;
				}
			}
			loParameter = null;
			this.mcolParameters.Remove(vntindexKey);
			this.mbIsDirty = true;
		}

		public int Count
		{
			get
			{
				return mcolParameters.Count;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return mcolParameters.Values.GetEnumerator();
		}
        public bool IsDirty
        {
            get
			{
				return ((WkfHelper.ISerializable) this).IsDirty;
			}
		}

        public wkfEditModeEnum EditMode
		{
			get
			{
				return this.meEditMode;
			}
		}

		/// <summary>
		/// Returns true if the collection's own flag is set, otherwise checks each parameter and
		/// stops at the first dirty one.
		/// </summary>
		bool WkfHelper.ISerializable.IsDirty
		{
			get
			{
				WkfHelper.ISerializable loParameter = null;
				bool bIsDirty = false;
				bIsDirty = mbIsDirty;
				if (!bIsDirty)
				{
					foreach (WkfHelper.ISerializable loParameter_loopVariable in mcolParameters.Values)
					{
						loParameter = loParameter_loopVariable;
						bIsDirty = loParameter.IsDirty;
						if (bIsDirty)
						{
							break;
						}
					}
				}
				return bIsDirty;
			}
		}

		/// <summary>
		/// Checks the range first, so an out-of-range index returns false instead of throwing.
		/// </summary>
		public bool Exist(int vntindexKey)
		{
			return (vntindexKey >= 0 && vntindexKey < mcolParameters.Count && mcolParameters[vntindexKey] != null);
		}
		public bool Exist(string vntindexKey)
		{
			// OrderedDictionary returns null for a missing key, which gives false here; a null key
			// throws ArgumentNullException.
			return (mcolParameters[vntindexKey] != null);
		}
		public CParameter Item(int vntindexKey)
		{
			return (CParameter) this.mcolParameters[vntindexKey];
		}
		public CParameter Item(string vntindexKey)
		{
			return (CParameter) this.mcolParameters[vntindexKey];
		}


		/// <summary>
		/// Argument types other than the four handled here are ignored. The filter and list
		/// branches clear pending deletes and adopt the argument's edit mode. The filter branch
		/// replaces the contents, while the list branch appends to them.
		/// </summary>
		public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
		{
			CLoadWkfDefinition loLoadDefinition = null;
			CLoadParentInfo loLoadParentID = null;
			CLoadFromList loLoadList = null;
			CLoadFilterArg loLoadFilter = null;
			if (poArgument is CLoadWkfDefinition)
			{
				//the parent ID is the Workflow Definition ID
				loLoadDefinition = (CLoadWkfDefinition) poArgument;
				this.mlWkfDefID = loLoadDefinition.WkfDefinition.ID;
				loLoadDefinition = null;
			}
			else if (poArgument is CLoadFilterArg)
			{
				this.msDeleted = "";
				loLoadFilter = (CLoadFilterArg) poArgument;
				this.meEditMode = loLoadFilter.EditMode;
				this.Load(poProvider, loLoadFilter.FilterXML());
				loLoadFilter = null;
			}

			else if (poArgument is CLoadFromList)
			{
				this.msDeleted = "";
				loLoadList = (CLoadFromList) poArgument;
				this.meEditMode = loLoadList.EditMode;
				IListIterator loList = loLoadList.List;
				this.LoadList(poProvider, ref loList);
				loLoadList = null;
			}
			else if (poArgument is CLoadParentInfo)
			{
				loLoadParentID = (CLoadParentInfo) poArgument;
				// Parent is held as a string, so it is converted; a non-numeric value makes
				// Convert.ToInt32 throw FormatException.
				this.mlWkfDefID = System.Convert.ToInt32(loLoadParentID.Parent);
				loLoadParentID = null;
			}
		}

		/// <summary>
		/// Pending deletes run before the saves. Each parameter is then given the parent definition
		/// ID through Deserialize and saved, and the collection's own dirty flag is cleared only
		/// when pbResetDirtyFlag is true.
		/// </summary>
		public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			IProcessParamsDP loProcessParamDP = null;
			WkfHelper.ISerializable loParameter = null;
			if (this.msDeleted.Length > 0)
			{
				loProcessParamDP = (IProcessParamsDP) poProvider.GetDataSource(DataSourceEnum.edsWkfProcessParams);
				// Splits on the comma character; "7,12" leads to Delete(7) and then Delete(12).
				foreach (string sDelete in this.msDeleted.Split(","[0]))
				{
					loProcessParamDP.Delete(System.Convert.ToInt32(sDelete));
				}
				loProcessParamDP = null;
				// Cleared after the deletes so a second Serialize does not send them again.
				this.msDeleted = string.Empty;
			}
			// One argument object carries the same parent ID to every parameter.
			var loLoadParentID = new CLoadParentInfo();
			loLoadParentID.Parent = this.mlWkfDefID.ToString();
			foreach (WkfHelper.ISerializable loParameter_loopVariable in mcolParameters.Values)
			{
				loParameter = loParameter_loopVariable;
				loParameter.Deserialize(poProvider, loLoadParentID);
				loParameter.Serialize(poProvider, pbResetDirtyFlag);
			}
			loLoadParentID = null;
			if (pbResetDirtyFlag)
			{
				this.mbIsDirty = false;
			}
		}
	}
}
