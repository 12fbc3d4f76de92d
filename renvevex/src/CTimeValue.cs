/*
 * Holds a nullable time field value with change tracking. Writes through Value or IsNullValue are
 * logged to the edit monitor's change log and set a dirty flag, which IsValueSet reports. The
 * monitor itself is flagged only after an attribute load has turned monitoring on. Deserialize
 * sets the field up from attribute metadata, a view column or a stored value, and Reset restores
 * the null state and reapplies any default.
 */
using System;
using dmsHelper;
using renvevex;

namespace renvevex
{
	public class CTimeValue : IFieldValue, ISerializable, IObjectContext
	{
		[Flags]
		private enum FieldValueEditFlag
		{
			efNoChange = 0,
			efIsDirty = 1
		}

		private FieldValueEditFlag meEditFlag;

		private CEditMonitor moEditMonitor;

		private bool mbMonitorEdit;

		private CFieldValueBase moFieldValueBase;

		private bool mbIsNullValue;

		private DateTime mdValue = DateTime.FromOADate(0.0);

		private bool mbConvertToUTC;

		public DateTime Value
		{
			get
			{
				// While the value is null, Value reads as FromOADate(0), which is midnight 30
				// December 1899, whatever mdValue holds.
				if (!mbIsNullValue)
				{
					return mdValue;
				}
				return DateTime.FromOADate(0.0);
			}
			set
			{
				moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, mdValue, value);
				mdValue = value;
				// The dirty flag is only ever added here; only Reset clears it.
				meEditFlag |= FieldValueEditFlag.efIsDirty;
				if (mbMonitorEdit)
				{
					moEditMonitor.SetDirtyFlag();
				}
				mbIsNullValue = false;
			}
		}

		public bool IsValueSet => (meEditFlag & FieldValueEditFlag.efIsDirty) == FieldValueEditFlag.efIsDirty;

		public bool IsNullValue
		{
			get
			{
				return mbIsNullValue;
			}
			set
			{
				mbIsNullValue = value;
				if (mbIsNullValue)
				{
					// Nulling logs a change to the null base date and resets the stored date.
					// Setting IsNullValue to false changes only the flag and logs nothing.
					moEditMonitor.ChangeLog.LogChange(moFieldValueBase.SchemaName, moFieldValueBase.FieldType, mdValue, DateTime.FromOADate(0.0));
					mdValue = DateTime.FromOADate(0.0);
					meEditFlag |= FieldValueEditFlag.efIsDirty;
					if (mbMonitorEdit)
					{
						moEditMonitor.SetDirtyFlag();
					}
				}
			}
		}

		int IFieldValue.FieldID => moFieldValueBase.FieldID;

		string IFieldValue.FieldName => moFieldValueBase.FieldName;

		DBFieldTypeEnum IFieldValue.FieldType => moFieldValueBase.FieldType;

		FieldValueTypeEnum IFieldValue.FieldValueType => moFieldValueBase.FieldValueType;

		bool IFieldValue.IsNullValue => mbIsNullValue;

		bool IFieldValue.IsValueSet => IsValueSet;

		string IFieldValue.SchemaName => moFieldValueBase.SchemaName;

		string IFieldValue.ToString
		{
			get
			{
				if (mbIsNullValue)
				{
					return string.Empty;
				}
				return mdValue.ToString();
			}
		}

		public CTimeValue()
		{
			moFieldValueBase = new CFieldValueBase();
			// The constructor builds its own monitor, so edits made before Deserialize still have
			// a change log. The field starts out null.
			moEditMonitor = new CEditMonitor();
			moFieldValueBase.FieldType = DBFieldTypeEnum.ftTime;
			moFieldValueBase.FieldValueType = FieldValueTypeEnum.vtTime;
			mbIsNullValue = true;
		}

		void IObjectContext.Reset()
		{
			meEditFlag = FieldValueEditFlag.efNoChange;
			mbIsNullValue = true;
			// Reset clears the dirty flag before applying the default. The default passes through
			// the Value setter, so the field ends up dirty again; a stored "0" means the current
			// UTC time.
			if (moFieldValueBase.IsDefaultValueSet)
			{
				if (moFieldValueBase.DefaultValue == "0")
				{
					Value = modDateTime.UTCNow();
				}
				else
				{
					Value = DateTime.Parse(moFieldValueBase.DefaultValue);
				}
			}
		}

		string ISerializable.Serialize()
		{
			return string.Empty;
		}

		void ISerializable.Deserialize(IArguments poArgument)
		{
			if (poArgument is CLoadAttributeInitArgs)
			{
				CLoadAttributeInitArgs cLoadAttributeInitArgs = (CLoadAttributeInitArgs)poArgument;
				IField attributeMetadata = cLoadAttributeInitArgs.AttributeMetadata;
				moFieldValueBase.FieldID = attributeMetadata.FieldID;
				moFieldValueBase.FieldName = attributeMetadata.FieldName;
				moFieldValueBase.SchemaName = attributeMetadata.SchemaName;
				CFieldTime cFieldTime = (CFieldTime)cLoadAttributeInitArgs.AttributeMetadata;
				mbConvertToUTC = cFieldTime.ConvertToUTC;
				if (cFieldTime.IsDefaultValueSet)
				{
					// The default is applied before mbMonitorEdit is turned on and before the
					// supplied monitor is installed. It is therefore logged in the constructor's
					// monitor and does not flag the owning monitor dirty.
					Value = cFieldTime.DefaultValue;
					if (cFieldTime.SetSystemTimeAsDefault)
					{
						// A system-time default is stored as the marker "0", which Reset turns
						// into the current UTC time.
						moFieldValueBase.DefaultValue = "0";
					}
					else if (cFieldTime.IsDefaultValueSet)
					{
						moFieldValueBase.DefaultValue = cFieldTime.DefaultValue.ToString();
					}
				}
				mbMonitorEdit = true;
				moEditMonitor = cLoadAttributeInitArgs.EditMonitor;
			}
			else if (poArgument is CLoadViewColumnArgs)
			{
				CColumn column = ((CLoadViewColumnArgs)poArgument).Column;
				moFieldValueBase.FieldID = column.Position;
				moFieldValueBase.FieldName = column.Alias;
				moFieldValueBase.SchemaName = column.ColumnID;
				mbMonitorEdit = false;
				moEditMonitor = new CEditMonitor();
			}
			else
			{
				if (!(poArgument is CLoadAttributeArgs))
				{
					return;
				}
				CLoadAttributeArgs cLoadAttributeArgs = (CLoadAttributeArgs)poArgument;
				// Stored values are written to the fields directly, bypassing the setter, so
				// loading never logs a change or sets the dirty flag.
				if (cLoadAttributeArgs.Value == null)
				{
					mdValue = DateTime.FromOADate(0.0);
					mbIsNullValue = true;
					return;
				}
				mdValue = Convert.ToDateTime(cLoadAttributeArgs.Value);
				mbIsNullValue = false;
			}
		}
	}
}
