/*
 * Describes a date metadata field by keeping all state in an inner CFieldBase, with its limits and
 * fixed default stored as OLE Automation date numbers. The default is either a fixed date or the
 * sentinel -1, which means "use the current date"; bit value 4 of FieldTypeMask asks for a fixed
 * default to be saved in UTC. Insert and Update first rewrite the stored default, either writing
 * back the sentinel or converting local time to UTC with the session time zone. They then run
 * Validate if asked and finally call the base with validation off. Load rebuilds the sentinel and
 * converted-to-UTC flags from the stored default, so later saves do not convert the value twice.
 */
using System;
using System.Runtime.CompilerServices;

using dmsHelper;
namespace renvevex
{
	public class CFieldDate : IField, IPersistData, IEntity
	{
		/// <summary>
		/// Stored as its text form "-1" in the base DefaultValue to mark a default that is taken
		/// from the clock when it is read; every check compares against that string, not a parsed
		/// number.
		/// </summary>
		private const int USE_SYSTEM_DATE_AS_STARTDATE = -1;
		/// <summary>
		/// Masks the low three bits of FieldTypeMask for DateTimeTypeMask; this includes the bit
		/// value 4 used by ConvertToUTC, so a mask of 13 yields 5.
		/// </summary>
		private const int DATETIME_MASKBITS = 7;
		/// <summary>
		/// Kept here as well as in the base, because Insert and Update cast it to IDB to read the
		/// session time zone.
		/// </summary>
		private IPersistContext moPersistCtx;
		private bool mbUseSystemDateAsStartDate;
		/// <summary>
		/// Set by every SetSystemDateAsDefault write, even one that repeats the current value, and
		/// folded into IsDirty so that a flag-only change still counts as unsaved.
		/// </summary>
		private bool mbUseSystemDateFlagChanged;
		/// <summary>
		/// True once the stored default is already in UTC, which stops Insert or Update from
		/// shifting it again; the DefaultValue setter clears it because a newly set value is local.
		/// </summary>
		private bool mbDefaultValueConvertedToUTC;
		private CFieldBase moFieldBase;
		private string msObjectSpaceID;

		public CFieldDate()
		{
			// All state lives in this base object, so every property below reads and writes the
			// same instance; the date type is fixed, and list data, auto-generation and multiple
			// selection are switched off.
			moFieldBase = new CFieldBase();
			moFieldBase.FieldType = DBFieldTypeEnum.ftDate;
			moFieldBase.HasListData = false;
			moFieldBase.AutoGenerate = false;
			moFieldBase.AllowMultipleSelection = false;
			msObjectSpaceID = string.Empty;
			mbUseSystemDateAsStartDate = false;
			mbUseSystemDateFlagChanged = false;
		}

		public bool ConvertToUTC
		{
			get
			{
				// Bit value 4 of the shared mask carries the UTC flag; the other bits are left to
				// DateTimeTypeMask and the base.
				return ((moFieldBase.FieldTypeMask & 4) == 4);
			}

			set
			{
				if (value)
				{
					moFieldBase.FieldTypeMask |= 4;
				}
				else if ((moFieldBase.FieldTypeMask & 4) == 4)
				{
					// XOR clears the bit only because the check above has confirmed it is set,
					// since XOR on a clear bit would set it; for a mask of 6 this gives 2 and
					// leaves the other bits untouched.
					moFieldBase.FieldTypeMask ^= 4;
				}
			}
		}

		public bool SetSystemDateAsDefault
		{
			get
			{
				return mbUseSystemDateAsStartDate;
			}

			set
			{
				mbUseSystemDateAsStartDate = value;
				if (mbUseSystemDateAsStartDate)
				{
					// Turning the mode on overwrites any fixed default with the sentinel.
					moFieldBase.DefaultValue = USE_SYSTEM_DATE_AS_STARTDATE.ToString();
				}
				else
				{
					// Turning the mode off clears the default only if it still holds the sentinel,
					// so a fixed date stored in the meantime survives, and an unset default is
					// left alone.
					if (moFieldBase.DefaultValueSet)
					{
						if (moFieldBase.DefaultValue == USE_SYSTEM_DATE_AS_STARTDATE.ToString())
						{
							moFieldBase.ResetDefaultValue();
						}
					}
				}
				mbUseSystemDateFlagChanged = true;
			}
		}

		public DateTime MaxDate
		{
			get
			{
				// MaxValue holds the limit as OADate days; this reads the base value whether or
				// not a limit exists, so use MaxDateSet to know whether it is a real limit.
				return DateTime.FromOADate(moFieldBase.MaxValue);
			}

			set
			{
				// Formatting and re-parsing the DateTime drops fractions of a second before
				// conversion to OADate days; for example, noon on a day is stored as that day's
				// whole number plus 0.5.
				moFieldBase.MaxValue = DateTime.Parse(value.ToString()).ToOADate();
			}
		}

		public DateTime MinDate
		{
			get
			{
				return DateTime.FromOADate(moFieldBase.MinValue);
			}

			set
			{
				// Stored the same way as MaxDate, so Validate can compare the two limits and the
				// default as plain numbers.
				moFieldBase.MinValue = DateTime.Parse(value.ToString()).ToOADate();
			}
		}

		public bool MaxDateSet
		{
			get
			{
				return moFieldBase.MaxValueSet;
			}
		}

		public bool MinDateSet
		{
			get
			{
				return moFieldBase.MinValueSet;
			}
		}

		public DateTime DefaultValue
		{
			get
			{
				// An unset default reads as OADate 0, the OLE Automation base date, instead of
				// throwing.
				DateTime defaultValue = DateTime.FromOADate(0);
				if (moFieldBase.DefaultValueSet)
				{
					if (moFieldBase.DefaultValue != USE_SYSTEM_DATE_AS_STARTDATE.ToString())
					{
						// A fixed default is stored as OADate text and is parsed back as a double.
						defaultValue = DateTime.FromOADate(double.Parse(moFieldBase.DefaultValue));
					}
					else
					{
						// The sentinel resolves to the current time on each read, in UTC or local
						// time according to ConvertToUTC; the parse round-trip drops fractions of
						// a second.
						if (ConvertToUTC)
						{
							defaultValue = DateTime.Parse(modDateTime.UTCNow().ToString());
						}
						else
						{
							defaultValue = DateTime.Parse(DateTime.Now.ToString());
						}
					}
				}
				return defaultValue;
			}

			set
			{
				// Stored as OADate text, so a date at 06:00 becomes its day count plus .25; the
				// value is taken as local time, so the UTC flag is cleared and the next save
				// converts it.
				moFieldBase.DefaultValue = DateTime.Parse(value.ToString()).ToOADate().ToString();
				mbDefaultValueConvertedToUTC = false;
			}
		}

		public bool IsDefaultValueSet
		{
			get
			{
				return moFieldBase.DefaultValueSet;
			}
		}

		public int OID
		{
			get
			{
				return moFieldBase.FieldID;
			}
		}

		public void ResetMaxDate()
		{
			moFieldBase.ResetMaxValue();
		}

		public void ResetMinDate()
		{
			moFieldBase.ResetMinValue();
		}

		public void ResetDefaultValue()
		{
			// While the system-date mode is on the sentinel must stay, so this call does nothing;
			// clear SetSystemDateAsDefault first.
			if (!mbUseSystemDateAsStartDate)
			{
				moFieldBase.ResetDefaultValue();
			}
		}

		public bool IsCustomField
		{
			get
			{
				return moFieldBase.IsCustomField;
			}

			set
			{
				moFieldBase.IsCustomField = value;
			}
		}

		public bool CanModifyData
		{
			get
			{
				return moFieldBase.CanModifyData;
			}

			set
			{
				moFieldBase.CanModifyData = value;
			}
		}

		public bool CanEnterData
		{
			get
			{
				return moFieldBase.CanEnterData;
			}

			set
			{
				moFieldBase.CanEnterData = value;
			}
		}

		public bool CanViewData
		{
			get
			{
				return moFieldBase.CanViewData;
			}

			set
			{
				moFieldBase.CanViewData = value;
			}
		}

		public int EntityID
		{
			get
			{
				return moFieldBase.EntityID;
			}

			set
			{
				moFieldBase.EntityID = value;
			}
		}

		public CEntityProxy SecurityLabel
		{
			get
			{
				return moFieldBase.SecurityLabel;
			}

			set
			{
				moFieldBase.SecurityLabel = value;
			}
		}

		public PublishStateEnum PublishState
		{
			get
			{
				return moFieldBase.PublishState;
			}
		}

		public bool IsEditable
		{
			get
			{
				return moFieldBase.IsEditable;
			}

			set
			{
				moFieldBase.IsEditable = value;
			}
		}

		public bool IsRecommended
		{
			get
			{
				return moFieldBase.IsRecommended;
			}

			set
			{
				moFieldBase.IsRecommended = value;
			}
		}

		public bool IsRequired
		{
			get
			{
				return moFieldBase.IsRequired;
			}

			set
			{
				moFieldBase.IsRequired = value;
			}
		}

		public bool IsSearchable
		{
			get
			{
				return moFieldBase.IsSearchable;
			}

			set
			{
				moFieldBase.IsSearchable = value;
			}
		}

		public bool IsIndexed
		{
			get
			{
				return moFieldBase.IsIndexed;
			}

			set
			{
				moFieldBase.IsIndexed = value;
			}
		}

		public string SchemaName
		{
			get
			{
				return moFieldBase.SchemaName;
			}

			set
			{
				moFieldBase.SchemaName = value;
			}
		}

		public int AttributeOf
		{
			get
			{
				return moFieldBase.AttributeOf;
			}

			set
			{
				moFieldBase.AttributeOf = value;
			}
		}

		public int DisplayMask
		{
			get
			{
				return moFieldBase.DisplayMask;
			}

			set
			{
				moFieldBase.DisplayMask = value;
			}
		}

		public DateTimeTypeMaskEnum DateTimeTypeMask
		{
			get
			{
				return (DateTimeTypeMaskEnum)(moFieldBase.FieldTypeMask & DATETIME_MASKBITS);
			}
		}

		public string Description
		{
			get
			{
				return moFieldBase.Description;
			}

			set
			{
				moFieldBase.Description = value;
			}
		}

		public string FieldName
		{
			get
			{
				return moFieldBase.FieldName;
			}

			set
			{
				moFieldBase.FieldName = value;
			}
		}

		public DBFieldTypeEnum FieldType
		{
			get
			{
				return moFieldBase.FieldType;
			}

			set
			{
				moFieldBase.FieldType = value;
			}
		}

		public CFieldGroups FieldGroups
		{
			get
			{
				return moFieldBase.FieldGroups;
			}

			set
			{
				moFieldBase.FieldGroups = value;
			}
		}

		public int FieldPosition
		{
			get
			{
				return moFieldBase.FieldPosition;
			}

			set
			{
				// Narrowed to short because the base stores the position as a short, so values
				// must fit that range.
				moFieldBase.FieldPosition = (short)value;
			}
		}



		#region "IField"

		/// <summary>
		/// The explicit IField members below are read-only views of the same base values that the
		/// public properties expose, so callers going through the interface cannot change them.
		/// </summary>
		int IField.EntityID
		{
			get
			{
				return moFieldBase.EntityID;
			}
		}

		DBFieldTypeEnum IField.FieldType
		{
			get
			{
				return moFieldBase.FieldType;
			}
		}

		string IField.Description
		{
			get
			{
				return moFieldBase.Description;
			}
		}

		PublishStateEnum IField.PublishState
		{
			get
			{
				return moFieldBase.PublishState;
			}
		}

		CFieldGroups IField.FieldGroups
		{
			get
			{
				return moFieldBase.FieldGroups;
			}
		}

		int IField.DisplayMask
		{
			get
			{
				return moFieldBase.DisplayMask;
			}
		}

		string IField.FieldName
		{
			get
			{
				return moFieldBase.FieldName;
			}
		}

		/// <summary>
		/// The interface's EntityName is taken from the base's EntityIDName.
		/// </summary>
		string IField.EntityName
		{
			get
			{
				return moFieldBase.EntityIDName;
			}
		}

		int IField.AttributeOf
		{
			get
			{
				return moFieldBase.AttributeOf;
			}
		}

		int IField.FieldPosition
		{
			get
			{
				return moFieldBase.FieldPosition;
			}
		}

		bool IField.CanModifyData
		{
			get
			{
				return moFieldBase.CanModifyData;
			}
		}

		bool IField.CanEnterData
		{
			get
			{
				return moFieldBase.CanEnterData;
			}
		}

		bool IField.CanViewData
		{
			get
			{
				return moFieldBase.CanViewData;
			}
		}

		bool IField.IsEditable
		{
			get
			{
				return moFieldBase.IsEditable;
			}
		}

		bool IField.IsRecommended
		{
			get
			{
				return moFieldBase.IsRecommended;
			}
		}

		bool IField.IsRequired
		{
			get
			{
				return moFieldBase.IsRequired;
			}
		}

		bool IField.IsCustomField
		{
			get
			{
				return moFieldBase.IsCustomField;
			}
		}

		bool IField.IsSearchable
		{
			get
			{
				return moFieldBase.IsSearchable;
			}
		}

		bool IField.IsIndexed
		{
			get
			{
				return moFieldBase.IsIndexed;
			}
		}

		bool IField.IsFulltextSearchEnabled
		{
			get
			{
				return moFieldBase.IsFulltextSearchEnabled;
			}
		}

		bool IField.IsInherited
		{
			get
			{
				return moFieldBase.IsInherited;
			}
		}

		bool IField.IsPrimaryKey
		{
			get
			{
				return moFieldBase.IsPrimaryKey;
			}
		}

		bool IField.IsPrimaryNameKey
		{
			get
			{
				return moFieldBase.IsPrimaryNameKey;
			}
		}

		bool IField.IsUnique
		{
			get
			{
				return moFieldBase.IsUnique;
			}
		}

		bool IField.IsVirtual
		{
			get
			{
				return moFieldBase.IsVirtual;
			}
		}

		string IField.SchemaName
		{
			get
			{
				return moFieldBase.SchemaName;
			}
		}

		CEntityProxy IField.SecurityLabel
		{
			get
			{
				return moFieldBase.SecurityLabel;
			}
		}

		int IField.FieldID
		{
			get
			{
				return moFieldBase.FieldID;
			}
		}

		CFieldGroup IField.AddToFieldGroup(string psGroupName)
		{
			// This wrapper, not the base, is passed, so the group refers to this CFieldDate.
			return moFieldBase.AddToFieldGroup(psGroupName, this);
		}

		bool IField.RemoveFromFieldGroup(string psGroupName)
		{
			return moFieldBase.RemoveFromGroup(psGroupName, this);
		}

		#endregion

		#region "IEntity"

		int IEntity.EntityID
		{
			get
			{
				return moFieldBase.EntityID;
			}
		}

		string IEntity.EntityIDName
		{
			get
			{
				// For IEntity the identity name is the field name, while EntityID is the owning
				// entity's ID.
				return moFieldBase.FieldName;
			}
		}

		int IEntity.EntityTypeCode
		{
			get
			{
				return 28;
			}
		}

		string IEntity.EntityTypeName
		{
			get
			{
				return string.Empty;
			}
		}

		int IEntity.MajorVersion
		{
			get
			{
				return 0;
			}
		}

		int IEntity.MinorVersion
		{
			get
			{
				return 0;
			}
		}

		#endregion

		#region "IPersistData"

		string IPersistData.ID
		{
			get
			{
				return moFieldBase.FieldID.ToString();
			}
		}

		int IPersistData.IsDirty
		{
			get
			{
				// The result is nonzero when the base is dirty or the system-date flag has
				// changed; OR with -1 gives -1 whatever the base returns.
				return ((IPersistData)moFieldBase).IsDirty | (mbUseSystemDateFlagChanged ? -1 : 0);
			}
		}

		IPersistContext IPersistData.PersistContext
		{
			get
			{
				return moPersistCtx;
			}

			set
			{
				// The same context is handed to the base, so the wrapper and the base share one
				// context.
				moPersistCtx = value;
				((IPersistData)moFieldBase).PersistContext = moPersistCtx;
			}
		}

		ObjectStatus IPersistData.Status
		{
			get
			{
				return ((IPersistData)moFieldBase).Status;
			}
		}

		void IPersistData.Delete()
		{
			((IPersistData)moFieldBase).Delete();
		}

		void IPersistData.ResetDirty()
		{
			((IPersistData)moFieldBase).ResetDirty();
			mbUseSystemDateFlagChanged = false;
		}

		bool IPersistData.Validate()
		{
			// Base checks run first and a failure returns at once; the date check then applies
			// only when a limit and a fixed default both exist, because the sentinel has no date
			// to compare.
			bool IPersistData_Validate = default;
			double dDefaultValue = 0;

			IPersistData_Validate = ((IPersistData)moFieldBase).Validate();
			if (!IPersistData_Validate)
				return IPersistData_Validate;

			IPersistData_Validate = false;
			if (moFieldBase.MaxValueSet || moFieldBase.MinValueSet)
			{
				if (moFieldBase.DefaultValueSet && !mbUseSystemDateAsStartDate)
				{
					// The stored OADate text is parsed and compared as days against the limits;
					// with MaxValue 45000, a default of 45001.5 raises error 8218 and the method
					// returns false.
					dDefaultValue = DateTime.FromOADate(double.Parse(moFieldBase.DefaultValue)).ToOADate();

					if (moFieldBase.MaxValueSet && (dDefaultValue > moFieldBase.MaxValue))
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_DEFAULTVALUE_EXCEED_MAX_VALUE, "CFieldDate:Validate ");
						return IPersistData_Validate;
					}

					// The same comparison against MinValue raises 8219 when the default falls
					// before the lower limit.
					if (moFieldBase.MinValueSet && (dDefaultValue < moFieldBase.MinValue))
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_DEFAULTVALUE_EXCEED_MIN_VALUE, "CFieldDate:Validate ");
						return IPersistData_Validate;
					}
				}
			}

			return true;
		}

		void IPersistData.Update(bool pbValidate)
		{
			IPersistData poFieldBase = moFieldBase;
			// The stored default is prepared before validation and saving: the sentinel is written
			// back, or a fixed local default is moved to UTC using the session time zone exactly
			// once.
			if (moFieldBase.DefaultValueSet)
			{
				if (mbUseSystemDateAsStartDate)
				{
					moFieldBase.DefaultValue = USE_SYSTEM_DATE_AS_STARTDATE.ToString();
				}
				else if (ConvertToUTC && !mbDefaultValueConvertedToUTC)
				{
					// The persist context must be an IDB with a Session here, otherwise the cast
					// throws InvalidCastException.
					IDB oIDB = (IDB)moPersistCtx;
					moFieldBase.DefaultValue = modDateTime.tzLocalToUTC(DateTime.FromOADate(double.Parse(moFieldBase.DefaultValue)), oIDB.Session.TZ).ToOADate().ToString();
					mbDefaultValueConvertedToUTC = true;
				}

			}
			// When validation fails, the method returns before the base is called.
			if (pbValidate)
			{
				if (!((IPersistData)this).Validate())
				{
					return;
				}
			}
			// The base is called with false because validation has already run here when it was
			// requested.
			poFieldBase.Update(false);
		}

		void IPersistData.Load(IArguments poArgument)
		{
			((IPersistData)moFieldBase).Load(poArgument);
			if (poArgument is CLoadAttributeMetaData)
			{
				// Only attribute-metadata loads rebuild the flags: a stored sentinel turns
				// system-date mode back on, and a UTC field with a default is treated as already
				// converted so the next save does not shift it.
				mbUseSystemDateAsStartDate = moFieldBase.DefaultValue == USE_SYSTEM_DATE_AS_STARTDATE.ToString();
				mbDefaultValueConvertedToUTC = ConvertToUTC && IsDefaultValueSet;
			}
		}

		void IPersistData.Insert(bool pbValidate)
		{
			IPersistData poFieldBase = moFieldBase;
			// Performs the same default preparation as Update, so a new field's default is
			// inserted in its final form.
			if (moFieldBase.DefaultValueSet)
			{
				if (mbUseSystemDateAsStartDate)
				{
					moFieldBase.DefaultValue = USE_SYSTEM_DATE_AS_STARTDATE.ToString();
				}
				else if (ConvertToUTC && !mbDefaultValueConvertedToUTC)
				{
					IDB oIDB = (IDB)moPersistCtx;
					moFieldBase.DefaultValue = modDateTime.tzLocalToUTC(DateTime.FromOADate(double.Parse(moFieldBase.DefaultValue)), oIDB.Session.TZ).ToOADate().ToString();
					mbDefaultValueConvertedToUTC = true;
				}
			}
			if (pbValidate)
			{
				if (!((IPersistData)this).Validate())
				{
					return;
				}
			}
			poFieldBase.Insert(false);
		}

		#endregion
	}
}
