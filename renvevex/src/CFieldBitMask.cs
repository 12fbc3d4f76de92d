/*
 * Defines a field type that stores a 32-bit integer mask whose values come from a list of options.
 * CFieldBitMask owns a CFieldBase and forwards almost every property, group call and persistence
 * call to it. Its constructor sets the type, list support, a symmetric range of plus or minus
 * 2147483647 and size 4. Its only extra state is the option list, which Options builds lazily from
 * tblListData rows keyed by this field's ID. The persist context must be set through
 * IPersistData.PersistContext before Options or Delete run, because both use the copy held here;
 * the setter also hands the same context to the base.
 */
using System;
using dmsHelper;

namespace renvevex {
    /// <summary>  Implements a bit mask field type  </summary>
    public class CFieldBitMask : IField, dmsHelper.IPersistData, renvevex.IEntity {
        /// <summary>
        /// Passed to the base as FieldSize; 4 is the byte width of the int that DefaultValue reads
        /// and writes.
        /// </summary>
        private const int DEFAULT_BITMASK_FIELD_SIZE = 4;
        private const int DEFAULT_BITMASK_FIELD_MAX_VALUE = 2147483647;
        /// <summary>
        /// This is one above Int32.MinValue, so the range the constructor gives the base is
        /// symmetric, from -2147483647 to 2147483647.
        /// </summary>
        private const int DEFAULT_BITMASK_FIELD_MIN_VALUE = -2147483647;
        /// <summary>
        /// Filled by the PersistContext setter. Delete uses it to remove list rows, and Options
        /// uses it to initialise the option list.
        /// </summary>
        private dmsHelper.IPersistContext moPersistCtx = null;
        /// <summary>
        /// Passed, together with msObjectSpaceID, to CListOptions.Init when Options builds the
        /// list.
        /// </summary>
        private bool mbCacheInfo = false;
        private string msObjectSpaceID = string.Empty;
        /// <summary>
        /// Cached option list. It stays null until Options runs while the base status differs from
        /// the default ObjectStatus, and is then reused on every later call.
        /// </summary>
        private dmsHelper.IObjectRepository moOptions = null;
        /// <summary>
        /// Holds all the common field state; every property without its own field in this class
        /// reads or writes this object.
        /// </summary>
        private CFieldBase moFieldBase = null;

        public CFieldBitMask() {
            moFieldBase = new CFieldBase();
            // Marks the field as backed by list data, with one selection at a time, rather than as
            // a free-entry number.
            moFieldBase.FieldType = DBFieldTypeEnum.ftBitMask;
            moFieldBase.HasListData = true;
            moFieldBase.AllowMultipleSelection = false;
            moFieldBase.MinValue = DEFAULT_BITMASK_FIELD_MIN_VALUE;
            moFieldBase.MaxValue = DEFAULT_BITMASK_FIELD_MAX_VALUE;
            moFieldBase.FieldSize = DEFAULT_BITMASK_FIELD_SIZE;
            moFieldBase.AutoGenerate = false;
            moFieldBase.LastGeneratedValue = string.Empty;
            moFieldBase.StepValue = -1;
        }

        public CFieldGroups FieldGroups {
            get {
                return moFieldBase.FieldGroups;
            }
        }

        public string Description {
            get {
                return moFieldBase.Description;
            }

            set {
                moFieldBase.Description = value;
            }
        }

        public bool IsRequired {
            get {
                return moFieldBase.IsRequired;
            }

            set {
                moFieldBase.IsRequired = value;
            }
        }

        /// <summary>
        /// The base keeps the default as text, so setting 12 stores "12". The getter parses it back
        /// with Convert.ToInt32, which throws FormatException if the stored text is not an integer.
        /// </summary>
        public int DefaultValue {
            get {
                return System.Convert.ToInt32(moFieldBase.DefaultValue);
            }

            set {
                moFieldBase.DefaultValue = value.ToString();
            }
        }

        public bool IsDefaultValueSet {
            get {
                return (moFieldBase.DefaultValueSet);
            }
        }

        public bool CanModifyData {
            get {
                return (moFieldBase.CanModifyData);
            }
        }

        public bool CanEnterData {
            get {
                return (moFieldBase.CanEnterData);
            }
        }

        public bool CanViewData {
            get {
                return (moFieldBase.CanViewData);
            }
        }

        public CEntityProxy SecurityLabel {
            get {
                return moFieldBase.SecurityLabel;
            }
        }

        public int AttributeOf {
            get {
                return moFieldBase.AttributeOf;
            }
        }

        public bool IsPrimaryNameKey {
            get {
                return (moFieldBase.IsPrimaryNameKey);
            }

            set {
                moFieldBase.IsPrimaryNameKey = value;
            }
        }

        public PublishStateEnum PublishState {
            get {
                return (moFieldBase.PublishState);
            }
        }

        public bool IsSearchable {
            get {
                return moFieldBase.IsSearchable;
            }

            set {
                moFieldBase.IsSearchable = value;
            }
        }

        public bool IsEditable {
            get {
                return moFieldBase.IsEditable;
            }

            set {
                moFieldBase.IsEditable = value;
            }
        }

        public bool IsRecommended {
            get {
                return (moFieldBase.IsRecommended);
            }

            set {
                moFieldBase.IsRecommended = value;
            }
        }

        public int FieldPosition {
            get {
                return moFieldBase.FieldPosition;
            }

            set {
                // The value is narrowed to short before it reaches the base. Outside -32768 to
                // 32767 it wraps in an unchecked context; for example, 40000 becomes -25536.
                moFieldBase.FieldPosition = (short)value;
            }
        }

        public string FieldName {
            get {
                return moFieldBase.FieldName;
            }

            set {
                moFieldBase.FieldName = value;
            }
        }

        public DBFieldTypeEnum FieldType {
            get {
                return (moFieldBase.FieldType);
            }
        }

        public string SchemaName {
            get {
                return (moFieldBase.SchemaName);
            }
        }

        public bool IsCustomField {
            get {
                return moFieldBase.IsCustomField;
            }
        }

        public int EntityID {
            get {
                return (moFieldBase.EntityID);
            }
        }

        public int DisplayMask {
            get {
                return moFieldBase.DisplayMask;
            }

            set {
                moFieldBase.DisplayMask = value;
            }
        }

        public bool IsIndexed {
            get {
                return (moFieldBase.IsIndexed);
            }

            set {
                moFieldBase.IsIndexed = value;
            }
        }

        /// <summary>
        /// Reset the default value
        /// Set the default value to Null 
        /// </summary>
        public void ResetDefaultValue() {
            moFieldBase.ResetDefaultValue();
        }

        /// <summary>
        /// Returns a ListOption Type to add a list of options to this field
        /// </summary>
        public CListOptions Options() {
            // The list is built once, and later calls return the cached object without querying
            // again.
            if (moOptions == null) {
                // While the base still reports the default ObjectStatus, nothing is built and the
                // method returns null. A call made after the status changes builds the list.
                if (((dmsHelper.IPersistData) this).Status != default(dmsHelper.ObjectStatus)) {
                    CQuery moQry = null;

                    moQry = new CQuery();
                    moQry.EntityName = "tblListData";
                    moQry.ColumnSet = ColumnSetEnum.csAll;
                    moQry.MaxRows = -1;
                    moQry.Criteria = new ConditionExpression();
                    // Selects the option rows whose FieldListID equals this field's FieldID, so
                    // the field needs its ID before the list holds anything useful.
                    moQry.Criteria.Conditions.Add(moddmsHelper.AddCondition("FieldListID", ConditionOperatorEnum.dcoEqualto, moFieldBase.FieldID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));
                    // Rows come back ordered by ListLabel.
                    moQry.OrderBy.Add(moddmsHelper.AddSort("ListLabel", SortOrderEnum.dsNotset));
                    moOptions = new CListOptions();
                    // Init binds the list to the persist context and this field's ID as a list
                    // dependency. The query is attached as its Filter only afterwards.
                    moOptions.Init(moPersistCtx, DependencyTypeEnum.dtList, moFieldBase.FieldID, mbCacheInfo, msObjectSpaceID);
                    moOptions.Filter = (dmsHelper.IQuery) moQry;
                    moQry = null;
                }
            }
            return ((CListOptions) moOptions);
        }
        /// <summary>
        /// Returns the same number as IField.FieldID and IEntity.EntityID.
        /// </summary>
        public int OID {
            get { return moFieldBase.FieldID; }
        }

        /// <summary>
        /// The IField members below give a read-only view of the same base state, and the writable
        /// public properties above are the way to change it. Flags such as IsUnique, IsVirtual,
        /// IsInherited, IsPrimaryKey and IsFulltextSearchEnabled are exposed only through this
        /// interface.
        /// </summary>
        string IField.EntityName {
            get {
                return (moFieldBase.EntityIDName);
            }
        }

        DBFieldTypeEnum IField.FieldType {
            get {
                return (moFieldBase.FieldType);
            }
        }

        PublishStateEnum IField.PublishState {
            get {
                return (moFieldBase.PublishState);
            }
        }

        int IField.EntityID {
            get {
                return (moFieldBase.EntityID);
            }
        }

        CFieldGroups IField.FieldGroups {
            get {
                return moFieldBase.FieldGroups;
            }
        }

        string IField.Description {
            get {
                return moFieldBase.Description;
            }
        }

        int IField.AttributeOf {
            get {
                return moFieldBase.AttributeOf;
            }
        }

        int IField.DisplayMask {
            get {
                return moFieldBase.DisplayMask;
            }
        }

        int IField.FieldID {
            get {
                return moFieldBase.FieldID;
            }
        }

        string IField.FieldName {
            get {
                return moFieldBase.FieldName;
            }
        }

        int IField.FieldPosition {
            get {
                return moFieldBase.FieldPosition;
            }
        }

        bool IField.CanModifyData {
            get {
                return (moFieldBase.CanModifyData);
            }
        }

        bool IField.CanEnterData {
            get {
                return (moFieldBase.CanEnterData);
            }
        }

        bool IField.CanViewData {
            get {
                return (moFieldBase.CanViewData);
            }
        }

        CEntityProxy IField.SecurityLabel {
            get {
                return moFieldBase.SecurityLabel;
            }
        }

        bool IField.IsFulltextSearchEnabled {
            get {
                return (moFieldBase.IsFulltextSearchEnabled);
            }
        }

        bool IField.IsEditable {
            get {
                return (moFieldBase.IsEditable);
            }
        }

        bool IField.IsInherited {
            get {
                return (moFieldBase.IsInherited);
            }
        }

        bool IField.IsPrimaryKey {
            get {
                return (moFieldBase.IsPrimaryKey);
            }
        }

        bool IField.IsPrimaryNameKey {
            get {
                return (moFieldBase.IsPrimaryNameKey);
            }
        }

        bool IField.IsRecommended {
            get {
                return (moFieldBase.IsRecommended);
            }
        }

        bool IField.IsRequired {
            get {
                return (moFieldBase.IsRequired);
            }
        }

        bool IField.IsCustomField {
            get {
                return (moFieldBase.IsCustomField);
            }
        }

        bool IField.IsUnique {
            get {
                return (moFieldBase.IsUnique);
            }
        }

        bool IField.IsSearchable {
            get {
                return (moFieldBase.IsSearchable);
            }
        }

        bool IField.IsIndexed {
            get {
                return (moFieldBase.IsIndexed);
            }
        }

        bool IField.IsVirtual {
            get {
                return (moFieldBase.IsVirtual);
            }
        }

        string IField.SchemaName {
            get {
                return (moFieldBase.SchemaName);
            }
        }

        /// <summary>
        /// Passes this adapter, not the base object, as the member along with the group name, and
        /// returns whatever the base gives back.
        /// </summary>
        CFieldGroup IField.AddToFieldGroup(string psGroupName) {
            return (moFieldBase.AddToFieldGroup(psGroupName, this));
        }

        bool IField.RemoveFromFieldGroup(string psGroupName) {
            return (moFieldBase.RemoveFromGroup(psGroupName, this));
        }

        /// <summary>
        /// Through IEntity the ID is the field's own FieldID, while IField.EntityID returns the
        /// base's EntityID, so the two interfaces can give different numbers for the same object.
        /// </summary>
        int renvevex.IEntity.EntityID {
            get {
                return (moFieldBase.FieldID);
            }
        }

        string renvevex.IEntity.EntityIDName {
            get {
                return (moFieldBase.FieldName);
            }
        }

        /// <summary>
        /// The field reports itself as dmAttribute, with an empty type name and a fixed version of
        /// 0.0.
        /// </summary>
        int renvevex.IEntity.EntityTypeCode {
            get {
                return ((int) EntityTypeEnum.dmAttribute);
            }
        }

        string renvevex.IEntity.EntityTypeName {
            get {
                return (string.Empty);
            }
        }

        int renvevex.IEntity.MajorVersion {
            get {
                return (0);
            }
        }

        int renvevex.IEntity.MinorVersion {
            get {
                return (0);
            }
        }

        dmsHelper.IPersistContext dmsHelper.IPersistData.PersistContext {
            get {
                return moPersistCtx;
            }

            // Keeps a local copy for Options and Delete and passes the same context to the base,
            // so both work through one context. Delete throws NullReferenceException if this
            // setter was never called.
            set {
                moPersistCtx = value;
                ((dmsHelper.IPersistData) moFieldBase).PersistContext = value;
            }
        }

        dmsHelper.ObjectStatus dmsHelper.IPersistData.Status {
            get {
                return (((dmsHelper.IPersistData) moFieldBase).Status);
            }
        }

        /// <summary>
        /// FieldID as decimal text; for example, 42 gives "42".
        /// </summary>
        string dmsHelper.IPersistData.ID {
            get {
                return (moFieldBase.FieldID.ToString());
            }
        }

        int dmsHelper.IPersistData.IsDirty {
            get {
                return ((dmsHelper.IPersistData) moFieldBase).IsDirty;
            }
        }

        /// <summary>
        /// The list rows with this field's ID are deleted first, and then the base deletes the
        /// field record, both through the same context.
        /// </summary>
        void dmsHelper.IPersistData.Delete() {
            CPassThroughQuery moQry = null;

            moQry = new CPassThroughQuery();
            moQry.SQL = "DELETE FROM tblListData WHERE FieldListID = " + moFieldBase.FieldID.ToString();
            moPersistCtx.ExecuteNonQuery(moQry);
            ((dmsHelper.IPersistData) moFieldBase).Delete();
            moQry = null;
        }
        /// <summary>
        /// Validation runs once here, since Validate only forwards to the base, and the base is
        /// then told not to validate again. A failed check returns silently without inserting.
        /// </summary>
        void dmsHelper.IPersistData.Insert(bool pbValidate) {
            if (pbValidate && !((dmsHelper.IPersistData) this).Validate())
                return;
            ((dmsHelper.IPersistData) moFieldBase).Insert(false);
        }
        void dmsHelper.IPersistData.Load(dmsHelper.IArguments poArgument) {
            ((dmsHelper.IPersistData) moFieldBase).Load(poArgument);
        }
        void dmsHelper.IPersistData.ResetDirty() {
            ((dmsHelper.IPersistData) moFieldBase).ResetDirty();
        }
        /// <summary>
        /// Follows the same pattern as Insert: it validates once and then updates without a second
        /// check, and a failed check skips the update.
        /// </summary>
        void dmsHelper.IPersistData.Update(bool pbValidate) {
            if (pbValidate && !((dmsHelper.IPersistData) this).Validate())
                return;
            ((dmsHelper.IPersistData) moFieldBase).Update(false);
        }
        bool dmsHelper.IPersistData.Validate() {
            return ((dmsHelper.IPersistData) moFieldBase).Validate();
        }
    }
}
