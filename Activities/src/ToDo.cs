using LibDmsSvr20;
using System;
using System.Collections.Generic;
using System.Xml;
using wkflib;

namespace Activities
{
    /// <summary>
    /// <b>Activity</b>
    /// <p>ToDo Activity</p>
    /// </summary>
    public class ToDo : IActivityRuntime
    {
        /// <summary>
        /// Entity and attribute names passed to the DMS service; AUDITRECORD_ENTITY is the type
        /// created for every audit record, and COMMENT_ENTITY is used as an attribute name on that
        /// record.
        /// </summary>
        private const string DATA_ENTITY     = "DataEntity";
        private const string DOC_ENTITY      = "Document";
        private const string COMMENT_ENTITY  = "Comment";
        private const string AUDITRECORD_ENTITY = "AuditRecord";

        //workflow group
        private const int EVENT_GROUP_WORKFLOW = 6;

        /// <summary>
        /// Values written into the "Event Result" attribute of an audit record; every AuditEvent
        /// call in this class passes AUDIT_EVENT_SUCCESS.
        /// </summary>
        private const int AUDIT_EVENT_SUCCESS = 1;
        private const int AUDIT_EVENT_FAILURE = 2;
        private const int AUDIT_EVENT_PERMISSION_DENIED = 3;
        private const int AUDIT_EVENT_APPROVED = 4;
        private const int AUDIT_EVENT_REJECTED = 5;

        /// <summary>
        /// Created lazily by Log and then reused for all later log calls on this instance.
        /// </summary>
        private LogHelper.LogWrapper _logWrapper;

        #region IActivityRuntime Members

        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
            string lsComment = string.Empty;
            IProcessInstanceContext loPIContext = null;
            // Auditing defaults to on, so a missing AUDIT_ACTIVITY property still audits; if
            // present, its value must be a bool or the cast throws.
            bool lbEnabled = true;

            // start audit event
            if (vCompositeTaskContext.Properties.Exist("AUDIT_ACTIVITY"))
                lbEnabled = (bool)vCompositeTaskContext.Properties.Item("AUDIT_ACTIVITY").Value;

            if (lbEnabled)
            {
                Log(LogHelper.LogType.Information, null, null, "Audit Enabled");
                loPIContext = vRuntime.GetProcessInstanceContext(vCompositeTaskContext.ProcessID);
                Log(LogHelper.LogType.Information, null, null, "Process Name {0} started on {1} by {2}", loPIContext.ProcessName, loPIContext.StartedOn, loPIContext.InitiatorName);
                lsComment = "CaseID: " + loPIContext.ProcessName + "; ToDo Request: " + vCompositeTaskContext.TaskContextCollection.Count.ToString() + ";";
                AuditEvent(vRuntime, loPIContext, lsComment, "todo_request", AUDIT_EVENT_SUCCESS, loPIContext.InitiatorID);
                Log(LogHelper.LogType.Information, null, null, "Event recorded");
                loPIContext = null;
            }
            //end audit event action
            Log(LogHelper.LogType.Debug, null, null, "END");
        }

        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            Log(LogHelper.LogType.Debug, null, null, "BEGIN");

            EnumCompositeTaskStatus leRet = EnumCompositeTaskStatus.CTS_COMPLETED;
            bool lbEnabled = false;
            string lsComment = string.Empty;
            IProcessInstanceContext loPIContext = null;

            #region Handling when there is no TODO
            // count respond
            int liResponds = 0;
            // Only task contexts whose WorkitemState equals exactly this constant count as
            // responses; any other state is ignored.
            foreach (ITaskContext loItem in vCompositeTaskContext.TaskContextCollection)
            {
                if (loItem.WorkitemState == 134217729)
                {
                    liResponds++;
                }
            }

            Log(LogHelper.LogType.Information, null, null, "vCompositeTaskContext.MaxResources: {0}", vCompositeTaskContext.MaxResources);
            Log(LogHelper.LogType.Information, null, null, "vCompositeTaskContext.MinResponse: {0}", vCompositeTaskContext.MinResponse);
            Log(LogHelper.LogType.Information, null, null, "vCompositeTaskContext.Threshold: {0}", vCompositeTaskContext.Threshold);
            Log(LogHelper.LogType.Information, null, null, "Total Response: {0}", liResponds);

            // allow to pass the ToDo when the minimum response is reached or every task has responded
            if (liResponds >= vCompositeTaskContext.MinResponse || liResponds >= vCompositeTaskContext.TaskContextCollection.Count)
            {
                // With MinResponse 2 and 3 tasks, 1 response returns CTS_CONTINUE and 2 return
                // CTS_COMPLETED; an empty collection, or a MinResponse of 0 or less, completes at
                // once with 0 responses.
                leRet = EnumCompositeTaskStatus.CTS_COMPLETED;
            }
            else
            {
                leRet = EnumCompositeTaskStatus.CTS_CONTINUE;
            }
            // end of customization
            #endregion

            if (leRet == EnumCompositeTaskStatus.CTS_COMPLETED)
            {
                // Unlike the fields declared above, auditing here defaults to on only after
                // completion, so CTS_CONTINUE never writes an audit record.
                lbEnabled = true;
                if (vCompositeTaskContext.Properties.Exist("AUDIT_ACTIVITY"))
                    lbEnabled = (bool)vCompositeTaskContext.Properties.Item("AUDIT_ACTIVITY").Value;

                // start audit event
                if (lbEnabled)
                {
                    Log(LogHelper.LogType.Information, null, null, "Audit event enabled");
                    loPIContext = vRuntime.GetProcessInstanceContext(vCompositeTaskContext.ProcessID);
                    Log(LogHelper.LogType.Information, null, null, "Process Name {0} started on {1} by {2}", loPIContext.ProcessName, loPIContext.StartedOn, loPIContext.InitiatorName);
                    lsComment = "CaseID: " + loPIContext.ProcessName + "; ToDo Request: " + vCompositeTaskContext.TaskContextCollection.Count.ToString() + "; Conformation: " + liResponds.ToString();
                    // No user id is passed, so the audit record's "Audit User" is set to null
                    // rather than to the initiator.
                    AuditEvent(vRuntime, loPIContext, lsComment, "todo_response", AUDIT_EVENT_SUCCESS);
                    Log(LogHelper.LogType.Information, null, null, "Event recorded");
                }
                //end audit event action
            }

            Log(LogHelper.LogType.Information, null, null, "Result: {0}", leRet);
            Log(LogHelper.LogType.Debug, null, null, "END");

            return leRet;
        }

        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogHelper.LogType.Debug, null, null, "BEGIN");

            bool lbEnabled = false;
            EnumTaskStatus leRet = EnumTaskStatus.TS_SUCCESS;
            string lsComment = string.Empty;
            DateTime ldToday = DateTime.Now;

            // Fetched unconditionally because the trace line below and the audit comment both need
            // the process name.
            IProcessInstanceContext loPIContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
            Log(LogHelper.LogType.Information, null, null, "Process Name {0} started on {1} by {2}", loPIContext.ProcessName, loPIContext.StartedOn, loPIContext.InitiatorName);

            // Reads the task's NAME property with Item, so that property is expected to exist on
            // every task context reaching this method.
            Log(LogHelper.LogType.TraceXml, null, null,
                            String.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}",
                            loPIContext.ProcessName,
                            loPIContext.ProcessID,
                            "ToDo", vTaskContext.Properties.Item("NAME").Value,
                            vTaskContext.ResourceName
                ));

            #region agent

            #region action
            // No work is done for the task; the result is fixed to success before auditing.
            leRet = EnumTaskStatus.TS_SUCCESS;
            #endregion action

            #endregion agent

            #region audit event

            lbEnabled = true;
            if (vTaskContext.Properties.Exist("AUDIT_ACTIVITY"))
                lbEnabled = (bool)vTaskContext.Properties.Item("AUDIT_ACTIVITY").Value;

            // start audit event
            if (lbEnabled)
            {
                Log(LogHelper.LogType.Information, null, null, "Audit event enabled");
                lsComment = "CaseID: " + loPIContext.ProcessName + ";";
                // ResourceID becomes the "Audit User"; it must be numeric text, since the audit
                // methods convert it with Convert.ToInt32.
                AuditEvent(vRuntime, loPIContext, lsComment, "todo_conformed", AUDIT_EVENT_SUCCESS, vTaskContext.ResourceID);
                Log(LogHelper.LogType.Information, null, null, "Event recorded");
            }
            #endregion audit event

            Log(LogHelper.LogType.Information, null, null, "Result: {0}", leRet);
            Log(LogHelper.LogType.Debug, null, null, "END");

            return leRet;
        }

        #endregion

        #region Private methods

        #region use to audit object event
        /// <summary>
        /// Resolves which DMS database and objects the process refers to and dispatches to the
        /// matching audit writer; it returns without recording anything when the DMS service is
        /// missing or the first parameter is not a non-null DMS object.
        /// </summary>
        private void AuditEvent(IRuntime poRuntime, IProcessInstanceContext poPIContext, string psComment, string psEvent, int plEventResult, string psUserID = "")
        {
            const string DMS_OBJECT = "dms.object";
            const string DOCUMENT   = "document";
            const string STACK      = "stackitem";

            string lsEntityType = string.Empty;
            int liDatabaseId = 0;

            CCredentials loCred = null;
            IService moDMSService = poRuntime.GetService("DmsService");
            // Without a registered "DmsService" no audit is attempted and the caller is not told.
            if (moDMSService == null) return;

            IParameterValue loParam;
            // Only the first process parameter is inspected; any later parameters are ignored.
            if (poPIContext.Parameters.Count > 0)
            {
                loParam = poPIContext.Parameters.Item(0);

                // The lookup type is compared after ToLower, so "DMS.Object" also matches.
                if (loParam.LookupType.ToLower() == DMS_OBJECT && loParam.IsNull == false)
                {
                    CDmsService loDMSService = (CDmsService)moDMSService;

                    XmlDocument loxmldoc = new XmlDocument();
                    // The parameter value is parsed as XML whose first dmsobject element must
                    // carry entitytype and dbid attributes; a missing attribute throws when its
                    // InnerText is read.
                    loxmldoc.LoadXml(Convert.ToString(loParam.Value));

                    XmlNode mxmlDocuments = loxmldoc.SelectSingleNode("//dmsobject");
                    lsEntityType = mxmlDocuments.Attributes.GetNamedItem("entitytype").InnerText;
                    //Getting DB ID code
                    liDatabaseId = Convert.ToInt32(mxmlDocuments.Attributes.GetNamedItem("dbid").InnerText);
                    // A dbid of -1 skips opening a database and writes no audit record.
                    if (liDatabaseId != -1)
                    {
                        loCred = new CCredentials();
                        // Audit writes below go to this opened database, and CloseDB follows the
                        // dispatch.
                        loDMSService.OpenDB(liDatabaseId, loCred);
                        loCred = null;
                        // Entity types are matched case-insensitively; any type other than
                        // document or stackitem opens and closes the database without writing.
                        if (String.Compare(lsEntityType, DOCUMENT, true) == 0)
                        {
                            AuditDocumentEvent(loxmldoc, loDMSService, psEvent, psComment, plEventResult, psUserID);
                        }
                        else if (String.Compare(lsEntityType, STACK, true) == 0)
                        {
                            AuditStackEvent(loxmldoc, loDMSService, psEvent, psComment, plEventResult, psUserID);
                        }
                        loDMSService.CloseDB();
                    }
                    loxmldoc = null;
                    loDMSService = null;
                }

                loParam = null;
            }
            poPIContext = null;
        }

        /// <summary>
        /// Writes audit records for each document listed under the first documents element, reusing
        /// one audit entity and repointing its "Audit Entity" lookup per document.
        /// </summary>
        private void AuditDocumentEvent(XmlDocument poxmldoc, CDmsService poDmsService, string psAuditEvent, string psComment, int plEventResult, string psUserID = "")
        {
            CDmsEntity loAuditEntity = null;
            CDmsEntity loDocEntity = null;
            CLookupAttribute loMetaAttrAudit = null;
            CLookup loDocLookup = null;

            // retrieve the event code value
            int liAuditCode = poDmsService.GetAuditEventCode(modAppConstatns.ETC_DOCUMENT, psAuditEvent);
            // The event code is looked up once for the document type code; 0 means no code is
            // defined for this event, so nothing is written.
            if (liAuditCode == 0) return;

            XmlNode mxmlDocuments = poxmldoc.SelectSingleNode("//documents");
            if (mxmlDocuments == null) return;

            loAuditEntity = poDmsService.NewDmsEntity(AUDITRECORD_ENTITY);
            loAuditEntity.Id = 0;

            // An empty or null user id leaves "Audit User" null; otherwise the id is parsed as an
            // integer into the lookup.
            if(String.IsNullOrEmpty(psUserID))
                loAuditEntity.Attributes["Audit User"].IsNullValue = true;
            else
            {
                loMetaAttrAudit = (CLookupAttribute)loAuditEntity.Attributes["Audit User"];
                loMetaAttrAudit.EntityID = Convert.ToInt32(psUserID);
                loMetaAttrAudit = null;
            }

            loAuditEntity.Attributes["Event Result"].Value = plEventResult;
            loAuditEntity.Attributes["Event Group"].Value = EVENT_GROUP_WORKFLOW;
            loAuditEntity.Attributes["Event Code"].Value = liAuditCode;
            loAuditEntity.Attributes[COMMENT_ENTITY].Value = psComment;

            #region "loading audit entity node"
            //AUDIT ENTITY NODE
            loMetaAttrAudit = (CLookupAttribute)loAuditEntity.Attributes["Audit Entity"];
            // Each child element needs a numeric id attribute; children whose document cannot be
            // loaded are skipped without writing.
            foreach (XmlNode xmlDoc in mxmlDocuments.ChildNodes)
            {
                loDocLookup = new CLookup();
                loDocLookup.EntityID = Convert.ToInt32(xmlDoc.Attributes.GetNamedItem("id").InnerText);
                loDocLookup.EntityType = DOC_ENTITY;
                // A negative id selects the draft type code and any other id the document type
                // code, e.g. -15 is looked up as a draft and 15 as a document.
                loDocLookup.EntityTypeCode = (loDocLookup.EntityID < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;

                loDocEntity = poDmsService.GetDocEntityByID(loDocLookup);
                if (loDocEntity != null)
                {
                    // since it is retrieved by id, we know entity type code is the ID type
                    loMetaAttrAudit.EntityID = loDocEntity.Id;
                    // The same sign rule sets the audit lookup's type code from the loaded
                    // entity's own Id.
                    loMetaAttrAudit.EntityTypeCode = (loMetaAttrAudit.EntityID < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;

                    // The audit record carries the document's current major and minor version,
                    // read from the loaded entity's attributes.
                    loMetaAttrAudit.EntityMajorVersion = Convert.ToInt32(loDocEntity.Attributes["Major Version"].Value);
                    loMetaAttrAudit.EntityMinorVersion = Convert.ToInt32(loDocEntity.Attributes["Minor Version"].Value);

                    // Called once per loaded document, each time with the same entity object whose
                    // lookup fields were just overwritten.
                    poDmsService.AddDmsEntity(loAuditEntity);
                }

                loDocEntity = null;
                loDocLookup = null;
            }
            #endregion

        }

        /// <summary>
        /// Will record a stack event
        /// </summary>
        /// <param name="poxmldoc">Xml stack with child items</param>
        /// <param name="poDmsService"></param>
        /// <param name="psAuditEvent"></param>
        /// <param name="psComment"></param>
        /// <param name="plEventResult"></param>
        /// <param name="psUserID"></param>
        private void AuditStackEvent(XmlDocument poxmldoc, CDmsService poDmsService, string psAuditEvent, string psComment, int plEventResult, string psUserID = "")
        {
            // Unlike AuditDocumentEvent, the event code here is looked up per child because each
            // child carries its own type code.
            CLookupAttribute loMetaAttrAudit = null;
            CDmsEntity loAuditEntity = null;

            int liAuditCode = 0;

            // Uses the first stack element in the XML; without one, nothing is written.
            XmlNode mxmlDocuments = poxmldoc.SelectSingleNode("//stack");
            if (mxmlDocuments == null) return;

            loAuditEntity = poDmsService.NewDmsEntity(AUDITRECORD_ENTITY);
            
            loAuditEntity.Id = 0;

            // Same "Audit User" rule as for documents: empty means null, otherwise an integer user
            // id.
            if (String.IsNullOrEmpty(psUserID))
                loAuditEntity.Attributes["Audit User"].IsNullValue = true;
            else
            {
                loMetaAttrAudit = (CLookupAttribute)loAuditEntity.Attributes["Audit User"];
                loMetaAttrAudit.EntityID = Convert.ToInt32(psUserID);
                loMetaAttrAudit = null;
            }

            loAuditEntity.Attributes["Event Result"].Value = plEventResult; 
            loAuditEntity.Attributes["Event Group"].Value = EVENT_GROUP_WORKFLOW;
            loAuditEntity.Attributes[COMMENT_ENTITY].Value = psComment;

            //AUDIT ENTITY NODE
            loMetaAttrAudit = (CLookupAttribute)loAuditEntity.Attributes["Audit Entity"];
            //By defaul the xmlnode passed is the stack, but there could be many items, for that reason we record the event many times one per child
            foreach (XmlNode xmlCh in mxmlDocuments.ChildNodes)
            {
                // Each child of the stack must have numeric id and typecode attributes, or the
                // conversion throws and later children are not processed.
                loMetaAttrAudit.EntityID = Convert.ToInt32(xmlCh.Attributes.GetNamedItem("id").InnerText);
                loMetaAttrAudit.EntityTypeCode = Convert.ToInt32(xmlCh.Attributes.GetNamedItem("typecode").InnerText);
                // Children whose type code has no code for this event return 0 and are skipped
                // without writing.
                liAuditCode = poDmsService.GetAuditEventCode(loMetaAttrAudit.EntityTypeCode, psAuditEvent);
                if (liAuditCode == 0) continue;
                loAuditEntity.Attributes["Event Code"].Value = liAuditCode;
                // Stack items are recorded without version information, so both version fields are
                // set to 0.
                loMetaAttrAudit.EntityMajorVersion = 0;
                loMetaAttrAudit.EntityMinorVersion = 0;
                // Called once per qualifying child, reusing the same entity with its Event Code
                // and lookup overwritten each time.
                poDmsService.AddDmsEntity(loAuditEntity);
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Forwards to the shared LogWrapper, creating it with fixed parameters on first call.
        /// </summary>
        private void Log(LogHelper.LogType pLogType, IDictionary<Object, Object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
                _logWrapper = new LogHelper.LogWrapper("000000", "WorkflowSDK", "");
            // A call with no format arguments still passes an empty array here; the overload
            // without args is used only when null is passed explicitly.
            if(args != null)
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            else
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
        }
    }
}
