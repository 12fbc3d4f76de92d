/*
 * Holds one split instance of a workflow run and persists it through the split-instance data
 * source. It links a parent split, thread, path and process, and carries a split type and state.
 * Setters take effect only while the object is new, and each accepted edit marks it dirty. State
 * changes go through ChangeState and the shared split policy, and they also count toward IsDirty.
 * Serialize inserts a new split and records its ID, or updates an existing one, without validating
 * anything first.
 */
using System.Data;

using Renrato.Common;
using WkfHelper;

namespace wkfeng
{
	public class CSplitInstance : ISerializable
	{
		// Data members
		private string msThreadID			  = string.Empty;
		/// <summary>
		/// Replaced by aisStart in the constructor.
		/// </summary>
		private EnumSplitState meSIState      = EnumSplitState.aisClose;

		private int    mlSplitID      = -1;
		private int    mlParentSplitID= -1;
		private int    mlPathID       = -1;
		private int    mlProcessID    = -1;
		private int    mlSplitType    = -1;
		private bool   mbIsDirty	  = false;
		private bool   mbStateChanged = false;
		private wkfEditModeEnum meEditMode;

		private IWkfDataHandler moDataHandler = null;

		public CSplitInstance()
		{
			meSIState = EnumSplitState.aisStart;
			meEditMode = wkfEditModeEnum.emNew;
			mlSplitID = -1;
			mlParentSplitID = -1;
			mlPathID = -1;
			mlSplitType = -1;
			mlProcessID = -1;
		}

		#region Public interface

		public int ID
		{
			get{ return mlSplitID; }
		}

		public int SplitType 
		{
			get { return mlSplitType; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emNew)
				{
					mlSplitType = value;
					mbIsDirty = true;
				}
			}
		}

		public int ParentSplitID
		{
			get{ return mlParentSplitID; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emNew)
				{
					mlParentSplitID = value;
					mbIsDirty = true;
				}
			}
		}

		public string ThreadID
		{
			get { return msThreadID;  }
			set 
			{
				if (meEditMode == wkfEditModeEnum.emNew)
				{
					msThreadID = value;
					mbIsDirty = true;
				}
			}
		}

		public int PathID
		{
			get { return mlPathID;  }
			set 
			{
				if (meEditMode == wkfEditModeEnum.emNew)
				{
					mlPathID = value;
					mbIsDirty = true;
				}
			}
		}

		public int ProcessID
		{
			get { return mlProcessID;  }
			set 
			{
				if (meEditMode == wkfEditModeEnum.emNew)
				{
					mlProcessID = value;
					mbIsDirty = true;
				}
			}
		}

		public EnumSplitState SplitState
		{
			get { return meSIState; }
		}

		public wkfEditModeEnum EditMode
		{
			get { return meEditMode; }
		}

		public bool IsDirty
		{
			get { return ((ISerializable)this).IsDirty; }
		}

		#endregion
		

		#region Helper functions
		public bool ChangeState(EnumSplitState peState)
		{	
			// The policy decides the stored state; INVALID_STATE refuses the move and leaves the
			// current state in place.
			int eState = modPolicy.EnforceSplitStateChangePolicy((int)meSIState, (int)peState);
			if (eState!=modPolicy.INVALID_STATE)
			{
				meSIState = (EnumSplitState) eState;
				mbStateChanged = true;
			}
			else
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_STATE_CHANGE, "CSplitInstance:ChangeState");
				return false;
			}
			return true;
		}
		#endregion

		#region Helper functions

		private void ResetDirty()
		{
			mbIsDirty		= false;
			mbStateChanged	= false;
		}
		#endregion

		#region ISerializable
		bool ISerializable.IsDirty
		{
			get
			{
				// A state change alone, with no setter used, also makes the split dirty.
				return mbIsDirty || mbStateChanged;
			}
		}

		void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				CLoadFromDataset poLoadFromDBArg = (CLoadFromDataset)poArgument;
				IListItem poListItem = poLoadFromDBArg.ListItem;
				
				mlSplitID		= (int) poListItem.GetValue("SplitInstanceID");
				mlParentSplitID	= (int) poListItem.GetValue("ParentID");
				msThreadID		= (string) poListItem.GetValue("FKThreadInstanceID");
				mlPathID		= (int) poListItem.GetValue("FKPathInstanceID");
				mlProcessID		= (int) poListItem.GetValue("FKProcInstanceID");
				mlSplitType		= (int) poListItem.GetValue("SplitType");
				// The state column carries a table prefix; the boxed value must match the enum's
				// underlying type to unbox.
				meSIState		= (EnumSplitState) poListItem.GetValue("tblProcSplitInstance_State");

				// Unlike CProcess, the edit mode comes from the argument, so the loader decides
				// whether the setters stay active.
				meEditMode      = poLoadFromDBArg.EditMode;

				poLoadFromDBArg = null;
			}
			
			moDataHandler = poProvider;
		}

		void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			// get IDP to wkf input genenric table
			ISplitInstanceDP poDP = (ISplitInstanceDP)
				poProvider.GetDataSource(DataSourceEnum.seSplitInstance);

			if (meEditMode == wkfEditModeEnum.emNew)
			{
				mlSplitID = poDP.Add(mlParentSplitID, 
					msThreadID, 
					mlPathID, 
					mlProcessID, 
					meSIState, 
					mlSplitType);
				// After the insert the split moves to emEdit, so the setters stop applying and
				// later saves update the row by its new ID.
				meEditMode = wkfEditModeEnum.emEdit;
			}
			else
			{
				poDP.Update(mlSplitID, 
					mlParentSplitID, 
					msThreadID, 
					mlPathID, 
					mlProcessID,
					meSIState, 
					mlSplitType);
			}

			// The flags stay set unless the caller asks for a reset.
			if (pbResetDirtyFlag)
				this.ResetDirty();
		}
		#endregion
	}
}
