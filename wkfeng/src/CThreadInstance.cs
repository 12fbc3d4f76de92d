/*
 * Holds one thread instance of a process: its thread ID, process ID and state. It also tracks
 * whether the instance is new or loaded for editing, and whether it has changed. Deserialize fills
 * the fields from a dataset row and takes the edit mode from the argument. Serialize adds the
 * thread through the thread-instance data source when it is new, takes the ID that Add returns and
 * switches to edit mode. Later saves update the stored thread by that ID.
 */
using Renrato.Common;
using WkfHelper;
using wkflib;
using wkfdp;

namespace wkfeng
{
    public class CThreadInstance : ISerializable
    {
        string msThreadID = string.Empty;
        int mlProcessID = -1;
        EnumThreadState meThreadState = EnumThreadState.tsInactive;
        /// <summary>
        /// Dirtiness is tracked in two flags, one for field edits and one for state changes.
        /// IsDirty is true when either one is set.
        /// </summary>
        bool mbIsDirty = false;
        bool mbStateChanged = false;
        wkfEditModeEnum meEditMode = wkfEditModeEnum.emNew;
        IWkfDataHandler moDataHandler;

        /// <summary>
        /// A new thread starts active in emNew mode, which replaces the tsInactive value given by
        /// the field initializer.
        /// </summary>
        public CThreadInstance()
        {
            meThreadState = EnumThreadState.tsActive;
            meEditMode = wkfEditModeEnum.emNew;
            mlProcessID = -1;
        }
        #region Property
        /// <summary>
        /// This stays empty for a new thread until Serialize receives an ID from the data source's
        /// Add.
        /// </summary>
        public string ID
        {
            get { return msThreadID; }
        }
        public int ProcessID
        {
            get { return mlProcessID; }
            // The process ID can only change while the thread is new. In any other edit mode the
            // assignment is silently ignored.
            set
            {
                if (meEditMode == wkfEditModeEnum.emNew)
                {
                    mlProcessID = value;
                    mbIsDirty = true;
                }
            }
        }
        public EnumThreadState ThreadState
        {
            get { return meThreadState; }
        }
        public bool IsDirty
        {
            get { return ((ISerializable)this).IsDirty; }
        }
        public wkfEditModeEnum EditMode
        {
            get { return meEditMode; }
        }
        #endregion
        /// <summary>
        /// The state changes only when modPolicy returns a state other than INVALID_STATE, and that
        /// also marks the thread dirty.
        /// </summary>
        public bool ChangeState(EnumThreadState peState)
        {
            int liNewState = modPolicy.EnforceThreadStateChangePolicy((int)meThreadState, (int)peState);
            if (liNewState != modPolicy.INVALID_STATE)
            {
                meThreadState = (EnumThreadState)liNewState;
                mbStateChanged = true;
            }
            else
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_STATE_CHANGE, "CThreadInstance:ChangeState");
                return false;
            }
            return true;
        }
        private void ResetDirty()
        {
            mbIsDirty = false;
            mbStateChanged = false;
        }


        #region ISerializable Members

        bool ISerializable.IsDirty
        {
            get { return mbIsDirty || mbStateChanged; }
        }

        /// <summary>
        /// The edit mode comes from the load argument, which decides whether a later Serialize adds
        /// or updates. The data handler is stored for any argument type.
        /// </summary>
        void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset oObjectArgument = (CLoadFromDataset)poArgument;
                IListItem oListItem = oObjectArgument.ListItem;
                // The ThreadID column is cast directly to string, and the other columns to int, so
                // other types in the row fail the cast.
                msThreadID = (string)oListItem.GetValue("ThreadID");
                mlProcessID = (int)oListItem.GetValue("FKProcInstanceID");
                meThreadState = (EnumThreadState)(int)oListItem.GetValue("State");
                meEditMode = oObjectArgument.EditMode;
            }
            moDataHandler = poProvider;
        }

        void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            IThreadInstanceDP oDPThreadInst = (IThreadInstanceDP)poProvider.GetDataSource(DataSourceEnum.dpThreadInst);
            if (meEditMode == wkfEditModeEnum.emNew)
            {
                // The values go to the data source in a fixed order: process ID first, then state.
                object[] aoValues = new object[] { mlProcessID, meThreadState};
                msThreadID = oDPThreadInst.Add(aoValues);
                // After the first save the thread counts as stored, so saving it again calls
                // Update instead of adding a duplicate.
                meEditMode = wkfEditModeEnum.emEdit;
            }
            else
            {
                object[] aoValues = new object[] { mlProcessID, meThreadState};
                oDPThreadInst.Update(msThreadID, aoValues);
            }
            // When pbResetDirtyFlag is false, both flags stay set even after a successful save.
            if (pbResetDirtyFlag == true)
                ResetDirty();
        }

        #endregion
    }
}
