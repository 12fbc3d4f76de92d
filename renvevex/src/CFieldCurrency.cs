/*
 * Defines the ftCurrency field type. A CFieldBase holds the shared settings, and this adapter adds
 * a currency symbol, a display format, optional min and max limits and a decimal default. The
 * symbol and format live in their own fields and are marked dirty by their setters. Insert and
 * Update pack them into the base EditMask as symbol|format, escaping any | as %7C, and Load
 * unpacks them again when loading attribute metadata. Before Insert or Update write through the
 * base, Validate runs the base checks, then checks min against max and the default against both
 * limits.
 */
using System;
using dmsHelper;

namespace renvevex {
    /// <summary>  Summary description for CFieldCurrency.  </summary>
    public class CFieldCurrency : IField, dmsHelper.IPersistData, renvevex.IEntity {
        /// <summary>
        /// Stored trimmed, and written into the first part of EditMask.
        /// </summary>
        private string msCurrencySymbol = string.Empty;
        /// <summary>
        /// Stored exactly as given, and written into the second part of EditMask.
        /// </summary>
        private string msDisplayFormat = string.Empty;
        private dmsHelper.IPersistContext moPersistCtx = null;
        /// <summary>
        /// Set to true only by the CurrencySymbol and DisplayFormat setters. While it is true,
        /// Insert and Update rebuild EditMask, and IsDirty reports -1 even when the base is clean.
        /// </summary>
        private bool mbIsDirty = false;

        private string msObjectSpaceID = string.Empty;

        private CFieldBase moFieldBase = null;

        public CFieldCurrency() {
            moFieldBase = new CFieldBase();
            moFieldBase.FieldType = DBFieldTypeEnum.ftCurrency;
            moFieldBase.AutoGenerate = false;
            moFieldBase.HasListData = false;
            moFieldBase.AllowMultipleSelection = false;
            moFieldBase.LastGeneratedValue = string.Empty;
            moFieldBase.StepValue = -1;
        }

        public CFieldGroups FieldGroups {
            get {
                return moFieldBase.FieldGroups;
            }
        }

        public string DisplayFormat {
            get {
                return msDisplayFormat;
            }

            set {
                msDisplayFormat = value;
                mbIsDirty = true;
            }
        }

        public string CurrencySymbol {
            get {
                return msCurrencySymbol;
            }

            set {
                // Surrounding whitespace is dropped, so " $ " is stored as "$". A null value
                // throws NullReferenceException.
                msCurrencySymbol = value.Trim();
                mbIsDirty = true;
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

        public bool IsUnique {
            get {
                return moFieldBase.IsUnique;
            }

            set {
                moFieldBase.IsUnique = value;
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
        /// The limits are doubles held by the base. MaxValueSet and MinValueSet report whether each
        /// limit has been given, and Validate compares only the limits that are set.
        /// </summary>
        public double MaxValue {
            get {
                return moFieldBase.MaxValue;
            }

            set {
                moFieldBase.MaxValue = value;
            }
        }

        public double MinValue {
            get {
                return moFieldBase.MinValue;
            }

            set {
                moFieldBase.MinValue = value;
            }
        }

        public bool MaxValueSet {
            get {
                return moFieldBase.MaxValueSet;
            }
        }

        public bool MinValueSet {
            get {
                return moFieldBase.MinValueSet;
            }
        }

        public decimal DefaultValue {
            get {
                decimal mcDefValue = default(decimal);

                // Returns 0 when no default is set. Otherwise the stored text is parsed with
                // NumberStyles.Currency in the current culture, so under en-US "$1,234.50" gives
                // 1234.50.
                if (moFieldBase.DefaultValueSet) {
                    mcDefValue = decimal.Parse(moFieldBase.DefaultValue, System.Globalization.NumberStyles.Currency);
                }
                return mcDefValue;
            }

            set {
                // Stored with decimal.ToString in the current culture, so 99.95m becomes "99.95"
                // under en-US. Validate later reads this text back with Double.Parse.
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

        public int OID {
            get {
                return moFieldBase.FieldID;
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

        public int DisplayMask {
            get {
                return moFieldBase.DisplayMask;
            }

            set {
                moFieldBase.DisplayMask = value;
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

        public bool IsIndexed {
            get {
                return (moFieldBase.IsIndexed);
            }

            set {
                moFieldBase.IsIndexed = value;
            }
        }

        /// <summary>  Reset the max value, set it to null   </summary>
        public void ResetMaxValue() {
            moFieldBase.ResetMaxValue();
        }

        /// <summary>  Reset the min value, set it to null  </summary>
        public void ResetMinValue() {
            moFieldBase.ResetMinValue();
        }

        /// <summary>  Reset the default value  </summary>
        public void ResetDefaultValue() {
            moFieldBase.ResetDefaultValue();
        }

        /// <summary>
        /// The IField members give a read-only view of the base. Changes go through the public
        /// properties above, and IsVirtual, IsInherited, IsPrimaryKey and IsFulltextSearchEnabled
        /// are reachable only here.
        /// </summary>
        string renvevex.IField.EntityName {
            get {
                return (moFieldBase.EntityIDName);
            }
        }

        int renvevex.IField.EntityID {
            get {
                return (moFieldBase.EntityID);
            }
        }

        CFieldGroups renvevex.IField.FieldGroups {
            get {
                return moFieldBase.FieldGroups;
            }
        }

        string renvevex.IField.Description {
            get {
                return (moFieldBase.Description);
            }
        }

        bool renvevex.IField.IsIndexed {
            get {
                return (moFieldBase.IsIndexed);
            }
        }

        int renvevex.IField.AttributeOf {
            get {
                return moFieldBase.AttributeOf;
            }
        }

        int renvevex.IField.DisplayMask {
            get {
                return moFieldBase.DisplayMask;
            }
        }

        int renvevex.IField.FieldID {
            get {
                return moFieldBase.FieldID;
            }
        }

        string renvevex.IField.FieldName {
            get {
                return moFieldBase.FieldName;
            }
        }

        int renvevex.IField.FieldPosition {
            get {
                return moFieldBase.FieldPosition;
            }
        }

        DBFieldTypeEnum renvevex.IField.FieldType {
            get {
                return (moFieldBase.FieldType);
            }
        }

        bool renvevex.IField.IsFulltextSearchEnabled {
            get {
                return (moFieldBase.IsFulltextSearchEnabled);
            }
        }

        bool renvevex.IField.IsEditable {
            get {
                return (moFieldBase.IsEditable);
            }
        }

        bool renvevex.IField.IsInherited {
            get {
                return (moFieldBase.IsInherited);
            }
        }

        bool renvevex.IField.IsPrimaryKey {
            get {
                return (moFieldBase.IsPrimaryKey);
            }
        }

        bool renvevex.IField.IsPrimaryNameKey {
            get {
                return (moFieldBase.IsPrimaryNameKey);
            }
        }

        bool renvevex.IField.CanModifyData {
            get {
                return (moFieldBase.CanModifyData);
            }
        }

        bool renvevex.IField.CanEnterData {
            get {
                return (moFieldBase.CanEnterData);
            }
        }

        bool renvevex.IField.CanViewData {
            get {
                return (moFieldBase.CanViewData);
            }
        }

        CEntityProxy renvevex.IField.SecurityLabel {
            get {
                return moFieldBase.SecurityLabel;
            }
        }
        bool renvevex.IField.IsRecommended {
            get {
                return (moFieldBase.IsRecommended);
            }
        }

        bool renvevex.IField.IsRequired {
            get {
                return (moFieldBase.IsRequired);
            }
        }

        bool renvevex.IField.IsCustomField {
            get {
                return (moFieldBase.IsCustomField);
            }
        }

        bool renvevex.IField.IsUnique {
            get {
                return (moFieldBase.IsUnique);
            }
        }

        bool renvevex.IField.IsSearchable {
            get {
                return (moFieldBase.IsSearchable);
            }
        }

        bool renvevex.IField.IsVirtual {
            get {
                return (moFieldBase.IsVirtual);
            }
        }
        PublishStateEnum renvevex.IField.PublishState {
            get {
                return (moFieldBase.PublishState);
            }
        }

        string renvevex.IField.SchemaName {
            get {
                return (moFieldBase.SchemaName);
            }
        }

        CFieldGroup renvevex.IField.AddToFieldGroup(string psGroupName) {
            return (moFieldBase.AddToFieldGroup(psGroupName, this));
        }

        bool renvevex.IField.RemoveFromFieldGroup(string psGroupName) {
            return (moFieldBase.RemoveFromGroup(psGroupName, this));
        }

        /// <summary>
        /// Through IEntity the ID is FieldID, while IField.EntityID returns the base's EntityID, so
        /// the two interfaces can differ.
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

        string dmsHelper.IPersistData.ID {
            get {
                return (moFieldBase.FieldID.ToString());
            }
        }

        /// <summary>
        /// Follows the base's convention of -1 for dirty and 0 for clean. It returns -1 when the
        /// base reports -1 or a symbol or format setter has run, and 0 otherwise.
        /// </summary>
        int dmsHelper.IPersistData.IsDirty {
            get {
                if ((((dmsHelper.IPersistData) moFieldBase).IsDirty == -1) || (mbIsDirty)) {
                    return (-1);
                } else {
                    return (0);
                }
            }
        }
        dmsHelper.IPersistContext dmsHelper.IPersistData.PersistContext {
            get {
                return moPersistCtx;
            }

            set {
                // The base gets the same context that this adapter stores.
                moPersistCtx = value;
                ((dmsHelper.IPersistData) moFieldBase).PersistContext = moPersistCtx;
            }
        }

        dmsHelper.ObjectStatus dmsHelper.IPersistData.Status {
            get {
                return (((dmsHelper.IPersistData) moFieldBase).Status);
            }
        }

        /// <summary>
        /// Only the base record is deleted. The symbol and format live inside the base EditMask, so
        /// nothing separate needs removing.
        /// </summary>
        void dmsHelper.IPersistData.Delete() {
            ((dmsHelper.IPersistData) moFieldBase).Delete();
        }

        void dmsHelper.IPersistData.Insert(bool pbValidate) {
            string lCurMask = string.Empty;
            string lNewCurSymbol = string.Empty;
            dmsHelper.IPersistData lFieldBase = null;

            // EditMask is rebuilt only when the symbol or format changed, so an unchanged field
            // keeps the mask it was loaded with. With symbol "$" and format "#,##0.00" the mask is
            // "$|#,##0.00". A symbol "A|B" is written as "A%7CB", so the single | still separates
            // the two parts.
            if (mbIsDirty) {
                lNewCurSymbol = msCurrencySymbol.Replace("|", "%7C");
                lCurMask = msDisplayFormat.Replace("|", "%7C");
                moFieldBase.EditMask = lNewCurSymbol + "|" + lCurMask;
            }

            lFieldBase = moFieldBase;
            // This check runs after the mask is built, so EditMask already holds the new text
            // whether or not the check passes. On failure the method returns without inserting.
            if (pbValidate && !((dmsHelper.IPersistData) this).Validate()) {
                lFieldBase = null;
                return;
            }

            // The base is passed false because any validation that was requested has already run
            // above. The dirty state is reset only after a successful insert.
            lFieldBase.Insert(false);
            ((dmsHelper.IPersistData) this).ResetDirty();
        }

        void dmsHelper.IPersistData.Load(dmsHelper.IArguments poArgument) {
            string[] lsCurSymbMaskArray = null;
            int liLBound = 0;
            int liUBound = 0;

            ((dmsHelper.IPersistData) moFieldBase).Load(poArgument);

            // Only CLoadAttributeMetaData arguments unpack the mask. Other argument types load the
            // base and leave the symbol and format as they were.
            if (poArgument is CLoadAttributeMetaData) {
                // Splitting "$|#,##0.00" gives "$" and "#,##0.00". The result array always starts
                // at index 0.
                lsCurSymbMaskArray = moFieldBase.EditMask.Split('|');
                liLBound = lsCurSymbMaskArray.GetLowerBound(0);
                liUBound = lsCurSymbMaskArray.GetUpperBound(0);

                // With two or more parts, the symbol comes from the first and the format from the
                // second, and any further parts are ignored.
                if (liLBound < liUBound) {
                    // Backslashes are removed from the symbol before %7C is turned back into |, so
                    // a stored "\$" loads as "$".
                    msCurrencySymbol = lsCurSymbMaskArray[0].Replace("\\", "");
                    msCurrencySymbol = msCurrencySymbol.Replace("%7C", "|");
                    msDisplayFormat = lsCurSymbMaskArray[1].Replace("%7C", "|");
                } else if (liLBound == liUBound) {
                    msCurrencySymbol = lsCurSymbMaskArray[0].Replace("\\", "");
                    msCurrencySymbol = msCurrencySymbol.Replace("%7C", "|");
                    msDisplayFormat = string.Empty;
                } else {
                    msCurrencySymbol = string.Empty;
                    msDisplayFormat = string.Empty;
                }
                ((dmsHelper.IPersistData) this).ResetDirty();
            }
        }

        void dmsHelper.IPersistData.ResetDirty() {
            ((dmsHelper.IPersistData) moFieldBase).ResetDirty();
            mbIsDirty = false;
        }

        void dmsHelper.IPersistData.Update(bool pbValidate) {
            string lCurMask = string.Empty;
            string lNewCurSymbol = string.Empty;
            dmsHelper.IPersistData lFieldBase = null;

            // Uses the same packing as Insert: symbol|format with each | escaped as %7C, rebuilt
            // only if a setter ran since the last load.
            if (mbIsDirty) {
                lNewCurSymbol = msCurrencySymbol.Replace("|", "%7C");
                lCurMask = msDisplayFormat.Replace("|", "%7C");
                moFieldBase.EditMask = lNewCurSymbol + "|" + lCurMask;
            }

            lFieldBase = moFieldBase;
            // The mask is already rebuilt when this check runs. A failed check returns before the
            // base update, and the dirty state is not reset.
            if (pbValidate && !((dmsHelper.IPersistData) this).Validate()) {
                lFieldBase = null;
                return;
            }

            lFieldBase.Update(false);
            ((dmsHelper.IPersistData) this).ResetDirty();
        }

        bool dmsHelper.IPersistData.Validate() {
            bool lbIsValid = false;

            // The base rules come first. If they fail, the currency checks are skipped and false
            // is returned.
            lbIsValid = ((dmsHelper.IPersistData) moFieldBase).Validate();
            if (!lbIsValid) {
                return (lbIsValid);
            }

            // Both limits must be set for this check to apply; for example, min 10 with max 5
            // raises error 8214. If RaiseError returns, the method returns false.
            if (moFieldBase.MaxValueSet && moFieldBase.MinValueSet && moFieldBase.MaxValue < moFieldBase.MinValue) {
                modErrorHandling.RaiseError(8214, "CFieldCurrency:IPersistData_Validate ", moFieldBase.FieldName);
                return (lbIsValid);
            }

            // The default text is parsed with Double.Parse using default number styles in the
            // current culture. For a default of "150", a max of 100 raises 8215 and a min of 200
            // raises 8216.
            if (moFieldBase.DefaultValueSet) {
                if (moFieldBase.MaxValueSet && Double.Parse(moFieldBase.DefaultValue) > moFieldBase.MaxValue) {
                    modErrorHandling.RaiseError(8215, "CFieldCurrency:IPersistData_Validate ", moFieldBase.FieldName);
                    return (lbIsValid);
                }

                if ((moFieldBase.MinValueSet)) {
                    if (Double.Parse(moFieldBase.DefaultValue) < moFieldBase.MinValue) {
                        modErrorHandling.RaiseError(8216, "CFieldCurrency:IPersistData_Validate ", moFieldBase.FieldName);
                        return (lbIsValid);
                    }
                }
            }
            // Reached only when the base passes and every limit and default that is set agrees.
            return (true);
        }
    }
}
