/*
 * Holds one yes/no field value with its own null flag, dirty flag and display mask. Deserialize
 * sets up the instance from one of three argument kinds: attribute metadata with an edit monitor,
 * a view column with no monitoring, or a raw stored value. Setting Value writes the old and new
 * values to the edit monitor's change log, marks the field dirty and clears the null flag. Loading
 * a raw value skips that path. The IFieldValue ToString formats the value through a three-section
 * numeric mask, so true and false each show their own text.
 */
using System;
using dmsHelper;

namespace renvevex
{
	/// <summary>Class that represents an <see cref="CYesNoValue"/> of a <see cref="LogicalObject"/></summary>
	public class CYesNoValue : IFieldValue, ISerializable, IObjectContext
	{
		// edit flags     
		[Flags]
		private enum FieldValueEditFlag : int
		{
			efNoChange = 0,
			/// <summary>
			/// Every Value assignment sets this bit, including the one Reset makes when a default
			/// exists. Only IObjectContext.Reset clears it, and IsValueSet reads it.
			/// </summary>
			efIsDirty = 1
		}
		/// <summary>
		/// The field edit flags
		/// </summary>
		private FieldValueEditFlag meEditFlag;
		/// <summary>
		/// The edit monitor
		/// </summary>
		private CEditMonitor moEditMonitor;
		/// <summary>
		/// monitor edit changes
		/// </summary>
		private bool mbMonitorEdit;
		/// <summary>
		/// field value base
		/// </summary>
		private CFieldValueBase moFieldValueBase;
		/// <summary>
		/// The m b value
		/// </summary>
		private bool mbValue;
		/// <summary>
		///  null value flag
		/// </summary>
		private bool mbIsNullValue;
		/// <summary>
		/// The STR bit mask
		/// </summary>
		private string msBitMask = string.Empty;

		/// <summary>Initializes a new instance of the <see cref="CYesNoValue"/> class.</summary>
		public CYesNoValue()
		{
			moFieldValueBase = new CFieldValueBase();
			moEditMonitor = new CEditMonitor();
			// The field type and value type are fixed here. Deserialize may later overwrite
			// FieldType from the attribute metadata.
			moFieldValueBase.FieldType = DBFieldTypeEnum.ftYesNo;
			moFieldValueBase.FieldValueType = FieldValueTypeEnum.vtBool;
			mbIsNullValue = false;
			mbValue = false;
		}
		/// <summary>
		/// true or false
		/// </summary>
		public bool Value
		{
			get
			{
				// A null value reads as false, so callers must check IsNullValue to tell null
				// apart from false.
				return !mbIsNullValue && mbValue;
			}
			set
			{

				// The change is logged before mbValue is overwritten, so the log receives the
				// previous value. Logging happens even when the monitor's dirty flag is not raised
				// below.
				moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, mbValue, value);
				mbValue = value;
				meEditFlag |= FieldValueEditFlag.efIsDirty;
				// Only the attribute-metadata path of Deserialize sets mbMonitorEdit, so values
				// loaded as view columns never raise the monitor's dirty flag.
				if (mbMonitorEdit)
				{
					moEditMonitor.SetDirtyFlag();
				}
				mbIsNullValue = false;
			}
		}

		/// <summary>
		/// Determines whether [is value set].
		/// </summary>
		/// <returns><c>true</c> if [is value set]; otherwise, <c>false</c>.</returns>
		public bool IsValueSet
		{
			get
			{
				return ((meEditFlag & FieldValueEditFlag.efIsDirty) == FieldValueEditFlag.efIsDirty);
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether this instance is null value.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is null value; otherwise, <c>false</c>.
		/// </value>
		public bool IsNullValue
		{
			get
			{
				return mbIsNullValue;
			}
			set
			{
			}
		}
		#region IFieldValue Members
		/// <summary>
		/// Gets the field ID.
		/// </summary>
		/// <value>The field ID.</value>
		int IFieldValue.FieldID
		{
			get
			{
				return moFieldValueBase.FieldID;
			}
		}

		/// <summary>
		/// Gets the name of the field.
		/// </summary>
		/// <value>The name of the field.</value>
		string IFieldValue.FieldName
		{
			get
			{
				return moFieldValueBase.FieldName;
			}
		}
		/// <summary>
		/// Gets the type of the field.
		/// </summary>
		/// <value>The type of the field.</value>
		DBFieldTypeEnum IFieldValue.FieldType
		{
			get
			{
				return moFieldValueBase.FieldType;
			}
		}
		/// <summary>
		/// Gets the Field Value Data Type.
		/// </summary>
		/// <value> FieldValueTypeEnum value.</value>
		FieldValueTypeEnum IFieldValue.FieldValueType
		{
			get
			{
				return moFieldValueBase.FieldValueType;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is null value.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is null value; otherwise, <c>false</c>.
		/// </value>
		bool IFieldValue.IsNullValue
		{
			get
			{
				return mbIsNullValue;
			}
		}

		/// <summary>
		/// Determines whether [is value set].
		/// </summary>
		/// <returns><c>true</c> if [is value set]; otherwise, <c>false</c>.</returns>
		bool IFieldValue.IsValueSet
		{
			get
			{
				return IsValueSet;
			}
		}
		/// <summary>
		/// Gets the name of the schema.
		/// </summary>
		/// <value>The name of the schema.</value>
		string IFieldValue.SchemaName
		{
			get
			{
				return moFieldValueBase.SchemaName;
			}
		}

		/// <summary>
		/// Gets the string version of value.
		/// </summary>
		/// <value>The string version of value.</value>
		string IFieldValue.ToString
		{
			get
			{
				string sToString = string.Empty;
				if (!mbIsNullValue)
				{
					// The mask has three sections, positive;negative;zero, which Deserialize
					// builds as trueMask;trueMask;falseMask. True is formatted as -1 and uses the
					// second section. False is 0 and uses the third.
					sToString = String.Format("{0:" + msBitMask + "}", mbValue ? -1 : 0);
				}
				else
				{
					sToString = string.Empty;
				}
				return sToString;
			}
		}
		/// <summary>
		/// Resets the state of the value
		/// </summary>
		void IObjectContext.Reset()
		{
			// This clears the dirty flag and marks the value null. If a default exists, the Value
			// setter then clears the null flag and sets the dirty flag again, so IsValueSet is
			// true after a reset that applied a default.
			meEditFlag = FieldValueEditFlag.efNoChange;
			mbIsNullValue = true;
			if (moFieldValueBase.IsDefaultValueSet)
			{
				string sDefault = string.Empty;
				bool bDefault = false;
				sDefault = moFieldValueBase.DefaultValue;
				// "True" or "False" text is accepted through bool.TryParse. Otherwise the text is
				// parsed as an integer, where any nonzero number is true: "1" and "-1" give true
				// and "0" gives false. Non-numeric text makes int.Parse throw FormatException.
				Value = bool.TryParse(sDefault, out bDefault) ? bDefault : Convert.ToBoolean(int.Parse(sDefault));
			}
		}

		#endregion

		#region ISerializable implementation
		/// <summary>
		/// Serializes this instance.
		/// </summary>
		/// <returns>string version of this instance</returns>
		string ISerializable.Serialize()
		{
			return string.Empty;
		}
		/// <summary>
		/// Deserializes the specified p_o argument.
		/// </summary>
		/// <param name="poArgument">The po argument.</param>
        void ISerializable.Deserialize(IArguments poArgument)
		{
			if (poArgument is CLoadAttributeInitArgs)
			{
				CLoadAttributeInitArgs thisArg = (CLoadAttributeInitArgs)poArgument;

				var attrmetaData = thisArg.AttributeMetadata;

				moFieldValueBase.FieldID = attrmetaData.FieldID;
				moFieldValueBase.FieldName = attrmetaData.FieldName;
				moFieldValueBase.SchemaName = attrmetaData.SchemaName;
				moFieldValueBase.FieldType = attrmetaData.FieldType;

				// The cast requires the attribute metadata to be a CFieldYesNo; any other metadata
				// type throws InvalidCastException.
				var definition = (CFieldYesNo)thisArg.AttributeMetadata;
				// The default goes through the setter before moEditMonitor is replaced below. So
				// the change is logged in the monitor the constructor created, and mbMonitorEdit
				// still has its earlier value at that point.
				Value = definition.DefaultValue;
				moFieldValueBase.DefaultValue = definition.DefaultValue.ToString();
				// Each mask is passed through modGeneral.PrefixChr with a backslash, the escape
				// character of .NET custom numeric format strings. The masks are then joined as
				// true;true;false.
				msBitMask = modGeneral.PrefixChr(definition.GetBitMask(true), "\\");
				msBitMask = msBitMask + ";" + msBitMask;
				msBitMask = msBitMask + ";" + modGeneral.PrefixChr(definition.GetBitMask(false), "\\");
				mbMonitorEdit = true;
				moEditMonitor = thisArg.EditMonitor;
			}
			else
				if (poArgument is CLoadViewColumnArgs)
				{
					CColumn oAtt = ((CLoadViewColumnArgs)poArgument).Column;

					moFieldValueBase.FieldID = oAtt.Position;
					moFieldValueBase.FieldName = oAtt.Alias;
					moFieldValueBase.SchemaName = oAtt.ColumnID;
					mbMonitorEdit = false;
					moEditMonitor = new CEditMonitor();

				}
				else
					if (poArgument is CLoadAttributeArgs)
					{
						CLoadAttributeArgs oLoadArgument = (CLoadAttributeArgs)poArgument;
						if (oLoadArgument.Value == null)
						{
							// A null stored value sets the fields directly rather than through the
							// setter, so nothing is logged and the dirty flag keeps its state.
							mbValue = false;
							mbIsNullValue = true;
							return;
						}

						// Convert.ToBoolean takes the stored value as it is; a numeric value gives
						// true when nonzero.
						mbValue = Convert.ToBoolean(oLoadArgument.Value);
						mbIsNullValue = false;
					}

				}

		#endregion

	}
}
