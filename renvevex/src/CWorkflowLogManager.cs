/*
 * Manages workflow instance log records in the database held in DB. It fetches one or many log
 * items, registers and unregisters an instance with an audit entry for each, and links an entity
 * to a workflow instance. Every method uses moDB as the persist context, so DB must be set before
 * any call.
 */
using dmsHelper;
using LogHelper;
using System;

namespace renvevex{
    public class CWorkflowLogManager{	

	private CDB moDB;


        public CDB DB
        {
            get { return moDB; }
            set { moDB = value; }
        }

    /// <summary>
    /// Builds a log item list on moDB with caching on, filters tblProcessLog by ProcessID, and
    /// returns the first item, or null when Exist(0) reports none.
    /// </summary>
    public CWkfInstanceLogItem RetriveWorkflowInstanceLog(int plProcessID)
    {
            modGeneral.Log(LogType.Debugging, null, null, "BEGIN");

            CWkfInstanceLogItem oCWkfInstanceLogItem = null;

        //Variables
        CWkfInstanceLogItemList oCWkfInstanceLogItemList;

        oCWkfInstanceLogItemList = new CWkfInstanceLogItemList();
        ((IObjectRepository)oCWkfInstanceLogItemList).Init(moDB, default(DependencyTypeEnum), 0, true, "");
        


    //==============================================================
    //Setup the filter and retrieve the data

            modGeneral.Log(LogType.Information, null, null, String.Format("Process ID to Fetch: {0}", plProcessID));
       

             modGeneral.Log(LogType.Information, null, null, String.Format("Querying Process Instance table for Process ID: {0}", plProcessID));
    ((IObjectRepository)oCWkfInstanceLogItemList).Filter = moddmsHelper.QueryByIDEx(moDB, plProcessID.ToString(), "tblProcessLog", "ProcessID");

    modGeneral.Log(LogType.Information, null, null, String.Format("Process Instance records found: {0}", oCWkfInstanceLogItemList.Count));


    //==============================================================
    //Create the CWkfInstance Object
     
    if (oCWkfInstanceLogItemList.Exist(0))
    {
          oCWkfInstanceLogItem = oCWkfInstanceLogItemList.Item(0);
    }

            return oCWkfInstanceLogItem;
}

    /// <summary>
    /// No query is executed in this method; the returned list simply carries poQuery as its filter.
    /// </summary>
    public CWkfInstanceLogItemList BulkRetriveWorkflowInstanceLog(CQuery poQuery)
    {


        CWkfInstanceLogItemList oCWkfInstanceLogItemList;

        oCWkfInstanceLogItemList = new CWkfInstanceLogItemList();
        ((IObjectRepository)oCWkfInstanceLogItemList).Init(moDB, default(DependencyTypeEnum), 0, true, "");
        ((IObjectRepository)oCWkfInstanceLogItemList).Filter = poQuery;

        return oCWkfInstanceLogItemList;
    }

    /// <summary>
    /// Inserts the item with validation on moDB, then writes an add audit event carrying the item's
    /// ID and Name. The method returns true whatever the insert did.
    /// </summary>
    public bool RegisterWorkflow(CWkfInstanceLogItem poWkfInstanceLog)
    {		
	
	    ((IPersistData)poWkfInstanceLog).PersistContext = moDB;
    	((IPersistData)poWkfInstanceLog).Insert(true);
	
	
	//Audit Event
     modAuditTrail.AuditEvent(moDB, 5083.ToString(),EventGroupEnum.egAdd,23,
     poWkfInstanceLog.ID,EventResultEnum.erSuccess,poWkfInstanceLog.Name);
	
 return true;
}

    /// <summary>
    /// Accepts either a CEntityProxy, resolved to its entity through moDB, or a
    /// CWkfInstanceLogItem; any other IEntity throws an Exception with message 13 from
    /// modErrorHandling.GetString. Returns true and writes a delete audit event only when the
    /// deleted object's status becomes osDeleted.
    /// </summary>
    public bool UnregisterWorkflow(IEntity poWkfInstance)
    {
            modGeneral.Log(LogType.Debugging, null, null, "BEGIN");

        bool UnregisterWorkflow = false;
        IPersistData oPersistData = null;
        CEntityProxy oProxy = null;

        if (poWkfInstance is CEntityProxy)
        {
            oProxy = (CEntityProxy)poWkfInstance;
                modGeneral.Log(LogType.Information, null, null, String.Format("Proxy.EntityID: {0}",oProxy.EntityID));
                modGeneral.Log(LogType.Information, null, null, "Proxy.EntityIDName: " + oProxy.EntityIDName);
                modGeneral.Log(LogType.Information, null, null, String.Format("Proxy.EntityTypeCode: {0}",oProxy.EntityTypeCode));
                modGeneral.Log(LogType.Information, null, null, "Proxy.EntityTypeCodeName: " + oProxy.EntityTypeCodeName);
            oPersistData = (IPersistData)oProxy.GetEntity(moDB);
            oProxy = null;
        }
        else if (poWkfInstance is CWkfInstanceLogItem)
        {
                oPersistData = (IPersistData)poWkfInstance;
        }
        else
        {

            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
        }

            // The ID is read before Delete so the audit entry can still name the removed record.
            int id = System.Convert.ToInt32(oPersistData.ID);
    	
    	oPersistData.Delete();
    	
    		
	//AuditEvent
	if (oPersistData.Status == ObjectStatus.osDeleted)
	{	
	// Audit Event
	modAuditTrail.AuditEvent(moDB, 5084.ToString(),EventGroupEnum.egDelete,23,
	id,EventResultEnum.erSuccess,poWkfInstance.EntityIDName);

       UnregisterWorkflow = true;
    }

            modGeneral.Log(LogType.Information, null, null, String.Format("Return: {0}", UnregisterWorkflow));
            modGeneral.Log(LogType.Debugging, null, null, "END");
            return UnregisterWorkflow;
    }

      /// <summary>
      /// Inserts a tblEntityProcessLink row for the pair and sets IsInWorkflow on the entity's own
      /// row, both inside one transaction on moDB. Returns the new link ID.
      /// </summary>
      public int LinkEntityToWorkflow(IEntity poWkfInstance, IEntity poEntity)
    {



        int oBaseEntityTypeCode = 0;
        string sNewID = null;
        string sSQL = null;
        int lProcessID = 0;
        int lEntityID = 0;

        // The base type code selects the schema entity whose table and primary key the later
        // UPDATE uses; it is also stored in the link row.
        oBaseEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(poEntity.EntityTypeCode);

        DateTime dDate = modDateTime.UTCNow();


        //------------------------------------------------------------------------------------
        //Persist in the Command Stack
        IPersistContext oPersistCtx = moDB;
        oPersistCtx.BeginTrans();
        try
        {
        //The computation of next id that will be used to insert new record
        CAutoValueGenerator oCGenAuto = new CAutoValueGenerator();
        // Next ID for type code 24, used both as ProcessEntityLinkID and as the return value.
        sNewID = oCGenAuto.GetNextID(oPersistCtx, 24);


        lProcessID = poWkfInstance.EntityID;
        lEntityID = poEntity.EntityID;



        CPassThroughQuery strsql = new CPassThroughQuery();
        sSQL = " INSERT INTO tblEntityProcessLink (ProcessEntityLinkID,ProcessID,EntityObjectID,EntityObjectIDName,EntityTypecode,BaseEntityTypecode,CreatedDate,ModifiedDate) VALUES (" + sNewID + "," + lProcessID.ToString() + "," + lEntityID.ToString() + "," + oPersistCtx.Adaptor().DBStringW(poEntity.EntityIDName, false, 255) + "," + poEntity.EntityTypeCode.ToString() + "," + oBaseEntityTypeCode.ToString() + "," + oPersistCtx.Adaptor().DBDateTime(dDate) + "," + oPersistCtx.Adaptor().DBDateTime(dDate) + ")";
        strsql.SQL = sSQL;
        oPersistCtx.ExecuteNonQuery(strsql);

        // The table name comes from GetVirtualEntitySchemaName applied to the base entity's schema
        // name, and the row is matched on that entity's primary key column using the entity's ID.
        sSQL = " UPDATE " + moddmsHelper.GetVirtualEntitySchemaName(moDB.Schema.Entities.GetEntityByTypeCode(oBaseEntityTypeCode).SchemaName) + " SET IsInWorkflow = " + oPersistCtx.Adaptor().DBBool(true) + " WHERE " + moDB.Schema.Entities.GetEntityByTypeCode(oBaseEntityTypeCode).Attributes.PrimaryKey.SchemaName + " =  " + poEntity.EntityID.ToString();
        strsql.SQL = sSQL;
        oPersistCtx.ExecuteNonQuery(strsql);
        }
        catch
        {
            oPersistCtx.EndTrans(TransactionEnum.peRollbackTransaction);
            throw;
        }
        oPersistCtx.EndTrans();



        return System.Convert.ToInt32(sNewID);

  }

        


    }
}
