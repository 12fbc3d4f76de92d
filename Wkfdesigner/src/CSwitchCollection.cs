/*
 * Keeps a workflow definition's switches in insertion order under string keys and saves them as
 * one unit. Deserialize either records the parent definition ID or loads switches from a filtered
 * query or a given list. Remove records each removed switch's ID so that Serialize can delete
 * those rows first. Serialize then passes the parent ID to every remaining switch and serializes
 * it. Dirty state combines the collection's own flag with those of its switches.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using WkfHelper;
using wkflib;
using Renrato.Common;

namespace Wkfdesigner
{
	[System.Reflection.DefaultMember("Item")]
	public class CSwitchCollection : WkfHelper.ISerializable, System.Collections.IEnumerable
	{
		/// <summary>
		/// Comma-separated IDs of removed switches, for example "12,15". Cleared on each reload and
		/// after Serialize deletes them.
		/// </summary>
		string msDeleted = string.Empty;
		OrderedDictionary mcolSwitches;
		int mlWkfDefID;		
		bool mbIsDirty;
		WkfHelper.wkfEditModeEnum meEditMode;
		public CSwitchCollection()
		{
			mcolSwitches = new OrderedDictionary();
			this.meEditMode = WkfHelper.wkfEditModeEnum.emEdit;
			this.mbIsDirty = false;
		}
		public bool Exist(int vntindexKey)
		{
			// The range check makes an out-of-range position return false instead of throwing.
			return vntindexKey >= 0 && vntindexKey < mcolSwitches.Count && mcolSwitches[vntindexKey] != null;
		}
		public bool Exist(string vntindexKey)
		{
			// OrderedDictionary returns null for an absent key, so an unknown key gives false.
			return mcolSwitches[vntindexKey] != null;
		}
		public CSwitch Item(int vntindexKey)
		{
			return (CSwitch)mcolSwitches[vntindexKey];
		}
		public CSwitch Item(string vntindexKey)
		{
			return (CSwitch)mcolSwitches[vntindexKey];
		}
		/// <summary>
		/// Records the switch's ID for deletion before dropping it, then marks the collection
		/// dirty.
		/// </summary>
		public void Remove(int vntindexKey)
		{
			if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
			{
				modErrorHandling.RaiseError(8192,
					"CSwitchCollection: Remove Sub");
			}

			CSwitch loSwitch = (CSwitch)mcolSwitches[vntindexKey];
			if (string.IsNullOrEmpty(msDeleted))
			{
				msDeleted += loSwitch.ID.ToString();
			}
			else
			{
				msDeleted += "," + loSwitch.ID.ToString();
			}
			loSwitch = null;
			mcolSwitches.RemoveAt(vntindexKey);
			this.mbIsDirty = true;		
		}
		public void Remove(string vntindexKey)
		{
			if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
			{
				modErrorHandling.RaiseError(8192,
					"CSwitchCollection: Remove Sub");
			}

			CSwitch loSwitch = (CSwitch)mcolSwitches[vntindexKey];
			if (string.IsNullOrEmpty(msDeleted))
			{
				msDeleted += loSwitch.ID.ToString();
			}
			else
			{
				msDeleted += "," + loSwitch.ID.ToString();
			}
			loSwitch = null;
			mcolSwitches.Remove(vntindexKey);
			this.mbIsDirty = true;		
		}
		/// <summary>
		/// Resets the iterator and appends one CSwitch per row, keyed by SwitchProcDefID, without
		/// clearing existing entries. One load argument object is reused for every row, and a
		/// duplicate key makes Add throw.
		/// </summary>
		private void LoadList(IWkfDataHandler poDP, ref IListIterator poList)
		{
			ISerializable oSerializable = null;
			
			if(poList == null)
			{
				return;
			}
			else
			{
				poList.Reset();
			}
			
			CLoadFromDataset oLoadArg = new CLoadFromDataset();			
			while(poList.GetNext())
			{					
				oLoadArg.ListItem = poList.CurrentItem();
				oSerializable = new CSwitch();
				oSerializable.Deserialize(poDP, oLoadArg);
				mcolSwitches.Add((string)poList.CurrentItem().GetValue("SwitchProcDefID"), oSerializable);
				oSerializable = null;
			}
			
			oLoadArg = null;
			poList = null;
		}
		/// <summary>
		/// Empties the collection first, then loads the rows returned for the filter. Returns true
		/// in every path.
		/// </summary>
		private bool Load(IWkfDataHandler poDP, string psFilterXML)
		{	
			while(mcolSwitches.Count > 0)
			{					
				mcolSwitches.RemoveAt(0);
			}
			
			ISwitchesDP loDataSource = (ISwitchesDP)(poDP.GetDataSource(DataSourceEnum.dsSwitch));
			IListIterator loList = loDataSource.Load(psFilterXML);						
			if (loList == null)
			{
				return true;
			}
			LoadList(poDP, ref loList);

			return true;
		}
		public CSwitch Add(CSwitch poSwitch)
		{
			if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
			{
				modErrorHandling.RaiseError(8192,
					"CSwitchCollection:Add");
			}			
			
			// Switches added here are keyed by GUID, while loaded switches are keyed by
			// SwitchProcDefID.
			mcolSwitches.Add(poSwitch.GUID, poSwitch);
			CSwitch Add = poSwitch;			
			this.mbIsDirty = true;

			return Add;
		}
		public bool IsDirty
		{
			get	{ return ((WkfHelper.ISerializable)this).IsDirty; }
		}
		public WkfHelper.wkfEditModeEnum EditMode
		{
			get	{ return meEditMode; }
		}
		public int Count
		{
			get{ return this.mcolSwitches.Count; }
		}
		public  IEnumerator GetEnumerator()
		{
			return mcolSwitches.Values.GetEnumerator();
		}		
		/// <summary>
		/// CLoadWkfDefinition and CLoadParentInfo only set the parent ID that Serialize uses.
		/// Filter and list arguments clear pending deletions, take the edit mode and load switches.
		/// </summary>
		public void Deserialize(IWkfDataHandler poProvider, WkfHelper.IArgument poArgument)
		{
			CLoadWkfDefinition loArg = null;
			CLoadParentInfo loParentInfo = null;
			CLoadFilterArg loFilter = null;
			CLoadFromList loList = null;
			if (poArgument is CLoadWkfDefinition)
			{
				loArg = (CLoadWkfDefinition) poArgument;
				this.mlWkfDefID = loArg.WkfDefinition.ID;
				loArg = null;
			}
			else if (poArgument is CLoadParentInfo)
			{
				loParentInfo = (CLoadParentInfo) poArgument;
				this.mlWkfDefID = System.Convert.ToInt32(loParentInfo.Parent);
				loParentInfo = null;
			}
			else if (poArgument is CLoadFilterArg)
			{
				this.msDeleted = "";
				loFilter = (CLoadFilterArg) poArgument;
			
				this.meEditMode = loFilter.EditMode;
				Load(poProvider,loFilter.FilterXML());
				loFilter = null;
			}
			else if (poArgument is CLoadFromList)
			{
				this.msDeleted = "";
				loList = (CLoadFromList) poArgument;
				this.meEditMode = loList.EditMode;
				IListIterator list = loList.List;
				LoadList(poProvider, ref list);
				loList = null;
			}
		}
		/// <summary>
		/// Deletions run before saves, then every switch, dirty or not, gets the parent ID and its
		/// own Serialize call.
		/// </summary>
		public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{		
			// delete first 
			if (this.msDeleted.Length>0)
			{
				ISwitchesDP loDP = (ISwitchesDP) poProvider.GetDataSource(DataSourceEnum.dsSwitch);				
				foreach(string lsID in msDeleted.Split(','))
				{
					loDP.Delete(mlWkfDefID, lsID);
				}
				loDP = null;			
				this.msDeleted = string.Empty;
			}
			
			CLoadParentInfo loParentInfo = new CLoadParentInfo();
			loParentInfo.Parent = mlWkfDefID.ToString();
			foreach (ISerializable loSerializable in mcolSwitches.Values)
			{
				loSerializable.Deserialize(poProvider, loParentInfo);
				loSerializable.Serialize(poProvider, pbResetDirtyFlag);
			}
			loParentInfo = null;
			if(pbResetDirtyFlag)
			{
				this.mbIsDirty = false;
			}
		}
		
		/// <summary>
		/// Dirty if the collection itself changed or any switch reports dirty; the scan stops at
		/// the first dirty switch.
		/// </summary>
		bool WkfHelper.ISerializable.IsDirty
		{
			get
			{
				bool lbIsDirty = this.mbIsDirty;
				if (!lbIsDirty)
				{
					foreach (ISerializable loSerializable in mcolSwitches.Values)
					{
						if (loSerializable.IsDirty)
						{
							lbIsDirty = true;
							break;
						}
					}
				}
				return lbIsDirty;
			}
		}
	}
}
