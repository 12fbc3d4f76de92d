/*
 * Keeps one folder of a folder tree in memory and stores it through pass-through SQL against
 * tblFolder, the ancestor table tblFolderMap, tblFolderDocLink and tblExtLabelAce. Load fills the
 * fields from a data row, and the setters mark the object dirty and record name or parent changes;
 * Validate and Update use those flags to pick which checks and tree rewrites to run. Insert,
 * Update and Delete each open a transaction on the shared persist context, so that context must be
 * assigned before any of them, SubFolders or GetLinkeddocuments is used. tblFolderMap holds one
 * row for each pair of folder and ancestor, and Insert, Reparent and Delete keep it in step with
 * FolderParentID.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using dmsHelper;

namespace renvevex
{
  /// <summary>
  /// Acts both as a persistable record (IPersistData) and as an entity reference (IEntity)
  /// reporting type code 3; the same code is used throughout the SQL below to select this kind of
  /// row in tblExtLabelAce.
  /// </summary>
  public class CVirtualFolder : IPersistData, IEntity
  {
    private string msObjectSpaceID = string.Empty;
    /// <summary>
    /// Only recorded from the load arguments; nothing in this class reads it back.
    /// </summary>
    private bool mbCacheInfo;
    private string msName = string.Empty;
    /// <summary>
    /// A null parent means a root folder; IsRootFolder, Insert, Validate and Reparent all branch on
    /// this.
    /// </summary>
    private IEntity moParent;
    /// <summary>
    /// Lazily built by SubFolders and dropped by Load so that it is rebuilt for the newly loaded
    /// ID.
    /// </summary>
    private CVirtualFolders moSubFolders;
    private CEntityProxy moSecurityLabel;
    private CEntityProxy moContentSecurityLabel;
    private CSecurityObjectProxy moCreator;
    private CSecurityObjectProxy moModifiedBy;
    private CSecurityObjectProxy moOwningGroup;
    private CSecurityObjectProxy moOwner;
    private DateTime mtCreatedDate = DateTime.FromOADate(0.0);
    private DateTime mtModifiedDate = DateTime.FromOADate(0.0);
    private VirtualFolderAttributeEnum mlFolderAttributes;
    private int mlDisplayMask;
    /// <summary>
    /// Set by the Name setter and cleared by ResetDirty; Validate runs the sibling-name check only
    /// while this is true.
    /// </summary>
    private bool mbNameChanged;
    /// <summary>
    /// Set by ParentFolder; Update calls Reparent only while this is true, and Validate then runs
    /// the cycle and duplicate checks.
    /// </summary>
    private bool mbParentChanged;
    private bool mbIsDirty;
    private ObjectStatus meObjStatus;
    /// <summary>
    /// Zero until Insert stores the generated ID or Load reads FolderID.
    /// </summary>
    private int mlOID;
    private IPersistContext moPersistCtx;

    /// <summary>
    /// Starts an unsaved folder whose owner, group, creator and modifier IDs are 1 until Load or
    /// Insert overwrites them; the created date stays at OLE date zero and the status stays
    /// osNotSet.
    /// </summary>
    public CVirtualFolder()
    {
      this.moOwner = new CSecurityObjectProxy();
      this.moOwningGroup = new CSecurityObjectProxy();
      this.moCreator = new CSecurityObjectProxy();
      this.moModifiedBy = new CSecurityObjectProxy();
      this.moOwner.ID = 1;
      this.moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;
      this.moOwningGroup.ID = 1;
      this.moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
      this.moCreator.ID = 1;
      this.moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
      this.moModifiedBy.ID = 1;
      this.moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
      this.mtModifiedDate = DateTime.Now;
      // New folders start with both the subfolder and the document attribute flags set.
      this.mlFolderAttributes = VirtualFolderAttributeEnum.vaSubfolder | VirtualFolderAttributeEnum.vaDocument;
      this.mbNameChanged = false;
      this.mbIsDirty = false;
      this.meObjStatus = ObjectStatus.osNotSet;
      this.mlOID = 0;
      this.moPersistCtx = (IPersistContext) null;
    }

    public CVirtualFolders SubFolders
    {
      get
      {
        // Built once per loaded ID; later calls return the same collection, so rows added in the
        // database afterwards show up only as the collection itself refreshes.
        if (this.moSubFolders == null)
        {
          CQuery cquery = new CQuery();
          cquery.EntityName = "tblFolder";
          cquery.MaxRows = -1;
          cquery.Criteria = new ConditionExpression();
          // Selects rows whose FolderParentID equals this folder's ID, so an unsaved folder (ID 0)
          // filters on parent 0.
          cquery.Criteria.Conditions.Add(moddmsHelper.AddCondition("FolderParentID", ConditionOperatorEnum.dcoEqualto, this.mlOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
          this.moSubFolders = new CVirtualFolders();
          ((IObjectRepository) this.moSubFolders).Init(this.moPersistCtx, DependencyTypeEnum.dteNone, this.mlOID, true, "");
          ((IObjectRepository) this.moSubFolders).Filter = (IQuery) cquery;
        }
        return this.moSubFolders;
      }
    }

    /// <summary>
    /// Returns null unless the given type code has the simple document link base type or the base
    /// code -2; otherwise it queries the link entity joined to the entity with type code 3 and
    /// filtered on that entity's primary key equal to this folder's ID.
    /// </summary>
    public CDocumentList GetLinkeddocuments(int plEntityTypeCode)
    {
      if ((EntityTypeCodeEnum) moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode) != EntityTypeCodeEnum.dtcSimpleDocLink && (int) (EntityTypeCodeEnum) moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode) != -2)
        return (CDocumentList) null;
      // The persist context must be a CDB here, since the schema lookup and the query manager both
      // need it.
      CDB persistCtx = (CDB) this.moPersistCtx;
      CEntity loLinkedEntity = persistCtx.Schema.Entities.GetEntityByTypeCode(plEntityTypeCode);
      CEntity loFolderEntity = persistCtx.Schema.Entities.GetEntityByTypeCode(3);
      CQuery query = new CQuery();
      query.EntityName = loLinkedEntity.SchemaName;
      query.MaxRows = -1;
      // The join is built from the two entities' primary-key field names as CreateJoin receives
      // them.
      CJoinExpression join = moddmsHelper.CreateJoin(loLinkedEntity.Name, loLinkedEntity.Attributes.PrimaryKey.FieldName, loFolderEntity.Name, loFolderEntity.Attributes.PrimaryKey.FieldName);
      join.Criteria = new ConditionExpression();
      join.Criteria.Conditions.Add(moddmsHelper.AddCondition(loFolderEntity.Attributes.PrimaryKey.SchemaName, ConditionOperatorEnum.dcoEqualto, this.mlOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));
      query.Joins.Add(join);
      CQueryManager cqueryManager = new CQueryManager();
      cqueryManager.DB = (CDB) this.moPersistCtx;
      return (CDocumentList) cqueryManager.ExecuteQuery(query);
    }

    public int Attributes => (int) this.mlFolderAttributes;

    /// <summary>
    /// Write-only: ORs the given flags into the attributes, leaving flags already set in place.
    /// </summary>
    public VirtualFolderAttributeEnum SetAttribute
    {
      set
      {
        this.mlFolderAttributes |= value;
        this.mbIsDirty = true;
      }
    }

    public VirtualFolderAttributeEnum ResetAttribute
    {
      set
      {
        // AND then XOR clears just the requested bits that are set; for attributes with bits 011
        // and a value of 110, the AND gives 010 and the XOR leaves 001.
        VirtualFolderAttributeEnum folderAttributeEnum = this.mlFolderAttributes & value;
        this.mlFolderAttributes ^= folderAttributeEnum;
        this.mbIsDirty = true;
      }
    }

    public int DisplayMask
    {
      get => this.mlDisplayMask;
      set
      {
        this.mlDisplayMask = value;
        this.mbIsDirty = true;
      }
    }

    public string Name
    {
      get => this.msName;
      // Stores the name trimmed, so "  Reports " becomes "Reports"; a null value throws at Trim.
      set
      {
        this.msName = value.Trim();
        this.mbIsDirty = true;
        this.mbNameChanged = true;
      }
    }

    public int OID => this.mlOID;

    public CEntityProxy Parent
    {
      get
      {
        CEntityProxy parent;
        // Returns the stored proxy itself when the parent is already a CEntityProxy; any other
        // IEntity is copied into a new proxy on every call.
        if (this.moParent == null)
        {
          parent = (CEntityProxy) null;
        }
        else
        {
          if (this.moParent is CEntityProxy)
          {
            parent = (CEntityProxy) this.moParent;
          }
          else
          {
            CEntityProxy centityProxy = new CEntityProxy();
            CLoadFromIEntity loadFromIentity = new CLoadFromIEntity();
            loadFromIentity.Entity = this.moParent;
            ((ISerializable) centityProxy).Deserialize((IArguments) loadFromIentity);
            parent = centityProxy;
          }
        }
        return parent;
      }
    }

    /// <summary>
    /// Reading this builds SubFolders if needed, so the first call can reach the database.
    /// </summary>
    public bool HasChildrens => this.SubFolders.Count > 0;

    public IEntity ContentSecurityLabel => (IEntity) this.moContentSecurityLabel;

    public CEntityProxy SecurityLabel => this.moSecurityLabel;

    public CSecurityObjectProxy Owner => this.moOwner;

    public CSecurityObjectProxy Creator => this.moCreator;

    public CSecurityObjectProxy ModifiedBy => this.moModifiedBy;

    public CSecurityObjectProxy OwningGroup => this.moOwningGroup;

    public DateTime CreatedDate => this.mtCreatedDate;

    public DateTime ModifiedDate => this.mtModifiedDate;

    public bool IsRootFolder => this.moParent == null;

    public void ResetAllAttribute()
    {
      this.mlFolderAttributes = VirtualFolderAttributeEnum.vaNotset;
      this.mbIsDirty = true;
    }

    public bool IsAttributeSet(VirtualFolderAttributeEnum peAttribute)
    {
      // True when any bit of the given mask is set, not only when all of them are.
      return (this.mlFolderAttributes & peAttribute) != VirtualFolderAttributeEnum.vaNotset;
    }

    /// <summary>
    /// Null makes the folder a root; a non-null parent is ignored when it is this folder itself
    /// (once the status is set) or equals the current parent, so neither case marks the object
    /// dirty or triggers Reparent.
    /// </summary>
    public void ParentFolder(IEntity poParent)
    {
      if (poParent != null)
      {
        if (this.mlOID == poParent.EntityID && this.meObjStatus != ObjectStatus.osNotSet)
          return;
        if (this.moParent != null && this.moParent.EntityID == poParent.EntityID)
          return;
      }
      this.moParent = poParent;
      this.mbIsDirty = true;
      this.mbParentChanged = true;
    }

    int IEntity.EntityID => this.mlOID;

    string IEntity.EntityIDName => this.msName;

    int IEntity.EntityTypeCode => 3;

    string IEntity.EntityTypeName => string.Empty;

    int IEntity.MajorVersion => 0;

    int IEntity.MinorVersion => 0;

    string IPersistData.ID => this.mlOID.ToString();

    /// <summary>
    /// Reports -1 while dirty and 0 otherwise.
    /// </summary>
    int IPersistData.IsDirty => !this.mbIsDirty ? 0 : -1;

    IPersistContext IPersistData.PersistContext
    {
      get => this.moPersistCtx;
      set => this.moPersistCtx = value;
    }

    ObjectStatus IPersistData.Status => this.meObjStatus;

    void IPersistData.Load(IArguments poArgument)
    {
      // The argument must be a CLoadFromDataset; any other IArguments fails at this cast.
      CLoadFromDataset parument = (CLoadFromDataset) poArgument;
      DataRow oDataRow = parument.Fields;
      this.mlOID = Convert.ToInt32(oDataRow["FolderID"]);
      this.msName = Convert.ToString(oDataRow["FolderName"]);
      if (oDataRow["FolderParentID"] == DBNull.Value)
      {
        this.moParent = (IEntity) null;
      }
      else
      {
        // The parent is kept as a lightweight proxy built from the row's parent ID and name rather
        // than as a loaded folder.
        CEntityProxy centityProxy = new CEntityProxy();
        centityProxy.EntityID = Convert.ToInt32(oDataRow["FolderParentID"]);
        centityProxy.EntityIDName = Convert.ToString(oDataRow["FolderParentIDName"]);
        centityProxy.EntityTypeCode = 3;
        centityProxy.EntityTypeCodeName = (string) null;
        this.moParent = (IEntity) centityProxy;
      }
      this.moOwner.ID = Convert.ToInt32(oDataRow["OwnerID"]);
      // A DBNull name column turns into an empty string through ToString, while the ID columns
      // must hold values for Convert.ToInt32.
      this.moOwner.Name = oDataRow["OwnerIDName"]?.ToString() ?? "";
      this.moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;
      this.moOwningGroup.ID = Convert.ToInt32(oDataRow["OwningGroupID"]);
      this.moOwningGroup.Name = oDataRow["OwningGroupIDName"]?.ToString() ?? "";
      this.moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
      this.moCreator.ID = Convert.ToInt32(oDataRow["CreatorId"]);
      this.moCreator.Name = oDataRow["CreatorIDName"]?.ToString() ?? "";
      this.moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
      this.moModifiedBy.ID = Convert.ToInt32(oDataRow["ModifiedByUserID"]);
      this.moModifiedBy.Name = oDataRow["ModifiedByUserIDName"]?.ToString() ?? "";
      this.moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
      if (oDataRow["ContentSecurityLabelID"] != DBNull.Value)
      {
        // Reuses an existing label proxy when there is one and sets it to null when the column is
        // DBNull, so ContentSecurityLabel and SecurityLabel can return null.
        if (this.moContentSecurityLabel == null)
          this.moContentSecurityLabel = new CEntityProxy();
        this.moContentSecurityLabel.EntityID = Convert.ToInt32(oDataRow["ContentSecurityLabelID"]);
        this.moContentSecurityLabel.EntityIDName = oDataRow["ContentSecurityLabelIDName"]?.ToString() ?? "";
        this.moContentSecurityLabel.EntityTypeCode = 30;
      }
      else
        this.moContentSecurityLabel = (CEntityProxy) null;
      if (oDataRow["SecurityLabelID"] != DBNull.Value)
      {
        if (this.moSecurityLabel == null)
          this.moSecurityLabel = new CEntityProxy();
        this.moSecurityLabel.EntityID = Convert.ToInt32(oDataRow["SecurityLabelID"]);
        this.moSecurityLabel.EntityIDName = oDataRow["SecurityLabelIDName"]?.ToString() ?? "";
        this.moSecurityLabel.EntityTypeCode = 30;
      }
      else
        this.moSecurityLabel = (CEntityProxy) null;
      this.mtModifiedDate = Convert.ToDateTime(oDataRow["ModifiedDate"]);
      this.mtCreatedDate = Convert.ToDateTime(oDataRow["CreatedDate"]);
      this.mlFolderAttributes = (VirtualFolderAttributeEnum) Convert.ToInt32(oDataRow["FolderAttributes"]);
      this.mlDisplayMask = Convert.ToInt32(oDataRow["FolderDisplayMask"]);
      // Drops the cached subfolder collection because its filter was built from the previous ID.
      this.moSubFolders = (CVirtualFolders) null;
      ((IPersistData) this).ResetDirty();
      this.mbCacheInfo = parument.Cache;
      this.msObjectSpaceID = parument.ObjectSpaceID;
      this.meObjStatus = ObjectStatus.osPersistent;
    }

    void IPersistData.ResetDirty()
    {
      this.mbIsDirty = false;
      this.mbNameChanged = false;
      this.mbParentChanged = false;
    }

    /// <summary>
    /// Deletes the folder row under the current user's access filter and, only when that removes a
    /// row, deletes every descendant folder with its document links and label entries, then this
    /// folder's own links, map rows and label entries, all in one transaction.
    /// </summary>
    void IPersistData.Delete()
    {
      string lsAccessCondition = string.Empty;
      CPassThroughQuery query = new CPassThroughQuery();
      this.moPersistCtx.BeginTrans();
      query.SQL = "DELETE FROM tblFolder WHERE FolderID = " + this.mlOID.ToString();
      IDB moPersistCtx = (IDB) this.moPersistCtx;
      CUserAccount whoAmI = moPersistCtx.Session.WhoAmI;
      // Builds an extra WHERE condition from the user, groups and folder privilege; an empty
      // result means no filtering is applied.
      lsAccessCondition = this.moPersistCtx.Adaptor().AccessCheckCondition(whoAmI.UserID, whoAmI.PrimaryGroup.ID, whoAmI.OUGroups.GetString(), whoAmI.UserGroups.GetString(), (int) moPersistCtx.Schema.Entities.GetEntityByTypeCode(3).UserPrivileges.GetPrivilegeByGroup(39).AccessLevel, 8, "tblFolder", "FolderID", 3);
      if (lsAccessCondition.Length > 0)
        query.SQL = query.SQL + " AND (" + lsAccessCondition + ")";
      // Zero rows means the folder is missing or the access condition excludes it, and the error
      // branch below runs instead of the cascade.
      if (this.moPersistCtx.ExecuteNonQuery((IQuery) query) > 0)
      {
        // Descendants are found through tblFolderMap, so their links, label entries and folder
        // rows are deleted before the map rows that identify them.
        query.SQL = "DELETE FROM tblFolderDocLink WHERE FolderID IN (SELECT FolderID FROM tblFolderMap WHERE AncestorFolderID = " + this.mlOID.ToString() + ")";
        this.moPersistCtx.ExecuteNonQuery((IQuery) query);
        query.SQL = " DELETE FROM tblExtLabelAce WHERE EntityObjectID IN (SELECT FolderID FROM tblFolderMap WHERE AncestorFolderID = " + this.mlOID.ToString() + ") AND BaseEntityTypeCode = " + 3.ToString();
        this.moPersistCtx.ExecuteNonQuery((IQuery) query);
        query.SQL = "DELETE FROM tblFolder WHERE FolderID IN (SELECT FolderID FROM tblFolderMap WHERE AncestorFolderID = " + this.mlOID.ToString() + ")";
        this.moPersistCtx.ExecuteNonQuery((IQuery) query);
        // Each descendant's own map rows are removed one by one, including rows pointing at
        // ancestors above this folder.
        query.SQL = "SELECT FolderID FROM tblFolderMap WHERE AncestorFolderID = " + this.mlOID.ToString();
        DataTable dataTable = this.moPersistCtx.Execute((IQuery) query);
        if (dataTable.Rows.Count > 0)
        {
          foreach (DataRow row in dataTable.Rows)
          {
            query.SQL = "DELETE FROM tblFolderMap WHERE FolderID = " + Convert.ToString(row["FolderID"]);
            this.moPersistCtx.ExecuteNonQuery((IQuery) query);
          }
        }
        query.SQL = "DELETE FROM tblFolderDocLink WHERE FolderID = " + this.mlOID.ToString();
        this.moPersistCtx.ExecuteNonQuery((IQuery) query);
        query.SQL = "DELETE FROM tblFolderMap WHERE FolderID = " + this.mlOID.ToString();
        this.moPersistCtx.ExecuteNonQuery((IQuery) query);
        query.SQL = " DELETE FROM tblExtLabelAce WHERE EntityObjectID = " + this.mlOID.ToString() + " AND BaseEntityTypeCode = " + 3.ToString();
        this.moPersistCtx.ExecuteNonQuery((IQuery) query);
        this.meObjStatus = ObjectStatus.osDeleted;
      }
      else
      {
        this.moPersistCtx.EndTrans(TransactionEnum.dteRollback);
        modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_FOLDER, "CVirtualFolder:Delete");
        return;
      }
      this.moPersistCtx.EndTrans(TransactionEnum.dteDBOnly);
    }

    /// <summary>
    /// With validation on, a failed Validate rolls back and returns, leaving the object unchanged;
    /// otherwise it inserts the row, then the ancestor map rows and the inherited security for a
    /// non-root folder.
    /// </summary>
    void IPersistData.Insert(bool pbValidate)
    {
      DataTable dataTable = (DataTable) null;
      this.moPersistCtx.BeginTrans();
      if (pbValidate && !((IPersistData) this).Validate())
      {
        this.moPersistCtx.EndTrans(TransactionEnum.dteRollback);
      }
      else
      {
        CAutoValueGenerator valueGenerator = new CAutoValueGenerator();
        // The new ID is drawn before the INSERT and is stored in mlOID only if the INSERT reports
        // a row.
        string nextId = valueGenerator.GetNextID(this.moPersistCtx, 3);
        DateTime now = DateTime.Now;
        string lsInsertInto = "INSERT INTO tblFolder (FolderID,FolderName,FolderParentID,CreatorID,OwnerID,OwningGroupID,ModifiedByUserID,ModifiedDate,CreatedDate,FolderAttributes,FolderDisplayMask,SecurityLabelID,ContentSecurityLabelID) VALUES (";
        // Both label columns are written as NULL; InheritSecurity may fill them from the parent
        // right after.
        string lsSQL = lsInsertInto + nextId + "," + this.moPersistCtx.Adaptor().DBStringW(this.msName) + (this.IsRootFolder ? ",NULL" : "," + this.moParent.EntityID.ToString()) + "," + this.moPersistCtx.UserAuditID.ToString() + "," + this.moPersistCtx.UserID.ToString() + "," + this.moPersistCtx.PrimaryGroupID.ToString() + "," + this.moPersistCtx.UserAuditID.ToString() + "," + this.moPersistCtx.Adaptor().DBDateTime(now) + "," + this.moPersistCtx.Adaptor().DBDateTime(now) + "," + ((int) this.mlFolderAttributes).ToString() + "," + this.mlDisplayMask.ToString() + ",NULL" + ",NULL" + ")";
        CPassThroughQuery passThroughQuery = new CPassThroughQuery();
        passThroughQuery.SQL = lsSQL;
        if (this.moPersistCtx.ExecuteNonQuery((IQuery) passThroughQuery) > 0)
        {
          this.mlOID = Convert.ToInt32(nextId);
          this.meObjStatus = ObjectStatus.osPersistent;
          this.mtModifiedDate = now;
          this.mtCreatedDate = now;
          if (!this.IsRootFolder)
          {
            // The new folder gets a map row for its direct parent plus one for each of the
            // parent's ancestors; under A > B, a new folder C gets rows (C,B) and (C,A).
            this.AddFolderMap(this.mlOID, this.moParent.EntityID);
            passThroughQuery.SQL = "SELECT AncestorFolderID FROM tblFolderMap WHERE FolderID = " + this.moParent.EntityID.ToString();
            dataTable = this.moPersistCtx.Execute((IQuery) passThroughQuery);
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
              foreach (DataRow row in dataTable.Rows)
                this.AddFolderMap(this.mlOID, Convert.ToInt32(row["AncestorFolderID"]));
            }
            this.InheritSecurity(this.mlOID, this.msName, this.moParent.EntityID);
          }
        }
        // The in-memory principals are set to the same current-context values the INSERT wrote for
        // the owner, group, creator and modifier columns.
        this.moOwner.ID = this.moPersistCtx.UserID;
        this.moOwner.Name = this.moPersistCtx.UserName;
        this.moOwningGroup.ID = this.moPersistCtx.PrimaryGroupID;
        this.moOwningGroup.Name = this.moPersistCtx.PrimaryGroupName;
        this.moCreator.ID = this.moPersistCtx.UserAuditID;
        this.moCreator.Name = this.moPersistCtx.UserName;
        this.moModifiedBy.ID = this.moPersistCtx.UserAuditID;
        this.moModifiedBy.Name = this.moPersistCtx.UserName;
        ((IPersistData) this).ResetDirty();
        this.moPersistCtx.EndTrans(TransactionEnum.dteDBOnly);
      }
    }

    /// <summary>
    /// Runs Reparent first when the parent changed, then updates name, attributes, display mask and
    /// modification stamp under the user's access filter; FolderParentID itself is written only by
    /// Reparent.
    /// </summary>
    void IPersistData.Update(bool pbValidate)
    {
      string lsAccessCondition = string.Empty;
      this.moPersistCtx.BeginTrans();
      if (pbValidate && !((IPersistData) this).Validate())
      {
        this.moPersistCtx.EndTrans(TransactionEnum.dteRollback);
      }
      else
      {
        if (this.mbParentChanged)
          this.Reparent();
        DateTime now = DateTime.Now;
        string lsUpdateSet = "UPDATE tblFolder SET " + "FolderName = " + this.moPersistCtx.Adaptor().DBStringW(this.msName) + ",ModifiedDate = " + this.moPersistCtx.Adaptor().DBDateTime(now) + ",ModifiedByUserID = " + this.moPersistCtx.UserAuditID.ToString() + ",FolderAttributes = " + ((int) this.mlFolderAttributes).ToString() + ",FolderDisplayMask = " + this.mlDisplayMask.ToString();
        string lsSQL = lsUpdateSet + " WHERE FolderID = " + this.mlOID.ToString();
        IDB moPersistCtx = (IDB) this.moPersistCtx;
        CUserAccount whoAmI = moPersistCtx.Session.WhoAmI;
        lsAccessCondition = this.moPersistCtx.Adaptor().AccessCheckCondition(whoAmI.UserID, whoAmI.PrimaryGroup.ID, whoAmI.OUGroups.GetString(), whoAmI.UserGroups.GetString(), (int) moPersistCtx.Schema.Entities.GetEntityByTypeCode(3).UserPrivileges.GetPrivilegeByGroup(38).AccessLevel, 4, "tblFolder", "FolderID", 3);
        if (lsAccessCondition.Length > 0)
          lsSQL = lsSQL + " AND (" + lsAccessCondition + ")";
        CPassThroughQuery passThroughQuery = new CPassThroughQuery();
        passThroughQuery.SQL = lsSQL;
        if (this.moPersistCtx.ExecuteNonQuery((IQuery) passThroughQuery) > 0)
        {
          this.moModifiedBy.ID = this.moPersistCtx.UserAuditID;
          this.moModifiedBy.Name = this.moPersistCtx.UserName;
          this.mtModifiedDate = now;
          ((IPersistData) this).ResetDirty();
        }
        else
        {
          this.moPersistCtx.EndTrans(TransactionEnum.dteRollback);
          modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_MODIFY_FOLDER, "CVirtualFolder:Update");
          return;
        }
        this.moPersistCtx.EndTrans(TransactionEnum.dteDBOnly);
      }
    }

    /// <summary>
    /// Raises an error and returns false on the first rule broken: empty name, a forbidden
    /// character, a duplicate sibling name, or a move beneath one of its own descendants.
    /// </summary>
    bool IPersistData.Validate()
    {
      bool lbValid = false;
      string lsSQL = string.Empty;
      string lsParentFolderName = string.Empty;
      CPassThroughQuery passThroughQuery = new CPassThroughQuery();
      if (string.IsNullOrEmpty(this.msName))
      {
        modErrorHandling.RaiseError(modErrorNumbers.ERR_FOLDERNAME_NOTSET, "CVirtualFolder:IPersistData_Validate Function");
        return lbValid;
      }
      // Rejects names containing any of / " * : ? < > |.
      if (Regex.IsMatch(this.msName, ".*[\\/\"*:?<>|].*"))
      {
        modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_CHAR_IN_FOLDERNAME, "CVirtualFolder:IPersistData_Validate Function");
        return lbValid;
      }
      if (this.mbNameChanged)
      {
        // A sibling is a row with the same parent (or a null parent for roots) and the same name
        // but another ID, so the folder's own row never counts against itself.
        if (!this.IsRootFolder)
          lsSQL = "SELECT COUNT(*) FROM tblFolder WHERE FolderParentID = " + this.moParent.EntityID.ToString() + " AND FolderName = " + this.moPersistCtx.Adaptor().DBStringW(this.msName) + " AND FolderID <> " + this.mlOID.ToString();
        else
          lsSQL = "SELECT COUNT(*) FROM tblFolder WHERE FolderParentID IS NULL AND FolderName = " + this.moPersistCtx.Adaptor().DBStringW(this.msName) + " AND FolderID <> " + this.mlOID.ToString();
        passThroughQuery.SQL = lsSQL;
        if (Convert.ToInt32(this.moPersistCtx.ExecuteScalar((IQuery) passThroughQuery, "0")) > 0)
        {
          if (!this.IsRootFolder)
          {
            // The parent's name is looked up only so that it can be passed into the duplicate-name
            // error.
            passThroughQuery.SQL = "SELECT FolderName FROM tblFolder WHERE FolderID = " + this.moParent.EntityID.ToString();
            lsParentFolderName = this.moPersistCtx.ExecuteScalar((IQuery) passThroughQuery, "");
            modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_CHILD_FOLDERNAME, "CVirtualFolder:IPersistData_Validate Function", lsParentFolderName, this.msName);
            return lbValid;
          }
          modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_ROOT_FOLDERNAME, "CVirtualFolder:IPersistData_Validate Function", this.msName);
          return lbValid;
        }
      }
      // Skipped for folders never loaded or inserted, since a new folder cannot have descendants
      // yet.
      if (this.mbParentChanged && this.meObjStatus != ObjectStatus.osNotSet)
      {
        if (!this.IsRootFolder)
        {
          // A map row with this folder as ancestor and the new parent as folder means the parent
          // lies inside this subtree, and moving there would form a cycle.
          passThroughQuery.SQL = "SELECT COUNT(*) FROM tblFolderMap WHERE AncestorFolderID = " + this.mlOID.ToString() + " AND FolderID = " + this.moParent.EntityID.ToString();
          if (Convert.ToInt32(this.moPersistCtx.ExecuteScalar((IQuery) passThroughQuery, "0")) > 0)
          {
            modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_FOLDER_REPARINTING, "CVirtualFolder:IPersistData_Validate Function", this.msName);
            return lbValid;
          }
          // Checks names again because moving can put this folder next to a sibling that already
          // has its name even when the name itself did not change.
          lsSQL = "SELECT COUNT(*) FROM tblFolder WHERE FolderParentID = " + this.moParent.EntityID.ToString() + " AND FolderName = " + this.moPersistCtx.Adaptor().DBStringW(this.msName) + " AND FolderID <> " + this.mlOID.ToString();
        }
        else
          lsSQL = "SELECT COUNT(*) FROM tblFolder WHERE FolderParentID IS NULL AND FolderName = " + this.moPersistCtx.Adaptor().DBStringW(this.msName) + " AND FolderID <> " + this.mlOID.ToString();
        passThroughQuery.SQL = lsSQL;
        if (Convert.ToInt32(this.moPersistCtx.ExecuteScalar((IQuery) passThroughQuery, "0")) > 0)
        {
          if (!this.IsRootFolder)
          {
            passThroughQuery.SQL = "SELECT FolderName FROM tblFolder WHERE FolderID = " + this.moParent.EntityID.ToString();
            lsParentFolderName = this.moPersistCtx.ExecuteScalar((IQuery) passThroughQuery, "");
            modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_CHILD_FOLDERNAME, "CVirtualFolder:IPersistData_Validate Function", lsParentFolderName, this.msName);
            return lbValid;
          }
          modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_ROOT_FOLDERNAME, "CVirtualFolder:IPersistData_Validate Function", this.msName);
          return lbValid;
        }
      }
      return true;
    }

    /// <summary>
    /// Rewrites the ancestor map for a move: with A &gt; B &gt; C and B moved under root X, it
    /// deletes (C,A) and (B,A), sets B's parent to X, adds (B,X) and then adds (C,X) from the join
    /// below, leaving (C,B) intact.
    /// </summary>
    private void Reparent()
    {
      CPassThroughQuery passThroughQuery = new CPassThroughQuery();
      // Selects only the rows linking descendants to this folder's old ancestors, so links inside
      // the moved subtree survive.
      passThroughQuery.SQL = "SELECT FolderMapID FROM tblFolderMap WHERE FolderID IN (SELECT FolderID FROM tblFolderMap WHERE AncestorFolderID = " + this.mlOID.ToString() + ") AND AncestorFolderID IN (SELECT AncestorFolderID FROM tblFolderMap WHERE FolderID = " + this.mlOID.ToString() + ")";
      DataTable dataTable = this.moPersistCtx.Execute((IQuery) passThroughQuery);
      if (dataTable != null && dataTable.Rows.Count > 0)
      {
        foreach (DataRow row in dataTable.Rows)
        {
          passThroughQuery.SQL = "DELETE FROM tblFolderMap WHERE FolderMapID = " + Convert.ToString(row["FolderMapID"]);
          this.moPersistCtx.ExecuteNonQuery((IQuery) passThroughQuery);
        }
      }
      // This must run after the query above, which reads this folder's own ancestor rows to find
      // the old ancestors.
      passThroughQuery.SQL = "DELETE FROM tblFolderMap WHERE FolderID = " + this.mlOID.ToString();
      this.moPersistCtx.ExecuteNonQuery((IQuery) passThroughQuery);
      if (this.IsRootFolder)
        passThroughQuery.SQL = "UPDATE tblFolder SET FolderParentID = NULL WHERE FolderID = " + this.mlOID.ToString();
      else
        passThroughQuery.SQL = "UPDATE tblFolder SET FolderParentID = " + this.moParent.EntityID.ToString() + " WHERE FolderID = " + this.mlOID.ToString();
      this.moPersistCtx.ExecuteNonQuery((IQuery) passThroughQuery);
      if (this.IsRootFolder)
        return;
      // Gives the folder rows for its new parent and for each of the parent's ancestors, the same
      // way Insert does.
      this.AddFolderMap(this.mlOID, this.moParent.EntityID);
      passThroughQuery.SQL = " SELECT AncestorFolderID FROM tblFolderMap WHERE FolderID = " + this.moParent.EntityID.ToString();
      dataTable = this.moPersistCtx.Execute((IQuery) passThroughQuery);
      if (dataTable != null && dataTable.Rows.Count > 0)
      {
        foreach (DataRow row in dataTable.Rows)
          this.AddFolderMap(this.mlOID, Convert.ToInt32(row["AncestorFolderID"]));
      }
      // Joins each descendant's row for this folder with this folder's new ancestor rows, adding
      // one (descendant, new ancestor) row per pair.
      passThroughQuery.SQL = " SELECT tblFolderMap.FolderID, tblFolderMap_1.AncestorFolderID  FROM tblFolderMap INNER JOIN tblFolderMap AS tblFolderMap_1 ON tblFolderMap.AncestorFolderID = tblFolderMap_1.FolderID  WHERE tblFolderMap.AncestorFolderId=" + this.mlOID.ToString();
      dataTable = this.moPersistCtx.Execute((IQuery) passThroughQuery);
      if (dataTable == null || dataTable.Rows.Count <= 0)
        return;
      foreach (DataRow row in dataTable.Rows)
        this.AddFolderMap(Convert.ToInt32(row["FolderID"]), Convert.ToInt32(row["AncestorFolderID"]));
    }

    /// <summary>
    /// Copies the parent's label IDs and access entries to the new folder only when the parent's
    /// attributes have vaNewChildFoldersInheritSecurity (2) set; it returns true only if at least
    /// one entry was copied.
    /// </summary>
    private bool InheritSecurity(int plFolderID, string psFolderName, int plParentFolderID)
    {
      int liContentSecurityLabelID = 0;
      int liSecurityLabelID = 0;
      int liFolderAttributes = 0;
      string lsExtLabelAceID = string.Empty;
      DateTime dateTime = modDateTime.UTCNow();
      CPassThroughQuery passThroughQuery = new CPassThroughQuery();
      passThroughQuery.SQL = "SELECT FolderAttributes,ContentSecurityLabelID,SecurityLabelID  FROM tblFolder WHERE FolderID = " + plParentFolderID.ToString();
      DataTable dataTable = this.moPersistCtx.Execute((IQuery) passThroughQuery);
      // A missing parent row leaves all three values at zero, so nothing is copied.
      if (dataTable != null && dataTable.Rows.Count > 0)
      {
        liFolderAttributes = Convert.ToInt32(dataTable.Rows[0]["FolderAttributes"]);
        if (dataTable.Rows[0]["ContentSecurityLabelID"] != DBNull.Value)
          liContentSecurityLabelID = Convert.ToInt32(dataTable.Rows[0]["ContentSecurityLabelID"]);
        else
          liContentSecurityLabelID = 0;
        if (dataTable.Rows[0]["SecurityLabelID"] != DBNull.Value)
          liSecurityLabelID = Convert.ToInt32(dataTable.Rows[0]["SecurityLabelID"]);
        else
          liSecurityLabelID = 0;
      }
      if ((liFolderAttributes & (int) VirtualFolderAttributeEnum.vaNewChildFoldersInheritSecurity) == (int) VirtualFolderAttributeEnum.vaNewChildFoldersInheritSecurity)
      {
        // ModifiedDate is always updated here, and each label column is added only when the
        // parent's value is not zero; with a null content label and a security label of 7 only
        // SecurityLabelID = 7 is written.
        passThroughQuery.SQL = " UPDATE tblFolder SET ModifiedDate = " + this.moPersistCtx.Adaptor().DBDateTime(DateTime.Now);
        if (liContentSecurityLabelID != 0)
          passThroughQuery.SQL = passThroughQuery.SQL + ",ContentSecurityLabelID =" + liContentSecurityLabelID.ToString();
        if (liSecurityLabelID != 0)
          passThroughQuery.SQL = passThroughQuery.SQL + ",SecurityLabelID =" + liSecurityLabelID.ToString();
        passThroughQuery.SQL = passThroughQuery.SQL + " WHERE FolderID = " + plFolderID.ToString();
        this.moPersistCtx.ExecuteNonQuery((IQuery) passThroughQuery);
        // Reads the parent's label entries by its ID and the type code 3.
        passThroughQuery.SQL = "SELECT ExtLabelAceID,AceAccessTypeMask,PrincipalID,PrincipalIDName,PrincipalType,EntityObjectID,EntityObjectIDName,EntityTypeCode,BaseEntityTypeCode,PermissionBitMask FROM tblExtLabelAce WHERE EntityObjectID = " + plParentFolderID.ToString() + " AND BaseEntityTypeCode = " + 3.ToString();
        DataTable pDataTable = this.moPersistCtx.Execute((IQuery) passThroughQuery);
        if (pDataTable != null && pDataTable.Rows.Count > 0)
        {
          CAutoValueGenerator valueGenerator = new CAutoValueGenerator();
          foreach (DataRow row in pDataTable.Rows)
          {
            passThroughQuery.SQL = "INSERT INTO tblExtLabelAce (ExtLabelAceID,AceAccessTypeMask,PrincipalID,PrincipalIDName,PrincipalType,EntityObjectID,EntityObjectIDName,EntityTypeCode,BaseEntityTypeCode,PermissionBitMask,CreatedDate,ModifiedDate) VALUES (";
            lsExtLabelAceID = valueGenerator.GetNextID(this.moPersistCtx, 45);
            // Each copy gets a fresh ID and points at the new folder and its name, keeping the
            // parent's principal, access type and permission mask.
            passThroughQuery.SQL = passThroughQuery.SQL + lsExtLabelAceID + "," + Convert.ToString(row["AceAccessTypeMask"]) + "," + Convert.ToString(row["PrincipalID"]) + "," + this.moPersistCtx.Adaptor().DBStringW(Convert.ToString(row["PrincipalIDName"]) ?? "") + "," + Convert.ToString(row["PrincipalType"]) + "," + plFolderID.ToString() + "," + this.moPersistCtx.Adaptor().DBStringW(psFolderName) + "," + 3.ToString() + "," + 3.ToString() + "," + Convert.ToString(row["PermissionBitMask"]) + "," + this.moPersistCtx.Adaptor().DBDateTime(dateTime) + "," + this.moPersistCtx.Adaptor().DBDateTime(dateTime);
            passThroughQuery.SQL += ")";
            this.moPersistCtx.ExecuteNonQuery((IQuery) passThroughQuery);
          }
        }
      }
      return lsExtLabelAceID.Length != 0;
    }

    /// <summary>
    /// Inserts one folder-to-ancestor row with a freshly generated ID and returns that ID; callers
    /// here ignore it.
    /// </summary>
    private int AddFolderMap(int plFolderID, int plAncestorFolderID)
    {
      CAutoValueGenerator valueGenerator = new CAutoValueGenerator();
      string nextId = valueGenerator.GetNextID(this.moPersistCtx, 15);
      DateTime dateTime = modDateTime.UTCNow();
      CPassThroughQuery passThroughQuery = new CPassThroughQuery();
      passThroughQuery.SQL = "INSERT INTO tblFolderMap (FolderMapID,FolderID,AncestorFolderID,CreatedDate,ModifiedDate) VALUES (";
      passThroughQuery.SQL = passThroughQuery.SQL + nextId + "," + plFolderID.ToString() + "," + plAncestorFolderID.ToString() + "," + this.moPersistCtx.Adaptor().DBDateTime(dateTime) + "," + this.moPersistCtx.Adaptor().DBDateTime(dateTime) + ")";
      this.moPersistCtx.ExecuteNonQuery((IQuery) passThroughQuery);
      return Convert.ToInt32(nextId);
    }
  }
}
