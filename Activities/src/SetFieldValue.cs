/*
 * Writes one workflow-supplied value into a named field of DMS entities. Execute takes the first
 * process parameter as XML describing a dms object, opens the database given by its dbid, and
 * passes the XML to ProcessDocument, ProcessStack or ProcessRecordSeries according to the entity
 * type. It closes the database in a finally block. Each process method loops over the child nodes
 * of its list element and fetches an entity through a reused CLookup. It resolves the FIELDNAME
 * property to a target entity and attribute, converts the VALUE parameter to that attribute's data
 * type or clears it, and saves the entity. Log builds one shared LogWrapper on first use and sends
 * all messages through it.
 */
using System;
using System.Collections.Generic;
using wkflib;
using LibDmsSvr20;
using System.Xml;

namespace Activities {
    /// <summary>
    /// The workflow runtime drives this activity through the explicitly implemented
    /// IActivityRuntime members, so they are reachable only through the interface. Only Execute
    /// changes data.
    /// </summary>
    public class SetFieldValue : IActivityRuntime {
        private const string RETENTIONLABEL_ENTITY = "RetentionLabel";
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        /// <summary>
        /// Entity-type names placed in CLookup.EntityType to tell the service which kind of entity
        /// is looked up. DataEntity serves both for stack items and for a document's parent entity.
        /// </summary>
        private const string DATA_ENTITY = "DataEntity";

        /// <summary>
        /// Document is the lookup type for documents. It is also the TypeName that ProcessDocument
        /// compares against to choose UpdateDocEntity over UpdateDataEntity.
        /// </summary>
        private const string DOC_ENTITY = "Document";
        private const string ATTR_DOCID = "OID";
        private const string ATTR_DOCNAME = "DocumentTitle";
        /// <summary>
        /// These two attributes of a document locate its parent data entity. They are read when
        /// FIELDNAME carries a prefix other than self.
        /// </summary>
        private const string ATTR_DATAENTITY_TYPE = "ParentDataEntityTypeCode";
        private const string ATTR_DATAENTITY_ID = "ParentDataEntityObjectID";
        private const string ATTR_FILENAME = "FileName";
        private const string ATTR_STOREID = "FileStoreID";
        private const string ATTR_DOCSTATE = "DocState";
        private const string ATTR_DOCVER = "Version";
        /// <summary>
        /// DocTypeCode holds a document's own type code. When it differs from
        /// EntityTypeCodeEnum.Document, the document is fetched again under that code.
        /// </summary>
        private const string ATTR_DOCTYPE = "DocTypeCode";


        /// <summary>
        /// Left null until the first Log call creates it; every later message on this instance
        /// reuses the same wrapper.
        /// </summary>
        private LogHelper.LogWrapper _logWrapper;

        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext) {
            //No initialization required in this method
        }

        /// <summary>
        /// Reports the composite task as successful without looking at the runtime or the context.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput) {
            return EnumCompositeTaskStatus.ecsCompositeTaskSucess;
        }

        /// <summary>
        /// Returns etsCompleteSucess on every path that ends normally. Failures reach the caller
        /// only as exceptions from XML parsing, value conversion, DMS calls or the process methods.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext) {
            Log(LogHelper.LogType.Enter, null, null, "BEGIN");

            LibDmsSvr20.CDmsService dmsService=null;
            IProcessInstanceContext wfInstance=null;
            IParameterValue workflowValue = null;
            XmlDocument xmlDoc = null;
            string strEntityType = string.Empty;
            int intDBID=0;
            string strDBPath = string.Empty;
            int intDBType = 0;
            CCredentials oCreds = null; 

            // If no DmsService is registered, all processing is skipped, but the audit line and
            // the success result still follow.
            IService service = vRuntime.GetService("DmsService");

            if (service != null) {

                wfInstance = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);

                Log(LogHelper.LogType.Info, null, null, "Process Name {0} started on {1} by {2}", wfInstance.ProcessName, wfInstance.StartedOn, wfInstance.InitiatorName);


                // Only the first process parameter is read. It must be a dms.object lookup
                // (compared in lower case) whose value is the object's XML. A null value skips
                // processing.
                if (wfInstance.Parameters.Count > 0) {

                    workflowValue = wfInstance.Parameters.Item(0);

                    if ((workflowValue.LookupType.ToLower() == "dms.object" && !workflowValue.IsNull)) {
                        dmsService = (LibDmsSvr20.CDmsService)service;

                        xmlDoc = new XmlDocument();
                        // The parameter value is turned into text with Convert.ToString. Malformed
                        // XML makes LoadXml throw before any database is opened.
                        xmlDoc.LoadXml(Convert.ToString(workflowValue.Value));

                        // The expected element is dmsobject with entitytype, dbid, dbpath and
                        // dbtype attributes. If one is absent, GetNamedItem returns null and
                        // reading its InnerText throws. The two numeric attributes must parse as
                        // integers.
                        XmlNode objectNode = xmlDoc.SelectSingleNode("//dmsobject");

                        strEntityType = objectNode.Attributes.GetNamedItem("entitytype").InnerText;
                        intDBID = Convert.ToInt32(objectNode.Attributes.GetNamedItem("dbid").InnerText);
                        strDBPath = objectNode.Attributes.GetNamedItem("dbpath").InnerText;
                        intDBType = Convert.ToInt32(objectNode.Attributes.GetNamedItem("dbtype").InnerText);

                        //A dbid of -1 marks a copy of the file that is not processed
                        if (intDBID != -1)
                        {
                            // A new credentials object is created for OpenDB and the reference is
                            // dropped right after the call.
                            oCreds = new CCredentials(); 
                            dmsService.OpenDB(intDBID,oCreds);
                            oCreds = null;
                            // The try begins only after OpenDB returns, so CloseDB runs only for
                            // an opened database. CloseDB runs even when a process method throws,
                            // for example on an unknown field name.
                            try {

                            Log(LogHelper.LogType.Info,null,null,"EntityType: {0}", strEntityType);
                            // The entity type is matched case-insensitively, so Document and
                            // DOCUMENT both work. Any other type opens and closes the database
                            // without changing anything.
                            if (string.Compare(strEntityType, "document", true) == 0) {
                                ProcessDocument(xmlDoc,dmsService,vTaskContext);
                            }
                            else if (string.Compare(strEntityType, "stackitem", true) == 0) {
                                ProcessStack(xmlDoc, dmsService, vTaskContext);
                            } 
                            else if (string.Compare(strEntityType, "recordseries", true) == 0) {
                                ProcessRecordSeries(xmlDoc,dmsService,vTaskContext);
                            }

                            }
                            finally {
                                dmsService.CloseDB();
                            }
                        }
                    }

                    workflowValue = null;
                }
            }

            // The audit line is written whether or not anything was processed. wfInstance is still
            // null only when the service was missing, which is why both reads are guarded. The
            // NAME and FIELDNAME properties and the VALUE parameter are read on every run.
            Log(LogHelper.LogType.Audit, null, null, String.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Field Name={5}|Field Value={6}", (wfInstance != null ? (object)wfInstance.ProcessName : null), (wfInstance != null ? (object)wfInstance.ProcessID : null), "SetFieldValue", vTaskContext.Properties.Item("NAME").Value, vTaskContext.ResourceName, vTaskContext.Properties.Item("FIELDNAME").Value, vTaskContext.ParameterValues.Item("VALUE").Value));

            Log(LogHelper.LogType.Info, null, null, "Result: {0}", EnumTaskStatus.etsCompleteSucess);
            Log(LogHelper.LogType.Enter, null, null, "END");

            return EnumTaskStatus.etsCompleteSucess;
        }

        /// <summary>
        /// For each child of the documents element, fetches the document by id and then chooses the
        /// entity to change. A name such as self.title or a bare title targets the document itself.
        /// Any other dotted name, such as parent.title, targets the data entity the document points
        /// to. The text after the first dot names the attribute that receives VALUE.
        /// </summary>
        private void ProcessDocument(XmlDocument poxmldoc, LibDmsSvr20.CDmsService poDmsService,ITaskContext poTaskContext) {
            Log(LogHelper.LogType.Enter, null, null, "BEGIN");
            LibDmsSvr20.CDmsEntity oEntity=null;
            LibDmsSvr20.IAttribute oAttribute=null;
            int intEntID=0;
            int intDataEntID=0;
            string strFieldName=string.Empty;

            // A missing documents element means there is nothing to update, and the method returns
            // at once.
            XmlNode documentsNode = poxmldoc.SelectSingleNode("//documents");            
            if (documentsNode == null) {
                return;
            }

            // One CLookup is reused for every document. Its three fields are overwritten before
            // each fetch, so no value carries over from the previous node.
            CLookup oLookup=new CLookup();
            
            foreach (XmlNode documentNode in documentsNode.ChildNodes) {

                // Each child node must carry an integer id attribute, otherwise the attribute read
                // or Convert.ToInt32 throws and the whole activity fails.
                intEntID = Convert.ToInt32(documentNode.Attributes.GetNamedItem("id").InnerText);

                oLookup.EntityID = intEntID;
                oLookup.EntityType = DOC_ENTITY;
                // The sign of the id chooses the type code: id -42 is looked up with the Version
                // code, and id 42 with the Document code.
                oLookup.EntityTypeCode = (intEntID < 0) ? ((int)EntityTypeCodeEnum.Version) : ((int)EntityTypeCodeEnum.Document);

                Log(LogHelper.LogType.Info, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oLookup.EntityType, oLookup.EntityID, oLookup.EntityTypeCode);

                oEntity = poDmsService.GetDocEntityByID(oLookup);

                if (oEntity!=null) {
                    // FIELDNAME is trimmed and lower-cased, so " Self.Title " becomes
                    // "self.title". All attribute lookups below use this lower-case form. It is
                    // read again on every iteration, so stripping the prefix later does not affect
                    // the next document.
                    strFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogHelper.LogType.Info, null, null, "FieldName: {0}", strFieldName);

                    // "self.title" and "title" take this branch; "parent.title" contains a dot
                    // without the self prefix and falls to the else branch.
                    if (strFieldName.ToLower().StartsWith("self.") || (strFieldName.ToLower().IndexOf(".") < 0)) {
                        oAttribute = oEntity.Attributes[ATTR_DOCTYPE];
                        // DocTypeCode is compared as a double against the Document code. When it
                        // differs, the document is fetched again under its own code, negated for a
                        // negative id. For example, code 7 with id -42 gives type code -7. A
                        // failed refetch leaves oEntity null and skips the update.
                        if (Convert.ToDouble(oAttribute.Value) != ((int)EntityTypeCodeEnum.Document)) {
                            oLookup.EntityID = intEntID;
                            oLookup.EntityType = DOC_ENTITY;
                            oAttribute = oEntity.Attributes[ATTR_DOCTYPE];
                            oLookup.EntityTypeCode = (intEntID < 0) ? ((-1) * Convert.ToInt32(oAttribute.Value)) : Convert.ToInt32(oAttribute.Value);
                            oEntity = poDmsService.GetDocEntityByID(oLookup);
                        }
                    }
                    else {
                        // The document's ParentDataEntityObjectID and ParentDataEntityTypeCode
                        // identify the data entity to fetch. A null parent id means this document
                        // has nothing to update.
                        oAttribute = oEntity.Attributes[ATTR_DATAENTITY_ID];
                        if (!oAttribute.IsNullValue) {
                            intDataEntID = Convert.ToInt32(oAttribute.Value);

                            oLookup.EntityID = intDataEntID;
                            oLookup.EntityType = DATA_ENTITY;
                            oAttribute = oEntity.Attributes[ATTR_DATAENTITY_TYPE];
                            oLookup.EntityTypeCode = Convert.ToInt32(oAttribute.Value);

                            oEntity = poDmsService.GetDataEntityByID(oLookup);
                        }                        
                        else {
                            // Clearing oEntity skips the update below without any log. The "not
                            // found" message is written only when the first document fetch fails.
                            oEntity = null;
                        }
                    }

                    if (oEntity!=null) {

                        Log(LogHelper.LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oEntity.TypeName, oEntity.Id, oEntity.TypeCode);

                        // Only the text after the first dot is kept: "self.title" becomes "title",
                        // and "a.b.c" becomes "b.c".
                        if (strFieldName.IndexOf('.') >= 0) {
                            strFieldName = strFieldName.Substring(strFieldName.IndexOf('.') + 1);
                        }

                        oAttribute = oEntity.Attributes[strFieldName];

                        // An unknown field throws out of the loop, so the remaining documents are
                        // not processed. The exception reaches Execute, where CloseDB still runs.
                        if (oAttribute == null) {
                            Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", strFieldName);
                            throw new Exception(string.Format("Field with name {0} does not exist.", strFieldName));
                        }

                        // A VALUE that is empty or only whitespace sets the field to null. Any
                        // other VALUE is converted to the attribute's data type. A data type not
                        // listed below leaves the attribute as it was, and a value that cannot be
                        // converted, such as "abc" for Integer, throws.
                        if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length > 0) {

                            if (oAttribute.DataType == AttributeDataTypeEnum.DateTime) {
                                oAttribute.Value = Convert.ToDateTime(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.adtLargeText || oAttribute.DataType == AttributeDataTypeEnum.VarChar) {
                                oAttribute.Value = Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.Double) {
                                oAttribute.Value = Convert.ToDouble(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.Integer) {
                                oAttribute.Value = Convert.ToInt32(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.Boolean) {
                                // Convert.ToBoolean on a string accepts only true or false, in any
                                // case, so "1" or "yes" throws here.
                                oAttribute.Value = Convert.ToBoolean(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }

                            Log(LogHelper.LogType.Info, null, null, "Field value: {0}", oAttribute.Value);
                        }
                        else {
                            oAttribute.Value = null;
                            Log(LogHelper.LogType.Info, null, null, "Field value: null");
                        }

                        // The fetched entity's TypeName picks the save call: a document goes
                        // through UpdateDocEntity, and the parent data entity goes through
                        // UpdateDataEntity.
                        if (oEntity.TypeName == DOC_ENTITY) {
                            poDmsService.UpdateDocEntity(oEntity);
                        }
                        else {                       
                            poDmsService.UpdateDataEntity(oEntity);
                        }

                        Log(LogHelper.LogType.Info, null, null, "Entity Field updated in DB");

                        oAttribute = null;
                        oEntity = null;
                    }
                }
                else {
                    // A document that cannot be fetched is logged and skipped, and the loop
                    // continues with the next id.
                    Log(LogHelper.LogType.Info, null, null, "DocumentID: {0} not found", intEntID);
                }
            }
            Log(LogHelper.LogType.Enter, null, null, "END");
        }
        /// <summary>
        /// For each child of the recordserieslist element, fetches the record series by its id and
        /// typecode attributes and sets the named field. A field name with a prefix other than self
        /// has no matching branch, so the record series is left unchanged and no message is logged.
        /// </summary>
        private void ProcessRecordSeries(XmlDocument poxmldoc, LibDmsSvr20.CDmsService poDmsService, ITaskContext poTaskContext) {
            Log(LogHelper.LogType.Enter, null, null, "BEGIN");
            LibDmsSvr20.CDmsEntity oEntity = null;
            LibDmsSvr20.IAttribute oAttribute = null;
            int intEntID = 0;
            int intEntTypeCode = 0;
            string strFieldName = string.Empty;

            XmlNode recordSeriesListNode = poxmldoc.SelectSingleNode("//recordserieslist");


            if (recordSeriesListNode == null) {
                return;
            }

            CLookup oLookup = new CLookup();

            foreach (XmlNode rsNode in recordSeriesListNode.ChildNodes) {
                // Unlike document nodes, each record-series node supplies its own typecode
                // attribute instead of taking it from the sign of the id.
                intEntID = Convert.ToInt32(rsNode.Attributes.GetNamedItem("id").InnerText);
                intEntTypeCode = Convert.ToInt32(rsNode.Attributes.GetNamedItem("typecode").InnerText);

                oLookup.EntityID = intEntID;
                oLookup.EntityType = RECORDSERIES_ENTITY;
                oLookup.EntityTypeCode = intEntTypeCode;

                Log(LogHelper.LogType.Info, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oLookup.EntityType, oLookup.EntityID, oLookup.EntityTypeCode);

                oEntity = poDmsService.GetRecordSeriesById(oLookup);

                if (oEntity != null) {
                    Log(LogHelper.LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oEntity.TypeName, oEntity.Id, oEntity.TypeCode);

                    strFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogHelper.LogType.Info, null, null, "FieldName: {0}", strFieldName);

                    if (strFieldName.ToLower().StartsWith("self.") || (strFieldName.ToLower().IndexOf(".") < 0)) {
                        if (strFieldName.IndexOf('.') >= 0) {
                            strFieldName = strFieldName.Substring(strFieldName.IndexOf('.') + 1);
                        }

                        oAttribute = oEntity.Attributes[strFieldName];

                        if (oAttribute == null) {
                            Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", strFieldName);
                            throw new Exception(string.Format("Field with name {0} does not exist.", strFieldName));
                        }

                        // Same rule as for documents: a blank VALUE clears the field, unlisted
                        // data types keep their value, and failed conversions throw.
                        if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length > 0) {

                            if (oAttribute.DataType == AttributeDataTypeEnum.DateTime) {
                                oAttribute.Value = Convert.ToDateTime(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.adtLargeText || oAttribute.DataType == AttributeDataTypeEnum.VarChar) {
                                oAttribute.Value = Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.Double) {
                                oAttribute.Value = Convert.ToDouble(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.Integer) {
                                oAttribute.Value = Convert.ToInt32(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.Boolean) {
                                oAttribute.Value = Convert.ToBoolean(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }

                            Log(LogHelper.LogType.Info, null, null, "Field value: {0}", oAttribute.Value);
                        }
                        else {
                            oAttribute.Value = null;
                            Log(LogHelper.LogType.Info, null, null, "Field value: null");                            
                        }
                        // Record series are saved only through UpdateRecordSeriesEntity, whatever
                        // the attribute type.
                        poDmsService.UpdateRecordSeriesEntity(oEntity);

                        Log(LogHelper.LogType.Info, null, null, "Record series Field updated in DB");

                        oAttribute = null;
                        oEntity = null;

                    }
                }
            }
            Log(LogHelper.LogType.Enter, null, null, "END");
        }


        /// <summary>
        /// For each child of the stack element, fetches the stack item as a data entity by its id
        /// and typecode. A self or bare field name sets the field on the stack item itself. Any
        /// other prefix sets the field on every document whose parent id and parent type code match
        /// that stack item.
        /// </summary>
        private void ProcessStack(XmlDocument poxmldoc, LibDmsSvr20.CDmsService poDmsService, ITaskContext poTaskContext) {
            Log(LogHelper.LogType.Enter, null, null, "BEGIN");
            LibDmsSvr20.CDmsEntity oEntity=null;
            LibDmsSvr20.IAttribute oAttribute=null;
            int intEntID=0;
            int intEntTypeCode=0;
            string strFieldName=string.Empty;
            CDmsQuery oQuery=null;
            CDmsEntityCollection oEntCol=null;

            // A missing stack element means there is nothing to update, and the method returns at
            // once.
            XmlNode stackNode = poxmldoc.SelectSingleNode("//stack");
            if (stackNode == null) {
                return;
            }

            CLookup oLookup = new CLookup();

            foreach (XmlNode stackItemNode in stackNode.ChildNodes) {
                intEntID = Convert.ToInt32(stackItemNode.Attributes.GetNamedItem("id").InnerText);
                intEntTypeCode = Convert.ToInt32(stackItemNode.Attributes.GetNamedItem("typecode").InnerText);

                oLookup.EntityID=intEntID;
                oLookup.EntityType=DATA_ENTITY;
                oLookup.EntityTypeCode=intEntTypeCode;


                Log(LogHelper.LogType.Info,null,null,"Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oLookup.EntityType, oLookup.EntityID, oLookup.EntityTypeCode);
                oEntity=poDmsService.GetDataEntityByID(oLookup);

                if (oEntity!=null) {
                    Log(LogHelper.LogType.Info,null,null,"EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oEntity.TypeName, oEntity.Id, oEntity.TypeCode);

                    strFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogHelper.LogType.Info, null, null, "FieldName: {0}", strFieldName);

                    if (strFieldName.ToLower().StartsWith("self.") || (strFieldName.ToLower().IndexOf(".") < 0)) {
                        if (strFieldName.IndexOf('.') >= 0) {
                            strFieldName = strFieldName.Substring(strFieldName.IndexOf('.') + 1);
                        }

                        oAttribute=oEntity.Attributes[strFieldName];

                        if (oAttribute==null) {
                            Log(LogHelper.LogType.Error,null,null,"Field with name {0} does not exist.", strFieldName);
                            throw new Exception(string.Format("Field with name {0} does not exist.", strFieldName));
                        }

                        if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length > 0) {
                            if (oAttribute.DataType == AttributeDataTypeEnum.DateTime) {
                                oAttribute.Value = Convert.ToDateTime(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.adtLargeText || oAttribute.DataType == AttributeDataTypeEnum.VarChar) {
                                oAttribute.Value = Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.Double) {
                                oAttribute.Value = Convert.ToDouble(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.Integer) {
                                oAttribute.Value = Convert.ToInt32(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.Boolean) {
                                oAttribute.Value = Convert.ToBoolean(poTaskContext.ParameterValues.Item("VALUE").Value);
                            }

                            Log(LogHelper.LogType.Info, null, null, "Field value: {0}", oAttribute.Value);
                        }
                        else {
                            oAttribute.Value = null;
                            Log(LogHelper.LogType.Info, null, null, "Field value: null");                            
                        }

                        // A stack item is a data entity, so it is saved through UpdateDataEntity.
                        poDmsService.UpdateDataEntity(oEntity);

                        Log(LogHelper.LogType.Info, null, null, "Stack Item Field updated in DB");
                            
                        oAttribute = null;
                        oEntity = null;
                    }
                    else {                        
                        // The prefix is dropped, so "document.title" becomes "title". The
                        // remainder names the attribute on each child document, not on the stack
                        // item.
                        if (strFieldName.IndexOf('.') >= 0) {
                            strFieldName = strFieldName.Substring(strFieldName.IndexOf('.') + 1);
                        }
                        oQuery=new CDmsQuery();
                        // The query selects rows of tblDocument whose ParentDataEntityObjectID and
                        // ParentDataEntityTypeCode equal the stack item's id and typecode. Both
                        // values are spliced in as integer text; for example, id 15 and typecode 3
                        // become the condition bodies 15 and 3.
                        oQuery.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\"><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"ParentDataEntityObjectID\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + intEntID.ToString() + "</condition><condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + intEntTypeCode.ToString() + "</condition></conditions></conditionexpression></criteria><joins/><orderby/><parameters/></query>";

                        oEntCol=poDmsService.GetMultipleDocEntities(oQuery);
                        oQuery=null;

                        // When no documents match, nothing changes for this stack item and the
                        // loop moves on.
                        if (oEntCol.Count > 0) 
                        {
                            foreach (LibDmsSvr20.CDmsEntity oDocEntity in oEntCol) 
                            {
                                oAttribute = oDocEntity.Attributes[ATTR_DOCTYPE];
                                oLookup.EntityID = oDocEntity.Id;
                                oLookup.EntityType = DOC_ENTITY;
                                // The type code follows ProcessDocument's rules. A DocTypeCode
                                // equal to Document gives Version for a negative id and Document
                                // otherwise. Any other code is used as is, negated for a negative
                                // id. For example, code 5 with id -9 gives -5, and code 5 with id
                                // 9 gives 5.
                                oLookup.EntityTypeCode = (Convert.ToDouble(oAttribute.Value) != ((int)EntityTypeCodeEnum.Document)) ? ((oLookup.EntityID < 0) ? ((-1) * Convert.ToInt32(oAttribute.Value)) : Convert.ToInt32(oAttribute.Value)) : ((oLookup.EntityID < 0) ? ((int)EntityTypeCodeEnum.Version) : ((int)EntityTypeCodeEnum.Document));
                                oEntity = poDmsService.GetDocEntityByID(oLookup);

                                // A child document that cannot be fetched is logged and skipped,
                                // and the rest of the collection is still processed.
                                if (oEntity == null) {
                                    Log(LogHelper.LogType.Info, null, null, "DocumentID: {0} not found", oLookup.EntityID);
                                    continue;
                                }

                                oAttribute = oEntity.Attributes[strFieldName];

                                // A missing field on any child document throws, which stops the
                                // remaining documents and stack items.
                                if (oAttribute == null) {
                                    Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", strFieldName);
                                    throw new Exception(string.Format("Field with name {0} does not exist.", strFieldName));
                                }

                                // VALUE is handled as everywhere else: blank clears the field, and
                                // any other text is converted by the attribute's data type.
                                if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length > 0) {
                                    if (oAttribute.DataType == AttributeDataTypeEnum.DateTime) {
                                        oAttribute.Value = Convert.ToDateTime(poTaskContext.ParameterValues.Item("VALUE").Value);
                                    }
                                    else if (oAttribute.DataType == AttributeDataTypeEnum.adtLargeText || oAttribute.DataType == AttributeDataTypeEnum.VarChar) {
                                        oAttribute.Value = Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value);
                                    }
                                    else if (oAttribute.DataType == AttributeDataTypeEnum.Double) {
                                        oAttribute.Value = Convert.ToDouble(poTaskContext.ParameterValues.Item("VALUE").Value);
                                    }
                                    else if (oAttribute.DataType == AttributeDataTypeEnum.Integer) {
                                        oAttribute.Value = Convert.ToInt32(poTaskContext.ParameterValues.Item("VALUE").Value);
                                    }
                                    else if (oAttribute.DataType == AttributeDataTypeEnum.Boolean) {
                                        oAttribute.Value = Convert.ToBoolean(poTaskContext.ParameterValues.Item("VALUE").Value);
                                    }

                                    Log(LogHelper.LogType.Info, null, null, "Field value: {0}", oAttribute.Value);
                                }
                                else {
                                    oAttribute.Value = null;
                                    Log(LogHelper.LogType.Info, null, null, "Field value: null");
                                }

                                // Each document is saved right after its field is set, with one
                                // UpdateDocEntity call per matching document.
                                poDmsService.UpdateDocEntity(oEntity);

                                Log(LogHelper.LogType.Info, null, null, "Field updated in DB");

                                oAttribute = null;
                                oEntity = null;
                            }
                        }
                        oEntCol=null;
                        
                    }
                }
            }
        }

        /// <summary>
        /// Creates the shared wrapper on the first call, then forwards every message to it. A null
        /// args array is replaced by an empty array, so the wrapper always receives a non-null
        /// argument list.
        /// </summary>
        private void Log(LogHelper.LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params Object[] args) {

            if (_logWrapper == null) {
                _logWrapper = new LogHelper.LogWrapper("000000", "WorkflowSDK", "");
            }

            if (args != null) {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            }
            else {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, new object[0]);
            }
        }
    }
}
