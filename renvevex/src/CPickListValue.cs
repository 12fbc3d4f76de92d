/*
 * Holds one picklist field value as a semicolon-separated string, with a separate null flag,
 * behind the platform's field value, serialization and reset contracts. Deserialize is called
 * first with metadata arguments (an attribute or a view column) to fill the shared CFieldValueBase
 * and to choose whether edits are monitored. It is then called with a CLoadAttributeArgs carrying
 * the stored value, which is unpacked from its database form. Assignments through Value or
 * IsNullValue log the old and new text to the edit monitor's change log and set the local dirty
 * flag. When monitoring is on, they also mark the shared monitor dirty.
 */
using System;
using dmsHelper;
using Renrato.Dms.CalloutBase;

namespace renvevex
{
	public class CPickListValue : IFieldValue, ISerializable, IObjectContext
	{
		#region " Class Definitions "
		#region " Private Enumerations "
		[Flags()]
		private enum FieldValueEditFlag
		{
			efNoChange = 0,
			efIsDirty = 1
		}
		#endregion

		#region " Private Members "
		/// <summary>
		/// Only efIsDirty is ever set: IsValueSet reads it, and IObjectContext.Reset clears it.
		/// </summary>
		private FieldValueEditFlag meEditFlag;

		private CEditMonitor moEditMonitor;

		/// <summary>
		/// True only after attribute initialization; loading a view column turns it off and drops
		/// the monitor.
		/// </summary>
		private bool mbMonitorEdit;

		private CFieldValueBase moFieldValueBase;

		/// <summary>
		/// Kept apart from msValue so that an empty string and a database null stay
		/// distinguishable. It starts true until a value is assigned or loaded.
		/// </summary>
		private bool mbIsNullValue;

		private string msValue = string.Empty;
		#endregion
		#endregion

		#region " Constructors "
		/// <summary>
		/// Initializes a new instance of the CPickListValue class.
		/// </summary>
		public CPickListValue() : base()
		{
			moFieldValueBase = new CFieldValueBase();
			moEditMonitor = new CEditMonitor();
			moFieldValueBase.FieldType = DBFieldTypeEnum.ftPicklist;
			moFieldValueBase.FieldValueType = FieldValueTypeEnum.vtPicklist;
			mbIsNullValue = true;
		}
		#endregion

		#region " Class Implementation "
		#region " Public Properties "
		/// <summary>
		/// Gets or sets the value
		/// </summary>
		public string Value
		{
			get
			{
				string pickValue = string.Empty;
				// While the null flag is set, callers get null rather than the cleared empty
				// string.
				if (mbIsNullValue)
				{
					pickValue = null;
				}
				else
				{
					pickValue = msValue;
				}
				return pickValue;
			}
			set
			{
				// The change is logged with the old msValue before it is overwritten, so the log
				// records both values.
				moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, msValue, value);
				msValue = value;
				meEditFlag |= FieldValueEditFlag.efIsDirty;
				if (mbMonitorEdit)
				{
					moEditMonitor.SetDirtyFlag();
				}
				mbIsNullValue = false;
			}
		}

		/// <summary>
		/// Gets whether the value is set
		/// </summary>
		public bool IsValueSet
		{
			get
			{
				return (meEditFlag & FieldValueEditFlag.efIsDirty) == FieldValueEditFlag.efIsDirty;
			}
		}

		/// <summary>
		/// Gets/sets whether the field value is a null value
		/// </summary>
		public bool IsNullValue
		{
			get
			{
				return mbIsNullValue;
			}
			set
			{
				// Setting false only clears the flag; it keeps the current text and marks nothing
				// dirty. Setting true empties the text and counts as an edit.
				mbIsNullValue = value;

				if (mbIsNullValue)
				{
					moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, msValue, "");
					msValue = string.Empty;
					meEditFlag |= FieldValueEditFlag.efIsDirty;
					if (mbMonitorEdit)
					{
						moEditMonitor.SetDirtyFlag();
					}
				}
			}
		}
		#endregion

		#region " IFieldValue Implemenation "

		/// <summary>
		/// Gets the field id
		/// </summary>
		int IFieldValue.FieldID
		{
			get
			{
				return moFieldValueBase.FieldID;
			}
		}

		/// <summary>
		/// Gets the field name
		/// </summary>
		string IFieldValue.FieldName
		{
			get
			{
				return moFieldValueBase.FieldName;
			}
		}

		/// <summary>
		/// Gets the field value type
		/// </summary>
		DBFieldTypeEnum IFieldValue.FieldType
		{
			get
			{
				return moFieldValueBase.FieldType;
			}
		}

		/// <summary>
		/// Gets the data type of the field value 
		/// </summary>
		FieldValueTypeEnum IFieldValue.FieldValueType
		{
			get
			{
				return moFieldValueBase.FieldValueType;
			}
		}

		/// <summary>
		/// Gets whether the value is a server null value ("NULL")
		/// </summary>
		bool IFieldValue.IsNullValue
		{
			get
			{
				return mbIsNullValue;
			}
		}

		/// <summary>
		/// Gets whether the value has been set.
		/// 
		/// This property is used when adding new object to determine
		/// if the attribute has been set.
		/// </summary>
		bool IFieldValue.IsValueSet
		{
			get
			{
				return this.IsValueSet;
			}
		}

		/// <summary>
		/// Gets the schema name
		/// </summary>
		string IFieldValue.SchemaName
		{
			get
			{
				return moFieldValueBase.SchemaName;
			}
		}

		/// <summary>
		/// Gets the picklist string representation
		/// </summary>
		string IFieldValue.ToString
		{
			get
			{
				string pickValue = string.Empty;
				if (!mbIsNullValue)
				{
					// Collapses doubled separators, so "a;;b" becomes "a;b". A null value yields
					// an empty string, never null.
					pickValue = msValue.Replace(";;", ";");
				}
				else
				{
					pickValue = string.Empty;
				}
				return pickValue;
			}
		}
		#endregion

		#region " IObjectContext Implemenation "
		void IObjectContext.Reset()
		{
			meEditFlag = FieldValueEditFlag.efNoChange;
			mbIsNullValue = true;
			// The default is re-applied through the Value setter, which sets the dirty flag again,
			// so after a reset IsValueSet is true whenever a default exists.
			if (moFieldValueBase.IsDefaultValueSet)
			{
				Value = moFieldValueBase.DefaultValue;
			}
		}
		#endregion

		#region " ISerializable Implemenation "
		/// <summary>
		/// Returns a serialized string representation of this object
		/// </summary>
		string ISerializable.Serialize()
		{
			return string.Empty;
		}

		/// <summary>
		/// Constructs this object based on the serialized string and caching flag specified
		/// </summary>
		/// <param name="poArgument">The initialization arguments</param>
		void ISerializable.Deserialize(IArguments poArgument)
		{
			if (poArgument is CLoadAttributeInitArgs)
			{
				CLoadAttributeInitArgs argsObj = (CLoadAttributeInitArgs)poArgument;

				IField field = argsObj.AttributeMetadata;
				moFieldValueBase.FieldID = field.FieldID;
				moFieldValueBase.FieldName = field.FieldName;
				moFieldValueBase.SchemaName = field.SchemaName;

				CFieldPicklist pickField = (CFieldPicklist)argsObj.AttributeMetadata;

				// The default is assigned before mbMonitorEdit and moEditMonitor are switched
				// over. It is therefore logged in this object's own monitor and does not mark the
				// caller's monitor dirty. A blank default is ignored.
				if (pickField.IsDefaultValueSet && pickField.DefaultValue.Trim().Length > 0)
				{
					Value = pickField.DefaultValue;
					moFieldValueBase.DefaultValue = pickField.DefaultValue;
				}

				mbMonitorEdit = true;
				moEditMonitor = argsObj.EditMonitor;
			}
			else if (poArgument is CLoadViewColumnArgs)
			{
				CLoadViewColumnArgs argsObj = (CLoadViewColumnArgs)poArgument;
				CColumn column = argsObj.Column;
				// For view columns, the column position serves as the field ID and the column ID
				// as the schema name.
				moFieldValueBase.FieldID = column.Position;
				moFieldValueBase.FieldName = column.Alias;
				moFieldValueBase.SchemaName = column.ColumnID;
				mbMonitorEdit = false;
				moEditMonitor = new CEditMonitor();
			}
			else if (poArgument is CLoadAttributeArgs)
			{
				CLoadAttributeArgs argsObj = (CLoadAttributeArgs)poArgument;
				// A null stored value means a null field. The text is cleared so that a later
				// ToString gives an empty string.
				if (argsObj.Value == null)
				{
					msValue = string.Empty;
					mbIsNullValue = true;
					return;
				}
				msValue = Convert.ToString(argsObj.Value);

				// 
				// Get rid of the beginning and trailing semicolons (;)
				// 
				msValue = msValue.Substring(1, msValue.Length - 2);

				// 
				// Replace the picklist seperator with the standard semicolon(;) seperator
				// 
				msValue = msValue.Replace("|", ";");

				// 
				// Finally replace the double semicolon (;;) with a single semicolon (;)
				// 
				msValue = msValue.Replace(";;", ";");

				mbIsNullValue = false;
			}
		}
		#endregion
		#endregion
	}
}
