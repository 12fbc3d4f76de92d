/*
 * Defines the owner field, a CFieldBase wrapper that marks an entity's owner as a required,
 * non-custom field of type ftOwner. Its properties and IField and IEntity members forward to the
 * base field. OwnerTypeMask derives user or group from the referenced type code that the base
 * holds after Load. Load, ResetDirty and Validate reach the base, while Insert, Update and Delete
 * return without calling it, so those calls leave the base field's status and dirty flag
 * unchanged.
 */
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Unlike CFieldLookup, it offers no setter for the referenced target or for IsRequired; both
    /// come from the constructor or from Load.
    /// </summary>
    public class CFieldOwner : IField, IPersistData, IEntity
    {

        /// <summary>
        /// Returned by PersistContext and forwarded to the base field; nothing else in this class
        /// reads it.
        /// </summary>
        private IPersistContext moPersistCtx = null;
        private string msObjectSpaceID = string.Empty;
        #region Constructors
        /// <summary>
        /// Unlike a lookup field, it is required and not custom, and IsPrimaryKey is left at the
        /// base default.
        /// </summary>
        public CFieldOwner()
        {

            this.moFieldBase = new CFieldBase();
            this.moFieldBase.FieldType = DBFieldTypeEnum.ftOwner;
            this.moFieldBase.HasListData = false;
            this.moFieldBase.AllowMultipleSelection = false;
            this.moFieldBase.IsRequired = true;
            this.moFieldBase.IsCustomField = false;
            this.moFieldBase.AutoGenerate = false;
            this.moFieldBase.LastGeneratedValue = string.Empty;
            this.moFieldBase.StepValue = -1;

        }
        #endregion

        #region Properties
        public CFieldGroups FieldGroups
        {
            get { return this.moFieldBase.FieldGroups; }
        }

        public OwnerTypeMaskEnum  OwnerTypeMask
        {
            get
            {
                OwnerTypeMaskEnum liType = OwnerTypeMaskEnum.lmNotSet;
                // Only a referenced type code equal to btUser yields lmOwningUser. Every other
                // value, including one never loaded, yields lmOwningGroup, so lmNotSet is never
                // returned.
                if (this.moFieldBase.ReferencedEntityTypeCode == (int)BaseEntityTypeEnum.btUser)
                {
                    liType = OwnerTypeMaskEnum.lmOwningUser;
                }
                else
                {
                    liType = OwnerTypeMaskEnum.lmOwningGroup;
                }

                return liType;
            }
        }

        public string Description
        {
            get { return this.moFieldBase.Description; }
            set { this.moFieldBase.Description = value; }
        }

        
        

        

        public int AttributeOf
        {
            get { return this.moFieldBase.AttributeOf; }
        }

        public PublishStateEnum PublishState
        {
            get { return this.moFieldBase.PublishState; }
        }

        public bool IsSearchable
        {
            get { return this.moFieldBase.IsSearchable; }
            set { this.moFieldBase.IsSearchable = value; }
        }

        public bool IsEditable
        {
            get { return this.moFieldBase.IsEditable; }
            set { this.moFieldBase.IsEditable = value; }
        }
        public bool IsRecommended
        {
            get { return this.moFieldBase.IsRecommended; }
            set { this.moFieldBase.IsRecommended = value; }
        }

        public int FieldPosition
        {
            get { return this.moFieldBase.FieldPosition; }
            set { this.moFieldBase.FieldPosition = (short)value; }
        }

        public int OID
        {
            get { return this.moFieldBase.FieldID; }
        }

        public string FieldName
        {
            get { return this.moFieldBase.FieldName; }
            set { this.moFieldBase.FieldName = value; }
        }

        public DBFieldTypeEnum FieldType
        {
            get { return this.moFieldBase.FieldType;}
        }

        public string SchemaName
        {
            get { return this.moFieldBase.SchemaName; }
        }

        public bool IsCustomField
        {
            get { return this.moFieldBase.IsCustomField; }
        }

        public int EntityID
        {
            get { return this.moFieldBase.EntityID; }
        }

        

        public int DisplayMask
        {
            get { return this.moFieldBase.DisplayMask;}
            set { this.moFieldBase.DisplayMask = value; }
        }

        public bool IsIndexed
        {
            get { return this.moFieldBase.IsIndexed; }
            set { this.moFieldBase.IsIndexed = value; }
        }

        #endregion

        #region External Interface



        #region IEntity Members

        /// <summary>
        /// As an IEntity the field reports its own FieldID and name, always etCustomField with
        /// version 0.0. IField.EntityID and the public EntityID give the owning entity's ID
        /// instead.
        /// </summary>
        int renvevex.IEntity.EntityID
        {
            get { return this.moFieldBase.FieldID; }
        }

        string renvevex.IEntity.EntityIDName
        {
            get { return this.moFieldBase.FieldName; }
        }

        int renvevex.IEntity.EntityTypeCode
        {
            get { return (int)EntityTypeEnum.etCustomField; }
        }

        string renvevex.IEntity.EntityTypeName
        {
            get { return string.Empty; }
        }

        int renvevex.IEntity.MajorVersion
        {
            get { return 0; }
        }

        int renvevex.IEntity.MinorVersion
        {
            get { return 0; }
        }

        #endregion


        #region IField Members

        string IField.EntityName
        {
            get { return this.moFieldBase.EntityIDName; }
        }


        int renvevex.IField.EntityID
        {
            get { return this.moFieldBase.EntityID; }
        }

        CFieldGroups IField.FieldGroups
        {
            get { return this.moFieldBase.FieldGroups; }
        }

        string IField.Description
        {
            get { return this.moFieldBase.Description; }
        }

        bool IField.IsIndexed
        {
            get { return this.moFieldBase.IsIndexed; }
        }

        int renvevex.IField.AttributeOf
        {
            get { return this.moFieldBase.AttributeOf; }
        }

        int renvevex.IField.DisplayMask
        {
            get { return this.moFieldBase.DisplayMask; }
        }

        int renvevex.IField.FieldID
        {
            get { return this.moFieldBase.FieldID; }
        }

        string renvevex.IField.FieldName
        {
            get { return this.moFieldBase.FieldName; }
        }

        int renvevex.IField.FieldPosition
        {
            get { return this.moFieldBase.FieldPosition; }
        }

        DBFieldTypeEnum renvevex.IField.FieldType
        {
            get { return this.moFieldBase.FieldType; }
        }

        bool IField.IsFulltextSearchEnabled
        {
            get { return this.moFieldBase.IsFulltextSearchEnabled; }
        }

        bool IField.IsEditable
        {
            get { return this.moFieldBase.IsEditable; }
        }

        bool IField.IsInherited
        {
            get { return this.moFieldBase.IsInherited; }
        }

        bool IField.IsPrimaryKey
        {
            get { return this.moFieldBase.IsPrimaryKey; }
        }

        bool IField.IsPrimaryNameKey
        {
            get { return this.moFieldBase.IsPrimaryNameKey; }
        }

        bool IField.CanModifyData
        {
            get { return this.moFieldBase.CanModifyData; }
        }

        bool IField.CanEnterData
        {
            get { return this.moFieldBase.CanEnterData; }
        }

        bool IField.CanViewData
        {
            get { return this.moFieldBase.CanViewData; }
        }

        renvevex.CEntityProxy IField.SecurityLabel
        {
            get { return this.moFieldBase.SecurityLabel; }
        }

        bool IField.IsRecommended
        {
            get { return this.moFieldBase.IsRecommended; }
        }

        bool IField.IsRequired
        {
            get { return this.moFieldBase.IsRequired; }
        }

        bool IField.IsCustomField
        {
            get { return this.moFieldBase.IsCustomField; }
        }

        bool IField.IsUnique
        {
            get { return this.moFieldBase.IsUnique; }
        }

        bool IField.IsSearchable
        {
            get { return this.moFieldBase.IsSearchable; }
        }

        bool IField.IsVirtual
        {
            get { return this.moFieldBase.IsVirtual; }
        }

        PublishStateEnum renvevex.IField.PublishState
        {
            get { return this.moFieldBase.PublishState; }
        }

        string IField.SchemaName
        {
            get { return this.moFieldBase.SchemaName; }
        }

        /// <summary>
        /// Group membership is kept by the base field, which is passed this wrapper rather than the
        /// base as the member.
        /// </summary>
        CFieldGroup IField.AddToFieldGroup(string psGroupName)
        {
            return this.moFieldBase.AddToFieldGroup(psGroupName, this);
        }

        bool IField.RemoveFromFieldGroup(string psGroupName)
        {
            return this.moFieldBase.RemoveFromGroup(psGroupName, this);
        }

        #endregion

        #endregion
        #region internal members

        /// <summary>
        /// Created in the constructor and never replaced, so every forwarding member can use it
        /// without a null check.
        /// </summary>
        CFieldBase moFieldBase;

        #region IPersistData Members
        string IPersistData.ID
        {
            get { return this.moFieldBase.FieldID.ToString(); }
        }

        int dmsHelper.IPersistData.IsDirty
        {
            get { return ((IPersistData)this.moFieldBase).IsDirty; }
        }

        /// <summary>
        /// Passes the same context to the base field, so Load and Validate run against it.
        /// </summary>
        dmsHelper.IPersistContext dmsHelper.IPersistData.PersistContext
        {
            get
            {
                return this.moPersistCtx;
            }
            set
            {
                this.moPersistCtx = value;
                ((IPersistData)this.moFieldBase).PersistContext = value;
            }
        }

        dmsHelper.ObjectStatus dmsHelper.IPersistData.Status
        {
            get { return ((IPersistData)this.moFieldBase).Status; }
        }


        /// <summary>
        /// Has no body, so deleting through this interface leaves the base record as it is.
        /// </summary>
        void IPersistData.Delete()
        {
            
        }

        /// <summary>
        /// Ignores pbValidate and calls neither Validate nor the base insert, so no check runs and
        /// this call changes neither Status nor IsDirty.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            
        }

        /// <summary>
        /// Within this class, Load is the only path that fills the base, including the referenced
        /// type code that OwnerTypeMask reads.
        /// </summary>
        void IPersistData.Load(dmsHelper.IArguments poArgument)
        {
            ((IPersistData)this.moFieldBase).Load(poArgument);
        }

        void IPersistData.ResetDirty()
        {
            ((IPersistData)this.moFieldBase).ResetDirty();
        }

        /// <summary>
        /// Writes nothing and ignores pbValidate.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {
            
        }

        /// <summary>
        /// Runs only the base field's checks. Insert and Update never call it, so a caller that
        /// wants validation must call it directly.
        /// </summary>
        bool IPersistData.Validate()
        {
            return ((IPersistData)this.moFieldBase).Validate();
        }
        #endregion

        #endregion
    }
}
