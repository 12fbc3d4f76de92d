/*
 * Holds one double field value together with a null flag, a dirty flag and a display precision.
 * Deserialize sets it up from one of three argument kinds. Attribute metadata sets identity,
 * precision, default and the shared edit monitor; a view column sets identity only; a raw stored
 * value is loaded without marking anything as changed. Assignments through Value or IsNullValue
 * record the old and new number in the monitor's change log and set the dirty flag, but they
 * notify the monitor only after attribute metadata has switched monitoring on.
 */
using System;
using dmsHelper;
using Newtonsoft.Json;

namespace renvevex
{
	public class CDoubleValue : IFieldValue, dmsHelper.ISerializable, IObjectContext
	{
		[Flags]
		private enum FieldValueEditFlag {
			efNoChange = 0,
			efIsDirty = 1
		}

		private FieldValueEditFlag meEditFlag;
		private CEditMonitor moEditMonitor;
		private bool mbMonitorEdit;

		private CFieldValueBase moFieldValueBase;

		private double mdValue;
		/// <summary>
		/// True until a value is assigned or loaded; while it is set, Value reads as 0 and the
		/// string form is empty.
		/// </summary>
		private bool mbIsNullValue;

		// field option
		private int mlPrecisionValue;

		public CDoubleValue() {
			this.moFieldValueBase = new CFieldValueBase();
			this.moEditMonitor = new CEditMonitor();
			this.moFieldValueBase.FieldType = DBFieldTypeEnum.ftDouble;
			this.moFieldValueBase.FieldValueType = FieldValueTypeEnum.vtDouble;
			this.mbIsNullValue = true;
		}

		public double Value {
			get {
				if (!mbIsNullValue) {
					return mdValue;
				}

				return 0;
			}
			// The change is logged before the field is overwritten, so the log receives the
			// previous number as the old value.
			set {
				// value has changed
				this.moEditMonitor.ChangeLog.LogChange(this.moFieldValueBase.SchemaName, this.moFieldValueBase.FieldType, this.mdValue, value);
				mdValue = value;

				meEditFlag |= FieldValueEditFlag.efIsDirty;

				if(this.mbMonitorEdit)
					this.moEditMonitor.SetDirtyFlag();

				this.mbIsNullValue = false;
			}
		}

		/// <summary>
		/// Reports whether a value has been assigned or cleared since the last Reset, not whether
		/// the value is non-null.
		/// </summary>
		public bool IsValueSet {
			get {
				return (this.meEditFlag & FieldValueEditFlag.efIsDirty) == FieldValueEditFlag.efIsDirty;
			}
		}

		public bool IsNullValue {
			get {
				return this.mbIsNullValue;
			}
			// Setting true logs a change to 0, zeroes the number and marks the value dirty.
			// Setting false only clears the flag, keeping the current number and dirty state.
			set {
				this.mbIsNullValue = value;

				if (this.mbIsNullValue) {
					// value has changed
					this.moEditMonitor.ChangeLog.LogChange(this.moFieldValueBase.SchemaName, this.moFieldValueBase.FieldType, this.mdValue, 0);
					mdValue = 0;
					this.meEditFlag |= FieldValueEditFlag.efIsDirty;

					if(this.mbMonitorEdit)
						this.moEditMonitor.SetDirtyFlag();
				}
			}
		}

		///
		/// *explicit* interface implementations.
		///

		int IFieldValue.FieldID {
			get { return this.moFieldValueBase.FieldID; }
		}
		string IFieldValue.FieldName {
			get { return this.moFieldValueBase.FieldName; }
		}		
		DBFieldTypeEnum IFieldValue.FieldType {
			get { return this.moFieldValueBase.FieldType; }
		}

		FieldValueTypeEnum IFieldValue.FieldValueType {
			get { return this.moFieldValueBase.FieldValueType; }
		}

		bool IFieldValue.IsNullValue {
			get {
				return mbIsNullValue;
            }
		}

		bool IFieldValue.IsValueSet {
			get { return this.IsValueSet; }
		}

		string IFieldValue.SchemaName {
			get { return this.moFieldValueBase.SchemaName; }
		}

		/// <summary>
		/// Uses the current culture: precision 2 turns 3.14159 into "3.14", while precision 0 or -1
		/// prints the full value.
		/// </summary>
		string IFieldValue.ToString {
			get {
				string sValue = String.Empty;

				if (!this.mbIsNullValue) {
					// -1 means we didn't want to round or format the result
					if(this.mlPrecisionValue == -1 || this.mlPrecisionValue == 0) {
						sValue = mdValue.ToString();
                    }
					else {
						sValue = mdValue.ToString("F" + ((short) this.mlPrecisionValue).ToString());
                    }
                }

                return sValue ;
            }
		}

		/// <summary>
		/// After clearing, a stored default is applied through the Value setter, so it is logged
		/// and marked dirty again and IsValueSet reads true. The default string is the one
		/// Deserialize wrote from the field's DefaultValue.
		/// </summary>
		void IObjectContext.Reset()
		{
			meEditFlag = FieldValueEditFlag.efNoChange;

			this.mbIsNullValue = true;

			// then set the default value
			if (this.moFieldValueBase.IsDefaultValueSet)
				this.Value = Double.Parse(this.moFieldValueBase.DefaultValue);
		}

		/// <summary>
		/// Always returns an empty string; this value has no serialized form of its own.
		/// </summary>
		string dmsHelper.ISerializable.Serialize() {
			return String.Empty;
		}

		void dmsHelper.ISerializable.Deserialize(IArguments poArgument) {
			if (poArgument is CLoadAttributeInitArgs) {
				CLoadAttributeInitArgs loArg = (CLoadAttributeInitArgs) poArgument;

				// get attribute metadata info
				IField loFieldMetaData = loArg.AttributeMetadata;
				this.moFieldValueBase.FieldID = loFieldMetaData.FieldID;
				this.moFieldValueBase.FieldName = loFieldMetaData.FieldName;
				this.moFieldValueBase.SchemaName = loFieldMetaData.SchemaName;

				// The metadata must be a CFieldDouble; the cast throws an InvalidCastException for
				// any other field type.
				CFieldDouble loField = (CFieldDouble) loArg.AttributeMetadata;

				// When the user entered 0 (zero) to the precision field the
				// valueof this.mlPrecisionValue is zero. TO allow the display of the 
				// full decimal value of a number. Therefore, we arbitrarily assigned 
				// "-1" to mlprecisionvalue whenever precision is 0 (zero).
				if (loField.PrecisionValue == 0)
					this.mlPrecisionValue = -1;
				else
					this.mlPrecisionValue = loField.PrecisionValue;


				// The default is applied before mbMonitorEdit is set and before the shared monitor
				// replaces the private one, so it is logged on the private monitor and does not
				// mark the shared one dirty.
				if	(loField.IsDefaultValueSet)
				{
					this.Value = loField.DefaultValue;
					this.moFieldValueBase.DefaultValue = loField.DefaultValue.ToString();
				}

				// allow the field value save itself
				this.mbMonitorEdit = true;
				this.moEditMonitor = loArg.EditMonitor;

			}
			else if (poArgument is CLoadViewColumnArgs){
				// View columns only supply identity and position; monitoring is switched off
				// because these values are not saved back.
				CColumn loViewColumn = ((CLoadViewColumnArgs) poArgument).Column;
				this.moFieldValueBase.FieldID = loViewColumn.Position;
				this.moFieldValueBase.FieldName = loViewColumn.Alias;
				this.moFieldValueBase.SchemaName = loViewColumn.ColumnID;
				this.mbMonitorEdit = false;
				this.moEditMonitor = new CEditMonitor();
			}
			else if (poArgument is CLoadAttributeArgs)
			{
				// Stored values are written straight to the fields, bypassing the change log and
				// the dirty flag, so loading does not count as an edit.
				CLoadAttributeArgs loDatasetArguments = (CLoadAttributeArgs) poArgument;

				if (loDatasetArguments.Value == null) {
					this.mdValue = 0;
					this.mbIsNullValue = true;
				}
				else {
					this.mdValue = Convert.ToDouble(loDatasetArguments.Value);
					this.mbIsNullValue = false;
				}

			}
		}
	}
}
