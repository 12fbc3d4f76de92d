/*
 * Reads a yes/no field from a DMS object passed as the process's first parameter and writes it,
 * converted to Boolean, into the task's VALUE parameter. Execute parses that parameter's XML and
 * opens the database named by its dbid. It then dispatches on entitytype to ProcessDocument,
 * ProcessStack or ProcessRecordSeries, and closes the database in a finally block. Each handler
 * walks the child nodes of its XML list, fetches the entity through CDmsService, resolves the
 * FIELDNAME property against that entity or a related one, and stores the value, so with several
 * nodes the last value written remains. Every run that completes logs an audit entry when a
 * process context exists and returns TaskOutputRejected. All methods log through one lazily
 * created LogWrapper.
 */
using System;
using wkflib;
using System.Xml;
using LibDmsSvr20;

namespace Activities
{
    /// <summary>
    /// Besides the constants, the only state is the logging wrapper, so each Execute call starts
    /// from fresh locals.
    /// </summary>
    public class GetYesNoFieldValue : IActivityRuntime
    {
        /// <summary>
        /// Entity type names set on CLookup.EntityType before each service lookup.
        /// </summary>
        private const string RETENTIONLABEL_ENTITY = "RetentionLabel";
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";
        /// <summary>
        /// Attribute keys used with CDmsEntity.Attributes; ATTR_DOCTYPE, ATTR_DATAENTITY_TYPE,
        /// ATTR_DATAENTITY_ID and ATTR_RETENTIONLABEL are the ones read below.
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
        /// Key on a record series that holds the id of its retention label, read in the parent.
        /// branch of ProcessRecordSeries.
        /// </summary>
        private const string ATTR_RETENTIONLABEL = "Retention Label";
        /// <summary>
        /// Created on the first Log call and reused for every later log call on this instance.
        /// </summary>
        LogHelper.LogWrapper _logWrapper;

        /// <summary>
        /// Empty: the activity needs no setup before Execute runs.
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
        }

        /// <summary>
        /// Reports the composite task as evaluated without inspecting the context; the work of this
        /// activity happens in Execute.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.CompositeTaskEvaluated;
        }

        /// <summary>
        /// A handler runs only when DmsService exists, the first parameter is a non-null dms.object
        /// and its dbid is not -1. In every other case control goes straight to the audit entry and
        /// the rejected status.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogHelper.LogType.Trace, null, null, "BEGIN");
            CDmsService ldmsSvr = null;
            IProcessInstanceContext iPIC = null;
            IParameterValue parameterValue = null;
            XmlDocument xmldoc = null;

            // These defaults stand until the dmsobject XML is parsed; only dmsDbid and
            // dmsEntityType steer what happens next.
            string dmsEntityType = string.Empty;
            int dmsDbid = 0;
            string dmsDbPath = string.Empty;
            int dmsDbType = 0;
            CCredentials oCredentials = null;

            //if DmsService exists
            IService dmsService = vRuntime.GetService("DmsService");
            // Without the service nothing is read, iPIC stays null, and the audit entry further
            // down is skipped.
            if (dmsService != null)
            {
                //Log start process and user name with details
                iPIC = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                // The context is fetched by the task's process id and is reused later for the
                // audit entry.
                Log(LogHelper.LogType.Inform, null, null, "Process Name {0} started on {1} by {2}", iPIC.ProcessName, iPIC.StartedOn, iPIC.InitiatorName);

                //Retrieve parameter values and casts to a XML format
                if (iPIC.Parameters.Count > 0)
                {
                    // Only the first parameter is considered; any further parameters are ignored.
                    parameterValue = iPIC.Parameters.Item(0);
                    // The lookup type is compared case-insensitively through ToLower, and a null
                    // value skips the read, so LoadXml never receives it.
                    if (parameterValue.LookupType.ToLower() == "dms.object" && !parameterValue.IsNull)
                    {
                        //get DmsService
                        ldmsSvr = (CDmsService)dmsService;
                        //Get info from object in XML Document
                        xmldoc = new XmlDocument();
                        // The value must be XML containing a dmsobject element with entitytype,
                        // dbid, dbpath and dbtype attributes; a missing element or attribute makes
                        // the following lines throw.
                        xmldoc.LoadXml(Convert.ToString(parameterValue.Value));
                        XmlNode dmsNode = xmldoc.SelectSingleNode("//dmsobject");
                        dmsEntityType = dmsNode.Attributes.GetNamedItem("entitytype").InnerText;
                        // Convert.ToInt32 throws a FormatException on non-numeric text, for
                        // example dbid="abc".
                        dmsDbid = Convert.ToInt32(dmsNode.Attributes.GetNamedItem("dbid").InnerText);
                        dmsDbPath = dmsNode.Attributes.GetNamedItem("dbpath").InnerText;
                        dmsDbType = Convert.ToInt32(dmsNode.Attributes.GetNamedItem("dbtype").InnerText);

                        //if dbid exists which means not from LocalStorage then continue open dms and seek for object properties
                        if (dmsDbid != -1)
                        {
                            //open dms service and read the object value from DMS
                            oCredentials = new CCredentials();
                            // OpenDB is called before the try block, so CloseDB in the finally
                            // runs only after the open has returned.
                            ldmsSvr.OpenDB(dmsDbid, oCredentials);
                            oCredentials = null;
                            try
                            {
                            // The third argument makes the comparison case-insensitive; any entity
                            // type other than these three opens and closes the database without
                            // writing VALUE.
                            if (string.Compare(dmsEntityType, "document", true) == 0)
                            {
                                ProcessDocument(xmldoc, ldmsSvr, vTaskContext);
                            }
                            else if (string.Compare(dmsEntityType, "stackitem", true) == 0)
                            {
                                ProcessStack(xmldoc, ldmsSvr, vTaskContext);
                            }
                            else if (string.Compare(dmsEntityType, "recordseries", true) == 0)
                            {
                                ProcessRecordSeries(xmldoc, ldmsSvr, vTaskContext);
                            }

                            }
                            finally
                            {
                            //close dms db connection
                            ldmsSvr.CloseDB();
                            }
                        }
                    }
                    parameterValue = null;
                }
            }

            // iPIC is null only when DmsService was missing, so the audit entry is written for
            // every run that obtained a process context.
            if (iPIC != null)
            {
                // VALUE holds whatever a handler stored, or its earlier content when no handler
                // wrote it.
                Log(LogHelper.LogType.Audit, null, null, String.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Field Name={5}|Field Value={6}", iPIC.ProcessName, iPIC.ProcessID, "GetYesNoFieldValue", vTaskContext.Properties.Item("NAME").Value, vTaskContext.ResourceName, vTaskContext.Properties.Item("FIELDNAME").Value, vTaskContext.ParameterValues.Item("VALUE").Value));
            }
            // The status is the same whether or not a value was found; the field's value is
            // carried in VALUE, not in the status.
            Log(LogHelper.LogType.Inform, null, null, "Result: {0}", EnumTaskStatus.TaskOutputRejected);
            Log(LogHelper.LogType.Trace, null, null, "END");
            return EnumTaskStatus.TaskOutputRejected;
        }

        /// <summary>
        /// Reads the field from each document listed under the documents element. A name without a
        /// dot or with a self. prefix is read from the document. Any other prefix, such as
        /// parent.approved, is read from the data entity given by the document's
        /// ParentDataEntityObjectID and ParentDataEntityTypeCode.
        /// </summary>
        private void ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogHelper.LogType.Trace, null, null, "BEGIN");
            CDmsEntity dmsDocEntity = null;
            IAttribute dmsAttribute = null;
            int docId = 0;
            int parentDataEntityId = 0;
            string fieldValue = string.Empty;
            // Without the list there is nothing to read, and VALUE is left untouched.
            XmlNode xmldocNode = poxmldoc.SelectSingleNode("//documents");
            if (xmldocNode == null)
            {
                return;
            }
            // One CLookup is reused for every node and lookup, so each use sets all three of its
            // fields again.
            CLookup lookUp = new CLookup();
            // Each iteration overwrites VALUE, so with several documents the last one read decides
            // the result.
            foreach (XmlNode node in xmldocNode.ChildNodes)
            {
                // Each child node needs an integer id attribute.
                docId = Convert.ToInt32(node.Attributes.GetNamedItem("id").InnerText);
                //Retrieve Document info
                lookUp.EntityID = docId;
                lookUp.EntityType = DOC_ENTITY;
                // A negative id is looked up as a draft and a non-negative id as a document, using
                // the modAppConstatns codes.
                lookUp.EntityTypeCode = (docId < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;
                dmsDocEntity = poDmsService.GetDocEntityByID(lookUp);
                if (dmsDocEntity != null)
                {
                    // The name is lowercased and trimmed, so ' Self.Approved ' becomes
                    // 'self.approved' and the key later passed to Attributes is lowercase.
                    fieldValue = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogHelper.LogType.Inform, null, null, "Get value of field: {0}", fieldValue);
                    // 'approved' and 'self.approved' take this branch; 'parent.approved' takes the
                    // else branch.
                    if (fieldValue.ToLower().StartsWith("self.") || fieldValue.ToLower().IndexOf(".") < 0)
                    {
                        dmsAttribute = dmsDocEntity.Attributes[ATTR_DOCTYPE];
                        // A DocTypeCode of 2 keeps the entity from the first lookup. Any other
                        // code refetches with that code, negated for drafts; for example, id -5
                        // with DocTypeCode 7 refetches with EntityTypeCode -7.
                        if (Convert.ToDouble(dmsAttribute.Value) != 2)
                        {
                            //Retrieve document info again with doc type code
                            lookUp.EntityID = docId;
                            lookUp.EntityType = DOC_ENTITY;
                            dmsAttribute = dmsDocEntity.Attributes[ATTR_DOCTYPE];
                            lookUp.EntityTypeCode = (docId < 0) ? -1 * Convert.ToInt32(dmsAttribute.Value) : Convert.ToInt32(dmsAttribute.Value);
                            dmsDocEntity = poDmsService.GetDocEntityByID(lookUp);
                        }
                    }
                    else
                    {
                        dmsAttribute = dmsDocEntity.Attributes[ATTR_DATAENTITY_ID];
                        // A null parent id leaves dmsDocEntity as the document itself, so the
                        // field is then read from the document.
                        if (!dmsAttribute.IsNullValue)
                        {
                            parentDataEntityId = Convert.ToInt32(dmsAttribute.Value);
                            //Retrieve data entity 
                            lookUp.EntityID = parentDataEntityId;
                            lookUp.EntityType = DATA_ENTITY;
                            dmsAttribute = dmsDocEntity.Attributes[ATTR_DATAENTITY_TYPE];
                            lookUp.EntityTypeCode = Convert.ToInt32(dmsAttribute.Value);
                            // The call may return null, which skips the read for this node without
                            // an error.
                            dmsDocEntity = poDmsService.GetDataEntityByID(lookUp);
                        }
                    }

                    if (dmsDocEntity != null)
                    {
                        // Only the text up to the first dot is removed: 'parent.a.b' becomes
                        // 'a.b'.
                        if (fieldValue.IndexOf('.') >= 0)
                        {
                            fieldValue = fieldValue.Substring(fieldValue.IndexOf('.') + 1);
                        }
                        //Get objects properties
                        Log(LogHelper.LogType.Inform, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", dmsDocEntity.TypeName, dmsDocEntity.Id, dmsDocEntity.TypeCode);
                        dmsAttribute = dmsDocEntity.Attributes[fieldValue];
                        if (dmsAttribute == null)
                        {
                            Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", fieldValue);
                            // A missing field aborts the whole activity; the finally block in
                            // Execute still closes the database.
                            throw new Exception(String.Format("Field with name {0} does not exist.", fieldValue));
                        }
                        if (!dmsAttribute.IsNullValue)
                        {
                            // Convert.ToBoolean accepts a bool, a number (non-zero means true) or
                            // the text true/false in any case; other strings throw a
                            // FormatException.
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToBoolean(dmsAttribute.Value);
                            Log(LogHelper.LogType.Inform, null, null, "Field value: {0}", dmsAttribute.Value);
                        } else
                        {
                            // A null attribute stores null, so VALUE can end up holding true,
                            // false or null.
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            Log(LogHelper.LogType.Inform, null, null, "Field value: null");
                        }
                        dmsAttribute = null;
                        dmsDocEntity = null;
                    }
                }
            }

            Log(LogHelper.LogType.Trace, null, null, "END");
        }

        /// <summary>
        /// Follows the same pattern for record series listed under recordserieslist, without
        /// logging. Each node supplies an id and a typecode. Plain and self. names are read from
        /// the series and parent. names from the retention label the series points to. Any other
        /// prefix writes nothing.
        /// </summary>
        private void ProcessRecordSeries(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            CDmsEntity dmsDocEntity = null;
            IAttribute dmsAttribute = null;
            int docId = 0;
            int parentDataEntityId = 0;
            string fieldValue = string.Empty;
            XmlNode xmldocNode = poxmldoc.SelectSingleNode("//recordserieslist");
            if (xmldocNode == null)
            {
                return;
            }
            CLookup lookUp = new CLookup();
            foreach (XmlNode node in xmldocNode.ChildNodes)
            {
                docId = Convert.ToInt32(node.Attributes.GetNamedItem("id").InnerText);
                // Holds the node's typecode, which becomes the lookup's EntityTypeCode.
                parentDataEntityId = Convert.ToInt32(node.Attributes.GetNamedItem("typecode").InnerText);
                //Retrieve record series info
                lookUp.EntityID = docId;
                lookUp.EntityType = RECORDSERIES_ENTITY;
                lookUp.EntityTypeCode = parentDataEntityId;
                dmsDocEntity = poDmsService.GetRecordSeriesById(lookUp);
                if (dmsDocEntity != null)
                {
                    fieldValue = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    // This test works on the already lowercased name, e.g. 'self.closed' or
                    // 'closed'.
                    if (fieldValue.ToLower().StartsWith("self.") || fieldValue.ToLower().IndexOf(".") < 0)
                    {
                        if (fieldValue.IndexOf('.') >= 0)
                        {
                            fieldValue = fieldValue.Substring(fieldValue.IndexOf('.') + 1);
                        }
                        //Get objects properties
                        dmsAttribute = dmsDocEntity.Attributes[fieldValue];
                        if (dmsAttribute == null)
                        {
                            throw new Exception(String.Format("Field with name {0} does not exist.", fieldValue));
                        }
                        if (!dmsAttribute.IsNullValue)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToBoolean(dmsAttribute.Value);
                        }
                        else
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                        }
                        dmsAttribute = null;
                        dmsDocEntity = null;
                    }
                    else if (fieldValue.ToLower().StartsWith("parent."))
                    {
                        if (fieldValue.IndexOf('.') >= 0)
                        {
                            fieldValue = fieldValue.Substring(fieldValue.IndexOf('.') + 1);
                        }
                        //Get recorsdserieslabel id
                        dmsAttribute = dmsDocEntity.Attributes[ATTR_RETENTIONLABEL];
                        // A series with no label attribute, or a null one, stores null and moves
                        // to the next node instead of throwing.
                        if (dmsAttribute == null || dmsAttribute.IsNullValue)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            continue;
                        }
                        
                        // Get retention label entity with id(RecordSeriesLabel)
                        lookUp.EntityID = Convert.ToInt32(dmsAttribute.Value);
                        lookUp.EntityType = RETENTIONLABEL_ENTITY;
                        // Retention labels are always fetched with the fixed type code 57.
                        lookUp.EntityTypeCode = 57;
                        dmsDocEntity = poDmsService.GetRetentionLabelById(lookUp);
                        // A label that the service cannot find also yields null rather than an
                        // error.
                        if (dmsDocEntity == null)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            continue;
                        }
                        //Get objects properties
                        dmsAttribute = dmsDocEntity.Attributes[fieldValue];
                        if (dmsAttribute == null)
                        {
                            // The name after parent. must exist on the label; otherwise the whole
                            // activity fails.
                            throw new Exception(String.Format("Field with name {0} does not exist.", fieldValue));
                        }
                        if (!dmsAttribute.IsNullValue)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToBoolean(dmsAttribute.Value);
                        }
                        else
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                        }
                        dmsAttribute = null;
                        dmsDocEntity = null;
                    }
                }
            }
        }

        /// <summary>
        /// For each stack node, with an id and a typecode, fetches the stack's data entity. Plain
        /// or self. names are read from the stack itself. Any other prefix queries every document
        /// whose parent id and type code match the stack and reads the field from each, so the last
        /// document read decides VALUE.
        /// </summary>
        private void ProcessStack(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogHelper.LogType.Trace, null, null, "BEGIN");
            CDmsEntity dmsDocEntity = null;
            IAttribute dmsAttribute = null;
            int stackId = 0;
            int stackTypeCode = 0;
            string fieldValue = string.Empty;
            CDmsQuery dmsQuery = null;
            CDmsEntityCollection dmsDocEntityCollection = null;
            // Without a stack element nothing is read, and VALUE is left untouched.
            XmlNode xmldocNode = poxmldoc.SelectSingleNode("//stack");
            if (xmldocNode == null)
            {
                return;
            }
            CLookup lookUp = new CLookup();
            foreach (XmlNode node in xmldocNode.ChildNodes)
            {
                stackId = Convert.ToInt32(node.Attributes.GetNamedItem("id").InnerText);
                stackTypeCode = Convert.ToInt32(node.Attributes.GetNamedItem("typecode").InnerText);

                lookUp.EntityID = stackId;
                lookUp.EntityType = DATA_ENTITY;
                lookUp.EntityTypeCode = stackTypeCode;
                // A stack that cannot be fetched is skipped, and VALUE keeps its earlier content.
                dmsDocEntity = poDmsService.GetDataEntityByID(lookUp);
                if (dmsDocEntity != null)
                {
                    Log(LogHelper.LogType.Inform, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", dmsDocEntity.TypeName, dmsDocEntity.Id, dmsDocEntity.TypeCode);

                    // The name is normalised the same way as in ProcessDocument, so attribute keys
                    // are lowercase.
                    fieldValue = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogHelper.LogType.Inform, null, null, "FieldName: {0}", fieldValue);
                    if (fieldValue.ToLower().StartsWith("self.") || fieldValue.ToLower().IndexOf(".") < 0)
                    {
                        if (fieldValue.IndexOf('.') >= 0)
                        {
                            fieldValue = fieldValue.Substring(fieldValue.IndexOf('.') + 1);
                        }

                        //Get objects properties
                        dmsAttribute = dmsDocEntity.Attributes[fieldValue];
                        if (dmsAttribute == null)
                        {
                            Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", fieldValue);
                            throw new Exception(String.Format("Field with name {0} does not exist.", fieldValue));
                        }
                        if (!dmsAttribute.IsNullValue)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToBoolean(dmsAttribute.Value);
                            Log(LogHelper.LogType.Inform, null, null, "Field value: {0}", dmsAttribute.Value);
                        }
                        else
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            Log(LogHelper.LogType.Inform, null, null, "Field value: null");
                        }
                        dmsAttribute = null;
                        dmsDocEntity = null;
                    }
                    else //Get values from documents
                    {
                        if (fieldValue.IndexOf('.') >= 0)
                        {
                            fieldValue = fieldValue.Substring(fieldValue.IndexOf('.') + 1);
                        }
                        dmsQuery = new CDmsQuery();
                        // Only the texts of the two conditions vary per stack, filled with the
                        // stack's id and type code; the rest of the query text is fixed.
                        dmsQuery.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\"><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"ParentDataEntityObjectID\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + stackId.ToString() + "</condition><condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + stackTypeCode.ToString() + "</condition></conditions></conditionexpression></criteria><joins/><orderby/><parameters/></query>";
                        dmsDocEntityCollection = poDmsService.GetMultipleDocEntities(dmsQuery);
                        dmsQuery = null;
                        // A stack without documents leaves VALUE unchanged for this node.
                        if (dmsDocEntityCollection.Count > 0)
                        {
                            foreach (CDmsEntity dmsEntity in dmsDocEntityCollection)
                            {
                                //get doc type code
                                dmsAttribute = dmsEntity.Attributes[ATTR_DOCTYPE];
                                lookUp.EntityID = dmsEntity.Id;
                                lookUp.EntityType = DOC_ENTITY;
                                // Each document is refetched with its own DocTypeCode, negated
                                // when its id is negative, as in ProcessDocument.
                                lookUp.EntityTypeCode = (lookUp.EntityID < 0) ? -1 * Convert.ToInt32(dmsAttribute.Value) : Convert.ToInt32(dmsAttribute.Value);
                                dmsDocEntity = poDmsService.GetDocEntityByID(lookUp);
                                if (dmsDocEntity == null)
                                {
                                    // A document that cannot be refetched is skipped rather than
                                    // failing the run.
                                    continue;
                                }
                                Log(LogHelper.LogType.Inform, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", dmsDocEntity.TypeName, dmsDocEntity.Id, dmsDocEntity.TypeCode);

                                //Get objects properties
                                dmsAttribute = dmsDocEntity.Attributes[fieldValue];
                                if (dmsAttribute == null)
                                {
                                    Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", fieldValue);
                                    // A field missing on any one document aborts the whole run,
                                    // even after earlier documents in the stack were read.
                                    throw new Exception(String.Format("Field with name {0} does not exist.", fieldValue));
                                }
                                if (!dmsAttribute.IsNullValue)
                                {
                                    poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToBoolean(dmsAttribute.Value);
                                    Log(LogHelper.LogType.Inform, null, null, "Field value: {0}", dmsAttribute.Value);
                                }
                                else
                                {
                                    poTaskContext.ParameterValues.Item("VALUE").Value = null;
                                    Log(LogHelper.LogType.Inform, null, null, "Field value: null");
                                }
                                dmsAttribute = null;
                                dmsDocEntity = null;
                            }
                        }
                        dmsDocEntityCollection = null;
                    }
                }
            }

            Log(LogHelper.LogType.Trace, null, null, "END");
        }

        /// <summary>
        /// Forwards to the shared LogWrapper, creating it with fixed arguments on the first call.
        /// When a call passes no format arguments, args is an empty array rather than null, so the
        /// first branch runs; the second branch runs only for an explicit null array.
        /// </summary>
        private void Log(LogHelper.LogType pLogType, System.Collections.Generic.IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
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
