/*
 * Models one switch node of a workflow definition, such as a start, end, split or join. It is
 * filled from a data row, or assigned the owning definition's numeric ID through CLoadParentInfo.
 * A save is refused while the type is unset; otherwise it is added, taking the ID the data
 * provider returns, or updated through the switches data provider. A GUID is created the first
 * time it is read and is sent with every save.
 */
using System;
using WkfHelper;


namespace Wkfdesigner {
    public class CSwitch : ISerializable {
        #region Constructor/Destructor
        public CSwitch() {
            // The ID stays at NEW_OBJECT_ID until Serialize receives one from the provider's Add.
            mlSwitchID = modgeneral.NEW_OBJECT_ID;
            meSwitchType = EnumSwitchType.stNotSet;
            // Stays -1 until CLoadParentInfo supplies the owning definition ID.
            mlWkfDefinitionID = -1;
            meEditMode = wkfEditModeEnum.emNew;
            moDataHandler = null;
        }
        #endregion
        #region Private Members

        private int mlSwitchID;
        private EnumSwitchType meSwitchType;
        private string msDisplayName = string.Empty ;
        private string msSwitchWkfDefID = string.Empty ;
        private int mlWkfDefinitionID;
        private wkfEditModeEnum meEditMode;
        private bool mbIsDirty;
        private IWkfDataHandler moDataHandler;
        #endregion
        #region Public Member
        /// <summary>
        /// Deserialize casts the stored "SwitchType" integer straight to this enum, so these values
        /// must match the stored numbers; stNotSet fails validation.
        /// </summary>
        public enum EnumSwitchType
        {
            stStartSwitch = 2,
            stEndSwitch = 3,
            stAndSplit = 4,
            stOrSplit = 5,
            stXorSplit = 6,
            stNullSplit = 7,
            stAndJoin = 8,
            stOrJoin = 9,
            stXorJoin = 10,
            stNullJoin = 11,
            stNotSet = 0
        }
        public int ID
        {
            get { return mlSwitchID; }
        }
        public EnumSwitchType SwitchType
        {
            get { return meSwitchType; }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    Renrato.Common.modErrorHandling.RaiseError(8192, "CSwitch: SwitchType");
                meSwitchType = value;
                mbIsDirty = true;
            }
        }
        public string DisplayName
        {
            get { return msDisplayName; }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    Renrato.Common.modErrorHandling.RaiseError(8192, "CSwitch: DisplayName");
                msDisplayName = value;
                mbIsDirty = true;
            }
        }
        /// <summary>
        /// Generated on first read and cached; reading it does not mark the switch dirty, and
        /// Serialize reads it so a new switch is added with one.
        /// </summary>
        public string GUID
        {
            get
            {

                if (string.IsNullOrEmpty(msSwitchWkfDefID))
                    msSwitchWkfDefID = modgeneral.GetGUID();
                return msSwitchWkfDefID;
            }
            
        }
        #endregion

        #region Private methods
        private void ResetDirty()
        {
            mbIsDirty = false;
        }
        /// <summary>
        /// Raises error 8213 and returns false only when no switch type has been chosen.
        /// </summary>
        private bool Validate()
        {
            if (meSwitchType == EnumSwitchType.stNotSet)
            {
                Renrato.Common.modErrorHandling.RaiseError(8213, "CSwitch:Validate");
                return false;
            }

            return true;
        }
        #endregion

        #region ISerializable Members

        bool ISerializable.IsDirty
        {
            get { return mbIsDirty; }
        }

        public bool IsDirty
        {
            get { return ((ISerializable)this).IsDirty; }
        }

        public wkfEditModeEnum EditMode
        {
            get { return meEditMode; }
        }

        public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            if (poArgument is CLoadParentInfo)
            {
                CLoadParentInfo loArg = (CLoadParentInfo)poArgument;
                // The parent value is converted to an integer definition ID; nothing else in the
                // switch changes.
                mlWkfDefinitionID = Convert.ToInt32(loArg.Parent);
                loArg = null;
                return;
            }

            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset loArgument = (CLoadFromDataset)poArgument;
                IListItem loDR = loArgument.ListItem;

                // Unlike the text columns, SwitchID and SwitchType have no null fallback: they are
                // unboxed directly, so each must hold a boxed int.
                mlSwitchID = (int)loDR.GetValue("SwitchID");
                msSwitchWkfDefID = (loDR.GetValue("SwitchProcDefID") == null ? "" : loDR.GetValue("SwitchProcDefID").ToString());
                meSwitchType = (EnumSwitchType)(int)loDR.GetValue("SwitchType");
                msDisplayName = (loDR.GetValue("DisplayName") == null ? "" : loDR.GetValue("DisplayName").ToString());
                meEditMode = loArgument.EditMode;
                loArgument = null;
                moDataHandler = poProvider;
                this.ResetDirty();
            }
        }

        /// <summary>
        /// A clean switch returns at once and leaves its flags unchanged. A switch that fails
        /// validation is not written, but its dirty flag is still reset when requested.
        /// </summary>
        public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            if (((ISerializable)this).IsDirty == false)
                return;

            if (Validate())
            {
                ISwitchesDP loSwitchesDP = (ISwitchesDP)poProvider.GetDataSource(DataSourceEnum.dsSwitches);

                if (meEditMode == wkfEditModeEnum.emNew)
                {
                    // Add returns the stored ID, and switching to edit mode makes later saves call
                    // Update.
                    mlSwitchID = loSwitchesDP.Add(meSwitchType, msDisplayName, mlWkfDefinitionID, this.GUID);
                    meEditMode = wkfEditModeEnum.emEdit;
                    moDataHandler = poProvider;
                }
                else
                {
                    loSwitchesDP.Update(mlWkfDefinitionID, mlSwitchID.ToString(), meSwitchType, msDisplayName, mlWkfDefinitionID, this.GUID);
                }
                loSwitchesDP = null;
            }
            if (pbResetDirtyFlag == true)
                this.ResetDirty();
        }
        #endregion
    }
}
