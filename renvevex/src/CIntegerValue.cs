/*
 * Holds one integer field value with a null state, a dirty flag and change logging through an edit
 * monitor. Deserialize sets it up from one of three argument types: attribute metadata applies any
 * default and then switches to the monitor the arguments supply; a view column turns monitoring
 * off; a data-loader value stores the raw value without logging it or marking it dirty. The Value
 * and IsNullValue setters log changes, mark the instance dirty and, only when monitoring is on,
 * flag the monitor too. Only Reset clears the dirty flag.
 */
using System;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Definition for integer based field value
    /// </summary>
    public class CIntegerValue : IFieldValue, ISerializable, IObjectContext
    {
        #region Flag Definitions

        /// <summary>
        /// Enumeration for edit flags
        /// </summary>
        private enum FieldValueEditFlag
        {
            /// <summary>
            /// Flag indicating that the value has not changed
            /// </summary>
            efNoChange = 0x00,
            /// <summary>
            /// Flag set when value has changed
            /// </summary>
            efIsDirty = 0x01
        }

        #endregion

        /// <summary>
        /// Internal flags for this instance
        /// </summary>
        private FieldValueEditFlag meEditFlag;

        /// <summary>
        /// Starts as a private monitor so the setters can log before Deserialize supplies the
        /// caller's monitor; a view column sets it to null.
        /// </summary>
        private CEditMonitor moEditMonitor;
        /// <summary>
        /// If this is set, the edit monitor will be used
        /// </summary>
        private bool mbMonitorEdit = false;


        /// <summary>
        /// Default constructor
        /// </summary>
        public CIntegerValue()
        {
            moFieldValueBase = new CFieldValueBase();
            moEditMonitor = new CEditMonitor();
            moFieldValueBase.FieldType = DBFieldTypeEnum.ftInteger;
            moFieldValueBase.FieldValueType = FieldValueTypeEnum.vtInteger;
            // A new value starts as null and not dirty, with its field type and value type fixed
            // to integer.
            mbIsNullValue = true;
        }

        #region Editable Attribute Values
        /// <summary>
        /// Base for this value
        /// </summary>
        private CFieldValueBase moFieldValueBase;

        /// <summary>
        /// Curent value for this field
        /// </summary>
        int mlValue;

        /// <summary>
        /// Gets or sets the value of data current attribute
        /// </summary>
        public int Value
        {
            get
            {
                // A null value reads as 0, whatever mlValue holds.
                if (!mbIsNullValue)
                {
                    return mlValue;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // The stored raw value is logged before it is overwritten, so the first assignment
                // of 5 to a new instance logs 0 to 5. Every assignment marks the value dirty and
                // non-null, even when the number is unchanged.
                if (moEditMonitor != null)
                {
                    moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, mlValue, value);
                }
                mlValue = value;
                meEditFlag |= FieldValueEditFlag.efIsDirty;
                if (mbMonitorEdit)
                {
                    moEditMonitor.SetDirtyFlag();
                }
                mbIsNullValue = false;
            }
        }

        /// <summary>
        /// Gets whether value of current instance has been, determines whether this instance should be persisted on transaction commit or not
        /// </summary>
        public bool IsValueSet
        {
            get
            {
                return (meEditFlag & FieldValueEditFlag.efIsDirty) == FieldValueEditFlag.efIsDirty;
            }
        }

        /// <summary>
        /// Determines whether attribute value is null
        /// </summary>
        private bool mbIsNullValue;

        /// <summary>
        /// Gets whether value of current instance is null, it is mandatory for database fields but always true for view fields 
        /// </summary>
        public bool IsNullValue
        {
            get { return mbIsNullValue; }
            set
            {
                mbIsNullValue = value;
                // Setting true logs a change to 0, zeroes the value and marks it dirty. Setting
                // false only clears the flag, so the dirty state is unchanged and Value returns
                // whatever raw number was stored.
                if (mbIsNullValue)
                {
                    if (moEditMonitor != null)
                    {
                        moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, mlValue, 0);
                    }
                    mlValue = 0;
                    meEditFlag |= FieldValueEditFlag.efIsDirty;
                    if (mbMonitorEdit)
                    {
                        moEditMonitor.SetDirtyFlag();
                    }
                }
            }
        }
        #endregion


        #region IFieldValue Members


        int IFieldValue.FieldID
        {
            get { return moFieldValueBase.FieldID; }
        }


        string IFieldValue.FieldName
        {
            get { return moFieldValueBase.FieldName; }
        }

        DBFieldTypeEnum IFieldValue.FieldType
        {
            get { return moFieldValueBase.FieldType; }
        }

        FieldValueTypeEnum IFieldValue.FieldValueType
        {
            get { return moFieldValueBase.FieldValueType; }
        }

        bool IFieldValue.IsNullValue
        {
            get { return mbIsNullValue; }
        }

        bool IFieldValue.IsValueSet
        {
            get
            {
                return IsValueSet;
            }
        }

        string IFieldValue.SchemaName
        {
            get { return moFieldValueBase.SchemaName; }
        }

        string IFieldValue.ToString
        {
            get
            {
                // A null value renders as an empty string, not "0".
                if (mbIsNullValue)
                {
                    return string.Empty;
                }
                return mlValue.ToString();
            }
        }

        #endregion

        #region IObjectContext Members

        void IObjectContext.Reset()
        {
            // Reset clears the dirty flag and makes the value null. If a default exists it is
            // applied again through Value, which logs it and marks the value dirty, so a default
            // of "7" leaves Value at 7 and IsValueSet true.
            meEditFlag = FieldValueEditFlag.efNoChange;
            mbIsNullValue = true;
            if (moFieldValueBase.IsDefaultValueSet)
            {
                Value = Convert.ToInt32(moFieldValueBase.DefaultValue);
            }
        }

        #endregion

        #region ISerializable Members

        string ISerializable.Serialize()
        {
            // Nothing is serialized; the result is always an empty string.
            return string.Empty;
        }

        void ISerializable.Deserialize(IArguments poArgument)
        {
            if (poArgument is CLoadAttributeInitArgs)
            {
                CLoadAttributeInitArgs oArgument = (CLoadAttributeInitArgs)poArgument;
                IField oField = oArgument.AttributeMetadata;
                moFieldValueBase.FieldID = oField.FieldID;
                moFieldValueBase.FieldName = oField.FieldName;
                moFieldValueBase.SchemaName = oField.SchemaName;
                // The metadata must be a CFieldInteger, or this cast throws.
                CFieldInteger oIntegerField = (CFieldInteger)oArgument.AttributeMetadata;
                // The default is applied before monitoring is turned on and before the supplied
                // monitor replaces the private one. Its change is therefore logged only in the
                // private monitor, and the supplied monitor is not flagged, though this value is
                // still marked dirty.
                if (oIntegerField.IsDefaultValueSet)
                {
                    Value = oIntegerField.DefaultValue;
                    moFieldValueBase.DefaultValue = oIntegerField.DefaultValue.ToString();
                }

                mbMonitorEdit = true;
                moEditMonitor = oArgument.EditMonitor;
            }
            else if (poArgument is CLoadViewColumnArgs)
            {
                CColumn oColumn = ((CLoadViewColumnArgs)poArgument).Column;
                // For a view column the column position serves as the field ID and the column ID
                // as the schema name.
                moFieldValueBase.FieldID = oColumn.Position;
                moFieldValueBase.FieldName = oColumn.Alias;
                moFieldValueBase.SchemaName = oColumn.ColumnID;
                mbMonitorEdit = false;
                moEditMonitor = new CEditMonitor();
            }
            else if (poArgument is CLoadAttributeArgs)   //dataloader
            {
                CLoadAttributeArgs oLoadAttributeArgs = (CLoadAttributeArgs)poArgument;
                // Loaded data is written straight to the fields, skipping the setters, so it is
                // neither logged nor marked dirty. A null value stores 0 and null; anything else
                // goes through Convert.ToInt32.
                if (oLoadAttributeArgs.Value == null)
                {
                    mlValue = 0;
                    mbIsNullValue = true;
                }
                else
                {
                    mlValue = Convert.ToInt32(oLoadAttributeArgs.Value);
                    mbIsNullValue = false;
                }
            }
        }
        #endregion
    }
}
