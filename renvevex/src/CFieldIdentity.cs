/*
 * Describes an identity column of a stored entity: an integer field that the constructor fixes as
 * required, primary key, built-in, not searchable and auto-numbered in steps of one. Every
 * property reads or writes the one CFieldBase held in moFieldBase. The public members, the IField
 * view, the IEntity view and the persistence calls therefore all see the same state. Loading,
 * dirty tracking and validation are handed to that base through its IPersistData interface. The
 * persistence context should be set through IPersistData first, because its setter also passes the
 * context on to the base.
 */
using System;
using System.Runtime.InteropServices;
using dmsHelper;
using Newtonsoft.Json;
using Renrato.Sdk.Base;
namespace renvevex
{
    /// <summary>
    /// Exposes one field three ways: as a public object that can be configured, as IField for
    /// read-only consumers, and as IEntity so the field can be handled where an entity is expected.
    /// </summary>
    public class CFieldIdentity : renvevex.IField, dmsHelper.IPersistData, renvevex.IEntity
	{

		//This is an instance of IPersistContext type variable
		//This is used as a context object, which is used as input parameter to methods like Insert,Update and Delete.
		private IPersistContext moPersistCtx;
		//This is an instance of CFieldBase class
		//CFieldBase class encapsulates all the common properties and methods for different field types
		private CFieldBase moFieldBase;
		//string which holds the ObjectSpace instance ID
		private string msObjectSpaceID = String.Empty;


		//Default Constructor
		public CFieldIdentity()
		{
			//Create an new instance of CFieldBase
			moFieldBase = new CFieldBase();
			//Set the FieldType Property of CFieldBase to Integer 
			moFieldBase.FieldType = DBFieldTypeEnum.ftInteger;
			//Set the HasListData property of FieldBase to False
			moFieldBase.HasListData = false;
			// An identity field holds a single value with no pick list, so multiple selection
			// stays off along with HasListData.
			moFieldBase.AllowMultipleSelection = false;
			//identity fields are by default mandatory
			moFieldBase.IsRequired = true;
			// These flags mark the field as built-in and as the key of its entity; searching
			// starts off, but the IsSearchable setter can turn it on later.
			moFieldBase.IsCustomField = false;
			moFieldBase.IsPrimaryKey = true;
			moFieldBase.IsSearchable = false;
			// Auto-numbering is switched on with an empty last generated value and a step of 1;
			// this class does not compute the numbers itself.
			moFieldBase.AutoGenerate = true;
			// Every identity field gets the same single "#" edit mask, and nothing in this class
			// changes it afterwards.
			moFieldBase.EditMask = "#";
			moFieldBase.LastGeneratedValue = String.Empty;
			moFieldBase.StepValue = 1;
		}


		/* START : IDMapp abstract class Properties implementation */

		//Read Only Property, returns a FieldGroups object 
		//substructure has add and remove methods, and Item property
		//Item property is a read only property which returns 
		//a collection of fieldgroups to which current field belongs to
		public CFieldGroups FieldGroups
		{
			// Returns the same collection as the explicit IField.FieldGroups below, since both
			// read moFieldBase.FieldGroups.
			get
			{
				return moFieldBase.FieldGroups;
			}
		}

		//Read Only Property
		//value will be 999, if the field in mandatory
		public int AttributeOf
		{
			get
			{
				return moFieldBase.AttributeOf;
			}
		}

		//Read and Write Property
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
				moFieldBase.FieldPosition = value;
			}
		}


		/* END : IDMapp abstract class Properties implementation */

		/* START : Public ReadOnly Properties */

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
			// FieldName is settable here, but the IField view of it is read-only.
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

		/// <summary>
		/// Read-write on the concrete type but read-only through IField, so only code holding a
		/// CFieldIdentity can change the mask.
		/// </summary>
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

		/* END : PUblic ReadOnly Properties */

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


		/* START : IField Interface property implementation */

		//Returns the name of the entity containing this field
		string renvevex.IField.EntityName
		{
			get
			{
				return moFieldBase.EntityIDName;
			}
		}

		/// <summary>
		/// The explicit IField members from here on repeat the public ones without setters, so
		/// callers that hold only the interface cannot change the field.
		/// </summary>
		CFieldGroups renvevex.IField.FieldGroups
		{
			get
			{
				return moFieldBase.FieldGroups;
			}
		}

		//Read Only Property, returns the FieldType
		//used by the Web
		DBFieldTypeEnum IField.FieldType
		{
			get
			{
				return moFieldBase.FieldType;
			}
		}


		//Read Only property, this property returns the publish state of the field
		PublishStateEnum renvevex.IField.PublishState
		{
			get
			{
				return moFieldBase.PublishState;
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

		/* END : Persistence Control Properties */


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


		/// <summary>
		/// Uniqueness is reachable only through IField in this class, and the constructor never
		/// sets it, so it reports whatever the base holds.
		/// </summary>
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
		bool IField.IsVirtual
		{
			get
			{
				return moFieldBase.IsVirtual;
			}
		}

		//Returns the schema name property
		string renvevex.IField.SchemaName
		{
			get
			{
				return moFieldBase.SchemaName;
			}
		}


		/// <summary>
		/// The security label is likewise exposed only through IField and comes straight from the
		/// base.
		/// </summary>
		CEntityProxy renvevex.IField.SecurityLabel
		{
			get
			{
				return moFieldBase.SecurityLabel;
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


		/// <summary>
		/// Mirrors AddToFieldGroup and again passes this wrapper to the base.
		/// </summary>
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
			// Through IEntity the field stands in as an entity of its own: its ID and name are
			// FieldID and FieldName, not the containing entity reported by EntityID.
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

		/// <summary>
		/// The type code is a fixed 28 for every field of this class, and the type name and
		/// versions below are constants, so loading never changes them.
		/// </summary>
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
				// The persistence ID is FieldID as text; for example, field 42 gives "42".
				return moFieldBase.FieldID.ToString();
			}
		}

		/// <summary>
		/// The dirty state comes entirely from the base, because this class keeps no change flags
		/// of its own.
		/// </summary>
		int IPersistData.IsDirty
		{
			get
			{
				//delegate to fieldbase for determining whether the field is dirty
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
				// Stores the context and also hands it to the base, so the wrapper and moFieldBase
				// hold the same context for later Load, Validate and ResetDirty calls.
				moPersistCtx = value;
				((IPersistData)moFieldBase).PersistContext = value;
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
		}


		void IPersistData.Insert(bool pbValidate)
		{
		}

		/// <summary>
		/// Loading fills moFieldBase in place, so every property above reflects the loaded values
		/// afterwards.
		/// </summary>
		void IPersistData.Load(IArguments poArgument)
		{
			((IPersistData)moFieldBase).Load(poArgument);
		}

		/// <summary>
		/// Clears only the base's dirty state, which is the only dirty state this class has.
		/// </summary>
		void IPersistData.ResetDirty()
		{
			((IPersistData)moFieldBase).ResetDirty();
		}

		void IPersistData.Update(bool pbValidate)
		{
		}

		/// <summary>
		/// Validation is just the base's check; no identity-specific rule is added here.
		/// </summary>
		bool IPersistData.Validate()
		{
			return ((IPersistData)moFieldBase).Validate();
		}

		/* END : IPersistData interface method implementation */
	}
}
