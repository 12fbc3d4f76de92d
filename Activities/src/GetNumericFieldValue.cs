/*
 * Reads one numeric field from the DMS object named by the first process parameter and stores it
 * as a double, or null, in the task's "VALUE" parameter. Execute parses that parameter as XML and
 * opens the database given by its dbid. It then passes control, by entity type, to
 * ProcessDocument, ProcessStack or ProcessRecordSeries, and closes the database in a finally
 * block. Each processor walks the child nodes of its list element, loads entities through the DMS
 * service and resolves the FIELDNAME task property against the entity or a related one. Every
 * processed item overwrites VALUE, so the last item read decides the result.
 */
using System;
using System.Xml;
using wkflib;
using LogHelper;
using LibDmsSvr20;

namespace Activities
{
    /// <summary>
    /// Workflow activity runtime whose real work happens in Execute; the other interface members
    /// have no behaviour of their own.
    /// </summary>
    public class GetNumericFieldValue : IActivityRuntime
    {
        #region Constants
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
        /// Attribute name containing a space; on a record series it holds the id of the retention
        /// label used for "parent." field names.
        /// </summary>
        private const string ATTR_RETENTIONLABEL = "Retention Label";
        #endregion
        /// <summary>
        /// Shared by every Log call on this instance and created lazily by the first one.
        /// </summary>
        private LogWrapper _logWrapper;

        /// <summary>
        /// No state is prepared here; Execute gathers everything it needs from the runtime on each
        /// call.
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext) { }
        /// <summary>
        /// Reports completion unconditionally, without looking at the composite task context.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.CTS_COMPLETED;
        }

        /// <summary>
        /// Returns TS_COMPLETED whenever it does not throw, including when no service, parameter or
        /// matching entity type is found; failures reach the caller only as exceptions.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogHelper.LogType.BeginMethod, null, null, "BEGIN");
            CDmsService oDmsService = null;
            IProcessInstanceContext oProcessInstanceContext = null;
            IParameterValue oCurrentPV = null;
            XmlDocument oXMLdoc = null;
            string lEntityType = string.Empty;
            int lDBID = 0;
            string lDBPath = string.Empty;
            CCredentials oCredentials = null;

            // If the "DmsService" service is missing, nothing is looked up,
            // oProcessInstanceContext stays null and the activity-logging line below is skipped.
            var vService = vRuntime.GetService("DmsService");
            if (vService != null)
            {
                oProcessInstanceContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                Log(LogHelper.LogType.Info, null, null, "Process Name {0} started on {1} by {2}", oProcessInstanceContext.ProcessName, oProcessInstanceContext.StartedOn, oProcessInstanceContext.InitiatorName);
                // Only the first process parameter is read; any further parameters are ignored.
                if (oProcessInstanceContext.Parameters.Count > 0)
                {
                    oCurrentPV = oProcessInstanceContext.Parameters.Item(0);
                    // The lookup type is compared in lower case, so "DMS.Object" also matches;
                    // parameters holding a null value skip all processing.
                    if (oCurrentPV.LookupType.ToLower() == "dms.object" && (!oCurrentPV.IsNull))
                    {
                        oDmsService = (CDmsService)vService;

                        oXMLdoc = new XmlDocument();
                        // The parameter value is converted to a string and parsed; malformed XML
                        // throws out of Execute before any database is opened.
                        oXMLdoc.LoadXml(Convert.ToString(oCurrentPV.Value));
                        XmlNode oEntityNode = oXMLdoc.SelectSingleNode("//dmsobject");
                        // A missing attribute makes GetNamedItem return null and the InnerText
                        // access throw, so entitytype, dbid, dbpath and dbtype must all be present
                        // on the first dmsobject element.
                        lEntityType = oEntityNode.Attributes.GetNamedItem("entitytype").InnerText;
                        lDBID = Convert.ToInt32(oEntityNode.Attributes.GetNamedItem("dbid").InnerText);
                        lDBPath = oEntityNode.Attributes.GetNamedItem("dbpath").InnerText;
                        Convert.ToInt32(oEntityNode.Attributes.GetNamedItem("dbtype").InnerText);

                        // A dbid of -1 skips opening the database and all field lookup, leaving
                        // VALUE as it was.
                        if (lDBID != -1)
                        {
                            // A freshly constructed credentials object is passed to OpenDB and the
                            // local reference is dropped right after the call.
                            oCredentials = new LibDmsSvr20.CCredentials();
                            oDmsService.OpenDB(lDBID, oCredentials);
                            oCredentials = null;
                            // The try starts after OpenDB, so CloseDB runs only once the open call
                            // has returned without throwing, and it also runs when a processor
                            // throws.
                            try
                            {

                            // Entity types are compared case-insensitively; any type other than
                            // the three below does nothing before the database is closed.
                            if (string.Compare(lEntityType, "document", true) == 0)
                            {
                                ProcessDocument(oXMLdoc, oDmsService, vTaskContext);
                            }
                            else if (string.Compare(lEntityType, "stackitem", true) == 0)
                            {
                                ProcessStack(oXMLdoc, oDmsService, vTaskContext);
                            }
                            else if (string.Compare(lEntityType, "recordseries", true) == 0)
                            {
                                ProcessRecordSeries(oXMLdoc, oDmsService, vTaskContext);
                            }
                            }
                            finally
                            {
                                oDmsService.CloseDB();
                            }
                        }
                    }
                    oCurrentPV = null;
                }
            }
            // Writes one pipe-separated activity record with the NAME and FIELDNAME properties and
            // the current VALUE, even when nothing was looked up.
            if (oProcessInstanceContext != null)
                Log(LogHelper.LogType.ActivityLogging, null, null, string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Field Name={5}|Field Value={6}", oProcessInstanceContext.ProcessName, oProcessInstanceContext.ProcessID, "GetNumericFieldValue", vTaskContext.Properties.Item("NAME").Value, vTaskContext.ResourceName, vTaskContext.Properties.Item("FIELDNAME").Value, vTaskContext.ParameterValues.Item("VALUE").Value));
            Log(LogHelper.LogType.Info, null, null, "Result: {0}", EnumTaskStatus.TS_COMPLETED);
            Log(LogHelper.LogType.BeginMethod, null, null, "END");
            return EnumTaskStatus.TS_COMPLETED;
        }
        /// <summary>
        /// Handles entitytype "document": for each listed document it resolves FIELDNAME either on
        /// the document or on its parent data entity.
        /// </summary>
        private void ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogHelper.LogType.BeginMethod, null, null, "BEGIN");
            CDmsEntity oDocumentEntity = null;
            IAttribute oAttribute = null;
            int lDocId = 0;
            int lDataEntityId = 0;
            string lFieldName = string.Empty;

            // The XPath "//documents" takes the first such element anywhere in the XML; if there
            // is none, the method returns without touching VALUE.
            XmlNode oDocNode = poxmldoc.SelectSingleNode("//documents");
            if (oDocNode == null)
                return;

            var oLookup = new LibDmsSvr20.CLookup();

            foreach (XmlNode oSelectedDocNode in oDocNode.ChildNodes)
            {
                // Each child must carry an integer "id" attribute; a missing or non-numeric id
                // throws.
                lDocId = Convert.ToInt32(oSelectedDocNode.Attributes.GetNamedItem("id").InnerText);
                oLookup.EntityID = lDocId;
                oLookup.EntityType = DOC_ENTITY;
                // A negative id selects the draft type code, a non-negative one the document type
                // code, e.g. id -15 gives ETC_DRAFT and id 15 gives ETC_DOCUMENT.
                oLookup.EntityTypeCode = lDocId < 0 ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;
                oDocumentEntity = poDmsService.GetDocEntityByID(oLookup);

                if (oDocumentEntity != null)
                {
                    // FIELDNAME is lowered and trimmed, so matching below is case-insensitive on
                    // the input side.
                    lFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogHelper.LogType.Info, null, null, "Get value of field: {0}", lFieldName);

                    // Names such as "self.amount" or "amount" are read from the document itself;
                    // any other dotted name, such as "parent.amount", goes to the parent data
                    // entity.
                    if (lFieldName.ToLower().StartsWith("self.") || lFieldName.ToLower().IndexOf(".") < 0)
                    {
                        oAttribute = oDocumentEntity.Attributes[ATTR_DOCTYPE];
                        // When DocTypeCode is not 2, the document is reloaded with its own
                        // DocTypeCode as the lookup type code, negated for negative ids: a draft
                        // with id -15 and DocTypeCode 7 is reloaded with type code -7.
                        if (Convert.ToDouble(oAttribute.Value) != Convert.ToDouble(2))
                        {
                            oLookup.EntityID = lDocId;
                            oLookup.EntityType = DOC_ENTITY;
                            oAttribute = oDocumentEntity.Attributes[ATTR_DOCTYPE];
                            oLookup.EntityTypeCode = lDocId < 0 ? -1 * Convert.ToInt32(oAttribute.Value) : Convert.ToInt32(oAttribute.Value);
                            oDocumentEntity = poDmsService.GetDocEntityByID(oLookup);
                        }
                    }
                    else
                    {
                        // If the document has no parent id, oDocumentEntity is left as the
                        // document, so "parent.amount" then reads "amount" from the document
                        // itself.
                        oAttribute = oDocumentEntity.Attributes[ATTR_DATAENTITY_ID];
                        if (!oAttribute.IsNullValue)
                        {
                            lDataEntityId = Convert.ToInt32(oAttribute.Value);
                            oLookup.EntityID = lDataEntityId;
                            oLookup.EntityType = DATA_ENTITY;
                            oAttribute = oDocumentEntity.Attributes[ATTR_DATAENTITY_TYPE];
                            oLookup.EntityTypeCode = Convert.ToInt32(oAttribute.Value);
                            // The data entity is looked up with the parent's id and type code; a
                            // null result skips this document and leaves VALUE unchanged.
                            oDocumentEntity = poDmsService.GetDataEntityByID(oLookup);
                        }
                    }
                    
                    if (oDocumentEntity != null)
                    {
                        // Everything up to and including the first dot is removed: "parent.total"
                        // becomes "total", and "a.b.c" becomes "b.c".
                        if (lFieldName.IndexOf('.') >= 0)
                        {
                            lFieldName = lFieldName.Substring(lFieldName.IndexOf('.') + 1);
                        }
                        Log(LogHelper.LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oDocumentEntity.TypeName, oDocumentEntity.Id, oDocumentEntity.TypeCode);
                        oAttribute = oDocumentEntity.Attributes[lFieldName];
                        // An unknown field aborts the whole loop with an exception; Execute's
                        // finally still closes the database.
                        if (oAttribute == null)
                        {
                            Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", lFieldName);
                            throw new Exception(string.Format("Field with name {0} does not exist.", lFieldName));
                        }

                        if (!oAttribute.IsNullValue)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = (double)Convert.ToDouble(oAttribute.Value);
                            Log(LogHelper.LogType.Info, null, null, "Field value: {0}", oAttribute.Value);
                        }
                        else
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            Log(LogHelper.LogType.Info, null, null, "Field value: null");
                        }
                        oAttribute = null;
                        oDocumentEntity = null;
                    }
                }
            }
            Log(LogHelper.LogType.BeginMethod, null, null, "END");
        }

        /// <summary>
        /// Handles entitytype "recordseries": resolves FIELDNAME on each listed record series, or
        /// with a "parent." prefix on the retention label that series points to.
        /// </summary>
        private void ProcessRecordSeries(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            object otype = null;
            CDmsEntity oRecordSeriesEntity = null;
            IAttribute oAttribute = null;
            int lRecordSeriesId = 0;
            int lRecordSeriesTypeCode = 0;
            string lFieldName = string.Empty;
            CEnumeratorAttribute oEnumtorAttr = null;

            // Children of the first "recordserieslist" element must each carry integer "id" and
            // "typecode" attributes used for the lookup.
            XmlNode oRecordSeriesNode = poxmldoc.SelectSingleNode("//recordserieslist");
            if (oRecordSeriesNode == null)
                return;

            var oLookup = new LibDmsSvr20.CLookup();

            foreach (XmlNode oSelectedRecordSeries in oRecordSeriesNode.ChildNodes)
            {
                lRecordSeriesId = Convert.ToInt32(oSelectedRecordSeries.Attributes.GetNamedItem("id").InnerText);
                lRecordSeriesTypeCode = Convert.ToInt32(oSelectedRecordSeries.Attributes.GetNamedItem("typecode").InnerText);
                oLookup.EntityID = lRecordSeriesId;
                oLookup.EntityType = RECORDSERIES_ENTITY;
                oLookup.EntityTypeCode = lRecordSeriesTypeCode;
                oRecordSeriesEntity = poDmsService.GetRecordSeriesById(oLookup);

                if (oRecordSeriesEntity != null)
                {
                    lFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    // Dotless and "self." names read from the record series; "parent." names take
                    // the branch below; any other prefix, such as "owner.x", leaves VALUE
                    // untouched for that series.
                    if (lFieldName.ToLower().StartsWith("self.") || lFieldName.ToLower().IndexOf(".") < 0)
                    {
                        if (lFieldName.IndexOf('.') >= 0)
                        {
                            lFieldName = lFieldName.Substring(lFieldName.IndexOf('.') + 1);
                        }
                        oAttribute = oRecordSeriesEntity.Attributes[lFieldName];
                        if (oAttribute == null)
                        {
                            // An unknown field on the record series throws and stops processing of
                            // the remaining series.
                            throw new Exception(string.Format("Field with name {0} does not exist.", lFieldName));
                        }

                        if (!oAttribute.IsNullValue)
                        {
                            if (otype != null && oAttribute.DataType == (AttributeDataTypeEnum)otype)
                            {
                                oEnumtorAttr = (CEnumeratorAttribute)oAttribute;
                                poTaskContext.ParameterValues.Item("VALUE").Value = (double)Convert.ToDouble(oEnumtorAttr.Value);
                                oEnumtorAttr = null;
                            }
                            else
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = (double)Convert.ToDouble(oAttribute.Value);
                            }
                        }
                        else
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                        }
                        oAttribute = null;
                        oRecordSeriesEntity = null;
                    }
                    else if (lFieldName.ToLower().StartsWith("parent."))
                    {
                        if (lFieldName.IndexOf('.') >= 0)
                        {
                            lFieldName = lFieldName.Substring(lFieldName.IndexOf('.') + 1);
                        }
                        oAttribute = oRecordSeriesEntity.Attributes[ATTR_RETENTIONLABEL];
                        // A series with no retention label sets VALUE to null and moves straight
                        // on to the next series.
                        if (oAttribute == null || oAttribute.IsNullValue)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            continue;
                        }
                        oLookup.EntityID = Convert.ToInt32(oAttribute.Value);
                        oLookup.EntityType = RETENTIONLABEL_ENTITY;
                        // The label is looked up by the id stored on the series with the fixed
                        // type code 57.
                        oLookup.EntityTypeCode = 57;
                        oRecordSeriesEntity = poDmsService.GetRetentionLabelById(oLookup);
                        // The label loaded here replaces the record-series reference; if the
                        // lookup returns null, VALUE becomes null and the next series is
                        // processed.
                        if (oRecordSeriesEntity == null)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            continue;
                        }
                        oAttribute = oRecordSeriesEntity.Attributes[lFieldName];
                        // An unknown field on the retention label throws, just as on the series
                        // itself.
                        if (oAttribute == null)
                        {
                            throw new Exception(string.Format("Field with name {0} does not exist.", lFieldName));
                        }
                        else
                        {
                            if (oAttribute.IsNullValue)
                            {
                                poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            }
                            else
                            {
                                if (otype != null && oAttribute.DataType == (AttributeDataTypeEnum)otype)
                                {
                                    oEnumtorAttr = (CEnumeratorAttribute)oAttribute;
                                    poTaskContext.ParameterValues.Item("VALUE").Value = (double)Convert.ToDouble(oEnumtorAttr.Value);
                                    oEnumtorAttr = null;
                                }
                                else
                                {
                                    poTaskContext.ParameterValues.Item("VALUE").Value = (double)Convert.ToDouble(oAttribute.Value);
                                }
                            }
                        }
                        oAttribute = null;
                        oRecordSeriesEntity = null;
                    }
                }
            }
        }
        /// <summary>
        /// Handles entitytype "stackitem": loads each stack as a data entity and reads FIELDNAME
        /// from the stack or from the documents filed under it.
        /// </summary>
        private void ProcessStack(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogHelper.LogType.BeginMethod, null, null, "BEGIN");
            CDmsEntity oStackEntity = null;
            CDmsEntity oDocumentEntity = null;
            IAttribute oAttribute = null;
            int lStackId = 0;
            int lStackTypeCode = 0;
            string lFieldName = string.Empty;
            CDmsQuery oQuery = null;
            CDmsEntityCollection oDocumentEntities = null;

            // Children of the first "stack" element must carry integer "id" and "typecode"
            // attributes; the stack is then fetched as a data entity with those values.
            XmlNode oStackNode = poxmldoc.SelectSingleNode("//stack");
            if (oStackNode == null)
                return;

            var oLookup = new LibDmsSvr20.CLookup();

            foreach (XmlNode oSelectedStack in oStackNode.ChildNodes)
            {
                lStackId = Convert.ToInt32(oSelectedStack.Attributes.GetNamedItem("id").InnerText);
                lStackTypeCode = Convert.ToInt32(oSelectedStack.Attributes.GetNamedItem("typecode").InnerText);
                oLookup.EntityID = lStackId;
                oLookup.EntityType = DATA_ENTITY;
                oLookup.EntityTypeCode = lStackTypeCode;
                oStackEntity = poDmsService.GetDataEntityByID(oLookup);

                if (oStackEntity != null)
                {
                    Log(LogHelper.LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oStackEntity.TypeName, oStackEntity.Id, oStackEntity.TypeCode);
                    lFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogHelper.LogType.Info, null, null, "FieldName: {0}", lFieldName);

                    // Dotless and "self." names read from the stack entity; every other prefix,
                    // including "parent.", reads from the stack's documents.
                    if (lFieldName.ToLower().StartsWith("self.") || lFieldName.ToLower().IndexOf(".") < 0)
                    {
                        if (lFieldName.IndexOf('.') >= 0)
                        {
                            lFieldName = lFieldName.Substring(lFieldName.IndexOf('.') + 1);
                        }
                        oAttribute = oStackEntity.Attributes[lFieldName];
                        if (oAttribute == null)
                        {
                            Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", lFieldName);
                            // The error is logged before throwing, and the exception ends the loop
                            // over the remaining stacks.
                            throw new Exception(string.Format("Field with name {0} does not exist.", lFieldName));
                        }

                        if (!oAttribute.IsNullValue)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = (double)Convert.ToDouble(oAttribute.Value);
                            Log(LogHelper.LogType.Info, null, null, "Field value: {0}", oAttribute.Value);
                        }
                        else
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            Log(LogHelper.LogType.Info, null, null, "Field value: null");
                        }
                        oAttribute = null;
                        oStackEntity = null;
                    }
                    else
                    {
                        // Only the text after the first dot is kept as the document field name,
                        // e.g. "doc.amount" becomes "amount".
                        if (lFieldName.IndexOf('.') >= 0)
                        {
                            lFieldName = lFieldName.Substring(lFieldName.IndexOf('.') + 1);
                        }
                        oQuery = new CDmsQuery();
                        // The query selects tblDocument rows whose ParentDataEntityObjectID and
                        // ParentDataEntityTypeCode equal this stack's id and type code, with
                        // maxrows set to -1.
                        oQuery.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\"><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"ParentDataEntityObjectID\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + lStackId.ToString() + "</condition><condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + lStackTypeCode.ToString() + "</condition></conditions></conditionexpression></criteria><joins/><orderby/><parameters/></query>";
                        oDocumentEntities = poDmsService.GetMultipleDocEntities(oQuery);
                        oQuery = null;
                        // With no matching documents, VALUE keeps whatever an earlier stack or
                        // document wrote.
                        if (oDocumentEntities.Count > 0)
                        {
                            // Each document is reloaded by id with its DocTypeCode, negated for
                            // negative ids, and each one overwrites VALUE, so with three documents
                            // the third document's value remains.
                            foreach (CDmsEntity oDocument in oDocumentEntities)
                            {
                                oAttribute = oDocument.Attributes[ATTR_DOCTYPE];
                                oLookup.EntityID = oDocument.Id;
                                oLookup.EntityType = DOC_ENTITY;
                                oLookup.EntityTypeCode = oLookup.EntityID < 0 ? -1 * Convert.ToInt32(oAttribute.Value) : Convert.ToInt32(oAttribute.Value);
                                oDocumentEntity = poDmsService.GetDocEntityByID(oLookup);
                                Log(LogHelper.LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oDocumentEntity.TypeName, oDocumentEntity.Id, oDocumentEntity.TypeCode);
                                oAttribute = oDocumentEntity.Attributes[lFieldName];
                                if (oAttribute == null)
                                {
                                    Log(LogHelper.LogType.Error, null, null, "Field with name {0} does not exist.", lFieldName);
                                    // A field missing on any one document throws, even if earlier
                                    // documents had it.
                                    throw new Exception(string.Format("Field with name {0} does not exist.", lFieldName));
                                }

                                if (!oAttribute.IsNullValue)
                                {
                                    poTaskContext.ParameterValues.Item("VALUE").Value = (double)Convert.ToDouble(oAttribute.Value);
                                    Log(LogHelper.LogType.Info, null, null, "Field value: {0}", oAttribute.Value);
                                }
                                else
                                {
                                    poTaskContext.ParameterValues.Item("VALUE").Value = null;
                                    Log(LogHelper.LogType.Info, null, null, "Field value: null");
                                }
                                oAttribute = null;
                                oDocumentEntity = null;
                            }
                        }
                        oDocumentEntities = null;
                    }
                }
            }
            Log(LogHelper.LogType.BeginMethod, null, null, "END");
        }

        #region Logging
        /// <summary>
        /// Builds the shared wrapper on first use and forwards the message, passing format
        /// arguments only when args is not null.
        /// </summary>
        private void Log(LogHelper.LogType pLogType, System.Collections.Generic.IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if ((_logWrapper == null))
            {
                // The wrapper is created with fixed constructor arguments and then reused for the
                // lifetime of this activity instance.
                _logWrapper = new LogHelper.LogWrapper("000000", "WorkflowSDK", "");
            }
            // With params, args is an empty array when no arguments are supplied, so this branch
            // runs only when null is passed explicitly.
            if ((args == null))
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
            }
            else
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            }
        }
        #endregion

    }
}
