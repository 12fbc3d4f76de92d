using dmsHelper;

namespace renvevex
{
	public class CFieldEditor: IField, IPersistData, IEntity
	{
		/// <summary>
		/// Kept here and also handed to the base, so a Load through the base uses the same context.
		/// </summary>
		private IPersistContext	moPersistCtx;

#region ImplementationFields
		private CFieldBase		moFieldBase;
		private string			msObjectSpaceID=string.Empty;
#endregion

		/// <summary>
		/// Sets the fixed traits once. The public properties expose no setter for IsRequired or
		/// IsCustomField, so these values stay as loaded or as set here.
		/// </summary>
		public CFieldEditor()
		{
			moFieldBase = new CFieldBase();
			moFieldBase.FieldType = DBFieldTypeEnum.ftEditor;
			moFieldBase.HasListData= false;
			moFieldBase.AllowMultipleSelection = false;
			moFieldBase.IsRequired = true;
			moFieldBase.IsCustomField = false;
			moFieldBase.AutoGenerate = false;
			moFieldBase.LastGeneratedValue = string.Empty;
			// Stores the eiInteger_MinusOne enum value as the step value, as the enumerator field
			// does too.
			moFieldBase.StepValue = (int) CIntegerValues.eiIntegerValues.eiInteger_MinusOne;
		}

#region Properties
		public CFieldGroups			FieldGroups
		{ get{
			return moFieldBase.FieldGroups;
		}}

		public int					AttributeOf
		{ get{
			return moFieldBase.AttributeOf;
		}}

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
			// Passed through as int without narrowing, unlike the date/time and enumerator fields,
			// which cast to short.
			moFieldBase.FieldPosition = value;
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

#region IField Interface
		CFieldGroups IField.FieldGroups
		{ get{
			return moFieldBase.FieldGroups;
		}}
		
		DBFieldTypeEnum IField.FieldType
		{ get{
			return moFieldBase.FieldType;
		}}

		PublishStateEnum IField.PublishState
		{get{
			return moFieldBase.PublishState;
		}}

		int IField.EntityID
		{ get{
			return moFieldBase.EntityID;
		}}

		string IField.Description
		{ get{
			return moFieldBase.Description;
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

		int IField.AttributeOf
		{ get{
			return moFieldBase.AttributeOf;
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

		bool IField.IsFulltextSearchEnabled
		{	get{
			return moFieldBase.IsFulltextSearchEnabled;
		}}

		bool IField.IsIndexed
		{ get{
			return moFieldBase.IsIndexed;
		}}

		bool IField.IsEditable
		{	get{
			return moFieldBase.IsEditable;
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

		bool IField.IsUnique
		{ get{
			return moFieldBase.IsUnique;
		}}

		bool IField.IsSearchable
		{ get{
			return moFieldBase.IsSearchable;
		}}

		bool IField.IsVirtual
		{ get{
			return moFieldBase.IsVirtual;
		}}
		
		string IField.SchemaName
		{get{
			return moFieldBase.SchemaName;
		}}

		string IField.EntityName
		{ get{
			return moFieldBase.EntityIDName;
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
#endregion

#region IEntity Interface (this is needed as IField and IEntity are tied together during import/export process).
		/// <summary>
		/// For IEntity the field itself is the entity, so FieldID is returned here while
		/// IField.EntityID returns the owning entity.
		/// </summary>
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
			// Reports only the base's state; this class holds no changeable state of its own.
			return ((IPersistData)moFieldBase).IsDirty;
		}}

		IPersistContext IPersistData.PersistContext
		{ get{
			return moPersistCtx;
		}
		set{
			// Forwarded to the base so its Load and Validate run against the same context.
			moPersistCtx = value;
			((IPersistData)moFieldBase).PersistContext = moPersistCtx;
		}}

		ObjectStatus IPersistData.Status
		{ get{
			return ((IPersistData)moFieldBase).Status;
		}}

		/// <summary>
		/// Intentionally empty, like Update and Insert below: calls through IPersistData leave the
		/// stored definition unchanged.
		/// </summary>
		void IPersistData.Delete()
		{}

		void IPersistData.ResetDirty()
		{
			((IPersistData)moFieldBase).ResetDirty();
		}

		void IPersistData.Update(bool pbValidate)
		{}

		bool IPersistData.Validate()
		{
			// Only the base checks apply; there are no editor-specific rules.
			return ((IPersistData)moFieldBase).Validate();
		}

		void IPersistData.Insert(bool pbValidate)
		{}

		/// <summary>
		/// Loads all state into the base; nothing in this class depends on the argument type.
		/// </summary>
		void IPersistData.Load(IArguments poArgument)
		{
			((IPersistData)moFieldBase).Load(poArgument);
		}
#endregion

	}
}
