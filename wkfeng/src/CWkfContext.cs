/*
 * Holds one workflow process instance: who started it, its definition, process and parent IDs, and
 * its parameters. Deserialize sets these from a parent-info argument (definition ID), a
 * process-info argument (process ID) or a data row (all fields, read-only afterwards), and always
 * stores the data handler. Parameters are loaded lazily through that handler on first access.
 * Initiator and parent fields can change only while the context is new, and Serialize writes the
 * parameters only when the context is new and its parameters have been loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Renrato.Common;

namespace wkfeng
{
    public class CWkfContext : WkfHelper.ISerializable
    {
        /// <summary>
        /// Null until Parameters is first read; loads that change the identity set it back to null
        /// so it is built again.
        /// </summary>
        private CProcessParameterCollection mcolParameters;
        private String msInitiatorName = String.Empty;
        private String msInitiatorType = String.Empty;
        private String msInitiatorID = String.Empty;
        private Int32 mlProcessID;
        private Int32 mlWkfDefinitionID;
        private Int32 mlParentID;
        private WkfHelper.IWkfDataHandler moDataHandler;
        private bool mbIsDirty;
        private wkfEditModeEnum meEditMode;

        /// <summary>
        ///Class initialize
        /// </summary>
        public CWkfContext()
        {
            this.mlProcessID = -1;
            this.mlWkfDefinitionID = -1;
            this.mlParentID = -1;
            // Initiator fields start as "System", so a new context passes the check for empty
            // initiator fields until a caller changes them.
            this.msInitiatorName = "System";
            this.msInitiatorType = "System";
            this.msInitiatorID = "System";
            this.meEditMode = wkfEditModeEnum.emNew;
        }

        public CProcessParameterCollection Parameters
        {
            get
            {
                if (mcolParameters == null)
                {
                    // Needs the handler stored by an earlier Deserialize, and loads using the
                    // definition and process IDs current at first access.
                    WkfHelper.IProcInstanceParamsDP oDP = (WkfHelper.IProcInstanceParamsDP)moDataHandler.GetDataSource(WkfHelper.DataSourceEnum.wkfProcInstParams);
                    CLoadFromList loLoad = new CLoadFromList();
                    loLoad.List = oDP.LoadProcessInstanceParams(mlWkfDefinitionID, mlProcessID);
                    loLoad.EditMode = meEditMode;
                    mcolParameters = new CProcessParameterCollection();
                    ((WkfHelper.ISerializable)mcolParameters).Deserialize(moDataHandler, loLoad);
                }
                return mcolParameters;
            }
        }

        public Int32 ProcessID
        {
            get
            {
                return this.mlProcessID;
            }
        }
        public Int32 WkfDefinitionID
        {
            get
            {
                return this.mlWkfDefinitionID;
            }
        }

        public Int32 ParentID
        {
            get
            {
                return this.mlParentID;
            }
            set
            {
                // Ignored unless the context is new, so after a row load or a save the change is
                // quietly dropped.
                if (this.meEditMode == wkfEditModeEnum.emNew)
                {
                    this.mlParentID = value;
                    this.mbIsDirty = true;
                }
            }
        }

        public String InitiatorID
        {
            get
            {
                return this.msInitiatorID;
            }
            set
            {
                if (this.meEditMode == wkfEditModeEnum.emNew)
                {
                    // The input is trimmed before it is stored; an all-blank ID becomes empty and
                    // then fails Validate.
                    this.msInitiatorID = value.Trim();
                    this.mbIsDirty = true;
                }
            }
        }

        public String InitiatorType
        {
            get
            {
                return this.msInitiatorType;
            }
            set
            {
                if (this.meEditMode == wkfEditModeEnum.emNew)
                {
                    this.msInitiatorType = value.Trim();
                    this.mbIsDirty = true;
                }
            }
        }

        public String InitiatorName
        {
            get
            {
                return this.msInitiatorName;
            }
            set
            {
                if (this.meEditMode == wkfEditModeEnum.emNew)
                {
                    this.msInitiatorName = value.Trim();
                    this.mbIsDirty = true;
                }
            }
        }

        // a property of a ISerializable
        public bool IsDirty
        {
            get
            {
                return ((WkfHelper.ISerializable)this).IsDirty;
            }

        }

        // a property of a ISerializable
        public wkfEditModeEnum EditMode
        {
            get
            {
                return this.meEditMode;
            }
        }

        private void ResetDirty()
        {
            this.mbIsDirty = false;
        }

        /// <summary>
        /// Returns false after raising an error for the first initiator field that is empty, or for
        /// the first required parameter without a value, in collection order.
        /// </summary>
        private bool Validate()
        {
            // Validate the int, string and required parameters.
            if (String.IsNullOrEmpty(this.msInitiatorID) || String.IsNullOrEmpty(this.msInitiatorName) || String.IsNullOrEmpty(this.msInitiatorType))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_INITIATOR_NOTSET, "CWkfContext:Validate");
                return false;
            }
            // Reading Parameters here can trigger the lazy load.
            foreach (CProcessParameter poItem in this.Parameters)
            {
                if (poItem.Required && poItem.IsNullValue)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_REQUIERD_PARAMETER_NOTSET, "CWkfContext:Validate", poItem.DisplayName);
                    return false;
                }
            }
            return true;
        }

        #region ISerializable Members
        bool WkfHelper.ISerializable.IsDirty
        {
            get
            {
                return this.mbIsDirty;
            }
        }

        void WkfHelper.ISerializable.Deserialize(WkfHelper.IWkfDataHandler poProvider, WkfHelper.IArgument poArgument)
        {
            if (poArgument is CLoadParentInfo)
            {
                // A new definition makes the cached parameters stale, so they are dropped and
                // loaded again on next access.
                this.mcolParameters = null;
                mlWkfDefinitionID = -1;
                mlParentID = -1;
                CLoadParentInfo argParentInfo = (CLoadParentInfo)poArgument;
                mlWkfDefinitionID = Convert.ToInt32(argParentInfo.Parent);
            }
            else if (poArgument is CLoadProcessInfoArg)
            {
                CLoadProcessInfoArg argProcessInfo = (CLoadProcessInfoArg)poArgument;
                // Only the process ID changes; the cached parameters are not reset here.
                mlProcessID = argProcessInfo.ProcessID;
                argProcessInfo = null;
            }
            else if (poArgument is CLoadFromDataset)
            {
                this.mcolParameters = null;

                CLoadFromDataset oRow = (CLoadFromDataset)poArgument;
                WkfHelper.IListItem oItem = oRow.ListItem;
                this.mlProcessID = (Int32)oItem.GetValue("ProcInstanceID");
                this.mlWkfDefinitionID = (Int32)oItem.GetValue("FKProcDefID");

                // A parent ID that is null or 0 means no parent and is stored as -1.
                if (oItem.GetValue("FKParentProcInstanceID") == null)
                {
                    this.mlParentID = -1;
                }
                else
                {
                    if ((Int32)oItem.GetValue("FKParentProcInstanceID") == 0)
                    {
                        this.mlParentID = -1;
                    }
                    else
                    {
                        this.mlParentID = (Int32)oItem.GetValue("FKParentProcInstanceID");
                    }
                }
                this.msInitiatorName = (String)oItem.GetValue("CreatorName");
                this.msInitiatorType = (String)oItem.GetValue("CreatorType");
                this.msInitiatorID = (String)oItem.GetValue("CreatorID");
                // A context loaded from a row is read-only, so its initiator and parent setters no
                // longer take effect.
                this.meEditMode = wkfEditModeEnum.emReadOnly;
            }
            // The provider is stored for every argument type, including ones not handled above.
            moDataHandler = poProvider;
        }

        void WkfHelper.ISerializable.Serialize(WkfHelper.IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            // Nothing is written, and the dirty flag stays as it is, unless the context is new and
            // its parameters were loaded.
            if (this.meEditMode == wkfEditModeEnum.emNew && this.mcolParameters != null)
            {
                if (this.meEditMode == wkfEditModeEnum.emNew)
                {
                    CLoadParentInfo oLoad = new CLoadParentInfo();
                    // The collection passes this process ID to each parameter before the
                    // parameters are written.
                    oLoad.Parent = this.mlProcessID.ToString();
                    CProcessParameterCollection oColParam = this.Parameters;
                    ((WkfHelper.ISerializable)oColParam).Deserialize(poProvider, oLoad);
                    ((WkfHelper.ISerializable)oColParam).Serialize(poProvider, pbResetDirtyFlag);
                    // After one save the context is read-only, so a second Serialize writes
                    // nothing.
                    this.meEditMode = wkfEditModeEnum.emReadOnly;
                }
                if (pbResetDirtyFlag)
                {
                    ResetDirty();
                }
            }
        }
        #endregion
    }
}
