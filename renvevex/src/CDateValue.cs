/*
 * Holds one date attribute value with a separate null flag, because the stored DateTime falls back
 * to FromOADate(0) whenever the value is null. Deserialize sets it up in one of three ways: from
 * attribute metadata (field identity, a default, and the caller's edit monitor), from a view
 * column (identity only, monitoring off), or from a loaded value that sets the date without
 * marking it dirty. Assigning Value or setting it to null writes the change to the monitor's
 * change log and raises the internal dirty flag, and also notifies the monitor when monitoring is
 * on. Reset clears the dirty and null state and then reapplies the stored default, where "0" means
 * the current UTC time.
 */
using dmsHelper;
using System;

namespace renvevex
{
    public class CDateValue : IFieldValue, ISerializable, IObjectContext
    {
        [Flags()]
        private enum FieldValueEditFlag//Used to indicate whether the attribute has been changed.
        {
            efNoChange = 0,
            efIsDirty = 1
        }

        /// <summary>
        /// This bit is only ever cleared by Reset, so IsValueSet reports any assignment since the
        /// last reset, even an assignment of the same date.
        /// </summary>
        private FieldValueEditFlag meEditFlag = FieldValueEditFlag.efNoChange;
        /// <summary>
        /// Created in the constructor so the setters have a change log before Deserialize runs; the
        /// attribute-init path replaces it with the caller's monitor.
        /// </summary>
        private CEditMonitor moEditMonitor;
        /// <summary>
        /// Stays false until an attribute-init Deserialize. It gates only SetDirtyFlag; the change
        /// log is written either way.
        /// </summary>
        private bool mbMonitorEdit;
        private CFieldValueBase moFieldValueBase;

        private bool mbIsNullValue;

        /// <summary>
        /// FromOADate(0) is the date used for null throughout: the getter returns it, and a loaded
        /// value equal to it counts as null.
        /// </summary>
        private System.DateTime mdValue = System.DateTime.FromOADate(0);
        private bool mbConvertToUTC;

        public CDateValue()
        {
            moFieldValueBase = new CFieldValueBase();
            moEditMonitor = new CEditMonitor();
            moFieldValueBase.FieldType = DBFieldTypeEnum.ftDate;//Type of the attribute value
            moFieldValueBase.FieldValueType = FieldValueTypeEnum.vtDate;
            // Starts null, so a new instance reads as FromOADate(0) until a value is assigned or
            // loaded.
            mbIsNullValue = true;

        }

        public System.DateTime Value
        {
            get
            {
                System.DateTime loValue = System.DateTime.FromOADate(0);

                if (mbIsNullValue)
                {
                    loValue = System.DateTime.FromOADate(0);
                }
                else
                {
                    loValue = mdValue;
                }
                return loValue;
            }

            set
            {
                // Logs the old mdValue before it is overwritten, even when the field was null at
                // the time.
                moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType,
                                                         mdValue, value);
                mdValue = value;
                meEditFlag = meEditFlag | FieldValueEditFlag.efIsDirty;
                if (mbMonitorEdit)
                    moEditMonitor.SetDirtyFlag();
                // Any assignment clears null, so Value = FromOADate(0) gives a non-null field
                // holding that date, while loading the same date marks the field as null.
                mbIsNullValue = false;

            }
        }

        public bool IsValueSet
        {
            get => (meEditFlag & FieldValueEditFlag.efIsDirty) == FieldValueEditFlag.efIsDirty;
        }

        public bool IsNullValue
        {
            get
            {
                return mbIsNullValue;
            }

            set
            {
                // Setting false only clears the flag, so after an earlier null the value reads as
                // FromOADate(0). Setting true logs the change, resets the date and marks the field
                // dirty.
                mbIsNullValue = value;
                if (mbIsNullValue)
                {
                    moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType,
                                                         mdValue, System.DateTime.FromOADate(0));
                    mdValue = System.DateTime.FromOADate(0);
                    meEditFlag = meEditFlag | FieldValueEditFlag.efIsDirty;
                    if (mbMonitorEdit)
                        moEditMonitor.SetDirtyFlag();
                }
            }
        }

        int IFieldValue.FieldID => moFieldValueBase.FieldID;

        string IFieldValue.FieldName => moFieldValueBase.FieldName;

        DBFieldTypeEnum IFieldValue.FieldType => moFieldValueBase.FieldType;

        FieldValueTypeEnum IFieldValue.FieldValueType => moFieldValueBase.FieldValueType;

        bool IFieldValue.IsNullValue => mbIsNullValue;

        bool IFieldValue.IsValueSet => IsValueSet;

        string IFieldValue.SchemaName => moFieldValueBase.SchemaName;

        string IFieldValue.ToString
        {
            get
            {
                string loValue = string.Empty;
                // A null value renders as an empty string; otherwise the date is formatted with
                // DateTime.ToString in the current culture.
                if (!mbIsNullValue)
                {
                    loValue = mdValue.ToString();
                }
                else
                {
                    loValue = string.Empty;
                }
                return loValue;
            }
        }

        // Reset the value field to its initial value
        void IObjectContext.Reset()
        {
            // Cleared before the default is applied, but the Value setter sets efIsDirty again.
            // For example, with default "0" the field ends holding the current UTC time, non-null,
            // and IsValueSet is true.
            meEditFlag = FieldValueEditFlag.efNoChange;
            mbIsNullValue = true;
            if (moFieldValueBase.IsDefaultValueSet)
            {
                // "0" is the marker Deserialize stores when the metadata sets the system date as
                // the default.
                if (moFieldValueBase.DefaultValue == "0")
                {
                    Value = modDateTime.UTCNow();
                }
                else
                {
                    // Parses the string that Deserialize stored with DefaultValue.ToString(), so
                    // the value round-trips within the same culture.
                    Value = System.Convert.ToDateTime(moFieldValueBase.DefaultValue);
                }
            }
        }

        string ISerializable.Serialize()
        {
            return string.Empty;

        }

        void ISerializable.Deserialize(IArguments poArgument)
        {
            if (poArgument is CLoadAttributeInitArgs)
            {
                CLoadAttributeInitArgs loInitArg = (CLoadAttributeInitArgs)poArgument;
                IField loFieldMeta = loInitArg.AttributeMetadata;

                moFieldValueBase.FieldID = loFieldMeta.FieldID;
                moFieldValueBase.FieldName = loFieldMeta.FieldName;
                moFieldValueBase.SchemaName = loFieldMeta.SchemaName;
                // Casts the metadata to CFieldDate; metadata of any other IField type throws
                // InvalidCastException here.
                CFieldDate loFldDate = (CFieldDate)loInitArg.AttributeMetadata;
                mbConvertToUTC = loFldDate.ConvertToUTC;
                if (loFldDate.IsDefaultValueSet)
                {

                    // Assigned before the caller's monitor is attached and before monitoring is
                    // turned on, so the default is logged to the constructor's monitor and sends
                    // no dirty notice, but it still sets efIsDirty.
                    Value = loFldDate.DefaultValue;
                    if (loFldDate.SetSystemDateAsDefault)
                    {
                        moFieldValueBase.DefaultValue = "0";
                    }
                    else if (loFldDate.IsDefaultValueSet)
                    {
                        moFieldValueBase.DefaultValue = loFldDate.DefaultValue.ToString();
                    }
                }
                mbMonitorEdit = true;
                moEditMonitor = loInitArg.EditMonitor;
            }
            else if (poArgument is CLoadViewColumnArgs)
            {
                CColumn loColumnDefinition = ((CLoadViewColumnArgs)poArgument).Column;
                // The column's position becomes the FieldID, and the alias and column ID become
                // the name and schema name.
                moFieldValueBase.FieldID = loColumnDefinition.Position;
                moFieldValueBase.FieldName = loColumnDefinition.Alias;
                moFieldValueBase.SchemaName = loColumnDefinition.ColumnID;
                mbMonitorEdit = false;
                moEditMonitor = new CEditMonitor();

            }
            else if (poArgument is CLoadAttributeArgs)
            {
                CLoadAttributeArgs loLoadAttrArgs = (CLoadAttributeArgs)poArgument;
                // A missing value loads as null and leaves the edit flag and change log untouched,
                // so a freshly loaded field is never dirty.
                if (loLoadAttrArgs.Value == null)
                {
                    mdValue = System.DateTime.FromOADate(0);
                    mbIsNullValue = true;
                    return;
                }
                if (Convert.ToDateTime(loLoadAttrArgs.Value) == System.DateTime.FromOADate(0))
                {
                    mdValue = System.DateTime.FromOADate(0);
                    mbIsNullValue = true;
                }
                else
                {

                    mdValue = Convert.ToDateTime(loLoadAttrArgs.Value);
                    mbIsNullValue = false;
                }
            }
        }
    }
}
