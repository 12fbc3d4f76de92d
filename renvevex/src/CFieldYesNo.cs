/*
 * Defines a yes/no field definition that wraps a CFieldBase, which holds all stored metadata, and
 * forwards almost every property, interface member and persistence call to it. Its own state is
 * only the two display labels for true and false. These are kept in step with the base's
 * BooleanBitMask string in the form "Yes;No": the constructor seeds them, SetBitMask edits them,
 * and Load reads them back from the stored mask. The default value is stored on the base as an
 * integer string, "-1" for true and "0" for false, and parsed back on read. The persistence
 * context set through IPersistData is passed down to the base, so inserts, updates, deletes and
 * loads run against it.
 */
using System;

using dmsHelper;


using Newtonsoft.Json;

namespace renvevex
{
	public class CFieldYesNo : IField, IPersistData, IEntity {
		/// <summary>
		/// Owns all persisted metadata; every delegated member reads or writes through it, so the
		/// field's state lives there rather than in this class.
		/// </summary>
		private CFieldBase moFieldBase;

		// field value keys
		private const int YES_INDEX = 0;
		private const int NO_INDEX = 1;

		private const string DEFAULT_YES_BIT_MASK = "Yes";
		private const string DEFAULT_NO_BIT_MASK = "No";

		private IPersistContext moPersistCtx;
		private string msObjectSpaceID= String.Empty;

		/// <summary>
		/// Current labels for true and false. Every change must be copied into
		/// moFieldBase.BooleanBitMask, because that combined string is what gets persisted.
		/// </summary>
		private string msYesBitMask = String.Empty;
		private string msNoBitMask = String.Empty;

		public CFieldYesNo() {
			moFieldBase = new CFieldBase();
			moFieldBase.FieldType = DBFieldTypeEnum.ftYesNo;
			moFieldBase.HasListData = false;
			moFieldBase.AllowMultipleSelection = false;
			moFieldBase.AutoGenerate = false;
			moFieldBase.LastGeneratedValue = String.Empty;
			moFieldBase.StepValue = -1;
			moFieldBase.IsIndexed = false;
			// Defaults start as false, stored as "0" in the integer form that the DefaultValue
			// getter can parse.
			this.moFieldBase.DefaultValue = 0.ToString();

			msYesBitMask = DEFAULT_YES_BIT_MASK;
			msNoBitMask = DEFAULT_NO_BIT_MASK;
			// The combined mask is the true label, a semicolon, then the false label, so a fresh
			// field stores "Yes;No"; Load splits on the same separator.
			moFieldBase.BooleanBitMask = msYesBitMask+";"+msNoBitMask;	
		}

		public int OID {
			get {
				return this.moFieldBase.FieldID;
			}
		}

		/// <summary>
		/// Accepts either a boolean string or an integer string. "True" parses directly, while "-1"
		/// fails Boolean.TryParse and goes through int.Parse, where any non-zero integer converts
		/// to true. With no default set on the base the result is false.
		/// </summary>
		public bool DefaultValue {
			get {
				bool isDefaultTrue = false;

				if (this.moFieldBase.DefaultValueSet) {
					string sDefValue = this.moFieldBase.DefaultValue;

					bool defValue;
					bool isTryParseSuccess = Boolean.TryParse(sDefValue, out defValue);
					if (!isTryParseSuccess) {
						isDefaultTrue = Convert.ToBoolean(int.Parse(sDefValue));
					}
					else {
						isDefaultTrue = defValue;
					}
				}
				else {
					isDefaultTrue = false;
				}

				return isDefaultTrue;
			}
			set {
				// True is stored as "-1" and false as "0"; the getter reads "-1" back as true
				// because Convert.ToBoolean treats any non-zero integer as true.
				this.moFieldBase.DefaultValue = (value?-1:0).ToString();
			}
		}

		public string GetBitMask(bool pbBitValue) {
			return (pbBitValue == false) ? msNoBitMask : msYesBitMask;
		}

		/// <summary>
		/// Replaces the label for one side only when the trimmed text is non-empty and contains
		/// none of / " . * : &lt; &gt; | ;, then rebuilds the combined mask. Banning the semicolon
		/// keeps the stored string splittable into two labels. Blank or rejected input leaves both
		/// labels unchanged, and the combined mask is returned either way. For example,
		/// SetBitMask(false, " Nein ") stores "Yes;Nein", while SetBitMask(true, "A;B") changes
		/// nothing.
		/// </summary>
		public string SetBitMask(bool pbBitValue, string psBitMask) {
			psBitMask = psBitMask.Trim();

			if (psBitMask.Length != 0)
			{
				if	(!System.Text.RegularExpressions.Regex.IsMatch(psBitMask, @".*[\/"".*:.<>|;].*"))
				{
					if (pbBitValue == true)
					{
						msYesBitMask = psBitMask.Trim();
					}
					else
					{
						msNoBitMask = psBitMask.Trim();
					}
					this.moFieldBase.BooleanBitMask = msYesBitMask+";"+msNoBitMask;
				}
			}

			return (this.moFieldBase.BooleanBitMask);
		}

		/// <summary>
		/// Puts the default back to false ("0"), the same value the constructor sets.
		/// </summary>
		public void ResetDefaultValue()
		{
			moFieldBase.DefaultValue = 0.ToString();
		}

		public CFieldGroups FieldGroups {
			get {
				return this.moFieldBase.FieldGroups;
			}
		}

		public int EntityID {
			get {
				return this.moFieldBase.EntityID;
			}
		}

		public string Description {
			get {
				return this.moFieldBase.Description;
			}
			set {
				this.moFieldBase.Description = value;
			}
		}

		public bool IsEditable {
			get {
				return this.moFieldBase.IsEditable;
			}
		}

		public bool CanModifyData {
			get {
				return this.moFieldBase.CanModifyData;
			}
		}

		public bool CanEnterData {
			get {
				return this.moFieldBase.CanEnterData;
			}
		}

		public bool CanViewData {
			get {
				return this.moFieldBase.CanViewData;
			}
		}

		public CEntityProxy SecurityLabel {
			get {
				return this.moFieldBase.SecurityLabel;
			}
		}

		public int DisplayMask {
			get {
				return this.moFieldBase.DisplayMask;
			}
		}

		public int AttributeOf {
			get {
				return this.moFieldBase.AttributeOf;
			}
		}

		public PublishStateEnum PublishState {
			get {
				return this.moFieldBase.PublishState;
			}
		}

		public string FieldName {
			get {
				return this.moFieldBase.FieldName;
			}
			set {
				this.moFieldBase.FieldName = value;
			}
		}

		public bool IsRecommended {
			get {
				return this.moFieldBase.IsRecommended;
			}
			set {
				this.moFieldBase.IsRecommended = value;
			}
		}

		public bool IsSearchable {
			get {
				return this.moFieldBase.IsSearchable;
			}
			set {
				this.moFieldBase.IsSearchable = value;
			}
		}

		public int FieldPosition {
			get {
				return this.moFieldBase.FieldPosition;
			}
			set {
				this.moFieldBase.FieldPosition = value;
			}
		}

		public bool IsCustomField {
			get {
				return this.moFieldBase.IsCustomField;
			}
		}

		public DBFieldTypeEnum FieldType {
			get {
				return this.moFieldBase.FieldType;
			}
		}

		/// <summary>
		/// String form of FieldID, the same value IPersistData.ID returns.
		/// </summary>
		public string ID {
			get {
				return this.moFieldBase.FieldID.ToString();
			}
		}

		/// <summary>
		/// Dirty state comes entirely from the base; this class keeps no change flag of its own,
		/// not even for label edits.
		/// </summary>
		public int IsDirty {
			get {
				return ((IPersistData)moFieldBase).IsDirty;
			}
		}

		public bool IsDefaultValueSet {
			get {
				return this.moFieldBase.DefaultValueSet;
			}
		}

		public string SchemaName {
			get {
				return this.moFieldBase.SchemaName;
			}
		}

		//
		// Explicit IField implementation
		//
		CFieldGroups IField.FieldGroups {
			// The explicit interface members are read-only views over the same base values as the
			// public properties, so both paths always agree.
			get {
				return this.moFieldBase.FieldGroups;
			}
		}
		string IField.Description {
			get {
				return this.moFieldBase.Description;
			}
		}
		bool IField.CanModifyData {
			get {
				return this.moFieldBase.CanModifyData;
			}
		}
		bool IField.CanEnterData {
			get {
				return this.moFieldBase.CanEnterData;
			}
		}
		bool IField.CanViewData {
			get {
				return this.moFieldBase.CanViewData;
			}
		}
		CEntityProxy IField.SecurityLabel {
			get {
				return this.moFieldBase.SecurityLabel;
			}
		}
		int IField.AttributeOf {
			get {
				return this.moFieldBase.AttributeOf;
			}
		}
		bool IField.IsSearchable {
			get {
				return this.moFieldBase.IsSearchable;
			}
		}
		bool IField.IsEditable {
			get {
				return this.moFieldBase.IsEditable;
			}
		}
		bool IField.IsRecommended {
			get {
				return this.moFieldBase.IsRecommended;
			}
		}
		bool IField.IsFulltextSearchEnabled {
			get {
				return this.moFieldBase.IsFulltextSearchEnabled;
			}
		}
		bool IField.IsInherited {
			get {
				return this.moFieldBase.IsInherited;
			}
		}
		bool IField.IsIndexed {
			get {
				return this.moFieldBase.IsIndexed;
			}
		}
		bool IField.IsPrimaryKey {
			get {
				return this.moFieldBase.IsPrimaryKey;
			}
		}
		bool IField.IsPrimaryNameKey {
			get {
				return this.moFieldBase.IsPrimaryNameKey;
			}
		}
		bool IField.IsRequired {
			get {
				return this.moFieldBase.IsRequired;
			}
		}
		bool IField.IsCustomField {
			get {
				return this.moFieldBase.IsCustomField;
			}
		}
		bool IField.IsUnique {
			get {
				return this.moFieldBase.IsUnique;
			}
		}
		bool IField.IsVirtual {
			get {
				return this.moFieldBase.IsVirtual;
			}
		}
		string IField.FieldName {
			get {
				return this.moFieldBase.FieldName;
			}
		}
		string IField.SchemaName {
			get {
				return this.moFieldBase.SchemaName;
			}
		}
		int IField.EntityID {
			get {
				return this.moFieldBase.EntityID;
			}
		}
		int IField.DisplayMask {
			get {
				return this.moFieldBase.DisplayMask;
			}
		}
		int IField.FieldID {
			get {
				return this.moFieldBase.FieldID;
			}
		}
		int IField.FieldPosition {
			get {
				return this.moFieldBase.FieldPosition;
			}
		}

		DBFieldTypeEnum IField.FieldType {
			get {
				return this.moFieldBase.FieldType;
			}
		}

		PublishStateEnum IField.PublishState {
			get {
				return this.moFieldBase.PublishState;
			}
		}

		/// <summary>
		/// Reads the base's EntityIDName, whereas IEntity.EntityIDName below returns the base's
		/// FieldName.
		/// </summary>
		string IField.EntityName {
			get {
				return this.moFieldBase.EntityIDName;
			}
		}

		/// <summary>
		/// The field passes itself, so the base receives this instance as the member being added or
		/// removed.
		/// </summary>
		CFieldGroup IField.AddToFieldGroup(string psGroupName) {	
			return this.moFieldBase.AddToFieldGroup(psGroupName, this);
		}

		bool IField.RemoveFromFieldGroup(string psGroupName) {	
			return this.moFieldBase.RemoveFromGroup(psGroupName, this);
		}


		//
		// Explicit IEntity implementation.
		//
		string IEntity.EntityIDName {
			get {
				return this.moFieldBase.FieldName;
			}
		}
		/// <summary>
		/// Fixed entity type code; CListOptions.SetOption binds new options to an entity proxy with
		/// the same code.
		/// </summary>
		int IEntity.EntityTypeCode {
            get {
				return 28;
			}
		}

		string IEntity.EntityTypeName {
			get {
				return String.Empty;
			}
		}
		int IEntity.MajorVersion {
			get {
				return 0;
			}
		}
		int IEntity.MinorVersion {
			get {
				return 0;
			}
		}

	
		//
		// IPersistData implementation
		//

		string IPersistData.ID { 
			get { return this.moFieldBase.FieldID.ToString(); }
		}

		int IPersistData.IsDirty { 
			get { return ((IPersistData) this.moFieldBase).IsDirty; } 
		}

		/// <summary>
		/// The context is forwarded to the base as well, because Insert, Update, Delete, Load and
		/// Validate all run on the base and would otherwise use whatever context it held before.
		/// </summary>
		dmsHelper.IPersistContext dmsHelper.IPersistData.PersistContext {
			get {
				return this.moPersistCtx;
			}
			set {
				this.moPersistCtx = value;
				((IPersistData) this.moFieldBase).PersistContext = this.moPersistCtx;
			}
		}

		dmsHelper.ObjectStatus IPersistData.Status { 
			get {
				return ((IPersistData) this.moFieldBase).Status;
			}
		}

		void IPersistData.Delete() {
			((IPersistData) this.moFieldBase).Delete();		
		}

		/// <summary>
		/// Validation runs once here through this class's Validate. On failure the insert is
		/// skipped without an exception; on success the base is told not to validate again.
		/// </summary>
		void IPersistData.Insert(bool pbValidate) {
			IPersistData loField = this.moFieldBase;

			if	(pbValidate)
				if	(!((IPersistData) this).Validate())
					return;

			loField.Insert(false);
		}

		/// <summary>
		/// The base loads first, so its BooleanBitMask holds the stored value before it is split.
		/// Only metadata loads refresh the labels, and a mask without a semicolon keeps the current
		/// ones. For example, a stored "On;Off" sets the labels to "On" and "Off".
		/// </summary>
		void IPersistData.Load(IArguments poArgument) {
			((IPersistData) this.moFieldBase).Load(poArgument);

			// get bit masks
			if (poArgument is CLoadAttributeMetaData) {
				string[] sArray = moFieldBase.BooleanBitMask.Split(';');
				if (sArray.Length > 1)
				{
					msYesBitMask = sArray[0];
					msNoBitMask = sArray[1];
				}
			}
		}

		void IPersistData.ResetDirty() {
			((IPersistData) this.moFieldBase).ResetDirty();
		}

		/// <summary>
		/// Same single validation pass as Insert: an invalid field is silently not updated.
		/// </summary>
		void IPersistData.Update(bool pbValidate) {
			IPersistData loField = this.moFieldBase;

			if	(pbValidate)
				if	(!((IPersistData) this).Validate())
					return;

			loField.Update(false);
		}

		bool IPersistData.Validate() {
			return ((IPersistData) this.moFieldBase).Validate();
		}
	}
}
