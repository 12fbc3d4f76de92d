/*
 * Holds one date-time field value together with a null flag, a dirty flag and a change log. A cell
 * is set up by Deserialize. CLoadAttributeInitArgs binds it to entity metadata and an edit
 * monitor, CLoadViewColumnArgs binds it to a view column with no monitor, and CLoadAttributeArgs
 * loads raw values without logging or marking changes. Assignments through Value or IsNullValue
 * log the old and new values, set the dirty flag and, when monitoring is on, mark the monitor
 * dirty. Reset clears both flags and reapplies the stored default.
 */
using System;
using dmsHelper;
namespace renvevex {

	public class CDateTimeValue:IFieldValue, ISerializable, IObjectContext {


		private enum FieldValueEditFlag:int {
			efNoChange = 0,
			efIsDirty = 1,
		}
		
		private FieldValueEditFlag meEditFlag;
		
		/// <summary>
		/// The OLE Automation base date stands for an empty value, here and wherever the value is
		/// cleared.
		/// </summary>
		private System.DateTime mdtValue = System.DateTime.FromOADate(0d);
		
		private CEditMonitor moEditMonitor;
		
		private bool mbMonitorEdit;
		
		private CFieldValueBase moFieldValueBase;
		
		private bool mbIsNullValue;

		bool mbConvertToUTC;

		public CDateTimeValue() {
			moFieldValueBase = new CFieldValueBase();
			moEditMonitor = new CEditMonitor();
			moFieldValueBase.FieldType = DBFieldTypeEnum.ftDateTime;
			moFieldValueBase.FieldValueType = FieldValueTypeEnum.vtDateTime;
			mbIsNullValue = true;
		}


		public System.DateTime Value {
			get {
				// A null value reads as the same base date as a real one, so callers must check
				// IsNullValue to tell them apart.
				System.DateTime retVal = System.DateTime.FromOADate(0d);
				if (mbIsNullValue) {
					retVal = System.DateTime.FromOADate(0d);
				}
				else {
					retVal = mdtValue;
				}
				return retVal;
			}
			set {
				// The change is logged before the assignment so the old value is still available.
				// moEditMonitor must be non-null here, which is not the case for cells bound
				// through CLoadViewColumnArgs.
				moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, mdtValue, value);
				mdtValue = value;
				meEditFlag = (FieldValueEditFlag) (( (int) meEditFlag | (int) FieldValueEditFlag.efIsDirty));
				if (mbMonitorEdit) {
					// If this is a CEntity variable, it will gey marked as dirty, 
					// otherwise nothing will happen.
					moEditMonitor.SetDirtyFlag();
				}
				mbIsNullValue = false;
			}
		}

		public bool IsValueSet {
			get {
				// True after any assignment through Value, setting IsNullValue to true, or
				// applying a default. Values loaded through CLoadAttributeArgs leave it false.
				return (meEditFlag & FieldValueEditFlag.efIsDirty) == FieldValueEditFlag.efIsDirty;
			}
		}


		public bool IsNullValue {
			get {
				return mbIsNullValue;
			}
			set {
				// Setting false only clears the flag: nothing is logged, and the stored value
				// stays whatever it was, the base date after any earlier clear.
				mbIsNullValue = value;
				if (mbIsNullValue) {
					moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, mdtValue, System.DateTime.FromOADate(0d));
					mdtValue = System.DateTime.FromOADate(0d);
					meEditFlag = (FieldValueEditFlag) (( (int) meEditFlag | (int) FieldValueEditFlag.efIsDirty));
					if (mbMonitorEdit) {
						// If this is a CEntity variable, it will gey marked as dirty, 
						// otherwise nothing will happen.
						moEditMonitor.SetDirtyFlag();
					}
				}
			}
		}


		int IFieldValue.FieldID {
			get {
				return moFieldValueBase.FieldID;
			}
		}


		string IFieldValue.FieldName {
			get {
				return moFieldValueBase.FieldName;
			}
		}


		DBFieldTypeEnum IFieldValue.FieldType {
			get {
				return moFieldValueBase.FieldType;
			}
		}


		FieldValueTypeEnum IFieldValue.FieldValueType {
			get {
				return moFieldValueBase.FieldValueType;
			}
		}


		bool IFieldValue.IsNullValue {
			get {
				return mbIsNullValue;
			}
		}


		bool IFieldValue.IsValueSet {
			get {
				return IsValueSet;
			}
		}


		string IFieldValue.SchemaName {
			get {
				return moFieldValueBase.SchemaName;
			}
		}


		string IFieldValue.ToString {
			get {
				string retVal = string.Empty;
				if (!mbIsNullValue) {
					// Formats with the current culture's default date-time pattern.
					retVal = mdtValue.ToString();
				}
				else {
					retVal = string.Empty;
				}
				return retVal;
			}
		}

		void IObjectContext.Reset() {
			meEditFlag = FieldValueEditFlag.efNoChange;
			mbIsNullValue = true;
			if (moFieldValueBase.IsDefaultValueSet) {
				// The marker "0" stands for the system-date default and is written by Deserialize.
				// Any other text is a date written with DateTime.ToString and parsed back here, so
				// both steps need the same culture.
				if (moFieldValueBase.DefaultValue == "0") {
					this.Value = modDateTime.UTCNow();
				}
				else {
					this.Value = System.DateTime.Parse(moFieldValueBase.DefaultValue);
				}
			}
		}
		string ISerializable.Serialize() {
			return string.Empty;
		}

		void ISerializable.Deserialize(IArguments poArgument) {
			if (poArgument is CLoadAttributeInitArgs) {
				var oArg = (CLoadAttributeInitArgs)poArgument;
				IField moMetaData = oArg.AttributeMetadata;
				moFieldValueBase.FieldID = moMetaData.FieldID;
				moFieldValueBase.FieldName = moMetaData.FieldName;
				moFieldValueBase.SchemaName = moMetaData.SchemaName;
				// The metadata must be a CFieldDateTime, or this cast throws.
				var oField = (CFieldDateTime)oArg.AttributeMetadata;
					mbConvertToUTC = oField.ConvertToUTC;
				if (oField.IsDefaultValueSet) {
					// On a first init mbMonitorEdit is still false and the constructor's monitor
					// is still in place. The default is therefore logged only in that local
					// monitor and marks nothing dirty, though IsValueSet becomes true.
					this.Value = oField.DefaultValue;
					if (oField.SetSystemDateAsDefault) {
						moFieldValueBase.DefaultValue = "0";
					}
					else if (oField.IsDefaultValueSet){
						moFieldValueBase.DefaultValue = oField.DefaultValue.ToString();
					}
				}
				mbMonitorEdit = true;
				moEditMonitor = oArg.EditMonitor;
			}
			else if (poArgument is CLoadViewColumnArgs) {
				moFieldValueBase.FieldID = ((CLoadViewColumnArgs)poArgument).Column.Position;
				moFieldValueBase.FieldName = ((CLoadViewColumnArgs)poArgument).Column.Alias;
				// SchemaName becomes the ColumnID, which is the name CDataRow uses to read this
				// cell from the DataRow.
				moFieldValueBase.SchemaName = ((CLoadViewColumnArgs)poArgument).Column.ColumnID;
				mbMonitorEdit = false;
				moEditMonitor = new CEditMonitor();
			}
			else if (poArgument is CLoadAttributeArgs) {
				CLoadAttributeArgs oArg = (CLoadAttributeArgs)poArgument;
				if (oArg.Value == null) {
					mdtValue = System.DateTime.FromOADate(0d);
					mbIsNullValue = true;
				}
				else {
					// Convert.ToDateTime passes a DateTime through and parses a string with the
					// current culture. No change is logged and the dirty flag is untouched.
					mdtValue = System.Convert.ToDateTime(oArg.Value);
					mbIsNullValue = false;
				}
			}
		}
}
}
