/*
 * Describes a time attribute by wrapping a CFieldBase that stores the range and the default as OLE
 * Automation date numbers, which MaxDate, MinDate and DefaultValue convert to and from DateTime.
 * Two rules are added on top of the base. First, the default can be the current time, marked by
 * storing the constant -1 in place of a date. Second, the default can be converted to UTC,
 * controlled by a bit in FieldTypeMask. Private flags record whether the current-time default is
 * on, whether that switch was assigned, and whether the stored default is already UTC. Load sets
 * these flags from stored data, Insert and Update rewrite the default before validating and
 * saving, and IsDirty includes the switch change.
 */
using System;
using dmsHelper;

namespace renvevex {
    /// <revision>
    /// <date>2007-10-31</date>
    /// <version>17.0</version>
    /// <number>1001</number>
    /// </revision>
    public class CFieldTime : dmsHelper.IPersistData, IField, IEntity {
        /// <summary>
        /// Stored as the default text "-1" in place of a date; the DefaultValue getter turns it
        /// into the current time on each read.
        /// </summary>
        private const int USE_SYSTEM_DATE_AS_STARTDATE = -1;
        private dmsHelper.IPersistContext moPersistCtx;
        /// <summary>
        /// True while the default is the current time; set by SetSystemTimeAsDefault and by Load.
        /// </summary>
        private bool mbUseSystemTimeAsStartTime;
        /// <summary>
        /// Set to true whenever SetSystemTimeAsDefault is assigned, and ORed into IsDirty.
        /// </summary>
        private bool mbUseSystemTimeFlagChanged;
        /// <summary>
        /// True when the stored default text is treated as already UTC, so Insert and Update do not
        /// convert it again. The DefaultValue setter clears it, so a newly assigned default is
        /// converted on the next save when ConvertToUTC is on.
        /// </summary>
        private bool mbDefaultValueConvertedToUTC;
        private CFieldBase moFieldBase;
        private string msObjectSpaceID = string.Empty;

        public CFieldTime() {
            moFieldBase = new CFieldBase();
            moFieldBase.FieldType = DBFieldTypeEnum.ftTime;

            moFieldBase.HasListData = false;
            moFieldBase.AutoGenerate = false;
            moFieldBase.AllowMultipleSelection = false;
            mbUseSystemTimeAsStartTime = false;
            mbUseSystemTimeFlagChanged = false;
        }

        public bool ConvertToUTC {
            get {
                // The UTC option is one bit of the base's FieldTypeMask; the other bits are left
                // alone.
                return ((this.moFieldBase.FieldTypeMask & (int)DBFieldTypeMask.ftmTimeConvertToUTC) == (int)DBFieldTypeMask.ftmTimeConvertToUTC);
            }
            set {
                if (value) {
                    this.moFieldBase.FieldTypeMask |= (int)DBFieldTypeMask.ftmTimeConvertToUTC;
                } else {
                    // The bit is cleared with XOR only when it is set, because XOR on a clear bit
                    // would turn it on; a mask without the bit stays unchanged when false is
                    // assigned.
                    if ((this.moFieldBase.FieldTypeMask & (int)DBFieldTypeMask.ftmTimeConvertToUTC) == (int)DBFieldTypeMask.ftmTimeConvertToUTC) {
                        this.moFieldBase.FieldTypeMask ^= (int)DBFieldTypeMask.ftmTimeConvertToUTC;
                    }
                }
            }
        }

        public bool SetSystemTimeAsDefault {
            get {
                return this.mbUseSystemTimeAsStartTime;
            }
            set {
                // Turning the option on overwrites any date default with the marker. Turning it
                // off removes the default only if it still holds the marker, so a date assigned in
                // the meantime survives.
                this.mbUseSystemTimeAsStartTime = value;
                if (this.mbUseSystemTimeAsStartTime) {
                    this.moFieldBase.DefaultValue = CFieldTime.USE_SYSTEM_DATE_AS_STARTDATE.ToString();
                } else if (this.moFieldBase.DefaultValueSet) {
                    if (this.moFieldBase.DefaultValue == CFieldTime.USE_SYSTEM_DATE_AS_STARTDATE.ToString()) {
                        this.moFieldBase.ResetDefaultValue();
                    }
                }
                // Marked on every assignment, so IsDirty reports a change even when the value
                // stays the same.
                this.mbUseSystemTimeFlagChanged = true;
            }
        }

        /// <summary>
        /// <para>Gets or sets the maximum allowed date value.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public DateTime MaxDate {
            // The base keeps dates as OLE Automation numbers, and a stored 0 reads back as
            // midnight on 30 December 1899.
            get { return DateTime.FromOADate(this.moFieldBase.MaxValue); }
            // ToOADate gives the days since 30 December 1899 with the time of day as the fraction;
            // Validate compares the default against this same scale.
            set { this.moFieldBase.MaxValue = value.ToOADate(); }
        }

        /// <summary>
        /// <para>Gets or sets the minimum allowed date value.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public DateTime MinDate {
            get { return DateTime.FromOADate(this.moFieldBase.MinValue); }
            set { this.moFieldBase.MinValue = value.ToOADate(); }
        }

        /// <summary>
        /// <para>Gets the option indicating whether the maximum allowed date is
        /// set (true) or not (False).</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public bool MaxDateSet {
            get { return moFieldBase.MaxValueSet; }
        }

        /// <summary>
        /// <para>Gets the option indicating whether the minimum allowed date is
        /// set (true) or not (False).</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public bool MinDateSet {
            get { return moFieldBase.MinValueSet; }
        }

        /// <summary>
        /// <para>Gets or sets the default date value.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public DateTime DefaultValue {
            get {
                // With no default stored, the result is FromOADate(0.0), midnight on 30 December
                // 1899, not DateTime.MinValue; use IsDefaultValueSet to tell this apart from a
                // real default.
                DateTime ldDefaultValue = DateTime.FromOADate(0.0);

                if (this.moFieldBase.DefaultValueSet) {
                    if (this.moFieldBase.DefaultValue != CFieldTime.USE_SYSTEM_DATE_AS_STARTDATE.ToString()) {
                        // Whether or not the default counts as converted to UTC, the stored text
                        // is parsed as an OLE Automation number and returned without any time-zone
                        // shift.
                        if (!this.mbDefaultValueConvertedToUTC) {
                            ldDefaultValue = DateTime.FromOADate(double.Parse(moFieldBase.DefaultValue));
                        } else {
                            ldDefaultValue = DateTime.FromOADate(double.Parse(moFieldBase.DefaultValue));
                        }
                    } else {
                        // With the marker stored, the result is computed at each read: the current
                        // UTC time from modDateTime.UTCNow when ConvertToUTC is on, otherwise
                        // local DateTime.Now.
                        if (this.ConvertToUTC)
                            ldDefaultValue = modDateTime.UTCNow();
                        else
                            ldDefaultValue = DateTime.Now;
                    }
                }
                return ldDefaultValue;
            }
            set {
                // Overwrites the marker as well, but while SetSystemTimeAsDefault stays on, Insert
                // and Update write the marker back. Clearing the UTC flag lets the next save
                // convert this value when ConvertToUTC is on.
                moFieldBase.DefaultValue = value.ToOADate().ToString();
                mbDefaultValueConvertedToUTC = false;
            }
        }

        /// <summary>
        /// <para>Gets the option indicating whether the default value is set (true)
        /// or not (False).</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public bool IsDefaultValueSet {
            get { return moFieldBase.DefaultValueSet; }
        }

        /// <summary>
        /// <para>Gets the object ID of the field.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public int OID {
            get { return moFieldBase.FieldID; }
        }


        /// <summary>
        /// <para>Resets the maximum allowed date for the field.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public void ResetMaxDate() {
            moFieldBase.ResetMaxValue();
        }

        /// <summary>
        /// <para>Resets the minimum allowed date for the field.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public void ResetMinDate() {
            moFieldBase.ResetMinValue();
        }

        /// <summary>
        /// <para>Resets the default date value for the field.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public void ResetDefaultValue() {
            // While the current-time default is on, the marker is kept and this call does nothing;
            // turn SetSystemTimeAsDefault off first, which also removes the marker.
            if (!this.mbUseSystemTimeAsStartTime) {
                moFieldBase.ResetDefaultValue();
            }
        }

        /// <summary>
        /// <para>Gets or sets the description.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public string Description {
            get { return moFieldBase.Description; }
            set { moFieldBase.Description = value; }
        }

        /// <summary>
        /// <para>Gets the publish state.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public PublishStateEnum PublishState {
            get { return moFieldBase.PublishState; }
        }

        /// <summary>
        /// <para>Gets the schema name.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public string SchemaName {
            get { return moFieldBase.SchemaName; }
        }

        /// <summary>
        /// <para>Gets or sets the field name.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public string FieldName {
            get { return moFieldBase.FieldName; }
            set { moFieldBase.FieldName = value; }
        }

        /// <summary>
        /// <para>Gets or sets the field position.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public int FieldPosition {
            get { return moFieldBase.FieldPosition; }
            // The int is cast to short without a check, so a position such as 40000 becomes -25536
            // in an unchecked context.
            set { moFieldBase.FieldPosition = (short)value; }
        }

        /// <summary>
        /// <para>Gets the field type.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public DBFieldTypeEnum FieldType {
            // Read-only here; the constructor sets the type to ftTime.
            get { return moFieldBase.FieldType; }
        }

        /// <summary>
        /// <para>Gets or sets the display mask.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public int DisplayMask {
            get { return moFieldBase.DisplayMask; }
            set { moFieldBase.DisplayMask = value; }
        }

        /// <summary>
        /// <para>Gets the option indicating whether data can be modified based on 
        /// the security setup.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public bool CanModifyData {
            // Security permissions come straight from the base; this class adds no rules of its
            // own.
            get { return this.moFieldBase.CanModifyData; }
        }

        /// <summary>
        /// <para>Gets the option indicating whether data can be entered based on
        /// the security setup.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public bool CanEnterData {
            get { return this.moFieldBase.CanEnterData; }
        }

        /// <summary>
        /// <para>Gets the option indicating whether data can be viewed based on
        /// the security setup.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public bool CanViewData {
            get { return this.moFieldBase.CanViewData; }
        }

        /// <summary>
        /// <para>Gets the option indicating whether the field can be edited based on
        /// the setup and the security setup.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public bool IsEditable {
            get { return this.moFieldBase.IsEditable; }
        }

        /// <summary>
        /// <para>Gets or sets the option indicating whether a value must be entered
        /// in the field.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public bool IsRequired {
            get { return this.moFieldBase.IsRequired; }
            set { this.moFieldBase.IsRequired = value; }
        }

        /// <summary>
        /// <para>Gets or sets the option indicating whether the field is searchable.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public bool IsSearchable {
            get { return this.moFieldBase.IsSearchable; }
            set { this.moFieldBase.IsSearchable = value; }
        }

        /// <summary>
        /// <para>Gets or sets the option indicating whether the field is recommended.</para>
        /// </summary>
        /// <revision>
        /// <number>1001</number><version>17.0</version>
        /// <created>2008-01-08</created>
        /// </revision>
        public bool IsRecommended {
            get { return this.moFieldBase.IsRecommended; }
            set { this.moFieldBase.IsRecommended = value; }
        }

        #region     //  Explicit interface implementations.
        /// <summary>
        /// These explicit IField members read the same base values, so IField callers see edits
        /// made through the public setters.
        /// </summary>
        bool IField.IsCustomField {
            get { return moFieldBase.IsCustomField; }
        }

        bool IField.IsRecommended {
            get { return moFieldBase.IsRecommended; }
        }

        bool IField.IsRequired {
            get { return moFieldBase.IsRequired; }
        }

        bool IField.IsSearchable {
            get { return moFieldBase.IsSearchable; }
        }

        CFieldGroups IField.FieldGroups {
            get { return moFieldBase.FieldGroups; }
        }

        /// <summary>
        /// IField.EntityName comes from the base's EntityIDName, while IEntity.EntityIDName below
        /// returns the field name.
        /// </summary>
        string IField.EntityName {
            get { return moFieldBase.EntityIDName; }
        }

        int IField.EntityID {
            get { return moFieldBase.EntityID; }
        }

        int IField.AttributeOf {
            get { return moFieldBase.AttributeOf; }
        }

        string IField.Description {
            get { return moFieldBase.Description; }
        }

        int IField.DisplayMask {
            get { return moFieldBase.DisplayMask; }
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

        bool IField.IsInherited {
            get { return moFieldBase.IsInherited; }
        }

        bool IField.IsPrimaryKey {
            get { return moFieldBase.IsPrimaryKey; }
        }

        bool IField.IsPrimaryNameKey {
            get { return moFieldBase.IsPrimaryNameKey; }
        }

        bool IField.IsFulltextSearchEnabled {
            get { return moFieldBase.IsFulltextSearchEnabled; }
        }

        bool IField.IsEditable {
            get { return moFieldBase.IsEditable; }
        }

        bool IField.IsUnique {
            get { return moFieldBase.IsUnique; }
        }

        bool IField.IsVirtual {
            get { return moFieldBase.IsVirtual; }
        }

        bool IField.IsIndexed {
            get { return moFieldBase.IsIndexed; }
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

        PublishStateEnum IField.PublishState {
            get { return moFieldBase.PublishState; }
        }

        string IField.SchemaName {
            get { return moFieldBase.SchemaName; }
        }

        /// <summary>
        /// Passes this wrapper rather than the base, so the group works with the CFieldTime object
        /// itself.
        /// </summary>
        CFieldGroup IField.AddToFieldGroup(string psGroupName) {
            return moFieldBase.AddToFieldGroup(psGroupName, this);
        }

        bool IField.RemoveFromFieldGroup(string psGroupName) {
            return moFieldBase.RemoveFromGroup(psGroupName, this);
        }

        #endregion

        #region     //  Implementations of IEntity Properties.
        string IEntity.EntityIDName {
            get { return this.moFieldBase.FieldName; }
        }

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

        /// <summary>
        /// As an entity, the field is identified by FieldID, not by IField.EntityID.
        /// </summary>
        int IEntity.EntityID {
            get { return this.moFieldBase.FieldID; }
        }
        #endregion  //  Implementations of IEntity Properties.

        #region     //  Implementations of IPersistData Properties.
        string dmsHelper.IPersistData.ID {
            get { return this.moFieldBase.FieldID.ToString(); }
        }

        int dmsHelper.IPersistData.IsDirty {
            // The change flag is ORed into the base's dirty value, so assigning
            // SetSystemTimeAsDefault counts as dirty even when the base itself has no changes.
            get { return ((dmsHelper.IPersistData)this.moFieldBase).IsDirty | (this.mbUseSystemTimeFlagChanged ? (int)IsDirtyEnum.Yes : (int)IsDirtyEnum.No); }
        }

        dmsHelper.IPersistContext dmsHelper.IPersistData.PersistContext {
            get {
                return moPersistCtx;
            }
            set {
                // Insert and Update also read this context as IDB to get the session time zone, so
                // it has to be set before saving a field whose default needs UTC conversion.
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

        void dmsHelper.IPersistData.ResetDirty() {
            ((dmsHelper.IPersistData)this.moFieldBase).ResetDirty();
            this.mbUseSystemTimeFlagChanged = false;
        }

        /// <summary>
        /// Only the default is checked against the limits here; if the base rejects the field, its
        /// result is returned and nothing else runs.
        /// </summary>
        bool dmsHelper.IPersistData.Validate() {
            bool lbRetCode = false;
            double ldDefaultValue = 0.0;

            lbRetCode = ((dmsHelper.IPersistData)this.moFieldBase).Validate();

            if (!lbRetCode) return lbRetCode;

            // From here on, every early return after RaiseError gives false.
            lbRetCode = false;

            if (this.moFieldBase.MaxValueSet || this.moFieldBase.MinValueSet) {
                // The marker is skipped because -1 is not a date to compare, so with the
                // current-time default on, any range passes.
                if (this.moFieldBase.DefaultValueSet && !this.mbUseSystemTimeAsStartTime) {
                    ldDefaultValue = double.Parse(moFieldBase.DefaultValue);
                    // Limits and default are compared as OLE Automation numbers, and a value equal
                    // to a limit passes. For example, with MinDate 1 January 2020 (43831), a
                    // default of 31 December 2019 (43830) raises errInvalidMinDefDate.
                    if (this.moFieldBase.MaxValueSet && ldDefaultValue > this.moFieldBase.MaxValue) {
                        modErrorHandling.RaiseError((int)MsgCode.errInvalidMaxDefDate, "CFieldTime:Validate ");
                        return lbRetCode;
                    }

                    if (this.moFieldBase.MinValueSet && ldDefaultValue < this.moFieldBase.MinValue) {
                        modErrorHandling.RaiseError((int)MsgCode.errInvalidMinDefDate, "CFieldTime:Validate ");
                        return lbRetCode;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The default is rewritten before validation, so Validate and the base update both see the
        /// form that will be stored.
        /// </summary>
        void dmsHelper.IPersistData.Update(bool pbValidate) {
            dmsHelper.IPersistData loPersistData = this.moFieldBase as dmsHelper.IPersistData;

            if (this.moFieldBase.DefaultValueSet) {
                // Writing the marker again replaces any date assigned through DefaultValue while
                // the option is on.
                if (this.mbUseSystemTimeAsStartTime) {
                    this.moFieldBase.DefaultValue = CFieldTime.USE_SYSTEM_DATE_AS_STARTDATE.ToString();
                } else if (this.ConvertToUTC && !this.mbDefaultValueConvertedToUTC) {
                    // Converts the stored default from the IDB context's session time zone to UTC
                    // once; the flag set next keeps later saves from shifting it again.
                    IDB loDB = moPersistCtx as IDB;
                    this.moFieldBase.DefaultValue = modDateTime.tzLocalToUTC(DateTime.FromOADate(double.Parse(this.moFieldBase.DefaultValue)), loDB.Session.TZ).ToOADate().ToString();
                    this.mbDefaultValueConvertedToUTC = true;
                }
            }

            // If validation is requested and fails, the method returns before the base update, but
            // the default has already been rewritten above.
            if (pbValidate && !((dmsHelper.IPersistData)this).Validate()) return;

            // Validation was either done above or not requested, so the base is called with false.
            loPersistData.Update(false);

            return;
        }

        void dmsHelper.IPersistData.Load(dmsHelper.IArguments poArgument) {
            ((dmsHelper.IPersistData)this.moFieldBase).Load(poArgument);

            // The flags are derived only for attribute metadata loads; any other argument type
            // leaves them as they were.
            if (poArgument is CLoadAttributeMetaData) {
                // A stored -1 marker turns the current-time option on.
                this.mbUseSystemTimeAsStartTime = (moFieldBase.DefaultValue == CFieldTime.USE_SYSTEM_DATE_AS_STARTDATE.ToString());
                // A default loaded while ConvertToUTC is on is treated as already UTC, so saving
                // it again does not convert it a second time.
                this.mbDefaultValueConvertedToUTC = this.ConvertToUTC && this.IsDefaultValueSet;
            }
        }

        /// <summary>
        /// Follows the same steps and order as Update (rewrite the default, optionally validate),
        /// ending with the base insert.
        /// </summary>
        void dmsHelper.IPersistData.Insert(bool pbValidate) {
            dmsHelper.IPersistData loPersistData = this.moFieldBase as dmsHelper.IPersistData;

            if (this.moFieldBase.DefaultValueSet) {
                if (this.mbUseSystemTimeAsStartTime) {
                    this.moFieldBase.DefaultValue = CFieldTime.USE_SYSTEM_DATE_AS_STARTDATE.ToString();
                } else if (this.ConvertToUTC && !this.mbDefaultValueConvertedToUTC) {
                    IDB loDB = moPersistCtx as IDB;
                    this.moFieldBase.DefaultValue = modDateTime.tzLocalToUTC(DateTime.FromOADate(double.Parse(this.moFieldBase.DefaultValue)), loDB.Session.TZ).ToOADate().ToString();
                    this.mbDefaultValueConvertedToUTC = true;
                }
            }

            // A failed validation returns before the base insert, after the default has already
            // been rewritten.
            if (pbValidate && !((dmsHelper.IPersistData)this).Validate()) return;

            loPersistData.Insert(false);

            return;
        }
        #endregion  // Implementations of IPersistData Methods.
    }
}
