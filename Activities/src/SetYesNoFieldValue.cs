/*
 * Sets one yes/no field on document-management entities named by a workflow's first process
 * parameter, using the field name and value configured on the running task. Execute parses that
 * parameter as XML, opens the database it names, and sends the XML to one of three processors
 * according to its entity type: documents, stack items or record series. Each processor looks up
 * every listed entity, resolves which entity actually owns the field, writes the value and saves
 * that entity at once, one by one. The database stays open for the whole pass and is closed in a
 * finally block, so a failure part-way leaves earlier saves in place. All logging goes through one
 * lazily created wrapper shared by every method.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using wkflib;
using LibDmsSvr20;
using LogHelper;

namespace Activities
{
    /// <summary>
    /// Workflow activity the engine calls through IActivityRuntime; it keeps no state between runs
    /// apart from the log wrapper.
    /// </summary>
    public class SetYesNoFieldValue : IActivityRuntime
    {
        #region constants

        /* LIST OF ALL ENTITIES */
        private const string RETENTIONLABEL_ENTITY = "RetentionLabel";
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";
        
        /* DOC BASIC ATTRIBUTES */
        private const string ATTR_DOCID = "OID";
        private const string ATTR_DOCNAME = "DocumentTitle";
        private const string ATTR_DATAENTITY_TYPE = "ParentDataEntityTypeCode";
        private const string ATTR_DATAENTITY_ID = "ParentDataEntityObjectID";
        private const string ATTR_FILENAME = "FileName";
        private const string ATTR_STOREID = "FileStoreID";
        private const string ATTR_DOCSTATE = "DocState";
        private const string ATTR_DOCVER = "Version";
        /// <summary>
        /// Document type code, read both to decide whether a document must be re-fetched by its own
        /// type and to build that lookup.
        /// </summary>
        private const string ATTR_DOCTYPE = "DocTypeCode";
        #endregion

        #region members

        /// <summary>
        /// Created on the first Log call and reused for the life of the instance.
        /// </summary>
        private LogWrapper _logWrapper = null;

        #endregion

        #region IActivityRuntime Implementation

        /// <summary>
        /// Initialize any global variables
        /// </summary>
        void IActivityRuntime.Initialize(wkflib.IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
        }

        /// <summary>
        /// Called by the Workflow Engine to evaluate a composite task
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            // Nothing is evaluated here; a composite task is reported complete at once.
            return EnumCompositeTaskStatus.COMPOSITETASKSTATUS_COMPLETE;
        }

        /// <summary>
        /// Called by the Workflow Engine to run this task
        /// </summary>
        /// <returns>a task status code</returns>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            // Execute always returns TASKSTATUS_COMPLETE when it returns normally; failures reach
            // the engine only as exceptions thrown from the processors or the XML parsing.
            Log(LogType.TRACE, null, null, "BEGIN");
            CDmsService _oDmsService = null;
            IProcessInstanceContext _oProcessContext = null;
            IParameterValue _oParameter = null;
            XmlDocument _pxmldoc = null;
            string _entitytype = string.Empty;
            int _dbid = 0;
            string _dbpath = string.Empty;
            CCredentials _oCredentials = null;
            
            // Without a service registered as "DmsService" no entity is touched, but the summary
            // log below still runs.
            IService vService = vRuntime.GetService("DmsService");
            if (vService != null)
            {
                _oProcessContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                Log(LogType.DEBUG, null, null, "Process Name {0} started on {1} by {2}", _oProcessContext.ProcessName, _oProcessContext.StartedOn, _oProcessContext.InitiatorName);
                // Only the first process parameter is ever examined; any further parameters are
                // ignored.
                if (_oProcessContext.Parameters.Count > 0)
                {
                    _oParameter = _oProcessContext.Parameters.Item(0);
                    // The lookup type is compared in lower case, so "DMS.Object" also matches; a
                    // null value skips processing.
                    if (_oParameter.LookupType.ToLower() == "dms.object" && !_oParameter.IsNull)
                    {
                        _oDmsService = (CDmsService)vService;
                        _pxmldoc = new XmlDocument();
                        // The parameter value must be XML containing a dmsobject element with
                        // entitytype, dbid, dbpath and dbtype attributes; GetNamedItem returns
                        // null for a missing attribute, so reading its InnerText then throws.
                        _pxmldoc.LoadXml(Convert.ToString(_oParameter.Value));
                        XmlNode _object = _pxmldoc.SelectSingleNode("//dmsobject");
                        _entitytype = _object.Attributes.GetNamedItem("entitytype").InnerText;
                        _dbid = Convert.ToInt32(_object.Attributes.GetNamedItem("dbid").InnerText);
                        _dbpath = _object.Attributes.GetNamedItem("dbpath").InnerText;
                        int _dbtype = Convert.ToInt32(_object.Attributes.GetNamedItem("dbtype").InnerText);
                        // A dbid of -1 skips opening the database and all updates, yet the task
                        // still completes.
                        if (_dbid != -1)
                        {
                            _oCredentials = new CCredentials();
                            // OpenDB sits outside the try, so if it throws CloseDB is not called;
                            // once it succeeds, CloseDB runs even when a processor throws.
                            _oDmsService.OpenDB(_dbid, _oCredentials);
                            try
                            {
                            _oCredentials = null;
							Log(LogType.DEBUG, null, null, "EntityType: {0}", _entitytype);
							 // Comparisons ignore case; an entity type other than document,
							 // stackitem or recordseries opens and closes the database without
							 // changing anything.
							 if (string.Compare(_entitytype, "document", true) == 0)
                            {
                                // ProcessDoc
                                ProcessDocument(_pxmldoc, _oDmsService, vTaskContext);
                            }
                            else if ( string.Compare(_entitytype, "stackitem", true) == 0)
                            {
                                // ProcessStack
                                ProcessStack(_pxmldoc, _oDmsService, vTaskContext);
                            }
                            else if ( string.Compare(_entitytype, "recordseries", true) == 0)
                            {
                                // ProcessRecordSeries
                                ProcessRecordSeries(_pxmldoc, _oDmsService, vTaskContext);
                            }
                            }
                            finally
                            {
                                _oDmsService.CloseDB();
                            }
                        }
                    }
                    _oParameter = null;
                }
            }
                        
            // Reads NAME, FIELDNAME and VALUE from the task for the summary line on every path,
            // including runs where nothing was updated; the null-conditional access covers a
            // process context that was never fetched.
            Log(LogType.INFO, null, null, $"WkfInstanceName={_oProcessContext?.ProcessName}|WkfInstanceID={_oProcessContext?.ProcessID}|Activity={"SetYesNoFieldValue"}({vTaskContext.Properties.Item("NAME").Value})|User={vTaskContext.ResourceName}|Field Name={vTaskContext.Properties.Item("FIELDNAME").Value}|Field Value={vTaskContext.ParameterValues.Item("VALUE").Value}");
            Log(LogType.DEBUG, null, null, "Result: {0}", EnumTaskStatus.TASKSTATUS_COMPLETE);
            Log(LogType.TRACE, null, null, "END");
            return EnumTaskStatus.TASKSTATUS_COMPLETE;
        }

        #endregion

        #region private members

        /// <summary>
        /// Handles each child of the documents element: the field goes on the document itself for
        /// "self.x" or a bare "x", otherwise on the document's parent data entity.
        /// </summary>
        private void ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.TRACE, null, null, "BEGIN");

            CDmsEntity _document = null;
            IAttribute _oAttribute = null;
            int _docID = 0;
            int _dataEntityDefID = 0;
            string _sfieldname = string.Empty;

            // An XML parameter without a documents element updates nothing.
            XmlNode _docs = poxmldoc.SelectSingleNode("//documents");
            if (_docs == null)
                return;

            // Loop through all documents
            CLookup _lookup = new CLookup();
            // Each child must carry a numeric id attribute, or Convert.ToInt32 throws and stops
            // the remaining documents.
            foreach (XmlNode _pxdoc in _docs.ChildNodes)
            {
                _docID = Convert.ToInt32(_pxdoc.Attributes.GetNamedItem("id").InnerText);
                _lookup.EntityID = _docID;
                _lookup.EntityType = DOC_ENTITY;
                // A negative id is looked up with the draft type code and any other id with the
                // document type code.
                _lookup.EntityTypeCode = (_docID < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;
                Log(LogType.DEBUG, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", _lookup.EntityType, _lookup.EntityID, _lookup.EntityTypeCode);
                _document = poDmsService.GetDocEntityByID(_lookup);
                if (_document != null)
                {
                    // The field name is lower-cased and trimmed, so the attribute lookup below
                    // uses the lower-case name; it is re-read for every document but is the same
                    // each time.
                    _sfieldname = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogType.DEBUG, null, null, "FieldName: {0}", _sfieldname);
                    // Example: "Approved" and "self.Approved" take this branch and stay on the
                    // document; "Invoice.Approved" has a dot without the self prefix and goes to
                    // the parent data entity instead.
                    if (_sfieldname.ToLower().StartsWith("self.") || _sfieldname.ToLower().IndexOf(".") < 0)
                    {
                        _oAttribute = _document.Attributes[ATTR_DOCTYPE];
                        // When the type code is not 2, the document is fetched again under its own
                        // type code so the attributes of that type are available.
                        if (Convert.ToDouble(_oAttribute.Value) != 2)
                        {
                            //get the correct version
                            _lookup.EntityID = _docID;
                            _lookup.EntityType = DOC_ENTITY;
                            _oAttribute = _document.Attributes[ATTR_DOCTYPE];
                            // The type code is negated for negative ids, following the same sign
                            // rule as the first lookup; for example id -5 with DocTypeCode 7 is
                            // fetched with type code -7.
                            _lookup.EntityTypeCode = (_docID < 0) ? -1 * Convert.ToInt32(_oAttribute.Value) : Convert.ToInt32(_oAttribute.Value);
                            _document = poDmsService.GetDocEntityByID(_lookup);
                        }
                    }
                    else
                    {
                        // Use document to get data entity
                        _oAttribute = _document.Attributes[ATTR_DATAENTITY_ID];
                        // A document without a parent data entity id is dropped here, so the block
                        // below is skipped and nothing is saved or logged for it.
                        if (!_oAttribute.IsNullValue)
                        {
                            _dataEntityDefID = Convert.ToInt32(_oAttribute.Value);
                            _lookup.EntityID = _dataEntityDefID;
                            _lookup.EntityType = DATA_ENTITY;
                            _oAttribute = _document.Attributes[ATTR_DATAENTITY_TYPE];
                            _lookup.EntityTypeCode = Convert.ToInt32(_oAttribute.Value);
                            _document = poDmsService.GetDataEntityByID(_lookup);
                        }
                        else
                        {
                            _document = null;
                        }
                    }
                    // A null here means a re-fetch failed or there was no parent entity; the
                    // document is then skipped without an error.
                    if (_document != null)
                    {
                        Log(LogType.DEBUG, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", _document.TypeName, _document.Id, _document.TypeCode);
                        // Only text after the first dot is kept, so "invoice.approved" becomes
                        // "approved" and "self.a.b" becomes "a.b".
                        if (_sfieldname.IndexOf('.') >= 0)
                        {
                            // If long form is given, remove the entity name as we are making the call on 'Document' object.
                            // Short form, i.e. no dot ('.') sign, also works.
                            _sfieldname = _sfieldname.Substring(_sfieldname.IndexOf('.') + 1);
                        }
                        // The attribute is taken from whichever entity was resolved above, the
                        // document or its data entity.
                        _oAttribute = _document.Attributes[_sfieldname];
                        if (_oAttribute == null)
                        {
                            Log(LogType.ERROR, null, null, "Field with name {0} does not exist.", _sfieldname);
                            // Throwing here abandons the remaining documents, while ones already
                            // saved in earlier passes stay saved.
                            throw new Exception(string.Format("Field with name {0} does not exist.", _sfieldname));
                        }
                        // A blank or whitespace VALUE clears the field to null; otherwise
                        // Convert.ToBoolean accepts "true" or "false" in any case, and text such
                        // as "yes" throws a FormatException.
                        if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length > 0)
                        {
                            _oAttribute.Value = Convert.ToBoolean(poTaskContext.ParameterValues.Item("VALUE").Value);
                            Log(LogType.DEBUG, null, null, "Field value: {0}", _oAttribute.Value);
                        }
                        else
                        {
                            _oAttribute.Value = null;
                            Log(LogType.DEBUG, null, null, "Field value: null");
                        }
                        // The entity's TypeName decides the save call, since the entity may now be
                        // the parent data entity rather than the document.
                        if (_document.TypeName == DOC_ENTITY)
                        {
                            poDmsService.UpdateDocEntity(_document);
                        }
                        else
                        {
                            poDmsService.UpdateDataEntity(_document);
                        }
                        Log(LogType.DEBUG, null, null, "Entity Field updated in DB");
                        _oAttribute = null;
                        _document = null;
                    }
                }
                else
                {
                    // A missing document is only logged, and the loop moves on to the next id.
                    Log(LogType.DEBUG, null, null, "DocumentID: {0} not found", _docID);
                }
            }
            Log(LogType.TRACE, null, null, "END");
        }

        /// <summary>
        /// Updates each record series listed under recordserieslist, looked up by its id and
        /// typecode attributes; only a bare field name or one prefixed "self." is applied.
        /// </summary>
        private void ProcessRecordSeries(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.TRACE, null, null, "BEGIN");
            
            CDmsEntity _document = null;
            IAttribute _oAttribute = null;
            int _docID = 0;
            int _typeCode = 0;
            string _sfieldname = string.Empty;

            // Without a recordserieslist element nothing is updated.
            XmlNode _docs = poxmldoc.SelectSingleNode("//recordserieslist");
            if (_docs == null)
                return;

            // Loop through all record series
            CLookup _lookup = new CLookup();
            foreach (XmlNode _pxdoc in _docs.ChildNodes)
            {
                _docID = Convert.ToInt32(_pxdoc.Attributes.GetNamedItem("id").InnerText);
                _typeCode = Convert.ToInt32(_pxdoc.Attributes.GetNamedItem("typecode").InnerText);
                _lookup.EntityID = _docID;
                _lookup.EntityType = RECORDSERIES_ENTITY;
                _lookup.EntityTypeCode = _typeCode;
                Log(LogType.DEBUG, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", _lookup.EntityType, _lookup.EntityID, _lookup.EntityTypeCode);
                _document = poDmsService.GetRecordSeriesById(_lookup);
                if (_document != null)
                {
                    Log(LogType.DEBUG, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", _document.TypeName, _document.Id, _document.TypeCode);
                    _sfieldname = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogType.DEBUG, null, null, "FieldName: {0}", _sfieldname);
                    // A field name with any other prefix, such as "parent.flag", matches no branch
                    // here, so the series is neither changed nor saved.
                    if (_sfieldname.ToLower().StartsWith("self.") || _sfieldname.ToLower().IndexOf(".") < 0)
                    {
                        if (_sfieldname.IndexOf('.') >= 0)
                        {
                            // If long form is given, remove the entity name as we are making the call on 'Document' object.
                            // Short form, i.e. no dot ('.') sign, also works.
                            _sfieldname = _sfieldname.Substring(_sfieldname.IndexOf('.') + 1);
                        }
                        // The attribute name after stripping must exist on the record series, or
                        // the whole run aborts below.
                        _oAttribute = _document.Attributes[_sfieldname];
                        if (_oAttribute == null)
                        {
                            Log(LogType.ERROR, null, null, "Field with name {0} does not exist.", _sfieldname);
                            throw new Exception(string.Format("Field with name {0} does not exist.", _sfieldname));
                        }
                        // Same value rule as for documents: blank clears the field, otherwise the
                        // text must parse as a boolean.
                        if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length > 0)
                        {
                            _oAttribute.Value = Convert.ToBoolean(poTaskContext.ParameterValues.Item("VALUE").Value);
                            Log(LogType.DEBUG, null, null, "Field value: {0}", _oAttribute.Value);
                        }
                        else
                        {
                            _oAttribute.Value = null;
                            Log(LogType.DEBUG, null, null, "Field value: null");
                        }
                        // Each series is saved as soon as its field is set, so series earlier in
                        // the list keep their change if a later one fails.
                        poDmsService.UpdateRecordSeriesEntity(_document);
                        Log(LogType.DEBUG, null, null, "Record series Field updated in DB");
                        _oAttribute = null;
                        _document = null;
                    }
                }
            }
            Log(LogType.TRACE, null, null, "END");
        }
        /// <summary>
        /// Handles each stack item: "self.x" or a bare "x" updates the stack item's own data
        /// entity, while any other prefix updates every document attached to that item.
        /// </summary>
        private void ProcessStack(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.TRACE, null, null, "BEGIN");
            
            CDmsEntity _document = null;
            IAttribute _oAttribute = null;
            int _dataEntityDefID = 0;
            int _typeCode = 0;
            string _sfieldname = string.Empty;
            CDmsQuery _oQuery2 = null;
            CDmsEntityCollection _oDocColl2 = null;

            // Without a stack element nothing is updated.
            XmlNode _docs = poxmldoc.SelectSingleNode("//stack");
            if (_docs == null)
                return;

            // Loop through all stack items
            CLookup _lookup = new CLookup();
            foreach (XmlNode _pxdoc in _docs.ChildNodes)
            {
                // Each child needs numeric id and typecode attributes; together they identify the
                // data entity and are reused below to find its documents.
                _dataEntityDefID = Convert.ToInt32(_pxdoc.Attributes.GetNamedItem("id").InnerText);
                _typeCode = Convert.ToInt32(_pxdoc.Attributes.GetNamedItem("typecode").InnerText);
                _lookup.EntityID = _dataEntityDefID;
                _lookup.EntityType = DATA_ENTITY;
                _lookup.EntityTypeCode = _typeCode;
                Log(LogType.DEBUG, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", _lookup.EntityType, _lookup.EntityID, _lookup.EntityTypeCode);
                _document = poDmsService.GetDataEntityByID(_lookup);
                if (_document != null)
                {
                    Log(LogType.DEBUG, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", _document.TypeName, _document.Id, _document.TypeCode);
                    _sfieldname = Convert.ToString(poTaskContext.Properties.Item("FIELDNAME").Value).ToLower().Trim();
                    Log(LogType.DEBUG, null, null, "FieldName: {0}", _sfieldname);
                    // The same field-name rule as the other processors picks between the data
                    // entity itself and its documents.
                    if (_sfieldname.ToLower().StartsWith("self.") || _sfieldname.ToLower().IndexOf(".") < 0)
                    {
                        if (_sfieldname.IndexOf('.') >= 0)
                        {
                            // If long form is given, remove the entity name as we are making the call on 'Document' object.
                            // Short form, i.e. no dot ('.') sign, also works.
                            _sfieldname = _sfieldname.Substring(_sfieldname.IndexOf('.') + 1);
                        }
                        _oAttribute = _document.Attributes[_sfieldname];
                        if (_oAttribute == null)
                        {
                            Log(LogType.ERROR, null, null, "Field with name {0} does not exist.", _sfieldname);
                            throw new Exception(string.Format("Field with name {0} does not exist.", _sfieldname));
                        }
                        if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length > 0)
                        {
                            _oAttribute.Value = Convert.ToBoolean(poTaskContext.ParameterValues.Item("VALUE").Value);
                            Log(LogType.DEBUG, null, null, "Field value: {0}", _oAttribute.Value);
                        }
                        else
                        {
                            _oAttribute.Value = null;
                            Log(LogType.DEBUG, null, null, "Field value: null");
                        }
                        // Stack items are data entities, so they are always saved through
                        // UpdateDataEntity.
                        poDmsService.UpdateDataEntity(_document);
                        Log(LogType.DEBUG, null, null, "Stack Item Field updated in DB");
                        _oAttribute = null;
                        _document = null;
                    }
                    else
                    {
                        // The prefix is stripped so that, for example, "document.approved" is
                        // looked up as "approved" on each attached document.
                        if (_sfieldname.IndexOf('.') >= 0)
                        {
                            // If long form is given, remove the entity name as we are making the call on 'Document' object.
                            // Short form, i.e. no dot ('.') sign, also works.
                            _sfieldname = _sfieldname.Substring(_sfieldname.IndexOf('.') + 1);
                        }
                        _oQuery2 = new CDmsQuery();
                        // The query selects documents whose ParentDataEntityObjectID and
                        // ParentDataEntityTypeCode equal this stack item's id and typecode; both
                        // are integers, so only digits and a minus sign are inserted.
                        _oQuery2.QueryString = "<query entity=\"tblDocument\" maxrows=\"-1\" distinctmode=\"0\" columnset=\"0\"><columnset/><criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions><condition attributename=\"ParentDataEntityObjectID\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + _dataEntityDefID.ToString() + "</condition><condition attributename=\"ParentDataEntityTypeCode\" attributetype= \"0\" operator=\"1\" valuetype=\"0\" valuedatatype = \"2\" >" + _typeCode.ToString() + "</condition></conditions></conditionexpression></criteria><joins/><orderby/><parameters/></query>";
                        _oDocColl2 = poDmsService.GetMultipleDocEntities(_oQuery2);
                        _oQuery2 = null;
                        // A stack item with no attached documents is passed over without any
                        // change or log entry.
                        if (_oDocColl2.Count > 0)
                        {
                            foreach (CDmsEntity _pxdoc2 in _oDocColl2)
                            {
                                _oAttribute = _pxdoc2.Attributes[ATTR_DOCTYPE];
                                _lookup.EntityID = _pxdoc2.Id;
                                _lookup.EntityType = DOC_ENTITY;
                                // As in ProcessDocument, a negative document id is fetched with
                                // its DocTypeCode negated, for example id -12 with type 3 gives
                                // type code -3.
                                _lookup.EntityTypeCode = (_lookup.EntityID < 0) ? -1 * Convert.ToInt32(_oAttribute.Value) : Convert.ToInt32(_oAttribute.Value);
                                Log(LogType.DEBUG, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", _lookup.EntityType, _lookup.EntityID, _lookup.EntityTypeCode);
                                _document = poDmsService.GetDocEntityByID(_lookup);
                                if (_document == null)
                                {
                                    Log(LogType.DEBUG, null, null, "DocumentID: {0} not found", _lookup.EntityID);
                                    // A document that cannot be reloaded is logged and skipped,
                                    // and the remaining documents are still processed.
                                    continue;
                                }
                                _oAttribute = _document.Attributes[_sfieldname];
                                if (_oAttribute == null)
                                {
                                    Log(LogType.ERROR, null, null, "Field with name {0} does not exist.", _sfieldname);
                                    // A missing field on any attached document stops this stack
                                    // item and all later ones; documents already saved keep their
                                    // new value.
                                    throw new Exception(string.Format("Field with name {0} does not exist.", _sfieldname));
                                }
                                if (Convert.ToString(poTaskContext.ParameterValues.Item("VALUE").Value).Trim().Length > 0)
                                {
                                    _oAttribute.Value = Convert.ToBoolean(poTaskContext.ParameterValues.Item("VALUE").Value);
                                    Log(LogType.DEBUG, null, null, "Field value: {0}", _oAttribute.Value);
                                }
                                else
                                {
                                    _oAttribute.Value = null;
                                    Log(LogType.DEBUG, null, null, "Field value: null");
                                }
                                // Each attached document is saved on its own as soon as its field
                                // is set.
                                poDmsService.UpdateDocEntity(_document);
                                Log(LogType.DEBUG, null, null, "Field updated in DB");
                                _oAttribute = null;
                                _document = null;
                            }
                        }
                        _oDocColl2 = null;
                    }
                }
            }

            Log(LogType.TRACE, null, null, "END");
        }
        /// <summary>
        /// Shared logging helper: creates the wrapper on first use and passes the message format
        /// and arguments through to it.
        /// </summary>
        private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (null == _logWrapper) { _logWrapper = new LogWrapper("000000", "WorkflowSDK", ""); }
            // A null argument array is replaced with an empty one before the wrapper is called.
            if (null != args) { _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args); }
            else { _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, new object[]{}); }
        }
        #endregion
    }
}
