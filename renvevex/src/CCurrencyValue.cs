/*
 * Holds one currency field's value as a double with a separate null flag, and tracks edits to it.
 * Each write through Value, or setting IsNullValue to true, logs the old and new value to the edit
 * monitor's change log and sets the dirty bit. Deserialize fills the object, and the argument type
 * picks the step: attribute metadata sets identity, default value and display format and turns on
 * monitor notification; a view column sets identity from the column with notification off; an
 * attribute load sets the raw value without logging or dirtying. Reset clears the dirty bit and
 * the value, then reapplies any stored default.
 */
using System;
using dmsHelper;

namespace renvevex
{
	/// <summary>
	/// Preserves edit behaviour so that consumers can determine whether
	/// or not the value changed between a load and a write operation.
	/// Provides abstract access to the fields schema ID, type, name and database schema name.
	/// </summary>
	public class CCurrencyValue : IFieldValue, dmsHelper.ISerializable, IObjectContext
	{
		#region Private Data Members
		/// <summary>
		/// Dirty bit set by every write through Value or IsNullValue=true; only Reset clears it,
		/// and IsValueSet reports it.
		/// </summary>
		private FieldValueEditFlag meEditFlag;        
		/// <summary>
		/// A private monitor exists from construction so logging works before Deserialize;
		/// attribute metadata swaps in the caller's monitor.
		/// </summary>
		private CEditMonitor moEditMonitor;
		/// <summary>
		/// True only after attribute metadata loading; when false, writes are still logged but
		/// SetDirtyFlag is not called.
		/// </summary>
		private bool mbMonitorEdit;
		private CFieldValueBase moFieldValueBase;
		private double mdValue;
		/// <summary>
		/// Starts true; while null, Value reads 0 and IFieldValue.ToString returns an empty string.
		/// </summary>
		private bool mbIsNullValue;
		private string msDisplayFormat = String.Empty;
		#endregion Private Data Members

		#region Public Methods
		public CCurrencyValue()
		{
			moFieldValueBase = new CFieldValueBase();
			moEditMonitor = new CEditMonitor();
			moFieldValueBase.FieldType = DBFieldTypeEnum.ftCurrency;
			moFieldValueBase.FieldValueType = FieldValueTypeEnum.vtCurrency;
			mbIsNullValue = true;
		}

		#endregion Public Methods

		#region Public Property Procedures

		/// <summary>
		/// Gets/sets the memory resident value for this field value.
		/// Use this property to set or recieve the value
		/// associated with this field.
		/// </summary>
		public double Value
		{
			get
			{
				double tmpValue;
				if (mbIsNullValue)
				{
					tmpValue = 0.0F;
				}
				else
				{
					tmpValue = mdValue;
				}

				return tmpValue;
			}
			set
			{
				// Logs before assigning so the entry carries the previous raw value; assigning an
				// unchanged value still logs and sets dirty.
				moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, mdValue, value);
				mdValue = value;
				meEditFlag |= FieldValueEditFlag.efIsDirty;
				if (mbMonitorEdit)
					moEditMonitor.SetDirtyFlag();
			
				mbIsNullValue = false;
			}
		}

		public bool IsValueSet
		{
			get
			{
				return (meEditFlag & FieldValueEditFlag.efIsDirty) == FieldValueEditFlag.efIsDirty;
			}
		}

		public bool IsNullValue
		{
			get 
			{
				return mbIsNullValue;
			}
			// Setting false only clears the flag, keeping whatever mdValue holds, with no log
			// entry or dirty bit; setting true logs a change to 0, zeros the value and sets dirty.
			set
			{
				mbIsNullValue = value;
				if(mbIsNullValue)
				{
					moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, mdValue, 0);
					mdValue = 0;
					meEditFlag |= FieldValueEditFlag.efIsDirty;
					if (mbMonitorEdit)
						moEditMonitor.SetDirtyFlag();
				}
			}
		}
		#endregion Public Property Procedures

		#region Public Property Procedures - IFieldValue Implementation
		int IFieldValue.FieldID
		{
			get { return moFieldValueBase.FieldID; }
		}

		string IFieldValue.SchemaName
		{
			get { return moFieldValueBase.SchemaName; }
		}

		string IFieldValue.FieldName
		{
			get { return moFieldValueBase.FieldName; }
		}

		DBFieldTypeEnum IFieldValue.FieldType
		{
			get { return moFieldValueBase.FieldType; }
		}

		FieldValueTypeEnum IFieldValue.FieldValueType
		{
			get{return moFieldValueBase.FieldValueType;}
		}

		bool IFieldValue.IsNullValue
		{
			get{return mbIsNullValue;}
		}

		bool IFieldValue.IsValueSet
		{
			get{return IsValueSet;}
		}

		string IFieldValue.ToString
		{
			get
			{
				string sStr = string.Empty;
				if(!mbIsNullValue)
				{
					sStr = mdValue.ToString(msDisplayFormat);
				}
				else
				{
					sStr = string.Empty;
				}
				return sStr;
			}
		}
		#endregion

		/// <summary>
		/// This will implement IObjectContext.Reset, which will put
		/// the value back to it's default state.
		/// </summary>
		void IObjectContext.Reset()
		{
			// If a default exists, assigning it through Value clears the null state, logs a change
			// and sets the dirty bit again right after it was cleared.
			meEditFlag = FieldValueEditFlag.efNoChange;
			mbIsNullValue = true;
			if(moFieldValueBase.IsDefaultValueSet)
			    Value = System.Double.Parse(moFieldValueBase.DefaultValue, System.Globalization.NumberStyles.Currency);
		}

		/// @ISerializable
		string dmsHelper.ISerializable.Serialize()
		{
			return string.Empty;
		}

		/// @ISerializable
		void dmsHelper.ISerializable.Deserialize(dmsHelper.IArguments poArgument)
		{
			if (poArgument is CLoadAttributeInitArgs)
			{
				CLoadAttributeInitArgs poInitArgs = (CLoadAttributeInitArgs)poArgument;
				IField poMetaData = poInitArgs.AttributeMetadata;
				moFieldValueBase.FieldID = poMetaData.FieldID;
				moFieldValueBase.FieldName = poMetaData.FieldName;
				moFieldValueBase.SchemaName = poMetaData.SchemaName;

				CFieldCurrency poCurrencyMetaData = (CFieldCurrency)poInitArgs.AttributeMetadata;
				if(poCurrencyMetaData.IsDefaultValueSet)
				{
					// Assigned through Value, so the default is logged against the private monitor
					// and marks the value dirty, because the caller's monitor is attached only at
					// the end of this branch.
					Value = (double)poCurrencyMetaData.DefaultValue;
					moFieldValueBase.DefaultValue = poCurrencyMetaData.DefaultValue.ToString();
				}
				// Each '$' is replaced by the currency symbol run through PrefixChr with a
				// backslash; in .NET numeric format strings a backslash makes the next character
				// literal.
				msDisplayFormat=poCurrencyMetaData.DisplayFormat.Replace("$",renvevex.modGeneral.PrefixChr(poCurrencyMetaData.CurrencySymbol,@"\"));

				mbMonitorEdit = true;
				moEditMonitor = poInitArgs.EditMonitor;
			}
			else if (poArgument is CLoadViewColumnArgs)              
				
			{
				CLoadViewColumnArgs poViewColumnArgs = (CLoadViewColumnArgs)poArgument;
				CColumn poColumn = poViewColumnArgs.Column;

				moFieldValueBase.FieldID = poColumn.Position;
				moFieldValueBase.FieldName = poColumn.Alias;
				moFieldValueBase.SchemaName = poColumn.ColumnID;
				mbMonitorEdit = false;
			}
			else if (poArgument is CLoadAttributeArgs)
			{
				// Raw load: sets value and null flag directly, so no change is logged and the
				// dirty bit is untouched.
				CLoadAttributeArgs poLoadAttributeArgs = (CLoadAttributeArgs)poArgument;
				if (poLoadAttributeArgs.Value != null)
				{
					mdValue = System.Convert.ToDouble(poLoadAttributeArgs.Value);
					mbIsNullValue = false;
				}
				else
				{
					mdValue = 0;
					mbIsNullValue = true;
				}
			}
		}

		#region Private Classes and Enums
		[Flags()]
		private enum FieldValueEditFlag : int
		{
			efNoChange = 0x0,
			efIsDirty = 0x1,		// Value has changed.
		}
		#endregion
	}
}
