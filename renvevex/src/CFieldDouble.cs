/*
 * Describes a decimal-number attribute by wrapping one CFieldBase that holds every setting, so
 * almost every property and interface member reads or writes that object. The constructor marks
 * the base as a double field and switches off auto-generation, list data and multiple selection.
 * The minimum, maximum and default all live on the base, and the default is stored as text that
 * DefaultValue parses back into a double. Saving goes through IPersistData: Insert and Update run
 * this class's Validate, which adds range checks to the base validation, and then call the base
 * with validation turned off. The persist context is handed on to the base so both objects use the
 * same one.
 */
using dmsHelper;
namespace renvevex {
    ///<revision>
    ///<rd>11.0</rd><number>1001</number><version>20.0</version>
    ///<date>2012-12-14</date>
    ///<summary>The CFieldDouble-Class acts as wrapper for CFieldBase. CFieldBase
    ///contains all field metadata.  This class captures the behaviors of fields
    ///that store a double.</summary>
    ///</revision>
    public class CFieldDouble : dmsHelper.IPersistData, IField, IEntity {
        /// <summary>
        /// Set through IPersistData.PersistContext, whose setter copies the same context onto
        /// moFieldBase so both objects share it.
        /// </summary>
        private dmsHelper.IPersistContext moPersistCtx;
        /// <summary>
        /// Holds all field metadata and performs the actual validation, loading, saving and
        /// deleting; it is created once in the constructor and never replaced.
        /// </summary>
        private CFieldBase moFieldBase;
        private string msObjectSpaceID = string.Empty;

        /// <summary>
        /// Constructor for the class Field - sets some default values.
        /// </summary>
        /// <returns>None.</returns>
        public CFieldDouble() {
            moFieldBase = new CFieldBase();
            // The type is fixed here, although the public FieldType setter can still change it
            // afterwards.
            moFieldBase.FieldType = DBFieldTypeEnum.ftDouble;

            // A double field starts with no auto-generation, no pick list and no multiple
            // selection.
            moFieldBase.AutoGenerate = false;
            moFieldBase.HasListData = false;
            moFieldBase.AllowMultipleSelection = false;
            moFieldBase.LastGeneratedValue = string.Empty;
            moFieldBase.StepValue = -1;
        }

        /// <summary>
        /// <para>Gets or sets the precision value for the double data type.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>20.0</version>
        /// <created>2012-12-14</created>
        /// </revision>
        public int PrecisionValue {
            get { return moFieldBase.PrecisionValue; }
            set { moFieldBase.PrecisionValue = value; }
        }

        /// <summary>
        /// <para>Gets or sets the maximum allowed value.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>20.0</version>
        /// <created>2012-12-14</created>
        /// </revision>
        public double MaxValue {
            // Validate compares against this limit only while MaxValueSet reports true.
            get { return moFieldBase.MaxValue; }
            set { moFieldBase.MaxValue = value; }
        }

        /// <summary>
        /// <para>Gets or sets the minimum allowed value.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>20.0</version>
        /// <created>2012-12-14</created>
        /// </revision>
        public double MinValue {
            // Validate compares against this limit only while MinValueSet reports true.
            get { return moFieldBase.MinValue; }
            set { moFieldBase.MinValue = value; }
        }

        /// <summary>
        /// <para>Gets the option indicating whether the maximum allowed value is
        /// set (true) or not (False).</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>20.0</version>
        /// <created>2012-12-14</created>
        /// </revision>
        public bool MaxValueSet {
            get { return moFieldBase.MaxValueSet; }
        }

        /// <summary>
        /// <para>Gets the option indicating whether the minimum allowed value is
        /// set (true) or not (False).</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>20.0</version>
        /// <created>2012-12-14</created>
        /// </revision>
        public bool MinValueSet {
            get { return moFieldBase.MinValueSet; }
        }

        /// <summary>
        /// <para>Gets or sets the default double value.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>20.0</version>
        /// <created>2012-12-14</created>
        /// </revision>
        public double DefaultValue {
            // Returns 0.0 when no default is stored, so a stored default of zero and no default
            // look the same here; use IsDefaultValueSet to tell them apart.
            get {
                double ldDefaultValue = 0.0;

                // The setter writes the default with double.ToString and the getter reads it with
                // double.Parse, so both sides follow the current culture's number format.
                if (moFieldBase.DefaultValueSet)
                    ldDefaultValue = double.Parse(moFieldBase.DefaultValue);

                return (ldDefaultValue);
            }
            // Assigning any value, including 0, stores text on the base; ResetDefaultValue is the
            // way to remove the default.
            set { moFieldBase.DefaultValue = value.ToString(); }
        }

        /// <summary>
        /// <para>Gets the option indicating whether the default value is set (true)
        /// or not (False).</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>20.0</version>
        /// <created>2012-12-14</created>
        /// </revision>
        public bool IsDefaultValueSet {
            get { return moFieldBase.DefaultValueSet; }
        }

        /// <summary>
        /// <para>Gets the object ID of the field.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>20.0</version>
        /// <created>2012-12-14</created>
        /// </revision>
        public int OID {
            // The object ID is the base's FieldID, the same number that IEntity.EntityID and
            // IPersistData.ID return.
            get { return moFieldBase.FieldID; }
        }


        /// <summary>
        /// <para>Resets the maximum allowed value for the field.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>20.0</version>
        /// <created>2012-12-14</created>
        /// </revision>
        public void ResetMaxValue() {
            moFieldBase.ResetMaxValue();
        }

        /// <summary>
        /// <para>Resets the minimum allowed value for the field.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>20.0</version>
        /// <created>2012-12-14</created>
        /// </revision>
        public void ResetMinValue() {
            moFieldBase.ResetMinValue();
        }

        /// <summary>
        /// <para>Resets the default value for the field.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>20.0</version>
        /// <created>2012-12-14</created>
        /// </revision>
        public void ResetDefaultValue() {
            moFieldBase.ResetDefaultValue();
        }

        #region     //  Implementations of IField Properties.
        public CFieldGroups FieldGroups {
            get {
                return this.moFieldBase.FieldGroups;
            }
            set {
                this.moFieldBase.FieldGroups = value;
            }
        }

        public bool IsSearchable {
            get { return this.moFieldBase.IsSearchable; }
            set { this.moFieldBase.IsSearchable = value; }
        }

        public bool IsEditable {
            get { return this.moFieldBase.IsEditable; }
            set { this.moFieldBase.IsEditable = value; }
        }

        public bool IsUnique {
            get { return this.moFieldBase.IsUnique; }
            set { this.moFieldBase.IsUnique = value; }
        }

        public PublishStateEnum PublishState {
            get { return this.moFieldBase.PublishState; }
            set { this.moFieldBase.PublishState = value; }
        }

        public DBFieldTypeEnum FieldType {
            get { return this.moFieldBase.FieldType; }
            set { this.moFieldBase.FieldType = value; }
        }

        public bool IsRequired {
            get { return this.moFieldBase.IsRequired; }
            set { this.moFieldBase.IsRequired = value; }
        }

        public bool IsCustomField {
            get { return this.moFieldBase.IsCustomField; }
            set { this.moFieldBase.IsCustomField = value; }
        }

        public int AttributeOf {
            get { return this.moFieldBase.AttributeOf; }
            set { this.moFieldBase.AttributeOf = value; }
        }

        public int EntityID {
            get { return this.moFieldBase.EntityID; }
            set { this.moFieldBase.EntityID = value; }
        }

        public int DisplayMask {
            get {
                return this.moFieldBase.DisplayMask;
            }
            set {
                this.moFieldBase.DisplayMask = value;
            }
        }

        public string SchemaName {
            get { return moFieldBase.SchemaName; }
            set { moFieldBase.SchemaName = value; }
        }

        public string Description {
            get { return moFieldBase.Description; }
            set { moFieldBase.Description = value; }
        }

        public bool IsIndexed {
            get { return this.moFieldBase.IsIndexed; }
            set { this.moFieldBase.IsIndexed = value; }
        }

        public int FieldPosition {
            get { return this.moFieldBase.FieldPosition; }
            // The int is cast to short without a check, so in the default unchecked context a
            // position above 32767 wraps; for example, 40000 becomes -25536.
            set { this.moFieldBase.FieldPosition = (short)value; }
        }

        public string FieldName {
            get { return this.moFieldBase.FieldName; }
            set { this.moFieldBase.FieldName = value; }
        }

        public bool IsRecommended {
            get { return this.moFieldBase.IsRecommended; }
            set { this.moFieldBase.IsRecommended = value; }
        }

        #region     //  Explicit interface implementations.

        /// <summary>
        /// These explicit IField members are read-only views of the same base values the public
        /// setters change, so a caller holding an IField sees those edits at once.
        /// </summary>
        string IField.Description {
            get { return moFieldBase.Description; }
        }

        bool IField.CanModifyData {
            get { return moFieldBase.CanModifyData; }
        }

        bool IField.CanEnterData {
            get { return moFieldBase.CanEnterData; }
        }

        bool IField.CanViewData {
            get { return moFieldBase.CanViewData; }
        }

        CEntityProxy IField.SecurityLabel {
            get { return moFieldBase.SecurityLabel; }
        }

        bool IField.IsRecommended {
            get { return moFieldBase.IsRecommended; }
        }

        bool IField.IsUnique {
            get { return moFieldBase.IsUnique; }
        }

        bool IField.IsIndexed {
            get { return moFieldBase.IsIndexed; }
        }

        bool IField.IsRequired {
            get { return moFieldBase.IsRequired; }
        }

        bool IField.IsSearchable {
            get { return moFieldBase.IsSearchable; }
        }

        bool IField.IsVirtual {
            get { return moFieldBase.IsVirtual; }
        }

        bool IField.IsFulltextSearchEnabled {
            get { return moFieldBase.IsFulltextSearchEnabled; }
        }

        bool IField.IsEditable {
            get { return moFieldBase.IsEditable; }
        }

        bool IField.IsInherited {
            get { return moFieldBase.IsInherited; }
        }

        bool IField.IsCustomField {
            get { return moFieldBase.IsCustomField; }
        }

        bool IField.IsPrimaryKey {
            get { return moFieldBase.IsPrimaryKey; }
        }

        bool IField.IsPrimaryNameKey {
            get { return moFieldBase.IsPrimaryNameKey; }
        }

        string IField.SchemaName {
            get { return moFieldBase.SchemaName; }
        }

        int IField.DisplayMask {
            get { return moFieldBase.DisplayMask; }
        }

        int IField.EntityID {
            get { return moFieldBase.EntityID; }
        }

        PublishStateEnum IField.PublishState {
            get { return moFieldBase.PublishState; }
        }

        CFieldGroups IField.FieldGroups {
            get { return moFieldBase.FieldGroups; }
        }

        int IField.AttributeOf {
            get { return moFieldBase.AttributeOf; }
        }

        int IField.FieldID {
            get { return moFieldBase.FieldID; }
        }

        string IField.FieldName {
            get { return moFieldBase.FieldName; }
        }

        int IField.FieldPosition {
            get { return moFieldBase.FieldPosition; }
        }

        DBFieldTypeEnum IField.FieldType {
            get { return moFieldBase.FieldType; }
        }

        /// <summary>
        /// IField.EntityName is read from the base's EntityIDName, while IEntity.EntityIDName below
        /// returns the field name instead.
        /// </summary>
        string IField.EntityName {
            get { return moFieldBase.EntityIDName; }
        }

        /// <summary>
        /// Passes this wrapper rather than the base, so the group works with the CFieldDouble
        /// object itself.
        /// </summary>
        bool IField.RemoveFromFieldGroup(string psGroupName) {
            return moFieldBase.RemoveFromGroup(psGroupName, this);
        }

        CFieldGroup IField.AddToFieldGroup(string psGroupName) {
            return moFieldBase.AddToFieldGroup(psGroupName, this);
        }

        #endregion  //  Explicit interface implementations.

        #endregion  //  Implementations of IField Properties.

        #region     //  Implementations of IEntity Properties.
        /// <summary>
        /// As an entity, the field identifies itself by its FieldID, not by IField.EntityID.
        /// </summary>
        int IEntity.EntityID {
            get { return this.moFieldBase.FieldID; }
        }

        string IEntity.EntityIDName {
            get { return this.moFieldBase.FieldName; }
        }

        /// <summary>
        /// Every field of this class reports the attribute-descriptor entity type, an empty type
        /// name and version 0.0.
        /// </summary>
        int IEntity.EntityTypeCode {
            get { return (int)EntityTypeEnum.etAttributeDescriptor; }
        }

        string IEntity.EntityTypeName {
            get { return string.Empty; }
        }

        int IEntity.MajorVersion {
            get { return 0; }
        }

        int IEntity.MinorVersion {
            get { return 0; }
        }
        #endregion  //  Implementations of IEntity Properties.

        #region     //  Implementations of IPersistData Properties.
        string dmsHelper.IPersistData.ID {
            get { return this.moFieldBase.FieldID.ToString(); }
        }

        /// <summary>
        /// Dirty state comes only from the base, because every setting is stored there.
        /// </summary>
        int dmsHelper.IPersistData.IsDirty {
            get { return ((dmsHelper.IPersistData)this.moFieldBase).IsDirty; }
        }

        dmsHelper.IPersistContext dmsHelper.IPersistData.PersistContext {
            get {
                return moPersistCtx;
            }
            // The context is passed to the base too, because the base carries out the actual
            // delete, load and save.
            set {
                moPersistCtx = value;
                ((dmsHelper.IPersistData)moFieldBase).PersistContext = moPersistCtx;
            }
        }

        dmsHelper.ObjectStatus dmsHelper.IPersistData.Status {
            get { return ((dmsHelper.IPersistData)this.moFieldBase).Status; }
        }
        #endregion  //  Implementations of IPersistData Properties.

        #region     //  Implementations of IPersistData Methods.
        void dmsHelper.IPersistData.Delete() {
            ((dmsHelper.IPersistData)this.moFieldBase).Delete();
        }

        /// <summary>
        /// Validation runs here, not in the base, so the range and default checks are included.
        /// When it fails, the method returns without saving. Otherwise the base insert is called
        /// with false so it does not validate a second time.
        /// </summary>
        void dmsHelper.IPersistData.Insert(bool pbValidate) {
            dmsHelper.IPersistData loPersistData = this.moFieldBase as dmsHelper.IPersistData;

            if (pbValidate && !((dmsHelper.IPersistData)this).Validate()) return;

            loPersistData.Insert(false);
            return;
        }

        void dmsHelper.IPersistData.Load(dmsHelper.IArguments poArgument) {
            ((dmsHelper.IPersistData)this.moFieldBase).Load(poArgument);
        }

        void dmsHelper.IPersistData.ResetDirty() {
            ((dmsHelper.IPersistData)this.moFieldBase).ResetDirty();
        }

        /// <summary>
        /// Follows the same order as Insert: optional full validation first, then the base update
        /// with validation off.
        /// </summary>
        void dmsHelper.IPersistData.Update(bool pbValidate) {
            dmsHelper.IPersistData loPersistData = this.moFieldBase as dmsHelper.IPersistData;

            if (pbValidate && !((dmsHelper.IPersistData)this).Validate()) return;

            loPersistData.Update(false);
            return;
        }

        /// <summary>
        /// Checks run in order and stop at the first problem: base validation, then minimum above
        /// maximum, then default above maximum, then default below minimum. Each problem is
        /// reported through modErrorHandling.RaiseError together with the field name.
        /// </summary>
        bool dmsHelper.IPersistData.Validate() {
            bool lbRetCode = false;

            lbRetCode = ((dmsHelper.IPersistData)this.moFieldBase).Validate();
            // When the base rejects the field, its false is returned and none of the range checks
            // run.
            if (!lbRetCode) return lbRetCode;

            // The range is checked only when both ends are set; for example, Min 10 with Max 5
            // raises errInvalidMaxMinValue, while Min 10 with no maximum passes this step.
            if (this.moFieldBase.MaxValueSet && this.moFieldBase.MinValueSet && this.moFieldBase.MaxValue < this.moFieldBase.MinValue) {
                modErrorHandling.RaiseError((int)MsgCode.errInvalidMaxMinValue,
                                            "CFieldDouble:IPersistData_Validate ", this.moFieldBase.FieldName);
                return lbRetCode;
            }

            // The stored text is parsed again for each comparison, and only strict greater-than or
            // less-than counts as out of range, so a default equal to a limit passes. For example,
            // a default of 12 with Max 10 raises errInvalidMaxDefValue before the minimum is
            // looked at.
            if (this.moFieldBase.DefaultValueSet) {
                if (this.moFieldBase.MaxValueSet && double.Parse(this.moFieldBase.DefaultValue) > this.moFieldBase.MaxValue) {
                    modErrorHandling.RaiseError((int)MsgCode.errInvalidMaxDefValue,
                                                "CFieldDouble:IPersistData_Validate ", this.moFieldBase.FieldName);
                    return lbRetCode;
                }

                if (this.moFieldBase.MinValueSet) {
                    if (double.Parse(this.moFieldBase.DefaultValue) < this.moFieldBase.MinValue) {
                        modErrorHandling.RaiseError((int)MsgCode.errInvalidMinDefValue,
                                                    "CFieldDouble:IPersistData_Validate ", this.moFieldBase.FieldName);
                        return lbRetCode;
                    }
                }
            }
            // Reached only when there is no default, or the default lies within every limit that
            // is set.
            return true;
        }
        #endregion  //  Implementations of IPersistData Methods.
    }
}
