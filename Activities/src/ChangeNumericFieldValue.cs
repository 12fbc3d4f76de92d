/*
 * Runs as a workflow activity that writes a number, or clears it, in one named field of the DMS
 * entities listed in the first process parameter. Execute parses that parameter's dms.object XML,
 * opens the database given by its dbid, and hands the XML to ProcessDocument, ProcessStack or
 * ProcessRecordSeries according to entitytype. It closes the database in a finally block. Each
 * handler walks the child nodes of its XML list, loads each entity, resolves FIELDNAME to an
 * attribute, sets it from FIELDVALUE and saves the entity back through the same CDmsService. Every
 * method logs through one LogWrapper that Log creates on first use.
 */
using System;
using wkflib;
using LibDmsSvr20;
using System.Xml;
using LogHelper;
using System.Collections.Generic;

namespace Activities
{
    /// <summary>
    /// Implements IActivityRuntime with no per-task state besides the log wrapper; all work happens
    /// inside Execute and the private handlers it calls.
    /// </summary>
    public class ChangeNumericFieldValue : IActivityRuntime
    {
        /// <summary>
        /// Entity type names; they are written into CLookup.EntityType, and DOC_ENTITY is also
        /// compared with CDmsEntity.TypeName to choose the save call.
        /// </summary>
        private const string RETENTIONLABEL_ENTITY = "RetentionLabel";
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";

        /// <summary>
        /// Attribute keys for looking up values in a CDmsEntity.Attributes collection.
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
        /// Created lazily by Log and then shared by every method of this instance.
        /// </summary>
        private LogWrapper _logWrapper;


        /// <summary>
        /// Needs no setup, because Execute keeps all per-run values in locals.
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
        }

        /// <summary>
        /// Reports the composite task as completed straight away; this activity tracks no child
        /// tasks.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.cs_COMPOSITE_TASK_STATUS_COMPLETED;
        }

        /// <summary>
        /// Returns the complete status on every path that does not throw, even when nothing was
        /// updated or the service was missing. An exception from XML parsing, number conversion or
        /// a handler propagates to the caller after CloseDB has run.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogHelper.LogType.lt_INFO, null, null, "BEGIN");

            //Private variables to be used for in the function
            CDmsService poDmsService = null;
            IProcessInstanceContext poProcessInstanceContext = null;
            IParameterValue poParameterValue = null;
            XmlDocument poxmldoc = null;
            // A dbid of -1 in the XML means no database, so no connection is opened and no entity
            // is touched.
            int intDBID = 0;
            string strEntityType = string.Empty;
            CCredentials poLoginObject = null;

            // Get the DMS Service Object
            IService poService = vRuntime.GetService("DmsService");

            //Check if the Service is available
            if (poService != null)
            {
                //Get the DataEntity object off of the process parameter
                //example X.Y.DataEntityName
                poProcessInstanceContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                // Dereferences the process context without a null check, so
                // GetProcessInstanceContext must return a context for the task's ProcessID.
                Log(LogHelper.LogType.lt_VERBOSE, null, null, "Process Name {0} started on {1} by {2}", poProcessInstanceContext.ProcessName, poProcessInstanceContext.StartedOn, poProcessInstanceContext.InitiatorName);
                // With no parameters all work is skipped, but the audit line below is still
                // written.
                if (poProcessInstanceContext.Parameters.Count > 0)
                {
                    //Get first parameter since this task will only have one datamodel parameter which is the Data entity
                    poParameterValue = poProcessInstanceContext.Parameters.Item(0);

                    //Verify the parameter is a dms.object type field
                    if ((poParameterValue.LookupType.ToLower() == "dms.object") && (poParameterValue.IsNull == false))
                    {
                        // Direct cast, so a service registered under "DmsService" that is not a
                        // CDmsService throws InvalidCastException here.
                        poDmsService = (CDmsService)poService;

                        //get dms.object xml
                        poxmldoc = new XmlDocument();
                        // LoadXml throws XmlException if the parameter value is not well-formed
                        // XML; the handlers later search this same document for their own list
                        // nodes.
                        poxmldoc.LoadXml(Convert.ToString(poParameterValue.Value));

                        //use xml to set properties
                        XmlNode nodedmsobject = poxmldoc.SelectSingleNode("//dmsobject");
                        // The //dmsobject node and each of its four attributes read here must
                        // exist, because SelectSingleNode and GetNamedItem return null when
                        // nothing matches and the following InnerText access would then throw.
                        strEntityType = nodedmsobject.Attributes.GetNamedItem("entitytype").InnerText; // should match type set in the associated data model
                        // dbid must be an integer string, for example "3"; otherwise
                        // Convert.ToInt32 throws FormatException before any database work.
                        intDBID = Convert.ToInt32(nodedmsobject.Attributes.GetNamedItem("dbid").InnerText);
                        string strEntityDBPath = nodedmsobject.Attributes.GetNamedItem("dbpath").InnerText;
                        // dbtype must also parse as an integer or the whole activity throws here.
                        int intEntityDBType = Convert.ToInt32(nodedmsobject.Attributes.GetNamedItem("dbtype").InnerText);

                        //set dms db connection so we can query the set entity
                        if (intDBID != -1)
                        {
                            // An empty CCredentials object is handed to OpenDB for the login.
                            poLoginObject = new CCredentials();

                            // login to the database
                            poDmsService.OpenDB(intDBID, poLoginObject);
                            // The try begins only after OpenDB returns, so CloseDB runs only for a
                            // connection that actually opened, whether a handler finishes or
                            // throws.
                            try
                            {

                            // logged in so no longer need the credentials
                            poLoginObject = null;

                            Log(LogHelper.LogType.lt_VERBOSE, null, null, "EntityType: {0}", strEntityType);
                            // The case-insensitive comparisons accept "Document", "DOCUMENT" and
                            // similar; any other entitytype opens and closes the database without
                            // changing anything.
                            if (string.Compare(strEntityType, "document", true) == 0)
                            {
                                //THE PASSED entity is document.
                                ProcessDocument(poxmldoc, poDmsService, vTaskContext);
                            }
                            else if (string.Compare(strEntityType, "stackitem", true) == 0)
                            {
                                //THE PASSED entity IS STACK
                                ProcessStack(poxmldoc, poDmsService, vTaskContext);
                            }
                            else if (string.Compare(strEntityType, "recordseries", true) == 0)
                            {
                                //THE PASSED ENTITY IS RECORDSERIES
                                ProcessRecordSeries(poxmldoc, poDmsService, vTaskContext);
                            }
                            }
                            finally
                            {
                                // close connection
                                poDmsService.CloseDB();
                            }
                        }
                    }

                    // Clears the reference once the parameter has been handled.
                    poParameterValue = null;
                }
            }

            // Written on every path that does not throw, including runs that updated nothing. The
            // ?. guards cover the missing-service case, where the process context was never
            // fetched. NAME, FIELDNAME and FIELDVALUE are read from the task properties without
            // checks.
            Log(LogHelper.LogType.lt_AUDIT, null, null, String.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Field Name={5}|Field Value={6}",
               poProcessInstanceContext?.ProcessName, poProcessInstanceContext?.ProcessID, "ChangeNumericFieldValue", vTaskContext.Properties.Item("NAME").Value,
               vTaskContext.ResourceName, vTaskContext.Properties.Item("FIELDNAME").Value, vTaskContext.Properties.Item("FIELDVALUE").Value));

            // Logs the fixed completion status that Execute returns below.
            Log(LogHelper.LogType.lt_VERBOSE, null, null, "Result: {0}", EnumTaskStatus.cs_TASK_STATUS_COMPLETE);


            // END is written only when no handler has thrown.
            Log(LogHelper.LogType.lt_INFO, null, null, "END");
            //return successful every time so workflow continues
            return EnumTaskStatus.cs_TASK_STATUS_COMPLETE;
        }

        /// <summary>
        /// For each document id under //documents, resolves which entity owns the field. A bare or
        /// self. name targets the document itself, reloaded by its own DocTypeCode when that code
        /// is not 2; any other prefix targets the parent data entity. The field on the resolved
        /// entity is set from FIELDVALUE and the entity is saved with the update call that matches
        /// its type.
        /// </summary>
        private void ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogHelper.LogType.lt_INFO, null, null, "BEGIN");

            CDmsEntity objEntity = null;
            LibDmsSvr20.IAttribute objAttr = null;
            CLookup objLookup = null;
            int intDocID = 0;
            int intEntityID = 0;
            string strFieldName = String.Empty;

            // Get document node
            XmlNode nodeDocs = poxmldoc.SelectSingleNode("//documents");

            //Make sure the node exists
            if (nodeDocs == null)
            {
                // With no //documents node, nothing is updated and the END log entry is skipped.
                return;
            }

            // One CLookup is reused for every lookup; each use first overwrites EntityID,
            // EntityType and EntityTypeCode, so no value carries over from the previous document.
            objLookup = new CLookup();
            //Loop through the document nodes to update each document passed
            foreach (XmlNode docnode in nodeDocs.ChildNodes)
            {
                //Get the Entity ID for Document i.e DocumentID
                intDocID = Convert.ToInt32(docnode.Attributes.GetNamedItem("id").InnerText);

                objLookup.EntityID = intDocID;
                objLookup.EntityType = DOC_ENTITY;
                // The sign of the id selects the type code, for example id -5 gives ETC_DRAFT and
                // id 42 gives ETC_DOCUMENT.
                objLookup.EntityTypeCode = (intDocID < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;

                Log(LogHelper.LogType.lt_VERBOSE, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", objLookup.EntityType, objLookup.EntityID, objLookup.EntityTypeCode);
                // When this returns null the document is skipped silently.
                objEntity = poDmsService.GetDocEntityByID(objLookup);

                if (objEntity != null)
                {
                    // Normalised once per document, for example " Self.Amount " becomes
                    // "self.amount"; the later ToLower calls leave it unchanged.
                    strFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogHelper.LogType.lt_VERBOSE, null, null, "FieldName: {0}", strFieldName);
                    // "amount" and "self.amount" take this branch and update the document itself;
                    // "parent.amount" goes to the parent data entity instead.
                    if (strFieldName.ToLower().StartsWith("self.") || (strFieldName.ToLower().IndexOf(".") < 0))
                    {
                        //Check latest version of the document i.e. type 2 
                        //since the workflow will be attached to or kitted with a specific version (latest or prior) of the document
                        objAttr = objEntity.Attributes[ATTR_DOCTYPE];
                        // Compared as a double, so a DocTypeCode of 2 keeps the entity already
                        // loaded and any other value triggers a reload.
                        if (Convert.ToDouble(objAttr.Value) != 2)
                        {
                            objLookup.EntityID = intDocID;
                            objLookup.EntityType = DOC_ENTITY;
                            objAttr = objEntity.Attributes[ATTR_DOCTYPE];
                            // The type code is negated for negative ids, for example id -7 with
                            // DocTypeCode 3 gives EntityTypeCode -3, while id 7 gives 3.
                            objLookup.EntityTypeCode = (intDocID < 0) ? -1 * Convert.ToInt32(objAttr.Value) : Convert.ToInt32(objAttr.Value);
                            objEntity = poDmsService.GetDocEntityByID(objLookup);
                        }
                    }
                    // else if its a compound property, go to parent dataentity and get compound property from it.
                    else
                    {
                        //Get the DataEntity object from the Document object.
                        //Check if attributes has an dataentityID which is not null then only dataentity exists for the document
                        objAttr = objEntity.Attributes[ATTR_DATAENTITY_ID];
                        // A null ParentDataEntityObjectID means the document has no parent data
                        // entity, so objEntity is cleared and this document is left unchanged.
                        if (objAttr.IsNullValue != true)
                        {
                            intEntityID = Convert.ToInt32(objAttr.Value);

                            objLookup.EntityID = intEntityID;
                            objLookup.EntityType = DATA_ENTITY;
                            objAttr = objEntity.Attributes[ATTR_DATAENTITY_TYPE];
                            // The parent's type code comes from the document's
                            // ParentDataEntityTypeCode attribute, so the id and the type are both
                            // taken from the same document.
                            objLookup.EntityTypeCode = Convert.ToInt32(objAttr.Value);
                            objEntity = poDmsService.GetDataEntityByID(objLookup);
                        }
                        else
                            objEntity = null;
                    }

                    //Check if no entity get the Entity if the Entity exist for document. 
                    if (objEntity != null)
                    {
                        // Logs the entity that will actually receive the value, which may be the
                        // reloaded document or its parent data entity.
                        Log(LogHelper.LogType.lt_VERBOSE, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", objEntity.TypeName, objEntity.Id, objEntity.TypeCode);

                        // Removes everything up to the first dot, for example "self.amount" and
                        // "parent.amount" both become "amount", and "a.b.c" becomes "b.c".
                        if (strFieldName.IndexOf('.') >= 0)
                        {
                            strFieldName = strFieldName.Substring(strFieldName.IndexOf('.') + 1);
                        }

                        objAttr = objEntity.Attributes[strFieldName];

                        // When no attribute is found by that name this document is skipped without
                        // an error, which differs from ProcessStack.
                        if (objAttr != null)
                        {
                            if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length > 0)
                            {
                                objAttr.Value = Convert.ToDouble(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                Log(LogHelper.LogType.lt_VERBOSE, null, null, "Field value: {0}", objAttr.Value);
                            }
                            else
                            {
                                objAttr.Value = null;
                                Log(LogHelper.LogType.lt_VERBOSE, null, null, "Field value: null");
                            }

                            // Save Document
                            if (objEntity.TypeName == DOC_ENTITY)
                            {
                                // The TypeName test selects the save call, because the entity is
                                // either the document or the parent data entity loaded through
                                // GetDataEntityByID.
                                poDmsService.UpdateDocEntity(objEntity);
                            }
                            else
                            {
                                poDmsService.UpdateDataEntity(objEntity);
                            }
                            Log(LogHelper.LogType.lt_VERBOSE, null, null, "Entity Field updated in DB");
                        }
                        // Clears both references so the next document starts from a fresh lookup.
                        objAttr = null;
                        objEntity = null;
                    }
                }
            }

            // Reached after every listed document has been handled or skipped.
            Log(LogHelper.LogType.lt_INFO, null, null, "END");
        }

        /// <summary>
        /// For each //recordserieslist child, loads the record series by its id and typecode and
        /// updates the named field on the series itself. Only bare or self. field names have an
        /// effect; a name with any other prefix leaves every series unchanged and raises no error.
        /// </summary>
        private void ProcessRecordSeries(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogHelper.LogType.lt_INFO, null, null, "BEGIN");
            CDmsEntity objEntity = null;
            LibDmsSvr20.IAttribute objAttr = null;
            int intRecSeriesID = 0;
            int intEntityID = 0;
            string strFieldName = String.Empty;

            // Get recordserieslist node
            XmlNode noderecordserieslist = poxmldoc.SelectSingleNode("//recordserieslist");

            //Make sure the node exists
            if (noderecordserieslist == null)
            {
                // With no //recordserieslist node, nothing is updated and END is not logged.
                return;
            }

            // One lookup object is reused, and every field is reassigned on each pass.
            var objLookup = new CLookup();

            //Loop through the recordseries nodes to update each recordseries passed
            foreach (XmlNode nodeRecSeries in noderecordserieslist.ChildNodes)
            {
                //Get the Entity ID and type code for the recordseries
                intRecSeriesID = Convert.ToInt32(nodeRecSeries.Attributes.GetNamedItem("id").InnerText);
                // Despite its name, this variable holds the typecode attribute, which becomes the
                // lookup's EntityTypeCode.
                intEntityID = Convert.ToInt32(nodeRecSeries.Attributes.GetNamedItem("typecode").InnerText);

                objLookup.EntityID = intRecSeriesID;
                objLookup.EntityType = RECORDSERIES_ENTITY;
                objLookup.EntityTypeCode = intEntityID;

                // A null result skips this series without logging.
                objEntity = poDmsService.GetRecordSeriesById(objLookup);

                //Check if recordseries exist
                if (objEntity != null)
                {
                    Log(LogHelper.LogType.lt_VERBOSE, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", objEntity.TypeName, objEntity.Id, objEntity.TypeCode);
                    strFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogHelper.LogType.lt_VERBOSE, null, null, "FieldName: {0}", strFieldName);
                    // Same test as in ProcessDocument, but this method has no branch for other
                    // prefixes.
                    if (strFieldName.ToLower().StartsWith("self.") || (strFieldName.ToLower().IndexOf(".") < 0))
                    {
                        if (strFieldName.IndexOf('.') >= 0)
                        {
                            strFieldName = strFieldName.Substring(strFieldName.IndexOf('.') + 1);
                        }
                        // A missing attribute skips the save for this series without an error.
                        objAttr = objEntity.Attributes[strFieldName];

                        if (objAttr != null)
                        {
                            if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length > 0)
                            {
                                objAttr.Value = Convert.ToDouble(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                Log(LogHelper.LogType.lt_VERBOSE, null, null, "Field value: {0}", objAttr.Value);
                            }
                            else
                            {
                                objAttr.Value = null;
                                Log(LogHelper.LogType.lt_VERBOSE, null, null, "Field value: null");
                            }
                            // Each series is saved on its own, so there is no rollback across the
                            // list.
                            poDmsService.UpdateRecordSeriesEntity(objEntity);
                            Log(LogHelper.LogType.lt_VERBOSE, null, null, "Recordseries Field updated in DB");
                        }
                        // Reset before the next node's lookup.
                        objAttr = null; // release the object
                        objEntity = null; // release the object
                    }
                }
            }
            // Reached only after the whole list has been handled.
            Log(LogHelper.LogType.lt_INFO, null, null, "END");
        }


        /// <summary>
        /// For each passed stack item, a metadata property is set on the stack item itself.
        /// For a compound property, the value is set on the documents whose parent is the stack item.
        /// </summary>
        private void ProcessStack(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            // Records entry into the stack handler.
            Log(LogHelper.LogType.lt_INFO, null, null, "BEGIN");
            CDmsEntity objEntity = null;
            LibDmsSvr20.IAttribute objAttr = null;
            int intStackID = 0;
            int intEntityID = 0;
            string strFieldName = String.Empty;
            CDmsQuery objDmsQuery = null;
            // Holds the child documents found for a stack item in the compound-name case.
            CDmsEntityCollection objEntityCollection = null;
            // Get stack node
            XmlNode nodestack = poxmldoc.SelectSingleNode("//stack");

            //Make sure the node exists
            if (nodestack == null)
            {
                // With no //stack node, nothing is changed and END is not logged.
                return;
            }

            // Reused for the stack lookup and then for each child-document lookup, and overwritten
            // each time before use.
            var objLookup = new CLookup();

            foreach (XmlNode nodeStackItem in nodestack.ChildNodes)
            {
                //Get the Entity ID for DataEntity i.e Stack
                intStackID = Convert.ToInt32(nodeStackItem.Attributes.GetNamedItem("id").InnerText);
                // The stack item's typecode becomes both the lookup type code and the
                // ParentDataEntityTypeCode matched in the child-document query below.
                intEntityID = Convert.ToInt32(nodeStackItem.Attributes.GetNamedItem("typecode").InnerText);

                objLookup.EntityID = intStackID;
                objLookup.EntityType = DATA_ENTITY;
                // Stack items are loaded as data entities through GetDataEntityByID.
                objLookup.EntityTypeCode = intEntityID;

                //Get the detils of the stack i.e. dataentity from geneerated xml and get the DMS entity object.
                objEntity = poDmsService.GetDataEntityByID(objLookup); //Returns me the stack


                //Check if stack exist
                if (objEntity != null)
                {
                    // A null lookup result skips this stack item silently.
                    Log(LogHelper.LogType.lt_VERBOSE, null, null, "EntityType: {0}", objEntity.TypeName);
                    Log(LogHelper.LogType.lt_VERBOSE, null, null, "EntityID: {0}", objEntity.Id);
                    Log(LogHelper.LogType.lt_VERBOSE, null, null, "EntityTypeCode: {0}", objEntity.TypeCode);

                    strFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogHelper.LogType.lt_VERBOSE, null, null, "FieldName: {0}", strFieldName);
                    // A bare or self. name updates the stack item; any other prefix updates each
                    // document whose parent is this stack item instead.
                    if (strFieldName.ToLower().StartsWith("self.") || (strFieldName.ToLower().IndexOf(".") < 0))
                    {
                        if (strFieldName.IndexOf('.') >= 0)
                        {
                            strFieldName = strFieldName.Substring(strFieldName.IndexOf('.') + 1);
                        }
                        objAttr = objEntity.Attributes[strFieldName];

                        // Unlike the document and record-series handlers, a missing field throws
                        // here. The exception leaves Execute after CloseDB, and stack items saved
                        // earlier stay changed.
                        if (objAttr == null)
                        {
                            Log(LogHelper.LogType.lt_ERROR, null, null, "Field with name {0} does not exist.", strFieldName);
                            throw new Exception(String.Format("Field with name {0} does not exist.", strFieldName));
                        }

                        if (objAttr != null)
                        {
                            // A blank value clears the field; non-blank text must parse as a
                            // double.
                            if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length > 0)
                            {
                                objAttr.Value = Convert.ToDouble(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                Log(LogHelper.LogType.lt_VERBOSE, null, null, "Field value: {0}", objAttr.Value);
                            }
                            else
                            {
                                objAttr.Value = null;
                                Log(LogHelper.LogType.lt_VERBOSE, null, null, "Field value: null");
                            }
                            // Saved as a data entity, matching how the item was loaded.
                            poDmsService.UpdateDataEntity(objEntity);
                            Log(LogHelper.LogType.lt_VERBOSE, null, null, "Stack Item field updated in DB");
                        }
                        objAttr = null; // release the object
                        objEntity = null; // release the object
                    }
                    // else if its a compound property, go to parent dataentity and get compound property from it.
                    else
                    {
                        // Only the part after the first dot is kept, for example "doc.amount"
                        // becomes "amount".
                        if (strFieldName.IndexOf('.') >= 0)
                        {
                            strFieldName = strFieldName.Substring(strFieldName.IndexOf('.') + 1);
                        }

                        /*Get the documents whose parent is the stack item*/
                        objDmsQuery = new CDmsQuery();
                        // The query string embeds the stack id and type code as the values for
                        // ParentDataEntityObjectID and ParentDataEntityTypeCode, so it selects the
                        // documents that carry this stack item as their parent. maxrows is -1 in
                        // the query.
                        objDmsQuery.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\"><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"ParentDataEntityObjectID\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + intStackID.ToString() + "</condition><condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + intEntityID.ToString() + "</condition></conditions></conditionexpression></criteria><joins/><orderby/><parameters/></query>";
                        objEntityCollection = poDmsService.GetMultipleDocEntities(objDmsQuery);
                        objDmsQuery = null; // release the object

                        // With no matching documents nothing is written for this stack item.
                        if (objEntityCollection.Count > 0)
                        {
                            foreach (CDmsEntity objdocEntity in objEntityCollection)
                            {
                                objAttr = objdocEntity.Attributes[ATTR_DOCTYPE];
                                objLookup.EntityID = objdocEntity.Id;
                                objLookup.EntityType = DOC_ENTITY;
                                // Each document is reloaded with its own DocTypeCode, negated when
                                // its id is negative, the same rule ProcessDocument uses.
                                objLookup.EntityTypeCode = objLookup.EntityID < 0 ? -1 * Convert.ToInt32(objAttr.Value) : Convert.ToInt32(objAttr.Value);
                                objEntity = poDmsService.GetDocEntityByID(objLookup);

                                objAttr = objEntity.Attributes[strFieldName];

                                // A document without the field throws and stops both loops;
                                // documents and stack items already saved stay changed.
                                if (objAttr == null)
                                {
                                    Log(LogHelper.LogType.lt_ERROR, null, null, "Field with name {0} does not exist.", strFieldName);
                                    throw new Exception(String.Format("Field with name {0} does not exist.", strFieldName));
                                }

                                if (objAttr != null)
                                {
                                    // FIELDVALUE is read and parsed again for each document, so a
                                    // value that cannot be parsed throws on the first document.
                                    if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length > 0)
                                    {
                                        objAttr.Value = Convert.ToDouble(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                        Log(LogHelper.LogType.lt_VERBOSE, null, null, "Field value: {0}", objAttr.Value);
                                    }
                                    else
                                    {
                                        objAttr.Value = null;
                                        Log(LogHelper.LogType.lt_VERBOSE, null, null, "Field value: null");
                                    }
                                    // Each document is saved individually as a document entity.
                                    poDmsService.UpdateDocEntity(objEntity);
                                    Log(LogHelper.LogType.lt_VERBOSE, null, null, "Document field updated in DB");
                                }
                                objAttr = null; // release the object
                                objEntity = null; // release the object
                            }
                        }
                        // Cleared so the next stack item runs a fresh query.
                        objEntityCollection = null; // release the object
                    }
                }
            }
            // Reached only if no field lookup or value conversion threw.
            Log(LogHelper.LogType.lt_INFO, null, null, "END");
        }

        /// <summary>
        /// Passes args through only when it is non-null. A call with no extra arguments gets an
        /// empty params array, not null, so the second branch runs only when a caller passes null
        /// explicitly.
        /// </summary>
        private void Log(LogHelper.LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                // Built with fixed constructor arguments on the first call, then reused for every
                // later message from this instance.
                _logWrapper = new LogHelper.LogWrapper("000000", "WorkflowSDK", "");
            }
            if (args != null)
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            }
            else
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
            }
        }
    }
}
