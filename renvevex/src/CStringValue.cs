/*
 * Holds one text field value for a record: the text itself, whether it counts as null, and whether
 * it has been edited. Deserialize binds the value to field metadata or to a view column, or fills
 * it from a stored value. After that, the Value and IsNullValue setters log each change to the
 * edit monitor and mark the value dirty. Reset clears the edit state and reapplies any default the
 * metadata supplied.
 */
using System;
using dmsHelper;

namespace renvevex
{
	public class CStringValue : IFieldValue, ISerializable, IObjectContext
	{
		/// <summary>
		/// Read through Value, which returns empty while the null flag is set, whatever is stored
		/// here.
		/// </summary>
		private string msValue = string.Empty;
		private bool mbIsNullValue;
		private FieldValueEditFlag meEditFlag;
		private CEditMonitor moEditMonitor;
		/// <summary>
		/// When false, edits are still logged but the monitor's dirty flag is not raised; only
		/// Deserialize with attribute init arguments turns it on.
		/// </summary>
		private bool mbMonitorEdit;
		private CFieldValueBase moFieldValueBase;
		

		public string Value
		{
			get
			{
				if (!mbIsNullValue)
					return msValue;
				return string.Empty;
			}
			set
			{
				// Logs the old text and the trimmed new text before storing; a null value throws
				// here on Trim.
				moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, msValue, value.Trim());

				msValue = value.Trim();
				// Blank input such as "   " trims to empty and counts as null, so Value then reads
				// empty and IsNullValue true.
				mbIsNullValue = (string.IsNullOrEmpty(msValue));
				meEditFlag |= FieldValueEditFlag.efIsDirty;
				if (mbMonitorEdit)
				{
					moEditMonitor.SetDirtyFlag();
				};
			}
		}
		public bool IsValueSet
		{
			get
			{
				return ((meEditFlag & FieldValueEditFlag.efIsDirty) == FieldValueEditFlag.efIsDirty);
			}
		}
		public bool IsNullValue
		{
			get
			{
				return mbIsNullValue;
			}
			set
			{
				mbIsNullValue = value;
				// Setting false only clears the flag and keeps the stored text; setting true also
				// empties the text, logs the change and marks the value dirty.
				if (mbIsNullValue)
				{
					moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, msValue, "");

					msValue = string.Empty;
					meEditFlag |= FieldValueEditFlag.efIsDirty;
					if (mbMonitorEdit)
					{
						moEditMonitor.SetDirtyFlag();
					};
				}
			}
		}
		

		public CStringValue()
		{
			moFieldValueBase = new CFieldValueBase();
			// Gives the setters a monitor to log to until Deserialize replaces it.
			moEditMonitor = new CEditMonitor();
			moFieldValueBase.FieldType = DBFieldTypeEnum.ftSmallText;
			moFieldValueBase.FieldValueType = FieldValueTypeEnum.vtString;
			mbIsNullValue = true;
		}
		[Flags]
		private enum FieldValueEditFlag
		{
			efNoChange = 0x0,
			efIsDirty = 0x1
		}
		
		
		int IFieldValue.FieldID
		{
			get
			{
				return moFieldValueBase.FieldID;
			}
		}

		string IFieldValue.FieldName
		{
			get
			{
				return moFieldValueBase.FieldName;
			}
		}

		DBFieldTypeEnum IFieldValue.FieldType
		{
			get
			{
				return moFieldValueBase.FieldType;
			}
		}

		FieldValueTypeEnum IFieldValue.FieldValueType
		{
			get
			{
				return moFieldValueBase.FieldValueType;
			}
		}

		bool IFieldValue.IsNullValue
		{
			get
			{
				return mbIsNullValue;
			}
		}

		bool IFieldValue.IsValueSet
		{
			get
			{
				return IsValueSet;
			}
		}

		string IFieldValue.SchemaName
		{
			get
			{
				return moFieldValueBase.SchemaName;
			}
		}

		string IFieldValue.ToString
		{
			get
			{
				if (mbIsNullValue)
					return string.Empty;

				return msValue;
			}
		}
		
		
		void IObjectContext.Reset()
		{
			meEditFlag = FieldValueEditFlag.efNoChange;
			mbIsNullValue = true;

			// The default goes through the Value setter, so it is logged and marks the value dirty
			// again, leaving IsValueSet true after resetting a field that has a default.
			if (moFieldValueBase.IsDefaultValueSet)
				Value = moFieldValueBase.DefaultValue;
		}
		string ISerializable.Serialize()
		{
			return string.Empty;
		}

		void ISerializable.Deserialize(IArguments poArgument)
		{
			if (poArgument is CLoadAttributeInitArgs)
			{
				CLoadAttributeInitArgs loArg = (CLoadAttributeInitArgs)poArgument;
				IField loAttribute = loArg.AttributeMetadata;

				moFieldValueBase.FieldID = loAttribute.FieldID;
				moFieldValueBase.FieldName = loAttribute.FieldName;
				moFieldValueBase.SchemaName = loAttribute.SchemaName;
				moFieldValueBase.FieldType = loArg.AttributeMetadata.FieldType;

				// A small text default counts only if it is non-blank, while a large text default
				// is used whenever set. For a fresh object mbMonitorEdit is still false here, so
				// the default is logged on the current monitor without raising a dirty flag; the
				// monitor from the arguments is attached only afterwards.
				if (loAttribute.FieldType == DBFieldTypeEnum.ftSmallText)
				{
					CFieldSmallText foSmallText = (CFieldSmallText)loArg.AttributeMetadata;
					if (foSmallText.IsDefaultValueSet && foSmallText.DefaultValue.Trim().Length > 0)
					{
						Value = foSmallText.DefaultValue;
						moFieldValueBase.DefaultValue = foSmallText.DefaultValue;
					};
				}
				else if (loArg.AttributeMetadata.FieldType == DBFieldTypeEnum.ftLargeText)
				{
					CFieldLargeText foLargeText = (CFieldLargeText)loArg.AttributeMetadata;
					if (foLargeText.IsDefaultValueSet)
					{
						Value = foLargeText.DefaultValue;
						moFieldValueBase.DefaultValue = foLargeText.DefaultValue;
					};
				};
				mbMonitorEdit = true;
				moEditMonitor = loArg.EditMonitor;
				return;
			};

			if (poArgument is CLoadViewColumnArgs)
			{
				// Binds to a view column by position, alias and column ID, and detaches from any
				// edit monitor.
				CColumn loColumn = ((CLoadViewColumnArgs)poArgument).Column;

				moFieldValueBase.FieldID = loColumn.Position;
				moFieldValueBase.FieldName = loColumn.Alias;
				moFieldValueBase.SchemaName = loColumn.ColumnID;
				mbMonitorEdit = false;
				moEditMonitor = new CEditMonitor();
				return;
			};

			if (poArgument is CLoadAttributeArgs)
			{
				CLoadAttributeArgs loValue = (CLoadAttributeArgs)poArgument;

				// Raw load: stores the value without logging or marking dirty. A non-null empty
				// string gives a non-null empty value, unlike the Value setter.
				if (loValue.Value == null)
				{
					msValue = string.Empty;
					mbIsNullValue = true;
					return;
				};

				msValue = Convert.ToString(loValue.Value);
				mbIsNullValue = false;
			};
		}
	}
}
