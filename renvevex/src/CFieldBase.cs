/*
 * Holds one field definition of an entity. It is filled either from a catalogue row or from
 * parent-entity info, and it is written back to tblFieldList through the IPersistData members.
 * Property setters record each kind of change as a bit in meEditFlag. Insert and Update read those
 * bits to choose which columns to write and whether to create, alter or index the physical column,
 * and ResetDirty clears them afterwards. Insert and Publish build the column through CreateField,
 * Update resizes it through AlterField, and Delete drops it through DropField before it removes
 * catalogue rows. All database work goes through moPersistCtx, which must be set through
 * IPersistData.PersistContext before any save, group lookup or delete.
 */
namespace renvevex
{
	using dmsHelper;

	/// <summary>
	/// The IPersistData members are implemented explicitly, so they can only be reached through an
	/// IPersistData reference. That is why Publish, Validate and the other save paths cast this
	/// before calling Insert, Update, Validate or ResetDirty.
	/// </summary>
	internal class CFieldBase : dmsHelper.IPersistData
	{
		private const int ASK_WHILE_NEW = 1;
		private const int DONTASK_WHILE_NEW = 2;
		private const int ASK_WHILE_SAVE = 3;
		private const int DONTASK_WHILE_SAVE = 4;

		/// <summary>
		/// Longest field name Validate accepts. A 41-character name raises error 8204, with this
		/// limit passed as the error argument.
		/// </summary>
		private const int FIELD_NAME_LIMIT = 40;

		/// <summary>
		/// Context for every query and stored-procedure call. FieldGroups, Delete and IndexField
		/// cast it to CDB to reach the schema or the connector, so in those paths it must be a CDB.
		/// </summary>
		private IPersistContext moPersistCtx;

		private string msObjectSpaceID = string.Empty;
		/// <summary>
		/// Table schema name of the owning entity. For an entity with a negative type code, it
		/// holds the name returned by GetVirtualEntitySchemaName rather than the raw catalogue
		/// name.
		/// </summary>
		private string msEntityIDName = string.Empty;
		/// <summary>
		/// Physical column name. Insert generates it with a gx prefix unless the SchemaName setter
		/// ran since the last ResetDirty.
		/// </summary>
		private string msSchemaName = string.Empty;
		private string msFieldName = string.Empty;
		private string msDescription = string.Empty;
		private System.DateTime mtCreatedDate = System.DateTime.FromOADate(0);
		private System.DateTime mtModifiedDate = System.DateTime.FromOADate(0);
		private string msDefaultValue = string.Empty;
		private string msEditMask = string.Empty;
		private string msLastGeneratedValue = string.Empty;
		/// <summary>
		/// Snapshot of the mask and last generated value, taken on the first EditMask change after
		/// a load or ResetDirty. An empty string means no snapshot is held.
		/// </summary>
		private string msOriginalEditMask = string.Empty;
		private string msOriginalLastGeneratedValue = string.Empty;

		private string msReferencedEntityTypeCodeName = string.Empty;

		private string msBooleanBitMask = string.Empty;

		/// <summary>
		/// dmsNotActive until a catalogue row is loaded or the field is inserted, dmsActive
		/// afterwards, and dmsDeleted only after Delete removes the row. FieldGroups, the
		/// group-membership methods and Delete check it.
		/// </summary>
		private dmsHelper.ObjectStatus meObjectStatus;
		/// <summary>
		/// Pending changes since the last ResetDirty. efIsDirty decides whether Update does
		/// anything at all, and the other bits choose which optional columns and schema actions
		/// Insert and Update perform.
		/// </summary>
		private FieldObjEditFlags meEditFlag;
		private FieldObjValidateFlags meValidateFlag;

		/// <summary>
		/// Catalogue key (FieldListID). Zero means no key has been assigned yet, and Insert then
		/// computes the next free key itself.
		/// </summary>
		private int mlOID;
		private int mlEntityID;
		/// <summary>
		/// A negative value marks a virtual entity, whose table name is mapped through
		/// GetVirtualEntitySchemaName wherever this code is set.
		/// </summary>
		private int mlEntityTypeCode;
		private int mlFieldPosition;
		private DBFieldTypeEnum meFieldType;
		private bool mbIsCustomField;
		private bool mbIsRecommended;
		private bool mbIsSearchable;
		private PublishStateEnum mePublishState;
		private bool mbIsUnique;
		/// <summary>
		/// Stored inverted in the catalogue as AllowNull, both when loading and when saving.
		/// </summary>
		private bool mbIsRequired;
		private bool mbIsPrimaryNameField;
		private bool mbIsPrimaryKey;
		private int mlAttributeOf;
		private int mlDisplayMask;

		private bool mbIsFulltextSearchEnabled;
		private bool mbIsVirtual;
		private bool mbIsInherited;
		private bool mbIsIndexed;
		private int mlPrecisionValue;

		private int mlFieldSize;

		/// <summary>
		/// Cached result of the FieldGroups query. Null makes the next read of an active field
		/// query again.
		/// </summary>
		private CFieldGroups mcolFieldGroups;

		private bool mbCanEnterData;
		private bool mbCanModifyData;
		private bool mbCanViewData;
		private bool mbIsEditable;

		private bool mbHasListData;
		private bool mbAllowMultipleSelection;

		/// <summary>
		/// True only when the default value is non-empty. While it is false, Insert writes NULL,
		/// and Update writes NULL when the default was flagged as changed.
		/// </summary>
		private bool mbDefalutValueSet;

		/// <summary>
		/// Kept apart from its Set flag so that zero can be a real bound. With the flag false, the
		/// column is saved as NULL whatever this value holds.
		/// </summary>
		private double mdMinValue;
		private bool mbMinValueSet;

		private double mdMaxValue;
		private bool mbMaxValueSet;

		private bool mbAutoGenerate;
		/// <summary>
		/// -1 from the constructor for a new field, 0 when a loaded row holds NULL.
		/// </summary>
		private int mlStepValue;
		private int mlAutoGenerateConst;

		private EntityTypeCodeEnum mlReferencedEntityTypeCode;

		private LookupTypeMaskEnum mlFieldTypeMask;

		//Security
		private CEntityProxy moSecurityLabel;

		private enum FieldObjValidateFlags
		{
			vfNotSet = 0x0,
		}

		/// <summary>
		/// Bits combined in meEditFlag. Each value is its own power of two, so several changes can
		/// be pending at once. For example, setting DefaultValue leaves efIsDirty |
		/// efDefaultValueChanged = 0x5.
		/// </summary>
		private enum FieldObjEditFlags
		{
			efNoChange = 0x0,
			efIsDirty = 0x1,
			efExtendedPropertiesChanged = 0x2,
			efDefaultValueChanged = 0x4,
			efMinValueChanged = 0x8,
			efMaxValueChanged = 0x10,
			efReferencedEntityIDChanged = 0x20,
			efAttributeOfChanged = 0x40,
			efAutoGenerateEditMaskChanged = 0x80,
			efLastGeneratedValueChanged = 0x100,
			efPrimaryNameFieldChanged = 0x200,
			efSchemaNameset = 0x400,
			efFieldTypeMaskSet = 0x800,
			efIndexedStatusChanged = 0x1000,
			ftFieldSizeChanged = 0x2000,
			efFTSStatusChanged = 0x4000,
		}

		//Public methods

		public CFieldBase()
		{
			// Defaults for a new field: custom, no key, no owner or parent attribute, not active,
			// all data rights granted, random auto-generation and a step of -1 until a row is
			// loaded.
			mbIsCustomField = true;
			mlOID = 0;
			mlAttributeOf = 0;
			mlEntityID = 0;
			meObjectStatus = dmsHelper.ObjectStatus.dmsNotActive;
			mbCanEnterData = true;
			mbCanModifyData = true;
			mbCanViewData = true;
			mbIsEditable = true;
			mlAutoGenerateConst = (int)renvevex.AutoGenerateEnum.AutoGenerateRandom;
			mlStepValue = -1;
		}

		/// <summary>
		/// Copies one catalogue row into the fields and makes the object active. Nullable columns
		/// are checked for DBNull and fall back to zero, false, empty or a default enum. Columns
		/// converted without a check, such as FieldListID, EntityID and the boolean flags, must
		/// hold values in the row.
		/// </summary>
		private void LoadAttributeMetaData(CLoadAttributeMetaData poArgument)
		{
			// Drops any cached groups so that FieldGroups queries again for the field just loaded.
			mcolFieldGroups = null;
			System.Data.DataRow oFields = poArgument.Fields;

			mlOID = System.Convert.ToInt32(oFields["FieldListID"]);
			mlEntityID = System.Convert.ToInt32(oFields["EntityID"]);
			// The ?? only catches a C# null. A SQL NULL arrives as DBNull, which Convert.ToString
			// turns into an empty string.
			msEntityIDName = System.Convert.ToString(oFields["EntityIDName"] ?? "");
			// A virtual entity is recognised by a negative type code, or by a negative entity ID
			// when the type code is NULL. In either case the table name is mapped through
			// GetVirtualEntitySchemaName.
			if (oFields["EntityTypeCode"] != System.DBNull.Value)
			{
				mlEntityTypeCode = System.Convert.ToInt32(oFields["EntityTypeCode"]);
				if (mlEntityTypeCode < 0)
				{
					msEntityIDName = moddmsHelper.GetVirtualEntitySchemaName(msEntityIDName);
				}
			}
			else
			{
				mlEntityTypeCode = 0;
				if (mlEntityID < 0)
				{
					msEntityIDName = moddmsHelper.GetVirtualEntitySchemaName(msEntityIDName);
				}
			}

			if (oFields["FieldPosition"] != System.DBNull.Value)
			{
				mlFieldPosition = System.Convert.ToInt32(oFields["FieldPosition"]);
			}
			else
			{
				mlFieldPosition = 0;
			}
			msSchemaName = System.Convert.ToString(oFields["SchemaName"]);
			msFieldName = System.Convert.ToString(oFields["FieldName"]);
			msDescription = System.Convert.ToString(oFields["Description"] ?? "");
			meFieldType = (DBFieldTypeEnum)(System.Convert.ToInt32(oFields["FieldDataType"]));
			mbIsCustomField = System.Convert.ToBoolean(oFields["IsCustomField"]);
			mbIsRecommended = System.Convert.ToBoolean(oFields["IsRecommended"]);
			mbIsSearchable = System.Convert.ToBoolean(oFields["IsValidForQuery"]);
			mePublishState = (renvevex.PublishStateEnum)(System.Convert.ToInt32(oFields["PublishState"]));
			mbIsUnique = System.Convert.ToBoolean(oFields["UniqueValues"]);
			// The catalogue stores nullability, so required is its negation: AllowNull = true
			// gives mbIsRequired = false.
			mbIsRequired = !System.Convert.ToBoolean(oFields["AllowNull"]);
			mbIsPrimaryNameField = System.Convert.ToBoolean(oFields["IsPrimaryNameField"]);
			mbIsPrimaryKey = System.Convert.ToBoolean(oFields["IsPrimaryKey"]);
			mbIsEditable = System.Convert.ToBoolean(oFields["IsEditable"]);
			mtCreatedDate = System.Convert.ToDateTime(oFields["CreatedDate"]);
			mtModifiedDate = System.Convert.ToDateTime(oFields["ModifiedDate"]);
			msBooleanBitMask = System.Convert.ToString(oFields["BooleanBitMask"] ?? "");
			mbCanEnterData = System.Convert.ToBoolean(oFields["CanEnterData"]);
			mbCanModifyData = System.Convert.ToBoolean(oFields["CanModifyData"]);
			mbCanViewData = System.Convert.ToBoolean(oFields["CanViewData"]);
			// An existing proxy is reused and only its key and name are replaced. A NULL label
			// discards the proxy, so SecurityLabel then returns null.
			if (oFields["SecurityLabelID"] != System.DBNull.Value)
			{
				if (moSecurityLabel == null)
				{
					moSecurityLabel = new CEntityProxy();
					moSecurityLabel.EntityTypeCode = (int)EntityTypeCodeEnum.etSecurityLabel;
				}
				moSecurityLabel.EntityID = System.Convert.ToInt32(oFields["SecurityLabelID"]);
				moSecurityLabel.EntityIDName = System.Convert.ToString(oFields["SecurityLabelIDName"] ?? "");
			}
			else
			{
				moSecurityLabel = null;
			}
			if (oFields["IsIndexed"] != System.DBNull.Value)
			{
				mbIsIndexed = System.Convert.ToBoolean(oFields["IsIndexed"]);
			}
			else
			{
				mbIsIndexed = false;
			}

			if (oFields["AttributeOf"] != System.DBNull.Value)
			{
				mlAttributeOf = System.Convert.ToInt32(oFields["AttributeOf"]);
			}
			else
			{
				mlAttributeOf = 0;
			}

			if (oFields["DisplayMask"] == System.DBNull.Value)
			{
				mlDisplayMask = 0;
			}
			else
			{
				mlDisplayMask = System.Convert.ToInt32(oFields["DisplayMask"]);
			}

			mbIsFulltextSearchEnabled = System.Convert.ToBoolean(oFields["FTSEnabled"]);
			mbIsVirtual = System.Convert.ToBoolean(oFields["IsVirtual"]);
			mbHasListData = System.Convert.ToBoolean(oFields["HasListData"]);
			mbAllowMultipleSelection = System.Convert.ToBoolean(oFields["AllowMultipleSelection"]);
			// A NULL column leaves the previous default and its Set flag untouched. An empty
			// string also keeps the flag as it was, because only a non-empty value sets it here.
			if (oFields["DefaultValue"] != System.DBNull.Value)
			{
				msDefaultValue = System.Convert.ToString(oFields["DefaultValue"] ?? "");
				if (msDefaultValue.Length != 0)
				{
					mbDefalutValueSet = true;
				}
			}

			// NULL bounds become 0 with the Set flag false, so a stored 0 and a missing bound stay
			// distinguishable through MinValueSet and MaxValueSet.
			if (oFields["MinValue"] == System.DBNull.Value)
			{
				mdMinValue = 0;
				mbMinValueSet = false;
			}
			else
			{
				mdMinValue = System.Convert.ToDouble(oFields["MinValue"]);
				mbMinValueSet = true;
			}
			if (oFields["MaxValue"] == System.DBNull.Value)
			{
				mdMaxValue = 0;
				mbMaxValueSet = false;
			}
			else
			{
				mdMaxValue = System.Convert.ToDouble(oFields["MaxValue"]);
				mbMaxValueSet = true;
			}
			mbAutoGenerate = System.Convert.ToBoolean(oFields["AutoGenerate"]);
			msEditMask = System.Convert.ToString(oFields["Template"] ?? "");
			msLastGeneratedValue = System.Convert.ToString(oFields["LastGeneratedValue"] ?? "");
			// A NULL step is read as 0, while a field that was never loaded keeps the
			// constructor's -1.
			if (oFields["StepValue"] == System.DBNull.Value)
			{
				mlStepValue = 0;
			}
			else
			{
				mlStepValue = System.Convert.ToInt32(oFields["StepValue"]);
			}
			if (oFields["AutoGenerateConst"] == System.DBNull.Value)
			{
				mlAutoGenerateConst = (int)(renvevex.AutoGenerateEnum.AutoGenerateRandom);
			}
			else
			{
				mlAutoGenerateConst = System.Convert.ToInt32(oFields["AutoGenerateConst"]);
			}

			if (oFields["PrecisionValue"] != System.DBNull.Value)
			{
				mlPrecisionValue = System.Convert.ToInt32(oFields["PrecisionValue"]);
			}
			else
			{
				mlPrecisionValue = 0;
			}

			// A fresh load starts with no EditMask snapshot, so the next mask change snapshots the
			// loaded values.
			msOriginalLastGeneratedValue = string.Empty;
			msOriginalEditMask = string.Empty;

			// With no referenced entity, the type mask is cleared here, but the FieldTypeMask
			// column read right after overwrites it in both branches.
			if (oFields["ReferencedEntityTypeCode"] != System.DBNull.Value)
			{
				msReferencedEntityTypeCodeName = System.Convert.ToString(oFields["ReferencedEntityTypeCodeName"] ?? "");
				mlReferencedEntityTypeCode = (EntityTypeCodeEnum)(System.Convert.ToInt32(oFields["ReferencedEntityTypeCode"]));
			}
			else
			{
				msReferencedEntityTypeCodeName = string.Empty;
				mlReferencedEntityTypeCode = EntityTypeCodeEnum.etNone;
				mlFieldTypeMask = LookupTypeMaskEnum.lmNotSet;
			}

			if (oFields["FieldTypeMask"] != System.DBNull.Value)
			{
				mlFieldTypeMask = (LookupTypeMaskEnum)(System.Convert.ToInt32(oFields["FieldTypeMask"]));
			}
			else
			{
				mlFieldTypeMask = LookupTypeMaskEnum.lmNotSet;
			}

			if (oFields["FieldSize"] != System.DBNull.Value)
			{
				mlFieldSize = System.Convert.ToInt32(oFields["FieldSize"]);
			}
			else
			{
				mlFieldSize = 0;
			}

			// An inherited field never counts as a primary key of this entity, so the flag read
			// earlier is dropped.
			mbIsInherited = System.Convert.ToBoolean(oFields["IsInherited"]);
			if (mbIsInherited)
			{
				mbIsPrimaryKey = false;
			}
			// Only a full row load makes the object active. LoadParentEntityInfo leaves the status
			// unchanged.
			meObjectStatus = dmsHelper.ObjectStatus.dmsActive;
		}

		/// <summary>
		/// Prepares a new field for an entity by setting its owner ID, type code and table name.
		/// The publish state comes from FieldAlreadyPublished, and Insert creates the physical
		/// column only while the state is UnPublished.
		/// </summary>
		private void LoadParentEntityInfo(CLoadEntityInfo poArgument)
		{
			mlEntityID = poArgument.EntityID;
			mlEntityTypeCode = poArgument.EntityTypeCode;
			msEntityIDName = poArgument.SchemaName;
			if (mlEntityTypeCode < 0)
			{
				msEntityIDName = moddmsHelper.GetVirtualEntitySchemaName(msEntityIDName);
			}
			if (poArgument.FieldAlreadyPublished)
			{
				mePublishState = PublishStateEnum.Published;
			}
			else
			{
				mePublishState = PublishStateEnum.UnPublished;
			}
		}

		/// <summary>
		/// Runs the query only for an active field with no cached collection. It queries the
		/// field-group entity, joined to the field entity and filtered on this field's key, and
		/// caches what BulkRetrive returns. A field that is not active returns whatever was
		/// assigned, which may be null.
		/// </summary>
		public CFieldGroups FieldGroups
		{
			get
			{
				if (mcolFieldGroups == null && meObjectStatus == dmsHelper.ObjectStatus.dmsActive)
				{
					CFieldGroupManager oManager = new CFieldGroupManager();
					oManager.DB = (CDB)moPersistCtx;

					CDB oDB = (CDB)moPersistCtx;
					CQuery oQuery = new CQuery();
					CEntity oFieldEntity = oDB.Schema.Entities.GetEntityByTypeCode((int)(EntityTypeCodeEnum.etField));
					CEntity oPrimaryEntity = oDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeCodeEnum.etFieldGroup);
					oQuery.EntityName = oPrimaryEntity.SchemaName;
					oQuery.MaxRows = -1;

					int lRel = 0;

					// Takes the first relationship of the field-group entity that has the field
					// entity at either end. Its OID is then used as the key for the Item lookup
					// below. If none matches, lRel stays 0 and the lookup uses the key "0".
					foreach (CRelationship oRelationship in oPrimaryEntity.Relationship)
					{
						if (oRelationship.RelatedEntityName == oFieldEntity.Name || oRelationship.PrimaryEntityName == oFieldEntity.Name)
						{
							lRel = oRelationship.OID;
							break;
						}
					}

					CRelationship oJoinRel = oPrimaryEntity.Relationship.Item(lRel.ToString());
					if (oJoinRel != null)
					{
						CJoinExpression oJoin = moddmsHelper.CreateJoin(oJoinRel.PrimaryEntityName ,oJoinRel.PrimaryEntityAttributeName,oJoinRel.RelatedEntityName,oJoinRel.RelatedEntityAttributeName);
                        oJoin.Criteria = new ConditionExpression();
						// The join condition compares the field entity's primary-key column with
						// mlOID, so only groups linked to this field can be returned.
						oJoin.Criteria.Conditions.Add(moddmsHelper.AddCondition(oFieldEntity.Attributes.PrimaryKey.SchemaName, ConditionOperatorEnum.dcoEqualto, mlOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));

						oQuery.Joins.Add(oJoin);
					}
					mcolFieldGroups = oManager.BulkRetrive(oQuery);
				}
				return mcolFieldGroups;
			}
			set
			{
				mcolFieldGroups = value;
			}
		}

		/// <summary>
		/// Raises 12297 and returns false for a field that is not saved yet or already deleted.
		/// Otherwise the link removal is handed to CFieldGroupManager, and its result is returned.
		/// The cached FieldGroups collection is not touched.
		/// </summary>
		public bool RemoveFromGroup(string psGroupName, renvevex.IField poField)
		{
			if (meObjectStatus == dmsHelper.ObjectStatus.dmsNotActive || meObjectStatus == dmsHelper.ObjectStatus.dmsDeleted)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_NOT_REGISTERED, "CFieldBase:RemoveFromGroup");
				return false;
			}

			CFieldGroupManager oManager = new CFieldGroupManager();
			oManager.DB = (CDB)moPersistCtx;
			return oManager.RemoveFieldGroupLink(psGroupName, poField);
		}

		/// <summary>
		/// The link is created by CFieldGroupManager using this field's context, and the group it
		/// returns is passed back.
		/// </summary>
		public renvevex.CFieldGroup AddToFieldGroup(string psGroupName, renvevex.IField poField)
		{
            if (meObjectStatus == dmsHelper.ObjectStatus.dmsNotActive || meObjectStatus == dmsHelper.ObjectStatus.dmsDeleted)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_NOT_REGISTERED, "CFieldBase:AddToFieldGroup");
            }

            CFieldGroupManager oManager = new CFieldGroupManager();
			oManager.DB = (CDB)moPersistCtx;
			return oManager.AddFieldGroupLink(psGroupName, poField);
		}

		public bool HasListData
		{
			set
			{
				mbHasListData = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}

			get
			{
				return mbHasListData;
			}
		}

		public bool AllowMultipleSelection
		{
			set
			{
				mbAllowMultipleSelection = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}

			get
			{
				return mbAllowMultipleSelection;
			}
		}

		/// <summary>
		/// The value is trimmed, so it must not be null. An empty result is saved as NULL by both
		/// Insert and Update.
		/// </summary>
		public string BooleanBitMask
		{
			set
			{
				msBooleanBitMask = value.Trim();
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return msBooleanBitMask;
			}
		}

		/// <summary>
		/// The value is trimmed before the Set flag is derived from its length. So assigning "  "
		/// clears the default, and the next save writes DefaultValue = NULL.
		/// </summary>
		public string DefaultValue
		{
			set
			{
				msDefaultValue = value.Trim();
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efDefaultValueChanged;
				mbDefalutValueSet = msDefaultValue.Length != 0;
			}
			get
			{
				return msDefaultValue;
			}
		}

		public int DisplayMask
		{
			set
			{
				mlDisplayMask = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mlDisplayMask;
			}
		}

		/// <summary>
		/// Any assignment, 0 included, marks the bound as set. ResetMinValue is the way back to a
		/// NULL bound.
		/// </summary>
		public double MinValue
		{
			set
			{
				mdMinValue = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efMinValueChanged;
				mbMinValueSet = true;
			}
			get
			{
				return mdMinValue;
			}
		}

		public double MaxValue
		{
			set
			{
				mdMaxValue = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efMaxValueChanged;
				mbMaxValueSet = true;
			}
			get
			{
				return mdMaxValue;
			}
		}

		public bool DefaultValueSet
		{
			get
			{
				return mbDefalutValueSet;
			}
		}

		public bool MaxValueSet
		{
			get
			{
				return mbMaxValueSet;
			}
		}

		public bool MinValueSet
		{
			get
			{
				return mbMinValueSet;
			}
		}

		/// <summary>
		/// Changes how saves treat other columns: while it is true, MinValue and MaxValue are
		/// written as NULL, the three auto-generation columns are filled, and the IsUnique getter
		/// reports true.
		/// </summary>
		public bool AutoGenerate
		{
			set
			{
				mbAutoGenerate = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mbAutoGenerate;
			}
		}

		public string EditMask
		{
			set
			{
				// Assigning the current mask returns at once, so no change bits are raised and
				// LastGeneratedValue is not touched.
				if (value == msEditMask)
				{
					return;
				}

				// The snapshot is taken only while none is held, that is, on the first change
				// since a load or ResetDirty. When the original mask was empty, the snapshot stays
				// empty, so every later change snapshots again.
				if (string.IsNullOrEmpty(msOriginalEditMask))
				{
					msOriginalEditMask = msEditMask;
					//Save msLastGeneratedValue only the first time Edit mask is changed
					msOriginalLastGeneratedValue = msLastGeneratedValue;
				}
				msEditMask = value;
				// Changing back to the snapshot mask drops the snapshot. An empty mask never drops
				// it, because of the length check.
				if (msOriginalEditMask == msEditMask)
				{
					if (msEditMask.Length != 0)
					{
						msOriginalLastGeneratedValue = string.Empty;
						msOriginalEditMask = string.Empty;
					}
				}
				//When EditMask changed reset LastGeneratedValue
				this.LastGeneratedValue = msOriginalLastGeneratedValue;
				// Example: with mask "A" and last value "A005", setting "B" stores the snapshot
				// ("A", "A005") and LastGeneratedValue stays "A005". Setting "A" again then clears
				// the snapshot, and LastGeneratedValue becomes empty. Both steps also raise
				// efLastGeneratedValueChanged through the LastGeneratedValue setter.
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efAutoGenerateEditMaskChanged;
			}
			get
			{
				return msEditMask;
			}
		}

		public string LastGeneratedValue
		{
			set
			{
				// The value is trimmed, so it must not be null. Insert and Update store it only
				// while AutoGenerate is true and write NULL otherwise.
				msLastGeneratedValue = value.Trim();
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efLastGeneratedValueChanged;
			}
			get
			{
				return msLastGeneratedValue;
			}
		}

		public int StepValue
		{
			set
			{
				mlStepValue = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mlStepValue;
			}
		}

		public int AutoGenerateConst
		{
			set
			{
				mlAutoGenerateConst = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mlAutoGenerateConst;
			}
		}

		public bool IsReferencedEntitySet
		{
			get
			{
				// True only after ReferencedEntityTypeCode was assigned since the last ResetDirty.
				// A reference read from the catalogue does not set this bit.
				return ((meEditFlag & FieldObjEditFlags.efReferencedEntityIDChanged) == FieldObjEditFlags.efReferencedEntityIDChanged);
			}
		}

		public string ReferencedEntityIDName
		{
			get
			{
				return msReferencedEntityTypeCodeName;
			}
		}

		public int ReferencedEntityTypeCode
		{
			set
			{
				mlReferencedEntityTypeCode = (EntityTypeCodeEnum)value;
				// Unless FieldTypeMask was assigned since the last ResetDirty, the lookup mask is
				// derived from the code. The document-type code gives lmDocTypeEntity, codes below
				// 1000 give lmSystemEntity, 1000 to 1999 give lmDataListEntity, and 2000 or more
				// give lmDocTypeEntity. For example, 1500 gives lmDataListEntity, and 2300 gives
				// lmDocTypeEntity.
				if ((meEditFlag & FieldObjEditFlags.efFieldTypeMaskSet) != FieldObjEditFlags.efFieldTypeMaskSet)
				{
					//If LookUp Entity is Document Type
					if (mlReferencedEntityTypeCode == EntityTypeCodeEnum.etDocType)
					{
						mlFieldTypeMask = LookupTypeMaskEnum.lmDocTypeEntity;
					}
					else
					{
						//If LookUp Entity is SystemEntity
						if ((int)mlReferencedEntityTypeCode < 1000)
						{
							mlFieldTypeMask = LookupTypeMaskEnum.lmSystemEntity;
						}
						else
						{
							//If LookUp Entity is DataList
							if ((int)mlReferencedEntityTypeCode < 2000)
							{
								mlFieldTypeMask = LookupTypeMaskEnum.lmDataListEntity;
							}
							else
							{
								if ((int)mlReferencedEntityTypeCode >= 2000)
								{
									mlFieldTypeMask = LookupTypeMaskEnum.lmDocTypeEntity;
								}
								else
								{
									mlFieldTypeMask = LookupTypeMaskEnum.lmCustomEntity;
								}
							}
						}
					}
				}
				// The bit raised here is what makes Insert write ReferencedEntityTypeCode. Without
				// it, the column is inserted as NULL.
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efReferencedEntityIDChanged;
			}
			get
			{
				return (int)mlReferencedEntityTypeCode;
			}
		}

		public bool IsFulltextSearchEnabled
		{
			set
			{
				// An unchanged value raises nothing, so efFTSStatusChanged marks only a real
				// toggle.
				if (value == mbIsFulltextSearchEnabled)
				{
					return;
				}
				mbIsFulltextSearchEnabled = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efFTSStatusChanged;
			}
			get
			{
				return mbIsFulltextSearchEnabled;
			}
		}

		public int AttributeOf
		{
			set
			{
				mlAttributeOf = value;
				// efAttributeOfChanged is what makes Insert write AttributeOf. Without it, a new
				// row gets NULL there. Update does not write this column.
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efAttributeOfChanged;
			}
			get
			{
				return mlAttributeOf;
			}
		}

		public bool IsPrimaryKey
		{
			set
			{
				// An unchanged value raises nothing. CreateField, AlterField and DropField read
				// this flag to add the dfaUnique attribute bit.
				if (mbIsPrimaryKey == value)
				{
					return;
				}
				mbIsPrimaryKey = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mbIsPrimaryKey;
			}
		}

		public bool IsPrimaryNameKey
		{
			set
			{
				mbIsPrimaryNameField = value;
				// The bit is raised even when the value is false. Insert and Update clear the
				// entity's other primary-name fields and run the primary-name procedure only when
				// it is true.
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efPrimaryNameFieldChanged;
			}
			get
			{
				return mbIsPrimaryNameField;
			}
		}

		public bool IsRequired
		{
			set
			{
				mbIsRequired = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mbIsRequired;
			}
		}

		public bool IsUnique
		{
			set
			{
				mbIsUnique = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				if (mbIsUnique || mbAutoGenerate)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

        public PublishStateEnum PublishState
        {
            set
            {
                // No change bit is raised, so this assignment alone does not make Update save
                // anything.
                mePublishState = value;
            }
            get
            {
                return mePublishState;
            }
        }

        public bool IsSearchable
		{
			set
			{
				mbIsSearchable = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mbIsSearchable;
			}
		}

		public bool IsVirtual
		{
			set
			{
				mbIsVirtual = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mbIsVirtual;
			}
		}

		public bool IsInherited
		{
			get
			{
				return mbIsInherited;
			}
		}

		public bool IsRecommended
		{
			set
			{
				mbIsRecommended = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mbIsRecommended;
			}
		}

		public bool IsCustomField
		{
			set
			{
				mbIsCustomField = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mbIsCustomField;
			}
		}

		public int EntityID
		{
			set
			{
				// No change bit is raised. EntityID is written by Insert only, because Update's
				// SET list has no EntityID column.
				mlEntityID = value;
			}
			get
			{
				return mlEntityID;
			}
		}

		public string EntityIDName
		{
			get
			{
				return msEntityIDName;
			}
		}

		public int EntityTypeCode
		{
			get
			{
				return mlEntityTypeCode;
			}
		}

		public int FieldPosition
		{
			set
			{
				mlFieldPosition = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mlFieldPosition;
			}
		}

		public string SchemaName
		{
			set
			{
				msSchemaName = value;
				// efSchemaNameset stops Insert from generating a gx-prefixed name, so the value
				// given here is used as the column name.
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efSchemaNameset;
			}
			get
			{
				return msSchemaName;
			}
		}

		public string FieldName
		{
			set
			{
				bool bHasError = true;
				// A name containing a slash, double quote, period, asterisk, colon, angle bracket
				// or pipe raises 8206, and the old name is kept.
				if (!System.Text.RegularExpressions.Regex.IsMatch(value, ".*[\\/\".*:.<>|].*"))
				{
					bHasError = false;
				}

				if (bHasError)
				{
					modErrorHandling.RaiseError(modErrorNumbers.FIELD_NAME_INVALID_CHARACTERS_ERR, "CFieldBase:FieldName ");
					return;
				}

				// A value that differs from the current name only by surrounding spaces is
				// ignored. Any other value is stored as given, spaces included.
				if (msFieldName == value.Trim())
				{
					return;
				}

				msFieldName = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return msFieldName;
			}
		}

		public DBFieldTypeEnum FieldType
		{
			set
			{
				meFieldType = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return meFieldType;
			}
		}

		public int FieldSize
		{
			set
			{
				// An unchanged size raises nothing. A change raises ftFieldSizeChanged, which
				// makes Update alter the physical column and write FieldSize.
				if (mlFieldSize == value)
				{
					return;
				}
				mlFieldSize = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.ftFieldSizeChanged;
			}
			get
			{
				return mlFieldSize;
			}
		}

		public int FieldID
		{
			set
			{
				// No change bit is raised. Insert uses a non-zero value as the key instead of
				// computing MAX+1.
				mlOID = value;
			}
			get
			{
				return mlOID;
			}
		}

		public int FieldTypeMask
		{
			set
			{
				mlFieldTypeMask = (LookupTypeMaskEnum)value;
				// efFieldTypeMaskSet keeps later ReferencedEntityTypeCode assignments from
				// overwriting this mask until ResetDirty.
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efFieldTypeMaskSet;
			}

			get
			{
				return (int)mlFieldTypeMask;
			}
		}

		public bool CanEnterData
		{
			set
			{
				// Read from the catalogue but not written by Insert or Update, so these rights
				// raise no change bit.
				mbCanEnterData = value;
			}
			get
			{
				return mbCanEnterData;
			}
		}

		public bool CanModifyData
		{
			set
			{
				mbCanModifyData = value;
			}
			get
			{
				return mbCanModifyData;
			}
		}

		public bool CanViewData
		{
			set
			{
				mbCanViewData = value;
			}
			get
			{
				return mbCanViewData;
			}
		}

		public renvevex.CEntityProxy SecurityLabel
		{
			set
			{
				// No change bit is raised, and neither Insert nor Update writes the label.
				moSecurityLabel = value;
			}
			get
			{
				return moSecurityLabel;
			}
		}

		public bool IsEditable
		{
			set
			{
				mbIsEditable = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mbIsEditable;
			}
		}

		public System.DateTime CreatedDate
		{
			get
			{
				return mtCreatedDate;
			}
		}

		public System.DateTime ModifiedDate
		{
			get
			{
				return mtModifiedDate;
			}
		}

		public bool IsIndexed
		{
			set
			{
				// An unchanged value raises nothing. A change raises efIndexedStatusChanged, which
				// AlterField reads before adding the index attribute bit.
				if (value == mbIsIndexed)
				{
					return;
				}
				mbIsIndexed = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efIndexedStatusChanged;
			}
			get
			{
				return mbIsIndexed;
			}
		}

		public string Description
		{
			set
			{
				msDescription = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return msDescription;
			}
		}

		public int PrecisionValue
		{
			set
			{
				mlPrecisionValue = value;
				meEditFlag |= FieldObjEditFlags.efIsDirty;
			}
			get
			{
				return mlPrecisionValue;
			}
		}

		public void ResetMaxValue()
		{
			// mdMaxValue is kept, but with the Set flag cleared, Update writes MaxValue = NULL.
			mbMaxValueSet = false;
			meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efMaxValueChanged;
		}

		public void ResetMinValue()
		{
			mbMinValueSet = false;
			meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efMinValueChanged;
		}

		public void ResetDefaultValue()
		{
			// Clears both the text and its Set flag, so the next Update writes DefaultValue =
			// NULL.
			msDefaultValue = string.Empty;
			mbDefalutValueSet = false;
			meEditFlag |= FieldObjEditFlags.efIsDirty | FieldObjEditFlags.efDefaultValueChanged;
		}

		public void ResetReferencedEntity()
		{
			// Acts only on a reference assigned since the last ResetDirty, so a loaded reference
			// is left intact. XOR clears just that bit because the check above guarantees it is
			// set.
			if ((meEditFlag & FieldObjEditFlags.efReferencedEntityIDChanged) == FieldObjEditFlags.efReferencedEntityIDChanged)
			{
				meEditFlag = meEditFlag ^ FieldObjEditFlags.efReferencedEntityIDChanged;
				msReferencedEntityTypeCodeName = string.Empty;
				mlReferencedEntityTypeCode = EntityTypeCodeEnum.etNone;
				mlFieldTypeMask = LookupTypeMaskEnum.lmNotSet;
			}
		}

		public bool Publish(IPersistContext poPersistCtx)
		{
			// Published and inherited fields need no column, so they report success without
			// touching the database.
			if (mePublishState == PublishStateEnum.Published || mbIsInherited)
			{
				return true;
			}
			// Pending edits are saved first: Insert for a field that is not active, Update
			// otherwise. This way the catalogue row exists before the column is created.
			if (((IPersistData)this).IsDirty == -1)
			{
				if (((IPersistData)this).Status == dmsHelper.ObjectStatus.dmsNotActive)
				{
					((IPersistData)this).Insert(true);
				}
				else
				{
					((IPersistData)this).Update(true);
				}
			}

			if (mePublishState == PublishStateEnum.Published)
			{
				return true;
			}
			bool bRetVal = CreateField(poPersistCtx);
			if (bRetVal)
			{
				mePublishState = PublishStateEnum.Published;
				// Update returns early for a clean object, and the save above has reset the flags,
				// so dirtiness is forced to get the published state written.
				meEditFlag |= FieldObjEditFlags.efIsDirty;
				((IPersistData)this).Update(false);
			}

			return bRetVal;
		}

		string IPersistData.ID
		{
			get
			{
				return mlOID.ToString();
			}
		}

		int IPersistData.IsDirty
		{
			get
			{
				// Returns -1 when efIsDirty is set and 0 otherwise. Callers compare against these
				// exact integers.
				if ((meEditFlag & FieldObjEditFlags.efIsDirty) != FieldObjEditFlags.efIsDirty)
				{
					return 0;
				}
				else
				{
					return -1;
				}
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
				moPersistCtx = value;
			}
		}

		dmsHelper.ObjectStatus IPersistData.Status
		{
			get
			{
				return meObjectStatus;
			}
		}

		void IPersistData.Load(dmsHelper.IArguments poArgument)
		{
			// Dispatches on the argument type. Any other argument type is ignored without an
			// error.
			if (poArgument is CLoadEntityInfo)
			{
				LoadParentEntityInfo((CLoadEntityInfo)poArgument);
			}
			else
			{
				if (poArgument is CLoadAttributeMetaData)
				{
					LoadAttributeMetaData((CLoadAttributeMetaData)poArgument);
				}
			}
		}

		void IPersistData.ResetDirty()
		{
			// Clears all change bits and the EditMask snapshot. It runs after a successful insert,
			// update or delete, so the bits that chose the SQL no longer apply.
			meEditFlag = FieldObjEditFlags.efNoChange;
			meValidateFlag = FieldObjValidateFlags.vfNotSet;
			msOriginalLastGeneratedValue = string.Empty;
			msOriginalEditMask = string.Empty;
		}

		bool IPersistData.Validate()
		{
			// A clean field that already has a key passes without any checks or query.
			if (((IPersistData)this).IsDirty == 0 && mlOID != 0)
			{
				return true;
			}

			bool bHasError = false;

			if (string.IsNullOrEmpty(msFieldName))
			{
				modErrorHandling.RaiseError(modErrorNumbers.FIELD_NAME_NOT_SET_ERR, "CFieldBase:IPersistData_Validate ");
				// bHasError is still false at every early return, so each failing check raises its
				// error and then returns false.
				return bHasError;
			}

			if (msFieldName.Length > FIELD_NAME_LIMIT)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_FIELDNAME_MAX_CHAR_LIMIT, "CEntity:IPersistData_Validate", FIELD_NAME_LIMIT.ToString());
				return bHasError;
			}

            // GetInvalidFileNameChars also covers characters the FieldName setter does not check,
            // such as backslash and control characters, so names set before a load are checked
            // here too.
            char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
            for (int i = 0; i < msFieldName.Length; i++)
            {
                char ch = msFieldName[i];
                if (System.Array.IndexOf(invalidFileNameChars, ch) >= 0)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.FIELD_NAME_INVALID_CHARACTERS_ERR, "CFieldBase:IPersistData_Validate ");
                    return bHasError;
                }
            }

            CPassThroughQuery oQry = new CPassThroughQuery();
			// For an active field, the query returns a row only when this key exists and another
			// row, with a different key, has the same name. A new field matches any row with that
			// name.
			if (meObjectStatus == dmsHelper.ObjectStatus.dmsActive)
			{
				oQry.SQL = " SELECT 1 FROM tblFieldList WHERE FieldListID = " + mlOID.ToString();
				// Names are compared across this entity and the entities tblEntityMap lists as its
				// InheritedEntityID. So a name taken by an inherited field counts as a duplicate.
				oQry.SQL = oQry.SQL + " AND EXISTS (SELECT 1 FROM tblFieldList WHERE FieldName = " + moPersistCtx.Adaptor().DBStringW(msFieldName) + " AND FieldListID <> " + mlOID.ToString() + " AND (EntityID = " + mlEntityID.ToString() + " OR EntityID IN (SELECT InheritedEntityID FROM tblEntityMap WHERE tblEntityMap.EntityID = " + mlEntityID.ToString() + ")))";
			}
			else
			{
				oQry.SQL = " SELECT 1 FROM tblFieldList WHERE FieldName = " + moPersistCtx.Adaptor().DBStringW(msFieldName) + " AND (EntityID = " + mlEntityID.ToString() + " OR EntityID IN (SELECT InheritedEntityID FROM tblEntityMap WHERE tblEntityMap.EntityID = " + mlEntityID.ToString() + "))";
			}
			if (System.Convert.ToInt32(moPersistCtx.ExecuteScalar(oQry, "0")) > 0)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FIELD_NAME_DUPLICATE_ERR, "CFieldBase:IPersistData_Validate ", msFieldName);
				return bHasError;
			}
			return true;
		}

		void IPersistData.Delete()
		{
			if (meObjectStatus == dmsHelper.ObjectStatus.dmsNotActive)
			{
				return;
			}
			// Only custom, non-inherited fields that are not the primary-name field can be
			// deleted. Each refusal raises its own error (8376, 8375, 8460) and changes nothing.
			if (!mbIsCustomField)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_SYSTEM_ATTRIBUTE_CANNOT_BE_DELETED, "CFieldBase:Delete ", msFieldName);
				return;
			}
			if (mbIsInherited)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_INHERITED_ATTRIBUTE_CANNOT_BE_DELETED, "CFieldBase:Delete ", msFieldName);
				return;
			}

			if (mbIsPrimaryNameField)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_PRIMARY_NAME_CANNOT_BE_DELETED, "CFieldBase:Delete ", msFieldName);
				return;
			}

			// A virtual field has no physical column. For other fields the column is dropped
			// first, and a failed drop raises 8203 before any catalogue row is touched.
			if (!mbIsVirtual)
			{
				if (!DropField(moPersistCtx))
				{
					modErrorHandling.RaiseError(modErrorNumbers.CFIELD_FIELD_COULD_NOT_BE_DELETE, "CFieldBase:Delete ", msFieldName);
					return;
				}
			}

			// Rows are removed dependents first: join conditions that involve this field or its
			// attribute fields, then such relationships, virtual attribute rows and label access
			// entries. Remaining attribute fields go next, and the field's own row is removed
			// last.
			CPassThroughQuery oQry = new CPassThroughQuery();
			oQry.SQL = "DELETE FROM tblExtraJoinCondition WHERE FieldListID IN (SELECT FieldListID FROM tblFieldList WHERE FieldListID = " + mlOID.ToString() + " OR AttributeOf = " + mlOID.ToString() + ")";
			moPersistCtx.ExecuteNonQuery(oQry);
			// Only relationships whose referencing and referenced ends both lie among this field
			// and its attributes are removed.
			oQry.SQL = "DELETE FROM tblRelationship WHERE ReferencingAttributeID IN (SELECT FieldListID FROM tblFieldList WHERE FieldListID = " + mlOID.ToString() + " OR AttributeOf = " + mlOID.ToString() + ") AND ReferencedAttributeID IN (SELECT FieldListID FROM tblFieldList WHERE FieldListID = " + mlOID.ToString() + " OR AttributeOf = " + mlOID.ToString() + ")";
			moPersistCtx.ExecuteNonQuery(oQry);
			oQry.SQL = "DELETE FROM tblFieldList WHERE AttributeOf = " + mlOID.ToString() + " AND IsVirtual = " + moPersistCtx.Adaptor().DBBool(true);
			moPersistCtx.ExecuteNonQuery(oQry);
			oQry.SQL = " DELETE FROM tblExtLabelAce WHERE EntityObjectID = " + mlOID.ToString() + " AND BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etField)).ToString();
			moPersistCtx.ExecuteNonQuery(oQry);
			oQry.SQL = "SELECT FieldListID FROM tblFieldList WHERE AttributeOf = " + mlOID.ToString();
			System.Data.DataTable oDT = moPersistCtx.Execute(oQry);
			// Attribute fields still present after the virtual ones were removed are deleted one
			// by one through the DeleteAttribute method of the entity found by this field's table
			// name.
			if (oDT != null && oDT.Rows.Count > 0)
			{
				CEntity oEntityOfField = ((CDB)moPersistCtx).Schema.Entities.GetEntityBySchemaName(msEntityIDName);
				foreach (System.Data.DataRow oRow in oDT.Rows)
				{
					oEntityOfField.DeleteAttribute(System.Convert.ToInt32(oRow["FieldListID"]));
				}
			}
			oQry.SQL = " DELETE FROM tblFieldList WHERE FieldListID = " + mlOID.ToString();
			// The status becomes dmsDeleted only when a row was actually removed. Otherwise the
			// object stays active with its flags unchanged.
			if (moPersistCtx.ExecuteNonQuery(oQry) > 0)
			{
				if (mbIsPrimaryNameField)
				{
					//Set the PrimaryNameField of the primary key attribute.
					oQry.SQL = " UPDATE tblFieldList SET IsPrimaryNameField = " + moPersistCtx.Adaptor().DBBool(true) + " WHERE EntityID = " + mlEntityID.ToString() + " AND IsPrimaryKey = " + moPersistCtx.Adaptor().DBBool(true);
					moPersistCtx.ExecuteNonQuery(oQry);
				}
				((IPersistData)this).ResetDirty();
				meObjectStatus = dmsHelper.ObjectStatus.dmsDeleted;
			}
		}

		void IPersistData.Insert(bool pbValidate)
		{
			// Inherited fields are never inserted into this entity's catalogue, and the call
			// returns without changing state.
			if (mbIsInherited)
			{
				return;
			}
			if (pbValidate)
			{
				((IPersistData)this).Validate();
			}

			int lID = 0;
			int lTempCounter = 0;

			System.Data.DataTable oDT = null;
			CPassThroughQuery oQry = new CPassThroughQuery();

			if (mePublishState == PublishStateEnum.UnPublished)
			{
				// Virtual and identity fields get no new column and are just marked published.
				// Other unpublished fields get a column and index before their row is written.
				if (mbIsVirtual || meFieldType == DBFieldTypeEnum.ftIdentity)
				{
					mePublishState = PublishStateEnum.Published;
				}
				else
				{
					oQry.SQL = "SELECT COUNT(*) FROM tblFieldList WHERE IsVirtual = 0 AND EntityID = " + mlEntityID.ToString();
					// When the entity already has more than 200 non-virtual fields, the insert
					// stops with 8209, but only when the adaptor is CDBMSAccess.
					if ((System.Convert.ToInt32(moPersistCtx.ExecuteScalar(oQry, "0")) > 200) && (moPersistCtx.Adaptor().GetType() == typeof(CDBMSAccess)))
					{
						modErrorHandling.RaiseError(modErrorNumbers.FIELD_MAX_COUNT_EXCEEDED_ERR, "CFieldBase:IPersistData_Insert ", System.Convert.ToString(200));
						return;
					}

					if ((meEditFlag & FieldObjEditFlags.efSchemaNameset) != FieldObjEditFlags.efSchemaNameset)
					{
						GenerateSchemaName(moPersistCtx);
					}
					// CreateField returns true unconditionally, so indexing and the published
					// state follow every column creation.
					if (CreateField(moPersistCtx, mlFieldSize))
					{
						IndexField();
						mePublishState = PublishStateEnum.Published;
					}
				}
			}

			// Before a new primary-name field is stored, the flag is cleared on every field of the
			// entity, so that only one field carries it.
			if ((meEditFlag & FieldObjEditFlags.efPrimaryNameFieldChanged) == FieldObjEditFlags.efPrimaryNameFieldChanged && mbIsPrimaryNameField)
			{
				//Reset IsPrimaryNamefield
				oQry.SQL = "UPDATE tblFieldList SET IsPrimaryNameField =  " + moPersistCtx.Adaptor().DBBool(false) + " WHERE EntityID = " + mlEntityID.ToString();
				moPersistCtx.ExecuteNonQuery(oQry);
			}

			// One UTC timestamp serves for CreatedDate and ModifiedDate in the row and in memory.
			System.DateTime oCurrentDateTime = modDateTime.UTCNow();

			// The values appended below must follow this column order exactly. FieldListID comes
			// last so the key can be appended once it is known. MinValue and MaxValue column names
			// are passed through the adaptor's Box.
			string sINSERT = "INSERT INTO tblFieldList (EntityID,SchemaName,FieldName,Description,FieldDataType,FieldPosition,HasListData,AllowNull,DefaultValue," + moPersistCtx.Adaptor().Box("MinValue") + "," + moPersistCtx.Adaptor().Box("MaxValue") + ",FieldSize,UniqueValues,AutoGenerate,Template,LastGeneratedValue,StepValue,AutoGenerateConst,PrecisionValue,AllowMultipleSelection,IsRecommended,IsValidForQuery,DisplayMask,PublishState,ReferencedEntityTypeCode,AttributeOf,IsPrimaryNameField,IsPrimaryKey,IsCustomField,FTSEnabled,IsVirtual,FieldTypeMask,IsIndexed,CreatedDate,ModifiedDate,IsEditable,BooleanBitMask,CreatorID,OwnerID,OwningGroupID,ModifiedByUserID,Scope,FieldListID) VALUES (";
			sINSERT = sINSERT + mlEntityID.ToString() + "," + moPersistCtx.Adaptor().DBStringW(msSchemaName) + ",";
			sINSERT = sINSERT + moPersistCtx.Adaptor().DBStringW(msFieldName) + ",";
			sINSERT = sINSERT + moPersistCtx.Adaptor().DBStringW(msDescription) + ",";
			sINSERT = sINSERT + ((int)meFieldType).ToString() + ",";
			sINSERT = sINSERT + mlFieldPosition.ToString() + ",";
			sINSERT = sINSERT + moPersistCtx.Adaptor().DBBool(mbHasListData) + ",";
			sINSERT = sINSERT + moPersistCtx.Adaptor().DBBool(!mbIsRequired) + ",";
			if (mbDefalutValueSet)
			{
				sINSERT = sINSERT + moPersistCtx.Adaptor().DBStringW(msDefaultValue) + ",";
			}
			else
			{
				sINSERT = sINSERT + "NULL,";
			}
			if (mbMinValueSet)
			{
				if (mbAutoGenerate)
				{
					sINSERT = sINSERT + "NULL,";
				}
				else
				{
					sINSERT = sINSERT + moPersistCtx.Adaptor().DBNumber(mdMinValue.ToString()) + ",";
				}
			}
			else
			{
				sINSERT = sINSERT + "NULL,";
			}

			if (mbMaxValueSet)
			{
				if (mbAutoGenerate)
				{
					sINSERT = sINSERT + "NULL,";
				}
				else
				{
					sINSERT = sINSERT + moPersistCtx.Adaptor().DBNumber(mdMaxValue.ToString()) + ",";
				}
			}
			else
			{
				sINSERT = sINSERT + "NULL,";
			}
			// A size of zero is stored as NULL, and so is a precision of zero below.
			if (mlFieldSize == 0)
			{
				sINSERT = sINSERT + "NULL,";
			}
			else
			{
				sINSERT = sINSERT + mlFieldSize.ToString() + ",";
			}

			sINSERT = sINSERT + moPersistCtx.Adaptor().DBBool(mbIsUnique) + ",";
			sINSERT = sINSERT + moPersistCtx.Adaptor().DBBool(mbAutoGenerate) + ",";
			sINSERT = sINSERT + moPersistCtx.Adaptor().DBStringW(msEditMask) + ",";
			if (mbAutoGenerate)
			{
				sINSERT = sINSERT + moPersistCtx.Adaptor().DBStringW(msLastGeneratedValue) + ",";
				sINSERT = sINSERT + mlStepValue.ToString() + ",";
				sINSERT = sINSERT + mlAutoGenerateConst.ToString() + ",";
			}
			else
			{
				sINSERT = sINSERT + "NULL,NULL,NULL,";
			}

			if (mlPrecisionValue == 0)
			{
				sINSERT = sINSERT + "NULL,";
			}
			else
			{
				sINSERT = sINSERT + mlPrecisionValue.ToString() + ",";
			}

			sINSERT = sINSERT + moPersistCtx.Adaptor().DBBool(mbAllowMultipleSelection) + ",";
			sINSERT = sINSERT + moPersistCtx.Adaptor().DBBool(mbIsRecommended) + ",";
			sINSERT = sINSERT + moPersistCtx.Adaptor().DBBool(mbIsSearchable) + ",";
			sINSERT = sINSERT + mlDisplayMask.ToString() + ",";
			sINSERT = sINSERT + ((int)mePublishState).ToString() + ",";

			// Reference and AttributeOf are written only when they were assigned since the last
			// ResetDirty. Otherwise the new row gets NULL in both columns.
			if ((meEditFlag & FieldObjEditFlags.efReferencedEntityIDChanged) == FieldObjEditFlags.efReferencedEntityIDChanged)
			{
				sINSERT = sINSERT + moPersistCtx.Adaptor().DBNumber(((int)mlReferencedEntityTypeCode).ToString()) + ",";
			}
			else
			{
				sINSERT = sINSERT + "NULL,";
			}

			if ((meEditFlag & FieldObjEditFlags.efAttributeOfChanged) == FieldObjEditFlags.efAttributeOfChanged)
			{
				sINSERT = sINSERT + mlAttributeOf.ToString() + ",";
			}
			else
			{
				sINSERT = sINSERT + "NULL,";
			}

			sINSERT = sINSERT + moPersistCtx.Adaptor().DBBool(mbIsPrimaryNameField) + ",";
			sINSERT = sINSERT + moPersistCtx.Adaptor().DBBool(mbIsPrimaryKey) + ",";

			sINSERT = sINSERT + moPersistCtx.Adaptor().DBBool(mbIsCustomField) + "," + moPersistCtx.Adaptor().DBBool(mbIsFulltextSearchEnabled) + "," + moPersistCtx.Adaptor().DBBool(mbIsVirtual) + "," + ((int)mlFieldTypeMask).ToString();
			sINSERT = sINSERT + "," + moPersistCtx.Adaptor().DBBool(mbIsIndexed);
			sINSERT = sINSERT + "," + moPersistCtx.Adaptor().DBDateTime(oCurrentDateTime);
			sINSERT = sINSERT + "," + moPersistCtx.Adaptor().DBDateTime(oCurrentDateTime);
			sINSERT = sINSERT + "," + moPersistCtx.Adaptor().DBBool(mbIsEditable);
			if (string.IsNullOrEmpty(msBooleanBitMask))
			{
				sINSERT = sINSERT + ",NULL";
			}
			else
			{
				sINSERT = sINSERT + "," + moPersistCtx.Adaptor().DBStringW(msBooleanBitMask);
			}
			sINSERT = sINSERT + "," + moPersistCtx.UserAuditID.ToString();
			sINSERT = sINSERT + "," + moPersistCtx.UserID.ToString();
			sINSERT = sINSERT + "," + moPersistCtx.PrimaryGroupID.ToString();
			sINSERT = sINSERT + "," + moPersistCtx.UserAuditID.ToString();
			sINSERT = sINSERT + "," + 0.ToString();
			// With no key, the next ID is MAX(FieldListID)+1, and the insert is retried with a
			// fresh maximum while it affects no rows, up to six attempts. For example, with a
			// maximum of 41, the first attempt uses 42.
			if (mlOID == 0)
			{
				do
				{
					oQry.SQL = " SELECT MAX(FieldListID) FROM tblFieldList ";
					lID = System.Convert.ToInt32(moPersistCtx.ExecuteScalar(oQry, "0"));
					lID++;
					oQry.SQL = sINSERT + "," + lID.ToString() + ")";
					if (moPersistCtx.ExecuteNonQuery(oQry) != 0)
					{
						break;}
					lTempCounter++;
				}
				while ((lTempCounter <= 5));
			}
			else
			{
				// A key assigned through FieldID is used as is, with a single attempt.
				lID = mlOID;
				oQry.SQL = sINSERT + "," + lID.ToString() + ")";
				moPersistCtx.ExecuteNonQuery(oQry);
			}

			// Reloads the key, table name, type code and referenced entity name from the row
			// matched by entity and schema name, so the in-memory values agree with the catalogue.
			if (lTempCounter <= 5)
			{
				mlOID = lID;
				oQry.SQL = " SELECT FieldListID,tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.EntityName AS ReferencedEntityTypeCodeName,ReferencedEntity.EntityTypeCode AS ReferencedEntityTypeCode FROM (tblFieldList INNER JOIN tblEntity ON tblEntity.EntityID = tblFieldList.EntityID) LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = tblFieldList.ReferencedEntityTypeCode WHERE tblFieldList.EntityID = " + mlEntityID.ToString() + " AND tblFieldList.SchemaName = " + moPersistCtx.Adaptor().DBStringW(msSchemaName);
				oDT = moPersistCtx.Execute(oQry);
				if (oDT != null)
				{
					if (oDT.Rows.Count > 0)
					{
						mlOID = System.Convert.ToInt32(oDT.Rows[0]["FieldListID"]);
						msEntityIDName = System.Convert.ToString(oDT.Rows[0]["EntityIDName"]);
						mlEntityTypeCode = System.Convert.ToInt32(oDT.Rows[0]["EntityTypeCode"]);
						if (mlEntityTypeCode < 0)
						{
							msEntityIDName = moddmsHelper.GetVirtualEntitySchemaName(msEntityIDName);
						}
						msReferencedEntityTypeCodeName = System.Convert.ToString(oDT.Rows[0]["ReferencedEntityTypeCodeName"] ?? "");
					}
					// The primary-name stored procedure gets the refreshed table name. It sits
					// inside the null check, so it is skipped when the reload returns no table.
					if ((meEditFlag & FieldObjEditFlags.efPrimaryNameFieldChanged) == FieldObjEditFlags.efPrimaryNameFieldChanged && mbIsPrimaryNameField)
					{
						CUpdatePrimaryNameFieldArgs oArgs = new CUpdatePrimaryNameFieldArgs();
						oArgs.EntityTypeCode = mlEntityTypeCode;
						oArgs.TableSchemaName = msEntityIDName;
						oArgs.ColumnSchemaName = msSchemaName;
						oArgs.EntityID = mlEntityID;
						moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, (int)modglobals.StoredProcedures.spdUpdatePrimaryNameField, this, oArgs);
					}
				}
			}

            mtCreatedDate = oCurrentDateTime;
			mtModifiedDate = oCurrentDateTime;

			// The object becomes active and clean, so a following Update does nothing until a
			// setter raises efIsDirty again.
			meObjectStatus = dmsHelper.ObjectStatus.dmsActive;
			((IPersistData)this).ResetDirty();
		}

		void IPersistData.Update(bool pbValidate)
		{
			// A clean object returns before validation, so no query runs.
			if (((IPersistData)this).IsDirty == 0)
			{
				return;
			}
			if (pbValidate)
			{
				((IPersistData)this).Validate();
			}

			// Inherited (8377) and non-custom (8378) fields raise an error, and nothing is
			// written.
			if (mbIsInherited)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_INHERITED_ATTRIBUTE_CANNOT_BE_MODIFIED, "CFieldBase:Update", msFieldName);
				return;
			}
			if (!mbIsCustomField)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_SYSTEM_ATTRIBUTE_CANNOT_BE_MODIFIED, "CFieldBase:Update", msFieldName);
				return;
			}
			CPassThroughQuery oQry = new CPassThroughQuery();
			string sSQL = string.Empty;
			// The primary-name flag is cleared on the entity's other fields before this field is
			// stored with it.
			if ((meEditFlag & FieldObjEditFlags.efPrimaryNameFieldChanged) == FieldObjEditFlags.efPrimaryNameFieldChanged && mbIsPrimaryNameField)
			{
				sSQL = "UPDATE tblFieldList SET IsPrimaryNameField =  " + moPersistCtx.Adaptor().DBBool(false) + " WHERE EntityID = " + mlEntityID.ToString() + " AND IsPrimaryNameField = " + moPersistCtx.Adaptor().DBBool(true);
				oQry.SQL = sSQL;
				moPersistCtx.ExecuteNonQuery(oQry);
			}

			// The physical column is altered before the catalogue row is written, so FieldSize is
			// stored after AlterField ran.
			if ((meEditFlag & FieldObjEditFlags.ftFieldSizeChanged) == FieldObjEditFlags.ftFieldSizeChanged)
			{
				AlterField(moPersistCtx, mlFieldSize);
			}

			if ((meEditFlag & FieldObjEditFlags.efIndexedStatusChanged) == FieldObjEditFlags.efIndexedStatusChanged || (meEditFlag & FieldObjEditFlags.efFTSStatusChanged) == FieldObjEditFlags.efFTSStatusChanged)
			{
				IndexField();
			}

			System.DateTime oCurrentDateTime = modDateTime.UTCNow();

			sSQL = "UPDATE tblFieldList SET ";
			sSQL = sSQL + "ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(oCurrentDateTime);
			sSQL = sSQL + ",ModifiedByUserID = " + moPersistCtx.UserAuditID.ToString();
			sSQL = sSQL + ",FieldName = " + moPersistCtx.Adaptor().DBStringW(msFieldName);
			sSQL = sSQL + ",Description = " + moPersistCtx.Adaptor().DBStringW(msDescription);
			sSQL = sSQL + ",FieldPosition = " + mlFieldPosition.ToString();
			sSQL = sSQL + ",AllowNull = " + moPersistCtx.Adaptor().DBBool(!mbIsRequired);
			// Default, bounds and size are included only when their change bits are set. An update
			// of other properties leaves those stored values alone.
			if ((meEditFlag & FieldObjEditFlags.efDefaultValueChanged) == FieldObjEditFlags.efDefaultValueChanged)
			{
				if (mbDefalutValueSet)
				{
					sSQL = sSQL + ",DefaultValue = " + moPersistCtx.Adaptor().DBStringW(msDefaultValue);
				}
				else
				{
					sSQL = sSQL + ",DefaultValue = NULL";
				}
			}
			if ((meEditFlag & FieldObjEditFlags.efMinValueChanged) == FieldObjEditFlags.efMinValueChanged)
			{
				if (mbMinValueSet)
				{
					if (mbAutoGenerate)
					{
						sSQL = sSQL + "," + moPersistCtx.Adaptor().Box("MinValue") + " = NULL";
					}
					else
					{
						sSQL = sSQL + "," + moPersistCtx.Adaptor().Box("MinValue") + " = " + moPersistCtx.Adaptor().DBNumber(mdMinValue.ToString());
					}
				}
				else
				{
					sSQL = sSQL + "," + moPersistCtx.Adaptor().Box("MinValue") + " = NULL";
				}
			}

			if ((meEditFlag & FieldObjEditFlags.efMaxValueChanged) == FieldObjEditFlags.efMaxValueChanged)
			{
				if (mbMaxValueSet)
				{
					if (mbAutoGenerate)
					{
						sSQL = sSQL + "," + moPersistCtx.Adaptor().Box("MaxValue") + " = NULL";
					}
					else
					{
						sSQL = sSQL + "," + moPersistCtx.Adaptor().Box("MaxValue") + " = " + moPersistCtx.Adaptor().DBNumber(mdMaxValue.ToString());
					}
				}
				else
				{
					sSQL = sSQL + "," + moPersistCtx.Adaptor().Box("MaxValue") + " = NULL";
				}
			}
			if ((meEditFlag & FieldObjEditFlags.ftFieldSizeChanged) == FieldObjEditFlags.ftFieldSizeChanged)
			{
				if (mlFieldSize == 0)
				{
					sSQL = sSQL + ",FieldSize = NULL";
				}
				else
				{
					sSQL = sSQL + ",FieldSize = " + mlFieldSize.ToString();
				}
			}

			// The stored mbIsUnique is written, not the IsUnique getter, so auto-generation does
			// not change UniqueValues.
			sSQL = sSQL + ",UniqueValues = " + moPersistCtx.Adaptor().DBBool(mbIsUnique);
			sSQL = sSQL + ",AutoGenerate = " + moPersistCtx.Adaptor().DBBool(mbAutoGenerate);
			sSQL = sSQL + ",Template = " + moPersistCtx.Adaptor().DBStringW(msEditMask);
			if (mbAutoGenerate)
			{
				sSQL = sSQL + ",LastGeneratedValue = " + moPersistCtx.Adaptor().DBStringW(msLastGeneratedValue);
				sSQL = sSQL + ",StepValue = " + mlStepValue.ToString();
				sSQL = sSQL + ",AutoGenerateConst = " + (mlAutoGenerateConst).ToString();
			}
			else
			{
				sSQL = sSQL + ",LastGeneratedValue = NULL";
				sSQL = sSQL + ",StepValue = NULL";
				sSQL = sSQL + ",AutoGenerateConst = NULL";
			}

			if (mlPrecisionValue == 0)
			{
				sSQL = sSQL + ",PrecisionValue = NULL";
			}
			else
			{
				sSQL = sSQL + ",PrecisionValue = " + mlPrecisionValue.ToString();
			}

			sSQL = sSQL + ",AllowMultipleSelection = " + moPersistCtx.Adaptor().DBBool(mbAllowMultipleSelection);
			sSQL = sSQL + ",IsRecommended = " + moPersistCtx.Adaptor().DBBool(mbIsRecommended);
			sSQL = sSQL + ",IsValidForQuery = " + moPersistCtx.Adaptor().DBBool(mbIsSearchable);
			sSQL = sSQL + ",DisplayMask = " + mlDisplayMask.ToString();
			sSQL = sSQL + ",PublishState = " + ((int)mePublishState).ToString();
			sSQL = sSQL + ",IsPrimaryNameField = " + moPersistCtx.Adaptor().DBBool(mbIsPrimaryNameField);
			sSQL = sSQL + ",IsVirtual = " + moPersistCtx.Adaptor().DBBool(mbIsVirtual);
			sSQL = sSQL + ",FieldTypeMask = " + ((int)mlFieldTypeMask).ToString();
			sSQL = sSQL + ",IsEditable = " + moPersistCtx.Adaptor().DBBool(mbIsEditable);
			if (string.IsNullOrEmpty(msBooleanBitMask))
			{
				sSQL = sSQL + ",BooleanBitMask = NULL";
			}
			else
			{
				sSQL = sSQL + ",BooleanBitMask = " + moPersistCtx.Adaptor().DBStringW(msBooleanBitMask);
			}

			if ((meEditFlag & FieldObjEditFlags.efIndexedStatusChanged) == FieldObjEditFlags.efIndexedStatusChanged)
			{
				sSQL = sSQL + ",IsIndexed = " + moPersistCtx.Adaptor().DBBool(mbIsIndexed);
			}

			if ((meEditFlag & FieldObjEditFlags.efFTSStatusChanged) == FieldObjEditFlags.efFTSStatusChanged)
			{
				sSQL = sSQL + ",FTSEnabled = " + moPersistCtx.Adaptor().DBBool(mbIsFulltextSearchEnabled);
			}
			// The row is addressed by mlOID alone, so the key must already be set by a load or an
			// insert.
			sSQL = sSQL + " WHERE FieldListID = " + mlOID.ToString();
			oQry.SQL = sSQL;
			moPersistCtx.ExecuteNonQuery(oQry);
			// The primary-name stored procedure runs after the row update, with this field's
			// table, column and entity.
			if ((meEditFlag & FieldObjEditFlags.efPrimaryNameFieldChanged) == FieldObjEditFlags.efPrimaryNameFieldChanged && mbIsPrimaryNameField)
			{
				CUpdatePrimaryNameFieldArgs oArgs = new CUpdatePrimaryNameFieldArgs();
				oArgs.EntityTypeCode = mlEntityTypeCode;
				oArgs.TableSchemaName = msEntityIDName;
				oArgs.ColumnSchemaName = msSchemaName;
				oArgs.EntityID = mlEntityID;
				moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, (int)modglobals.StoredProcedures.spdUpdatePrimaryNameField, this, oArgs);
			}
			// Only ModifiedDate is refreshed in memory. CreatedDate keeps its loaded value.
			mtModifiedDate = oCurrentDateTime;
			meObjectStatus = dmsHelper.ObjectStatus.dmsActive;
			((IPersistData)this).ResetDirty();
		}

		/// <summary>
		/// Builds a column name from the field name: spaces are removed, apostrophes and hyphens
		/// become underscores, gx is prefixed, and numeric suffixes are tried until FieldExist
		/// reports no clash. Example: "Due Date" gives gxDueDate, then gxDueDate1, then gxDueDate2
		/// while the earlier names exist.
		/// </summary>
		public string GenerateSchemaName(IPersistContext poPersistCtx)
		{
			string sName = string.Empty;

			sName = msFieldName.Replace(" ", "");
			sName = sName.Replace("'", "_");
			sName = sName.Replace("-", "_");
			sName = "gx" + sName;
			int i = 1;
			string sTempName = sName;
			while (renvevex.modDBSchemaHelper.FieldExist(msEntityIDName, sName, poPersistCtx))
			{
				sName = sTempName + i.ToString();
				i++;
			}
			msSchemaName = sName;

			return msSchemaName;
		}

		private void IndexField()
		{
			// Primary-key and inherited fields get no index or full-text calls.
			if (mbIsPrimaryKey || mbIsInherited)
			{
				return;
			}

			// Memo, file-blob and large-text fields get no index calls. For other types the index
			// is named idx_ plus the column name.
			if (meFieldType != DBFieldTypeEnum.ftMemoBlob && meFieldType != DBFieldTypeEnum.ftFileBlob & meFieldType != DBFieldTypeEnum.ftLargeText)
			{
				CEntityIndexArg oArgs = new CEntityIndexArg();
				oArgs.EntityName = msEntityIDName;
				oArgs.FieldName = msSchemaName;
				oArgs.IndexName = "idx_" + msSchemaName;
				oArgs.IsUnique = System.Convert.ToString(mbIsUnique);
				oArgs.IsPrimaryKey = System.Convert.ToString(mbIsPrimaryKey);
				oArgs.SortDescending = false;

				if ((meEditFlag & FieldObjEditFlags.efIndexedStatusChanged) == FieldObjEditFlags.efIndexedStatusChanged)
				{
					if (mbIsIndexed)
					{
						moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, (int)renvevex.modglobals.StoredProcedures.spdCreateIndex, this, oArgs);
					}
					else
					{
						moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, (int)renvevex.modglobals.StoredProcedures.spdDropIndex, this, oArgs);
					}
				}
			}

			if ((meEditFlag & FieldObjEditFlags.efFTSStatusChanged) == FieldObjEditFlags.efFTSStatusChanged)
			{
				CDB oDB = (CDB)moPersistCtx;
				CLoadFTSCatalogInfo oArgs = new CLoadFTSCatalogInfo();
				oArgs.CatalogName = "gdxCatalog";
				oArgs.TableName = msEntityIDName;
				oArgs.ColumnName = msSchemaName;
				// The full-text calls name the gdxCatalog catalogue, this field's table and
				// column, and the database name from the connector.
				oArgs.DBName = oDB.DBConnector.DBName;

				if (mbIsFulltextSearchEnabled)
				{
					moPersistCtx.Adaptor().ExecuteStoredProcedure(oDB, (int)renvevex.modglobals.StoredProcedures.spdAddFTSTableMetaData, this, oArgs);
				}
				else
				{
					moPersistCtx.Adaptor().ExecuteStoredProcedure(oDB, (int)renvevex.modglobals.StoredProcedures.spdRemoveFTSTableMetaData, this, oArgs);
				}
			}
		}

		/// <summary>
		/// Maps the logical field type to a main column type and asks the adaptor to add the column
		/// with the given size. Indexed and primary-key fields carry attribute bits. A type that is
		/// not listed leaves FieldType unset by this method. It returns true in every case.
		/// </summary>
		private bool CreateField(IPersistContext poPersistCtx, int plFieldSize = 0)
		{
			CFieldInfoArg oArgs = new CFieldInfoArg();
			oArgs.TableName = msEntityIDName;
			oArgs.FieldName = msSchemaName;
			// Publish calls this without a size, so 0 is passed there, while Insert passes
			// mlFieldSize.
			oArgs.FieldSize = plFieldSize;

			// ftIdentity, ftInteger, ftLookup, ftOwner, ftCreator, ftEditor and ftEnumerator all
			// become dftInteger; ftSmallText and ftPicklist become dftText; ftLargeText becomes
			// dftMemo.
			if (meFieldType == DBFieldTypeEnum.ftIdentity)
			{
				oArgs.FieldType = DBMainFieldTypeEnum.dftInteger;
			}
			else
			{
				if (meFieldType == DBFieldTypeEnum.ftLargeText)
				{
					oArgs.FieldType = DBMainFieldTypeEnum.dftMemo;
				}
				else
				{
					if (meFieldType == DBFieldTypeEnum.ftSmallText || meFieldType == DBFieldTypeEnum.ftPicklist)
					{
						oArgs.FieldType = DBMainFieldTypeEnum.dftText;
					}
					else
					{
						if (meFieldType == DBFieldTypeEnum.ftInteger || meFieldType == DBFieldTypeEnum.ftLookup || meFieldType == DBFieldTypeEnum.ftOwner || meFieldType == DBFieldTypeEnum.ftCreator || meFieldType == DBFieldTypeEnum.ftEditor || meFieldType == DBFieldTypeEnum.ftEnumerator)
						{
							oArgs.FieldType = DBMainFieldTypeEnum.dftInteger;
						}
						else
						{
							if (meFieldType == DBFieldTypeEnum.ftCurrency)
							{
								oArgs.FieldType = DBMainFieldTypeEnum.dftCurrency;
							}
							else
							{
								if (meFieldType == DBFieldTypeEnum.ftDouble)
								{
									oArgs.FieldType = DBMainFieldTypeEnum.dftDouble;
								}
								else
								{
									if (meFieldType == DBFieldTypeEnum.ftTime)
									{
										oArgs.FieldType = DBMainFieldTypeEnum.dftTime;
									}
									else
									{
										if (meFieldType == DBFieldTypeEnum.ftDate)
										{
											oArgs.FieldType = DBMainFieldTypeEnum.dftDate;
										}
										else
										{
											if (meFieldType == DBFieldTypeEnum.ftDateTime)
											{
												oArgs.FieldType = DBMainFieldTypeEnum.dftDateTime;
											}
											else
											{
												if (meFieldType == DBFieldTypeEnum.ftYesNo)
												{
													oArgs.FieldType = DBMainFieldTypeEnum.dftYesNo;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Attributes is a bit set. For example, an indexed primary-key field gets dfaIndexed |
			// dfaUnique.
			oArgs.Attributes = 0;
			if (IsIndexed)
			{
				oArgs.Attributes = oArgs.Attributes | (int)renvevex.modglobals.FieldAttributeEnum.dfaIndexed;
			}
			if (IsPrimaryKey)
			{
				oArgs.Attributes = oArgs.Attributes | (int)renvevex.modglobals.FieldAttributeEnum.dfaUnique;
			}
			poPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, (int)renvevex.modglobals.StoredProcedures.spdAddColumn, this, oArgs);

			return true;
		}

		/// <summary>
		/// Uses the same type mapping as CreateField but issues spdAlterColumn. It returns true in
		/// every case, and Update does not read the result.
		/// </summary>
		private bool AlterField(IPersistContext poPersistCtx, int plFieldSize = 0)
		{
			CFieldInfoArg oArgs = new CFieldInfoArg();
			oArgs.TableName = msEntityIDName;
			oArgs.FieldName = msSchemaName;
			oArgs.FieldSize = plFieldSize;

			if (meFieldType == DBFieldTypeEnum.ftIdentity)
			{
				oArgs.FieldType = DBMainFieldTypeEnum.dftInteger;
			}
			else
			{
				if (meFieldType == DBFieldTypeEnum.ftLargeText)
				{
					oArgs.FieldType = DBMainFieldTypeEnum.dftMemo;
				}
				else
				{
					if (meFieldType == DBFieldTypeEnum.ftSmallText || meFieldType == DBFieldTypeEnum.ftPicklist)
					{
						oArgs.FieldType = DBMainFieldTypeEnum.dftText;
					}
					else
					{
						if (meFieldType == DBFieldTypeEnum.ftInteger || meFieldType == DBFieldTypeEnum.ftLookup || meFieldType == DBFieldTypeEnum.ftOwner || meFieldType == DBFieldTypeEnum.ftCreator || meFieldType == DBFieldTypeEnum.ftEditor || meFieldType == DBFieldTypeEnum.ftEnumerator)
						{
							oArgs.FieldType = DBMainFieldTypeEnum.dftInteger;
						}
						else
						{
							if (meFieldType == DBFieldTypeEnum.ftCurrency)
							{
								oArgs.FieldType = DBMainFieldTypeEnum.dftCurrency;
							}
							else
							{
								if (meFieldType == DBFieldTypeEnum.ftDouble)
								{
									oArgs.FieldType = DBMainFieldTypeEnum.dftDouble;
								}
								else
								{
									if (meFieldType == DBFieldTypeEnum.ftTime)
									{
										oArgs.FieldType = DBMainFieldTypeEnum.dftTime;
									}
									else
									{
										if (meFieldType == DBFieldTypeEnum.ftDate)
										{
											oArgs.FieldType = DBMainFieldTypeEnum.dftDate;
										}
										else
										{
											if (meFieldType == DBFieldTypeEnum.ftDateTime)
											{
												oArgs.FieldType = DBMainFieldTypeEnum.dftDateTime;
											}
											else
											{
												if (meFieldType == DBFieldTypeEnum.ftYesNo)
												{
													oArgs.FieldType = DBMainFieldTypeEnum.dftYesNo;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			oArgs.Attributes = 0;
			// The index bit is added only when the field is indexed and its indexed status changed
			// since the last ResetDirty. So a resize alone does not request the index.
			if (IsIndexed && (meEditFlag & FieldObjEditFlags.efIndexedStatusChanged) == FieldObjEditFlags.efIndexedStatusChanged)
			{
				oArgs.Attributes = oArgs.Attributes | (int)renvevex.modglobals.FieldAttributeEnum.dfaIndexed;
			}
			if (IsPrimaryKey)
			{
				oArgs.Attributes = oArgs.Attributes | (int)renvevex.modglobals.FieldAttributeEnum.dfaUnique;
			}
			poPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, (int)renvevex.modglobals.StoredProcedures.spdAlterColumn, this, oArgs);

			return true;
		}

		/// <summary>
		/// Sends the column description, with size -1, to spdDropColumn. Success is reported when
		/// the procedure returns a non-zero value, and Delete raises 8203 on a zero result.
		/// </summary>
		private bool DropField(IPersistContext poPersistCtx)
		{
			CFieldInfoArg oArgs = new CFieldInfoArg();
			oArgs.TableName = msEntityIDName;
			oArgs.FieldName = msSchemaName;
			oArgs.FieldSize = -1;

			if (meFieldType == DBFieldTypeEnum.ftIdentity)
			{
				oArgs.FieldType = DBMainFieldTypeEnum.dftInteger;
			}
			else
			{
				if (meFieldType == DBFieldTypeEnum.ftLargeText)
				{
					oArgs.FieldType = DBMainFieldTypeEnum.dftMemo;
				}
				else
				{
					if (meFieldType == DBFieldTypeEnum.ftSmallText || meFieldType == DBFieldTypeEnum.ftPicklist)
					{
						oArgs.FieldType = DBMainFieldTypeEnum.dftText;
					}
					else
					{
						if (meFieldType == DBFieldTypeEnum.ftInteger || meFieldType == DBFieldTypeEnum.ftLookup || meFieldType == DBFieldTypeEnum.ftOwner || meFieldType == DBFieldTypeEnum.ftCreator || meFieldType == DBFieldTypeEnum.ftEditor)
						{
							oArgs.FieldType = DBMainFieldTypeEnum.dftInteger;
						}
						else
						{
							if (meFieldType == DBFieldTypeEnum.ftCurrency)
							{
								oArgs.FieldType = DBMainFieldTypeEnum.dftCurrency;
							}
							else
							{
								if (meFieldType == DBFieldTypeEnum.ftDouble)
								{
									oArgs.FieldType = DBMainFieldTypeEnum.dftDouble;
								}
								else
								{
									if (meFieldType == DBFieldTypeEnum.ftTime)
									{
										oArgs.FieldType = DBMainFieldTypeEnum.dftTime;
									}
									else
									{
										if (meFieldType == DBFieldTypeEnum.ftDate)
										{
											oArgs.FieldType = DBMainFieldTypeEnum.dftDate;
										}
										else
										{
											if (meFieldType == DBFieldTypeEnum.ftDateTime)
											{
												oArgs.FieldType = DBMainFieldTypeEnum.dftDateTime;
											}
											else
											{
												if (meFieldType == DBFieldTypeEnum.ftYesNo)
												{
													oArgs.FieldType = DBMainFieldTypeEnum.dftYesNo;
												}

											}
										}
									}
								}
							}
						}
					}
				}
			}

			// The same attribute bits as in CreateField are sent with the drop.
			oArgs.Attributes = 0;
			if (IsIndexed)
			{
				oArgs.Attributes = oArgs.Attributes | (int)renvevex.modglobals.FieldAttributeEnum.dfaIndexed;
			}
			if (IsPrimaryKey)
			{
				oArgs.Attributes = oArgs.Attributes | (int)renvevex.modglobals.FieldAttributeEnum.dfaUnique;
			}
			return (poPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, (int)renvevex.modglobals.StoredProcedures.spdDropColumn, this, oArgs) != 0);
		}
	}
}
