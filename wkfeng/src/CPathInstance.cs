/*
 * Represents one path instance of a process: its ID, parent split, owning process and state, with
 * change tracking that shows when it must be written back. The fields come from the constructor
 * for a new path or from Deserialize for a dataset row. Serialize writes them through the path
 * data source, inserting first and updating afterwards. ChangeState sends every state change
 * through the path policy, and both dirty flags stay set until a Serialize call asks for a reset.
 */
namespace wkfeng
{
    using Renrato.Common;
    using System.Data;
    using WkfHelper;

    public class CPathInstance : ISerializable
    {
        private int mlPathID;
        private int mlParentSplitID;
        private int mlProcessID;

        private bool mbIsDirty;
        private bool mbStateChanged;

        private EnumPathState mePathState = EnumPathState.psClose;
        private wkfEditModeEnum meEditMode;
        
        private IWkfDataHandler moDataHandler;

        public CPathInstance() : base()
        {
            // A new path starts open and in new mode, with -1 in each ID field until a caller or
            // the data source assigns one.
            mePathState = EnumPathState.psOpen;
            meEditMode = wkfEditModeEnum.emNew;
            mlPathID = -1;
            mlProcessID = -1;
            mlParentSplitID = -1;
        }

        public int ID
        {
            get
            {
                return mlPathID;
            }
        }
        
        public int ProcessID
        {
            get
            {
                return mlProcessID;
            }
            set
            {
                // Writes are ignored once the path is in edit mode, so the process link can only
                // be set before the first save.
                if (meEditMode == wkfEditModeEnum.emNew)
                {
                    mlProcessID = value;
                    mbIsDirty = true;
                }
            }
        }
                
        public int ParentSplitID
        {
            get
            {
                return mlParentSplitID;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emNew)
                {
                    mlParentSplitID = value;
                    mbIsDirty = true;
                }
            }
        }

        public EnumPathState PathState
        {
            get
            {
                return mePathState;
            }
        }

        public wkfEditModeEnum EditMode
        {
            get
            {
                return meEditMode;
            }
        }

        public bool IsDirty
        {
            get
            {
                return ((ISerializable)this).IsDirty;
            }
        }

        public bool ChangeState(EnumPathState peState)
        {
            // The policy maps the current and requested states to the resulting state, or to
            // INVALID_STATE when the move is not allowed.
            int liRetval = modPolicy.EnforcePathStateChangePolicy((int)mePathState, (int)peState);

            if (liRetval == modPolicy.INVALID_STATE)
            {
                // On a refused move the error is reported and the current state is kept.
                modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_STATE_CHANGE, "CPathInstance:ChangeState");
                return false;
            }
            else
            {
                mePathState = (EnumPathState)liRetval;
                // Tracked apart from mbIsDirty so that a state change alone still marks the path
                // for saving.
                mbStateChanged = true;
            }

            return true;
        }

        private void ResetDirty()
        {
            mbIsDirty = false;
            mbStateChanged = false;
        }

        bool ISerializable.IsDirty
        {
            get
            {
                return mbIsDirty || mbStateChanged;
            }
        }
        void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset loLoadFromDataset = (CLoadFromDataset)poArgument;
                IListItem loCurrentItem = loLoadFromDataset.ListItem;
                
                // The direct casts require the row to hold boxed int values under these column
                // names.
                mlPathID = (int)loCurrentItem.GetValue("PathID");
                mlParentSplitID = (int)loCurrentItem.GetValue("FKSplitInstanceID");
                mlProcessID = (int)loCurrentItem.GetValue("FKProcInstanceID");

                mePathState = (EnumPathState)((int)loCurrentItem.GetValue("State"));
                
                meEditMode = loLoadFromDataset.EditMode;
            }

            // The provider is kept for any argument type, even when no row was read.
            moDataHandler = poProvider;
        }

        void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            IPathInstanceDP loDPPathInstance = (IPathInstanceDP)poProvider.GetDataSource(DataSourceEnum.Path);

            if (meEditMode == wkfEditModeEnum.emNew)
            {
                // The first save inserts the row and takes the returned ID, then switches to edit
                // mode so later saves update that row.
                mlPathID = loDPPathInstance.Add(mlParentSplitID, mlProcessID, mePathState);
                meEditMode = wkfEditModeEnum.emEdit;
            }
            else
            {
                loDPPathInstance.Update(mlPathID, mlParentSplitID, mlProcessID, mePathState);
            }

            if (pbResetDirtyFlag)
            {
                ResetDirty();
            }
        }                
    }
    
}
