/*
 * Manages record series entities over a CDB. It fetches series by query or ID, and saves or
 * deletes them behind privilege checks that write audit events. It also binds documents or data
 * list items to a series and moves a series through its marked-as-record, archived and deleted
 * states. The DB property must be assigned before any other member is used, because its setter
 * also caches the record series metadata that the privilege checks read. Member rows are changed
 * through pass-through SQL UPDATE statements on the persist context, while the series row itself
 * is written through IPersistData.
 */
using System;
using dmsHelper;

namespace renvevex
{
  public class CRecordSeriesManager
  {
    /// <summary>
    /// Database, session and persist context that every method uses. It stays null until DB is
    /// assigned.
    /// </summary>
    private CDB moDB;
    /// <summary>
    /// Metadata for entity type code 62, looked up again on each DB assignment. Save and delete
    /// pass it to AllowAccessEx as the entity whose privileges are checked.
    /// </summary>
    private CEntity moRSEntityMetadata;
    public CDB DB
    {
      get
      {
        return moDB;
      }
      set
      {
        moDB = value;
        // Cleared first, so that assigning a null DB leaves no metadata from an earlier database
        // behind.
        moRSEntityMetadata = null;
        if (moDB == null)
        {
          return;
        }
        moRSEntityMetadata = this.moDB.Schema.Entities.GetEntityByTypeCode(62);
      }
    }

    /// <summary>
    /// Returns a list bound to the current DB with the caller's query as its filter. No privilege
    /// check is made here, and the query is passed on unchanged.
    /// </summary>
    public CRecordSeriesList BulkRetriveRecordSeries(IQuery poQuery)
    {
      CRecordSeriesList lObjRSList = new CRecordSeriesList();
      ((IObjectRepository)lObjRSList).Init(this.moDB);
      ((IObjectRepository)lObjRSList).Filter = poQuery;
      return lObjRSList;
    }

    /// <summary>
    /// Builds an ID query on tblRecordSeries.RecordSeriesID, so ID 15 becomes a query for "15".
    /// Returns the first match, or null when the list is empty.
    /// </summary>
    public CRecordSeries RetriveRecordSeries(int plRecordSeriesID)
    {
      CRecordSeries lObjRS = (CRecordSeries)null;
      CRecordSeriesList lObjRSList = new CRecordSeriesList();
      ((IObjectRepository)lObjRSList).Init(this.moDB);
      CQuery lObjQuery = moddmsHelper.QueryByIDEx(this.moDB, plRecordSeriesID.ToString(), "tblRecordSeries", "RecordSeriesID");
      ((IObjectRepository)lObjRSList).Filter = ((lObjQuery));
      if (lObjRSList.Count > 0)
      {
        lObjRS = lObjRSList.Item(0);
      }
      return lObjRS;
    }

    /// <summary>
    /// Deletes one series and returns true only if the persisted object reaches osDeleted. On a
    /// permission denial it audits erPermissionDenied and raises cnPermissionDenied, then returns
    /// false if RaiseError returns. A success audit is written only after a confirmed delete.
    /// </summary>
    public bool DeleteRecordSeries(IEntity poRecordSeries, string psReason)
    {
      bool lbRtn = false;
      IPersistData lObjPersistData = (IPersistData)null;
      CEntity lObjRSEntity = this.moRSEntityMetadata;
      CAuthorizationManager lobjAuthorizationMgr = new CAuthorizationManager();
      // The privilege check runs before the type check, so a denied caller passing a non-series
      // entity is audited as a permission denial rather than rejected as invalid input.
      if (lobjAuthorizationMgr.AllowAccessEx(this.moDB.Session.WhoAmI, lObjRSEntity, PrivilegeGroupEnum.pDelete) == PrivilegeValueEnum.pvDenied)
      {
        modAuditTrail.AuditEvent(this.moDB, ((int)EventEnum.eRecordSeriesDeleted).ToString(), EventGroupEnum.egDelete, ((int)EntityTypeEnum.enRecordSeries), poRecordSeries.EntityID,
            EventResultEnum.erPermissionDenied, poRecordSeries.EntityIDName);
        modErrorHandling.RaiseError(ErrorCodes.cnPermissionDenied, "CRecordSeriesManager:DeleteRecordSeries");
        return lbRtn;
      }
      if (poRecordSeries.EntityTypeCode != (int)EntityTypeEnum.enRecordSeries)
      {
        throw (new Exception(modErrorHandling.GetString(((int)ErrorCodesEnum.cnInvalidInputs)))); /* Wrong Entity Type Code */
      }
      // A proxy is loaded into its full entity through GetEntity on this DB. A CRecordSeries is
      // used as it is, and any other IEntity type is rejected.
      if (poRecordSeries is CEntityProxy)
      {
        lObjPersistData = (IPersistData)((CEntityProxy)poRecordSeries).GetEntity(this.moDB);
      }
      else if (poRecordSeries is CRecordSeries)
      {
        lObjPersistData = (IPersistData)poRecordSeries;
      }
      else
      {
        throw (new Exception(modErrorHandling.GetString(((int)ErrorCodesEnum.cnInvalidInputs)))); /* Wrong Entity Type Code */
      }
      lObjPersistData.Delete();
      // Delete alone is not taken as success; the status afterwards decides both the return value
      // and whether the success audit is written.
      lbRtn = (lObjPersistData.Status == ObjectStatus.osDeleted);
      if (lbRtn)
      {
        modAuditTrail.AuditEvent(this.moDB, ((int)EventEnum.eRecordSeriesDeleted).ToString(), EventGroupEnum.egDelete, ((int)EntityTypeEnum.enRecordSeries), poRecordSeries.EntityID,
            EventResultEnum.erSuccess, poRecordSeries.EntityIDName);
      }
      return lbRtn;
    }

    /// <summary>
    /// Writes a series according to its persistence status. osNew needs pAdd and is inserted;
    /// osDirty needs pModify and is updated. Any other status skips both branches and just returns
    /// the current ID. On denial it raises an error and returns 0. The add branch writes no audit
    /// event on denial, while the modify branch records erPermissionDenied.
    /// </summary>
    public int SaveRecordSeries(CRecordSeries poRecordSeries)
    {
      IPersistData lObjPersistData = poRecordSeries;
      CAuthorizationManager lobjAuthorizationMgr = new CAuthorizationManager();
      CEntity lObjRSEntity = this.moRSEntityMetadata;
      if (lObjPersistData.Status == ObjectStatus.osNew)
      {
        if (lobjAuthorizationMgr.AllowAccessEx(this.moDB.Session.WhoAmI, lObjRSEntity, PrivilegeGroupEnum.pAdd) == PrivilegeValueEnum.pvDenied)
        {
          modErrorHandling.RaiseError(ErrorCodes.cnNoAccessAddDelta, "CRecordSeriesManager:SaveRecordSeries");
          return 0;
        }
        // Only the insert branch attaches this DB as the persist context. Update in the dirty
        // branch uses whatever context the object already carries.
        lObjPersistData.PersistContext = ((IPersistContext)this.moDB);
        lObjPersistData.Insert(true);
        // The ID is read after Insert, so the audit event and the return value carry the ID the
        // object holds once it is inserted.
        modAuditTrail.AuditEvent(this.moDB, ((int)EventEnum.eRecordSeriesCreated).ToString(), EventGroupEnum.egAdd, ((int)EntityTypeEnum.enRecordSeries), Convert.ToInt32(lObjPersistData.ID),
            EventResultEnum.erSuccess, poRecordSeries.Name);
      }
      else if (lObjPersistData.Status == ObjectStatus.osDirty)
      {
        if (lobjAuthorizationMgr.AllowAccessEx(this.moDB.Session.WhoAmI, lObjRSEntity, PrivilegeGroupEnum.pModify) == PrivilegeValueEnum.pvDenied)
        {
          modAuditTrail.AuditEvent(this.moDB, ((int)EventEnum.eRecordSeriesModified).ToString(), EventGroupEnum.egModify, ((int)EntityTypeEnum.enRecordSeries), Convert.ToInt32(lObjPersistData.ID), EventResultEnum.erPermissionDenied, poRecordSeries.Name);
          modErrorHandling.RaiseError(ErrorCodes.cnNoAccessModify, "CRecordSeriesManager:SaveRecordSeries");
          return 0;
        }
        lObjPersistData.Update(true);
        modAuditTrail.AuditEvent(this.moDB, ((int)EventEnum.eRecordSeriesModified).ToString(), EventGroupEnum.egModify, ((int)EntityTypeEnum.enRecordSeries), Convert.ToInt32(lObjPersistData.ID), EventResultEnum.erSuccess, poRecordSeries.Name);
      }
      return Convert.ToInt32(lObjPersistData.ID);
    }

    /// <summary>
    /// Binds one document or data list item to a series by setting its RecordSeriesID, ModifiedDate
    /// and ModifiedByUserID columns. The inputs are validated and the series is resolved from a
    /// proxy if needed. The series must not be marked as record or archived, and its entity type
    /// must match the item's. The item must not be on hold, vital or already bound; a document also
    /// must not be checked out or under review. Returns true only when the UPDATE affects at least
    /// one row.
    /// </summary>
    public bool BindToRecordSeries(IEntity poRecordSeries, IEntity poEntityItem)
    {
      bool lbRtn = false;
      CRecordSeries lObjRS = (CRecordSeries)null;
      IEntity lObjEntity = (IEntity)null;
      IDocument lObjDocument = (IDocument)null;
      CDataListItem lObjDataListItem = (CDataListItem)null;
      CPassThroughQuery lObjPassThroughQuery = new CPassThroughQuery();
      IPersistContext lObjPersistContext = this.moDB;

      if (poRecordSeries.EntityTypeCode != (int)EntityTypeEnum.enRecordSeries)
      {
        throw (new Exception(modErrorHandling.GetString(((int)ErrorCodesEnum.cnInvalidInputs)))); /* Wrong Entity Type Code */
      }
      // Reduces the item's type code to its base type, so any document subtype is treated as
      // enDocument.
      var baseEntityEnum = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(poEntityItem.EntityTypeCode);
      if (baseEntityEnum != EntityTypeCodeEnum.enDocument)
      {
        // Items that are not documents must have a type code in the half-open range from
        // enDataListItem up to, but not including, enDataListItemLast. This range uses the item's
        // own code, not its base code.
        if ((poEntityItem.EntityTypeCode < (int)EntityTypeEnum.enDataListItem) || (poEntityItem.EntityTypeCode >= (int)EntityTypeEnum.enDataListItemLast))
        {
          throw (new Exception(modErrorHandling.GetString(((int)ErrorCodesEnum.cnInvalidInputs)))); /* Wrong Entity Type Code */
        }
      }
      if (poRecordSeries is CRecordSeries)
      {
        lObjRS = (CRecordSeries)poRecordSeries;
      }
      else if (poRecordSeries is CEntityProxy)
      {
        lObjRS = (CRecordSeries)((CEntityProxy)poRecordSeries).GetEntity(this.moDB);
      }
      // A series already marked as record or archived cannot take new members. Each case raises
      // its own error and returns false.
      if (lObjRS.Status.Value == (int)RecordSeriesStatusEnum.rsMarkedAsRecord)
      {
        modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnNotActiveRecordSeries), "CRecordSeriesManager:BindToRecordSeries");
        return lbRtn;
      }
      if (lObjRS.Status.Value == (int)RecordSeriesStatusEnum.rsMarkedAsArchived)
      {
        modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnMarkedForDeletionRecordSeries), "CRecordSeriesManager:BindToRecordSeries");
        return lbRtn;
      }
      // The series holds one entity type code, and the item's exact code must equal it. Sharing a
      // base type is not enough. The error arguments are the item's entity name, then the series'
      // entity name.
      if (lObjRS.EntityTypeCode.Value != poEntityItem.EntityTypeCode)
      {
        modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnMismatchRecordSeriesEntityCode), "CRecordSeriesManager:BindToRecordSeries", new string[] { this.moDB.Schema.Entities.GetEntityByTypeCode(poEntityItem.EntityTypeCode).Name, this.moDB.Schema.Entities.GetEntityByTypeCode(lObjRS.EntityTypeCode.Value).Name.ToString() });
        return lbRtn;
      }
      // Document and data list item objects are used as given. A proxy is loaded first so that its
      // OnHold, IsVital, state and RecordSeries values can be checked.
      if ((poEntityItem is IDocument) || (poEntityItem is CDataListItem))
      {
        lObjEntity = poEntityItem;
      }
      else if (poEntityItem is CEntityProxy)
      {
        lObjEntity = ((CEntityProxy)poEntityItem).GetEntity(this.moDB);
      }
      else
      {
        throw (new Exception(modErrorHandling.GetString(((int)ErrorCodesEnum.cnInvalidInputs)))); /* Wrong Entity Type Code */
      }
      // Metadata for the base type. It supplies the name used in error messages and, for data list
      // items, the table and primary key names used in the SQL.
      CEntity lObjEntityMetadata = this.moDB.Schema.Entities.GetEntityByTypeCode((int)baseEntityEnum);
      if (lObjEntity is IDocument)
      {
        lObjDocument = (IDocument)lObjEntity;
        // The document checks run in a fixed order: hold, vital, checked out, under review,
        // already bound. The first one that fails raises its error and returns false.
        if (lObjDocument.OnHold)
        {
          modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnOnHold), "CRecordSeriesManager:BindToRecordSeries", new string[] { lObjEntityMetadata.Name });
          return lbRtn;
        }
        if (lObjDocument.IsVital)
        {
          modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnDocumentVital), "CRecordSeriesManager:BindToRecordSeries", new string[] { lObjEntityMetadata.Name });
          return lbRtn;
        }
        if (lObjDocument.DocumentState.Value == (int)DocumentStateEnum.csCheckedOut)
        {
          modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnDocumentAlreadyCheckedOut), "CRecordSeriesManager:BindToRecordSeries", new string[] { lObjEntityMetadata.Name });
          return lbRtn;
        }
        if (lObjDocument.DocumentState.Value == (int)DocumentStateEnum.csUnderReview)
        {
          modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnDocumentUnderReview), "CRecordSeriesManager:BindToRecordSeries", new string[] { lObjEntityMetadata.Name });
          return lbRtn;
        }
        // A non-null RecordSeries means the document is already a record of some series, so
        // rebinding is refused even when it would be the same series.
        if (lObjDocument.RecordSeries != null)
        {
          modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnDocumentAlreadyRecord), "CRecordSeriesManager:BindToRecordSeries", new string[] { lObjEntityMetadata.Name });
          return lbRtn;
        }
      }
      else if (lObjEntity is CDataListItem)
      {
        lObjDataListItem = (CDataListItem)lObjEntity;
        // Data list items get the same hold, vital and already-bound checks as documents, but have
        // no document state to check.
        if (lObjDataListItem.OnHold)
        {
          modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnOnHold), "CRecordSeriesManager:BindToRecordSeries", new string[] { lObjEntityMetadata.Name });
          return lbRtn;
        }
        if (lObjDataListItem.IsVital)
        {
          modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnDocumentVital), "CRecordSeriesManager:BindToRecordSeries", new string[] { lObjEntityMetadata.Name });
          return lbRtn;
        }
        if (lObjDataListItem.RecordSeries != null)
        {
          modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnDocumentAlreadyRecord), "CRecordSeriesManager:BindToRecordSeries", new string[] { lObjEntityMetadata.Name });
          return lbRtn;
        }
        // For example, series OID 7 and item 12 give "UPDATE <table> SET RecordSeriesID =
        // 7,ModifiedDate = <now>,ModifiedByUserID = <user> WHERE <primary key> = 12".
        lObjPassThroughQuery.SQL = "UPDATE "
         + lObjEntityMetadata.SchemaName
         + " SET RecordSeriesID = " + lObjRS.OID.ToString()
         + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
         + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
         + " WHERE " + lObjEntityMetadata.Attributes.PrimaryKey.SchemaName + " = " + poEntityItem.EntityID.ToString();
      }
      else
      {
        throw (new Exception(modErrorHandling.GetString(((int)ErrorCodesEnum.cnInvalidInputs)))); /* Wrong Entity Type Code */
      }
      // The statement is chosen by base type. Documents update tblDocument by DocumentID; every
      // other type updates its own table by its primary key column.
      if (baseEntityEnum != EntityTypeCodeEnum.enDocument)
      {
        lObjPassThroughQuery.SQL = "UPDATE "
         + lObjEntityMetadata.SchemaName
         + " SET RecordSeriesID = " + lObjRS.OID.ToString()
         + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
         + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
         + " WHERE " + lObjEntityMetadata.Attributes.PrimaryKey.SchemaName + " = " + poEntityItem.EntityID.ToString();
      }
      else
      {
        lObjPassThroughQuery.SQL = "UPDATE "
         + "tblDocument"
         + " SET RecordSeriesID = " + lObjRS.OID.ToString()
         + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
         + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
         + " WHERE " + "DocumentID" + " = " + poEntityItem.EntityID.ToString();
      }
      lObjPersistContext = this.moDB;
      // The affected-row count decides success. A count of zero returns false and skips the child
      // document update.
      if (lObjPersistContext.ExecuteNonQuery(((IQuery)lObjPassThroughQuery)) > 0)
      {
        // For a data list item, its child documents join the same series. A child is picked when
        // it points at the item through ParentDataEntityObjectID and ParentDataEntityTypeCode, is
        // unbound, not on hold, not vital, and not checked out or under review.
        if (baseEntityEnum != EntityTypeCodeEnum.enDocument)
        {
          /* Mark all the Documents associated with the data list item as Record */
          lObjPassThroughQuery.SQL = "UPDATE "
           + "tblDocument"
           + " SET RecordSeriesID = " + lObjRS.OID.ToString()
           + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
           + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
           + " WHERE " + "ParentDataEntityObjectID" + " = " + poEntityItem.EntityID.ToString() + " AND " + "ParentDataEntityTypeCode = " + (int)(baseEntityEnum) + " AND RecordSeriesID IS NULL" + " AND " + "OnHold" + " = " + lObjPersistContext.Adaptor().DBBool(false) + " AND " + "IsVital" + " = " + lObjPersistContext.Adaptor().DBBool(false) + " AND " + "DocState" + " <> " + ((int)DocumentStateEnum.csCheckedOut).ToString() + " AND " + " " + "DocState" + " <> " + ((int)DocumentStateEnum.csUnderReview).ToString();
          // The child update's row count is ignored, so the item counts as bound even when none of
          // its documents qualify.
          lObjPersistContext.ExecuteNonQuery(((IQuery)lObjPassThroughQuery));
        }
        lbRtn = true;
      }
      return lbRtn;
    }

    /// <summary>
    /// The set-based form of BindToRecordSeries. It finds every row of the query's entity that
    /// matches the caller's criteria and is eligible, then binds each row, and the child documents
    /// of data list items, to the series. Returns true whenever the query returns a list, even an
    /// empty one, and false only when it returns null.
    /// </summary>
    public bool BindToRecordSeriesEx(IEntity poRecordSeries, CQuery poQuery)
    {
      bool lbRtn = false;
      CRecordSeries lObjRS = null;
      IPersistContext lObjPersistContext = null;
      string lstrSQL = String.Empty;
      if (poRecordSeries.EntityTypeCode != ((int)EntityTypeEnum.enRecordSeries))
      {
        throw new Exception(modErrorHandling.GetString(((int)ErrorCodesEnum.cnInvalidInputs)));
      }
      // The target entity comes from the query's EntityName, looked up by schema name, not from an
      // entity object.
      CEntity lObjInputEntityMetadata = this.moDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);
      EntityTypeCodeEnum baseEntityEnum = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(lObjInputEntityMetadata.EntityTypeCode);
      if (baseEntityEnum != EntityTypeCodeEnum.enDocument)
      {
        // Here the range check is made on the base type code, so data list subtypes are accepted
        // by their base.
        if (((int)baseEntityEnum < (int)EntityTypeCodeEnum.enDataListItem) ||
            ((int)baseEntityEnum >= (int)EntityTypeCodeEnum.enDataListItemLast))
        {
          throw new Exception(modErrorHandling.GetString(((int)ErrorCodesEnum.cnInvalidInputs)));
        }
      }
      if (poRecordSeries is CRecordSeries)
      {
        if (poRecordSeries is CRecordSeries)
        {
          lObjRS = (CRecordSeries)poRecordSeries;
        }
      }
      else if (poRecordSeries is CEntityProxy)
      {
        lObjRS = (CRecordSeries)((CEntityProxy)(poRecordSeries)).GetEntity(this.moDB);
      }
      if (lObjRS.Status.Value == (int)RecordSeriesStatusEnum.rsMarkedAsRecord)
      {
        modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnNotActiveRecordSeries), "CRecordSeriesManager:BindToRecordSeriesEx");
        return lbRtn;
      }
      if (lObjRS.Status.Value == (int)RecordSeriesStatusEnum.rsMarkedAsArchived)
      {
        modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnMarkedForDeletionRecordSeries), "CRecordSeriesManager:BindToRecordSeriesEx");
        return lbRtn;
      }
      // The series' entity type code must equal the queried entity's own type code.
      if (lObjRS.EntityTypeCode.Value != lObjInputEntityMetadata.EntityTypeCode)
      {
        modErrorHandling.RaiseError(((int)ErrorCodesEnum.cnMismatchRecordSeriesEntityCode), "CRecordSeriesManager:BindToRecordSeriesEx", new string[] { lObjInputEntityMetadata.Name, this.moDB.Schema.Entities.GetEntityByTypeCode(lObjRS.EntityTypeCode.Value).Name.ToString() });
        return lbRtn;
      }

      // Builds an identity-only query. The eligibility rules are applied here in the database: not
      // on hold, not vital, not yet bound, and for documents not checked out or under review.
      CQuery lObjQUERY = new CQuery();
      lObjQUERY.ColumnSet = ColumnSetEnum.csIdentity;
      lObjQUERY.EntityName = poQuery.EntityName;
      lObjQUERY.MaxRows = -1;
      lObjQUERY.Criteria = new ConditionExpression();
      lObjQUERY.Criteria.LogicalOperator = (LogicalOperatorEnum.dloAnd);
      lObjQUERY.Criteria.Conditions.Add(moddmsHelper.AddCondition("OnHold", (ConditionOperatorEnum.dcoEqualto), "0", (ConditionFieldValueTypeEnum.dcfvtConstant), (DBFieldTypeEnum.ftYesNo)));
      lObjQUERY.Criteria.Conditions.Add(moddmsHelper.AddCondition("IsVital", (ConditionOperatorEnum.dcoEqualto), "0", (ConditionFieldValueTypeEnum.dcfvtConstant), (DBFieldTypeEnum.ftYesNo)));
      lObjQUERY.Criteria.Conditions.Add(moddmsHelper.AddCondition("RecordSeriesID", (ConditionOperatorEnum.dcoNull), String.Empty, (ConditionFieldValueTypeEnum.dcfvtConstant), (DBFieldTypeEnum.ftLookup)));
      if (baseEntityEnum == EntityTypeCodeEnum.enDocument)
      {
        lObjQUERY.Criteria.Conditions.Add(moddmsHelper.AddCondition("DocState", (ConditionOperatorEnum.dconotequalto), ((int)DocumentStateEnum.csCheckedOut).ToString(), (ConditionFieldValueTypeEnum.dcfvtConstant), (DBFieldTypeEnum.ftInteger)));
        lObjQUERY.Criteria.Conditions.Add(moddmsHelper.AddCondition("DocState", (ConditionOperatorEnum.dconotequalto), ((int)DocumentStateEnum.csUnderReview).ToString(), (ConditionFieldValueTypeEnum.dcfvtConstant), (DBFieldTypeEnum.ftInteger)));
      }
      // The caller's criteria are added as a nested expression under the AND, so they can narrow
      // the eligible set but never widen it.
      lObjQUERY.Criteria.ConditionExpressions.Add(poQuery.Criteria);
      CQueryManager lObjQM = new CQueryManager();
      lObjQM.DB = (this.moDB);
      CEntityItemList lObjEntityItemList = (CEntityItemList)lObjQM.ExecuteQueryEx(this.moDB, lObjQUERY);
      if (lObjEntityItemList != null)
      {
        lObjPersistContext = this.moDB;
        CPassThroughQuery lObjPassThroughQuery = new CPassThroughQuery();
        if (baseEntityEnum != EntityTypeCodeEnum.enDocument)
        {
          // The statement ends after "= " so that each row's entity ID can be appended inside the
          // loop.
          lstrSQL = "UPDATE "
           + lObjInputEntityMetadata.SchemaName
           + " SET RecordSeriesID = " + lObjRS.OID.ToString()
           + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
           + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
           + " WHERE " + lObjInputEntityMetadata.Attributes.PrimaryKey.SchemaName + " = ";
        }
        else
        {
          lstrSQL = "UPDATE "
           + "tblDocument"
           + " SET RecordSeriesID = " + lObjRS.OID.ToString()
           + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
           + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
           + " WHERE " + "DocumentID" + " = ";
        }
        // The foreach casts each list element to CEntityProxy, so any element of another type
        // throws InvalidCastException.
        foreach (CEntityProxy lObjEP in lObjEntityItemList)
        {
          lObjPassThroughQuery.SQL = lstrSQL + lObjEP.EntityID.ToString();
          // Child documents are bound only when the item's own row update affected rows, the same
          // rule as in the single-item method.
          if (lObjPersistContext.ExecuteNonQuery(((IQuery)lObjPassThroughQuery)) > 0)
          {
            if (baseEntityEnum != EntityTypeCodeEnum.enDocument)
            {
              lObjPassThroughQuery.SQL = "UPDATE "
               + "tblDocument"
               + " SET RecordSeriesID = " + lObjRS.OID.ToString()
               + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
               + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
               + " WHERE " + "ParentDataEntityObjectID" + " = " + lObjEP.EntityID.ToString()
               + " AND "
               + "ParentDataEntityTypeCode" + " = " + ((int)baseEntityEnum).ToString()
               + " AND RecordSeriesID IS NULL"
               + " AND "
               + "OnHold" + " = " + lObjPersistContext.Adaptor().DBBool(false)
               + " AND " + "IsVital" + " = " + lObjPersistContext.Adaptor().DBBool(false)
               + " AND " + "DocState" + " <> " + ((int)DocumentStateEnum.csCheckedOut).ToString()
               + " AND " + " " + "DocState" + " <> " + ((int)DocumentStateEnum.csUnderReview).ToString();
              lObjPersistContext.ExecuteNonQuery(((IQuery)lObjPassThroughQuery));
            }
          }
        }
        lbRtn = true;
      }
      return lbRtn;
    }

    /// <summary>
    /// Finalises an active series. For each member, a document moves from csCurrent to csFinal; any
    /// other entity moves StackStatus from spCurrent to spCurrentFinal, and its current child
    /// documents in this series become final. The series is then set to rsMarkedAsRecord and
    /// updated. A series that is not rsActive returns true with no changes.
    /// </summary>
    public bool MarkAsRecord(IEntity poRecordSeries)
    {
      bool lbRtn = false;
      CRecordSeries lObjRS = null;
      IPersistContext lObjPersistContext = null;
      string lstrSQL = String.Empty;
      if (poRecordSeries.EntityTypeCode != ((int)EntityTypeEnum.enRecordSeries))
      {
        throw new Exception(modErrorHandling.GetString(((int)ErrorCodesEnum.cnInvalidInputs)));
      }
      if (poRecordSeries is CRecordSeries)
      {
        lObjRS = (CRecordSeries)poRecordSeries;
      }
      else if (poRecordSeries is CEntityProxy)
      {
        lObjRS = (CRecordSeries)((CEntityProxy)poRecordSeries).GetEntity(this.moDB);
      }
      if (lObjRS.Status.Value != (int)RecordSeriesStatusEnum.rsActive)
      {
        lbRtn = true;
        lObjRS = null;
        return lbRtn;
      }
      CEntity lObjInputEntityMetadata = this.moDB.Schema.Entities.GetEntityByTypeCode(lObjRS.EntityTypeCode.Value);
      EntityTypeCodeEnum baseEntityEnum = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(lObjInputEntityMetadata.EntityTypeCode);
      CQuery lObjQUERY = new CQuery();
      lObjQUERY.ColumnSet = (ColumnSetEnum.csIdentity);
      lObjQUERY.EntityName = lObjInputEntityMetadata.SchemaName;
      lObjQUERY.MaxRows = -1;
      lObjQUERY.Criteria = new ConditionExpression();
      lObjQUERY.Criteria.LogicalOperator = (LogicalOperatorEnum.dloAnd);
      // Members are every row of the series' entity whose RecordSeriesID equals the series OID.
      lObjQUERY.Criteria.Conditions.Add(moddmsHelper.AddCondition("RecordSeriesID", (ConditionOperatorEnum.dcoEqualto), lObjRS.OID.ToString(), (ConditionFieldValueTypeEnum.dcfvtConstant), (DBFieldTypeEnum.ftLookup)));
      CQueryManager lObjQM = new CQueryManager();
      lObjQM.DB = (this.moDB);
      CEntityItemList lObjEntityItemList = (CEntityItemList)lObjQM.ExecuteQueryEx(this.moDB, lObjQUERY);
      if (lObjEntityItemList != null)
      {
        lObjPersistContext = this.moDB;
        CPassThroughQuery lObjPassThroughQuery = new CPassThroughQuery();
        if (baseEntityEnum == EntityTypeCodeEnum.enDocument)
        {
          // "%0" is a placeholder that Sprintf replaces with each member's ID in the loop. For
          // example, ID 12 gives "WHERE DocumentID = 12 AND DocState = <current>".
          lstrSQL = "UPDATE "
           + "tblDocument"
           + " SET DocState = " + ((int)DocumentStateEnum.csFinal).ToString()
           + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
           + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
           + " WHERE " + "DocumentID" + " = %0" + " AND "
           + "DocState" + " = " + ((int)DocumentStateEnum.csCurrent).ToString();
        }
        else
        {
          lstrSQL = "UPDATE "
           + lObjInputEntityMetadata.SchemaName
           + " SET StackStatus = " + ((int)StackStatusEnum.spCurrentFinal).ToString()
           + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
           + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
           + " WHERE " + lObjInputEntityMetadata.Attributes.PrimaryKey.SchemaName + " = %0" + " AND "
           + "StackStatus" + " = " + ((int)StackStatusEnum.spCurrent).ToString();
        }
        foreach (CEntityProxy lObjEP in lObjEntityItemList)
        {
          lObjPassThroughQuery.SQL = modErrorHandling.Sprintf(lstrSQL, new string[] { lObjEP.EntityID.ToString() });
          // The row count is ignored. The state condition in the WHERE clause leaves members that
          // are not current unchanged.
          lObjPersistContext.ExecuteNonQuery(((IQuery)lObjPassThroughQuery));
          if (baseEntityEnum != EntityTypeCodeEnum.enDocument)
          {
            // The extra RecordSeriesID condition limits finalisation to child documents bound to
            // this same series.
            lObjPassThroughQuery.SQL = "UPDATE "
             + "tblDocument"
             + " SET DocState = " + ((int)DocumentStateEnum.csFinal).ToString()
             + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
             + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
             + " WHERE " + "ParentDataEntityTypeCode" + " = " + ((int)baseEntityEnum).ToString()
             + " AND "
             + "ParentDataEntityObjectID" + " = " + lObjEP.EntityID.ToString()
             + " AND "
             + "DocState" + " = " + ((int)DocumentStateEnum.csCurrent).ToString()
             + " AND "
             + "RecordSeriesID" + " = " + lObjRS.OID.ToString();
            lObjPersistContext.ExecuteNonQuery(((IQuery)lObjPassThroughQuery));
          }
        }
        // The series status changes only after every member statement has run, and only when the
        // member query returned a list.
        lObjRS.SetStatus(RecordSeriesStatusEnum.rsMarkedAsRecord);
        ((IPersistData)lObjRS).Update(false);
        lbRtn = true;
      }
      return lbRtn;
    }

    /// <summary>
    /// Takes a series offline. Documents that are current or final move to csOffLine; other members
    /// that are current or current-final move to spOffLine. Current or final child documents bound
    /// to this series go offline too. The series is then set to rsMarkedAsArchived. A series
    /// already archived or deleted returns true unchanged, while an active series or one marked as
    /// record is processed.
    /// </summary>
    public bool MarkAsArchive(IEntity poRecordSeries)
    {
      bool lbRtn = false;
      CRecordSeries lObjRS = null;
      IPersistContext lObjPersistContext = null;
      string lstrSQL = String.Empty;
      if (poRecordSeries.EntityTypeCode != ((int)EntityTypeEnum.enRecordSeries))
      {
        throw new Exception(modErrorHandling.GetString(((int)ErrorCodesEnum.cnInvalidInputs)));
      }
      if (poRecordSeries is CRecordSeries)
      {
        lObjRS = (CRecordSeries)poRecordSeries;
      }
      else if (poRecordSeries is CEntityProxy)
      {
        lObjRS = (CRecordSeries)((CEntityProxy)poRecordSeries).GetEntity(this.moDB);
      }
      if (lObjRS.Status.Value == (int)RecordSeriesStatusEnum.rsMarkedAsArchived || lObjRS.Status.Value == (int)RecordSeriesStatusEnum.rsMarkedAsDeleted)
      {
        lbRtn = true;
        return lbRtn;
      }
      CEntity lObjInputEntityMetadata = this.moDB.Schema.Entities.GetEntityByTypeCode(lObjRS.EntityTypeCode.Value);
      EntityTypeCodeEnum baseEntityEnum = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(lObjInputEntityMetadata.EntityTypeCode);
      CQuery lObjQUERY = new CQuery();
      lObjQUERY.ColumnSet = (ColumnSetEnum.csIdentity);
      lObjQUERY.EntityName = lObjInputEntityMetadata.SchemaName;
      lObjQUERY.MaxRows = -1;
      lObjQUERY.Criteria = new ConditionExpression();
      lObjQUERY.Criteria.LogicalOperator = (LogicalOperatorEnum.dloAnd);
      lObjQUERY.Criteria.Conditions.Add(moddmsHelper.AddCondition("RecordSeriesID", (ConditionOperatorEnum.dcoEqualto), lObjRS.OID.ToString(), (ConditionFieldValueTypeEnum.dcfvtConstant), (DBFieldTypeEnum.ftLookup)));
      CQueryManager lObjQM = new CQueryManager();
      lObjQM.DB = (this.moDB);
      CEntityItemList lObjEntityItemList = (CEntityItemList)lObjQM.ExecuteQueryEx(this.moDB, lObjQUERY);
      if (lObjEntityItemList != null)
      {
        lObjPersistContext = this.moDB;
        CPassThroughQuery lObjPassThroughQuery = new CPassThroughQuery();
        if (baseEntityEnum == EntityTypeCodeEnum.enDocument)
        {
          // The parenthesised OR matters. Without it, the AND would bind only to the first state
          // test and rows in the final state would match any DocumentID.
          lstrSQL = "UPDATE "
           + "tblDocument"
           + " SET DocState = " + ((int)DocumentStateEnum.csOffLine).ToString()
           + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
           + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
           + " WHERE " + "DocumentID" + " = %0" + " AND (" + "DocState" + " = " + ((int)DocumentStateEnum.csCurrent).ToString()
           + " OR " + "DocState" + " = " + ((int)DocumentStateEnum.csFinal).ToString() + ")";
        }
        else
        {
          lstrSQL = "UPDATE "
           + lObjInputEntityMetadata.SchemaName
           + " SET StackStatus = " + ((int)StackStatusEnum.spOffLine).ToString()
           + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
           + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
           + " WHERE " + lObjInputEntityMetadata.Attributes.PrimaryKey.SchemaName + " = %0" + " AND (" + "StackStatus" + " = " + ((int)StackStatusEnum.spCurrent).ToString()
           + " OR " + "StackStatus" + " = " + ((int)StackStatusEnum.spCurrentFinal).ToString() + ")";
        }
        foreach (CEntityProxy lObjEP in lObjEntityItemList)
        {
          // The same "%0" substitution as in MarkAsRecord: the member ID is placed into the
          // prepared statement for each row.
          lObjPassThroughQuery.SQL = modErrorHandling.Sprintf(lstrSQL, new string[] { lObjEP.EntityID.ToString() });
          lObjPersistContext.ExecuteNonQuery(((IQuery)lObjPassThroughQuery));
          if (baseEntityEnum != EntityTypeCodeEnum.enDocument)
          {
            lObjPassThroughQuery.SQL = "UPDATE "
             + "tblDocument"
             + " SET DocState = " + ((int)DocumentStateEnum.csOffLine).ToString()
             + ",ModifiedDate = " + lObjPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow())
             + ",ModifiedByUserID = " + lObjPersistContext.UserAuditID
             + " WHERE " + "ParentDataEntityTypeCode" + " = " + ((int)baseEntityEnum).ToString()
             + " AND "
             + "ParentDataEntityObjectID" + " = " + lObjEP.EntityID.ToString()
             + " AND ("
             + "DocState" + " = " + ((int)DocumentStateEnum.csCurrent).ToString() + " OR "
             + "DocState" + " = " + ((int)DocumentStateEnum.csFinal).ToString() + ")"
             + " AND "
             + "RecordSeriesID" + " = " + lObjRS.OID.ToString();
            lObjPersistContext.ExecuteNonQuery(((IQuery)lObjPassThroughQuery));
          }
        }
        lObjRS.SetStatus(RecordSeriesStatusEnum.rsMarkedAsArchived);
        ((IPersistData)lObjRS).Update(false);
        lbRtn = true;
      }
      return lbRtn;
    }

    /// <summary>
    /// Deletes every member of a series through IPersistData and marks the series
    /// rsMarkedAsDeleted. It then deletes the series row itself if no member can still be found in
    /// either search mode. Returns true at once if the series is already marked deleted.
    /// </summary>
    public bool MarkForDeletion(IEntity poRecordSeries)
    {
      bool lbRtn = false;
      CRecordSeries lObjRS = null;
      if (poRecordSeries.EntityTypeCode != ((int)EntityTypeEnum.enRecordSeries))
      {
        throw new Exception(modErrorHandling.GetString(((int)ErrorCodesEnum.cnInvalidInputs)));
      }
      if (poRecordSeries is CRecordSeries)
      {
        lObjRS = (CRecordSeries)poRecordSeries;
      }
      else if (poRecordSeries is CEntityProxy)
      {
        lObjRS = (CRecordSeries)((CEntityProxy)poRecordSeries).GetEntity(this.moDB);
      }
      if (lObjRS.Status.Value == (int)RecordSeriesStatusEnum.rsMarkedAsDeleted)
      {
        lbRtn = true;
        return lbRtn;
      }
      CEntity lObjInputEntityMetadata = this.moDB.Schema.Entities.GetEntityByTypeCode(lObjRS.EntityTypeCode.Value);
      EntityTypeCodeEnum baseEntityEnum = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(lObjInputEntityMetadata.EntityTypeCode);
      CQuery lObjQUERY = new CQuery();
      // Full rows are fetched here, unlike the identity-only queries elsewhere, because each item
      // is deleted as a persisted object.
      lObjQUERY.ColumnSet = (ColumnSetEnum.csAll);
      lObjQUERY.EntityName = lObjInputEntityMetadata.SchemaName;
      lObjQUERY.MaxRows = -1;
      // An archived series keeps its members offline, so they are searched in archive mode; any
      // other status searches published rows.
      if (lObjRS.Status.Value == (int)RecordSeriesStatusEnum.rsMarkedAsArchived)
      {
        lObjQUERY.SearchMode = (SearchModeEnum.sArchive);
      }
      else
      {
        lObjQUERY.SearchMode = (SearchModeEnum.sPublished);
      }
      lObjQUERY.Criteria = new ConditionExpression();
      lObjQUERY.Criteria.LogicalOperator = (LogicalOperatorEnum.dloAnd);
      lObjQUERY.Criteria.Conditions.Add(moddmsHelper.AddCondition("RecordSeriesID", (ConditionOperatorEnum.dcoEqualto), lObjRS.OID.ToString(), (ConditionFieldValueTypeEnum.dcfvtConstant), (DBFieldTypeEnum.ftLookup)));
      CQueryManager lObjQM = new CQueryManager();
      lObjQM.DB = this.moDB;
      IEntityIterator lObjEntityItemList = (IEntityIterator)lObjQM.ExecuteQueryEx(this.moDB, lObjQUERY);
      if (lObjEntityItemList != null)
      {
        // The iterator protocol is Reset, then IsDone, CurrentItem and GetNext. Each item gets
        // this DB as its persist context before Delete.
        lObjEntityItemList.Reset();
        while (!lObjEntityItemList.IsDone())
        {
          IPersistData lObjPersistData = (IPersistData)lObjEntityItemList.CurrentItem();
          lObjPersistData.PersistContext = this.moDB;
          lObjPersistData.Delete();
          lObjEntityItemList.GetNext();
        }
        // The deleted status is saved even when some members remain, so a repeated call returns
        // early at the status check above.
        lObjRS.SetStatus(RecordSeriesStatusEnum.rsMarkedAsDeleted);
        ((IPersistData)lObjRS).Update(false);
        lbRtn = true;
      }
      // A one-row existence probe on RecordSeriesID. The first run uses CQuery's default search
      // mode, and the retry uses archive mode.
      lObjQUERY = new CQuery();
      lObjQUERY.ColumnSet = (ColumnSetEnum.csIdentity);
      lObjQUERY.EntityName = lObjInputEntityMetadata.SchemaName;
      lObjQUERY.MaxRows = 1;
      lObjQUERY.Criteria = new ConditionExpression();
      lObjQUERY.Criteria.LogicalOperator = (LogicalOperatorEnum.dloAnd);
      lObjQUERY.Criteria.Conditions.Add(moddmsHelper.AddCondition("RecordSeriesID", (ConditionOperatorEnum.dcoEqualto), lObjRS.OID.ToString(), (ConditionFieldValueTypeEnum.dcfvtConstant), (DBFieldTypeEnum.ftLookup)));
      lObjEntityItemList = (IEntityIterator)lObjQM.ExecuteQueryEx(this.moDB, lObjQUERY);
      if (lObjEntityItemList.Count == 0)
      {
        lObjQUERY.SearchMode = (SearchModeEnum.sArchive);
        lObjEntityItemList = (IEntityIterator)lObjQM.ExecuteQueryEx(this.moDB, lObjQUERY);
        if (lObjEntityItemList.Count == 0)
        {
          // The series row is deleted only when both probes come back empty. The return value then
          // reflects whether that delete reached osDeleted, replacing the earlier result.
          IPersistData lObjPersistData = lObjRS;
          lObjPersistData.Delete();
          lbRtn = (lObjPersistData.Status == ObjectStatus.osDeleted);
        }
      }
      // When members remain, the series stays marked deleted and lbRtn keeps the result of the
      // member-deletion pass.
      return lbRtn;
    }
    /// <summary>
    /// Creates an unbound manager. DB must be assigned before any other member is used.
    /// </summary>
    public CRecordSeriesManager()
    {
    }
  }
}
