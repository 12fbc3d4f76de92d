/*
 * Holds one integer bit-mask field value, with a null flag and a dirty flag, and reports changes
 * to an edit monitor when one is attached. Deserialize sets it up in one of three ways: from
 * attribute metadata, with a default value and monitoring on; from a view column, with monitoring
 * off; or from a stored value, loaded without counting as a change. The Value and IsNullValue
 * setters are the write paths that log changes and set the dirty flag.
 */
using System;
using dmsHelper;


namespace renvevex
{
    public class CBitMaskValue : IFieldValue, ISerializable, IObjectContext
    {
        /// <summary>
        /// The flags are combined with bitwise OR, and efIsDirty stays set until Reset.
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
        private int mlValue;
        private bool mbIsNullValue;

        public CBitMaskValue()
        {
            moFieldValueBase = new CFieldValueBase();
            moFieldValueBase.FieldType = DBFieldTypeEnum.ftBitMask;
            moFieldValueBase.FieldValueType = FieldValueTypeEnum.vtInteger;
            mbIsNullValue = true;
        }

        public int Value
        {
            get
            {
                return (mlValue);
            }
            set
            {
                // The change is logged before the assignment so that the log receives the old
                // value along with the new one.
                if (moEditMonitor != null)
                    moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, mlValue, value);
                mlValue = value;
                meEditFlag = meEditFlag | FieldValueEditFlag.efIsDirty;
                // The monitor's dirty flag is raised only when attribute deserialization has
                // turned monitoring on.
                if (mbMonitorEdit == true)
                    moEditMonitor.SetDirtyFlag();
                mbIsNullValue = false;
            }
        }

        public bool IsValueSet
        {
            get
            {
                return ((meEditFlag & FieldValueEditFlag.efIsDirty) == FieldValueEditFlag.efIsDirty);
            }
        }

        public bool IsNullValue
        {
            get { return mbIsNullValue; }
            // Setting true logs the change, zeroes the value and marks it dirty; setting false
            // only clears the flag and leaves the value as it was.
            set
            {
                mbIsNullValue = value;
                if (mbIsNullValue == true)
                {
                    if (moEditMonitor != null)
                        moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, mlValue, "");
                    mlValue = 0;
                    meEditFlag = meEditFlag | FieldValueEditFlag.efIsDirty;
                    if (mbMonitorEdit == true)
                        moEditMonitor.SetDirtyFlag();
                }
            }
        }

        int IFieldValue.FieldID
        {
            get { return (moFieldValueBase.FieldID); }
        }

        string IFieldValue.FieldName
        {
            get { return (moFieldValueBase.FieldName); }
        }

        DBFieldTypeEnum IFieldValue.FieldType
        {
            get { return (moFieldValueBase.FieldType); }
        }

        FieldValueTypeEnum IFieldValue.FieldValueType
        {
            get { return (moFieldValueBase.FieldValueType); }
        }

        bool IFieldValue.IsNullValue
        {
            get { return (mbIsNullValue); }
        }

        bool IFieldValue.IsValueSet
        {
            get { return (this.IsValueSet); }
        }

        string IFieldValue.SchemaName
        {
            get { return (moFieldValueBase.SchemaName); }
        }

        string IFieldValue.ToString
        {
            get { return (mlValue.ToString()); }
        }

        /// <summary>
        /// Clears both flags, then re-applies any configured default through the Value setter,
        /// which logs the default, marks it dirty and clears null. With no default, the field ends
        /// null and unchanged.
        /// </summary>
        public void Reset()
        {
            meEditFlag = FieldValueEditFlag.efNoChange;
            mbIsNullValue = true;
            if (moFieldValueBase.IsDefaultValueSet == true)
            {
                this.Value = Convert.ToInt32(moFieldValueBase.DefaultValue);
            }
        }

        string ISerializable.Serialize()
        {
            return "";
        }

        void ISerializable.Deserialize(IArguments poArgument)
        {
            if (poArgument is CLoadAttributeInitArgs)
            {
                CLoadAttributeInitArgs poInitArgument = (CLoadAttributeInitArgs)poArgument;
                IField poField = poInitArgument.AttributeMetadata;
                moFieldValueBase.FieldID = poField.FieldID;
                moFieldValueBase.FieldName = poField.FieldName;
                moFieldValueBase.SchemaName = poField.SchemaName;

                // The metadata must be a CFieldBitMask here; any other field type fails this cast.
                CFieldBitMask poBitMaskField = (CFieldBitMask)poInitArgument.AttributeMetadata;
                // This runs before moEditMonitor and mbMonitorEdit are assigned below. The default
                // therefore sets the dirty bit but reaches a monitor only if one was attached
                // earlier.
                if (poBitMaskField.IsDefaultValueSet == true)
                {
                    this.Value = poBitMaskField.DefaultValue;
                    moFieldValueBase.DefaultValue = poBitMaskField.DefaultValue.ToString();
                }
                mbMonitorEdit = true;
                moEditMonitor = poInitArgument.EditMonitor;
            }
            else if (poArgument is CLoadViewColumnArgs)
            {
                CLoadViewColumnArgs poInitArgument = (CLoadViewColumnArgs)poArgument;
                CColumn poColumn = poInitArgument.Column;
                moFieldValueBase.FieldID = poColumn.Position;
                moFieldValueBase.FieldName = poColumn.Alias;
                moFieldValueBase.SchemaName = poColumn.ColumnID;
                mbMonitorEdit = false;
            }
            else if (poArgument is CLoadAttributeArgs)
            {
                // Writes the stored value straight into the fields, bypassing the setter, so no
                // change is logged and the dirty flag is left as it was. A null value becomes 0
                // with the null flag set.
                CLoadAttributeArgs poAttListItem = (CLoadAttributeArgs)poArgument;
                if (poAttListItem.Value == null)
                {
                    mlValue = 0;
                    mbIsNullValue = true;
                }
                else
                {
                    mlValue = Convert.ToInt32(poAttListItem.Value);
                    mbIsNullValue = false;
                }
            }
        }
    }

}
