/*
 * Represents an enumeration field whose options come from a named enumeration type held in the
 * base's EditMask. Options loads that type's elements through the schema on first call and caches
 * them; Insert drops the cache so the next call reloads. Settings go straight to the wrapped
 * CFieldBase. Delete first removes every stored value of this field from the string-data table,
 * then deletes the definition through the base. Insert and Update validate first when asked, then
 * call the base with validation off.
 */
using dmsHelper;

namespace renvevex
{
	public class CFieldEnumerator: IField, IPersistData, IEntity
	{
		private IPersistContext		moPersistCtx;
		/// <summary>
		/// Cached option list filled by Options on first use; null means not yet loaded.
		/// </summary>
		private IObjectRepository	moOptions;

#region ImplementationFields
		private CFieldBase			moFieldBase;
		private string				msObjectSpaceID=string.Empty;
#endregion

		public CFieldEnumerator()
		{
			moFieldBase = new CFieldBase();
			moFieldBase.FieldType = DBFieldTypeEnum.ftEnumerator;
			// Marks the field as backed by a list, unlike the date/time and editor fields.
			moFieldBase.HasListData= true;
			moFieldBase.AllowMultipleSelection = false;
			moFieldBase.AutoGenerate = false;
			moFieldBase.LastGeneratedValue = string.Empty;
			moFieldBase.StepValue = (int) CIntegerValues.eiIntegerValues.eiInteger_MinusOne;
		}

#region Properties
		public CFieldGroups			FieldGroups
		{ get{
			return moFieldBase.FieldGroups;
		}}
		
		public string				Description
		{ get{
			return moFieldBase.Description;
		}
		set{ 
			moFieldBase.Description = value;
		}}
		
		public bool					IsRequired
		{ get{
			return moFieldBase.IsRequired;
		}set{
			moFieldBase.IsRequired = value;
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

		public CEntityProxy			SecurityLabel
		{ get{
			return moFieldBase.SecurityLabel;
		}}

		public string				EnumTypeName
		{ get{
			// EditMask holds the enumeration type name, not a display mask; Options looks elements
			// up by this value.
			return moFieldBase.EditMask;
		}}

		public int					AttributeOf
		{ get{
			return moFieldBase.AttributeOf;
		}}

		public bool					IsPrimaryNameKey
		{ get{
			return moFieldBase.IsPrimaryNameKey;
		}set{
			moFieldBase.IsPrimaryNameKey = value;
		}}

		public PublishStateEnum		PublishState
		{get{
			return moFieldBase.PublishState;
		}}

		public bool					IsSearchable
		{ get{
			return moFieldBase.IsSearchable;
		}set{
			moFieldBase.IsSearchable = value;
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
		
		public int					FieldPosition
		{ get{
			return moFieldBase.FieldPosition;
		}
		set{
			// Narrowed to short, so positions outside -32768..32767 don't survive the round trip.
			moFieldBase.FieldPosition = (short) value;
		}}
		
		public int					OID
		{ get{
			return moFieldBase.FieldID;
		}}
		
		public string				FieldName
		{ get{
			return moFieldBase.FieldName;
		}
		set{
			moFieldBase.FieldName = value;
		}}
		
		public DBFieldTypeEnum		FieldType
		{ get{
			return moFieldBase.FieldType;
		}}
		
		public string				SchemaName
		{get{
			return moFieldBase.SchemaName;
		}}
		
		public bool					IsCustomField
		{ get{
			return moFieldBase.IsCustomField;
		}}
		
		public int					EntityID
		{ get{
			return moFieldBase.EntityID;
		}}
		
		public int					DisplayMask
		{ get{
			return moFieldBase.DisplayMask;
		}
		set{
			moFieldBase.DisplayMask = value;
		}}

		public bool					IsIndexed
		{ get{
			return moFieldBase.IsIndexed;
		}set{
			moFieldBase.IsIndexed = value;
		}}
#endregion

#region Methods
		/// <summary>
		/// Needs the persist context set to an IDB before the first call. Later calls return the
		/// cached object, even if the schema changed, until Insert clears it.
		/// </summary>
		public CEnum Options()
		{
			if (moOptions == null)
			{
				moOptions = ((IDB)moPersistCtx).Schema.BulkRetriveEnumElements(moFieldBase.EditMask);
			}

			// The repository is cast to CEnum, so the schema call must return that type.
			return (CEnum)moOptions;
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

		string IField.Description
		{ get{
			return moFieldBase.Description;
		}}

		bool IField.IsIndexed
		{ get{
			return moFieldBase.IsIndexed;
		}}

		int IField.AttributeOf
		{ get{
			return moFieldBase.AttributeOf;
		}}

		int IField.DisplayMask
		{ get{
			return moFieldBase.DisplayMask;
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

		bool IField.IsEditable
		{	get{
			return moFieldBase.IsEditable;
		}}

		bool IField.IsPrimaryNameKey
		{ get{
			return moFieldBase.IsPrimaryNameKey;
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

		bool IField.IsSearchable
		{ get{
			return moFieldBase.IsSearchable;
		}}

		PublishStateEnum IField.PublishState
		{get{
			return moFieldBase.PublishState;
		}}

		string IField.SchemaName
		{get{
			return moFieldBase.SchemaName;
		}}

		CEntityProxy IField.SecurityLabel
		{ get{
			return moFieldBase.SecurityLabel;
		}}

		CFieldGroup IField.AddToFieldGroup(string psGroupName)
		{
			return moFieldBase.AddToFieldGroup(psGroupName, this);
		}
		
		bool IField.RemoveFromFieldGroup(string psGroupName)
		{
			return moFieldBase.RemoveFromGroup(psGroupName, this);
		}

		bool IField.IsInherited
		{ get{
			return moFieldBase.IsInherited;
		}}

		bool IField.IsPrimaryKey
		{ get{
			return moFieldBase.IsPrimaryKey;
		}}

		int IField.FieldID
		{	get{
			return moFieldBase.FieldID;
		}}

		bool IField.IsFulltextSearchEnabled
		{	get{
			return moFieldBase.IsFulltextSearchEnabled;
		}}

		bool IField.IsUnique
		{ get{
			return moFieldBase.IsUnique;
		}}

		bool IField.IsVirtual
		{ get{
			return moFieldBase.IsVirtual;
		}}
		#endregion

		#region IEntity Interface (this is needed as IField and IEntity are tied together during import/export process).
		int IEntity.EntityID
		{	get{
			return moFieldBase.FieldID;
		}}

		string IEntity.EntityIDName
		{	get{
			return moFieldBase.FieldName;
		}}

		int IEntity.EntityTypeCode
		{	get{
			return (int)EntityTypeEnum.etField;
		}}

		string IEntity.EntityTypeName
		{	get{
			return string.Empty;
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
			return ((IPersistData)moFieldBase).IsDirty;
		}}

		IPersistContext IPersistData.PersistContext
		{ get{
			return moPersistCtx;
		}
		set{
			// Kept here and passed on to the base, as the other field classes do.
			moPersistCtx = value;
			((IPersistData)moFieldBase).PersistContext = value;
		}}

		ObjectStatus IPersistData.Status
		{ get{
			return ((IPersistData)moFieldBase).Status;
		}}

		/// <summary>
		/// Removes the stored data before the definition, so no values remain in tblStringData for
		/// a schema name that no longer exists.
		/// </summary>
		void IPersistData.Delete()
		{
			CPassThroughQuery	oQuery = new CPassThroughQuery();

			// Rows are matched on both the schema name and the entity type code. The name goes
			// through the adaptor's DBStringW with a length argument of 255; the code is appended
			// as a number.
			oQuery.SQL = "DELETE FROM tblStringData WHERE FieldSchemaName = " + moPersistCtx.Adaptor().DBStringW(moFieldBase.SchemaName,false,255)  +" AND EntityTypeCode = " + moFieldBase.EntityTypeCode;

			moPersistCtx.ExecuteNonQuery(oQuery);

			((IPersistData)moFieldBase).Delete();
		}

		void IPersistData.Insert(bool pbValidate)
		{
			if (pbValidate)
			{
				// On failed validation nothing is written and the cached options are kept.
				if (!((IPersistData)this).Validate())
				{
					return;
				}
			}

			((IPersistData)moFieldBase).Insert(false);
			// Cleared after insertion so the next Options call reloads the elements for the saved
			// field.
			moOptions = null;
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
			if (pbValidate)
			{
				if (!((IPersistData)this).Validate())
				{
					return;
				}
			}

			((IPersistData)moFieldBase).Update(false);
		}

		bool IPersistData.Validate()
		{
			// Only the base checks apply; option values are not validated here.
			return ((IPersistData)moFieldBase).Validate();
		}
#endregion
	}
}
