/*
 * Workflow activity that writes a numeric value into a named field of DMS objects passed to the
 * process as XML. Execute takes the first process parameter and opens the database named in its
 * dmsobject element. It passes the XML to ProcessDocument, ProcessStack or ProcessRecordSeries
 * according to the entity type, and closes the database afterwards even on failure. Each of those
 * methods reads the FIELDNAME task property and the VALUE task parameter, resolves which entity
 * holds the field, then sets and saves it. A missing field throws, which ends every remaining
 * update and propagates out of Execute.
 */
using System;
using System.Xml;
using wkflib;
using LibDmsSvr20;
using LogHelper;


namespace Activities
{
  public class SetNumericFieldValue : IActivityRuntime 
  {
    private const string RETENTIONLABEL_ENTITY = "RetentionLabel";
    private const string RECORDSERIES_ENTITY = "RecordSeries";
    private const string DATA_ENTITY = "DataEntity";
    private const string DOC_ENTITY = "Document";

    private const string ATTR_DOCID = "OID";
    private const string ATTR_DOCNAME = "DocumentTitle";
    private const string ATTR_DATAENTITY_TYPE = "ParentDataEntityTypeCode";
    private const string ATTR_DATAENTITY_ID = "ParentDataEntityObjectID";		
    private const string ATTR_FILENAME = "FileName";
    private const string ATTR_STOREID = "FileStoreID";
    private const string ATTR_DOCSTATE = "DocState";
    private const string ATTR_DOCVER = "Version";
    private const string ATTR_DOCTYPE = "DocTypeCode";   
    /// <summary>
    /// Created on first use by Log and then reused for the life of this activity object.
    /// </summary>
    private LogWrapper _logWrapper;
    private void Log(LogType pLogType, System.Collections.Generic.IDictionary<object, object> pExtendedColumns, System.Exception pException, string pMessage, params object[] args)
    {
       if(_logWrapper == null)
         _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");

        // With params, a call that passes no extra arguments gets an empty array, so the second
        // branch runs only when a caller passes null explicitly.
        if(args != null)        
          _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
        else
          _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);        
    }

    #region IActivityRuntime members

    void IActivityRuntime.Initialize(wkflib.IRuntime vRuntime, wkflib.ICompositeTaskContext vCompositeTaskContext)
    {
    }

    EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
    {
      // Always reports Complete without looking at the contexts.
      return EnumCompositeTaskStatus.Complete;
    }

    /// <summary>
    /// Only logs when the DmsService is missing, when there are no parameters, when the first
    /// parameter is not a non-null dms.object, or when dbid is -1. It returns Complete in those
    /// cases as well as after an update, so failures surface only as exceptions.
    /// </summary>
    EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
    {
      Log(LogType.LOG_TRACE, null, null, "BEGIN");
      CDmsService oService = null;
      IProcessInstanceContext oWkfInstance = null;
      IParameterValue oParamValue = null;
      XmlDocument oxmldoc = null;
      string sEntityType = string.Empty;
      int lDBID = 0;
      string sDBPath = string.Empty;
      CCredentials oCredential = null;

      //Get DmsService from runtime	
      IService oDmsService = vRuntime.GetService("DmsService");
      if (oDmsService != null)
      {
        //Retrieve workflow instance context
        oWkfInstance = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);

        Log(LogType.LOG_INFO, null, null, "Process Name {0} started on {1} by {2}", oWkfInstance.ProcessName, oWkfInstance.StartedOn, oWkfInstance.InitiatorName);

        // Only the first parameter is examined; any others are ignored.
        if (oWkfInstance.Parameters.Count > 0)
        {
          //Get DMS Object XML
          oParamValue = oWkfInstance.Parameters.Item(0);
          // The lookup type is compared case-insensitively through ToLower.
          if ((oParamValue.LookupType.ToLower() == "dms.object") && (!oParamValue.IsNull))
          {
            oService = (CDmsService)oDmsService;
            oxmldoc = new XmlDocument();
            oxmldoc.LoadXml(Convert.ToString(oParamValue.Value));
            // The entitytype, dbid, dbpath and dbtype attributes are all required. GetNamedItem
            // returns null for a missing one, and reading InnerText then throws before any
            // database is opened.
            XmlNode oxmlNode = oxmldoc.SelectSingleNode("//dmsobject");
            sEntityType = oxmlNode.Attributes.GetNamedItem("entitytype").InnerText;
            lDBID = Convert.ToInt32(oxmlNode.Attributes.GetNamedItem("dbid").InnerText);
            sDBPath = oxmlNode.Attributes.GetNamedItem("dbpath").InnerText;
            Convert.ToInt32(oxmlNode.Attributes.GetNamedItem("dbtype").InnerText);

            //Connect to DMS using default credentials
            if (lDBID != -1)
            {
              oCredential = new CCredentials();
              oService.OpenDB(lDBID, oCredential);
              oCredential = null;
              // The try begins only after OpenDB returns, so CloseDB runs just for an opened
              // database, and it runs even when a Process method throws.
              try
              {

              //Perform actions base on the EntityType
              if (String.Compare(sEntityType, "document", true) == 0)
              {                
                ProcessDocument(oxmldoc, oService, vTaskContext);
              }
              else if (String.Compare(sEntityType, "stackitem", true) == 0)
              {
                ProcessStack(oxmldoc, oService, vTaskContext);
              }
              else if (String.Compare(sEntityType, "recordseries", true) == 0)
              {
                ProcessRecordSeries(oxmldoc, oService, vTaskContext);
              }

              }
              finally
              {
                //Close database connection
                oService.CloseDB();
              }
            }
          }

          oParamValue = null;
        }
      }

      // The audit entry reads NAME, FIELDNAME and VALUE from the task context. It is written
      // whenever the process context was fetched, even if no entity was updated.
      if (oWkfInstance != null)
      Log(LogType.LOG_ADMIN, null, null, string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Field Name={5}|Field Value={6}",
                        oWkfInstance.ProcessName, oWkfInstance.ProcessID, "SetNumericFieldValue", vTaskContext.Properties.Item("NAME").Value,
                        vTaskContext.ResourceName, vTaskContext.Properties.Item("FIELDNAME").Value, vTaskContext.ParameterValues.Item("VALUE").Value));
      Log(LogType.LOG_INFO, null, null, "Result: {0}", EnumTaskStatus.Complete);
      Log(LogType.LOG_TRACE, null, null, "END");
      return EnumTaskStatus.Complete;
    }

    #endregion

    #region private methods

    /// <summary>
    /// Updates Numeric Field for all documents in the XML
    /// </summary>
    /// <param name="poxmldoc">Document XML</param>
    /// <param name="poDmsService">DMS Service</param>
    /// <param name="poTaskContext">Workflow task context</param>
    private void ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
    {
      Log(LogType.LOG_TRACE, null, null, "BEGIN");
      CDmsEntity oEntity = null;
      IAttribute oAttr = null;
      int lCurrDocID = 0;
      int lParentID = 0;			
      string sfieldname = string.Empty;
      string sDocs = "//documents";
      XmlNode oxmlNode = poxmldoc.SelectSingleNode(sDocs);
      if (oxmlNode == null)
        return;

      //Workflow only allows for Document WFMObject
      CLookup oLookup = new CLookup();
      // One CLookup is reused for every lookup, so every field it needs is set again before each
      // call.
      foreach (object currNode in oxmlNode.ChildNodes)
      {
        // Each child needs an integer id attribute. A negative id selects ETC_DRAFT rather than
        // ETC_DOCUMENT as the type code of the first lookup.
        lCurrDocID = Convert.ToInt32(((XmlNode)currNode).Attributes.GetNamedItem("id").InnerText);
        oLookup.EntityID = lCurrDocID;
        oLookup.EntityType = DOC_ENTITY;
        oLookup.EntityTypeCode = lCurrDocID < 0 ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;
        Log(LogType.LOG_INFO, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}",
          oLookup.EntityType, oLookup.EntityID, oLookup.EntityTypeCode);
        oEntity = poDmsService.GetDocEntityByID(oLookup);
        if (oEntity != null)
        {          
          // The field name is lowercased and trimmed. 'self.x' or plain 'x' targets the document,
          // while any other 'prefix.x' targets its parent data entity.
          sfieldname = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
          Log(LogType.LOG_INFO, null, null, "FieldName: {0}", sfieldname);

          if (sfieldname.ToLower().StartsWith("self.") || sfieldname.ToLower().IndexOf(".") < 0)
          {
            //get the right entity type
            oAttr = oEntity.Attributes[ATTR_DOCTYPE];

            // When DocTypeCode is not 2, the document is fetched again with its own type code,
            // negated for negative ids. For example, id -7 with DocTypeCode 15 is looked up with
            // type code -15.
            if (Convert.ToDouble(oAttr.Value) != 2)
            {
              oLookup.EntityID = lCurrDocID;
              oLookup.EntityType = DOC_ENTITY;
              oAttr = oEntity.Attributes[ATTR_DOCTYPE];
              oLookup.EntityTypeCode = lCurrDocID < 0 ? -1 * Convert.ToInt32(oAttr.Value): Convert.ToInt32(oAttr.Value);
              oEntity = poDmsService.GetDocEntityByID(oLookup);
            }
          }
          // either the parent dataentity 
          else
          {
            //get the entity of this document
            oAttr = oEntity.Attributes[ATTR_DATAENTITY_ID];
            // A document without a parent data entity is skipped for prefixed field names.
            if (oAttr.IsNullValue == false)
            {
              lParentID = Convert.ToInt32(oAttr.Value);
              oLookup.EntityID = lParentID;
              oLookup.EntityType = DATA_ENTITY;
              oAttr = oEntity.Attributes[ATTR_DATAENTITY_TYPE];
              oLookup.EntityTypeCode = Convert.ToInt32(oAttr.Value);
              // The parent is fetched as a data entity, keyed by the document's
              // ParentDataEntityObjectID and ParentDataEntityTypeCode.
              oEntity = poDmsService.GetDataEntityByID(oLookup);
            }
            else
              oEntity = null;
          }

          //update the field of this entity
          if (oEntity != null)
          {
            Log(LogType.LOG_INFO, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oEntity.TypeName, oEntity.Id, oEntity.TypeCode);

            // Strips everything up to the first dot, so both 'self.amount' and 'parent.amount'
            // become 'amount'.
            if (sfieldname.IndexOf('.') >= 0)
            {
              sfieldname = sfieldname.Substring(
              sfieldname.IndexOf('.') + 1);
            }
            oAttr = oEntity.Attributes[sfieldname];

            if (oAttr == null)
            {
              Log(LogType.LOG_ERROR, null, null, "Field with name {0} does not exist.", sfieldname);
              throw new Exception(string.Format("Field with name {0} does not exist.", sfieldname));
            }

            if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length != 0)
            {           
              oAttr.Value = Convert.ToDouble(poTaskContext.ParameterValues.Item("VALUE").Value);
              Log(LogType.LOG_INFO, null, null, "Field value: {0}", oAttr.Value);
            }
            else
            {
              oAttr.Value = null;
              Log(LogType.LOG_INFO, null, null, "Field value: null");
            }
            
            // update as document or as data entity
            if (oEntity.TypeName == DOC_ENTITY)
              poDmsService.UpdateDocEntity(oEntity);
            else
              poDmsService.UpdateDataEntity(oEntity);

            Log(LogType.LOG_INFO, null, null, "Entity Field updated in DB");

            oAttr = null;
            oEntity = null;					
          }
        }
      }
      Log(LogType.LOG_TRACE, null, null, "END");
    }


    /// <summary>
    /// Updates Numeric Field for all Recordseries in the XML
    /// </summary>
    /// <param name="poxmldoc">Document XML</param>
    /// <param name="poDmsService">DMS Service</param>
    /// <param name="poTaskContext">Workflow task context</param>
    private void ProcessRecordSeries(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
    {
      Log(LogType.LOG_TRACE, null, null, "BEGIN");
      CDmsEntity oEntity = null;
      IAttribute oAttr = null;
      int lCurrStackID = 0;
      int lEntityTypeCode = 0;
      string sfieldname = string.Empty;
      string sRecordSeries = "//recordserieslist";
      XmlNode oxmlNode = poxmldoc.SelectSingleNode(sRecordSeries);
      if (oxmlNode == null)
        return;

      CLookup oLookup = new CLookup();
      foreach (XmlNode currNode in oxmlNode.ChildNodes)
      {
        // Each child needs integer id and typecode attributes, which together with the
        // RecordSeries entity type form the lookup key.
        lCurrStackID = Convert.ToInt32(currNode.Attributes.GetNamedItem("id").InnerText);
        lEntityTypeCode = Convert.ToInt32(currNode.Attributes.GetNamedItem("typecode").InnerText);
        oLookup.EntityID = lCurrStackID;
        oLookup.EntityType = RECORDSERIES_ENTITY;
        oLookup.EntityTypeCode = lEntityTypeCode;
        oEntity = poDmsService.GetRecordSeriesById(oLookup);
        if (oEntity != null)
        {
          Log(LogType.LOG_INFO, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", 
            oEntity.TypeName, oEntity.Id, oEntity.TypeCode);
          sfieldname = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
          Log(LogType.LOG_INFO, null, null, "FieldName: {0}", sfieldname);

          // Only names aimed at the record series itself are handled. A name with any other prefix
          // leaves the record series unchanged, without an error.
          if (sfieldname.ToLower().StartsWith("self.") || !(sfieldname.ToLower().IndexOf(".") >= 0))
          {
            if (sfieldname.IndexOf('.') >= 0)
            {
              sfieldname = sfieldname.Substring(
              sfieldname.IndexOf('.') + 1);
            }
            oAttr = oEntity.Attributes[sfieldname];

            if (oAttr == null)
            {
              Log(LogType.LOG_ERROR, null, null, "Field with name {0} does not exist.", sfieldname);
              throw new Exception(string.Format("Field with name {0} does not exist.", sfieldname));
            }

            // VALUE is handled as in ProcessDocument: blank clears the field, and anything else
            // must parse as a double.
            if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length != 0)
            {
              oAttr.Value = Convert.ToDouble(poTaskContext.ParameterValues.Item("VALUE").Value);
              Log(LogType.LOG_INFO, null, null, "Field value: {0}", oAttr.Value);
            }
            else
            {
              oAttr.Value = null;
              Log(LogType.LOG_INFO, null, null, "Field value: null");
            }

            // Saved through the record series update call rather than the document or data entity
            // one.
            poDmsService.UpdateRecordSeriesEntity(oEntity);
            Log(LogType.LOG_INFO, null, null, "Record series Field updated in DB");
            
            oAttr = null;
            oEntity = null;            
          }
        }
      }
      Log(LogType.LOG_TRACE, null, null, "END");
    }

    /// <summary>
    /// Updates Field for each Stack in Xml
    /// </summary>
    /// <param name="poxmldoc">XML Doc</param>
    /// <param name="poDmsService">CDMSService object</param>
    /// <param name="poTaskContext">Task Context</param>
    /// <returns>void</returns>
    private void ProcessStack(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
    {
      Log(LogType.LOG_TRACE, null, null, "BEGIN");
      CDmsEntity oEntity = null;     
      IAttribute oAttr = null;     
      int lCurrStackID = 0;
      int lEntityTypeCode = 0;
      string sfieldname = string.Empty;
      CDmsQuery oDmsQuery = null;
      CDmsEntityCollection oCollection = null;

      string sStack = "//stack";
      XmlNode oxmlNode = poxmldoc.SelectSingleNode(sStack);
      if (oxmlNode == null)
        return;

      CLookup oLookup = new CLookup();
      foreach (XmlNode currNode in oxmlNode.ChildNodes)
      {
        // Stack items are fetched as data entities, keyed by the id and typecode attributes of
        // each child of the stack node.
        lCurrStackID = Convert.ToInt32(currNode.Attributes.GetNamedItem("id").InnerText);
        lEntityTypeCode = Convert.ToInt32(currNode.Attributes.GetNamedItem("typecode").InnerText);
        oLookup.EntityID = lCurrStackID;
        oLookup.EntityType = DATA_ENTITY;
        oLookup.EntityTypeCode = lEntityTypeCode;
        Log(LogType.LOG_INFO, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}",
          oLookup.EntityType, oLookup.EntityID, oLookup.EntityTypeCode);
          oEntity = poDmsService.GetDataEntityByID(oLookup);
        if (oEntity != null)
        {
          Log(LogType.LOG_INFO, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", 
            oEntity.TypeName, oEntity.Id, oEntity.TypeCode);
          sfieldname = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
          Log(LogType.LOG_INFO, null, null, "FieldName: {0}", sfieldname);

          // 'self.x' or plain 'x' updates the stack item itself. Any other prefix applies the
          // field to every document attached to the item.
          if (sfieldname.ToLower().StartsWith("self.") || !(sfieldname.ToLower().IndexOf(".") >= 0))
          {
            if (sfieldname.IndexOf('.') >= 0)
            {
              sfieldname = sfieldname.Substring(
              sfieldname.IndexOf('.') + 1);
            }
            oAttr = oEntity.Attributes[sfieldname];

            if (oAttr == null)
            {
              Log(LogType.LOG_ERROR, null, null, "Field with name {0} does not exist.", sfieldname);
              throw new Exception(string.Format("Field with name {0} does not exist.", sfieldname));
            }

            if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length != 0)
            {
              oAttr.Value = Convert.ToDouble(poTaskContext.ParameterValues.Item("VALUE").Value); 
              Log(LogType.LOG_INFO, null, null, "Field value: {0}", oAttr.Value);
            }
            else
            {
              oAttr.Value = null;
              Log(LogType.LOG_INFO, null, null, "Field value: null");
            }

            poDmsService.UpdateDataEntity(oEntity);
            Log(LogType.LOG_INFO, null, null, "Stack Item Field updated in DB");
            oAttr = null;
            oEntity = null;            
          }
          //apply on the document level
          else
          {
            if (sfieldname.IndexOf('.') >= 0)
            {
              sfieldname = sfieldname.Substring(
              sfieldname.IndexOf('.') + 1);
            }

            //prepare query to retrieve all documents attached to the stack item
            oDmsQuery = new CDmsQuery();
            // Selects all documents (maxrows -1) whose parent data entity id and type code match
            // this stack item. Only those two integers are inserted into the query XML.
            oDmsQuery.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\">" +
              "<columnset/>" +
                  "<criteria>" +
                    "<conditionexpression logicaloperator=\"1\">" +
                      "<conditionexpressions/>" +
                      "<conditions>" +
                        "<condition attributename=\"ParentDataEntityObjectID\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + lCurrStackID.ToString() + "</condition>" +
                        "<condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + lEntityTypeCode.ToString() + "</condition>" +
                      "</conditions>" +
                    "</conditionexpression>" +
                  "</criteria>" +
                  "<joins/>" +
                  "<orderby/>" +
                  "<parameters/>" +
                "</query>";
            oCollection = poDmsService.GetMultipleDocEntities(oDmsQuery);
            oDmsQuery = null;

            if (oCollection.Count > 0)
            {
              // From each query result only the id and DocTypeCode are used. The document is
              // fetched again with that type code, negated for negative ids as in ProcessDocument.
              foreach (CDmsEntity currObjects in oCollection)
              {
                //get the right entity type
                oAttr = currObjects.Attributes[ATTR_DOCTYPE];
                oLookup.EntityID = currObjects.Id;
                oLookup.EntityType = DOC_ENTITY;
                oLookup.EntityTypeCode = oLookup.EntityID < 0 ? -1 * Convert.ToInt32(oAttr.Value) : Convert.ToInt32(oAttr.Value);
                Log(LogType.LOG_INFO, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}",
                  oLookup.EntityType, oLookup.EntityID, oLookup.EntityTypeCode);
                oEntity = poDmsService.GetDocEntityByID(oLookup);
                // A document that cannot be fetched is skipped. A missing field on any document
                // throws, which leaves later documents unchanged while earlier ones stay updated.
                if (oEntity == null)
                  continue;

                oAttr = oEntity.Attributes[sfieldname];
                if (oAttr == null)
                {
                  Log(LogType.LOG_ERROR, null, null, "Field with name {0} does not exist.", sfieldname);
                  throw new Exception(string.Format("Field with name {0} does not exist.", sfieldname));
                }

                if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length != 0)
                {
                  oAttr.Value = Convert.ToDouble(poTaskContext.ParameterValues.Item("VALUE").Value); 
                  Log(LogType.LOG_INFO, null, null, "Field value: {0}", oAttr.Value);
                }
                else
                {
                  oAttr.Value = null;
                  Log(LogType.LOG_INFO, null, null, "Field value: null");
                }
                

                // Each document is saved on its own as soon as its field is set.
                poDmsService.UpdateDocEntity(oEntity);
                Log(LogType.LOG_INFO, null, null, "Field updated in DB");
                oAttr = null;
                oEntity = null;
              }
            }
            oCollection = null;
          }
        }
      }
      Log(LogType.LOG_TRACE, null, null, "END");
    }

    #endregion
  }

}  
