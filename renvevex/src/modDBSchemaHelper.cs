/*
 * Creates and registers the metadata that defines entities and their attributes, and answers
 * whether tables, columns and attributes exist. Each Append…Field method fills one CFieldBase from
 * its arguments. It turns the AttributeMetadataFlag bits into boolean properties and adds
 * type-specific settings, then saves the field through IPersistData. Entity registration has a
 * fixed order: the tblEntity row is written first, and only when that insert affects rows does
 * RegisterEntityMap write the tblEntityMap rows. Audit events, relationships, extra join
 * conditions and key generators are separate inserts, either built as SQL text or saved through
 * CAuditEvent and CAuditManager. Many new IDs come from MAX(id) + 1 or from CAutoValueGenerator,
 * so each write depends on the rows already in its table.
 */
#pragma warning disable IDE0051 // Remove unused private members
#pragma warning disable CS0168 // Variable is declared but never used
using System;
using System.IO;
using System.ComponentModel;
using System.Linq;
using System.Data;
using System.Net.Mail;
using dmsHelper;
using renvevex;

/// <summary>
/// Section contains objects and helpers relevant to Database Schema viewing and maintenance
/// </summary>
namespace renvevex
{
    /// <summary>
    /// Stateless static helper: every method takes the persistence context or IDB it should use,
    /// and nothing is cached between calls, so each call reads and writes the database directly.
    /// </summary>
    internal static class modDBSchemaHelper
    {
        public const int USE_SYSTEM_DATETIME_AS_DEFAULT = -1;

        #region Constants
        /// <summary>
        /// Constant used to label the Archive Date field for an Entity in an audit trail report and to log an auditable event involving the 
        /// ArchiveDate property of a Record, Vital Record, or Non-Record.
        /// </summary>
        public const string ARCHIVE_DATE_FIELD_NAME = "Archive Date";
        /// <summary>tblStringData.EnumTypeName of the entity type code and audit event lists.</summary>
        internal const string msENTITY_TYPECODE_ENUM = "EntityTypeCodeEnum";
        internal const string msAUDIT_EVENT_ENUM = "AuditEventEnum";
        #endregion

        /// <summary>
        /// Appends a generated attribute to an entity.
        /// </summary>
        /// <param name="plOID">The ID of a Attribute; the caller must ensure this is a unique ID, or pass a value of zero and 
        /// let the system generate the ID</param>
        /// <param name="psLastGeneratedValue">The last value that must be generated</param>
        /// <param name="psSchemaName">Name to save as the attribute SchemaName</param>
        /// <param name="poPersistCtx">Database Context</param>
        /// <param name="peFieldDataType">Sets the data type of the attribute</param>
        /// <param name="poLoadEntityInfo">Metadata object used to load Field data</param>
        internal static int AppendAutoGenIntegerField(dmsHelper.IPersistContext poPersistCtx, CLoadEntityInfo poLoadEntityInfo, int plOID, string psSchemaName, string psFieldName, string psDescription, DBFieldTypeEnum peFieldDataType,
            int plFieldTypeMask, AttributeMetadataFlag peAttributeMetadataFlag, string psLastGeneratedValue = "", int plStepValue = 1, int plFieldPosition = 0, int plAttributeOf = 0, int plScope = 0)
        {
            #region Create a Field Instance
            // All Append…Field methods follow the same steps: build a fresh CFieldBase, copy the
            // arguments into it, map the flag bits, add the type-specific settings, then attach
            // the context, Load the entity metadata and Insert.
            CFieldBase oField = new CFieldBase();
            #endregion
            #region Specify Field Information
            oField.FieldID = plOID;
            oField.FieldName = psFieldName;
            oField.SchemaName = psSchemaName;
            oField.Description = psDescription;
            oField.FieldType = peFieldDataType;
            // The position is narrowed to short with C#'s default unchecked conversion, so values
            // above 32767 wrap; for example 40000 is stored as -25536.
            oField.FieldPosition = (short)plFieldPosition;
            oField.FieldTypeMask = plFieldTypeMask;
            // AttributeOf is assigned only when the argument differs from FieldScopeEnum.fsNone,
            // so the field otherwise keeps whatever value CFieldBase starts with.
            if (plAttributeOf != (int)FieldScopeEnum.fsNone)
                oField.AttributeOf = plAttributeOf;
            oField.FieldSize = 4;
            
            // Each property is true only when its bit is set in the mask; for example amRequired |
            // amIsSearchable (0x11) gives IsRequired and IsSearchable true and every other flag
            // false. This method does not read amFTSEnabled.
            oField.IsRequired = ((peAttributeMetadataFlag & AttributeMetadataFlag.amRequired) != 0);
            oField.IsUnique = ((peAttributeMetadataFlag & AttributeMetadataFlag.amUniqueValues) != 0);
            oField.AutoGenerate = ((peAttributeMetadataFlag & AttributeMetadataFlag.amAutoGenerate) != 0);
            oField.IsRecommended = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsRecommended) != 0);
            oField.IsSearchable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsSearchable) != 0);
            oField.IsPrimaryNameKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryNameField) != 0);
            oField.IsPrimaryKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryKey) != 0);
            oField.IsCustomField = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsCustomField) != 0);
            oField.IsVirtual = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsVirtual) != 0);
            oField.IsIndexed = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsIndexed) != 0);
            oField.IsEditable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsEditable) != 0);
            #endregion
            #region set specific field info
            // AutoGenerate is set to true here regardless of the amAutoGenerate bit mapped above,
            // so every field created by this method auto-generates.
            oField.AutoGenerate = true;
            oField.EditMask = "#";
            // A null last value is stored as an empty string, so LastGeneratedValue is never null
            // on the saved field.
            oField.LastGeneratedValue = psLastGeneratedValue ?? String.Empty;
            oField.StepValue = plStepValue;
            #endregion
            #region Save Field
            ((dmsHelper.IPersistData)oField).PersistContext = poPersistCtx;
            ((dmsHelper.IPersistData)oField).Load(poLoadEntityInfo);
            ((dmsHelper.IPersistData)oField).Insert(false);
            #endregion

            // Insert(false) has already run on lines the caller can't pass in, so the ID read here
            // is the one held after the insert; with plOID 0 that is whatever ID the persistence
            // layer assigned, otherwise the caller's value.
            return Convert.ToInt32(((dmsHelper.IPersistData)oField).ID);
        }

        /// <summary>
        /// Counterpart of AppendAutoGenIntegerField for text values: it takes a psTemplate that
        /// becomes the field's edit mask instead of the fixed "#". It uses a 255-character size and
        /// also honours the amFTSEnabled bit.
        /// </summary>
        internal static int AppendAutoGenStringField(dmsHelper.IPersistContext poPersistCtx, CLoadEntityInfo poLoadEntityInfo, int plOID, string psSchemaName, string psFieldName, string psDescription, DBFieldTypeEnum peFieldDataType,
            int plFieldTypeMask, AttributeMetadataFlag peAttributeMetadataFlag, string psTemplate, string psLastGeneratedValue = "", int plStepValue = 1, int plFieldPosition = 0, int plAttributeOf = 0, int plScope = 0)
        {
            #region Create a Field Instance
            CFieldBase oField = new CFieldBase();
            #endregion
            #region Specify Field Information
            oField.FieldID = plOID;
            oField.FieldName = psFieldName;
            oField.SchemaName = psSchemaName;
            oField.Description = psDescription;
            oField.FieldType = peFieldDataType;
            oField.FieldPosition = (short)plFieldPosition;
            oField.FieldTypeMask = plFieldTypeMask;

            if (plAttributeOf != (int)FieldScopeEnum.fsNone)
                oField.AttributeOf = plAttributeOf;

            oField.FieldSize = 255;
            oField.MaxValue = 255;

            oField.IsRequired = ((peAttributeMetadataFlag & AttributeMetadataFlag.amRequired) != 0);
            oField.IsUnique = ((peAttributeMetadataFlag & AttributeMetadataFlag.amUniqueValues) != 0);
            oField.AutoGenerate = ((peAttributeMetadataFlag & AttributeMetadataFlag.amAutoGenerate) != 0);
            oField.IsRecommended = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsRecommended) != 0);
            oField.IsSearchable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsSearchable) != 0);
            oField.IsPrimaryNameKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryNameField) != 0);
            oField.IsPrimaryKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryKey) != 0);
            oField.IsCustomField = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsCustomField) != 0);
            // Unlike the integer variant, this method maps amFTSEnabled, so full-text search can
            // be turned on for a generated string field.
            oField.IsFulltextSearchEnabled = ((peAttributeMetadataFlag & AttributeMetadataFlag.amFTSEnabled) != 0);
            oField.IsVirtual = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsVirtual) != 0);
            oField.IsIndexed = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsIndexed) != 0);
            oField.IsEditable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsEditable) != 0);
            #endregion

            #region set specific field info
            // As in the integer variant, AutoGenerate is forced to true after the flag mapping,
            // whatever the caller's mask held.
            oField.AutoGenerate = true;
            // The caller's template goes straight into EditMask without any check; a null or empty
            // template is stored as given.
            oField.EditMask = psTemplate;
            oField.LastGeneratedValue = psLastGeneratedValue ?? String.Empty;
            oField.StepValue = plStepValue;
            #endregion
            #region Save Field
            ((dmsHelper.IPersistData)oField).PersistContext = poPersistCtx;
            ((dmsHelper.IPersistData)oField).Load(poLoadEntityInfo);
            ((dmsHelper.IPersistData)oField).Insert(false);
            #endregion

            // Returns the field ID read back after the insert, which is the generated ID when
            // plOID was 0.
            return Convert.ToInt32(((dmsHelper.IPersistData)oField).ID);
        }

        /// <summary>
        /// Appends a string attribute to an entity.
        /// </summary>
        /// <param name="plFieldSize">Size of the field</param>
        /// <param name="plOID">The ID of a Attribute; the caller must ensure this is a unique ID, or pass a value of zero and 
        /// let the system generate the ID</param>
        /// <param name="psMinLen">Minimum length for the field</param>
        /// <param name="psMaxLen">Maximum length for the field</param>
        /// <param name="psSchemaName">Name to save as the attribute SchemaName</param>
        /// <param name="poPersistCtx">Database Context</param>
        /// <param name="peFieldDataType">Sets the data type of the attribute</param>
        /// <param name="poLoadEntityInfo">Metadata object used to load Field data</param>
        internal static int AppendStringField(dmsHelper.IPersistContext poPersistCtx, CLoadEntityInfo poLoadEntityInfo, int plOID, string psSchemaName, string psFieldName, string psDescription, DBFieldTypeEnum peFieldDataType,
            int plFieldTypeMask, AttributeMetadataFlag peAttributeMetadataFlag, int plFieldSize = 255, string psMinLen = "", string psMaxLen = "", string psDefaultValue = "", int plFieldPosition = 0, int plAttributeOf = 0, int plScope = 0)
        {
            #region Create a Field Instance
            CFieldBase oField = new CFieldBase();
            #endregion
            #region Specify Field Information
            oField.FieldID = plOID;
            oField.FieldName = psFieldName;
            oField.SchemaName = psSchemaName;
            oField.Description = psDescription;
            oField.FieldType = peFieldDataType;
            oField.FieldPosition = (short)plFieldPosition;
            oField.FieldTypeMask = plFieldTypeMask;

            if (plAttributeOf != (int)FieldScopeEnum.fsNone)
                oField.AttributeOf = plAttributeOf;

            // Passing -1 leaves FieldSize at the CFieldBase default; any other value, including
            // the default 255, is written as given.
            if (plFieldSize != -1)
                oField.FieldSize = plFieldSize;

            // The length limits arrive as text and go through double.Parse using the current
            // culture: "5" becomes 5.0, text that is not a number throws FormatException, and an
            // empty or null string leaves the limit unset.
            if (!String.IsNullOrEmpty(psMinLen))
                oField.MinValue = double.Parse(psMinLen);

            if (!String.IsNullOrEmpty(psMaxLen))
                oField.MaxValue = double.Parse(psMaxLen);

            // This method maps no amAutoGenerate bit, so a plain string field never auto-generates
            // even when the caller's mask includes that flag.
            oField.IsRequired = ((peAttributeMetadataFlag & AttributeMetadataFlag.amRequired) != 0);
            oField.IsUnique = ((peAttributeMetadataFlag & AttributeMetadataFlag.amUniqueValues) != 0);

            oField.IsRecommended = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsRecommended) != 0);
            oField.IsSearchable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsSearchable) != 0);
            oField.IsPrimaryNameKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryNameField) != 0);
            oField.IsPrimaryKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryKey) != 0);
            oField.IsCustomField = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsCustomField) != 0);
            oField.IsFulltextSearchEnabled = ((peAttributeMetadataFlag & AttributeMetadataFlag.amFTSEnabled) != 0);
            oField.IsVirtual = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsVirtual) != 0);
            oField.IsIndexed = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsIndexed) != 0);
            oField.IsEditable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsEditable) != 0);

            #endregion

            // The default is applied only when non-empty, so an empty default and no default
            // behave the same way.
            if (!String.IsNullOrEmpty(psDefaultValue))
                oField.DefaultValue = psDefaultValue;
            #region Save Field
            ((dmsHelper.IPersistData)oField).PersistContext = poPersistCtx;
            ((dmsHelper.IPersistData)oField).Load(poLoadEntityInfo);
            ((dmsHelper.IPersistData)oField).Insert(false);
            #endregion

            // The saved field's ID is converted to int and returned so callers can refer to the
            // new attribute, for example in AddRelationship.
            return Convert.ToInt32(((dmsHelper.IPersistData)oField).ID);
        }

        /// <summary>
        ///    Appends a numeric attribute to an entity.
        /// </summary>
        /// <param name="plFieldSize">Size of Attribute</param>
        /// <param name="plOID">The ID of a Attribute; the caller must ensure this is a unique ID, or pass a value of zero and 
        /// let the system generate the ID</param>
        /// <param name="psMinValue">Minimum value for the field</param>
        /// <param name="psMaxValue">Maximum value for the field</param>
        /// <param name="psSchemaName">Name to save as the attribute SchemaName</param>
        /// <param name="poPersistCtx">Database Context</param>
        /// <param name="peFieldDataType">Sets the data type of the attribute</param>
        /// <param name="poLoadEntityInfo">Metadata object used to load Field data</param>
        internal static int AppendNumericField(dmsHelper.IPersistContext poPersistCtx, CLoadEntityInfo poLoadEntityInfo, int plOID, string psSchemaName, string psFieldName, string psDescription, DBFieldTypeEnum peFieldDataType,
            int plFieldTypeMask, AttributeMetadataFlag peAttributeMetadataFlag, int plFieldSize = 4, string psMinValue = "", string psMaxValue = "", string psDefaultValue = "", string psPrecisionValue = "",
            int plFieldPosition = 0, int plAttributeOf = 0, int plScope = 0)
        {
            #region Create a Field Instance
            CFieldBase oField = new CFieldBase();
            #endregion
            #region Specify Field Information
            oField.FieldID = plOID;
            oField.FieldName = psFieldName;
            oField.SchemaName = psSchemaName;
            oField.Description = psDescription;
            oField.FieldType = peFieldDataType;
            oField.FieldPosition = (short)plFieldPosition;
            oField.FieldTypeMask = plFieldTypeMask;

            if (plAttributeOf != (int)FieldScopeEnum.fsNone)
                oField.AttributeOf = plAttributeOf;

            // Unlike AppendStringField, the size has no default and no -1 sentinel; the caller's
            // value is always written.
            oField.FieldSize = plFieldSize;

            // Minimum, maximum and default are optional text. The limits are parsed with
            // double.Parse, so "0" and "100" bound the field to 0.0..100.0, and an empty string
            // skips the setting.
            if (!String.IsNullOrEmpty(psMinValue))
                oField.MinValue = double.Parse(psMinValue);

            if (!String.IsNullOrEmpty(psMaxValue))
                oField.MaxValue = double.Parse(psMaxValue);

            if (!String.IsNullOrEmpty(psDefaultValue))
                oField.DefaultValue = psDefaultValue;

            // Precision arrives as text and is converted with Convert.ToInt32, so "2" gives 2; a
            // non-integer such as "2.5" throws FormatException.
            if (!String.IsNullOrEmpty(psPrecisionValue))
                oField.PrecisionValue = Convert.ToInt32(psPrecisionValue);

            oField.IsRequired = ((peAttributeMetadataFlag & AttributeMetadataFlag.amRequired) != 0);
            oField.IsUnique = ((peAttributeMetadataFlag & AttributeMetadataFlag.amUniqueValues) != 0);
            oField.AutoGenerate = ((peAttributeMetadataFlag & AttributeMetadataFlag.amAutoGenerate) != 0);
            oField.IsRecommended = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsRecommended) != 0);
            oField.IsSearchable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsSearchable) != 0);
            oField.IsPrimaryNameKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryNameField) != 0);
            oField.IsPrimaryKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryKey) != 0);
            oField.IsCustomField = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsCustomField) != 0);
            oField.IsVirtual = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsVirtual) != 0);
            oField.IsIndexed = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsIndexed) != 0);
            oField.IsEditable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsEditable) != 0);

            #endregion
            #region Save Field
            ((dmsHelper.IPersistData)oField).PersistContext = poPersistCtx;
            ((dmsHelper.IPersistData)oField).Load(poLoadEntityInfo);
            ((dmsHelper.IPersistData)oField).Insert(false);
            #endregion
            return Convert.ToInt32(((dmsHelper.IPersistData)oField).ID);
        }

        /// <summary>
        /// Appends a date or a DateTime attribute to an entity.
        /// </summary>
        /// <param name="plOID">The ID of a Attribute; the caller must ensure this is a unique ID, or pass a value of zero and 
        /// let the system generate the ID</param>
        /// <param name="psMinDate">Minimum value for the field</param>
        /// <param name="psMaxDate">Maximum value for the field</param>
        /// <param name="psSchemaName">Name to save as the attribute SchemaName</param>
        /// <param name="poPersistCtx">Database Context</param>
        /// <param name="peFieldDataType">Sets the data type of the attribute</param>
        /// <param name="poLoadEntityInfo">Metadata object used to load Field data</param>
        internal static int AppendDateField(dmsHelper.IPersistContext poPersistCtx, CLoadEntityInfo poLoadEntityInfo, int plOID, string psSchemaName, string psFieldName, string psDescription, DBFieldTypeEnum peFieldDataType,
            int plFieldTypeMask, AttributeMetadataFlag peAttributeMetadataFlag, string psMinDate = "", string psMaxDate = "", string psDefaultValue = "", int plFieldPosition = 0,
           int plAttributeOf = 0, int plScope = 0)
        {
            #region Create a Field Instance
            CFieldBase oField = new CFieldBase();
            #endregion
            #region Specify Field Information
            oField.FieldID = plOID;
            oField.FieldName = psFieldName;
            oField.SchemaName = psSchemaName;
            oField.Description = psDescription;
            oField.FieldType = peFieldDataType;
            oField.FieldPosition = (short)plFieldPosition;
            oField.FieldTypeMask = plFieldTypeMask;

            if (plAttributeOf != (int)FieldScopeEnum.fsNone)
                oField.AttributeOf = plAttributeOf;

            // Date limits are parsed with double.Parse, so they must be numeric text; a formatted
            // date string would throw FormatException. An empty string leaves the bound unset.
            if (!String.IsNullOrEmpty(psMinDate))
                oField.MinValue = double.Parse(psMinDate);

            if (!String.IsNullOrEmpty(psMaxDate))
                oField.MaxValue = double.Parse(psMaxDate);

            // The default stays text and is stored exactly as passed; it is not parsed or checked
            // against the bounds above.
            if (!String.IsNullOrEmpty(psDefaultValue))
                oField.DefaultValue = psDefaultValue;

            oField.IsRequired = ((peAttributeMetadataFlag & AttributeMetadataFlag.amRequired) != 0);
            oField.IsUnique = ((peAttributeMetadataFlag & AttributeMetadataFlag.amUniqueValues) != 0);
            oField.AutoGenerate = ((peAttributeMetadataFlag & AttributeMetadataFlag.amAutoGenerate) != 0);
            oField.IsRecommended = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsRecommended) != 0);
            oField.IsSearchable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsSearchable) != 0);
            oField.IsPrimaryNameKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryNameField) != 0);
            oField.IsPrimaryKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryKey) != 0);
            oField.IsCustomField = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsCustomField) != 0);
            oField.IsVirtual = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsVirtual) != 0);
            oField.IsIndexed = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsIndexed) != 0);
            oField.IsEditable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsEditable) != 0);

            #endregion
            #region Save Field
            ((dmsHelper.IPersistData)oField).PersistContext = poPersistCtx;
            ((dmsHelper.IPersistData)oField).Load(poLoadEntityInfo);
            ((dmsHelper.IPersistData)oField).Insert(false);
            #endregion
            return Convert.ToInt32(((dmsHelper.IPersistData)oField).ID);
        }

        /// <summary>
        /// Appends a short picklist to an entity.
        /// </summary>
        /// <param name="plOID">The ID of a Attribute; the caller must ensure this is a unique ID, or pass a value of zero and 
        /// let the system generate the ID</param>
        /// <param name="psSchemaName">The SchemaName of the attribute</param>
        /// <param name="poPersistCtx">Database Context</param>
        /// <param name="peFieldDataType">Sets the data type of the attribute</param>
        /// <param name="poLoadEntityInfo">Metadata object used to load Field data</param>
        internal static int AppendPicklistField(dmsHelper.IPersistContext poPersistCtx, CLoadEntityInfo poLoadEntityInfo, int plOID, string psSchemaName, string psFieldName, string psDescription, DBFieldTypeEnum peFieldDataType,
            int plFieldTypeMask, AttributeMetadataFlag peAttributeMetadataFlag, string psDefaultValue = "", bool pbAllowMultipleSelection = false, int plFieldPosition = 0, int plAttributeOf = 0, int plScope = 0)
        {
            #region Create a Field Instance
            CFieldBase oField = new CFieldBase();
            #endregion
            #region Specify Field Information
            oField.FieldID = plOID;
            oField.FieldName = psFieldName;
            oField.SchemaName = psSchemaName;
            oField.Description = psDescription;
            // The type is always ftPicklist, whatever data type the caller passes.
            oField.FieldType = DBFieldTypeEnum.ftPicklist;
            oField.FieldPosition = (short)plFieldPosition;
            oField.FieldTypeMask = plFieldTypeMask;

            if (plAttributeOf != (int)FieldScopeEnum.fsNone)
                oField.AttributeOf = plAttributeOf;

            // HasListData marks the field as drawing its values from a list. The caller decides
            // whether several entries may be chosen at once.
            oField.HasListData = true;

            oField.AllowMultipleSelection = pbAllowMultipleSelection;

            // The maximum and the size are both fixed at 255 for picklists.
            oField.MaxValue = 255;

            oField.FieldSize = 255;
            if (!String.IsNullOrEmpty(psDefaultValue))
                oField.DefaultValue = psDefaultValue;

            oField.IsRequired = ((peAttributeMetadataFlag & AttributeMetadataFlag.amRequired) != 0);
            oField.IsUnique = ((peAttributeMetadataFlag & AttributeMetadataFlag.amUniqueValues) != 0);
            oField.IsRecommended = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsRecommended) != 0);
            oField.IsSearchable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsSearchable) != 0);
            oField.IsPrimaryNameKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryNameField) != 0);
            oField.IsPrimaryKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryKey) != 0);
            oField.IsCustomField = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsCustomField) != 0);
            oField.IsFulltextSearchEnabled = ((peAttributeMetadataFlag & AttributeMetadataFlag.amFTSEnabled) != 0);
            oField.IsVirtual = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsVirtual) != 0);
            oField.IsIndexed = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsIndexed) != 0);
            oField.IsEditable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsEditable) != 0);

            #endregion

            #region Save Field
            ((dmsHelper.IPersistData)oField).PersistContext = poPersistCtx;
            ((dmsHelper.IPersistData)oField).Load(poLoadEntityInfo);
            ((dmsHelper.IPersistData)oField).Insert(false);
            #endregion

            return Convert.ToInt32(((dmsHelper.IPersistData)oField).ID);
        }

        /// <summary>
        ///    Appends a lookup attribute to an entity.
        /// </summary>
        /// <param name="plReferencedEntityTypeCode">The EntityTypeCode of the entity to lookup</param>
        /// <param name="psDefaultValue">Default value for the field</param>
        /// <param name="plOID">The ID of a Attribute; the caller must ensure this is a unique ID, or pass a value of zero and 
        /// let the system generate the ID</param>
        /// <param name="psSchemaName">The SchemaName attribute to be associated with the attribute.</param>
        /// <param name="poPersistCtx">Database Context</param>
        /// <param name="peFieldDataType">Sets the data type of the attribute.</param>
        internal static int AppendLookupField(dmsHelper.IPersistContext poPersistCtx, CLoadEntityInfo poLoadEntityInfo, int plOID, string psSchemaName, string psFieldName, string psDescription, DBFieldTypeEnum peFieldDataType,
            int plFieldTypeMask, AttributeMetadataFlag peAttributeMetadataFlag, int plReferencedEntityTypeCode, string psDefaultValue = "", int plFieldPosition = 0, int plAttributeOf = 0, int plScope = 0)
        {
            #region Create a Field Instance
            CFieldBase oField = new CFieldBase();
            #endregion
            #region Specify Field Information
            oField.FieldID = plOID;
            oField.FieldName = psFieldName;
            oField.SchemaName = psSchemaName;
            oField.Description = psDescription;
            oField.FieldType = peFieldDataType;
            oField.FieldPosition = (short)plFieldPosition;
            oField.FieldTypeMask = plFieldTypeMask;

            if (plAttributeOf != (int)FieldScopeEnum.fsNone)
                oField.AttributeOf = plAttributeOf;

            // The type code of the target entity is stored on the field, and that type code is the
            // only link to the referenced entity this method records.
            oField.ReferencedEntityTypeCode = plReferencedEntityTypeCode;
            oField.FieldSize = 4;
            if (!String.IsNullOrEmpty(psDefaultValue))
                oField.DefaultValue = psDefaultValue;

            oField.IsRequired = ((peAttributeMetadataFlag & AttributeMetadataFlag.amRequired) != 0);
            oField.IsUnique = ((peAttributeMetadataFlag & AttributeMetadataFlag.amUniqueValues) != 0);
            oField.AutoGenerate = ((peAttributeMetadataFlag & AttributeMetadataFlag.amAutoGenerate) != 0);
            oField.IsRecommended = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsRecommended) != 0);
            oField.IsSearchable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsSearchable) != 0);
            oField.IsPrimaryNameKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryNameField) != 0);
            oField.IsPrimaryKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryKey) != 0);
            oField.IsCustomField = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsCustomField) != 0);
            oField.IsVirtual = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsVirtual) != 0);
            oField.IsIndexed = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsIndexed) != 0);
            oField.IsEditable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsEditable) != 0);

            #endregion
            #region Save Field
            ((dmsHelper.IPersistData)oField).PersistContext = poPersistCtx;
            ((dmsHelper.IPersistData)oField).Load(poLoadEntityInfo);
            ((dmsHelper.IPersistData)oField).Insert(false);
            #endregion

            return Convert.ToInt32(((dmsHelper.IPersistData)oField).ID);
        }

        /// <summary>
        ///    Appends an enumerator attribute to an entity.
        /// </summary>
        /// <param name="psEnumTypeName">Attribute to designate the EnumTypeName</param>
        /// <param name="plOID">The ID of a Attribute; the caller must ensure this is a unique ID, or pass a value of zero and 
        /// let the system generate the ID</param>
        /// <param name="psSchemaName">The SchemaName attribute to be associated with the attribute.</param>
        /// <param name="poPersistCtx">Database Context</param>
        internal static int AppendEnumeratorField(dmsHelper.IPersistContext poPersistCtx, CLoadEntityInfo poLoadEntityInfo, int plOID, string psSchemaName, string psFieldName, string psDescription, DBFieldTypeEnum peFieldDataType,
            int plFieldTypeMask, AttributeMetadataFlag peAttributeMetadataFlag, string psEnumTypeName, string psDefaultValue = "", int plFieldPosition = 0, int plAttributeOf = 0, int plScope = 0)
        {
            #region Create a Field Instance
            CFieldBase oField = new CFieldBase();
            #endregion
            #region Specify Field Information
            oField.FieldID = plOID;
            oField.FieldName = psFieldName;
            oField.SchemaName = psSchemaName;
            oField.Description = psDescription;
            // The type is always ftEnumerator, whatever data type the caller passes.
            oField.FieldType = DBFieldTypeEnum.ftEnumerator;
            oField.FieldPosition = (short)plFieldPosition;
            oField.FieldTypeMask = plFieldTypeMask;

            if (plAttributeOf != (int)FieldScopeEnum.fsNone)
                oField.AttributeOf = plAttributeOf;

            oField.EditMask = psEnumTypeName;

            // Enumerator fields use a fixed size of 4, and the default value is applied only when
            // non-empty.
            oField.FieldSize = 4;
            if (!String.IsNullOrEmpty(psDefaultValue))
                oField.DefaultValue = psDefaultValue;

            oField.IsRequired = ((peAttributeMetadataFlag & AttributeMetadataFlag.amRequired) != 0);
            oField.IsUnique = ((peAttributeMetadataFlag & AttributeMetadataFlag.amUniqueValues) != 0);
            oField.IsRecommended = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsRecommended) != 0);
            oField.IsSearchable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsSearchable) != 0);
            oField.IsPrimaryNameKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryNameField) != 0);
            oField.IsPrimaryKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryKey) != 0);
            oField.IsCustomField = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsCustomField) != 0);
            oField.IsVirtual = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsVirtual) != 0);
            oField.IsIndexed = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsIndexed) != 0);
            oField.IsEditable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsEditable) != 0);

            #endregion
            #region Save Field
            ((dmsHelper.IPersistData)oField).PersistContext = poPersistCtx;
            ((dmsHelper.IPersistData)oField).Load(poLoadEntityInfo);
            ((dmsHelper.IPersistData)oField).Insert(false);
            #endregion

            return Convert.ToInt32(((dmsHelper.IPersistData)oField).ID);
        }

        /// <summary>
        /// Creates a yes/no attribute. The type is always ftYesNo, and psBooleanBitMask, which
        /// defaults to "Yes;No", is stored as the field's BooleanBitMask. The default value
        /// defaults to "FALSE". No FieldSize is set, so the CFieldBase default applies.
        /// </summary>
        internal static int AppendYesNoField(dmsHelper.IPersistContext poPersistCtx, CLoadEntityInfo poLoadEntityInfo, int plOID, string psSchemaName, string psFieldName, string psDescription, DBFieldTypeEnum peFieldDataType,
            int plFieldTypeMask, AttributeMetadataFlag peAttributeMetadataFlag, string psDefaultValue = "FALSE", string psBooleanBitMask = "Yes;No", int plFieldPosition = 0, int plAttributeOf = 0, int plScope = 0)
        {
            #region Create a Field Instance
            CFieldBase oField = new CFieldBase();
            #endregion
            #region Specify Field Information
            oField.FieldID = plOID;
            oField.FieldName = psFieldName;
            oField.SchemaName = psSchemaName;
            oField.Description = psDescription;
            oField.FieldType = DBFieldTypeEnum.ftYesNo;
            oField.FieldPosition = (short)plFieldPosition;
            oField.FieldTypeMask = plFieldTypeMask;

            if (plAttributeOf != (int)FieldScopeEnum.fsNone)
                oField.AttributeOf = plAttributeOf;

            // The mask text is stored as passed, so a caller can supply other labels in the same
            // semicolon-separated form as "Yes;No".
            oField.BooleanBitMask = psBooleanBitMask;

            // An explicit empty default skips this assignment, so DefaultValue keeps the
            // CFieldBase default rather than becoming "FALSE".
            if (!String.IsNullOrEmpty(psDefaultValue))
                oField.DefaultValue = psDefaultValue;

            oField.IsRequired = ((peAttributeMetadataFlag & AttributeMetadataFlag.amRequired) != 0);
            oField.IsUnique = ((peAttributeMetadataFlag & AttributeMetadataFlag.amUniqueValues) != 0);
            oField.IsRecommended = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsRecommended) != 0);
            oField.IsSearchable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsSearchable) != 0);
            oField.IsPrimaryNameKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryNameField) != 0);
            oField.IsPrimaryKey = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsPrimaryKey) != 0);
            oField.IsCustomField = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsCustomField) != 0);
            oField.IsVirtual = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsVirtual) != 0);
            oField.IsIndexed = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsIndexed) != 0);
            oField.IsEditable = ((peAttributeMetadataFlag & AttributeMetadataFlag.amIsEditable) != 0);

            #endregion
            #region Save Field
            ((dmsHelper.IPersistData)oField).PersistContext = poPersistCtx;
            ((dmsHelper.IPersistData)oField).Load(poLoadEntityInfo);
            ((dmsHelper.IPersistData)oField).Insert(false);
            #endregion

            return Convert.ToInt32(((dmsHelper.IPersistData)oField).ID);
        }

        /// <summary>
        /// Adds a tblKeyGen row for the entity type code with LastAllocatedKey 0, Seed 0, Increment
        /// 1 and Offset 1. It returns the affected-row count from ExecuteNonQuery.
        /// </summary>
        internal static int RegisterEntityKeyGen(dmsHelper.IPersistContext poPersistCtx, int plEntityTypeCode)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();

            // The new KeyGenID is one more than the current maximum in the same statement. For
            // example, if the highest KeyGenID is 50, the new row gets 51. Because the SELECT is a
            // single aggregate over tblKeyGen, it produces exactly one row per call. Created and
            // modified dates both come from separate UTCNow calls formatted by the adaptor.
            oQuery.SQL = " INSERT INTO tblKeyGen (KeyGenID,LastAllocatedKey,EntityTypeCode,Seed,Increment,tblKeyGen.Offset,CreatedDate,ModifiedDate) " +
                " SELECT MAX(KeyGenID) + 1 AS ProposedID,0," + plEntityTypeCode.ToString() + ",0,1,1, " +
                poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + "," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) +
                " FROM tblKeyGen ";

            // The row count is returned unchanged, so 1 means the key generator row was written.
            return poPersistCtx.ExecuteNonQuery(oQuery);
        }

        /// <summary>
        /// Saves one audit event per flag set in peAuditEventFlag. Each schema name is
        /// psLogicalName plus a fixed suffix, for example "document" gives "document_add", and each
        /// display name comes from GetStringEx with psEntityName as %0. The default mask covers
        /// aeAdd through aedeleterecord but none of aeSetExpiryDate, aeMarkedForDeletion,
        /// aeUndelete, aeSetArchiveDate or aeExpired, so those five are saved only when a caller
        /// sets them. Each event goes through SaveAuditEventEx and is inserted through
        /// IPersistData.
        /// </summary>
        internal static bool RegisterAuditEventsEx(dmsHelper.IPersistContext poPersistCtx, int plEntityID, string psLogicalName, string psEntityName, AuditEventFlag peAuditEventFlag = AuditEventFlag.aeAdd | AuditEventFlag.aeModify | AuditEventFlag.aeDelete | AuditEventFlag.aeAssign | AuditEventFlag.aeShare | AuditEventFlag.aeRestrict | AuditEventFlag.aeSetSecurityLabel | AuditEventFlag.aeAddComment | AuditEventFlag.aeModifyComment | AuditEventFlag.aeDeleteComment | AuditEventFlag.aeRoute | AuditEventFlag.aeApprovalRequest | AuditEventFlag.aeUserRejected | AuditEventFlag.aeUserApproved | AuditEventFlag.aeApprovalResponse | AuditEventFlag.aeReviewRequest | AuditEventFlag.aeReviewAcknowledge | AuditEventFlag.aeReviewResponse | AuditEventFlag.aedeletefromarchive | AuditEventFlag.aemarkasvital | AuditEventFlag.aeunmarkasvital | AuditEventFlag.aemarkasrecord | AuditEventFlag.aeunmarkasrecord | AuditEventFlag.aearchive | AuditEventFlag.aeputonhold | AuditEventFlag.aeresetonhold | AuditEventFlag.aeaddtorecordseries | AuditEventFlag.aedeletefromrecordseries | AuditEventFlag.aedeleterecord)
        {
            #region Save Audit Map

            //Add
            if ((peAuditEventFlag & AuditEventFlag.aeAdd) == AuditEventFlag.aeAdd)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_add", modErrorHandling.GetStringEx(0, "Add %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egAdd);

            //Modify
            if ((peAuditEventFlag & AuditEventFlag.aeModify) == AuditEventFlag.aeModify)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_modify", modErrorHandling.GetStringEx(0, "Modify %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify);

            //Delete
            if ((peAuditEventFlag & AuditEventFlag.aeDelete) == AuditEventFlag.aeDelete)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_delete", modErrorHandling.GetStringEx(0, "Delete %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egDelete, true);

            //Assign
            if ((peAuditEventFlag & AuditEventFlag.aeAssign) == AuditEventFlag.aeAssign)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_assign", modErrorHandling.GetStringEx(0, "Assign %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egOthers);

            //Share
            if ((peAuditEventFlag & AuditEventFlag.aeShare) == AuditEventFlag.aeShare)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_share", modErrorHandling.GetStringEx(0, "Share %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egOthers);

            //Restrict
            if ((peAuditEventFlag & AuditEventFlag.aeRestrict) == AuditEventFlag.aeRestrict)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_restrict", modErrorHandling.GetStringEx(0, "Restrict %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egOthers);

            //Security Label
            if ((peAuditEventFlag & AuditEventFlag.aeSetSecurityLabel) == AuditEventFlag.aeSetSecurityLabel)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_setsecuritylabel", modErrorHandling.GetStringEx(0, "Set security label %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egOthers);

            //Add Comment
            if ((peAuditEventFlag & AuditEventFlag.aeAddComment) == AuditEventFlag.aeAddComment)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_addcomment", modErrorHandling.GetStringEx(0, "Add comment %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify);

            //Modify Comment
            if ((peAuditEventFlag & AuditEventFlag.aeModifyComment) == AuditEventFlag.aeModifyComment)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_modifycomment", modErrorHandling.GetStringEx(0, "Modify comment %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify);

            //Delete Comment
            if ((peAuditEventFlag & AuditEventFlag.aeDeleteComment) == AuditEventFlag.aeDeleteComment)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_deletecomment", modErrorHandling.GetStringEx(0, "Delete comment %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify, true);

            //Route Event
            if ((peAuditEventFlag & AuditEventFlag.aeRoute) == AuditEventFlag.aeRoute)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_route", modErrorHandling.GetStringEx(0, "Route %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);

            //Approval Request Event
            if ((peAuditEventFlag & AuditEventFlag.aeApprovalRequest) == AuditEventFlag.aeApprovalRequest)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_approval_request", modErrorHandling.GetStringEx(0, "%0 Approval Request", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);

            //Rejected Response Event
            if ((peAuditEventFlag & AuditEventFlag.aeUserRejected) == AuditEventFlag.aeUserRejected)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_rejected", modErrorHandling.GetStringEx(0, "%0 Rejected", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);

            //Approve Response Event
            if ((peAuditEventFlag & AuditEventFlag.aeUserApproved) == AuditEventFlag.aeUserApproved)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_approved", modErrorHandling.GetStringEx(0, "%0 Approved", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);

            //Approval Response Event
            if ((peAuditEventFlag & AuditEventFlag.aeApprovalResponse) == AuditEventFlag.aeApprovalResponse)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_approval_response", modErrorHandling.GetStringEx(0, "%0 Approval Response", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);

            //Review Request Event
            if ((peAuditEventFlag & AuditEventFlag.aeReviewRequest) == AuditEventFlag.aeReviewRequest)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_review_request", modErrorHandling.GetStringEx(0, "%0 Review Request", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);

            //Review Acknowledge Event
            if ((peAuditEventFlag & AuditEventFlag.aeReviewAcknowledge) == AuditEventFlag.aeReviewAcknowledge)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_review_acknowledge", modErrorHandling.GetStringEx(0, "%0 Reviewed", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);


            //Review Response Event
            if ((peAuditEventFlag & AuditEventFlag.aeReviewResponse) == AuditEventFlag.aeReviewResponse)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_review_response", modErrorHandling.GetStringEx(0, "%0 Review Response", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //delete from archive
            if ((peAuditEventFlag & AuditEventFlag.aedeletefromarchive) == AuditEventFlag.aedeletefromarchive)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_deletefromarchive", modErrorHandling.GetStringEx(0, "Delete archived %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Mark as vital
            if ((peAuditEventFlag & AuditEventFlag.aemarkasvital) == AuditEventFlag.aemarkasvital)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_markasvital", modErrorHandling.GetStringEx(0, "Mark %0 as vital", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Unmark vital
            if ((peAuditEventFlag & AuditEventFlag.aeunmarkasvital) == AuditEventFlag.aeunmarkasvital)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_unmarkasvital", modErrorHandling.GetStringEx(0, "Unmark %0 as vital", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Mark record
            if ((peAuditEventFlag & AuditEventFlag.aemarkasrecord) == AuditEventFlag.aemarkasrecord)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_markasrecord", modErrorHandling.GetStringEx(0, "Mark %0 as record", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Unmark record
            if ((peAuditEventFlag & AuditEventFlag.aeunmarkasrecord) == AuditEventFlag.aeunmarkasrecord)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_unmarkasrecord", modErrorHandling.GetStringEx(0, "Unmark %0 as record", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Archive
            if ((peAuditEventFlag & AuditEventFlag.aearchive) == AuditEventFlag.aearchive)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_archive", modErrorHandling.GetStringEx(0, "Archive %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow, true);
            //Reset on hold
            if ((peAuditEventFlag & AuditEventFlag.aeresetonhold) == AuditEventFlag.aeresetonhold)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_resetonhold", modErrorHandling.GetStringEx(0, "Reset %0 put on hold", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Put on hold
            if ((peAuditEventFlag & AuditEventFlag.aeputonhold) == AuditEventFlag.aeputonhold)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_putonhold", modErrorHandling.GetStringEx(0, "%0 put on hold", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Add to recordseries
            if ((peAuditEventFlag & AuditEventFlag.aeaddtorecordseries) == AuditEventFlag.aeaddtorecordseries)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_addtorecordseries", modErrorHandling.GetStringEx(0, "Add %0 to record series", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Delete fom record
            if ((peAuditEventFlag & AuditEventFlag.aedeletefromrecordseries) == AuditEventFlag.aedeletefromrecordseries)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_deletefromrecordseries", modErrorHandling.GetStringEx(0, "Delete %0 from record series", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Delete record
            if ((peAuditEventFlag & AuditEventFlag.aedeleterecord) == AuditEventFlag.aedeleterecord)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_delete_record", modErrorHandling.GetStringEx(0, "Delete %0 marked as record", new[] { psEntityName }), plEntityID, EventGroupEnum.egDelete);
            //Set file expiry
            if ((peAuditEventFlag & AuditEventFlag.aeSetExpiryDate) == AuditEventFlag.aeSetExpiryDate)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_setexpirydate", modErrorHandling.GetStringEx(0, "Set expiry date %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify, true);
            //Marked for deletion
            if ((peAuditEventFlag & AuditEventFlag.aeMarkedForDeletion) == AuditEventFlag.aeMarkedForDeletion)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_markedfordeletion", modErrorHandling.GetStringEx(0, "Marked for deletion %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egDelete, true);
            //Undelete
            if ((peAuditEventFlag & AuditEventFlag.aeUndelete) == AuditEventFlag.aeUndelete)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_undelete", modErrorHandling.GetStringEx(0, "Undelete %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egDelete, true);
            //Set archive date
            if ((peAuditEventFlag & AuditEventFlag.aeSetArchiveDate) == AuditEventFlag.aeSetArchiveDate)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_setarchivedate", modErrorHandling.GetStringEx(0, "Set archive date %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify, true);
            //Expired
            if ((peAuditEventFlag & AuditEventFlag.aeExpired) == AuditEventFlag.aeExpired)
                SaveAuditEventEx(poPersistCtx, psLogicalName + "_expired", modErrorHandling.GetStringEx(0, "%0 expired", new[] { psEntityName }), plEntityID, EventGroupEnum.egOthers, true);
            #endregion
            return false;
        }

        /// <summary>
        /// Saves the full, fixed set of audit events for an entity, with no flag filtering. It uses
        /// a CAuditManager bound to poDB instead of an IPersistContext, and builds its schema names
        /// and display names the same way RegisterAuditEventsEx does.
        /// </summary>
        internal static bool RegisterAuditEvents(IDB poDB, int plEntityID, string psLogicalName, string psEntityName)
        {
            // Every event in the list is saved through this one manager, which is bound to poDB
            // before the first save.
            CAuditManager oAuditMgr = new CAuditManager();
            oAuditMgr.DB = poDB;
            #region Save Audit Map

            //Add
            SaveAuditEvent(oAuditMgr, psLogicalName + "_add", modErrorHandling.GetStringEx(0, "Add %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egAdd);

            //Modify
            SaveAuditEvent(oAuditMgr, psLogicalName + "_modify", modErrorHandling.GetStringEx(0, "Modify %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify);

            //Delete
            SaveAuditEvent(oAuditMgr, psLogicalName + "_delete", modErrorHandling.GetStringEx(0, "Delete %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egDelete, true);

            //Assign
            SaveAuditEvent(oAuditMgr, psLogicalName + "_assign", modErrorHandling.GetStringEx(0, "Assign %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egOthers);

            //Share
            SaveAuditEvent(oAuditMgr, psLogicalName + "_share", modErrorHandling.GetStringEx(0, "Share %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egOthers);

            //Restrict
            SaveAuditEvent(oAuditMgr, psLogicalName + "_restrict", modErrorHandling.GetStringEx(0, "Restrict %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egOthers);

            //Security Label
            SaveAuditEvent(oAuditMgr, psLogicalName + "_setsecuritylabel", modErrorHandling.GetStringEx(0, "Set security label %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egOthers);

            //Add Comment
            SaveAuditEvent(oAuditMgr, psLogicalName + "_addcomment", modErrorHandling.GetStringEx(0, "Add comment %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify);

            //Modify Comment
            SaveAuditEvent(oAuditMgr, psLogicalName + "_modifycomment", modErrorHandling.GetStringEx(0, "Modify comment %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify);

            //Delete Comment
            SaveAuditEvent(oAuditMgr, psLogicalName + "_deletecomment", modErrorHandling.GetStringEx(0, "Delete comment %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify, true);

            //Route Event
            SaveAuditEvent(oAuditMgr, psLogicalName + "_route", modErrorHandling.GetStringEx(0, "Route %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);

            //Approval Request Event
            SaveAuditEvent(oAuditMgr, psLogicalName + "_approval_request", modErrorHandling.GetStringEx(0, "%0 Approval Request", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);

            //Rejected Response Event
            SaveAuditEvent(oAuditMgr, psLogicalName + "_rejected", modErrorHandling.GetStringEx(0, "%0 Rejected", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);

            //Approve Response Event
            SaveAuditEvent(oAuditMgr, psLogicalName + "_approved", modErrorHandling.GetStringEx(0, "%0 Approved", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);

            //Approval Response Event
            SaveAuditEvent(oAuditMgr, psLogicalName + "_approval_response", modErrorHandling.GetStringEx(0, "%0 Approval Response", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);

            //Review Request Event
            SaveAuditEvent(oAuditMgr, psLogicalName + "_review_request", modErrorHandling.GetStringEx(0, "%0 Review Request", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);

            //Review Acknowledge Event
            SaveAuditEvent(oAuditMgr, psLogicalName + "_review_acknowledge", modErrorHandling.GetStringEx(0, "%0 Reviewed", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);


            //Review Response Event
            SaveAuditEvent(oAuditMgr, psLogicalName + "_review_response", modErrorHandling.GetStringEx(0, "%0 Review Response", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);


            //delete from archive
            SaveAuditEvent(oAuditMgr, psLogicalName + "_deletefromarchive", modErrorHandling.GetStringEx(0, "Delete archived %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Mark as vital
            SaveAuditEvent(oAuditMgr, psLogicalName + "_markasvital", modErrorHandling.GetStringEx(0, "Mark %0 as vital", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Unmark vital
            SaveAuditEvent(oAuditMgr, psLogicalName + "_unmarkasvital", modErrorHandling.GetStringEx(0, "Unmark %0 as vital", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Mark record
            SaveAuditEvent(oAuditMgr, psLogicalName + "_markasrecord", modErrorHandling.GetStringEx(0, "Mark %0 as record", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Unmark record
            SaveAuditEvent(oAuditMgr, psLogicalName + "_unmarkasrecord", modErrorHandling.GetStringEx(0, "Unmark %0 as record", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Archive
            SaveAuditEvent(oAuditMgr, psLogicalName + "_archive", modErrorHandling.GetStringEx(0, "Archive %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Reset on hold
            SaveAuditEvent(oAuditMgr, psLogicalName + "_resetonhold", modErrorHandling.GetStringEx(0, "Reset %0 put on hold", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Put on hold
            SaveAuditEvent(oAuditMgr, psLogicalName + "_putonhold", modErrorHandling.GetStringEx(0, "%0 put on hold", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Add to recordseries
            SaveAuditEvent(oAuditMgr, psLogicalName + "_addtorecordseries", modErrorHandling.GetStringEx(0, "Add %0 to record series", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Delete fom record
            SaveAuditEvent(oAuditMgr, psLogicalName + "_deletefromrecordseries", modErrorHandling.GetStringEx(0, "Delete %0 from record series", new[] { psEntityName }), plEntityID, EventGroupEnum.egWorkflow);
            //Delete record
            SaveAuditEvent(oAuditMgr, psLogicalName + "_delete_record", modErrorHandling.GetStringEx(0, "Delete %0 marked as record", new[] { psEntityName }), plEntityID, EventGroupEnum.egDelete);
            //Set File Expiry
            SaveAuditEvent(oAuditMgr, psLogicalName + "_setexpirydate", modErrorHandling.GetStringEx(0, "Set expiry date %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify, true);
            //Marked for deletion
            SaveAuditEvent(oAuditMgr, psLogicalName + "_markedfordeletion", modErrorHandling.GetStringEx(0, "Marked for deletion %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egDelete, true);
            //Undelete
            SaveAuditEvent(oAuditMgr, psLogicalName + "_undelete", modErrorHandling.GetStringEx(0, "Undelete %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egDelete, true);
            //Set archive date
            SaveAuditEvent(oAuditMgr, psLogicalName + "_setarchivedate", modErrorHandling.GetStringEx(0, "Set archive date %0", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify, true);
            //Expired
            SaveAuditEvent(oAuditMgr, psLogicalName + "_expired", modErrorHandling.GetStringEx(0, "%0 expired", new[] { psEntityName }), plEntityID, EventGroupEnum.egModify, true);
            #endregion
            return false;
        }

        /// <summary>
        /// Writes the tblEntityMap rows for an entity. The first row says the entity inherits from
        /// itself. It then adds one row for every InheritedEntityID recorded for plInheritedFrom,
        /// so the new entity inherits the whole ancestry and not just its direct parent.
        /// </summary>
        internal static bool RegisterEntityMap(dmsHelper.IPersistContext poPersistCtx, int plEntityID, int plInheritedFrom)
        {
            // One timestamp is taken up front so the reflexive row and every copied row share the
            // same created and modified dates.
            System.DateTime ldTimestamp = modDateTime.UTCNow();
            CAutoValueGenerator oAutoValueGen = new CAutoValueGenerator();
            // The map row ID comes from CAutoValueGenerator with generator number 51, and a fresh
            // ID is drawn from that same generator for every later row.
            String sKeyGenID = oAutoValueGen.GetNextID(poPersistCtx, 51);

            //Save the reflexive inheritance first
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // The VALUES list is positional, so EntityMapID, EntityID, InheritedEntityID and the
            // two dates must be appended in exactly the order the column list names them.
            oQuery.SQL = "INSERT INTO tblEntityMap (EntityMapID,EntityID,InheritedEntityID,CreatedDate,ModifiedDate) VALUES (";
            oQuery.SQL = oQuery.SQL + sKeyGenID;
            oQuery.SQL = oQuery.SQL + "," + plEntityID.ToString();
            oQuery.SQL = oQuery.SQL + "," + plEntityID.ToString();
            oQuery.SQL = oQuery.SQL + "," + poPersistCtx.Adaptor().DBDateTime(ldTimestamp);
            oQuery.SQL = oQuery.SQL + "," + poPersistCtx.Adaptor().DBDateTime(ldTimestamp) + ")";


            
            #region Save the EntityMap
            // Parent rows are copied only when the reflexive insert affected rows; if it affected
            // none, no further rows are written.
            if (poPersistCtx.ExecuteNonQuery(oQuery) != (int)RecordCountEnum.rcZero)
            {
                //Get the EntityMap info for inherited from
                if (plInheritedFrom != 0)
                {
                    // Reading the parent's existing map gives its full ancestry. For example, if
                    // parent 10 has rows for 10 and 3, then new entity 25 gets rows 25→25, 25→10
                    // and 25→3. A plInheritedFrom of 0 skips this step.
                    oQuery.SQL = "SELECT InheritedEntityID FROM tblEntityMap WHERE EntityID = " + plInheritedFrom.ToString();
                    DataTable oDataTable = poPersistCtx.Execute(oQuery);

                    //Let's save the entity map with the entities it inherits from
                    if (oDataTable.Rows.Count > 0)
                    {
                        // Each row yields one insert that reuses oQuery with a fresh generator ID.
                        // The parent's InheritedEntityID is written as text taken from the
                        // DataRow.
                        foreach (System.Data.DataRow row in oDataTable.Rows)
                        {
                            // Create a new Key id and append to the EntityMap Table
                            sKeyGenID = oAutoValueGen.GetNextID(poPersistCtx, 51);

                            oQuery.SQL = "INSERT INTO tblEntityMap (EntityMapID,EntityID,InheritedEntityID,CreatedDate,ModifiedDate) VALUES (";
                            oQuery.SQL = oQuery.SQL + sKeyGenID;
                            oQuery.SQL = oQuery.SQL + "," + plEntityID.ToString();
                            oQuery.SQL = oQuery.SQL + "," + Convert.ToString(row["InheritedEntityID"]);
                            oQuery.SQL = oQuery.SQL + "," + poPersistCtx.Adaptor().DBDateTime(ldTimestamp);
                            oQuery.SQL = oQuery.SQL + "," + poPersistCtx.Adaptor().DBDateTime(ldTimestamp) + ")";


                            poPersistCtx.ExecuteNonQuery(oQuery);
                        }
                    }
                }
            }
            // Returns true whenever it completes without an exception, whatever the insert counts
            // were.
            return true;

            #endregion
        }

        /// <summary>
        /// Saves the metadata of a core system entity and registers its entity map.
        /// </summary>
        internal static int SaveCoreSysEntityMetadata(dmsHelper.IPersistContext poPersistCtx, string psEntityName, string psDescription, EntityTypeEnum peEntityType, string psSchemaName, string psAlias, string psLogicalName, string psCollectionName, string plAssociatedEntityLinkMask,
            bool pbIsIntersect = false, bool pbIsSecureEntity = true, bool pbIsAudited = true, bool pbIsHidden = false, int plDBMask = 0, int plEntityID = 0, int plEntityTypeCode = 0, bool pbIsVirtual = false, string psInheritsFrom = "NULL", string psFieldInheritsFrom = "")
        {
            // An entity ID of 0 means the stored procedure spGetEntityID supplies the next one;
            // any other value is used as given, and the caller must keep it unique.
            if (plEntityID == 0)
            {
                CGetEntityIDArgs oEntityIDCmd = new CGetEntityIDArgs();
                poPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, DBStoredProcedureEnum.spGetEntityID, null, oEntityIDCmd);
                plEntityID = oEntityIDCmd.EntityID;
            }

            // When no type code is given, one is requested from spGetEntityTypeCode for
            // etDataEntity, independent of the peEntityType written to the row.
            if (plEntityTypeCode == 0)
            {
                CEntityTypeArgs oEntityTypeCmd = new CEntityTypeArgs();
                oEntityTypeCmd.EntityType = EntityTypeEnum.etDataEntity;
                poPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, DBStoredProcedureEnum.spGetEntityTypeCode, null, oEntityTypeCmd);
                plEntityTypeCode = oEntityTypeCmd.EntityTypeCode;
            }

            System.DateTime ldTimestamp = modDateTime.UTCNow();
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // String values go through DBStringW with a 255-character limit. Numeric values are
            // appended with ToString, so the statement is built entirely as SQL text.
            oQuery.SQL = " INSERT INTO tblEntity (EntityID,EntityName,Description,EntityType,SchemaName,Alias,LogicalName,CollectionName,IsIntersect,IsCustomEntity,ModifiedDate,CreatorID,IsSecureEntity,IsAudited,IsHidden,IsPKPlatformGenerated,PublishState,EntityTypeCode,CreatedDate,IsVirtual,IsLookupEntity,IsChildEntity,IsReplicated,LinkedTo,InheritsFrom,DBMask,AssociatedEntityLinkMask) VALUES (" +
                plEntityID.ToString() + "," +
                poPersistCtx.Adaptor().DBStringW(psEntityName, false, 255) + "," +
                poPersistCtx.Adaptor().DBStringW(psDescription, true, 255) + "," +
                ((int)peEntityType).ToString() + "," +
                poPersistCtx.Adaptor().DBStringW(psSchemaName, false, 255) + "," +
                poPersistCtx.Adaptor().DBStringW(psAlias, false, 255) + "," +
                poPersistCtx.Adaptor().DBStringW(psLogicalName, false, 255) + "," +
                poPersistCtx.Adaptor().DBStringW(psCollectionName, false, 255) + ",";
            // Every appended value lines up with the column list: IsIntersect, then IsCustomEntity
            // written as false, then ModifiedDate and CreatorID taken from the context's UserID.
            // Adding or moving a column means changing both lists at the same position.
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(pbIsIntersect) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(false) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBDateTime(ldTimestamp) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.UserID.ToString() + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(pbIsSecureEntity) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(pbIsAudited) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(pbIsHidden) + ",";
            // IsPKPlatformGenerated is always written as true, and PublishState as the literal 1.
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(true) + ",";
            oQuery.SQL = oQuery.SQL + "1,";
            oQuery.SQL = oQuery.SQL + plEntityTypeCode.ToString() + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBDateTime(ldTimestamp) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(pbIsVirtual) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(false) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(false) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(false) + ",";
            // LinkedTo is always written as NULL. IsVirtual comes from the caller, and
            // IsLookupEntity, IsChildEntity and IsReplicated are always false.
            oQuery.SQL = oQuery.SQL + "NULL,";
            // psInheritsFrom is spliced in verbatim, so it must already be a SQL literal; the
            // default "NULL" becomes SQL NULL, and a number such as "12" is stored as 12.
            oQuery.SQL = oQuery.SQL + psInheritsFrom + ",";
            oQuery.SQL = oQuery.SQL + plDBMask.ToString() + ",";
            // The link mask is a string parameter appended without quoting, so callers must pass
            // numeric text such as "0".
            oQuery.SQL = oQuery.SQL + plAssociatedEntityLinkMask + ")";

            // The entity map is written only when the tblEntity insert reported at least one row.
            if (poPersistCtx.ExecuteNonQuery(oQuery) > 0)
            {
                // With no field-inheritance list, the entity is mapped with itself as its parent.
                if (String.IsNullOrEmpty(psFieldInheritsFrom))
                    RegisterEntityMap(poPersistCtx, plEntityID, plEntityID);
                else
                {
                    // The list is comma-separated entity IDs, for example "10,12", which registers
                    // the map with 10 and then with 12. Each part goes through Convert.ToInt32, so
                    // spaces are tolerated but non-numeric parts throw FormatException.
                    string[] sInheritsFrom = psFieldInheritsFrom.Split(',');
                    for (int iIndex = sInheritsFrom.GetLowerBound(0); iIndex <= sInheritsFrom.GetUpperBound(0); iIndex++)
                        RegisterEntityMap(poPersistCtx, plEntityID, Convert.ToInt32(sInheritsFrom[iIndex]));
                }
            }
            // Returns the entity ID actually used, including one allocated by spGetEntityID, so
            // callers can pass it on to the Append…Field methods or to AddRelationship.
            return plEntityID;
        }

        /// <summary>
        /// Saves the metadata of a secure core system data entity and registers its entity map.
        /// </summary>
        internal static int SaveSecureCoreSysDataEntityMetadata(dmsHelper.IPersistContext poPersistCtx, string psEntityName, string psDescription, string psSchemaName, string psAlias, string psLogicalName, string psCollectionName, string plAssociatedEntityLinkMask, int plEntityID = 0, int plEntityTypeCode = 0)
        {
            // Same ID and type-code allocation as SaveCoreSysEntityMetadata. A zero means the
            // stored procedure provides the value.
            if (plEntityID == 0)
            {
                CGetEntityIDArgs oEntityIDCmd = new CGetEntityIDArgs();
                poPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, DBStoredProcedureEnum.spGetEntityID, null, oEntityIDCmd);
                plEntityID = oEntityIDCmd.EntityID;
            }

            if (plEntityTypeCode == 0)
            {
                CEntityTypeArgs oEntityTypeCmd = new CEntityTypeArgs();
                oEntityTypeCmd.EntityType = EntityTypeEnum.etDataEntity;
                poPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, DBStoredProcedureEnum.spGetEntityTypeCode, null, oEntityTypeCmd);
                plEntityTypeCode = oEntityTypeCmd.EntityTypeCode;
            }

            System.DateTime ldTimestamp = modDateTime.UTCNow();
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // Unlike SaveCoreSysEntityMetadata, most column values are fixed here. EntityType is
            // always 0 and IsIntersect is false.
            oQuery.SQL = " INSERT INTO tblEntity (EntityID,EntityName,Description,EntityType,SchemaName,Alias,LogicalName,CollectionName,IsIntersect,IsCustomEntity,ModifiedDate,CreatorID,IsSecureEntity,IsAudited,IsHidden,IsPKPlatformGenerated,PublishState,EntityTypeCode,CreatedDate,IsVirtual,IsLookupEntity,IsChildEntity,IsReplicated,LinkedTo,InheritsFrom,DBMask,AssociatedEntityLinkMask) VALUES (" +
                plEntityID.ToString() + "," +
                poPersistCtx.Adaptor().DBStringW(psEntityName, false, 255) + "," +
                poPersistCtx.Adaptor().DBStringW(psDescription, true, 255) + "," +
                "0," +
                poPersistCtx.Adaptor().DBStringW(psSchemaName, false, 255) + "," +
                poPersistCtx.Adaptor().DBStringW(psAlias, false, 255) + "," +
                poPersistCtx.Adaptor().DBStringW(psLogicalName, false, 255) + "," +
                poPersistCtx.Adaptor().DBStringW(psCollectionName, false, 255) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(false) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(false) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBDateTime(ldTimestamp) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.UserID.ToString() + ",";
            // IsSecureEntity and IsAudited are always true, IsHidden is false and
            // IsPKPlatformGenerated is true, followed by PublishState 1.
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(true) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(true) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(false) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(true) + ",";
            oQuery.SQL = oQuery.SQL + "1,";
            oQuery.SQL = oQuery.SQL + plEntityTypeCode.ToString() + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBDateTime(ldTimestamp) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(false) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(false) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(false) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBBool(false) + ",";
            oQuery.SQL = oQuery.SQL + "NULL,";
            // LinkedTo and InheritsFrom are both NULL and DBMask is 0. Only the associated-entity
            // link mask comes from the caller, unquoted.
            oQuery.SQL = oQuery.SQL + "NULL,";
            oQuery.SQL = oQuery.SQL + "0,";
            oQuery.SQL = oQuery.SQL + plAssociatedEntityLinkMask + ")";

            // With no inheritance parameters, only the self-mapping is registered, and only if the
            // entity row was written.
            if (poPersistCtx.ExecuteNonQuery(oQuery) > 0)
                RegisterEntityMap(poPersistCtx, plEntityID, plEntityID);

            return plEntityID;
        }

        /// <summary>
        /// Creates a new table with an integer primary key.
        /// </summary>
        internal static bool CreateNewTable(dmsHelper.IPersistContext poPersistCtx, string psTableName, string psPrimaryKey)
        {
            // The table is created with a single column: an integer primary key named
            // psPrimaryKey. Other columns must be added separately, for example with the
            // Append…Field methods.
            CCreateTableArgs oCreateTableCmd = new CCreateTableArgs();
            oCreateTableCmd.TableName = psTableName;
            // A size of -1 is passed for the integer key column.
            oCreateTableCmd.AddField(psPrimaryKey, DBMainFieldTypeEnum.dftInteger, -1, CreateFieldAttributeEnum.aPrimaryKey);
            poPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, DBStoredProcedureEnum.spCreateTable, null, oCreateTableCmd);
            // The stored procedure's return value is not examined, so true is returned whenever no
            // exception is thrown.
            return true;
        }

        /// <summary>
        /// Adds a relationship between two entities and returns its ID.
        /// </summary>
        internal static int AddRelationship(dmsHelper.IPersistContext poPersistCtx, string psRelationshipName, string psDisplayName, int plReferencingEID, int plReferencingAID, int plReferencedEID, int plReferencedAID, RelationshipTypeEnum plRelationshipType, int plRelationshipMask = 0)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // The new relationship ID is the current maximum plus one, read in a separate query
            // before the insert.
            oQuery.SQL = "SELECT MAX(RelationshipID) FROM tblRelationship";
            // ExecuteScalar is given "0" as its second argument; the result is converted to int
            // and incremented. For example, a maximum of 14 gives ID 15.
            int lRelationshipID = Convert.ToInt32(poPersistCtx.ExecuteScalar(oQuery, "0")) + 1;

            // Names go through DBStringW with a 255-character limit, and the entity and attribute
            // IDs and the type and mask are appended as integers in column order.
            oQuery.SQL = " INSERT INTO tblRelationship (RelationshipID,RelationshipName,DisplayName,ReferencingEntityID,ReferencingAttributeID,ReferencedEntityID,ReferencedAttributeID,RelationshipType,RelationshipMask,CreatedDate,ModifiedDate) VALUES (";
            oQuery.SQL = oQuery.SQL + lRelationshipID.ToString() + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBStringW(psRelationshipName, false, 255) + ",";
            oQuery.SQL = oQuery.SQL + poPersistCtx.Adaptor().DBStringW(psDisplayName, false, 255) + ",";
            oQuery.SQL = oQuery.SQL + plReferencingEID.ToString() + "," + plReferencingAID.ToString() + ",";
            oQuery.SQL = oQuery.SQL + plReferencedEID.ToString() + "," + plReferencedAID.ToString() + "," + ((int)plRelationshipType).ToString() + "," + plRelationshipMask.ToString() + "," +
                poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + "," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ")";

            poPersistCtx.ExecuteNonQuery(oQuery);
            // The ID computed before the insert is returned, and the ExecuteNonQuery row count is
            // not checked.
            return lRelationshipID;
        }

        /// <summary>
        /// Adds an extra join condition to a relationship.
        /// </summary>
        internal static bool AddExtraRelationshipConition(dmsHelper.IPersistContext poPersistCtx, int plRelationshipID, int plFieldListID, ConditionOperatorEnum peConditionOperator, int plValue)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // The new condition ID is MAX(ExtraJoinConditionID) + 1, computed inside the same
            // INSERT…SELECT, so exactly one row is added per call. The Value column name goes
            // through the adaptor's Box.
            oQuery.SQL = " INSERT INTO tblExtraJoinCondition (ExtraJoinConditionID,RelationshipID,FieldListID,ConditionOperator," + poPersistCtx.Adaptor().Box("Value") + ",CreatedDate,ModifiedDate) " +
                " SELECT MAX(ExtraJoinConditionID) + 1,";
            oQuery.SQL = oQuery.SQL + plRelationshipID.ToString() + "," + plFieldListID.ToString() + "," + ((int)peConditionOperator).ToString() + "," + plValue.ToString() + "," +
                poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + "," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " FROM tblExtraJoinCondition";

            // The row count is discarded and true is returned whenever no exception is thrown.
            poPersistCtx.ExecuteNonQuery(oQuery);
            return true;
        }

        /// <summary>
        /// Saves a system audit event.
        /// </summary>
        internal static int SaveSystemAuditEvent(dmsHelper.IPersistContext poPersistCtx, string psEventSchemaName, string psEventDispalyName, int plEntityID, AuditEventEnum peEventCode, EventGroupEnum peEventGroup, int plDBMask, bool pbIsEventAudited)
        {
            CAutoValueGenerator oAutoValueGen = new CAutoValueGenerator();
            // The event ID comes from CAutoValueGenerator with generator number 47 and is spliced
            // in as text.
            string sEventID = oAutoValueGen.GetNextID(poPersistCtx, 47);
            CPassThroughQuery oQuery = new CPassThroughQuery();
            System.DateTime ldTimestamp = modDateTime.UTCNow();

            oQuery.SQL = " INSERT INTO tblAuditEvent (EventID,SchemaName,EventGroupMask,EntityID,IsAudited,DBMask,EventCode,DisplayName,EditMask,CustomEvent,CreatedDate,ModifiedDate) VALUES (";
            oQuery.SQL = oQuery.SQL + sEventID;
            oQuery.SQL = oQuery.SQL + "," + poPersistCtx.Adaptor().DBStringW(psEventSchemaName, false, 255);
            oQuery.SQL = oQuery.SQL + "," + ((int)peEventGroup).ToString();

            // An entity ID of 0 is written as NULL instead of 0, so a system event with no entity
            // has no EntityID.
            if (plEntityID == 0)
                oQuery.SQL = oQuery.SQL + ",NULL";
            else
                oQuery.SQL = oQuery.SQL + "," + plEntityID.ToString();

            oQuery.SQL = oQuery.SQL + "," + poPersistCtx.Adaptor().DBBool(pbIsEventAudited);
            oQuery.SQL = oQuery.SQL + "," + plDBMask.ToString();
            oQuery.SQL = oQuery.SQL + "," + ((int)peEventCode).ToString();
            oQuery.SQL = oQuery.SQL + "," + poPersistCtx.Adaptor().DBStringW(psEventDispalyName, false, 255);
            // EditMask is written as an empty string through DBStringW and CustomEvent as false,
            // and both dates share one timestamp.
            oQuery.SQL = oQuery.SQL + "," + poPersistCtx.Adaptor().DBStringW("", false, 255);
            oQuery.SQL = oQuery.SQL + "," + poPersistCtx.Adaptor().DBBool(false);
            oQuery.SQL = oQuery.SQL + "," + poPersistCtx.Adaptor().DBDateTime(ldTimestamp);
            oQuery.SQL = oQuery.SQL + "," + poPersistCtx.Adaptor().DBDateTime(ldTimestamp) + ")";

            // Returns the affected-row count from the insert, normally 1.
            return poPersistCtx.ExecuteNonQuery(oQuery);
        }

        internal static int SaveSystemAuditEvent(dmsHelper.IPersistContext poPersistCtx, string psEventSchemaName, string psEventDispalyName, int plEntityID, AuditEventEnum peEventCode, EventGroupEnum peEventGroup, bool pbIsEventAudited = false)
        {
            // Delegates with a DBMask of 0 and keeps the caller's group and audited flag.
            return SaveSystemAuditEvent(poPersistCtx, psEventSchemaName, psEventDispalyName, plEntityID, peEventCode, peEventGroup, 0, pbIsEventAudited);
        }

        internal static int SaveSystemAuditEvent(dmsHelper.IPersistContext poPersistCtx, string psEventSchemaName, string psEventDispalyName, int plEntityID, AuditEventEnum peEventCode)
        {
            // Shortest form: the group is egOthers, DBMask is 0 and the event is not audited.
            return SaveSystemAuditEvent(poPersistCtx, psEventSchemaName, psEventDispalyName, plEntityID, peEventCode, EventGroupEnum.egOthers, 0, false);
        }

        /// <summary>
        /// Saves one audit event through the persistence context. It sets the schema name, display
        /// name, entity, group and audited flag, then calls Insert(true) and returns the event's
        /// OID.
        /// </summary>
        private static int SaveAuditEventEx(dmsHelper.IPersistContext poPersistCtx, string psEventSchemaName, string psEventDispalyName, int plEntityID, EventGroupEnum peEventGroup, Boolean pbIsEventAudited = false)
        {
            CAuditEvent oAuditEvent = new CAuditEvent();
            oAuditEvent.SchemaName = psEventSchemaName;
            oAuditEvent.DisplayName = psEventDispalyName;
            oAuditEvent.EntityID = plEntityID;
            oAuditEvent.IsAudited = pbIsEventAudited;
            oAuditEvent.EventGroup = peEventGroup;
            ((dmsHelper.IPersistData)oAuditEvent).PersistContext = poPersistCtx;
            ((dmsHelper.IPersistData)oAuditEvent).Insert(true);
            // The OID is read after the insert, so it holds the ID given to the saved event.
            return oAuditEvent.OID;
        }

        private static int SaveAuditEventEx(dmsHelper.IPersistContext poPersistCtx, string psEventSchemaName, string psEventDispalyName, int plEntityID)
        {
            // Shorthand for an unaudited event in the egOthers group.
            return SaveAuditEventEx(poPersistCtx, psEventSchemaName, psEventDispalyName, plEntityID, EventGroupEnum.egOthers, false);
        }

        /// <summary>
        /// Same fields as SaveAuditEventEx, but the save goes through CAuditManager.SaveAuditEvent,
        /// and the manager's return value is passed back.
        /// </summary>
        private static int SaveAuditEvent(CAuditManager poAuditMgr, string psEventSchemaName, string psEventDispalyName, int plEntityID, EventGroupEnum peEventGroup, Boolean mbIsAudited = false)
        {
            CAuditEvent oAuditEventInfo = new CAuditEvent();
            oAuditEventInfo.SchemaName = psEventSchemaName;
            oAuditEventInfo.DisplayName = psEventDispalyName;
            oAuditEventInfo.EntityID = plEntityID;
            oAuditEventInfo.IsAudited = mbIsAudited;
            oAuditEventInfo.EventGroup = peEventGroup;
            return poAuditMgr.SaveAuditEvent(oAuditEventInfo);
        }

        private static int SaveAuditEvent(CAuditManager poAuditMgr, string psEventSchemaName, string psEventDispalyName, int plEntityID)
        {
            // Shorthand for an unaudited egOthers event saved through the manager.
            return SaveAuditEvent(poAuditMgr, psEventSchemaName, psEventDispalyName, plEntityID, EventGroupEnum.egOthers, false);
        }

        /// <summary>
        /// Checks whether a table has a given column. It runs a query that returns no rows and
        /// inspects only the column schema of the result.
        /// </summary>
        internal static bool FieldExist(string psTableName, string psFieldName, dmsHelper.IPersistContext poPersistCtx)
        {
            System.Boolean functionReturnValue = false;
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // The WHERE 1=2 clause matches nothing, so no data is read but the DataTable still
            // carries every column. The table name is concatenated directly into the SQL text.
            oQuery.SQL = "SELECT * FROM " + psTableName + " WHERE 1=2";
            foreach (System.Data.DataColumn column in poPersistCtx.Execute(oQuery).Columns)
            {
                // The comparison is case-insensitive through ToUpper, so "modifieddate" matches a
                // column named "ModifiedDate". The loop stops at the first match.
                if (column.ColumnName.ToUpper() == psFieldName.ToUpper())
                {
                    functionReturnValue = true;
                    break;
                }
            }
            return functionReturnValue;
        }

        internal static IField GetField(int piEntityTypeCode, string psFieldDisplayName, dmsHelper.IPersistContext poPersistCtx)
        {
            CDBSchemaManager oDBSchemaMgr = new CDBSchemaManager();
            // The persistence context is cast to IDB, so GetField requires an object that
            // implements both; any other context throws InvalidCastException here.
            oDBSchemaMgr.DB = (IDB)poPersistCtx;

            modGeneral.Log(LogHelper.LogType.llTrace, null, null, string.Format("Fetching Entity for EntityTypeCode {0}", piEntityTypeCode));
            var entity = oDBSchemaMgr.Entities.GetEntityByTypeCode(piEntityTypeCode);

            // An unknown type code is logged at trace level and null is returned, so callers must
            // handle null for a missing entity as well as for a missing attribute.
            if (entity == null)
            {
                modGeneral.Log(LogHelper.LogType.llTrace, null, null, string.Format("Entity NOT FOUND for EntityTypeCode {0}", piEntityTypeCode));
                return null;
            }
            else
                modGeneral.Log(LogHelper.LogType.llTrace, null, null, string.Format("Entity {0} FOUND for EntityTypeCode {1}", entity.Name, piEntityTypeCode));

            // The name passed in is looked up with GetAttributeByName on the entity's attributes.
            // Whatever that lookup returns is passed straight back.
            return entity.Attributes.GetAttributeByName(psFieldDisplayName);
        }


        /// <summary>
        ///    Reports if a table or view exists in the database.
        /// </summary>
        /// <param name="psTableName">The name of the table or view to be checked.</param>
        /// <param name="poPersistCtx">Database Context</param>
        internal static bool TableExist(string psTableName, dmsHelper.IPersistContext poPersistCtx)
        {
            // The result starts as true but is always overwritten, either by the stored procedure
            // result or by the catch block.
            System.Boolean functionReturnValue = true;
            CTableInfoArg oTableInfoCmd = new CTableInfoArg();
            try
            {
                oTableInfoCmd.TableName = psTableName;
                // A table counts as existing when spTableInfo returns anything other than the
                // rcZero record count.
                functionReturnValue = poPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, DBStoredProcedureEnum.spTableInfo, null, oTableInfoCmd) != (int)RecordCountEnum.rcZero;
            }
            catch
            {
                // Any exception from the stored procedure counts as "does not exist", so a failed
                // query and a missing table give the same false.
                functionReturnValue = false;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Bit flags passed to every Append…Field method. Each bit maps to one boolean property on
        /// CFieldBase, and combinations are built with OR; for example amIsPrimaryKey | amRequired
        /// is 0x41.
        /// </summary>
        [Flags]
        internal enum AttributeMetadataFlag
        {
            amRequired = 0x1,                 // semistatic required flag
            amUniqueValues = 0x2,             // semistatic unique values flag
            amAutoGenerate = 0x4,             // semistatic autotext generation flag

            amIsRecommended = 0x8,            // semistatic option set recommended
            amIsSearchable = 0x10,            // semistatic rec fields no searchable

            amIsPrimaryNameField = 0x20,      // don't change or at last don't alter this order
            amIsPrimaryKey = 0x40,            // don't change
            amIsCustomField = 0x80,

            amFTSEnabled = 0x100,
            amIsVirtual = 0x200,
            amIsIndexed = 0x400,
            amIsEditable = 0x800,
            amIsSortable = 0x1000,
            amAllowGrouping = 0x2000,
            amDerivedFromLookupField = 0x4000
        }

        /// <summary>
        /// Based on long because the values pass the int range. aeUndelete (0x80000000) is already
        /// beyond int.MaxValue, and aeSetArchiveDate and aeExpired need bits 32 and 33. A new event
        /// takes the next unused bit and needs its own branch in RegisterAuditEventsEx.
        /// </summary>
        [Flags]
        internal enum AuditEventFlag : long
        {
            aeNotset = 0x0,                   // Not yet set
            aeAdd = 0x1,                      // Add events flag
            aeModify = 0x2,                   // Modify flag
            aeDelete = 0x4,                   // Delete flag
            aeAssign = 0x8,                   // Assign flag
            aeShare = 0x10,                   // Share flag
            aeRestrict = 0x20,                // Restrict flag
            aeSetSecurityLabel = 0x40,        // Set Security Label flag
            aeAddComment = 0x80,              // Add comment flag
            aeModifyComment = 0x100,          // Modify comment flag
            aeDeleteComment = 0x200,          // Delete comment flag
            aeRoute = 0x400,                  // Route flag
            aeApprovalRequest = 0x800,        // Approval Request flag
            aeUserRejected = 0x1000,          // Rejected flag
            aeUserApproved = 0x2000,          // Approved flag
            aeApprovalResponse = 0x4000,      // Approval Response flag
            aeReviewRequest = 0x8000,         // Review Request flag
            aeReviewAcknowledge = 0x10000,    // Review Acknowledge flag
            aeReviewResponse = 0x20000,       // Review Response flag
            aedeletefromarchive = 0x40000,    // Delete from archive flag
            aemarkasvital = 0x80000,          // Mark as vital flag
            aeunmarkasvital = 0x100000,        // Unmark as vital flag
            aemarkasrecord = 0x200000,        // Mark as record flag
            aeunmarkasrecord = 0x400000,      // Unmark as record flag
            aearchive = 0x800000,             // Archive flag
            aeputonhold = 0x1000000,          // Put on hold flag
            aeresetonhold = 0x2000000,        // Reset on hold flag
            aeaddtorecordseries = 0x4000000,  // Add to record series flag
            aedeletefromrecordseries = 0x8000000, // Delete from record series flag
            aedeleterecord = 0x10000000,      // Delete record flag
            aeSetExpiryDate = 0x20000000,     // Set Expiry Date flag
            aeMarkedForDeletion = 0x40000000, // Marked for Deletion flag
            aeUndelete = 0x80000000,          // Undelete flag
            aeSetArchiveDate = 0x100000000,   // Set Archive Date flag
            aeExpired = 0x200000000          // Expired flag
        }

        /// <summary>
        /// Read-only reasons combine as bits; for example 0x3 means both an incompatible master
        /// database and a file marked read-only at the DBMS level, and 0 means no restriction.
        /// </summary>
        [Flags]
        internal enum DBReadOnlyStatusFlag
        {
            rsNotset = 0x0, //No restriction placed on Repository
            rsIncompatableMasterDB = 0x1, //Repository is marked as ReadOnly due to incompatable database version
            rsFileMarkedAsReadonly = 0x2, //Repository is marked as ReadOnly at the DBMS level
            rsViewOnlyUserLogin = 0x4, //Repository is marked as ReadOnly by ViewOnly user
            rsDBPutOnHold = 0x8 //Repository is marked as ReadOnly because DB put on hold
        }
    }
}
