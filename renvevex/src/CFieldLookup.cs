/*
 * Defines a lookup field that wraps a CFieldBase and forwards nearly every property, interface
 * member and persistence call to it. It adds rules of its own for choosing the referenced entity
 * type. The target is chosen while the field has no ID yet, either by entity type code or by a
 * lookup type mask, and each of those setters clears the other. Saving runs this class's Validate,
 * which refuses companion targets, then inserts the base field, then creates helper name fields,
 * then records the linked relationship. Those last two steps read the base field's ID and cast the
 * shared persistence context to CDB, so the context must be set before Insert.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public class CFieldLookup : IField, IPersistData, IEntity
    {

        /// <summary>
        /// Returned through IPersistData.PersistContext. The same object is pushed into the base
        /// field, every helper field and every relationship, and CreateRelationship casts it to
        /// CDB.
        /// </summary>
        private IPersistContext moPersistCtx = null;
        private string msObjectSpaceID = string.Empty;
        #region Constructors

        public CFieldLookup()
        {
            this.moFieldBase = new CFieldBase();
            this.moFieldBase.FieldType = DBFieldTypeEnum.ftLookup;
            this.moFieldBase.HasListData = false;
            this.moFieldBase.AllowMultipleSelection = false;
            this.moFieldBase.IsRequired = false;
            this.moFieldBase.IsCustomField = true;
            this.moFieldBase.IsPrimaryKey = false;
            this.moFieldBase.AutoGenerate = false;

        }



        #endregion

        #region Properties
        public CFieldGroups FieldGroups
        {
            get { return this.moFieldBase.FieldGroups; }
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

        public bool IsRequired
        {
            get { return this.moFieldBase.IsRequired; }
            set { this.moFieldBase.IsRequired = value; }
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

        public bool IsReferencedEntitySet
        {
            get { return this.moFieldBase.IsReferencedEntitySet; }
        }

        public bool IsIndexed
        {
            get { return this.moFieldBase.IsIndexed; }
            set { this.moFieldBase.IsIndexed = value; }
        }

        public int ReferencedEntityTypeCode
        {
            get { return this.moFieldBase.ReferencedEntityTypeCode; }
            // Takes effect only while FieldID is 0; once the field has an ID, the assignment is
            // dropped without error. Clearing FieldTypeMask first means that a type code set after
            // LookupTypeMask = lmCustomEntity leaves the mask at 0, so the two ways of choosing a
            // target are never both set by these setters.
            set
            {
                if (this.moFieldBase.FieldID == 0)
                {
                    this.moFieldBase.FieldTypeMask = 0;
                    this.moFieldBase.ReferencedEntityTypeCode = value;
                }
            }
        }

        public LookupTypeMaskEnum LookupTypeMask
        {
            get { return (LookupTypeMaskEnum)this.moFieldBase.FieldTypeMask; }
            set
            {
                // Only lmCustomEntity and 0 are accepted, and only while FieldID is 0; any other
                // value, or any value once the field has an ID, is ignored without error. Setting
                // lmCustomEntity resets the referenced entity before storing the mask, while
                // setting 0 stores it and leaves the referenced entity as it was.
                if (value == LookupTypeMaskEnum.lmCustomEntity || (int)value == 0)
                {
                    if (this.moFieldBase.FieldID == 0)
                    {
                        if ((int)value != 0)
                        {
                            this.moFieldBase.ResetReferencedEntity();
                        }

                        this.moFieldBase.FieldTypeMask = (int)value;
                    }
                }
            }
        }

        public int DisplayMask
        {
            get { return this.moFieldBase.DisplayMask;}
            set { this.moFieldBase.DisplayMask = value; }
        }

        public void ResetReferencedEntity()
        {
            this.moFieldBase.ResetReferencedEntity();
        }

        

        #endregion

        #region External Interface

        #region IField Members

        
        string IField.EntityName
        {
            get { return this.moFieldBase.EntityIDName; }
        }

        

        /// <summary>
        /// Same value as the public EntityID, the owning entity's ID; IEntity.EntityID below
        /// returns this field's own FieldID instead.
        /// </summary>
        int renvevex.IField.EntityID
        {
            get { return this.moFieldBase.EntityID; }
        }

        CFieldGroups IField.FieldGroups
        {
            get { return this.moFieldBase.FieldGroups; }
        }

        int renvevex.IField.AttributeOf
        {
            get { return this.moFieldBase.AttributeOf; }
        }

        string IField.Description
        {
            get { return this.moFieldBase.Description; }
        }

        int IField.DisplayMask
        {
            get { return this.moFieldBase.DisplayMask; }
        }

        int renvevex.IField.FieldID
        {
            get { return this.moFieldBase.FieldID; }
        }

        string IField.FieldName
        {
            get { return this.moFieldBase.FieldName; }
        }

        int renvevex.IField.FieldPosition
        {
            get { return this.moFieldBase.FieldPosition; }
        }

        DBFieldTypeEnum IField.FieldType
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

        bool IField.IsIndexed
        {
            get { return this.moFieldBase.IsIndexed; }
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
            get { return this.moFieldBase.IsRecommended;}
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

        PublishStateEnum IField.PublishState
        {
            get { return this.moFieldBase.PublishState; }
        }

        string IField.SchemaName
        {
            get { return this.moFieldBase.SchemaName; }
        }

        /// <summary>
        /// Group membership is kept by the base field, which is passed this wrapper rather than the
        /// base as the member; RemoveFromFieldGroup below does the same.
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

        #region IEntity Members

        /// <summary>
        /// As an IEntity the field identifies itself by its own FieldID and name, and always
        /// reports etCustomField with an empty type name and version 0.0.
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
            get { return 0;}
        }
        #endregion


        #region IPersistData Members

        void IPersistData.Delete()
        {
            ((IPersistData)this.moFieldBase).Delete();
        }

        /// <summary>
        /// With pbValidate false nothing is checked here. With true, a failed Validate makes Insert
        /// return quietly, so neither the base field, the helpers nor the relationship are written.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            IPersistData oFBase =  this.moFieldBase;
            if (pbValidate && ((IPersistData)this).Validate() == false)
            {
                return;
            }

            // Validation has already run above, including the base checks that Validate delegates
            // to, so the base insert is told not to repeat it.
            oFBase.Insert(false);

            // Must follow the base insert, because the helper fields point at moFieldBase.FieldID
            // through AttributeOf and the relationship uses it as PrimaryEntityAttributeID.
            this.CreateAndBindSupportedFields();
            this.CreateRelationship();
        }

        void IPersistData.Load(dmsHelper.IArguments poArgument)
        {
            ((IPersistData)this.moFieldBase).Load(poArgument);
        }

        void IPersistData.ResetDirty()
        {
            ((IPersistData)this.moFieldBase).ResetDirty();
        }

        /// <summary>
        /// Rewrites only the base field; helper fields and relationships made at insert are left as
        /// they are. The target setters also ignore changes once FieldID is nonzero.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {
            IPersistData oFBase = this.moFieldBase;
            if (pbValidate && ((IPersistData)this).Validate() == false)
            {
                return;
            }
            oFBase.Update(false);
        }

        bool IPersistData.Validate()
        {
            // Resolves the base entity type of the referenced type code. A companion base type
            // raises idmsCompanionEntityNotAllwed and yields false before the base field's own
            // checks run; any other target falls through to the base Validate.
            if (moddmsHelper.GetBaseEntityTypeCode(this.moFieldBase.ReferencedEntityTypeCode) == (int)BaseEntityTypeEnum.btCompanion)
            {
                modErrorHandling.RaiseError(IDMSErrorsEnum.idmsCompanionEntityNotAllwed, "CFieldLookup:Validate");
                return false;
            }

            return ((IPersistData)this.moFieldBase).Validate();
        }
        #endregion

        #endregion
        #region internal members

        /// <summary>
        /// Holds all stored state of the field, and every property reads or writes it. The
        /// constructor creates it, so the forwarding members never see it null.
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
        /// Forwards the same context to the base field, so the wrapper and the base load and save
        /// through one context.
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
                ((IPersistData)this.moFieldBase).PersistContext = this.moPersistCtx;
            }
        }

        dmsHelper.ObjectStatus dmsHelper.IPersistData.Status
        {
            get { return ((IPersistData)this.moFieldBase).Status; }
        }

        #endregion

        /// <summary>
        /// Creates the read-only helper fields that carry display values for the lookup, each
        /// attached to a parent through AttributeOf and inserted with validation on. Every helper
        /// is loaded with one shared CLoadEntityInfo built from the owning entity, whose type code
        /// name, schema name and collection name are all taken from EntityIDName.
        /// </summary>
        private void CreateAndBindSupportedFields()
        {
            int liFieldID = 0;
            CLoadEntityInfo oLoadArgs = new CLoadEntityInfo();
            oLoadArgs.EntityID = this.moFieldBase.EntityID;
            oLoadArgs.EntityTypeCode = this.moFieldBase.EntityTypeCode;
            oLoadArgs.EntityTypeCodeName = this.moFieldBase.EntityIDName;
            oLoadArgs.SchemaName = this.moFieldBase.EntityIDName;
            oLoadArgs.CollectionName =  this.moFieldBase.EntityIDName;

            // The first helper is always created. With SchemaName "Project" it becomes
            // "ProjectName", a 255-character small text field under this lookup field.
            CFieldBase oField = new CFieldBase();
            oField.FieldName =  this.moFieldBase.SchemaName + "Name";
            oField.SchemaName = this.moFieldBase.SchemaName + "Name";
            oField.IsVirtual = true;

            // The name helper is virtual unless no referenced entity is set and the mask is
            // lmEntityType, lmStepDefinition or lmStepDefinitionType. The same test below decides
            // whether the ETC helpers exist, so in exactly those cases the name is stored.
            if (!this.moFieldBase.IsReferencedEntitySet)
            {
                if (this.moFieldBase.FieldTypeMask == (int)renvevex.LookupTypeMaskEnum.lmEntityType ||
                    this.moFieldBase.FieldTypeMask == (int)renvevex.LookupTypeMaskEnum.lmStepDefinition ||
                    this.moFieldBase.FieldTypeMask == (int)renvevex.LookupTypeMaskEnum.lmStepDefinitionType)
                {
                    oField.IsVirtual = false;
                }
            }
            
            
            oField.FieldType = DBFieldTypeEnum.ftSmallText;
            oField.FieldSize = 255;
            oField.MaxValue = 255;
            oField.AttributeOf =  this.moFieldBase.FieldID;
            oField.IsEditable = false;
            oField.IsSearchable = false;
            oField.IsCustomField = false;
            ((IPersistData)oField).PersistContext = this.moPersistCtx;

            IPersistData oTo = oField;
            IArguments oArgs = oLoadArgs;
            oTo.Load(oArgs);
            oLoadArgs = (CLoadEntityInfo)oArgs;
            // Each helper is inserted with validation on and is marked non-editable,
            // non-searchable and non-custom.
            oTo.Insert(true);


            if (this.moFieldBase.IsReferencedEntitySet == false)
            {
                if (this.moFieldBase.FieldTypeMask == (int)renvevex.LookupTypeMaskEnum.lmEntityType ||
                    this.moFieldBase.FieldTypeMask == (int)renvevex.LookupTypeMaskEnum.lmStepDefinition ||
                    this.moFieldBase.FieldTypeMask == (int)renvevex.LookupTypeMaskEnum.lmStepDefinitionType)
                {
                    // For "Project" this adds "ProjectETC", a stored enumerator field using the
                    // EntityTypeCodeEnum edit mask, followed by "ProjectETCName", a virtual
                    // 255-character text field.
                    oField = new CFieldBase();
                    oField.FieldName = this.moFieldBase.SchemaName + "ETC";
                    oField.SchemaName = this.moFieldBase.SchemaName + "ETC";
                    oField.IsVirtual = false;
                    oField.FieldType = DBFieldTypeEnum.ftEnumerator;
                    oField.AttributeOf =  this.moFieldBase.FieldID;
                    oField.EditMask = "EntityTypeCodeEnum";
                    oField.IsEditable = false;
                    oField.IsSearchable = false;
                    oField.IsCustomField = false;
                    ((IPersistData)oField).PersistContext = this.moPersistCtx;

                     oTo = oField;
                     oArgs = oLoadArgs;
                    oTo.Load(oArgs);
                    oLoadArgs = (CLoadEntityInfo)oArgs;
                    oTo.Insert(true);

                    // The ETCName helper hangs off the ETC field rather than the lookup field, so
                    // the ETC field's ID is parsed back from its ID string after its insert.
                    liFieldID = Convert.ToInt32(oTo.ID);

                    oField = new CFieldBase();
                    oField.FieldName =  this.moFieldBase.SchemaName + "ETCName";
                    oField.SchemaName =  this.moFieldBase.SchemaName + "ETCName";
                    oField.IsVirtual = true;
                    oField.FieldType = DBFieldTypeEnum.ftSmallText;
                    oField.FieldSize = 255;
                    oField.MaxValue = 255;
                    oField.AttributeOf = liFieldID;
                    oField.IsEditable = false;
                    oField.IsSearchable = false;
                    oField.IsCustomField = false;
                    ((IPersistData)oField).PersistContext = this.moPersistCtx;

                      oTo = oField;
                      oArgs = oLoadArgs;
                    oTo.Load(oArgs);
                    oLoadArgs = (CLoadEntityInfo)oArgs;
                    oTo.Insert(true);
                }
            }
        }


        /// <summary>
        /// Records the lookup as a linked relationship from the owning entity and this field to the
        /// referenced entity's primary key field. The context must be a CDB, or the cast fails; when
        /// the referenced type code resolves to no entity, no relationship is recorded.
        /// </summary>
        private void CreateRelationship()
        {
            CDB oCDBCtx = (CDB)this.moPersistCtx;
            CEntity oRelatedEntity = oCDBCtx.Schema.Entities.GetEntityByTypeCode(this.moFieldBase.ReferencedEntityTypeCode);
            if (oRelatedEntity == null)
            {
                return;
            }
            // Looks up the owning entity in the schema using its ID as a string key; only its base
            // type is used, and btCustom triggers the second relationship below.
            bool lbIsCustomEntity = moddmsHelper.GetBaseEntityTypeCode(oCDBCtx.Schema.Entities.Item(this.moFieldBase.EntityID.ToString()).EntityTypeCode) == (int)BaseEntityTypeEnum.btCustom;


            CRelationship oRel = new CRelationship();
            oRel.PrimaryEntityID = this.moFieldBase.EntityID;
            oRel.PrimaryEntityAttributeID = this.moFieldBase.FieldID;
            oRel.RelatedEntityID = oRelatedEntity.OID;
            oRel.RelatedEntityAttributeID = oRelatedEntity.Attributes.PrimaryKey.FieldID;
            oRel.RelationshipType = RelationshipTypeEnum.rtLinked;
            ((IPersistData)oRel).PersistContext = this.moPersistCtx;
            ((IPersistData)oRel).Insert(false);

            if (lbIsCustomEntity)
            {
                CRelationship oVoidRel = new CRelationship();
                // Custom owning entities get a second relationship whose primary entity ID is
                // negated, so EntityID 42 gives -42. Both relationships use the same attribute and
                // target and are inserted without validation.
                oVoidRel.PrimaryEntityID = -1 * this.moFieldBase.EntityID;
                oVoidRel.PrimaryEntityAttributeID = this.moFieldBase.FieldID;
                oVoidRel.RelatedEntityID = oRelatedEntity.OID;
                oVoidRel.RelatedEntityAttributeID = oRelatedEntity.Attributes.PrimaryKey.FieldID;
                oVoidRel.RelationshipType = RelationshipTypeEnum.rtLinked;
                ((IPersistData)oVoidRel).PersistContext = this.moPersistCtx;
                ((IPersistData)oVoidRel).Insert(false);
            }
        }
        #endregion
       
    }

}
