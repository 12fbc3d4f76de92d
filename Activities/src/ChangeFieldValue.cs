/*
 * Sets one metadata field on the DMS entities that a workflow process points to, as a workflow
 * activity. Execute reads the first process parameter as a dmsobject XML, opens the named DMS
 * database, and routes by entity type to ProcessDocument, ProcessStack or ProcessRecordSeries,
 * closing the database in a finally block. Each of those methods walks the XML's child nodes,
 * fetches each entity, and resolves the FIELDNAME task property: a "self." prefix or no dot
 * targets the entity itself, while any other prefix targets related entities. Each then converts
 * FIELDVALUE to the attribute's data type, or sets null when it is blank, and saves the entity.
 * All logging goes through Log and a lazily created LogWrapper.
 */
using LibDmsSvr20;
using LogHelper;
using System;
using System.Collections.Generic;
using System.Xml;
using wkflib;

namespace Activities
{
    /// <summary>
    /// Workflow activity whose work happens entirely in Execute; Initialize does nothing and
    /// composite evaluation completes at once.
    /// </summary>
    public class ChangeFieldValue : IActivityRuntime
    {
        #region private Implementation
        private const String RETENTIONLABEL_ENTITY = "RetentionLabel";
        private const String RECORDSERIES_ENTITY = "RecordSeries";
        private const String DATA_ENTITY = "DataEntity";
        private const String DOC_ENTITY = "Document";
        private const String ATTR_DOCID = "OID";
        private const String ATTR_DOCNAME = "DocumentTitle";
        /// <summary>
        /// Attributes on a document naming its parent data entity; ProcessDocument reads them when
        /// FIELDNAME carries a prefix other than "self.".
        /// </summary>
        private const String ATTR_DATAENTITY_TYPE = "ParentDataEntityTypeCode";
        private const String ATTR_DATAENTITY_ID = "ParentDataEntityObjectID";
        private const String ATTR_FILENAME = "FileName";
        private const String ATTR_STOREID = "FileStoreID";
        private const String ATTR_DOCSTATE = "DocState";
        private const String ATTR_DOCVER = "Version";
        /// <summary>
        /// Document type code attribute, read to rebuild a lookup's EntityTypeCode for a concrete
        /// document.
        /// </summary>
        private const String ATTR_DOCTYPE = "DocTypeCode";
        /// <summary>
        /// Created on first use by Log and then shared by every later log call on this instance.
        /// </summary>
        private LogWrapper _logWrapper;
        #endregion
        #region IRuntime
        /// <summary>
        /// Initialize Task
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
        }
        /// <summary>
        /// Evaluate Composite task 
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            // Reports completion immediately, so a composite task built on this activity never
            // waits on its children.
            return EnumCompositeTaskStatus.cTS_COMPLETED;
        }
        /// <summary>
        /// Execute Task 
        /// </summary>
        /// <param name="vRuntime">Run time</param>
        /// <param name="vTaskContext">Task Context </param>
        /// <returns>Status</returns>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            // Every path through Execute that does not throw reaches the trace, result and END
            // logs below and returns success.
            Log(LogType.LOGSTART, null, null, "BEGIN");

            CDmsService oDmsService = null;
            IProcessInstanceContext oPIContext = null;
            IService oWkflService = null;
            IParameterValue oParam = null;
            XmlDocument oXmlDoc = null;
            Int32 oDBId = 0;
            String oDBPath = String.Empty;
            String oEntityType = String.Empty;
            CCredentials oCredentials = null;

            // Without a "DmsService" service nothing is processed, and oPIContext stays null,
            // which is why the trace log uses the null-conditional operator.
            oWkflService = vRuntime.GetService("DmsService");
            if (oWkflService != null)
            {
                oPIContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);

                Log(LogType.INFO, null, null, "Process Name {0} started on {1} by {2}", oPIContext.ProcessName, oPIContext.StartedOn, oPIContext.InitiatorName);

                // Only the first process parameter is considered, and only when its LookupType is
                // "dms.object" in any letter case.
                if (oPIContext.Parameters.Count > 0)
                {
                    oParam = oPIContext.Parameters.Item(0);
                    if (oParam.LookupType.ToLower() == "dms.object")
                    {
                        if (!oParam.IsNull)
                        {
                            oDmsService = (CDmsService)oWkflService;

                            oXmlDoc = new XmlDocument();
                            // The parameter value must be XML containing a dmsobject element; if
                            // none exists, SelectSingleNode returns null and the attribute read
                            // below throws.
                            oXmlDoc.LoadXml(Convert.ToString(oParam.Value));

                            XmlNode oXmlNode = oXmlDoc.SelectSingleNode("//dmsobject");

                            // The entitytype, dbid, dbpath and dbtype attributes must all be
                            // present; GetNamedItem returns null for a missing one and the
                            // InnerText access throws.
                            oEntityType = oXmlNode.Attributes.GetNamedItem("entitytype").InnerText;

                            oDBId = Convert.ToInt32(oXmlNode.Attributes.GetNamedItem("dbid").InnerText);
                            oDBPath = oXmlNode.Attributes.GetNamedItem("dbpath").InnerText;
                            // dbtype has to parse as an Int32 even though the result is not
                            // stored; a non-numeric value throws a FormatException here.
                            Convert.ToInt32(oXmlNode.Attributes.GetNamedItem("dbtype").InnerText);
                            // A dbid of -1 skips opening the database and all field updates, yet
                            // Execute still returns success.
                            if (oDBId != -1)
                            {
                                oCredentials = new CCredentials();
                                // OpenDB runs before the try, so CloseDB in the finally runs only
                                // once the database is open, and it runs even when a Process
                                // method throws for a missing field.
                                oDmsService.OpenDB(oDBId, oCredentials);
                                try
                                {
                                oCredentials = null;

                                Log(LogType.INFO, null, null, "EntityType: {0}", oEntityType);

                                // The entity type is compared case-insensitively; values other
                                // than document, stackitem and recordseries open and close the
                                // database without changing anything.
                                if (String.Compare(oEntityType, "document", true) == 0)
                                {
                                    ProcessDocument(oXmlDoc, oDmsService, vTaskContext);
                                }
                                else if (String.Compare(oEntityType, "stackitem", true) == 0)
                                {
                                    ProcessStack(oXmlDoc, oDmsService, vTaskContext);
                                }
                                else if (String.Compare(oEntityType, "recordseries", true) == 0)
                                {
                                    ProcessRecordSeries(oXmlDoc, oDmsService, vTaskContext);
                                }

                                }
                                finally
                                {
                                    oDmsService.CloseDB();
                                }
                            }
                        }
                        oParam = null;
                    }
                }
            }
            // Reads the NAME, FIELDNAME and FIELDVALUE task properties even when no processing
            // happened, so those properties must exist on every run.
            Log(LogType.TRACE, null, null, $"WkfInstanceName={oPIContext?.ProcessName}|WkfInstanceID={oPIContext?.ProcessID}|Activity={nameof(ChangeFieldValue)}({vTaskContext.Properties.Item("NAME").Value})|User={vTaskContext.ResourceName}" +
                $"|Field Name={vTaskContext.Properties.Item("FIELDNAME").Value}|Field Value={vTaskContext.Properties.Item("FIELDVALUE").Value}");


            Log(LogType.INFO, null, null, "Result: {0}", EnumTaskStatus.cTS_SUCCESS);
            Log(LogType.LOGEND, null, null, "END");

            // Failures inside the Process methods surface as exceptions rather than as a different
            // status.
            return EnumTaskStatus.cTS_SUCCESS;
        }
        /// <summary>
        /// Updates FIELDNAME on every document listed under the XML's documents node, or on each
        /// document's parent data entity when the field name carries a non-self prefix.
        /// </summary>
        private void ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.LOGSTART, null, null, "BEGIN");

            CDmsEntity oDmsEntity = null;
            IAttribute oAttribute = null;
            Int32 oDocumentId = 0;
            Int32 oDataEntityId = 0;
            String oFieldName = String.Empty;
            CLookup oLookup = null;


            // Takes the first documents element anywhere in the XML; without one the method
            // returns at once and logs no END entry.
            XmlNode oNodeDocs = poxmldoc.SelectSingleNode("//documents");
            if (oNodeDocs == null)
                return;

            // One lookup object is reused for every document, and its three fields are overwritten
            // before each service call.
            oLookup = new CLookup();

            foreach (XmlNode oDocNode in oNodeDocs.ChildNodes)
            {
                // Each child of documents must carry a numeric id attribute, otherwise the
                // conversion throws and stops the whole run.
                oDocumentId = Convert.ToInt32(oDocNode.Attributes.GetNamedItem("id").InnerText);

                oLookup.EntityID = oDocumentId;
                oLookup.EntityType = "Document";
                // A negative id selects modAppConstatns.ETC_DRAFT as the type code for this first
                // fetch, and any other id selects modAppConstatns.ETC_DOCUMENT.
                oLookup.EntityTypeCode = oDocumentId < 0 ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;

                Log(LogType.INFO, null, null, $"Lookup EntityType: {oLookup.EntityType} | EntityID: {oLookup.EntityID} | EntityTypeCode: {oLookup.EntityTypeCode}");

                oDmsEntity = poDmsService.GetDocEntityByID(oLookup);
                if (oDmsEntity != null)
                {
                    // FIELDNAME is read again for each document, then lowercased and trimmed, so "
                    // Self.Title " becomes "self.title".
                    oFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

                    Log(LogType.INFO, null, null, $"FieldName: {oFieldName}");

                    // "self.title" and "title" both target the document itself; "parent.title"
                    // sends the update to the parent data entity instead.
                    if (oFieldName.ToLower().StartsWith("self.") || oFieldName.ToLower().IndexOf(".") < 0)
                    {
                        oAttribute = oDmsEntity.Attributes[ATTR_DOCTYPE];
                        // When DocTypeCode is anything other than 2, the document is fetched again
                        // with its real type code so that the returned entity carries that type's
                        // attributes.
                        if (Convert.ToDouble(oAttribute.Value) != 2.0)
                        {
                            oLookup.EntityID = oDocumentId;
                            oLookup.EntityType = "Document";
                            oAttribute = oDmsEntity.Attributes[ATTR_DOCTYPE];
                            // The type code takes the sign of the id: document -7 with DocTypeCode
                            // 15 is looked up as -15, and document 7 as 15.
                            oLookup.EntityTypeCode = oDocumentId < 0 ? -1 * Convert.ToInt32(oAttribute.Value) : Convert.ToInt32(oAttribute.Value);
                            oDmsEntity = poDmsService.GetDocEntityByID(oLookup);
                        }
                    }
                    else
                    {
                        // For prefixed field names, the parent reference comes from
                        // ParentDataEntityObjectID and ParentDataEntityTypeCode on the fetched
                        // document.
                        oAttribute = oDmsEntity.Attributes[ATTR_DATAENTITY_ID];
                        if (!oAttribute.IsNullValue)
                        {
                            oDataEntityId = Convert.ToInt32(oAttribute.Value);

                            oLookup.EntityID = oDataEntityId;
                            oLookup.EntityType = "DataEntity";
                            oAttribute = oDmsEntity.Attributes[ATTR_DATAENTITY_TYPE];
                            oLookup.EntityTypeCode = Convert.ToInt32(oAttribute.Value);
                            // The parent is fetched as a data entity, so its TypeName decides
                            // later which update call is used.
                            oDmsEntity = poDmsService.GetDataEntityByID(oLookup);
                        }
                        else
                            oDmsEntity = null;
                    }
                    if (oDmsEntity != null)
                    {
                        Log(LogType.INFO, null, null, $"EntityType: {oDmsEntity.TypeName} | EntityID: {oDmsEntity.Id} | EntityTypeCode: {oDmsEntity.TypeCode}");
                        //--Get Attribute name
                        if (oFieldName.IndexOf('.') >= 0)
                        {
                            // Keeps everything after the first dot only: "self.title" becomes
                            // "title", and "parent.a.b" becomes "a.b".
                            oFieldName = oFieldName.Substring(oFieldName.IndexOf('.') + 1);
                        }

                        //--Get Metadata Value
                        oAttribute = oDmsEntity.Attributes[oFieldName];
                        // An unknown field name throws, which aborts the remaining documents;
                        // Execute's finally still closes the database.
                        if (oAttribute == null)
                        {
                            Log(LogType.ERROR, null, null, $"Field with name {oFieldName} does not exist.");
                            throw new Exception($"Field with name {oFieldName} does not exist.");
                        }
                        // A FIELDVALUE that is empty or only whitespace clears the attribute to
                        // null instead of converting it.
                        if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length > 0)
                        {
                            // The value is converted according to the attribute's data type; for
                            // any type not listed, the attribute keeps its old value but the
                            // entity is still saved.
                            if (oAttribute.DataType == AttributeDataTypeEnum.enumDATEATTR)
                            {
                                oAttribute.Value = Convert.ToDateTime(poTaskContext.Properties.Item("FIELDVALUE").Value);
                            }
                            else if ((oAttribute.DataType == AttributeDataTypeEnum.enumFULLTEXTATTR)
                            || (oAttribute.DataType == AttributeDataTypeEnum.enumTEXTATTR)
                            || (oAttribute.DataType == AttributeDataTypeEnum.enumLARGETEXTATTR))
                            {
                                oAttribute.Value = Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.enumCURRENCYATTR)
                            {
                                oAttribute.Value = Convert.ToDouble(poTaskContext.Properties.Item("FIELDVALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.enumNUMBERATTR)
                            {
                                // Number attributes need a whole number: a FIELDVALUE string of
                                // "12.5" makes Convert.ToInt32 throw a FormatException.
                                oAttribute.Value = Convert.ToInt32(poTaskContext.Properties.Item("FIELDVALUE").Value);
                            }
                            else if (oAttribute.DataType == AttributeDataTypeEnum.enumTRUEFALSEATTR)
                            {
                                // For a string value, Convert.ToBoolean accepts only "true" or
                                // "false" in any letter case, and anything else throws.
                                oAttribute.Value = Convert.ToBoolean(poTaskContext.Properties.Item("FIELDVALUE").Value);
                            }

                            Log(LogType.INFO, null, null, $"Field value: {oAttribute.Value}");
                        }
                        else
                        {
                            oAttribute.Value = null;

                            Log(LogType.INFO, null, null, $"Field value: null");
                        }
                        // Documents are saved with UpdateDocEntity, and parent data entities,
                        // whose TypeName differs, are saved with UpdateDataEntity.
                        if (oDmsEntity.TypeName == DOC_ENTITY)
                        {
                            poDmsService.UpdateDocEntity(oDmsEntity);
                        }
                        else
                        {
                            poDmsService.UpdateDataEntity(oDmsEntity);
                        }

                        Log(LogType.INFO, null, null, $"Entity Field updated in DB" );

                        oAttribute = null;
                        oDmsEntity = null;
                    }
                }
                else
                {
                    // A document missing from the store is only logged, and the remaining
                    // documents are still processed.
                    Log(LogType.INFO, null, null, $"DocumentID: {oDocumentId} not found");
                }
            }
            Log(LogType.LOGEND, null, null, "END");
        }

        /// <summary>
        /// Updates FIELDNAME on every record series listed under the XML's recordserieslist node,
        /// using each node's id and typecode for the lookup.
        /// </summary>
        private void ProcessRecordSeries(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.LOGSTART, null, null, "BEGIN");

            CDmsEntity oDmsEntity = null;
            IAttribute oAttribute = null;
            Int32 oEntityId = 0;
            String oFieldName = String.Empty;
            CLookup oLookup = null;


            XmlNode oNodeDocs = poxmldoc.SelectSingleNode("//recordserieslist");
            // Without a recordserieslist element the method returns at once and writes no END log.
            if (oNodeDocs == null)
                return;
            Int32 oEntityTypeCode = 0;
            oLookup = new CLookup();

            foreach (XmlNode oDocNode in oNodeDocs.ChildNodes)
            {
                oEntityId = Convert.ToInt32(oDocNode.Attributes.GetNamedItem("id").InnerText);
                // Each child needs both a numeric id and a numeric typecode attribute, or the
                // conversion throws.
                oEntityTypeCode = Convert.ToInt32(oDocNode.Attributes.GetNamedItem("typecode").InnerText);

                oLookup.EntityID = oEntityId;
                oLookup.EntityType = RECORDSERIES_ENTITY;
                oLookup.EntityTypeCode = oEntityTypeCode;

                Log(LogType.INFO, null, null, $"Lookup EntityType: {oLookup.EntityType} | EntityID: {oLookup.EntityID} | EntityTypeCode: {oLookup.EntityTypeCode}");

                // A record series that is not found is skipped silently, with no log entry.
                oDmsEntity = poDmsService.GetRecordSeriesById(oLookup);
                if (oDmsEntity != null)
                {
                    Log(LogType.INFO, null, null, $"EntityType: {oDmsEntity.TypeName} | EntityID: {oDmsEntity.Id} | EntityTypeCode: {oDmsEntity.TypeCode}");

                    oFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

                    Log(LogType.INFO, null, null, $"FieldName: {oFieldName}");

                    // Only "self." or undotted field names are handled here; a name with any other
                    // prefix leaves the record series unchanged and is not logged.
                    if (oFieldName.ToLower().StartsWith("self.") || oFieldName.ToLower().IndexOf(".") < 0)
                    {
                        //--Get Attribute name
                        if (oFieldName.IndexOf('.') >= 0)
                        {
                            // Strips everything up to the first dot, so "self.code" becomes
                            // "code".
                            oFieldName = oFieldName.Substring(oFieldName.IndexOf('.') + 1);
                        }

                        //--Get Metadata Value
                        oAttribute = oDmsEntity.Attributes[oFieldName];
                        if (oAttribute == null)
                        {
                            Log(LogType.ERROR, null, null, $"Field with name {oFieldName} does not exist.");
                            // An unknown field throws and ends the run, leaving later record
                            // series unprocessed.
                            throw new Exception($"Field with name {oFieldName} does not exist.");
                        }
                        if (oAttribute != null)
                        {
                            // Same conversion rules as ProcessDocument: blank clears to null, and
                            // otherwise the text is converted to the attribute's date, text,
                            // double, Int32 or bool type.
                            if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length > 0)
                            {
                                if (oAttribute.DataType == AttributeDataTypeEnum.enumDATEATTR)
                                {
                                    oAttribute.Value = Convert.ToDateTime(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                }
                                else if ((oAttribute.DataType == AttributeDataTypeEnum.enumFULLTEXTATTR)
                                || (oAttribute.DataType == AttributeDataTypeEnum.enumTEXTATTR)
                                || (oAttribute.DataType == AttributeDataTypeEnum.enumLARGETEXTATTR))
                                {
                                    oAttribute.Value = Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                }
                                else if (oAttribute.DataType == AttributeDataTypeEnum.enumCURRENCYATTR)
                                {
                                    oAttribute.Value = Convert.ToDouble(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                }
                                else if (oAttribute.DataType == AttributeDataTypeEnum.enumNUMBERATTR)
                                {
                                    oAttribute.Value = Convert.ToInt32(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                }
                                else if (oAttribute.DataType == AttributeDataTypeEnum.enumTRUEFALSEATTR)
                                {
                                    oAttribute.Value = Convert.ToBoolean(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                }

                                Log(LogType.INFO, null, null, $"Field value: {oAttribute.Value}");
                            }
                            else
                            {
                                oAttribute.Value = null;

                                Log(LogType.INFO, null, null, $"Field value: null");
                            }

                            // Saved whether the value was converted, cleared or left as it was for
                            // an unlisted data type.
                            poDmsService.UpdateRecordSeriesEntity(oDmsEntity);

                            Log(LogType.INFO, null, null, $"Record series Field updated in DB");
                        }
                    }
                }
            }
            Log(LogType.LOGEND, null, null, "END");
        }

        /// <summary>
        /// Handles stack items, which are fetched as data entities: a self or undotted field name
        /// updates the stack item, and any other prefix updates the documents whose parent is that
        /// stack item.
        /// </summary>
        private void ProcessStack(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.LOGSTART, null, null, "BEGIN");

            CDmsEntity oDmsEntity = null;
            IAttribute oAttribute = null;
            Int32 oStackId = 0;
            Int32 oTypeCode = 0;
            String oFieldName = String.Empty;
            CLookup oLookup = null;
            CDmsQuery oDmsQuery = null;
            CDmsEntityCollection oDocs = null;

            XmlNode oNodeDocs = poxmldoc.SelectSingleNode("//stack");
            // Without a stack element the method returns at once and writes no END log.
            if (oNodeDocs == null)
                return;

            oLookup = new CLookup();

            foreach (XmlNode oDocNode in oNodeDocs.ChildNodes)
            {
                // Each child needs numeric id and typecode attributes; they identify the stack
                // item and are also the parent values in the document query.
                oStackId = Convert.ToInt32(oDocNode.Attributes.GetNamedItem("id").InnerText);
                oTypeCode = Convert.ToInt32(oDocNode.Attributes.GetNamedItem("typecode").InnerText);

                oLookup.EntityID = oStackId;
                oLookup.EntityType = "DataEntity";
                oLookup.EntityTypeCode = oTypeCode;

                Log(LogType.INFO, null, null, $"Lookup EntityType: {oLookup.EntityType} | EntityID: {oLookup.EntityID} | EntityTypeCode: {oLookup.EntityTypeCode}");

                // Stack items are looked up as data entities using the node's own typecode.
                oDmsEntity = poDmsService.GetDataEntityByID(oLookup);
                if (oDmsEntity != null)
                {
                    Log(LogType.INFO, null, null, $"EntityType: {oDmsEntity.TypeName} | EntityID: {oDmsEntity.Id} | EntityTypeCode: {oDmsEntity.TypeCode}");

                    oFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();

                    Log(LogType.INFO, null, null, $"FieldName: {oFieldName}");

                    if (oFieldName.ToLower().StartsWith("self.") || oFieldName.ToLower().IndexOf(".") < 0)
                    {
                        //--Get Attribute name
                        if (oFieldName.IndexOf('.') >= 0)
                        {
                            oFieldName = oFieldName.Substring(oFieldName.IndexOf('.') + 1);
                        }

                        //--Get Metadata Value
                        oAttribute = oDmsEntity.Attributes[oFieldName];
                        // On the self path an unknown field throws and aborts the run, while on
                        // the prefixed path below a missing field is skipped per document.
                        if (oAttribute == null)
                        {
                            Log(LogType.ERROR, null, null, $"Field with name {oFieldName} does not exist.");
                            throw new Exception($"Field with name {oFieldName} does not exist.");
                        }
                        if (oAttribute != null)
                        {
                            if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length > 0)
                            {
                                if (oAttribute.DataType == AttributeDataTypeEnum.enumDATEATTR)
                                {
                                    oAttribute.Value = Convert.ToDateTime(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                }
                                else if ((oAttribute.DataType == AttributeDataTypeEnum.enumFULLTEXTATTR)
                                || (oAttribute.DataType == AttributeDataTypeEnum.enumTEXTATTR)
                                || (oAttribute.DataType == AttributeDataTypeEnum.enumLARGETEXTATTR))
                                {
                                    oAttribute.Value = Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                }
                                else if (oAttribute.DataType == AttributeDataTypeEnum.enumCURRENCYATTR)
                                {
                                    oAttribute.Value = Convert.ToDouble(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                }
                                else if (oAttribute.DataType == AttributeDataTypeEnum.enumNUMBERATTR)
                                {
                                    oAttribute.Value = Convert.ToInt32(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                }
                                else if (oAttribute.DataType == AttributeDataTypeEnum.enumTRUEFALSEATTR)
                                {
                                    oAttribute.Value = Convert.ToBoolean(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                }

                                Log(LogType.INFO, null, null, $"Field value: {oAttribute.Value}");
                            }
                            else
                            {
                                oAttribute.Value = null;

                                Log(LogType.INFO, null, null, $"Field value: null");
                            }

                            // The stack item is saved as a data entity after its field is set or
                            // cleared.
                            poDmsService.UpdateDataEntity(oDmsEntity);

                            Log(LogType.INFO, null, null, $"Stack Item Field updated in DB");
                        }
                    }
                    else
                    {
                        //--Get Attribute name
                        if (oFieldName.IndexOf('.') >= 0)
                        {
                            // Strips the prefix up to the first dot, so "docs.title" becomes
                            // "title" before it is applied to each child document.
                            oFieldName = oFieldName.Substring(oFieldName.IndexOf('.') + 1);
                        }

                        oDmsQuery = new CDmsQuery();
                        // Query on tblDocument with two conditions, on ParentDataEntityObjectID
                        // and ParentDataEntityTypeCode, whose values are the stack id and type
                        // code.
                        oDmsQuery.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\">"
                            + "<columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions>"
                            + "<condition attributename=\"ParentDataEntityObjectID\" attributetype= \"0\" operator=\"1\" "
                            + "valuetype=\"0\" valuedatatype = \"2\" >" + oStackId.ToString() + "</condition>"
                            + "<condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"0\" operator=\"1\" "
                            + "valuetype=\"0\" valuedatatype = \"2\" >" + oTypeCode.ToString() + "</condition>"
                            + "</conditions></conditionexpression></criteria><joins/><orderby/><parameters/></query>";

                        oDocs = poDmsService.GetMultipleDocEntities(oDmsQuery);
                        oDmsQuery = null;

                        // When no documents match, nothing is updated and no log entry is written.
                        if (oDocs.Count > 0)
                        {
                            foreach (CDmsEntity oDoc in oDocs)
                            {
                                oAttribute = oDoc.Attributes[ATTR_DOCTYPE];

                                oLookup.EntityID = oDoc.Id;
                                oLookup.EntityType = "Document";
                                // Each matching document is fetched again with its DocTypeCode,
                                // negated for negative ids as in ProcessDocument, so that the
                                // entity carries its type's attributes.
                                oLookup.EntityTypeCode = oLookup.EntityID < 0 ? -1 * Convert.ToInt32(oAttribute.Value) : Convert.ToInt32(oAttribute.Value);

                                Log(LogType.INFO, null, null, $"Lookup EntityType: {oLookup.EntityType} | EntityID: {oLookup.EntityID} | EntityTypeCode: {oLookup.EntityTypeCode}");

                                oDmsEntity = poDmsService.GetDocEntityByID(oLookup);

                                oAttribute = oDmsEntity.Attributes[oFieldName];
                                // A document lacking the field is skipped silently, so documents
                                // of mixed types can share one stack.
                                if (oAttribute != null)
                                {
                                    // Same conversion rules as the other paths: blank clears to
                                    // null, and otherwise the text is converted to the attribute's
                                    // data type.
                                    if (Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value).Trim().Length > 0)
                                    {
                                        if (oAttribute.DataType == AttributeDataTypeEnum.enumDATEATTR)
                                        {
                                            oAttribute.Value = Convert.ToDateTime(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                        }
                                        else if ((oAttribute.DataType == AttributeDataTypeEnum.enumFULLTEXTATTR)
                                        || (oAttribute.DataType == AttributeDataTypeEnum.enumTEXTATTR)
                                        || (oAttribute.DataType == AttributeDataTypeEnum.enumLARGETEXTATTR))
                                        {
                                            oAttribute.Value = Convert.ToString(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                        }
                                        else if (oAttribute.DataType == AttributeDataTypeEnum.enumCURRENCYATTR)
                                        {
                                            oAttribute.Value = Convert.ToDouble(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                        }
                                        else if (oAttribute.DataType == AttributeDataTypeEnum.enumNUMBERATTR)
                                        {
                                            oAttribute.Value = Convert.ToInt32(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                        }
                                        else if (oAttribute.DataType == AttributeDataTypeEnum.enumTRUEFALSEATTR)
                                        {
                                            oAttribute.Value = Convert.ToBoolean(poTaskContext.Properties.Item("FIELDVALUE").Value);
                                        }

                                        Log(LogType.INFO, null, null, $"Field value: {oAttribute.Value}");
                                    }
                                    else
                                    {
                                        oAttribute.Value = null;

                                        Log(LogType.INFO, null, null, $"Field value: null");
                                    }

                                    // Each matching document is saved on its own, so a failure on
                                    // one leaves earlier documents already updated.
                                    poDmsService.UpdateDocEntity(oDmsEntity);

                                    Log(LogType.INFO, null, null, $"Field updated in DB");
                                }
                            }
                        }
                        oDocs = null;
                    }
                }
            }
            Log(LogType.LOGEND, null, null, "END");
        }

        /// <summary>
        /// Forwards to the shared LogWrapper and creates it on the first call.
        /// </summary>
        private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");
            }
            // A call with no extra arguments still passes an empty params array, so the second
            // branch runs only when null is passed as the array itself.
            if (args != null)
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            }
            else
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
            }
        }
        #endregion IRuntime
    }
}
