/*
 * Sets a yes/no field on DMS entities named in a workflow process's first parameter. Execute reads
 * the XML held in that parameter and opens the database it names. It then passes control to the
 * document, stack or record series handler, and closes the database in a finally block. Each
 * handler walks the child elements of its list node and fetches each entity. It resolves the
 * target field from the task's FIELDNAME property, writes FIELDVALUE as a boolean (or null when
 * blank) and saves the entity. All methods log through one LogWrapper that Log creates on first
 * use.
 */
using System;
using System.Xml;
using LibDmsSvr20;
using wkflib;
using System.Collections.Generic;
using System.Diagnostics;
using LogHelper;

namespace Activities
{
    /// <summary>
    /// Workflow activity runtime. Initialize and EvaluateCompositeTask do no work, and every field
    /// change happens inside Execute and the three Process methods it calls.
    /// </summary>
    public class ChangeYesNoFieldValue : IActivityRuntime
    {
        #region Private Constants
        private const string RETENTIONLABEL_ENTITY = "RetentionLabel";
        /// <summary>
        /// Entity type name put into the lookup when fetching record series by id.
        /// </summary>
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        /// <summary>
        /// Entity type name used to fetch data entities, both stack items and the parent entities
        /// of documents.
        /// </summary>
        private const string DATA_ENTITY = "DataEntity";
        /// <summary>
        /// Entity type name used for document lookups. ProcessDocument also compares it with the
        /// fetched entity's TypeName to choose between UpdateDocEntity and UpdateDataEntity.
        /// </summary>
        private const string DOC_ENTITY = "Document";

        // Attributes
        private const string ATTR_DOCID = "OID";
        private const string ATTR_DOCNAME = "DocumentTitle";
        /// <summary>
        /// Document attribute holding the type code of the document's parent data entity. It is
        /// read together with ATTR_DATAENTITY_ID when FIELDNAME points past the document itself.
        /// </summary>
        private const string ATTR_DATAENTITY_TYPE = "ParentDataEntityTypeCode";
        /// <summary>
        /// Document attribute holding the parent data entity's id. A null value means there is no
        /// parent, so the document is skipped.
        /// </summary>
        private const string ATTR_DATAENTITY_ID = "ParentDataEntityObjectID";
        private const string ATTR_FILENAME = "FileName";
        private const string ATTR_STOREID = "FileStoreID";
        private const string ATTR_DOCSTATE = "DocState";
        private const string ATTR_DOCVER = "Version";
        /// <summary>
        /// Document type code attribute. When it differs from the electronic code, the document is
        /// fetched again using this code so the entity carries its type-specific fields.
        /// </summary>
        private const string ATTR_DOCTYPE = "DocTypeCode";
        #endregion

        #region Private Variables

        /// <summary>
        /// Created lazily by Log on its first call and reused for every later message from this
        /// instance.
        /// </summary>
        private LogWrapper _logWrapper;

        #endregion

        #region IActivityRuntime Members

        /// <summary>
        /// Nothing is prepared here. Execute gets everything it needs from its own arguments.
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
        }

        /// <summary>
        /// Returns done at once without inspecting the context or the output.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.COMPSTATUS_DONE;
        }

        /// <summary>
        /// Does work only when a "DmsService" service exists and the process's first parameter is a
        /// non-null "dms.object" lookup. In every other case nothing is changed, but the audit line
        /// is still written and done is returned. Exceptions from the handlers are not caught here.
        /// They propagate after the database is closed.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogHelper.LogType.Debug, null, null, "BEGIN");

            CDmsService dmsService = null;
            IProcessInstanceContext proccessInstanceContext = null;
            IParameterValue proccessInstanceParam = null;
            XmlDocument _xmldoc = null;
            int dbId = 0;
            string dbPath = string.Empty;
            string entityType = string.Empty;
            int dbType = 0;

            CCredentials credentials = null;

            // A null service means no DMS is available, and the whole update block is skipped.
            IService service = vRuntime.GetService("DmsService");

            // Open Connection
            if (service != null)
            {
                // The process context is also used by the final audit log, which is why that log
                // reads it with null-conditional access.
                proccessInstanceContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                Log(LogHelper.LogType.Info, null, null, "Process Name {0} started on {1} by {2}",
                    new object[] { proccessInstanceContext.ProcessName, proccessInstanceContext.StartedOn, proccessInstanceContext.InitiatorName });

                // Only the parameter at index 0 is consulted, even when a process has several.
                if (proccessInstanceContext.Parameters.Count > 0)
                {
                    proccessInstanceParam = proccessInstanceContext.Parameters.Item(0);

                    // The lookup type is compared after lowercasing, so "DMS.Object" also
                    // qualifies.
                    if (proccessInstanceParam.LookupType.ToLower() == "dms.object" && proccessInstanceParam.IsNull == false)
                    {
                        dmsService = (CDmsService)service;

                        _xmldoc = new XmlDocument();
                        // The parameter value must be well-formed XML. LoadXml throws an
                        // XmlException otherwise, before any database is opened.
                        _xmldoc.LoadXml(Convert.ToString(proccessInstanceParam.Value));

                        // Takes the first dmsobject element anywhere in the document. A missing
                        // element or attribute raises a NullReferenceException on the lines below.
                        XmlNode xmlNode = _xmldoc.SelectSingleNode("//dmsobject");

                        entityType = xmlNode.Attributes.GetNamedItem("entitytype").InnerText;
                        // Convert.ToInt32 throws a FormatException if dbid is not an integer
                        // string.
                        dbId = Convert.ToInt32(xmlNode.Attributes.GetNamedItem("dbid").InnerText);
                        dbPath = xmlNode.Attributes.GetNamedItem("dbpath").InnerText;
                        dbType = Convert.ToInt32(xmlNode.Attributes.GetNamedItem("dbtype").InnerText);

                        // A dbid of -1 means no database is opened and no entity is touched.
                        if (dbId != -1)
                        {
                            credentials = new CCredentials();

                            // OpenDB is called before the try block. If it throws, CloseDB is not
                            // reached, but once it succeeds the finally block closes the
                            // connection even when a handler throws.
                            dmsService.OpenDB(dbId, credentials);
                            try
                            {
                            // The credentials object is only needed for OpenDB, so the reference
                            // is released once the connection is open.
                            credentials = null;

                            Log(LogHelper.LogType.Info, null, null, "EntityType: {0}", new object[] { entityType });

                            // Matching is case-insensitive. Any entity type other than document,
                            // stackitem or recordseries opens and closes the database without
                            // changing anything.
                            if (string.Compare(entityType, "document", true) == 0)
                            {
                                ProcessDocument(_xmldoc, dmsService, vTaskContext);
                            }
                            else if (string.Compare(entityType, "stackitem", true) == 0)
                            {
                                ProcessStack(_xmldoc, dmsService, vTaskContext);
                            }
                            else if (string.Compare(entityType, "recordseries", true) == 0)
                            {
                                ProcessRecordSeries(_xmldoc, dmsService, vTaskContext);
                            }

                            }
                            finally
                            {
                                // Close Connection
                                dmsService.CloseDB();
                            }
                        }
                    }

                    // Released once the parameter has been handled.
                    proccessInstanceParam = null;
                }
            }

            // Audit line logged under the WKFAction type with pipe-separated key=value pairs. It
            // reads the NAME, FIELDNAME and FIELDVALUE task properties directly and is written
            // whether or not any entity was updated.
            Log(LogHelper.LogType.WKFAction, null, null,
                string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Field Name={5}|Field Value={6}",
                    proccessInstanceContext?.ProcessName, proccessInstanceContext?.ProcessID, "ChangeYesNoFieldValue",
                    vTaskContext.Properties.Item("NAME").Value, vTaskContext.ResourceName, vTaskContext.Properties.Item("FIELDNAME").Value,
                    vTaskContext.Properties.Item("FIELDVALUE").Value));

            // Process Result
            Log(LogHelper.LogType.Info, null, null, "Result: {0}", new object[] { EnumTaskStatus.TASKSTATUS_DONE });

            Log(LogHelper.LogType.Debug, null, null, "END");

            // Done is returned whenever no exception escapes, including when nothing qualified for
            // update.
            return EnumTaskStatus.TASKSTATUS_DONE;
        }
        #endregion

        /// <summary>
        /// Expects a documents element whose children each carry an integer id attribute. For each
        /// document found, FIELDNAME decides the target. "self.x" or a name without a dot targets
        /// the document itself. Any other dotted name, for example "parent.x", targets the
        /// document's parent data entity. Each entity is saved on its own, so a later failure
        /// leaves earlier updates in place.
        /// </summary>
        private void ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogHelper.LogType.Debug, null, null, "BEGIN");

            CDmsEntity docEntity = null;
            IAttribute docEntityAttribute = null;
            int entityId = 0;
            int dataEntityId = 0;
            string fieldName = string.Empty;

            // Get All Documents
            XmlNode documentsNodeList = poxmldoc.SelectSingleNode("//documents");

            // Without a documents element the method returns quietly, and Execute still reports
            // done.
            if (documentsNodeList == null)
            {
                return;
            }

            // One lookup object is reused and overwritten for every node and every refetch in the
            // loop.
            CLookup lookup = new CLookup();

            foreach (XmlNode documentNode in documentsNodeList.ChildNodes)
            {
                // Every child node must have an id attribute. A text or comment child has no
                // attributes and would fail here.
                entityId = Convert.ToInt32(documentNode.Attributes.GetNamedItem("id").InnerText);

                // Get Document Entity
                lookup.EntityID = entityId;
                lookup.EntityType = DOC_ENTITY;
                // The sign of the id picks the base type. For example, id -42 looks up a physical
                // document and id 42 an electronic one.
                lookup.EntityTypeCode = entityId < 0 ? (int)EnumEntityType.ETYPE_PHYSICAL : (int)EnumEntityType.ETYPE_ELECTRONIC;
                docEntity = poDmsService.GetDocEntityByID(lookup);

                if (docEntity != null)
                {
                    // FIELDNAME is lowercased and trimmed, so attribute lookups below use the
                    // lowercase name. The value is the same for every document but is re-read on
                    // each pass.
                    fieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

                    Log(LogHelper.LogType.Info, null, null, "FieldName: {0}", new object[] { fieldName });

                    // get doc entity
                    if (fieldName.ToLower().StartsWith("self.") || fieldName.ToLower().IndexOf(".") < 0)
                    {
                        // Self field case. A document whose DocTypeCode is not the electronic code
                        // is fetched again with that code, negated for negative ids. For example,
                        // id -42 with DocTypeCode 7 is refetched with type code -7.
                        docEntityAttribute = docEntity.Attributes[ATTR_DOCTYPE];

                        if (Convert.ToDouble(docEntityAttribute.Value) != (int)EnumEntityType.ETYPE_ELECTRONIC)
                        {
                            lookup.EntityID = entityId;
                            lookup.EntityType = DOC_ENTITY;
                            docEntityAttribute = docEntity.Attributes[ATTR_DOCTYPE];
                            lookup.EntityTypeCode = entityId < 0 ? -1 * Convert.ToInt32(docEntityAttribute.Value) : Convert.ToInt32(docEntityAttribute.Value);
                            docEntity = poDmsService.GetDocEntityByID(lookup);
                        }
                    }
                    else
                    {
                        // get data entity
                        docEntityAttribute = docEntity.Attributes[ATTR_DATAENTITY_ID];

                        // A document without a parent id leaves docEntity null, so it is skipped
                        // without error.
                        if (!docEntityAttribute.IsNullValue)
                        {
                            dataEntityId = Convert.ToInt32(docEntityAttribute.Value);

                            lookup.EntityID = dataEntityId;
                            lookup.EntityType = DATA_ENTITY;
                            // The parent is fetched as a data entity using the type code stored on
                            // the document. From here on docEntity refers to the parent, not the
                            // document.
                            docEntityAttribute = docEntity.Attributes[ATTR_DATAENTITY_TYPE];
                            lookup.EntityTypeCode = Convert.ToInt32(docEntityAttribute.Value);
                            docEntity = poDmsService.GetDataEntityByID(lookup);
                        }
                        else
                            docEntity = null;
                    }

                    // A null result from any of the fetches above skips this node silently.
                    if (docEntity != null)
                    {
                        Log(LogHelper.LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", new object[] { docEntity.TypeName, docEntity.Id, docEntity.TypeCode });

                        // Drops everything up to the first dot. "self.approved" becomes
                        // "approved", "parent.flag" becomes "flag", and "a.b.c" becomes "b.c".
                        if (fieldName.IndexOf('.') >= 0)
                        {
                            // Get all text after the first period(.)
                            fieldName = fieldName.Substring(fieldName.IndexOf('.') + 1);
                        }

                        // An unknown field name throws and aborts the loop. Documents already
                        // processed stay updated, and Execute's finally still closes the database.
                        docEntityAttribute = docEntity.Attributes[fieldName];

                        if (docEntityAttribute == null)
                        {
                            Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", new object[] { fieldName });
                            throw new Exception(string.Format("Field with name {0} does not exist.", fieldName));
                        }

                        // A blank or null FIELDVALUE clears the field to null. Otherwise
                        // Convert.ToBoolean parses it, which accepts "true" or "false" in any case
                        // and throws a FormatException for values such as "yes" or "1".
                        if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length != 0)
                        {
                            docEntityAttribute.Value = Convert.ToBoolean(poTaskContext.Properties.Item("FIELDVALUE").Value);
                            Log(LogHelper.LogType.Info, null, null, "Field value: {0}", new object[] { docEntityAttribute.Value });
                        }
                        else
                        {
                            docEntityAttribute.Value = null;
                            Log(LogHelper.LogType.Info, null, null, "Field value: null");
                        }

                        // Update DB
                        // Data or Document Entity
                        if (docEntity.TypeName == DOC_ENTITY)
                        {
                            // An entity whose TypeName is "Document" is saved as a document. A
                            // parent data entity goes through UpdateDataEntity.
                            poDmsService.UpdateDocEntity(docEntity);
                        }
                        else
                        {
                            poDmsService.UpdateDataEntity(docEntity);
                        }

                        Log(LogHelper.LogType.Info, null, null, "Entity Field updated in DB");

                        // Cleared so nothing from this iteration carries into the next node.
                        docEntityAttribute = null;
                        docEntity = null;
                    }
                }
            }

            Log(LogHelper.LogType.Debug, null, null, "END");
        }

        /// <summary>
        /// Expects a recordserieslist element whose children carry id and typecode attributes. The
        /// typecode is used as given, unlike documents where the id's sign shapes the code. Only
        /// "self." or undotted field names are applied. Any other dotted name leaves the record
        /// series unchanged without error.
        /// </summary>
        private void ProcessRecordSeries(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogHelper.LogType.Debug, null, null, "BEGIN");

            CDmsEntity recordSeriesEntity = null;
            IAttribute recordSeriesEntityAttribute = null;
            int entityId = 0;
            int entityTypeCode = 0;
            string fieldName = string.Empty;

            // Get All Record Series
            XmlNode recordSeriesNodeList = poxmldoc.SelectSingleNode("//recordserieslist");

            // Without a recordserieslist element nothing is updated and no error is raised.
            if (recordSeriesNodeList == null)
            {
                return;
            }

            CLookup lookup = new CLookup();

            foreach (XmlNode recordSeriesNode in recordSeriesNodeList.ChildNodes)
            {
                entityId = Convert.ToInt32(recordSeriesNode.Attributes.GetNamedItem("id").InnerText);
                // Both attributes must be integer strings, or Convert.ToInt32 throws.
                entityTypeCode = Convert.ToInt32(recordSeriesNode.Attributes.GetNamedItem("typecode").InnerText);

                // Get Record Series Entity
                lookup.EntityID = entityId;
                lookup.EntityType = RECORDSERIES_ENTITY;
                lookup.EntityTypeCode = entityTypeCode;
                // The lookup values are logged before the fetch, so a failed or empty lookup can
                // still be traced.
                Log(LogHelper.LogType.Info, null, null, "Lookup EntityType: {0}", new object[] { lookup.EntityType });
                Log(LogHelper.LogType.Info, null, null, "Lookup EntityID: {0}", new object[] { lookup.EntityID });
                Log(LogHelper.LogType.Info, null, null, "Lookup EntityTypeCode: {0}", new object[] { lookup.EntityTypeCode });
                
                // A null result skips this node without error.
                recordSeriesEntity = poDmsService.GetRecordSeriesById(lookup);

                if (recordSeriesEntity != null)
                {
                    Log(LogHelper.LogType.Info, null, null, "EntityType: {0}", new object[] { lookup.EntityType });
                    Log(LogHelper.LogType.Info, null, null, "EntityID: {0}", new object[] { lookup.EntityID });
                    Log(LogHelper.LogType.Info, null, null, "EntityTypeCode: {0}", new object[] { lookup.EntityTypeCode });
                    // Lowercased and trimmed, like in ProcessDocument, before the prefix test
                    // below.
                    fieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

                    Log(LogHelper.LogType.Info, null, null, "FieldName: {0}", new object[] { fieldName });

                    // field of the record series itself
                    if (fieldName.ToLower().StartsWith("self.") || fieldName.ToLower().IndexOf(".") < 0)
                    {
                        // Strips the "self." prefix, so "self.vital" becomes "vital". Undotted
                        // names pass through unchanged.
                        if (fieldName.IndexOf('.') >= 0)
                        {
                            // Get all text after the first period(.)
                            fieldName = fieldName.Substring(fieldName.IndexOf('.') + 1);
                        }

                        // A missing attribute throws and stops the remaining record series.
                        // Earlier ones remain saved.
                        recordSeriesEntityAttribute = recordSeriesEntity.Attributes[fieldName];

                        if (recordSeriesEntityAttribute == null)
                        {
                            Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", new object[] { fieldName });
                            throw new Exception(string.Format("Field with name {0} does not exist.", fieldName));
                        }

                        if (recordSeriesEntityAttribute != null)
                        {
                            // Same rule as for documents: blank clears the field to null,
                            // otherwise Convert.ToBoolean is applied and may throw on text other
                            // than true or false.
                            if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length != 0)
                            {
                                recordSeriesEntityAttribute.Value = Convert.ToBoolean(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                Log(LogHelper.LogType.Info, null, null, "Field value: {0}", new object[] { recordSeriesEntityAttribute.Value });
                            }
                            else
                            {
                                recordSeriesEntityAttribute.Value = null;
                                Log(LogHelper.LogType.Info, null, null, "Field value: null");
                            }


                            // Update DB
                            poDmsService.UpdateRecordSeriesEntity(recordSeriesEntity);
                            Log(LogHelper.LogType.Info, null, null, "Record series Field updated in DB");
                        }

                        // Cleared before the next node is read.
                        recordSeriesEntityAttribute = null;
                        recordSeriesEntity = null;
                    }
                }
            }

            Log(LogHelper.LogType.Debug, null, null, "END");
        }

        /// <summary>
        /// Expects a stack element whose children carry id and typecode attributes for data
        /// entities. A "self." or undotted field name sets the field on the stack item itself. Any
        /// other dotted name sets it on every document whose parent id and parent type code match
        /// the stack item.
        /// </summary>
        private void ProcessStack(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogHelper.LogType.Debug, null, null, "BEGIN");

            CDmsEntity dataEntity = null;
            IAttribute dataEntityAttribute = null;
            int entityId = 0;
            int entityTypeCode = 0;
            string fieldName = string.Empty;
            CDmsQuery query = null;
            CDmsEntityCollection entityCollection = null;

            // Get All Stack Items
            XmlNode stackNodeList = poxmldoc.SelectSingleNode("//stack");

            // Without a stack element the method returns without changes.
            if (stackNodeList == null)
            {
                return;
            }

            CLookup lookup = new CLookup();

            foreach (XmlNode stackNode in stackNodeList.ChildNodes)
            {
                // Each child must provide integer id and typecode attributes.
                entityId = Convert.ToInt32(stackNode.Attributes.GetNamedItem("id").InnerText);
                entityTypeCode = Convert.ToInt32(stackNode.Attributes.GetNamedItem("typecode").InnerText);

                // Get Data Entity
                lookup.EntityID = entityId;
                lookup.EntityType = DATA_ENTITY;
                lookup.EntityTypeCode = entityTypeCode;
                // A null result skips the node. Nothing is logged for it.
                dataEntity = poDmsService.GetDataEntityByID(lookup);

                if (dataEntity != null)
                {
                    Log(LogHelper.LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", new object[] { dataEntity.TypeName, dataEntity.Id, dataEntity.TypeCode });
                    // Lowercased and trimmed, then split on the first dot as in the other
                    // handlers.
                    fieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

                    Log(LogHelper.LogType.Info, null, null, "FieldName: {0}", new object[] { fieldName });

                    // field of the stack item itself
                    if (fieldName.ToLower().StartsWith("self.") || fieldName.ToLower().IndexOf(".") < 0)
                    {
                        if (fieldName.IndexOf('.') >= 0)
                        {
                            // Get all text after the first period(.)
                            fieldName = fieldName.Substring(fieldName.IndexOf('.') + 1);
                        }

                        // The field is looked up on the stack item's data entity. If it is absent,
                        // the method throws after logging.
                        dataEntityAttribute = dataEntity.Attributes[fieldName];
                        if (dataEntityAttribute != null)
                        {
                            // A blank FIELDVALUE stores null, and anything else must parse as a
                            // boolean.
                            if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length != 0)
                            {
                                dataEntityAttribute.Value = Convert.ToBoolean(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                Log(LogHelper.LogType.Info, null, null, "Field value: {0}", new object[] { dataEntityAttribute.Value });
                            }
                            else
                            {
                                dataEntityAttribute.Value = null;
                                Log(LogHelper.LogType.Info, null, null, "Field value: null");
                            }

                            // Update DB
                            poDmsService.UpdateDataEntity(dataEntity);
                            Log(LogHelper.LogType.Info, null, null, "Stack Item field updated in DB");
                        }
                        else
                        {
                            Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", new object[] { fieldName });
                            throw new Exception(string.Format("Field with name {0} does not exist.", fieldName));

                        }
                        dataEntityAttribute = null;
                        dataEntity = null;
                    }
                    else
                    {
                        // For example, "doc.approved" becomes "approved", which is then looked up
                        // on each child document.
                        if (fieldName.IndexOf('.') >= 0)
                        {
                            // Get all text after the first period(.)
                            fieldName = fieldName.Substring(fieldName.IndexOf('.') + 1);
                        }

                        // get doc entity and give custom field value
                        query = new CDmsQuery();
                        // Selects documents whose ParentDataEntityObjectID and
                        // ParentDataEntityTypeCode equal this stack item's id and type code. Both
                        // are integers written straight into the query text.
                        query.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\"><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"ParentDataEntityObjectID\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + entityId.ToString() + "</condition><condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + entityTypeCode.ToString() + "</condition></conditions></conditionexpression></criteria><joins/><orderby/><parameters/></query>";

                        // An empty collection means the stack item has no documents, and nothing
                        // is changed.
                        entityCollection = poDmsService.GetMultipleDocEntities(query);
                        query = null;

                        if (entityCollection.Count > 0)
                        {
                            foreach (CDmsEntity entity in entityCollection)
                            {
                                dataEntityAttribute = entity.Attributes[ATTR_DOCTYPE];

                                lookup.EntityID = entity.Id;
                                lookup.EntityType = DOC_ENTITY;
                                // Same type code rule as ProcessDocument. The DocTypeCode is
                                // negated for negative ids, so id -5 with code 3 is fetched with
                                // -3.
                                lookup.EntityTypeCode = lookup.EntityID < 0 ? -1 * Convert.ToInt32(dataEntityAttribute.Value) : Convert.ToInt32(dataEntityAttribute.Value);
                                dataEntity = poDmsService.GetDocEntityByID(lookup);

                                // The field must exist on every matching document. The first
                                // document lacking it throws, leaving the earlier documents
                                // already saved.
                                dataEntityAttribute = dataEntity.Attributes[fieldName];
                                if (dataEntityAttribute != null)
                                {
                                    // Same blank-to-null and boolean parsing rule as for the stack
                                    // item itself.
                                    if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length != 0)
                                    {
                                        dataEntityAttribute.Value = Convert.ToBoolean(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                        Log(LogHelper.LogType.Info, null, null, "Field value: {0}", new object[] { dataEntityAttribute.Value });
                                    }
                                    else
                                    {
                                        dataEntityAttribute.Value = null;
                                        Log(LogHelper.LogType.Info, null, null, "Field value: null");
                                    }

                                    poDmsService.UpdateDocEntity(dataEntity);
                                    Log(LogHelper.LogType.Info, null, null, "Document field updated in DB");
                                }
                                else
                                {
                                    Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", new object[] { fieldName });
                                    throw new Exception(string.Format("Field with name {0} does not exist.", fieldName));

                                }
                                dataEntityAttribute = null;
                                dataEntity = null;
                            }
                        }

                        // Released before moving to the next stack node.
                        entityCollection = null;
                    }
                }
            }

            Log(LogHelper.LogType.Debug, null, null, "END");
        }

        /// <summary>
        /// All logging goes through here. The wrapper is built with fixed arguments on the first
        /// call. Because args is a params array, calls without extra values pass an empty array, so
        /// the second branch is reached only when null is passed explicitly.
        /// </summary>
        private void Log(LogHelper.LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                // Created once per activity instance and then shared by every later call from
                // Execute and the handlers.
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
