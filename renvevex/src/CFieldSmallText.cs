using dmsHelper;
using System;

namespace renvevex
{
public class CFieldSmallText : IField, dmsHelper.IPersistData, IEntity
	{
		/// <summary>
		/// Codes stored in CFieldBase.AutoGenerateConst. This class only ever writes the two
		/// DONTASK values.
		/// </summary>
		private const int ASK_WHILE_NEW = 1;
		private const int DONTASK_WHILE_NEW = 2;
		private const int ASK_WHILE_SAVE = 3;
		private const int DONTASK_WHILE_SAVE = 4;


		private dmsHelper.IPersistContext moPersistCtx;
		/// <summary>
		/// Kept positive in memory. The sign of the stored StepValue tells whether an explicit
		/// start value was saved with it.
		/// </summary>
		private int mlStepValue;
		/// <summary>
		/// Set by the AutoGenerateStartValue setter. Update copies the start value into the base
		/// only when this flag is true.
		/// </summary>
		private bool mbStartValueChanged;
		/// <summary>
		/// Set whenever AutoGenerate is assigned. Update then discards a pending start value if
		/// auto-generation is now off.
		/// </summary>
		private bool mbAutoGenOptionChanged;
		private CFieldBase moFieldBase;
		private string msObjectSpaceID = System.String.Empty;
		/// <summary>
		/// Pending start value. It is empty when none is pending and is cleared after every Insert
		/// and Update.
		/// </summary>
		private string msStartValue = System.String.Empty;


		/// <summary>
		/// Defaults to a 255-character limit with auto-generation off and no step.
		/// </summary>
		public CFieldSmallText ()
		{				

			moFieldBase = new CFieldBase();
			moFieldBase.FieldType = DBFieldTypeEnum.ftSmallText;
			moFieldBase.HasListData = false;
			moFieldBase.AllowMultipleSelection = false;
			moFieldBase.FieldSize = 255;
			moFieldBase.MaxValue = 255d;
			moFieldBase.AutoGenerate = false;
			moFieldBase.LastGeneratedValue = System.String.Empty;
			moFieldBase.StepValue = 0;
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
		
		public string AutoGenerateStartValue
		{
			// Returns string.Empty unless auto-generation is on and a mask is set. Without a
			// pending start value, the getter previews what CValueGenerator would produce from the
			// mask and step.
			get
			{
				string vSelected = string.Empty;
				CValueGenerator poGenerator = null;

				if (moFieldBase.AutoGenerate == true && moFieldBase.EditMask.Length > 0)
				{
					if (string.IsNullOrEmpty(msStartValue))
					{
						poGenerator = new CValueGenerator();
						vSelected = poGenerator.GenerateValue(moFieldBase.EditMask, mlStepValue);
					}
					else
                    {
						vSelected = msStartValue;
                    }
				}
				return vSelected;
			}
			set
			{
				msStartValue = value;
				mbStartValueChanged = true;
			}
		}
		
		public string LastAutoGenerateValue
		{
			// Prefers the value stored in the base and falls back to the start value, or to its
			// preview.
			get
			{
				if (!string.IsNullOrEmpty(moFieldBase.LastGeneratedValue))
				{
					return moFieldBase.LastGeneratedValue;
				}
				return AutoGenerateStartValue;

			}
		}
		
		public int AutoGenerateIncrementBy
		{
			get
			{
				return mlStepValue;
			}
			set
			{
				mlStepValue = value;

			}
		}
		
		public string AutoGenerateEditMask
		{
			get
			{
				return moFieldBase.EditMask;
			}
			set
			{
				moFieldBase.EditMask = value;
			}
		}
		
		public bool AutoGenerateValueOnsave
		{
			// True only when the stored code is DONTASK_WHILE_SAVE. Assigning false stores
			// DONTASK_WHILE_NEW, and the ASK codes also read back as false.
			get
			{
				return moFieldBase.AutoGenerateConst == DONTASK_WHILE_SAVE;
			}
			set
			{
				if (value == true)
				{
					moFieldBase.AutoGenerateConst = DONTASK_WHILE_SAVE;
				}
				else
				{
					moFieldBase.AutoGenerateConst = DONTASK_WHILE_NEW;
				}


			}
		}
		
		public bool AutoGenerate
		{
			get
			{
				return moFieldBase.AutoGenerate;
			}
			set
			{
				moFieldBase.AutoGenerate = value;
				mbAutoGenOptionChanged = true;
			}
		}
		
		public int MaxLength
		{
			get
			{
				return System.Convert.ToInt32(moFieldBase.MaxValue);
			}
			// Values above 255 are cut to 255. On a clean (saved) field, FieldSize only grows:
			// with FieldSize 100, setting 50 leaves FieldSize 100 and MaxValue 50. Otherwise both
			// take the value. For example, 300 becomes 255 for both.
			set
			{
				if (value > 255)
				{
					value = 255;
				}
				if (((dmsHelper.IPersistData)this).Status == dmsHelper.ObjectStatus.stClean)
				{
					if (moFieldBase.FieldSize < value)
					{
						moFieldBase.FieldSize = value;
					}
					moFieldBase.MaxValue = value;
				}
				else
				{
					moFieldBase.MaxValue = value;
					moFieldBase.FieldSize = value;
				}


			}
		}
		
		public int MinLength
		{
			get
			{
				return System.Convert.ToInt32(moFieldBase.MinValue);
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
		
		public int OID
		{
			get
			{
				return moFieldBase.FieldID;
			}
		}
		
		public CEntityProxy SecurityLabel
		{
			get
			{
				return moFieldBase.SecurityLabel;
			}
		}
		
		public bool IsUnique
		{
			get
			{
				return moFieldBase.IsUnique;
			}
			set
			{
				moFieldBase.IsUnique = value;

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
		
		public int AttributeOf
		{
			get
			{
				return moFieldBase.AttributeOf;
			}
		}
		
		public int EntityID
		{
			get
			{
				return moFieldBase.EntityID;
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
		
		public bool IsCustomField
		{
			get
			{
				return moFieldBase.IsCustomField;
			}
		}
		
		public DBFieldTypeEnum FieldType
		{
			get
			{
				return moFieldBase.FieldType;
			}
		}
		
		public int FieldPosition
		{
			get
			{
				return moFieldBase.FieldPosition;
			}
			// The value is narrowed to short when stored in the base.
			set
			{
				moFieldBase.FieldPosition = (short)value;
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
		
		public bool IsPrimaryNameKey
		{
			get
			{
				return moFieldBase.IsPrimaryNameKey;
			}
			set
			{
				moFieldBase.IsPrimaryNameKey = value;
			}
		}
		
		public PublishStateEnum PublishState
		{
			get
			{
				return moFieldBase.PublishState;
			}
		}
		
		public string SchemaName
		{
			get
			{
				return moFieldBase.SchemaName;
			}
		}
		
		/// <summary>
		/// Restores the constructor's 255 limit on both MaxValue and FieldSize, whatever the
		/// object's status.
		/// </summary>
		public void ResetMaxLength()
		{
			moFieldBase.MaxValue = 255d;
			moFieldBase.FieldSize = 255;
		}
		
		public void ResetMinLength()
		{
			moFieldBase.ResetMinValue();
		}
		
		public void ResetDefaultValue()
		{
			moFieldBase.ResetDefaultValue();
		}
		
		public string EntityName
		{
			get
			{
				return moFieldBase.EntityIDName;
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
		
		int IField.EntityID
		{
			get
			{
				return moFieldBase.EntityID;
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
		
		CEntityProxy IField.SecurityLabel
		{
			get
			{
				return moFieldBase.SecurityLabel;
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
		
		bool IField.IsVirtual
		{
			get
			{
				return moFieldBase.IsVirtual;
			}
		}
		
		PublishStateEnum IField.PublishState
		{
			get
			{
				return moFieldBase.PublishState;
			}
		}
		
		string IField.SchemaName
		{
			get
			{
				return moFieldBase.SchemaName;
			}
		}
		
		CFieldGroup IField.AddToFieldGroup(string psGroupName)
		{
			return moFieldBase.AddToFieldGroup(psGroupName, this);
		}


		bool IField.RemoveFromFieldGroup(string psGroupName)
		{
			return moFieldBase.RemoveFromGroup(psGroupName, this);
		}
		
		string IField.EntityName
		{
			get
			{
				return moFieldBase.EntityIDName;
			}
		}
		
		string IEntity.EntityIDName
		{
			// The entity name of a field is its field name, and its entity id is its FieldID.
			get
			{
				return moFieldBase.FieldName;
			}
		}
		
		int IEntity.EntityID
		{
			get
			{
				return moFieldBase.FieldID;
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
		
		string dmsHelper.IPersistData.ID
		{
			get
			{
				return (moFieldBase.FieldID.ToString());
			}
		}
		
		int dmsHelper.IPersistData.IsDirty
		{
			// Reports -1 whenever a start value is pending, even if the base has no changes.
			// Otherwise it reports the base's own flag.
			get
			{
				if (msStartValue.Length > 0)
				{
					return (-1);
				}
				else
				{
					return ((dmsHelper.IPersistData)moFieldBase).IsDirty;
				}
			}
		}
		
		dmsHelper.IPersistContext dmsHelper.IPersistData.PersistContext
		{
			get
			{
				return moPersistCtx;
			}
			set
			{
				// The base gets the same context so that its Load, Insert and Update run against
				// it.
				moPersistCtx = value;
				((dmsHelper.IPersistData)moFieldBase).PersistContext = moPersistCtx;
			}
		}
		
		dmsHelper.ObjectStatus dmsHelper.IPersistData.Status
		{
			get
			{
				return ((dmsHelper.IPersistData)moFieldBase).Status;
			}
		}
		
		void dmsHelper.IPersistData.Delete()
		{
			((dmsHelper.IPersistData)moFieldBase).Delete();
		}
		
		void dmsHelper.IPersistData.Insert(bool pbValidate)
		{

			// A local of interface type, so the base's explicit IPersistData members can be
			// called.
			dmsHelper.IPersistData moFieldbase = moFieldBase;
			if ((moFieldBase.AutoGenerate == true))
			{
				moFieldBase.IsIndexed = true;
			}
			else
			{
				msStartValue = System.String.Empty;
			}

			if (pbValidate == true)
			{
				// This class's Validate also runs the base Validate, so a failure here returns
				// before anything is written.
				if (((dmsHelper.IPersistData)this).Validate() == false)
				{
					return;
				}
			}
			if (moFieldBase.AutoGenerate == true)
			{
				// With no start value, generation starts from an empty last value and a positive
				// step. With one, for example "A001" and step 5, the base stores
				// LastGeneratedValue "A001" and StepValue -5.
				if (string.IsNullOrEmpty(msStartValue))
				{
					moFieldBase.LastGeneratedValue = System.String.Empty;
					moFieldBase.StepValue = mlStepValue;
				}
				else
				{
					moFieldBase.LastGeneratedValue = msStartValue;
					moFieldBase.StepValue = -1 * mlStepValue;
				}
			}
			// Passes false because validation has already run above.
			moFieldbase.Insert(false);
			// The pending start value is cleared only after the base insert, so IsDirty stops
			// reporting -1 from this point on.
			msStartValue = System.String.Empty;
			mbStartValueChanged = false;
		}
		
		void dmsHelper.IPersistData.Load(dmsHelper.IArguments poArgument)
		{
			((dmsHelper.IPersistData)moFieldBase).Load(poArgument);
			// Step recovery runs only when the argument is a CLoadAttributeMetaData and the field
			// auto-generates. In that case a stored -5 becomes 5, and any other load leaves
			// mlStepValue unchanged.
			if (poArgument is Object)
			{
				if (poArgument is CLoadAttributeMetaData)
				{
					if ((moFieldBase.AutoGenerate == true))
					{
						mlStepValue = moFieldBase.StepValue;
						if (mlStepValue < 0)
						{
							mlStepValue = -1 * mlStepValue;
						}
					}
				}
			}
		}
		
		void dmsHelper.IPersistData.ResetDirty()
		{
			((dmsHelper.IPersistData)moFieldBase).ResetDirty();
			// Both change flags are cleared along with the base's dirty state.
			mbAutoGenOptionChanged = false;
			mbStartValueChanged = false;
		}
		
		void dmsHelper.IPersistData.Update(bool pbValidate)
		{
			dmsHelper.IPersistData moFieldbase = moFieldBase;
			// If auto-generation was switched off during this edit, the pending start value is
			// dropped so it is not saved.
			if ((! moFieldBase.AutoGenerate) && (mbAutoGenOptionChanged == true))
			{
				msStartValue = System.String.Empty;
			}
			if (pbValidate == true)
			{
				// The base is validated first, then the rules of this class. Either failure
				// returns without writing.
				if (moFieldbase.Validate() == false)
				{
					return;
				}
				if (((dmsHelper.IPersistData)this).Validate() == false)
				{				
					return;
				}
			}
			// The stored start value and step sign change only when a new start value was set. A
			// changed step alone is not copied into the base here.
			if ((moFieldBase.AutoGenerate == true) && (mbStartValueChanged == true))
			{
				if (string.IsNullOrEmpty(msStartValue))
				{
					moFieldBase.LastGeneratedValue = System.String.Empty;
					moFieldBase.StepValue = mlStepValue;
				}
				else
				{
					moFieldBase.LastGeneratedValue = msStartValue;
					moFieldBase.StepValue = -1 * mlStepValue;
				}
			}
			moFieldbase.Update(false);
			msStartValue = System.String.Empty;
			mbStartValueChanged = false;
		}
		
		bool dmsHelper.IPersistData.Validate()
		{
			bool vSelected = false;
			int lStartValLen = 0;
			string szAutoGenMask = String.Empty;
			string szMessageValues = String.Empty;

			vSelected = ((dmsHelper.IPersistData)moFieldBase).Validate();
			if (!vSelected)
			{
				return vSelected;
			}

			if ((moFieldBase.AutoGenerate == true) )
			{
				
				szAutoGenMask = moFieldBase.EditMask;

				if (string.IsNullOrEmpty(szAutoGenMask))
				{
					modErrorHandling.RaiseError(modErrorNumbers.FIELD_AUTOGENERATE_EDIT_MASK_NOT_SET_ERR, "CFieldSmallText:Validate ", moFieldBase.FieldName);
					return vSelected;
				}
				if (mlStepValue <= 0)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_AUTOGENERATE_INCREMENT_VALUE, "CFieldSmallText:IPersistData_Validate ", mlStepValue.ToString());
					return vSelected;
				}
				CValueGenerator poValueGenerator = new CValueGenerator();
				// A pending start value must match the mask according to
				// CValueGenerator.ValidateValue.
				if ((msStartValue.Length > 0))
				{
					if (!poValueGenerator.ValidateValue(szAutoGenMask, msStartValue, ref szMessageValues, false))
					{
						modErrorHandling.RaiseError(modErrorNumbers.FIELD_AUTOGEN_STARTVALUE_MISMATCH_ERR, "CFieldSmallText:IPersistData_Validate");
						return vSelected;
					}
				}
				if ((moFieldBase.IsUnique == true))
				{
					// For a unique field, generating from the mask must produce something other
					// than the mask text itself.
					if (poValueGenerator.GenerateValue(szAutoGenMask, mlStepValue) == szAutoGenMask)
					{
						modErrorHandling.RaiseError(modErrorNumbers.FIELD_AUTOGEN_CONST_STRING_MASK_MARKED_AS_UNIQUE_ERR, "CFieldSmallText:IPersistData_Validate", szAutoGenMask);
						return vSelected;
					}
				}
			}

			else //... not to autogenerate...
			{
				// The length limits are checked only when they have been set. MaxValue may not
				// exceed 255, and it may not be less than MinValue.
				if ((moFieldBase.MaxValueSet == true))
				{
					if (moFieldBase.MaxValue > 255d)
					{
						modErrorHandling.RaiseError(modErrorNumbers.FIELD_SMALLTEXT_MAXVALUE_LIMIT_ERR, "CFieldSmallText:IPersistData_Validate ", moFieldBase.FieldName);
						return vSelected;
					}
				}

				if ((moFieldBase.MaxValueSet == true) && (moFieldBase.MinValueSet == true))
				{
					if ((moFieldBase.MaxValue < moFieldBase.MinValue))
					{
						modErrorHandling.RaiseError(modErrorNumbers.FIELD_SMALLTEXT_MINMAXVALUE_ERR, "CFieldSmallText:IPersistData_Validate ", moFieldBase.FieldName);
						return vSelected;
					}
				}

				// The default's length must fall within the set limits. For example, with min 2
				// and max 10, "abc" (length 3) passes and "a" fails with 8216.
				if ((moFieldBase.DefaultValueSet == true))
				{
					lStartValLen =moFieldBase.DefaultValue.Length;
					if ((moFieldBase.MaxValueSet == true))
					{
						if ((System.Convert.ToDouble(lStartValLen) > moFieldBase.MaxValue))
						{
							modErrorHandling.RaiseError(modErrorNumbers.FIELDSMALLTEXT_DEFAULTVALUE_MAXLENGTH_ERR, "CFieldSmallText:IPersistData_Validate ", moFieldBase.FieldName);
							return vSelected;
						}
					}
					if ((moFieldBase.MinValueSet == true))
					{
						if (lStartValLen < moFieldBase.MinValue)
						{
							modErrorHandling.RaiseError(modErrorNumbers.FIELDSMALLTEXT_DEFAULTVALUE_MINLENGTH_ERR, "CFieldSmallText:IPersistData_Validate ", moFieldBase.FieldName);
							return vSelected;
						}
					}
				}
				
			}
			vSelected = true;
			return vSelected; 
		}
	}
}
