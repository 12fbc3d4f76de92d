/*
 * Describes a large-text metadata field by handing all state to an inner CFieldBase. It reuses the
 * base's numeric MaxValue and MinValue as character-count limits and keeps DefaultValue as plain
 * text. Validate runs the base checks, then confirms the limits are in order and the default's
 * length lies between them. Insert and Update run Validate when asked and then call the base with
 * false. Many flags have no public setter here, and IEntity.EntityID reports the field's own ID.
 */
using System;

using dmsHelper;

namespace renvevex
{
	public class CFieldLargeText : IField, IPersistData, IEntity
	{
		private IPersistContext moPersistCtx;
		/// <summary>
		/// All field state lives here, and the properties and interface members read and write it
		/// directly.
		/// </summary>
		private CFieldBase moFieldBase;
		private string msObjectSpaceID;

		public CFieldLargeText()
		{
			// Fixes the type to large text and switches off list data, multiple selection,
			// auto-generation and indexing; StepValue -1 and an empty LastGeneratedValue give the
			// generator settings fixed values.
			moFieldBase = new CFieldBase();
			moFieldBase.FieldType = DBFieldTypeEnum.ftLargeText;
			moFieldBase.HasListData = false;
			moFieldBase.AllowMultipleSelection = false;
			moFieldBase.AutoGenerate = false;
			moFieldBase.LastGeneratedValue = string.Empty;
			moFieldBase.StepValue = -1;
			moFieldBase.IsIndexed = false;
			msObjectSpaceID = string.Empty;
		}

		public int MaxLength
		{
			get
			{
				// The limit is kept in the base's floating-point MaxValue; Convert.ToInt32 rounds
				// to nearest with ties to even, so 2.5 reads back as 2, while whole numbers stored
				// through the setter come back exactly.
				return Convert.ToInt32(moFieldBase.MaxValue);
			}

			set
			{
				moFieldBase.MaxValue = value;
			}
		}

		public int MinLength
		{
			get
			{
				return Convert.ToInt32(moFieldBase.MinValue);
			}

			set
			{
				moFieldBase.MinValue = value;
			}
		}

		public bool MaxLengthSet
		{
			get
			{
				return moFieldBase.MaxValueSet;
			}
		}

		public bool MinLengthSet
		{
			get
			{
				return moFieldBase.MinValueSet;
			}
		}

		public string DefaultValue
		{
			get
			{
				// The default is plain text with no conversion; Validate checks its length against
				// the limits.
				return moFieldBase.DefaultValue;
			}

			set
			{
				moFieldBase.DefaultValue = value;
			}
		}

		public bool IsDefaultValueSet
		{
			get
			{
				return moFieldBase.DefaultValueSet;
			}
		}

		public PublishStateEnum PublishState
		{
			get
			{
				return moFieldBase.PublishState;
			}
		}

		public int OID
		{
			get
			{
				return moFieldBase.FieldID;
			}
		}

		public CFieldGroups FieldGroups
		{
			get
			{
				return moFieldBase.FieldGroups;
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

		/// <summary>
		/// The permission flags have no setter on this class, so they change only through the base.
		/// </summary>
		public bool CanModifyData
		{
			get
			{
				return moFieldBase.CanModifyData;
			}
		}

		public bool CanEnterData
		{
			get
			{
				return moFieldBase.CanEnterData;
			}
		}

		public bool CanViewData
		{
			get
			{
				return moFieldBase.CanViewData;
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

		public int AttributeOf
		{
			get
			{
				return moFieldBase.AttributeOf;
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

		public bool IsFulltextSearchEnabled
		{
			get
			{
				return moFieldBase.IsFulltextSearchEnabled;
			}

			set
			{
				moFieldBase.IsFulltextSearchEnabled = value;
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

		/// <summary>
		/// The schema name is read-only on this class.
		/// </summary>
		public string SchemaName
		{
			get
			{
				return moFieldBase.SchemaName;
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


		public void ResetMaxLength()
		{
			moFieldBase.ResetMaxValue();
		}

		public void ResetMinLength()
		{
			moFieldBase.ResetMinValue();
		}

		public void ResetDefaultValue()
		{
			moFieldBase.ResetDefaultValue();
		}

		public CEntityProxy SecurityLabel
		{
			get
			{
				return moFieldBase.SecurityLabel;
			}
		}



		#region "IField"  

		/// <summary>
		/// The explicit IField members below are read-only views of the same base values.
		/// </summary>
		CEntityProxy IField.SecurityLabel
		{
			get
			{
				return moFieldBase.SecurityLabel;
			}
		}

		string IField.SchemaName
		{
			get
			{
				return moFieldBase.SchemaName;
			}
		}

		CFieldGroups IField.FieldGroups
		{
			get
			{
				return moFieldBase.FieldGroups;
			}
		}

		string IField.Description
		{
			get
			{
				return moFieldBase.Description;
			}
		}

		int IField.AttributeOf
		{
			get
			{
				return moFieldBase.AttributeOf;
			}
		}

		int IField.DisplayMask
		{
			get
			{
				return moFieldBase.DisplayMask;
			}
		}

		int IField.FieldID
		{
			get
			{
				return moFieldBase.FieldID;
			}
		}

		string IField.FieldName
		{
			get
			{
				return moFieldBase.FieldName;
			}
		}

		int IField.FieldPosition
		{
			get
			{
				return moFieldBase.FieldPosition;
			}
		}

		DBFieldTypeEnum IField.FieldType
		{
			get
			{
				return moFieldBase.FieldType;
			}
		}

		bool IField.IsIndexed
		{
			get
			{
				return moFieldBase.IsIndexed;
			}
		}

		bool IField.IsRecommended
		{
			get
			{
				return moFieldBase.IsRecommended;
			}
		}

		bool IField.IsFulltextSearchEnabled
		{
			get
			{
				return moFieldBase.IsFulltextSearchEnabled;
			}
		}

		bool IField.IsEditable
		{
			get
			{
				return moFieldBase.IsEditable;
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

		bool IField.IsUnique
		{
			get
			{
				return moFieldBase.IsUnique;
			}
		}

		bool IField.IsSearchable
		{
			get
			{
				return moFieldBase.IsSearchable;
			}
		}

		bool IField.IsVirtual
		{
			get
			{
				return moFieldBase.IsVirtual;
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

		string IField.EntityName
		{
			get
			{
				return moFieldBase.EntityIDName;
			}
		}

		int IField.EntityID
		{
			get
			{
				return moFieldBase.EntityID;
			}
		}

		PublishStateEnum IField.PublishState
		{
			get
			{
				return moFieldBase.PublishState;
			}
		}

		CFieldGroup IField.AddToFieldGroup(string psGroupName)
		{
			// This wrapper, not the base, is passed, so the group refers to this CFieldLargeText.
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
				// Here IEntity.EntityID is the field's FieldID, not the owning entity's ID that
				// the public EntityID property returns.
				return moFieldBase.FieldID;
			}
		}

		string IEntity.EntityIDName
		{
			get
			{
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
				// Dirty state comes only from the base, because this class adds no flags of its
				// own.
				return ((IPersistData)moFieldBase).IsDirty;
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

		void IPersistData.Insert(bool pbValidate)
		{
			IPersistData poFieldBase = moFieldBase;
			// When asked, the full Validate runs first and a failure returns without inserting;
			// the base then receives false because validation has already run here.
			if (pbValidate)
			{
				if (!((IPersistData)this).Validate())
				{
					return;
				}
			}
			poFieldBase.Insert(false);
		}

		void IPersistData.Load(IArguments poArgument)
		{
			((IPersistData)moFieldBase).Load(poArgument);
		}

		void IPersistData.ResetDirty()
		{
			((IPersistData)moFieldBase).ResetDirty();
		}

		void IPersistData.Update(bool pbValidate)
		{
			// Follows the same order as Insert: an optional full validation, then the base update
			// with false.
			IPersistData poFieldBase = moFieldBase;
			if (pbValidate)
			{
				if (!((IPersistData)this).Validate())
				{
					return;
				}
			}
			poFieldBase.Update(false);
		}

		bool IPersistData.Validate()
		{
			bool IPersistData_Validate = default;
			int iDefaultValueLength = 0;

			// Base checks run first and a failure returns false at once; after that the variable
			// stays true, so a later check only has to return it after raising its error.
			IPersistData_Validate = ((IPersistData)moFieldBase).Validate();
			if (!IPersistData_Validate)
				return IPersistData_Validate;

			// When both limits are set they must be in order, so MinLength 20 with MaxLength 10
			// raises 8214 with the field name.
			if (moFieldBase.MaxValueSet && moFieldBase.MinValueSet && (moFieldBase.MaxValue < moFieldBase.MinValue))
			{
				modErrorHandling.RaiseError(8214, "CFieldLargeText:IPersistData_Validate ", moFieldBase.FieldName);
				return IPersistData_Validate;
			}

			if (moFieldBase.DefaultValueSet)
			{
				// Length counts UTF-16 code units, so a character outside the basic plane counts
				// as two; with MaxLength 10, the 11-character "hello world" raises 8215.
				iDefaultValueLength = moFieldBase.DefaultValue.Length;
				if (moFieldBase.MaxValueSet && (iDefaultValueLength > moFieldBase.MaxValue))
				{
					modErrorHandling.RaiseError(8215, "CFieldLargeText:IPersistData_Validate ", moFieldBase.FieldName);
					return IPersistData_Validate;
				}

				if (moFieldBase.MinValueSet)
				{
					// A default shorter than MinLength raises 8216; an unset default skips both
					// length checks.
					if (iDefaultValueLength < moFieldBase.MinValue)
					{
						modErrorHandling.RaiseError(8216, "CFieldLargeText:IPersistData_Validate ", moFieldBase.FieldName);
						return IPersistData_Validate;
					}
				}
			}

			// Reaching this point means every check passed, and the variable still holds the
			// base's true result.
			return IPersistData_Validate;
		}

		#endregion
	}
}
