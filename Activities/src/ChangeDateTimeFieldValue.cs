/*
 * Sets a date/time field, named by the task's FIELDNAME property, to the task's FIELDVALUE on the
 * DMS objects listed in the workflow process's first parameter. Execute parses the dms.object XML,
 * opens the named database and dispatches on entitytype to ProcessDocument, ProcessStack or
 * ProcessRecordSeries, closing the database in a finally block. The handlers share one field-name
 * rule: the name is lowercased and trimmed. A name with no dot, or one starting with "self.",
 * targets the listed object itself; for documents and stacks, any other "prefix.name" targets a
 * related object, while record series ignore such names. A blank value clears the field, any other
 * value goes through Convert.ToDateTime, and a missing field throws and stops the rest of the
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using LibDmsSvr20;
using wkflib;
using LogHelper;
using System.Xml;

namespace Activities
{
    /// <summary>
    /// Holds no state beyond the logger, which is created on first use; Initialize does nothing and
    /// EvaluateCompositeTask always reports completed.
    /// </summary>
    public class ChangeDateTimeFieldValue : IActivityRuntime
    {
        /// <summary>
        /// Entity type names used in lookups; DOC_ENTITY is also compared with an entity's TypeName
        /// to choose the update call.
        /// </summary>
        private const string RETENTIONLABEL_ENTITY = "RetentionLabel";
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";

        /// <summary>
        /// Keys read from documents: DocTypeCode is used for re-fetching, and the parent data
        /// entity id and type code for prefixed field names.
        /// </summary>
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
        /// Created by Log on its first call and reused for the rest of this instance's life.
        /// </summary>
        LogWrapper _logWrapper;
        
        #region IActivityRuntime Members

        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {

        }

        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.COMPOSITETASK_COMPLETED;
        }

        /// <summary>
        /// Returns TASK_COMPLETED unless a call throws. A missing DmsService, no process
        /// parameters, a parameter that is not a non-null dms.object, or dbid -1 all end with no
        /// field changed.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");
            CDmsService loDmsService = null;
            IProcessInstanceContext loProcessContext = null;
            IParameterValue loParam = null;

            XmlDocument loxmldoc = null;

            Int32 lnDatabaseId = 0;
            string lsDbPath = string.Empty;
            string lsEntityType = string.Empty;

            CCredentials loDSCreds = null;

            IService loService = vRuntime.GetService("DmsService");
            if (loService != null)
            {
                loProcessContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);

                Log(LogType.DebugDetails, null, null, "Process Name {0} started on {1} by {2}", loProcessContext.ProcessName, loProcessContext.StartedOn, loProcessContext.InitiatorName);

                if (loProcessContext.Parameters.Count > 0)
                {
                    loParam = loProcessContext.Parameters.Item(0);

                    if (loParam.LookupType.ToLower() == "dms.object" && !(loParam.IsNull))
                    {
                        loDmsService = (CDmsService)loService;

                        loxmldoc = new XmlDocument();
                        // The value must be XML with a dmsobject element carrying entitytype,
                        // dbid, dbpath and dbtype attributes. If one is absent, GetNamedItem
                        // returns null and the InnerText access throws.
                        loxmldoc.LoadXml(Convert.ToString(loParam.Value));

                        XmlNode vNode = loxmldoc.SelectSingleNode(@"//dmsobject");
                        lsEntityType = vNode.Attributes.GetNamedItem("entitytype").InnerText;
                        lnDatabaseId = Convert.ToInt32(vNode.Attributes.GetNamedItem("dbid").InnerText);
                        lsDbPath = vNode.Attributes.GetNamedItem("dbpath").InnerText;
                        Int32.Parse(vNode.Attributes.GetNamedItem("dbtype").InnerText);

                        // A dbid of -1 means no database is opened and no field is changed.
                        if (lnDatabaseId != -1)
                        {
                            loDSCreds = new CCredentials();
                            // The try block starts only after OpenDB returns, so CloseDB runs only
                            // for an opened database. It also runs when a handler throws for a
                            // missing field or a value that is not a date.
                            loDmsService.OpenDB(lnDatabaseId, loDSCreds);
                            loDSCreds = null;

                            try
                            {
                            // Entity type is matched ignoring case; an unrecognised type changes
                            // nothing but still closes the database.
                            if (string.Compare(lsEntityType, "document", true) == 0)
                            {
                                ProcessDocument(loxmldoc, loDmsService, vTaskContext);
                            }
                            else if (string.Compare(lsEntityType, "stackitem", true) == 0)
                            {
                                ProcessStack(loxmldoc, loDmsService, vTaskContext);
                            }
                            else if (string.Compare(lsEntityType, "recordseries", true) == 0)
                            {
                                ProcessRecordSeries(loxmldoc, loDmsService, vTaskContext);
                            }
                            }
                            finally
                            {
                                loDmsService.CloseDB();
                            }
                        } 
                    }

                    loParam = null;
                } 
            }
           
            // Unlike the other logging, this transaction entry is written only when a process
            // context was obtained.
            if (loProcessContext != null)
            Log(LogType.Transaction, null, null, string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Field Name={5}|Field Value={6}",
                        loProcessContext.ProcessName,
                        loProcessContext.ProcessID,
                        "ChangeDateTimeFieldValue",
                        vTaskContext.Properties.Item("NAME").Value,
                        vTaskContext.ResourceName,
                        vTaskContext.Properties.Item("FIELDNAME").Value,
                        vTaskContext.Properties.Item("FIELDVALUE").Value));

            Log(LogType.DebugDetails, null, null, "Result: {0}", EnumTaskStatus.TASK_COMPLETED);
            Log(LogType.Debug, null, null, "END");
            
            return EnumTaskStatus.TASK_COMPLETED;
        }

        /// <summary>
        /// For each id under the first documents element, loads the document and writes the field
        /// either on the document itself or on its parent data entity, chosen by the field-name
        /// prefix.
        /// </summary>
        private void ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");

            CDmsEntity loDocEntity = null;
            IAttribute loAttr = null;
            
            Int32 lnDocId = 0;
            Int32 lnParentId = 0;
            string lsFieldName = string.Empty;

            XmlNode loNode = poxmldoc.SelectSingleNode(@"//documents");
            if (loNode == null) { return; }

            CLookup loDocLookup = new CLookup();

            foreach (XmlNode loNode2 in loNode.ChildNodes)
            {
                lnDocId = Convert.ToInt32(loNode2.Attributes.GetNamedItem("id").InnerText);
                 
                loDocLookup.EntityID = lnDocId;
                loDocLookup.EntityType = DOC_ENTITY;
                // Negative ids are drafts, so id -5 is looked up with the draft type code and id 5
                // with the document type code.
                loDocLookup.EntityTypeCode = (lnDocId < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;

                loDocEntity = poDmsService.GetDocEntityByID(loDocLookup);

                if (loDocEntity != null)
                {
                    // Re-read for every document and normalised, so " Self.DueDate " becomes
                    // "self.duedate" before the prefix test.
                    lsFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

                    Log(LogType.DebugDetails, null, null, "Change value for field: {0}", lsFieldName);

                    // No dot, or a "self." prefix, keeps the write on the document; any other
                    // prefix sends it to the parent data entity.
                    if (lsFieldName.ToLower().StartsWith("self.") || lsFieldName.ToLower().IndexOf(".") < 0)
                    {
                        loAttr = loDocEntity.Attributes[ATTR_DOCTYPE];

                        Log(LogType.DebugDetails, null, null, "DocType: {0}", Convert.ToDouble(loAttr.Value));

                        if (Convert.ToDouble(loAttr.Value) != 2) // default document entity                        
                        {
                            loDocLookup.EntityID = lnDocId;
                            loDocLookup.EntityType = DOC_ENTITY;

                            loAttr = loDocEntity.Attributes[ATTR_DOCTYPE];
                            // The document is fetched again using its own DocTypeCode as the
                            // entity type code, negated for drafts: id -5 with DocTypeCode 14 is
                            // fetched with code -14.
                            loDocLookup.EntityTypeCode = (lnDocId < 0) ? (-1) * Convert.ToInt32(loAttr.Value) : Convert.ToInt32(loAttr.Value);
                                                                                
                            loDocEntity = poDmsService.GetDocEntityByID(loDocLookup);
                        }
                    }
                    else
                    {
                        // The parent is located through ParentDataEntityObjectID and
                        // ParentDataEntityTypeCode; a document whose parent id is null is skipped.
                        loAttr = loDocEntity.Attributes[ATTR_DATAENTITY_ID];

                        if (!loAttr.IsNullValue)
                        {
                            lnParentId = Convert.ToInt32(loAttr.Value);

                            loDocLookup.EntityID = lnParentId;
                            loDocLookup.EntityType = DATA_ENTITY;

                            loAttr = loDocEntity.Attributes[ATTR_DATAENTITY_TYPE];
                            loDocLookup.EntityTypeCode = Convert.ToInt32(loAttr.Value);

                            Log(LogType.DebugDetails, null, null, "Stack Type: {0}", Convert.ToDouble(loAttr.Value));

                            loDocEntity = poDmsService.GetDataEntityByID(loDocLookup);
                        }
                        else
                            loDocEntity = null;
                    }

                    if (loDocEntity != null)
                    {
                        // Only the text up to the first dot is removed, so "self.duedate" and
                        // "case.duedate" both become "duedate", and "a.b.c" becomes "b.c".
                        if (lsFieldName.IndexOf('.') >= 0)
                        {
                            lsFieldName = lsFieldName.Substring(lsFieldName.IndexOf('.') + 1);
                        }

                        loAttr = loDocEntity.Attributes[lsFieldName];

                        // A missing field throws, abandoning this document and every later one in
                        // the list; the throw reaches Execute, where the finally still closes the
                        // database.
                        if (loAttr == null) { throw new Exception(string.Format("Field with name {0} does not exist.", lsFieldName)); }  

                        if (loAttr != null)
                        {
                            // A FIELDVALUE that is empty or only spaces clears the field; any
                            // other text must parse as a date/time or Convert.ToDateTime throws.
                            if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length != 0)
                            {
                                loAttr.Value = Convert.ToDateTime(poTaskContext.Properties.Item("FIELDVALUE").Value);
                            }
                            else {
                                loAttr.Value = null;
                            }

                            // The target may be the document or its parent data entity, so the
                            // entity's TypeName picks which update call saves it.
                            if (loDocEntity.TypeName == DOC_ENTITY) 
                            {
                                poDmsService.UpdateDocEntity(loDocEntity);
                            }
                            else
                            {
                                poDmsService.UpdateDataEntity(loDocEntity);
                            }

                            Log(LogType.DebugDetails, null, null, "Value of field {0} changed to {1}", lsFieldName, loAttr.Value);
                                
                        }

                        loAttr = null;
                        loDocEntity = null;
                    }
                }
            }

            Log(LogType.Debug, null, null, "END");
        }

        /// <summary>
        /// For each entry under the first recordserieslist element, loads the record series by id
        /// and typecode and writes the field. Names with a prefix other than "self." are ignored
        /// here, and this handler writes no log entries.
        /// </summary>
        private void ProcessRecordSeries(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            CDmsEntity loRecordSeries = null;
            IAttribute loAttr = null;

            Int32 lnRecordSeriesId = 0;
            Int32 lnRecordSeriesTypeCode = 0;

            string lsFieldName = string.Empty;

            XmlNode loNode = poxmldoc.SelectSingleNode(@"//recordserieslist");
            if (loNode == null) { return; }

            CLookup loDsLookup = new CLookup();

            foreach (XmlNode loNode2 in loNode.ChildNodes)
            {
                lnRecordSeriesId = Convert.ToInt32(loNode2.Attributes.GetNamedItem("id").InnerText);
                // Each child needs both id and typecode attributes; the typecode is passed
                // straight through as the lookup's entity type code.
                lnRecordSeriesTypeCode = Convert.ToInt32(loNode2.Attributes.GetNamedItem("typecode").InnerText);
                     

                loDsLookup.EntityID = lnRecordSeriesId;
                loDsLookup.EntityType = RECORDSERIES_ENTITY;
                loDsLookup.EntityTypeCode = lnRecordSeriesTypeCode;
                
                loRecordSeries = poDmsService.GetRecordSeriesById(loDsLookup);

                if (loRecordSeries != null)
                {
                    lsFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

                    // Same prefix rule as for documents, but with no related-object branch, so the
                    // write only ever lands on the record series itself.
                    if (lsFieldName.ToLower().StartsWith("self.") || lsFieldName.ToLower().IndexOf(".") < 0)
                    {
                        if (lsFieldName.IndexOf('.') >= 0)
                        {
                            lsFieldName = lsFieldName.Substring(lsFieldName.IndexOf('.') + 1);
                        }

                        loAttr = loRecordSeries.Attributes[lsFieldName];

                        if (loAttr == null) { throw new Exception(string.Format("Field with name {0} does not exist.", lsFieldName)); }  

                        if (loAttr != null)
                        {
                            if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length != 0)
                            {
                                loAttr.Value = Convert.ToDateTime(poTaskContext.Properties.Item("FIELDVALUE").Value);
                            }
                            else {
                                loAttr.Value = null;
                            }

                            poDmsService.UpdateRecordSeriesEntity(loRecordSeries);
                        }

                        loAttr = null;
                        loRecordSeries = null;
                    }
                }
            }
        }

        /// <summary>
        /// For each stack entry, either writes the field on the stack's data entity (for "self." or
        /// no prefix) or, for any other prefix, on every document returned by a query on that
        /// stack's id and type code.
        /// </summary>
        private void ProcessStack(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");

            CDmsEntity loHdEntity = null;
            IAttribute loAttr = null;

            Int32 lnParentId = 0;
            Int32 lnParentTypeCode = 0;
            string lsFieldName = string.Empty;

            CDmsQuery loQuery = null;
            CDmsEntityCollection loColl = null;

            XmlNode loNode = poxmldoc.SelectSingleNode(@"//stack");
            if (loNode == null) { return; }

            CLookup loDsLookup = new CLookup();

            // Each child of the first stack element must have id and typecode attributes. The
            // shared lookup has all three fields reset here, so changes made in the inner document
            // loop do not carry into the next entry.
            foreach (XmlNode loNode2 in loNode.ChildNodes)
            {
                lnParentId = Convert.ToInt32(loNode2.Attributes.GetNamedItem("id").InnerText);
                lnParentTypeCode = Convert.ToInt32(loNode2.Attributes.GetNamedItem("typecode").InnerText);

                loDsLookup.EntityID = lnParentId;
                loDsLookup.EntityType = DATA_ENTITY;
                loDsLookup.EntityTypeCode = lnParentTypeCode;
                
                loHdEntity = poDmsService.GetDataEntityByID(loDsLookup);

                if (loHdEntity != null)
                {
                    lsFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

                    if (lsFieldName.ToLower().StartsWith("self.") || lsFieldName.ToLower().IndexOf(".") < 0)
                    {
                            if (lsFieldName.IndexOf('.') >= 0)
                            {
                                lsFieldName = lsFieldName.Substring(lsFieldName.IndexOf('.') + 1);
                           } 

                            loAttr = loHdEntity.Attributes[lsFieldName];

                            // A missing field on the data entity is logged and then thrown,
                            // stopping all remaining stack entries.
                            if (loAttr == null) 
                            { 
                                Log(LogType.DebugDetails, null, null, "Field {0} does not exist", lsFieldName);

                                throw new Exception(string.Format("Field with name {0} does not exist.", lsFieldName)); 
                            }  

                            if (loAttr != null)
                            {
                                if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length != 0)
                                {
                                    loAttr.Value = Convert.ToDateTime(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                }
                                else {
                                    loAttr.Value = null;
                                }

                                poDmsService.UpdateDataEntity(loHdEntity);

                                Log(LogType.DebugDetails, null, null, "Value of field {0} changed to {1}", lsFieldName, loAttr.Value);
                                   
                            }

                            loAttr = null;
                            loHdEntity = null;
                    }
                    else
                    {
                            // Stripped once per stack entry before the documents are fetched, so
                            // every child document is written with the same field name.
                            if (lsFieldName.IndexOf('.') >= 0)
                            {
                                lsFieldName = lsFieldName.Substring(lsFieldName.IndexOf('.') + 1);
                            }

                            loQuery = new CDmsQuery();
                            // Query over tblDocument with two conditions, on
                            // ParentDataEntityObjectID and ParentDataEntityTypeCode, built from
                            // this stack entry's id and type code.
                            loQuery.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\">" +
                                                  "<columnset/>" +
                                                  "<criteria><conditionexpression logicaloperator=\"1\">" + 
                                                  "<conditionexpressions/><conditions>" +
                                                  "<condition attributename=\"ParentDataEntityObjectID\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + lnParentId.ToString() + "</condition>" +
                                                  "<condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + lnParentTypeCode.ToString() + "</condition>" +
                                                  "</conditions></conditionexpression></criteria>" +
                                                  "<joins/><orderby/><parameters/></query>";

                            loColl = poDmsService.GetMultipleDocEntities(loQuery);
                            loQuery = null;

                            // When the query returns no documents, nothing is written for this
                            // stack entry.
                            if (loColl.Count > 0)
                            {
                                foreach (CDmsEntity loHdEntity2 in loColl)
                                {
                                    loAttr = loHdEntity2.Attributes[ATTR_DOCTYPE];

                                    // Each document from the query is fetched again by its id and
                                    // its DocTypeCode, negated for negative ids as in
                                    // ProcessDocument. The re-fetched entity is the one that gets
                                    // updated.
                                    loDsLookup.EntityID = loHdEntity2.Id;
                                    loDsLookup.EntityType = DOC_ENTITY;
                                    loDsLookup.EntityTypeCode = (loDsLookup.EntityID < 0) ? (-1) * Convert.ToInt32(loAttr.Value) : Convert.ToInt32(loAttr.Value);
                                                                                
                                    loHdEntity = poDmsService.GetDocEntityByID(loDsLookup);

                                    loAttr = loHdEntity.Attributes[lsFieldName];

                                    // The first document lacking the field throws, so later
                                    // documents of this stack and later stack entries are left
                                    // unchanged.
                                    if (loAttr == null)
                                    {
                                        Log(LogType.DebugDetails, null, null, "Field {0} does not exist", lsFieldName);

                                        throw new Exception(string.Format("Field with name {0} does not exist.", lsFieldName));
                                    }

                                    if (loAttr != null)
                                    {
                                        // A blank or space-only FIELDVALUE clears the field on
                                        // each document; other text must convert to a date/time.
                                        if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length != 0)
                                        {
                                            loAttr.Value = Convert.ToDateTime(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                        }
                                        else {
                                            loAttr.Value = null;
                                        }

                                            poDmsService.UpdateDocEntity(loHdEntity);

                                        Log(LogType.DebugDetails, null, null, "Value of field {0} changed to {1}", lsFieldName, loAttr.Value);

                                    }

                                    loAttr = null;
                                    loHdEntity = null;


                                   
                                }
                               
                            }

                            loColl = null;

                    }
                }
            }
            Log(LogType.Debug, null, null, "END");
        }
        #endregion
               
        #region Base Function

        /// <summary>
        /// Every method of the class logs through here, and the wrapper is created on the first
        /// call.
        /// </summary>
        private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");                
            }

            // Because args is a params array, a call with no extra arguments passes an empty array
            // rather than null. The second branch runs only when null is passed explicitly.
            if (args != null)
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            }
            else
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
            }
        }
        #endregion
    }
}
