/*
 * Describes an integer field of a stored entity, with optional auto-numbering, minimum, maximum
 * and default values. Most state lives in one CFieldBase. The auto-number start value, its step
 * and two change flags are kept here, and are written into the base's LastGeneratedValue and
 * StepValue only during Insert or Update. A set start value is saved as that number with the step
 * negated, and Load makes the step positive again. Validate runs the base's checks first, then
 * requires either a positive step for auto-numbered fields or a consistent minimum, maximum and
 * default for other fields.
 */
using System;
using System.Runtime.InteropServices;
using dmsHelper;
using Newtonsoft.Json;
using Renrato.Sdk.Base;

namespace renvevex
{
	/// <summary>
	/// Implements the same three interfaces as the identity field, so both kinds can be handled
	/// alike through IField, IEntity and IPersistData.
	/// </summary>
	public class CFieldInteger : renvevex.IField, dmsHelper.IPersistData, renvevex.IEntity
	{
		//These constants represent the different options for autogenerate property
		private const int ASK_WHILE_NEW = 1;
		/// <summary>
		/// AutoGenerateValueOnsave stores DONTASK_WHILE_SAVE for true and DONTASK_WHILE_NEW for
		/// false in the base's AutoGenerateConst.
		/// </summary>
		private const int DONTASK_WHILE_NEW = 2;
		private const int ASK_WHILE_SAVE = 3;
		private const int DONTASK_WHILE_SAVE = 4;

		//This is an instance of IPersistContext type variable
		//This is used as a context object, which is used as input parameter to methods like Insert,Update and Delete.
		private IPersistContext moPersistCtx;
		//These variables hold the auto generate start and step level
		private int miStartValue;
		/// <summary>
		/// Becomes true once a start value is given through AutoGenerateStartValue or found by
		/// Load; Insert and Update use it to choose between the stored start value and "0".
		/// </summary>
		private bool mbStartValueSet;
		/// <summary>
		/// Always held positive here, while the base may hold the same step negated (see Insert).
		/// </summary>
		private int miStepValue;
		//these variables will check that these properties are changed , so that the database objects can be updated
		private bool mbStartValueChanged;
		//this variable indicates that whether the auto generate option is changed or not
		private bool mbAutoGenOptionChanged;
		//This is an instance of CFieldBase class
		//CFieldBase class encapsulates all the common properties and methods for different field types
		private CFieldBase moFieldBase;
		//string which holds the ObjectSpace instance ID
		private string msObjectSpaceID = String.Empty;


		//Default Constructor
		public CFieldInteger()
		{
			//Create an new instance of CFieldBase
			moFieldBase = new CFieldBase();
			moFieldBase.FieldType = DBFieldTypeEnum.ftInteger;
			moFieldBase.HasListData = false;
			moFieldBase.AllowMultipleSelection = false;
			// A new field has no start value and no pending changes, so an Update writes no
			// auto-number settings unless the caller sets a start value first.
			miStartValue = 0;
			mbStartValueSet = false;
			//By Default the autogenerate option will be set to False
			mbAutoGenOptionChanged = false;
			mbStartValueChanged = false;

			//Initialize the autogenerate object
			moFieldBase.AutoGenerate = false;
			// Auto-numbering starts off with a step of 0, so turning AutoGenerate on also needs a
			// positive AutoGenerateIncrementBy before Validate accepts the field.
			moFieldBase.LastGeneratedValue = String.Empty;
			moFieldBase.StepValue = 0;
		}

		/* START : IDMapp abstract class Properties implementation */

		//Read Only Property, returns a FieldGroups object 
		//substructure has add and remove methods, and Item property
		//Item property is a read only property which returns 
		//a collection of fieldgroups to which current field belongs to
		public CFieldGroups FieldGroups
		{
			get
			{
				return moFieldBase.FieldGroups;
			}
		}

		//field description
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

		//This property is used to store the start value for autogenenration
		public int AutoGenerateStartValue
		{
			get
			{
				return miStartValue;
			}
			set
			{
				// Any assignment, including 0, marks the start value both set and changed, so the
				// next Update with auto-numbering on rewrites LastGeneratedValue and StepValue.
				miStartValue = value;
				mbStartValueSet = true;
				mbStartValueChanged = true;
			}
		}

		//This property will tell whether the start value is set for the autogenerate properties
		public bool IsStartValueSet
		{
			get
			{
				return mbStartValueSet;
			}
		}

		//This property will tell the last auto generated value
		public string LastAutoGenerateValue
		{
			get
			{
				return moFieldBase.LastGeneratedValue;
			}
		}

		//this property is used to store Autogenerate increment value
		public int AutoGenerateIncrementBy
		{
			get
			{
				return miStepValue;
			}
			set
			{
				// Setting only the step leaves mbStartValueChanged alone, so Update writes the
				// step only together with a start value change, while Insert writes it whenever
				// auto-numbering is on.
				miStepValue = value;
			}
		}


		//This property will decide whether the user set the property "Value on Save"
		public bool AutoGenerateValueOnsave
		{
			get
			{
				// True only for DONTASK_WHILE_SAVE; any other stored option reads as false.
				return moFieldBase.AutoGenerateConst == DONTASK_WHILE_SAVE;
			}
			set
			{
				if(value)
				{
					moFieldBase.AutoGenerateConst = DONTASK_WHILE_SAVE;
				}
				else
				{
					moFieldBase.AutoGenerateConst = DONTASK_WHILE_NEW;
				}
			}
		}


		//This property will tell whether the current field is autogeerated or not
		public bool AutoGenerate
		{
			get
			{
				return moFieldBase.AutoGenerate;
			}
			set
			{
				// Any assignment marks the option changed, even if the value stays the same;
				// Update uses this flag to drop the start value when auto-numbering is turned off.
				moFieldBase.AutoGenerate = value;
				mbAutoGenOptionChanged = true;
			}
		}

		//Read-Write property
		//is this field unique?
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

		//Read-Write Property
		//is this field required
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


		//This property is used to set or get maximum value
		public int MaxValue
		{
			get
			{
				// Returns a number whether or not a maximum is set, so check MaxValueSet before
				// treating it as a limit; the same holds for MinValue and MinValueSet.
				return Convert.ToInt32(moFieldBase.MaxValue);
			}
			set
			{
				moFieldBase.MaxValue = value;
			}
		}

		//This property is used to set or get minimum value
		public int MinValue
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

		//This property is used to check whether a maximum value is set or not
		public bool MaxValueSet
		{
			get
			{
				return moFieldBase.MaxValueSet;
			}
		}

		//This property is used to check whether a minimum value is set or not
		public bool MinValueSet
		{
			get
			{
				return moFieldBase.MinValueSet;
			}
		}

		//this property will be used to set or get the Default Value
		public int DefaultValue
		{
			get
			{
				int retValue;
				// Returns 0 when no default is set, so a 0 result is ambiguous; IsDefaultValueSet
				// tells the two cases apart.
				if(moFieldBase.DefaultValueSet)
				{
					retValue = Convert.ToInt32(moFieldBase.DefaultValue);
				}
				else
				{
					retValue = 0;
				}
				return retValue;
			}
			set
			{
                // Stored as text in the base, for example 15 becomes "15", and read back with
                // Convert.ToInt32.
                moFieldBase.DefaultValue = value.ToString();
            }
		}

		//this property will tell whether the default value is set or not
		public bool IsDefaultValueSet
		{
			get
			{
				return moFieldBase.DefaultValueSet;
			}
		}

		/* END : IDMapp abstract class Properties implementation */

		//Read Only Property
		//This property will returns whether current user can modify this field
		public bool CanModifyData
		{
			get
			{
				return moFieldBase.CanModifyData;
			}
		}

		//Read Only Property
		//This property will returns whether current user can Enter data values for this Field
		public bool CanEnterData
		{
			get
			{
				return moFieldBase.CanEnterData;
			}
		}

		//Read Only Property
		//This property will returns whether current user can View data values for this Field
		public bool CanViewData
		{
			get
			{
				return moFieldBase.CanViewData;
			}
		}

		//Read Only Property
		//This property returns the security lable associated with the current field
		public CEntityProxy SecurityLabel
		{
			get
			{
				return moFieldBase.SecurityLabel;
			}
		}



		//Read Only property
		//return 999 for fields marked as mandatory
		public int AttributeOf
		{
			get
			{
				return moFieldBase.AttributeOf;
			}
		}


		//Read Only property
		//Publish state of the field
		public PublishStateEnum PublishState
		{
			get
			{
				return moFieldBase.PublishState;
			}
		}


		//Read and write Property
		//is this field searchable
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


		//Read/write property
		//is this field editable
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


		//Read and wirte property
		//is this field reccommended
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


		//Read and Write property
		//field position
		public int FieldPosition
		{
			get
			{
				return moFieldBase.FieldPosition;
			}
			set
			{
				// The position is narrowed to short before it is stored, so values outside the
				// short range are not read back unchanged.
				moFieldBase.FieldPosition = (short)value;
			}
		}


		/* END : IDMapp abstract class Properties implementation */


		/* START : PUblic ReadOnly Properities*/

		//Returns the field ID
		public int OID
		{
			get
			{
				return moFieldBase.FieldID;
			}
		}


		//Returns the Field name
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


		//Returns the fieldtype
		public DBFieldTypeEnum FieldType
		{
			get
			{
				return moFieldBase.FieldType;
			}
		}

		//Returns the name of the column in the table
		//which is storing the data corresponding to this field
		public string SchemaName
		{
			get
			{
				return moFieldBase.SchemaName;
			}
		}


		//whether field is custom created or not
		public bool IsCustomField
		{
			get
			{
				return moFieldBase.IsCustomField;
			}
		}


		//Return the ID of the entity containing the current field
		//If curent field is a property for a file, then it will return the entity ID of the file
		//If the current field is a property of an entity then it will return the ID for that entity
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
		/* END : PUblic ReadOnly Properities*/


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

		//Function to reset the startvalue
		public void ResetStartValue()
		{
			// Clears only the set flag: miStartValue keeps its old number and mbStartValueChanged
			// keeps its value. If the start value was changed earlier and auto-numbering is on,
			// the next Update therefore writes "0" with the positive step.
			mbStartValueSet = false;
		}

		//Function to reset the maxvalue
		public void ResetMaxValue()
		{
			// Minimum, maximum and default are cleared in the base, which also owns the set flags
			// that Validate reads.
			moFieldBase.ResetMaxValue();
		}

		//Function to reset the minvalue
		public void ResetMinValue()
		{
			moFieldBase.ResetMinValue();
		}

		//Function to reset the default value
		public void ResetDefaultValue()
		{
			moFieldBase.ResetDefaultValue();
		}


		/* START : IField Interface property implementation */

		//Returns the name of the entity containing this field
		string renvevex.IField.EntityName
		{
			get
			{
				return moFieldBase.EntityIDName;
			}
		}

		//Returns the EntityID , either file or an entity
		int renvevex.IField.EntityID
		{
			get
			{
				return moFieldBase.EntityID;
			}
		}

		/// <summary>
		/// The explicit IField members from here on repeat the public ones read-only, all reading
		/// the same moFieldBase.
		/// </summary>
		CFieldGroups renvevex.IField.FieldGroups
		{
			get
			{
				return moFieldBase.FieldGroups;
			}
		}

		//Read Only Property, Returns the Field Description 
		//used by the Web
		string renvevex.IField.Description
		{
			get
			{
				return moFieldBase.Description;
			}
		}


		//Read Only Property, used by the Web
		bool renvevex.IField.IsIndexed
		{
			get
			{
				return moFieldBase.IsIndexed;
			}
		}


		//Read Only Property, Returns the Mandatory/Optional property
		//This property is only for Entity Fields
		//value will be 999, if variable is Mandatory
		int renvevex.IField.AttributeOf
		{
			get
			{
				return moFieldBase.AttributeOf;
			}
		}


		//Read Only Property,used by the Web
		int renvevex.IField.DisplayMask
		{
			get
			{
				return moFieldBase.DisplayMask;
			}
		}


		//Read Only Property, used by the Web
		int renvevex.IField.FieldID
		{
			get
			{
				return moFieldBase.FieldID;
			}
		}


		//Read Only Property, used by the web 
		string renvevex.IField.FieldName
		{
			get
			{
				return moFieldBase.FieldName;
			}
		}


		//Read Only Property, used by the Web
		int renvevex.IField.FieldPosition
		{
			get
			{
				return moFieldBase.FieldPosition;
			}
		}


		//Read Only Property, used by the Web
		//Returns the Field type of this field
		DBFieldTypeEnum renvevex.IField.FieldType
		{
			get
			{
				return moFieldBase.FieldType;
			}
		}


		//Read Only Property , used by the Web, identifies whether this field is searched by fulltext search
		bool renvevex.IField.IsFulltextSearchEnabled
		{
			get
			{
				return moFieldBase.IsFulltextSearchEnabled;
			}
		}


		//read only property
		//used by the web
		bool renvevex.IField.IsEditable
		{
			get
			{
				return moFieldBase.IsEditable;
			}
		}


		//read only property
		//used by the web
		bool renvevex.IField.IsInherited
		{
			get
			{
				return moFieldBase.IsInherited;
			}
		}


		//read only property
		//used by the web
		bool renvevex.IField.IsPrimaryKey
		{
			get
			{
				return moFieldBase.IsPrimaryKey;
			}
		}


		//read only property
		//used by the web
		bool renvevex.IField.IsPrimaryNameKey
		{
			get
			{
				return moFieldBase.IsPrimaryNameKey;
			}
		}



		/* START : Persistence Control Properties */

		//read only property
		//used by the web
		bool renvevex.IField.CanModifyData
		{
			get
			{
				return moFieldBase.CanModifyData;
			}
		}


		//read only property
		//used by the web
		bool renvevex.IField.CanEnterData
		{
			get
			{
				return moFieldBase.CanEnterData;
			}
		}


		//read only property
		//used by the web
		bool renvevex.IField.CanViewData
		{
			get
			{
				return moFieldBase.CanViewData;
			}
		}


		//read only property
		//used by the web
		CEntityProxy renvevex.IField.SecurityLabel
		{
			get
			{
				return moFieldBase.SecurityLabel;
			}
		}


		//read only property
		//used by the web
		bool renvevex.IField.IsRecommended
		{
			get
			{
				return moFieldBase.IsRecommended;
			}
		}


		//read ony property
		bool renvevex.IField.IsRequired
		{
			get
			{
				return moFieldBase.IsRequired;
			}
		}


		//read only property
		bool renvevex.IField.IsCustomField
		{
			get
			{
				return moFieldBase.IsCustomField;
			}
		}


		//read only property
		//is this field unique?
		bool renvevex.IField.IsUnique
		{
			get
			{
				return moFieldBase.IsUnique;
			}
		}


		//read only property
		bool renvevex.IField.IsSearchable
		{
			get
			{
				return moFieldBase.IsSearchable;
			}
		}


		//Read Only Property. This property will tell whether the current field is virtual or not
		/*WEB : Required while generating server side code for web*/
		bool renvevex.IField.IsVirtual
		{
			get
			{
				return moFieldBase.IsVirtual;
			}
		}


		/* END : Persistence Control Properties */


		//read only property
		//used by the web
		PublishStateEnum renvevex.IField.PublishState
		{
			get
			{
				return moFieldBase.PublishState;
			}
		}


		//read only property
		string renvevex.IField.SchemaName
		{
			get
			{
				return moFieldBase.SchemaName;
			}
		}


		/* END : IField Interface property implementation */


		/* START : IField interface method implementation */
		CFieldGroup IField.AddToFieldGroup(string psGroupName)
		{
			// Passes this wrapper rather than moFieldBase, so the group is given the object that
			// implements IField.
			return moFieldBase.AddToFieldGroup(psGroupName, this);
		}


		bool IField.RemoveFromFieldGroup(string psGroupName)
		{
			return moFieldBase.RemoveFromGroup(psGroupName, this);
		}

		/* END : IField interface method implementation */


		/* START : IEntity interface property implementation,
		 * Since its not a real entity in the database these properties returns some 
		 * default values, but the some properties are derived from CFieldBase */
		int IEntity.EntityID
		{
			// Through IEntity the field acts as its own entity, with FieldID and FieldName as its
			// ID and name.
			get
			{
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
				// Same fixed type code as the identity field; the type name and versions are
				// constants too.
				return 28;
			}
		}

		string IEntity.EntityTypeName
		{
			get
			{
				return String.Empty;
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
		/* END : IEntity interface property implementation */


		/* Start : IPersitData interface method implementation */

		string IPersistData.ID
		{
			get
			{
				// The persistence ID is FieldID as text; for example, 7 gives "7".
				return moFieldBase.FieldID.ToString();
			}
		}

		int IPersistData.IsDirty
		{
			get
			{

				return ((IPersistData)moFieldBase).IsDirty | (mbStartValueChanged ? -1 : 0);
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
				// Hands the same context to the base, so moFieldBase and the wrapper persist with
				// one context.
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


		/// <summary>
		/// Deletion is left entirely to the base.
		/// </summary>
		void IPersistData.Delete()
		{
			((IPersistData)moFieldBase).Delete();
		}


		void IPersistData.Insert(bool pbValidate)
		{
			// IsIndexed is forced to match AutoGenerate before validation, so any earlier
			// IsIndexed setting is overwritten even when validation then stops the insert.
			moFieldBase.IsIndexed = moFieldBase.AutoGenerate;
			// With pbValidate false the field-specific checks are skipped; when they run and fail,
			// nothing is inserted.
			if(pbValidate)
			{
				if(!((IPersistData)this).Validate())
				{
					return;
				}
			}
			if(moFieldBase.AutoGenerate)
			{
				// Without a start value the base gets "0" and the positive step; with one it gets
				// the start value and the negated step. For example, start 100 with step 5 gives
				// "100" and -5, while no start with step 5 gives "0" and 5.
				if(!mbStartValueSet)
				{
					moFieldBase.LastGeneratedValue = "0";
					moFieldBase.StepValue = miStepValue;
				}
				else
				{
					moFieldBase.LastGeneratedValue = miStartValue.ToString();
					// The negative sign is how a set start value is saved; Load reverses it.
					moFieldBase.StepValue = (miStepValue *-1);
				}
				
			}
			
			((IPersistData)moFieldBase).Insert(false);
		}


		void IPersistData.Load(IArguments poArgument)
		{
			((IPersistData)moFieldBase).Load(poArgument);
			// Auto-number settings are rebuilt only for a CLoadAttributeMetaData argument and only
			// when the loaded field auto-numbers; other loads leave miStepValue and
			// mbStartValueSet as they were.
			if(poArgument is CLoadAttributeMetaData && moFieldBase.AutoGenerate)
			{
				// A negated step marks a set start value, held in LastGeneratedValue.
				mbStartValueSet = moFieldBase.StepValue < 0;
				if(mbStartValueSet)
				{
					miStartValue = Convert.ToInt32(moFieldBase.LastGeneratedValue);
				}
				miStepValue = moFieldBase.StepValue;
				// Undoes the sign used by Insert and Update: a stored -5 becomes 5, and a stored 5
				// stays 5.
				if(miStepValue < 0)
				{
					miStepValue = -1 * miStepValue;
				}
			}
		}

		void IPersistData.ResetDirty()
		{
			((IPersistData)moFieldBase).ResetDirty();
			// Both change flags clear here, so an Update after ResetDirty writes no auto-number
			// settings until the start value is set again.
			mbAutoGenOptionChanged = false;
			//start value dirty is for this class itself
			mbStartValueChanged = false;
		}

		void IPersistData.Update(bool pbValidate)
		{
			// When auto-numbering has been switched off, the start value stops counting as set,
			// and this happens before validation runs.
			if(!moFieldBase.AutoGenerate && mbAutoGenOptionChanged)
			{
				mbStartValueSet = false;
			}
			if(pbValidate)
			{
				if(!((IPersistData)this).Validate())
				{
					return;
				}
			}
			// Settings are written only when auto-numbering is on and the start value changed
			// since the last ResetDirty; otherwise the base keeps its stored LastGeneratedValue
			// and StepValue.
			if(moFieldBase.AutoGenerate && mbStartValueChanged)
			{
				if(!mbStartValueSet)
				{
					moFieldBase.LastGeneratedValue = "0";
					moFieldBase.StepValue = miStepValue;
				}
				else
				{
					moFieldBase.LastGeneratedValue = miStartValue.ToString();
					moFieldBase.StepValue = (miStepValue *-1);
				}
				
			}
			((IPersistData)moFieldBase).Update(false);
		}

		bool IPersistData.Validate()
		{
			bool validateRet = false;

			// The base's checks come first; if they fail, the field-specific rules below are not
			// evaluated.
			validateRet = ((IPersistData)moFieldBase).Validate();
			if(!validateRet)
			{
				return validateRet;
			}
			// For auto-numbered fields only the step is checked and minimum, maximum and default
			// are ignored; for other fields only those three are checked.
			if(moFieldBase.AutoGenerate)
			{
				//StepValue should be in + 
				if( miStepValue <= 0)
				{
					// A step of 0 or below raises error 8446 with the step value as detail.
					modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_AUTOGENERATE_INCREMENT_VALUE, "CFieldInteger:IPersistData_Validate ", miStepValue.ToString());
					return validateRet;
				}
			}
			else
			{
				//if max and min set then max>=min
				if(moFieldBase.MaxValueSet && moFieldBase.MinValueSet && moFieldBase.MaxValue < moFieldBase.MinValue)
				{
					// For example, a minimum of 10 and a maximum of 5, both set, raise 8214 with
					// the field name.
					modErrorHandling.RaiseError(8214, "CFieldInteger:IPersistData_Validate ", moFieldBase.FieldName);
					return validateRet;
				}
				//if default set 
				if(moFieldBase.DefaultValueSet)
				{
					//if maxvalue set, defaultvalue<= maxvalue
					if(moFieldBase.MaxValueSet && Convert.ToInt32(moFieldBase.DefaultValue) > moFieldBase.MaxValue)
					{
						// For example, a default of 20 with a maximum of 15 raises 8215.
						modErrorHandling.RaiseError(8215, "CFieldInteger:IPersistData_Validate ", moFieldBase.FieldName);
						return validateRet;
					}
					//if minvalue set, defaultvalue >=minvalue
					else if(moFieldBase.MinValueSet)
					{
						// Because of the else, the minimum is checked only when no maximum is set
						// or the default passed the maximum check; a default of 3 with a minimum
						// of 5 raises 8216.
						if(Convert.ToInt32(moFieldBase.DefaultValue) < moFieldBase.MinValue)
						{
							modErrorHandling.RaiseError(8216, "CFieldInteger:IPersistData_Validate ", moFieldBase.FieldName);
							return validateRet;
						}
					}
				}
			}
			return validateRet;
		}

		/* END : IPersistData interface method implementation */


	}
}
