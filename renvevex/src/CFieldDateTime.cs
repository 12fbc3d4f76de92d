/*
 * Models a date/time field definition on top of a CFieldBase, which stores every setting. It adds
 * minimum and maximum dates kept as OLE Automation day numbers, a default that is either a fixed
 * date or a sentinel meaning "now", and an option bit that makes defaults UTC. The properties and
 * the explicit IField and IEntity members only read or write the base. Insert and Update first
 * rewrite the stored default: they reassert the sentinel, or convert a fixed date from the session
 * time zone to UTC once. Then, if asked, they run this class's range check and hand off to the
 * base with validation off.
 */
using System;
using dmsHelper;

namespace renvevex
{
	public class CFieldDateTime: IField, IPersistData, IEntity
	{
		/// <summary>
		/// Sentinel default, stored in the base as the text "-1". The getter, Validate and Load
		/// compare against that text rather than a number, so it must keep the same string form
		/// everywhere.
		/// </summary>
		const int	USE_SYSTEM_DATE_AS_STARTDATE = -1;

		// Hold the bit mask for datetime specific options
		// such as startdate & enddate vs just date only.
		const int DATETIME_MASKBITS = 7;	// 0 0 1 1 1 

		/// <summary>
		/// Must be an IDB when Insert or Update convert the default to UTC, because both cast it to
		/// reach the session time zone.
		/// </summary>
		private IPersistContext	moPersistCtx;

#region ImplementationFields
		/// <summary>
		/// Mirrors whether the stored default is the sentinel; Load restores it from the loaded
		/// default.
		/// </summary>
		private bool					mbUseSystemDateAsStartDate;
		/// <summary>
		/// Set by every write to SetSystemDateAsDefault and folded into IsDirty. ResetDirty clears
		/// it.
		/// </summary>
		private bool					mbUseSystemDateFlagChanged;
		/// <summary>
		/// True once the stored default is in UTC, so repeated Insert or Update calls don't shift
		/// it again. The DefaultValue setter clears it and Load sets it.
		/// </summary>
		private bool					mbDefaultValueConvertedToUTC;
		private CFieldBase				moFieldBase;
		private string					msObjectSpaceID=string.Empty;
#endregion

		public CFieldDateTime()
		{
			moFieldBase = new CFieldBase();
			moFieldBase.FieldType = DBFieldTypeEnum.ftDateTime;		// NOTE THAT this is a vital piece of info which cannot be changed
																// after field is created.
			moFieldBase.HasListData = false;
			moFieldBase.AutoGenerate = false;
			moFieldBase.AllowMultipleSelection = false;
			mbUseSystemDateAsStartDate = false;
			mbUseSystemDateFlagChanged = false;
		}

#region Properties
		public CFieldGroups			FieldGroups
		{ get{
			return moFieldBase.FieldGroups;
		}}

		public bool					ConvertToUTC
		{ get{
			// True only when the ConvertToUTC bit is set in FieldTypeMask; other mask bits are
			// ignored.
			return (moFieldBase.FieldTypeMask & (int)DateTimeTypeMaskEnum.ConvertToUTC) == (int)DateTimeTypeMaskEnum.ConvertToUTC;
		}
			set{
			if (value)
			{
				moFieldBase.FieldTypeMask |= (int)DateTimeTypeMaskEnum.ConvertToUTC;
			}
			else
			{
				// XOR toggles the bit, so it is applied only after confirming the bit is set. On a
				// clear bit XOR would turn UTC conversion on instead.
				if ((moFieldBase.FieldTypeMask & (int)DateTimeTypeMaskEnum.ConvertToUTC) == (int)DateTimeTypeMaskEnum.ConvertToUTC)
				{
					moFieldBase.FieldTypeMask ^= (int)DateTimeTypeMaskEnum.ConvertToUTC;
				}
			}}}

		public string				Description
		{ get{
			return moFieldBase.Description;
		}
		set{ 
			moFieldBase.Description = value;
		}}
		
		public PublishStateEnum		PublishState
		{get{
			return moFieldBase.PublishState;
		}}

		public string				SchemaName
		{get{
			return moFieldBase.SchemaName;
		}}
		
		/// <summary>
		/// Setting true stores the sentinel as the default. Setting false removes the default only
		/// when it still holds the sentinel, so a fixed date stays untouched.
		/// </summary>
		public bool					SetSystemDateAsDefault
		{ get{
			return mbUseSystemDateAsStartDate;
		}
		set{
			mbUseSystemDateAsStartDate = value;

			if (mbUseSystemDateAsStartDate)
			{
				// Replaces any fixed default date already stored.
				moFieldBase.DefaultValue = USE_SYSTEM_DATE_AS_STARTDATE.ToString();
			}
			else
			{
				if (moFieldBase.DefaultValueSet)
				{
					if (moFieldBase.DefaultValue == USE_SYSTEM_DATE_AS_STARTDATE.ToString())
					{
						moFieldBase.ResetDefaultValue();
					}
				}
			}

			mbUseSystemDateFlagChanged = true;
		}}

		/// <summary>
		/// Dates round-trip as OADate doubles, whole days plus a day fraction. For example,
		/// 45000.75 is 18:00 on day 45000.
		/// </summary>
		public DateTime				MaxDate
		{ get{
			return DateTime.FromOADate(moFieldBase.MaxValue);
		}
		set{
			moFieldBase.MaxValue = value.ToOADate();
		}}

		public DateTime				MinDate
		{ get{
			return DateTime.FromOADate(moFieldBase.MinValue);
		}
		set{
			moFieldBase.MinValue = value.ToOADate();
		}}

		public bool					MaxDateSet
		{ get{
			return moFieldBase.MaxValueSet;
		}}

		public bool					MinDateSet
		{ get{
			return moFieldBase.MinValueSet;
		}}

		/// <summary>
		/// An unset default yields the OADate zero date. A fixed default is parsed as an OADate
		/// number. The sentinel resolves to the current time at each read, as UTC when ConvertToUTC
		/// is on.
		/// </summary>
		public DateTime				DefaultValue
		{ get{
			DateTime value = DateTime.FromOADate(0D);
			if (moFieldBase.DefaultValueSet)
			{
				if (moFieldBase.DefaultValue != USE_SYSTEM_DATE_AS_STARTDATE.ToString())
				{
					value = DateTime.FromOADate(double.Parse(moFieldBase.DefaultValue));
				}
				else
				{
					if (this.ConvertToUTC)
					{
						value = modDateTime.UTCNow();
					}
					else
					{
						value = DateTime.Now;
					}
				}
			}
 			return value;
		}
		set{
			// Stores the date as an OADate number string. Clearing the converted flag makes the
			// next Insert or Update convert this new value to UTC if ConvertToUTC is set.
			moFieldBase.DefaultValue = value.ToOADate().ToString();
			this.mbDefaultValueConvertedToUTC = false;
		}}

		public bool					IsDefaultValueSet
		{ get{
			return moFieldBase.DefaultValueSet;
		}		}
		
		public int					OID
		{ get{
			return moFieldBase.FieldID;
		}}
		
		public int					EntityID
		{ get{
			return moFieldBase.EntityID;
		}}
		
		public string				FieldName
		{ get{
			return moFieldBase.FieldName;
		}
		set{
			moFieldBase.FieldName = value;
		}}
		
		public int					FieldPosition
		{ get{
			return moFieldBase.FieldPosition;
		}
		set{
			// Narrowed to short, so positions outside -32768..32767 don't survive the round trip.
			moFieldBase.FieldPosition = (short) value;
		}}
		
		public DBFieldTypeEnum		FieldType
		{ get{
			return moFieldBase.FieldType;
		}}

		public int					DisplayMask
		{ get{
			return moFieldBase.DisplayMask;
		}
		set{
			moFieldBase.DisplayMask = value;
		}}

		public DateTimeTypeMaskEnum	DateTimeTypeMask
		{ get{
			// Keeps only the low three bits of FieldTypeMask, so option bits above them don't leak
			// into the returned type.
			return (DateTimeTypeMaskEnum) (moFieldBase.FieldTypeMask & DATETIME_MASKBITS);
		}}

		public CEntityProxy			SecurityLabel
		{ get{
			return moFieldBase.SecurityLabel;
		}}

		public bool					IsEditable
		{ get{
			return moFieldBase.IsEditable;
		}set{
			moFieldBase.IsEditable = value;
		}}

		public bool					IsRecommended
		{ get{
			return moFieldBase.IsRecommended;
		}set{
			moFieldBase.IsRecommended = value;
		}}

		public bool					IsRequired
		{ get{
			return moFieldBase.IsRequired;
		}set{
			moFieldBase.IsRequired = value;
		}}

		public bool					IsSearchable
		{ get{
			return moFieldBase.IsSearchable;
		}set{
			moFieldBase.IsSearchable = value;
		}}

		public bool					IsIndexed
		{ get{
			return moFieldBase.IsIndexed;
		}set{
			moFieldBase.IsIndexed = value;
		}}

		public bool					IsCustomField
		{ get{
			return moFieldBase.IsCustomField;
		}}

		public bool					CanModifyData
		{ get{
			return moFieldBase.CanModifyData;
		}}

		public bool					CanEnterData	
		{ get{
			return moFieldBase.CanEnterData;
		}}

		public bool					CanViewData	
		{ get{
			return moFieldBase.CanViewData;
		}}

		public int					AttributeOf
		{ get{
			return moFieldBase.AttributeOf;
		}}
#endregion

#region Methods
		public void	ResetMaxDate()
		{
			moFieldBase.ResetMaxValue();
		}

		public void	ResetMinDate()
		{
			moFieldBase.ResetMinValue();
		}

		public void ResetDefaultValue()
		{
			// While the system-date flag is on this does nothing, so the sentinel survives. Set
			// SetSystemDateAsDefault to false first to clear it.
			if (mbUseSystemDateAsStartDate == false)
			{
				moFieldBase.ResetDefaultValue();
			}
		}
#endregion

#region IField Interface
		string IField.EntityName
		{ get{
			return moFieldBase.EntityIDName;
		}}

		int IField.EntityID
		{	get{
			return moFieldBase.EntityID;
		}}

		CFieldGroups IField.FieldGroups
		{ get{
			return moFieldBase.FieldGroups;
		}}

		int IField.AttributeOf
		{ get{
			return moFieldBase.AttributeOf;
		}}

		string IField.Description
		{ get{
			return moFieldBase.Description;
		}}

		int IField.DisplayMask
		{ get{
			return moFieldBase.DisplayMask;
		}}

		int IField.FieldID
		{	get{
			return moFieldBase.FieldID;
		}}

		string IField.FieldName
		{ get{
			return moFieldBase.FieldName;
		}}

		int IField.FieldPosition
		{ get{
			return moFieldBase.FieldPosition;
		}}

		DBFieldTypeEnum IField.FieldType
		{ get{
			return moFieldBase.FieldType;
		}}

		bool IField.CanModifyData
		{ get{
			return moFieldBase.CanModifyData;
		}}

		bool IField.CanEnterData	
		{ get{
			return moFieldBase.CanEnterData;
		}}

		bool IField.CanViewData	
		{ get{
			return moFieldBase.CanViewData;
		}}

		bool IField.IsEditable
		{	get{
			return moFieldBase.IsEditable;
		}}

		CEntityProxy IField.SecurityLabel
		{ get{
			return moFieldBase.SecurityLabel;
		}}

		bool IField.IsUnique
		{ get{
			return moFieldBase.IsUnique;
		}}

		bool IField.IsVirtual
		{ get{
			return moFieldBase.IsVirtual;
		}}

		bool IField.IsRecommended
		{ get{
			return moFieldBase.IsRecommended;
		}}

		bool IField.IsRequired
		{ get{
			return moFieldBase.IsRequired;
		}}

		bool IField.IsCustomField
		{ get{
			return moFieldBase.IsCustomField;
		}}

		bool IField.IsIndexed
		{ get{
			return moFieldBase.IsIndexed;
		}}

		bool IField.IsSearchable
		{ get{
			return moFieldBase.IsSearchable;
		}}

		bool IField.IsFulltextSearchEnabled
		{	get{
			return moFieldBase.IsFulltextSearchEnabled;
		}}

		bool IField.IsInherited
		{ get{
			return moFieldBase.IsInherited;
		}}

		bool IField.IsPrimaryKey
		{ get{
			return moFieldBase.IsPrimaryKey;
		}}

		bool IField.IsPrimaryNameKey
		{ get{
			return moFieldBase.IsPrimaryNameKey;
		}}

		PublishStateEnum IField.PublishState
		{get{
			return moFieldBase.PublishState;
		}}

		string IField.SchemaName
		{get{
			return moFieldBase.SchemaName;
		}}
		
		CFieldGroup IField.AddToFieldGroup(string psGroupName)
		{
			return moFieldBase.AddToFieldGroup(psGroupName, this);
		}
		
		bool IField.RemoveFromFieldGroup(string psGroupName)
		{
			return moFieldBase.RemoveFromGroup(psGroupName, this);
		}
#endregion

#region IEntity Interface (this is needed as IField and IEntity are tied together during import/export process).
		int IEntity.EntityTypeCode
		{	get{
			return (int)EntityTypeEnum.etField;
		}}

		string IEntity.EntityTypeName
		{	get{
			return string.Empty;
		}}

		/// <summary>
		/// For IEntity the field itself is the entity, so this returns FieldID, whereas
		/// IField.EntityID returns the owning entity's ID.
		/// </summary>
		int IEntity.EntityID
		{	get{
			return moFieldBase.FieldID;
		}}

		string IEntity.EntityIDName
		{	get{
			return moFieldBase.FieldName;
		}}

		int IEntity.MajorVersion
		{	get{
			return 0;
		}}
		int IEntity.MinorVersion
		{	get{
			return 0;
		}}
#endregion

#region IPersistData Interface
		string IPersistData.ID
		{	get{
			return moFieldBase.FieldID.ToString();
		}}

		int IPersistData.IsDirty
		{	get{
			// OR-ing with -1 sets every bit, so a changed system-date flag makes the result
			// nonzero whatever the base reports.
			return ((IPersistData)moFieldBase).IsDirty | (mbUseSystemDateFlagChanged ? -1 : 0);
		}}

		IPersistContext IPersistData.PersistContext
		{ get{
			return moPersistCtx;
		}
		set{
			// The base receives the same context, so its own persistence runs against it.
			moPersistCtx = value;
			((IPersistData)moFieldBase).PersistContext = moPersistCtx;
		}}

		ObjectStatus IPersistData.Status
		{ get{
			return ((IPersistData)moFieldBase).Status;
		}}

		void IPersistData.Delete()
		{
			((IPersistData)moFieldBase).Delete();
		}

		void IPersistData.ResetDirty()
		{
			((IPersistData)moFieldBase).ResetDirty();
			mbUseSystemDateFlagChanged = false;
		}

		/// <summary>
		/// Runs the base checks first, then checks that a fixed default lies inside any set bound.
		/// If RaiseError returns, the method returns false.
		/// </summary>
		bool IPersistData.Validate()
		{
			bool	bValidate;
			double	dblDefaultDate;

			// Do datetime schema specific validation
			bValidate = ((IPersistData)moFieldBase).Validate();

			if (!bValidate)
			{
				return bValidate;
			}

			bValidate = false;

			if (moFieldBase.MaxValueSet || moFieldBase.MinValueSet)
			{
				// The sentinel is skipped because "-1" parsed as a day number is not a real date
				// and would fail any minimum check.
				if (moFieldBase.DefaultValueSet &&
					mbUseSystemDateAsStartDate == false)
				{
					// Example: MaxValue 45000 and default 45000.5 fails the max check; MinValue
					// 45001 with the same default fails the min check.
					dblDefaultDate = double.Parse(moFieldBase.DefaultValue);
					if ((moFieldBase.MaxValueSet && dblDefaultDate > moFieldBase.MaxValue))
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_DEFAULTVALUE_EXCEED_MAX_VALUE,"CFieldDateTime:Validate ");
						return bValidate;
					}

					if ((moFieldBase.MinValueSet && dblDefaultDate < moFieldBase.MinValue))
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_DEFAULTVALUE_EXCEED_MIN_VALUE,"CFieldDateTime:Validate ");
						return bValidate;
					}
				}
			}

			return true;
		}

		void IPersistData.Update(bool pbValidate)
		{
			IPersistData	oData =(IPersistData)moFieldBase;

			// The default is normalised before validation, so Validate sees the value that will be
			// written.
			if (moFieldBase.DefaultValueSet)
			{
				if (mbUseSystemDateAsStartDate)
				{
					moFieldBase.DefaultValue = USE_SYSTEM_DATE_AS_STARTDATE.ToString();
				}
				else
				{
					// Converts only once per assigned value. Calling Update twice without changing
					// the default leaves it as the first conversion made it.
					if (this.ConvertToUTC && !mbDefaultValueConvertedToUTC)
					{
						IDB	oPersistCtx = (IDB) moPersistCtx;

						moFieldBase.DefaultValue = modDateTime.tzLocalToUTC(
							DateTime.FromOADate(double.Parse(
							moFieldBase.DefaultValue)),
							oPersistCtx.Session.TZ).ToOADate().ToString();
						mbDefaultValueConvertedToUTC = true;
					}
				}
			}

			if (pbValidate)
			{
				if (!((IPersistData)this).Validate())
				{
					return;
				}
			}

			// Validation already ran above through this class, so the base is told not to repeat
			// it.
			oData.Update(false);
		}

		void IPersistData.Load(IArguments poArgument)
		{
			((IPersistData)moFieldBase).Load(poArgument);

			// If the argument is the attribute meta data we can do some
			// extra checking.

			if (poArgument is CLoadAttributeMetaData)
			{
				// The stored default alone tells whether the sentinel was saved, so the flag is
				// rebuilt from it.
				mbUseSystemDateAsStartDate = (moFieldBase.DefaultValue == USE_SYSTEM_DATE_AS_STARTDATE.ToString());
				// A default loaded with ConvertToUTC on was converted when it was saved, so it is
				// marked done to avoid a second conversion.
				this.mbDefaultValueConvertedToUTC = (this.ConvertToUTC && this.IsDefaultValueSet);
			}
		}

		/// <summary>
		/// Follows the same default normalisation and validation order as Update, then inserts
		/// through the base.
		/// </summary>
		void IPersistData.Insert(bool pbValidate)
		{
			IPersistData	oData = moFieldBase;

			if (moFieldBase.DefaultValueSet)
			{
				if (mbUseSystemDateAsStartDate)
				{
					moFieldBase.DefaultValue = USE_SYSTEM_DATE_AS_STARTDATE.ToString();
				}
				else
				{
					if (this.ConvertToUTC && !mbDefaultValueConvertedToUTC)
					{
						IDB	oPersistCtx = (IDB) moPersistCtx;

						moFieldBase.DefaultValue = modDateTime.tzLocalToUTC(
							DateTime.FromOADate(double.Parse(
							moFieldBase.DefaultValue)),
							oPersistCtx.Session.TZ).ToOADate().ToString();

						mbDefaultValueConvertedToUTC = true;
					}
				}
			}

			if (pbValidate)
			{
				if (!((IPersistData)this).Validate())
				{
					oData = null;
					return;
				}
			}

			oData.Insert(false);
		}
#endregion
	}	
}
