/*
 * Reads one named field from a DMS entity that a workflow process references, and writes it,
 * converted to DateTime, into the task's VALUE parameter. Execute takes the process's first
 * parameter, parses its dmsobject XML, opens the database named by dbid and dispatches on
 * entitytype to ProcessDocument, ProcessStack or ProcessRecordSeries, closing the database in a
 * finally block. Each of those walks the child nodes of its list element and resolves the entity
 * or a related entity according to the FIELDNAME task property. Each then assigns VALUE, so when
 * there are several children the last one that assigns wins. Log lazily builds one LogWrapper that
 * all logging calls share.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using wkflib;
using LibDmsSvr20;
using LogHelper;

namespace Activities
{
    /// <summary>
    /// The runtime drives this workflow activity through IActivityRuntime, and all the real work
    /// happens in Execute.
    /// </summary>
    public class GetDateTimeFieldValue : IActivityRuntime
    {
        // Entity names
        private const string RETENTIONLABEL_ENTITY = "RetentionLabel";
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";

        // Entity property names
        private const string ATTR_DOCID = "OID";
        private const string ATTR_DOCNAME = "DocumentTitle";
        /// <summary>
        /// These two parent attributes link a document to the data entity that owns it;
        /// ProcessDocument follows them upward, and ProcessStack queries on them to find a data
        /// entity's documents.
        /// </summary>
        private const string ATTR_DATAENTITY_TYPE = "ParentDataEntityTypeCode";
        private const string ATTR_DATAENTITY_ID = "ParentDataEntityObjectID";
        private const string ATTR_FILENAME = "FileName";
        private const string ATTR_STOREID = "FileStoreID";
        private const string ATTR_DOCSTATE = "DocState";
        private const string ATTR_DOCVER = "Version";
        /// <summary>
        /// DocTypeCode supplies the type code for the second document fetch in ProcessDocument and
        /// for each document re-fetch in ProcessStack.
        /// </summary>
        private const string ATTR_DOCTYPE = "DocTypeCode";
        /// <summary>
        /// Unlike the other attribute names this one contains a space; ProcessRecordSeries reads it
        /// to get the id of the series' retention label.
        /// </summary>
        private const string ATTR_RETENTIONLABEL = "Retention Label";



        /// <summary>
        /// The wrapper is created on the first Log call rather than in a constructor, and it is
        /// then reused for the life of the instance.
        /// </summary>
        LogWrapper _logWrapper = null;
        #region IActivityRuntime Members

        /// <summary>
        /// No setup is done here; apart from the log wrapper, the activity keeps no state between
        /// calls.
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {

        }

        /// <summary>
        /// Reports the composite task as complete without looking at its context or output.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.ECTS_COMPLETE;
        }

        /// <summary>
        /// Returns ETS_COMPLETE on every normal return, including when the service, the parameter
        /// or the entity type doesn't match. Failures surface only as exceptions from the lookups,
        /// the conversions or the XML parsing.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");
            /* InDesign variables:
             * Name='FieldName'
             * Name='Value'
             */

            CDmsService oDmsService = null;
            IService oService = null;
            IProcessInstanceContext procCtx = null;
            IParameterValue paramValue = null;
            XmlDocument xmldoc = null;
            string sType = string.Empty;
            int iDBID = 0;
            string sPath = string.Empty;
            int iDBtype = 0;
            CCredentials oCred = null;

            // When the runtime has no DmsService, the whole lookup is skipped, VALUE is left
            // untouched and procCtx stays null, which is why the final log line reads procCtx
            // through the null-conditional operator.
            oService = vRuntime.GetService("DmsService");
            if (oService != null)
            {
                procCtx = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                Log(LogType.Info, null, null, "Process Name {0} started on {1} by {2}",
                    procCtx.ProcessName, procCtx.StartedOn, procCtx.InitiatorName);
                // Only the first process parameter is examined. It must be a non-null DMS object
                // reference, with the lookup type compared after lowercasing, and its value must
                // be the XML text.
                if (procCtx.Parameters.Count > 0)
                {
                    paramValue = procCtx.Parameters.Item(0);
                    if (paramValue.LookupType.ToLower() == "dms.object" && !paramValue.IsNull)
                    {
                        oDmsService = (CDmsService)oService;
                        xmldoc = new XmlDocument();
                        xmldoc.LoadXml(Convert.ToString(paramValue.Value));
                        // The XPath // takes the first dmsobject element anywhere in the document.
                        // Its entitytype, dbid, dbpath and dbtype attributes must be present, and
                        // dbid and dbtype must hold integer text, or Convert.ToInt32 throws.
                        XmlNode rootNode = xmldoc.SelectSingleNode("//dmsobject");
                        sType = rootNode.Attributes.GetNamedItem("entitytype").InnerText;
                        iDBID = Convert.ToInt32(rootNode.Attributes.GetNamedItem("dbid").InnerText);
                        sPath = rootNode.Attributes.GetNamedItem("dbpath").InnerText;
                        iDBtype = Convert.ToInt32(rootNode.Attributes.GetNamedItem("dbtype").InnerText);
                        // A dbid of -1 skips the database work entirely and leaves VALUE
                        // unchanged.
                        if (iDBID != -1)
                        {
                            // A fresh CCredentials instance is passed to OpenDB, and the local
                            // reference is dropped right after.
                            oCred = new CCredentials();
                            oDmsService.OpenDB(iDBID, oCred);
                            oCred = null;
                            // The try starts after OpenDB, so CloseDB runs only for a database
                            // that was opened, and it still runs when a processor throws because a
                            // field is missing or a value won't convert.
                            try
                            {
                            // Entity types are matched case-insensitively; any type other than
                            // document, stackitem or record series falls through and nothing is
                            // read.
                            if (string.Compare(sType, DOC_ENTITY, true) == 0)
                            {
                                this.ProcessDocument(xmldoc, oDmsService, vTaskContext);
                            }
                            else if (string.Compare(sType, "stackitem", true) == 0)
                            {
                                this.ProcessStack(xmldoc, oDmsService, vTaskContext);
                            }
                            else if (string.Compare(sType, RECORDSERIES_ENTITY, true) == 0)
                            {
                                this.ProcessRecordSeries(xmldoc, oDmsService, vTaskContext);
                            }
                            }
                            finally
                            {
                                oDmsService.CloseDB();
                            }
                        }
                    }
                    paramValue = null;
                }
            }
            // This trace line reads the NAME and FIELDNAME properties and the VALUE parameter from
            // the task context, so it shows whatever VALUE holds after the processors have run.
            Log(LogType.Verbose, null, null, string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Field Name={5}|Field Value={6}",
                procCtx?.ProcessName,
                procCtx?.ProcessID,
                "GetNumericFieldValue",
                vTaskContext.Properties.Item("NAME").Value,
                vTaskContext.ResourceName, vTaskContext.Properties.Item("FIELDNAME").Value,
                vTaskContext.ParameterValues.Item("VALUE").Value));
            Log(LogType.Info, null, null, "Result: {0}", EnumTaskStatus.ETS_COMPLETE);
            Log(LogType.Debug, null, null, "END");
            return EnumTaskStatus.ETS_COMPLETE;
        }

        /// <summary>
        /// For each document listed under documents, finds the entity that holds the field and
        /// stores the field's value as a DateTime in VALUE. A FIELDNAME with no dot, or one
        /// starting with self., reads the document itself; any other dotted prefix reads the
        /// document's parent data entity instead.
        /// </summary>
        private void ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");
            CDmsEntity oEntity = null;
            IAttribute oAttribute = null;
            int iEntityID = 0;
            int iDataEntityID = 0;
            string sFieldName = string.Empty;
            XmlNode docsNode = poxmldoc.SelectSingleNode("//documents");
            if (docsNode == null)
            {
                return;
            }
            // One CLookup is reused for every lookup in the loop, so all three of its properties
            // are set again before each call.
            CLookup oLkup = new CLookup();
            foreach (XmlNode xmlnode in docsNode.ChildNodes)
            {
                iEntityID = Convert.ToInt32(xmlnode.Attributes.GetNamedItem("id").InnerText);



                oLkup.EntityID = iEntityID;
                oLkup.EntityType = DOC_ENTITY;
                // A negative id selects modAppConstatns.ETC_DRAFT and any other id selects
                // ETC_DOCUMENT. This first fetch serves to read DocTypeCode and the parent links.
                oLkup.EntityTypeCode = (iEntityID < 0 ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT);
                oEntity = poDmsService.GetDocEntityByID(oLkup);
                if (oEntity != null)
                {
                    // FIELDNAME is lowercased and trimmed, so ' Self.DueDate ' becomes
                    // 'self.duedate'.
                    sFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogType.Info, null, null, "Get value of field: {0}", sFieldName);
                    // Appending a dot makes the bare word 'self' count as self too. 'duedate' (no
                    // dot) and 'self.duedate' take this branch, while 'parent.duedate' takes the
                    // else branch.
                    if ((sFieldName + ".").ToLower().StartsWith("self.") || sFieldName.ToLower().IndexOf(".") < 0)
                    {
                        oAttribute = oEntity.Attributes[ATTR_DOCTYPE];
                        // When DocTypeCode is anything but 2, the document is fetched again with
                        // its DocTypeCode as the type code, negated for a negative id; for
                        // example, id -15 with code 7 is looked up as type -7. With code 2, the
                        // entity from the first fetch is used as it is.
                        if (Convert.ToDouble(oAttribute.Value) != 2d)
                        {
                            oLkup.EntityID = iEntityID;
                            oLkup.EntityType = DOC_ENTITY;
                            oAttribute = oEntity.Attributes[ATTR_DOCTYPE];
                            oLkup.EntityTypeCode = (iEntityID < 0 ? -1 * Convert.ToInt32(oAttribute.Value) : Convert.ToInt32(oAttribute.Value));
                            oEntity = poDmsService.GetDocEntityByID(oLkup);
                        }
                    }
                    else
                    {
                        // If the document has no parent data entity id, oEntity stays the document
                        // and the field is read from the document itself.
                        oAttribute = oEntity.Attributes[ATTR_DATAENTITY_ID];

                        if (!oAttribute.IsNullValue)
                        {

                            iDataEntityID = Convert.ToInt32(oAttribute.Value);
                            oLkup.EntityID = iDataEntityID;
                            oLkup.EntityType = DATA_ENTITY;
                            oAttribute = oEntity.Attributes[ATTR_DATAENTITY_TYPE];
                            oLkup.EntityTypeCode = Convert.ToInt32(oAttribute.Value);
                            // The parent is looked up with ParentDataEntityObjectID as the id and
                            // ParentDataEntityTypeCode as the type code. If that lookup returns
                            // null, this document is skipped and VALUE is not touched.
                            oEntity = poDmsService.GetDataEntityByID(oLkup);
                        }
                    }
                    if (oEntity != null)
                    {
                        // Only the text after the first dot is kept, so 'parent.closedate' reads
                        // 'closedate' and 'a.b.c' reads 'b.c'.
                        if (sFieldName.IndexOf('.') >= 0) { sFieldName = sFieldName.Substring(sFieldName.IndexOf('.') + 1); }
                        Log(LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oEntity.TypeName, oEntity.Id, oEntity.TypeCode);
                        // The attribute indexer is keyed by the lowercased name. A null result is
                        // treated as a missing field and aborts the whole activity with an
                        // exception.
                        oAttribute = oEntity.Attributes[sFieldName];
                        if (oAttribute == null)
                        {
                            Log(LogType.Error, null, null, "Field with name {0} does not exist.", sFieldName);
                            throw new Exception($"Field with name {sFieldName} does not exist.");
                        }
                        if (!oAttribute.IsNullValue)
                        {
                            // Convert.ToDateTime throws if the stored value can't be converted to
                            // a DateTime; a null attribute value is written to VALUE as null
                            // instead.
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToDateTime(oAttribute.Value);
                            Log(LogType.Info, null, null, "Field value: {0}", oAttribute.Value);
                        }
                        else
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            Log(LogType.Info, null, null, "Field value: null");
                        }
                        oAttribute = null;
                        oEntity = null;
                    }
                }
            }
            Log(LogType.Debug, null, null, "END");
        }

        /// <summary>
        /// For each record series under recordserieslist, reads the field from the series itself
        /// when the name has no dot or a self. prefix. With a parent. prefix, it reads the field
        /// from the retention label the series references. Any other dotted prefix writes nothing
        /// for that series, and this method does not log.
        /// </summary>
        private void ProcessRecordSeries(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            CDmsEntity oEntity = null;
            IAttribute oAttribute = null;
            int iEntityID = 0;
            int iEntityType = 0;
            string sFieldName = string.Empty;
            XmlNode docsNode = poxmldoc.SelectSingleNode("//recordserieslist");
            if (docsNode == null)
            {
                return;
            }
            CLookup oLkup = new CLookup();
            foreach (XmlNode xmlnode in docsNode.ChildNodes)
            {
                iEntityID = Convert.ToInt32(xmlnode.Attributes.GetNamedItem("id").InnerText);
                // Each child needs integer id and typecode attributes, which together identify the
                // record series.
                iEntityType = Convert.ToInt32(xmlnode.Attributes.GetNamedItem("typecode").InnerText);
                oLkup.EntityID = iEntityID;
                oLkup.EntityType = RECORDSERIES_ENTITY;
                oLkup.EntityTypeCode = iEntityType;
                oEntity = poDmsService.GetRecordSeriesById(oLkup);
                if (oEntity != null)
                {
                    sFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    if ((sFieldName + ".").ToLower().StartsWith("self.") || sFieldName.ToLower().IndexOf(".") < 0)
                    {
                        if (sFieldName.IndexOf('.') >= 0) { sFieldName = sFieldName.Substring(sFieldName.IndexOf('.') + 1); }
                        oAttribute = oEntity.Attributes[sFieldName];
                        if (oAttribute == null)
                        {
                            throw new Exception($"Field with name {sFieldName} does not exist.");
                        }
                        if (!oAttribute.IsNullValue)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToDateTime(oAttribute.Value);
                        }
                        else
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                        }
                        oAttribute = null;
                        oEntity = null;
                    }
                    else if ((sFieldName + ".").ToLower().StartsWith("parent."))
                    {
                        // Strips the 'parent.' prefix, so 'parent.expirydate' reads 'expirydate'
                        // from the label.
                        if (sFieldName.IndexOf('.') >= 0) { sFieldName = sFieldName.Substring(sFieldName.IndexOf('.') + 1); }
                        // The series' Retention Label attribute holds the label's id. A missing or
                        // null attribute clears VALUE and moves on to the next series.
                        oAttribute = oEntity.Attributes[ATTR_RETENTIONLABEL];
                        if (oAttribute == null || oAttribute.IsNullValue)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            continue;
                        }
                        oLkup.EntityID = Convert.ToInt32(oAttribute.Value);
                        oLkup.EntityType = RETENTIONLABEL_ENTITY;
                        // The label is fetched with the fixed type code 57 and the id taken from
                        // the series.
                        oLkup.EntityTypeCode = 57;
                        oEntity = poDmsService.GetRetentionLabelById(oLkup);
                        // An unresolved label clears VALUE rather than throwing, whereas a missing
                        // field on a resolved label throws below.
                        if (oEntity == null)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            continue;
                        }
                        oAttribute = oEntity.Attributes[sFieldName];
                        if (oAttribute == null)
                        {
                            throw new Exception($"Field with name {sFieldName} does not exist.");
                        }
                        if (!oAttribute.IsNullValue)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToDateTime(oAttribute.Value);
                        }
                        else
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                        }
                        oAttribute = null;
                        oEntity = null;
                    }
                }
            }
        }

        /// <summary>
        /// For each data entity under stack, reads the field from that entity when the name has no
        /// dot or a self. prefix. For any other dotted prefix, reads it from every document whose
        /// parent links point at that entity.
        /// </summary>
        private void ProcessStack(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");
            CDmsEntity oEntity = null;
            IAttribute oAttribute = null;
            int iEntityID = 0;
            int iDataEntityTypeCode = 0;
            string sFieldName = string.Empty;
            CDmsQuery oQuery = null;
            CDmsEntityCollection loEntities = null;
            XmlNode docsNode = poxmldoc.SelectSingleNode("//stack");
            if (docsNode == null)
            {
                return;
            }
            CLookup oLkup = new CLookup();
            foreach (XmlNode xmlnode in docsNode.ChildNodes)
            {
                iEntityID = Convert.ToInt32(xmlnode.Attributes.GetNamedItem("id").InnerText);
                // The id and typecode from the XML are used directly for the data entity lookup,
                // and again later as the parent criteria for its documents.
                iDataEntityTypeCode = Convert.ToInt32(xmlnode.Attributes.GetNamedItem("typecode").InnerText);
                oLkup.EntityID = iEntityID;
                oLkup.EntityType = DATA_ENTITY;
                oLkup.EntityTypeCode = iDataEntityTypeCode;
                oEntity = poDmsService.GetDataEntityByID(oLkup);
                if (oEntity != null)
                {
                    Log(LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oEntity.TypeName, oEntity.Id, oEntity.TypeCode);
                    sFieldName = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogType.Info, null, null, "FieldName: {0}", sFieldName);
                    if ((sFieldName + ".").ToLower().StartsWith("self.") || sFieldName.ToLower().IndexOf(".") < 0)
                    {
                        if (sFieldName.IndexOf('.') >= 0) { sFieldName = sFieldName.Substring(sFieldName.IndexOf('.') + 1); }
                        oAttribute = oEntity.Attributes[sFieldName];
                        if (oAttribute == null)
                        {
                            Log(LogType.Error, null, null, "Field with name {0} does not exist.", sFieldName);
                            throw new Exception($"Field with name {sFieldName} does not exist.");
                        }
                        if (!oAttribute.IsNullValue)
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToDateTime(oAttribute.Value);
                            Log(LogType.Info, null, null, "Field value: {0}", oAttribute.Value);
                        }
                        else
                        {
                            poTaskContext.ParameterValues.Item("VALUE").Value = null;
                            Log(LogType.Info, null, null, "Field value: null");
                        }
                        oAttribute = null;
                        oEntity = null;
                    }
                    else
                    {
                        // Any prefix, such as 'child.', is stripped; the text of the prefix itself
                        // is not checked here.
                        if (sFieldName.IndexOf('.') >= 0) { sFieldName = sFieldName.Substring(sFieldName.IndexOf('.') + 1); }

                        oQuery = new CDmsQuery();
                        // The query selects from tblDocument with maxrows -1 and has two
                        // conditions, on ParentDataEntityObjectID and ParentDataEntityTypeCode,
                        // whose values are the stack item's id and typecode. Only those two
                        // integers are spliced into the XML.
                        oQuery.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\"><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"ParentDataEntityObjectID\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + iEntityID.ToString() + "</condition><condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + iDataEntityTypeCode.ToString()  + "</condition></conditions></conditionexpression></criteria><joins/><orderby/><parameters/></query>";
                        loEntities = poDmsService.GetMultipleDocEntities(oQuery);
                        oQuery = null;
                        // When no documents are returned, VALUE is left unchanged for this stack
                        // item.
                        if (loEntities.Count > 0)
                        {
                            // Each document overwrites VALUE in turn, so the last document
                            // returned decides the result; for example, three documents holding
                            // D1, D2 and null leave VALUE null.
                            foreach (CDmsEntity oDocEntity in loEntities)
                            {
                                oAttribute = oDocEntity.Attributes[ATTR_DOCTYPE];
                                oLkup.EntityID = oDocEntity.Id;
                                oLkup.EntityType = DOC_ENTITY;
                                // Each document is re-fetched with its DocTypeCode as the type
                                // code, negated when its id is negative, the same rule as the
                                // re-fetch in ProcessDocument.
                                oLkup.EntityTypeCode = oLkup.EntityID < 0 ? -1 * Convert.ToInt32(oAttribute.Value) : Convert.ToInt32(oAttribute.Value);
                                oEntity = poDmsService.GetDocEntityByID(oLkup);
                                Log(LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oEntity.TypeName, oEntity.Id, oEntity.TypeCode);
                                oAttribute = oEntity.Attributes[sFieldName];
                                if (oAttribute == null)
                                {
                                    Log(LogType.Error, null, null, "Field with name {0} does not exist.", sFieldName);
                                    throw new Exception($"Field with name {sFieldName} does not exist.");
                                }
                                if (!oAttribute.IsNullValue)
                                {
                                    poTaskContext.ParameterValues.Item("VALUE").Value = Convert.ToDateTime(oAttribute.Value);
                                    Log(LogType.Info, null, null, "Field value: {0}", oAttribute.Value);
                                }
                                else
                                {
                                    poTaskContext.ParameterValues.Item("VALUE").Value = null;
                                    Log(LogType.Info, null, null, "Field value: null");
                                }
                                oAttribute = null;
                                oEntity = null;
                            }
                        }
                        loEntities = null;
                    }
                }
            }
            Log(LogType.Debug, null, null, "END");
        }
        /// <summary>
        /// Creates the LogWrapper on first use and reuses it for this instance. Because args is a
        /// params array, a call with no extra arguments passes an empty array rather than null, so
        /// the second overload is reached only when null is passed explicitly.
        /// </summary>
        private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");
            }
            if (args != null)
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
                return;
            }
            _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
        }
        #endregion
    }
}
