/*
 * Holds the value of one lookup field as a CEntityProxy and records every assignment to it.
 * Deserialize configures the object first, either from attribute metadata or from a view column.
 * Attribute metadata fixes the referenced entity type and turns on monitoring with a shared
 * CEditMonitor, while a view column turns monitoring off. A later CLoadAttributeArgs load stores a
 * value without logging anything. Assignments through Value or IsNullValue write the old and new
 * entity IDs to the monitor's change log, with 0 standing for none, and set a dirty bit that only
 * Reset clears.
 */
using System;
using System.Data;
using System.Text;
using dmsHelper;



namespace renvevex
{
    public class CLookupValue : IFieldValue, dmsHelper.ISerializable, IObjectContext
    {
        /// <summary>
        /// Used as bit flags: edits OR in efIsDirty rather than assigning it, and IsValueSet tests
        /// that bit.
        /// </summary>
        private enum FieldValueEditFlag
        {
            efNoChange = 0,
            efIsDirty = 1
        }

        private FieldValueEditFlag meEditFlag;
        private CEditMonitor moEditMonitor;
        private bool mbMonitorEdit;
        private CFieldValueBase moFieldValueBase;
        private CEntityProxy moValue;
        private bool mbIsNullValue;
        private LookupTypeMaskEnum meLookupTypeMask;
        private int mlEntityTypeCode;
        private string msEntityTypeCodeName = string.Empty;

        /// <summary>
        /// A new value starts null with no fixed referenced type, and its field kinds are set to
        /// lookup. Deserialize later replaces the monitor created here.
        /// </summary>
        public CLookupValue()
        {
            moFieldValueBase = new CFieldValueBase();
            moEditMonitor = new CEditMonitor();
            moFieldValueBase.FieldType = DBFieldTypeEnum.ftLookup;
            moFieldValueBase.FieldValueType = FieldValueTypeEnum.vtLookup;
            mbIsNullValue = true;
            mlEntityTypeCode = 0;
            msEntityTypeCodeName = string.Empty;
        }

        public CEntityProxy Value
        {
            get => moValue;
            set 
            {
                // With no fixed referenced type (code 0), the lookup type mask decides the allowed
                // codes. lmDocTypeEntity needs base type code 2 from
                // moddmsHelper.GetBaseEntityTypeCode, lmSystemEntity needs 2 to 999, and
                // lmDataListEntity needs 1000 to 1999. For example, under lmDataListEntity a code
                // of 1500 passes and 2000 throws. A rejected value throws before anything is
                // logged or stored.
                if(value != null && mlEntityTypeCode == 0) 
                { 
                    if(meLookupTypeMask == LookupTypeMaskEnum.lmDocTypeEntity) 
                    { 
                        if(moddmsHelper.GetBaseEntityTypeCode(value.EntityTypeCode) != 2) 
                        { 
                            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                        } 
                    } 
                    if(meLookupTypeMask == LookupTypeMaskEnum.lmSystemEntity) 
                    { 
                        if(value.EntityTypeCode < 2 || value.EntityTypeCode >= 1000) 
                        { 
                            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                        } 
                    } 
                    if(meLookupTypeMask == LookupTypeMaskEnum.lmDataListEntity) 
                    { 
                        if(value.EntityTypeCode < 1000 || value.EntityTypeCode >= 2000) 
                        { 
                            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                        } 
                    } 
                    if(meLookupTypeMask == LookupTypeMaskEnum.lmCustomEntity) 
                    { 
                        if(value.EntityTypeCode < 2000 || value.EntityTypeCode < 2) 
                        { 
                            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                        } 
                    } 
                } 
                else if(value != null) { 
                    // With a fixed referenced type, a proxy carrying code 0 is stamped with that
                    // type, which changes the caller's object, and any other code throws. For
                    // example, with 1005 fixed, code 0 becomes 1005 and code 1006 is refused.
                    if(value.EntityTypeCode == 0) {
                        value.EntityTypeCode = mlEntityTypeCode; 
                    } 
                    else if(value.EntityTypeCode != mlEntityTypeCode) {
                        throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                    }
                } 

                // Each branch logs the old and new EntityID, with 0 for a missing side; replacing
                // entity 7 with null logs 7 then 0. Assigning the same entity again is still
                // logged.
                if(moEditMonitor == null) 
                { 
                } 
                else if(moValue == null && value == null) 
                { 
                    moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, 0, 0); 
                } 
                else if(moValue != null && value == null) 
                { 
                    moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, moValue.EntityID, 0);
                } 
                else if(moValue == null && value != null) 
                { 
                    moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, 0, value.EntityID); 
                } 
                else 
                { 
                    moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, moValue.EntityID, value.EntityID); 
                }

                moValue = value;

                // The dirty bit is set even when the value did not change. The monitor's own dirty
                // flag is raised only when attribute initialization turned monitoring on.
                meEditFlag |= FieldValueEditFlag.efIsDirty; 
                if(mbMonitorEdit) { 
                    moEditMonitor.SetDirtyFlag(); 
                } 

                // Derived from the stored value, so after any assignment IsNullValue agrees with
                // Value being null.
                mbIsNullValue = moValue == null; 
            }
        }
        int IFieldValue.FieldID => moFieldValueBase.FieldID;

        string IFieldValue.FieldName => moFieldValueBase.FieldName;

        DBFieldTypeEnum IFieldValue.FieldType => moFieldValueBase.FieldType;

        FieldValueTypeEnum IFieldValue.FieldValueType => moFieldValueBase.FieldValueType;

        bool IFieldValue.IsNullValue => mbIsNullValue;

        bool IFieldValue.IsValueSet => IsValueSet;
        string IFieldValue.SchemaName => moFieldValueBase.SchemaName;
        /// <summary>
        /// Returns the entity's EntityIDName, or null rather than an empty string when the value is
        /// null.
        /// </summary>
        string IFieldValue.ToString
        {
            get
            {
                string lsValue = string.Empty;

                if(!mbIsNullValue)
                    lsValue = moValue.EntityIDName;
                else
                    lsValue = null;

                return lsValue;
            }
        }

        /// <summary>
        /// True once an edit has set efIsDirty; Deserialize loads never set it, so a freshly loaded
        /// value reports false.
        /// </summary>
        public bool IsValueSet => 
            !((meEditFlag & FieldValueEditFlag.efIsDirty) != FieldValueEditFlag.efIsDirty);

        public bool IsNullValue
        {
            get => mbIsNullValue;
            // Only setting true does more than store the flag: it logs the old ID (or 0) changing
            // to 0, drops the value and marks the field dirty. Setting false changes only the
            // flag; it neither logs nor supplies a value.
            set  
            {
                mbIsNullValue = value;
                if (mbIsNullValue)
                {
                    if (moEditMonitor == null)
                    {
                    }
                    else if (moValue == null)
                    {
                        moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, 0, 0);
                    }
                    else
                    {
                        moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, moValue.EntityID, 0);
                    }

                    moValue = null;
                    meEditFlag |= FieldValueEditFlag.efIsDirty;
                    if (mbMonitorEdit)
                    {
                        moEditMonitor.SetDirtyFlag();
                    }
                }
            }
        }

        /// <summary>
        /// Returns to the unedited null state without writing to the change log or touching the
        /// monitor.
        /// </summary>
        void IObjectContext.Reset()
        {
            meEditFlag = FieldValueEditFlag.efNoChange;
            mbIsNullValue = true;
            moValue = null;
        }
        void dmsHelper.ISerializable.Deserialize(dmsHelper.IArguments po_argument)
        {
            CLoadAttributeInitArgs loLoadInitAttArg;
            CLoadAttributeArgs loLoadAttArg;
            CFieldLookup loFieldLookup;
            IField loAttMetadata;
            CColumn loColumn;

            // Attribute initialization must come before a CLoadAttributeArgs load, so that
            // mlEntityTypeCode is known when the loaded value is stamped.
            if (po_argument is CLoadAttributeInitArgs)
            {
                loLoadInitAttArg = (CLoadAttributeInitArgs)po_argument;
                loAttMetadata = loLoadInitAttArg.AttributeMetadata;
                moFieldValueBase.FieldID = loAttMetadata.FieldID;
                moFieldValueBase.FieldName = loAttMetadata.FieldName;
                moFieldValueBase.SchemaName = loAttMetadata.SchemaName;
                moFieldValueBase.FieldType = (DBFieldTypeEnum)Convert.ToInt32(loAttMetadata.FieldType);
                // The metadata is cast to CFieldLookup, so initialization with metadata of any
                // other type throws InvalidCastException. msEntityTypeCodeName receives the
                // referenced type code as digits, not as a name.
                loFieldLookup = (CFieldLookup)loLoadInitAttArg.AttributeMetadata;
                meLookupTypeMask = loFieldLookup.LookupTypeMask;
                mlEntityTypeCode = loFieldLookup.ReferencedEntityTypeCode;
                msEntityTypeCodeName = loFieldLookup.ReferencedEntityTypeCode.ToString();
                mbMonitorEdit = true;
                // The caller's monitor replaces the one made in the constructor, so edits are
                // recorded in the caller's change log and dirty flag.
                moEditMonitor = loLoadInitAttArg.EditMonitor;
                loFieldLookup = null;
                loLoadInitAttArg = null;
            }
            else if (po_argument is CLoadViewColumnArgs)
            {
                loColumn = ((CLoadViewColumnArgs)po_argument).Column;
                moFieldValueBase.FieldID = loColumn.Position;
                moFieldValueBase.FieldName = loColumn.Alias;
                moFieldValueBase.SchemaName = loColumn.ColumnID;
                // Leaves no monitor at all, and monitoring is off, so edits on a column-bound
                // value reach no change log.
                mbMonitorEdit = false;
                moEditMonitor = new CEditMonitor();
            }
            else if (po_argument is CLoadAttributeArgs)
            {
                // Stores the loaded value directly, with no type check, no change log entry and no
                // dirty bit, so IsValueSet keeps its earlier result.
                loLoadAttArg = (CLoadAttributeArgs)po_argument;
                if (loLoadAttArg.Value == null)
                {
                    moValue = null;
                    mbIsNullValue = true;
                }
                else
                {
                    moValue = (CEntityProxy)loLoadAttArg.Value;
                    // A fixed referenced type overwrites whatever code the loaded proxy carried,
                    // changing the passed-in object.
                    if (mlEntityTypeCode > 0)
                    {
                        moValue.EntityTypeCode = mlEntityTypeCode;
                    }
                    mbIsNullValue = false;
                }
                loLoadAttArg = null;
            }
        }

        string dmsHelper.ISerializable.Serialize()
        {
            // Serialization through this interface always yields an empty string, so the value is
            // not written out here.
            return string.Empty;
        }
    }

}
