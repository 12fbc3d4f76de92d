/*
 * Holds the common state of a field value: field ID, schema name, field name, field type, value
 * type, and a default value that records whether it was ever assigned.
 */
using System.Data.OleDb;


using dmsHelper;

namespace renvevex
{
    public class CFieldValueBase
    {
        /// <summary>
        /// A new value starts with field ID 0, the small-text field type and an unset value type.
        /// </summary>
        public CFieldValueBase()
        {
            miFieldID = 0;
            meFieldType = DBFieldTypeEnum.ftSmallText;
            meFieldValueType = FieldValueTypeEnum.vtNotset;
        }

        int miFieldID;
        public int FieldID
        {
            set { miFieldID = value; }
            get { return miFieldID; }
        }

        string msSchemaName = string.Empty;
        public string SchemaName
        {
            get
            {
                return msSchemaName;
            }
            set
            {
                msSchemaName = value;
            }

        }

        string msFieldName = string.Empty;
        public string FieldName
        {
            get
            {
                return msFieldName;
            }
            set
            {
                msFieldName = value;
            }

        }

        DBFieldTypeEnum meFieldType;
        public DBFieldTypeEnum FieldType
        {
            set { meFieldType = value; }
            get { return meFieldType; }
        }

        FieldValueTypeEnum meFieldValueType;
        public FieldValueTypeEnum FieldValueType
        {
            set { meFieldValueType = value; }
            get { return meFieldValueType; }
        }

        string msDefaultValue = string.Empty;
        public string DefaultValue
        {
            // Any assignment marks the default as set, even an empty string, so IsDefaultValueSet
            // can tell an assigned empty default from one that was never given.
            set
            {
                msDefaultValue = value;
                mbDefaultValueset = true;
            }
            get
            {
                return msDefaultValue;
            }
        }

        /// <summary>
        /// Only the DefaultValue setter changes this flag; nothing shown clears it.
        /// </summary>
        bool mbDefaultValueset = false;
        public bool IsDefaultValueSet
        {
            get
            {
                return mbDefaultValueset;
            }
        }
    }

}
