/*
 * Workflow activity that stamps a signature annotation on the documents named by a process
 * instance's first parameter and writes DMS audit records around it. Initialize records a
 * signature_request audit for the process initiator. Execute checks the task's SIGN parameter.
 * When it is false, Execute records a rejected apply_signature audit and stops. Otherwise it
 * parses the parameter XML and opens the database, and ProcessDocument calls ApplyAnnotation for
 * each document id that resolves. SIGNEDBY and SIGNEDON are then set. AuditEvent repeats the XML
 * parsing and database open/close so that AuditDocumentEvent can add audit entities.
 */
using LibDmsSvr20;
using LogHelper;
using System;
using wkflib;

namespace Activities
{
    public class Signature : IActivityRuntime
    {
        #region Constants
        #region Entity constants
        //Entity names
        private const string ANNOTATION_ENTITY = "Annotation";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";

        //Annotation constants
        private const int ANNOTATION_TYPE_STAMP = 6;
        //Attribute constants
        private const string ATTR_ANNOTATIONTYPE = "Type";
        private const string ATTR_ANNOTATIONTEXT = "Text";
        private const string ATTR_ANNOTATIONTOP = "Top";
        private const string ATTR_ANNOTATIONLEFT = "Left";
        private const string ATTR_ANNOTATIONRIGHT = "Right";
        private const string ATTR_ANNOTATIONBOTTOM = "Bottom";
        private const string ATTR_ANNOTATIONCOLOR = "Color";
        private const string ATTR_ANNOTATIONBORDERWIDTH = "Border Width";
        private const string ATTR_ANNOTATIONUNIT = "Unit";
        private const string ATTR_ANNOTATIONZORDER = "Zorder";
        private const string ATTR_ANNOTATIONPAGENO = "Page No";
        private const string ATTR_ANNOTATIONDOCVERID = "Document Version Id";
        private const string ATTR_ANNOTATIONSTAMPNAME = "Stamp Name";
        private const string ATTR_ANNOTATIONSIGNEDBYUSERID = "User Id";

        //Document constants
        private const string ATTR_DOCID = "OID";
        private const string ATTR_DOCNAME = "DocumentTitle";
        private const string ATTR_DATAENTITY_TYPE = "ParentDataEntityTypeCode";
        private const string ATTR_DATAENTITY_ID = "ParentDataEntityObjectID";
        private const string ATTR_FILENAME = "FileName";
        private const string ATTR_STOREID = "FileStoreID";
        private const string ATTR_DOCSTATE = "DocState";
        private const string ATTR_DOCVER = "Version";
        private const string ATTR_DOCTYPE = "DocTypeCode";

        //Audit constants
        private const string AUDITRECORD_ENTITY = "AuditRecord";
        /// <summary>
        /// Event group and event result codes written as doubles into the audit record's Event
        /// Group and Event Result attributes.
        /// </summary>
        private const int EVENT_GROUP_WORKFLOW = 6;
        private const int AUDIT_EVENT_SUCCESS = 1;
        private const int AUDIT_EVENT_FAILURE = 2;
        private const int AUDIT_EVENT_PERMISSION_DENIED = 3;
        private const int AUDIT_EVENT_APPROVED = 4;
        private const int AUDIT_EVENT_REJECTED = 5;
        #endregion
        #endregion

        #region Private variables
        /// <summary>
        /// Null until the first Log call creates it; shared by every later call on this instance.
        /// </summary>
        private LogWrapper _logWrapper;
        #endregion
        #region IActivityRuntime members

        /// <summary>
        /// Runs the signature_request audit before Execute. The initiator's id becomes the audit
        /// user and the empty comment is stored in the Comment attribute.
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
            IProcessInstanceContext oPIContext = vRuntime.GetProcessInstanceContext(vCompositeTaskContext.ProcessID);
            //Add signature request audit log
            AuditEvent(vRuntime, oPIContext, "", "signature_request", AUDIT_EVENT_SUCCESS, oPIContext.InitiatorID);
        }
        /// <summary>
        /// Reports finished without inspecting either context, so a composite step running this
        /// activity completes at once.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.ecsFinished;
        }
        /// <summary>
        /// Returns tstFinished on every path that does not throw, whether the signature was
        /// refused, applied, or skipped for lack of a service, parameter or database id.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            CDmsService oDmsService = null;
            IProcessInstanceContext oPIContext = null;
            IParameterValue oPIDocParam = null;
            System.Xml.XmlDocument oXmlDoc = null;
            string sEntityType = string.Empty;
            int nDBID = 0;
            string sDatabasePath = string.Empty;
            int tempDbType = 0;
            CCredentials oCredentials = null;

            // Convert.ToBoolean returns false for a null value, so a SIGN parameter that was never
            // set follows the rejection path.
            if (Convert.ToBoolean(vTaskContext.ParameterValues.Item("SIGN").Value))
            {
                // Set here and set again after a successful annotation below; this earlier time
                // remains when no document entity is processed.
                vTaskContext.ParameterValues.Item("SIGNEDON").Value = DateTime.Now;
            }
            else
            {
                //Add reject signature log
                AuditEvent(vRuntime, vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID), "", "apply_signature", AUDIT_EVENT_REJECTED, vTaskContext.ResourceID);
                // The rejection path returns before the annotation step and the final log lines,
                // so only the rejected audit record is written; the task still counts as finished.
                return EnumTaskStatus.tstFinished;
            }
            // Without a DmsService, oPIContext stays null, and the audit log line below prints
            // empty instance name and id fields.
            IService oService = vRuntime.GetService("DmsService");
            if (oService != null)
            {
                oPIContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                Log(LogType.Info, null, null, "Process Name {0} started on {1} by {2}", oPIContext.ProcessName, oPIContext.StartedOn, oPIContext.InitiatorName);
                //Check activity input parameter
                if (oPIContext.Parameters.Count > 0)
                {
                    // Only the first process parameter is used, and only when its lookup type
                    // equals dms.object after ToLower and it is not null.
                    oPIDocParam = oPIContext.Parameters.Item(0);
                    if (oPIDocParam.LookupType.ToLower() == "dms.object" && !oPIDocParam.IsNull)
                    {
                        oDmsService = (CDmsService)oService;
                        //Get single document Id or attachment Id
                        oXmlDoc = new System.Xml.XmlDocument();
                        // A value with no dmsobject node or a missing attribute throws
                        // NullReferenceException; a non-numeric dbid or dbtype throws
                        // FormatException.
                        oXmlDoc.LoadXml(Convert.ToString(oPIDocParam.Value));
                        System.Xml.XmlNode oListNode = oXmlDoc.SelectSingleNode("//dmsobject");
                        sEntityType = oListNode.Attributes.GetNamedItem("entitytype").InnerText;
                        nDBID = Convert.ToInt32(oListNode.Attributes.GetNamedItem("dbid").InnerText);
                        sDatabasePath = oListNode.Attributes.GetNamedItem("dbpath").InnerText;
                        tempDbType = Convert.ToInt32(oListNode.Attributes.GetNamedItem("dbtype").InnerText);
                        // A dbid of -1 skips the database and the annotation, leaving SIGNEDBY
                        // unset.
                        if (nDBID != -1)
                        {
                            oCredentials = new CCredentials();
                            oDmsService.OpenDB(nDBID, oCredentials);
                            oCredentials = null;

                            // OpenDB is outside the try, so CloseDB runs only after OpenDB
                            // succeeds, and then always, even if annotating throws.
                            try
                            {
                            if (string.Compare(sEntityType, "document", true) == 0)
                            {
                                ProcessDocument(oXmlDoc, oDmsService, vTaskContext);
                                // Written only for document entities and only after
                                // ProcessDocument returns normally; if it throws, neither value is
                                // written here.
                                vTaskContext.ParameterValues.Item("SIGNEDBY").Value = vTaskContext.ResourceName;
                                vTaskContext.ParameterValues.Item("SIGNEDON").Value = DateTime.Now;
                            }
                            }
                            finally
                            {
                                oDmsService.CloseDB();
                            }
                        }
                    }
                    oPIDocParam = null;
                }

            }
            // PAGE_NUMBER is read from the task properties here as well as in ApplyAnnotation.
            Log(LogType.Audit, null, null, $"WkfInstanceName={oPIContext?.ProcessName}|WkfInstanceID={oPIContext?.ProcessID}|Activity={"Signature"}({vTaskContext.Properties.Item("NAME").Value})|User={vTaskContext.ResourceName}|Stamp Name=Signature|Page Number={vTaskContext.Properties.Item("PAGE_NUMBER").Value}");
            Log(LogType.Info, null, null, "Result: {0}", EnumTaskStatus.tstFinished);
            Log(LogType.FileOnly, null, null, "END");
            return EnumTaskStatus.tstFinished;
        }
        #endregion

        #region Execution methods
        /// <summary>
        /// Builds a new annotation entity, sets the attributes it recognises from the task's LEFT,
        /// TOP, WIDTH, HEIGHT, PAGE_NUMBER and UNIT properties, and attaches it to the document
        /// that loDocEntity identifies.
        /// </summary>
        private void ApplyAnnotation(CLookup loDocEntity, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            CDmsEntity oDocEntity = null;
            IAttribute oAttr;
            double dLeft = Convert.ToDouble(poTaskContext.Properties.Item("LEFT").Value);
            double dTop = Convert.ToDouble(poTaskContext.Properties.Item("TOP").Value);
            // Right and bottom are edges, not sizes: LEFT 1.5 with WIDTH 2 gives Right 3.5, and
            // TOP 1 with HEIGHT 0.5 gives Bottom 1.5.
            double dRight = dLeft + Convert.ToDouble(poTaskContext.Properties.Item("WIDTH").Value);
            double dBottom = dTop + Convert.ToDouble(poTaskContext.Properties.Item("HEIGHT").Value);
            Log(LogType.Info, null, null, "Stamp Name: {0} | Left: {1} | Top: {2} | Right: {3} | Bottom: {4} | Page Number: {5} ", "Signature", dLeft, dTop, dRight, dBottom, poTaskContext.Properties.Item("PAGE_NUMBER").Value);
            //Create annotation entity
            oDocEntity = poDmsService.NewDmsEntity(ANNOTATION_ENTITY);
            // Attributes are matched on KeyName; any key not listed in the switch keeps the value
            // NewDmsEntity gave it.
            foreach (object poattribute in oDocEntity.Attributes)
            {
                oAttr = (IAttribute)poattribute;
                switch (oAttr.KeyName)
                {
                    case ATTR_ANNOTATIONTYPE:
                        // Marks the annotation as the stamp type.
                        oAttr.Value = ANNOTATION_TYPE_STAMP;
                        break;
                    case ATTR_ANNOTATIONTOP:
                        oAttr.Value = dTop;
                        break;
                    case ATTR_ANNOTATIONLEFT:
                        oAttr.Value = dLeft;
                        break;
                    case ATTR_ANNOTATIONRIGHT:
                        oAttr.Value = dRight;
                        break;
                    case ATTR_ANNOTATIONBOTTOM:
                        oAttr.Value = dBottom;
                        break;
                    case ATTR_ANNOTATIONCOLOR:
                        oAttr.Value = 16777216;
                        break;
                    case ATTR_ANNOTATIONBORDERWIDTH:
                        oAttr.Value = 1;
                        break;
                    case ATTR_ANNOTATIONUNIT:
                        // Only the presence of a UNIT property is checked, not its value; when it
                        // exists the unit becomes "in", otherwise the attribute keeps its default.
                        if (poTaskContext.Properties.Exist("UNIT"))
                            oAttr.Value = "in";
                        break;
                    case ATTR_ANNOTATIONZORDER:
                        oAttr.Value = 0;
                        break;
                    case ATTR_ANNOTATIONPAGENO:
                        // The page number is copied as stored in the property, with no conversion.
                        oAttr.Value = poTaskContext.Properties.Item("PAGE_NUMBER").Value;
                        break;
                    case ATTR_ANNOTATIONSIGNEDBYUSERID:
                        // The signing user recorded on the stamp is the task's resource, not the
                        // process initiator.
                        oAttr.Value = poTaskContext.ResourceID;
                        break;
                    default:
                        break;
                }
                oAttr = null;
            }

            //Add annotation entity to document
            poDmsService.AnnotateDocument(loDocEntity, oDocEntity);
            // Logged after AnnotateDocument returns; if it throws, the exception reaches Execute,
            // whose finally closes the database.
            Log(LogType.Info, null, null, "Signature annotation applied");
            Log(LogType.FileOnly, null, null, "END");
        }
        /// <summary>
        /// Annotates every child of the documents node whose id resolves through GetDocEntityByID
        /// and silently skips ids that do not resolve; returns without the END log when the node is
        /// missing.
        /// </summary>
        private void ProcessDocument(System.Xml.XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.FileOnly, null, null, "BEGIN");
            int nDocumentId = 0;
            System.Xml.XmlNode oNodeList;
            CLookup oFileLookup;

            oNodeList = poxmldoc.SelectSingleNode("//documents");
            if (oNodeList == null)
                return;
            // A single lookup is overwritten for each child and handed to ApplyAnnotation within
            // the same iteration.
            oFileLookup = new CLookup();
            foreach (System.Xml.XmlNode oDocNode in oNodeList.ChildNodes)
            {
                nDocumentId = Convert.ToInt32(oDocNode.Attributes.GetNamedItem("id").InnerText);
                oFileLookup.EntityID = nDocumentId;
                oFileLookup.EntityType = DOC_ENTITY;
                // The sign of the id picks the type code: id -12 gives ETC_DRAFT, id 12 gives
                // ETC_DOCUMENT.
                oFileLookup.EntityTypeCode = (nDocumentId < 0 ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT);
                Log(LogType.Info, null, null, "Lookup EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oFileLookup.EntityType, oFileLookup.EntityID, oFileLookup.EntityTypeCode);
                if (poDmsService.GetDocEntityByID(oFileLookup) == null)
                    continue;

                ApplyAnnotation(oFileLookup, poDmsService, poTaskContext);
            }
            Log(LogType.FileOnly, null, null, "END");
        }

        #endregion

        #region Audit events
        /// <summary>
        /// Parses the same process parameter as Execute but reads only entitytype and dbid. It does
        /// nothing when the service or a dms.object parameter is missing or when dbid is -1.
        /// psUserID defaults to empty, which AuditDocumentEvent stores as a null audit user.
        /// </summary>
        private void AuditEvent(IRuntime poRuntime, IProcessInstanceContext poPIContext, string psComment, string psEvent, int plEventResult, string psUserID = "")
        {
            string sEntityType = string.Empty;
            int nDBID = 0;
            CCredentials oCredentials = null;
            IParameterValue oPIDocParam = null;
            System.Xml.XmlDocument oXmlDoc = null;
            CDmsService oDmsService = null;

            IService oService = poRuntime.GetService("DmsService");

            if (oService == null)
                return;

            //Check activity input parameter
            if (poPIContext.Parameters.Count > 0)
            {
                oPIDocParam = poPIContext.Parameters.Item(0);
                if (oPIDocParam.LookupType.ToLower() == "dms.object" && !oPIDocParam.IsNull)
                {
                    oDmsService = (CDmsService)oService;
                    //Get single document Id or attachment Id
                    oXmlDoc = new System.Xml.XmlDocument();
                    oXmlDoc.LoadXml(Convert.ToString(oPIDocParam.Value));
                    System.Xml.XmlNode oListNode = oXmlDoc.SelectSingleNode("//dmsobject");
                    sEntityType = oListNode.Attributes.GetNamedItem("entitytype").InnerText;
                    nDBID = Convert.ToInt32(oListNode.Attributes.GetNamedItem("dbid").InnerText);
                    // A dbid of -1 skips the audit without opening any database.
                    if (nDBID != -1)
                    {
                        oCredentials = new CCredentials();
                        oDmsService.OpenDB(nDBID, oCredentials);
                        oCredentials = null;
                        // CloseDB is guaranteed once OpenDB has succeeded, even if writing the
                        // audit throws.
                        try
                        {
                        if (string.Compare(sEntityType, "document", true) == 0)
                        {
                            AuditDocumentEvent(oXmlDoc, oDmsService, psEvent, psComment, plEventResult, psUserID);
                        }
                        }
                        finally
                        {
                            oDmsService.CloseDB();
                        }
                    }
                    oXmlDoc = null;
                    oDmsService = null;
                }
                oPIDocParam = null;
            }
            poPIContext = null;
        }

        /// <summary>
        /// Looks up the numeric code for psAuditEvent, fills one audit entity with user, result,
        /// group, code and comment, then adds it once for each document in the XML that resolves.
        /// </summary>
        private void AuditDocumentEvent(System.Xml.XmlDocument poxmldoc, CDmsService poDmsService, string psAuditEvent, string psComment, int plEventResult, string psUserID = "")
        {
            CDmsEntity oAuditEntity = null;
            CDmsEntity oDocEntity = null;
            CLookupAttribute oLookupAttr;
            CLookup oFileLookup = null;
            int nDocumentId = 0;
            System.Xml.XmlNode oNodeList;

            //Get Audit Event code from Key name. Esp: workflow_end
            int lAuditEventCode = poDmsService.GetAuditEventCode(modAppConstatns.ETC_DOCUMENT, psAuditEvent);
            // A returned code of 0 stops the method before any audit entity is created, so nothing
            // is recorded for that event.
            if (lAuditEventCode == 0)
                return;

            //Get node path containing document id, key value combination
            oNodeList = poxmldoc.SelectSingleNode("//documents");

            if (oNodeList == null)
                return;

            //Create audit entity
            oAuditEntity = poDmsService.NewDmsEntity(AUDITRECORD_ENTITY);
            oAuditEntity.Id = 0;

            //Set event user
            if (string.IsNullOrEmpty(psUserID))
                oAuditEntity.Attributes["Audit User"].IsNullValue = true;
            else
            {
                // A non-empty user id must be numeric or Convert.ToInt32 throws FormatException;
                // the parsed value becomes the entity id of the Audit User lookup.
                oLookupAttr = (CLookupAttribute)oAuditEntity.Attributes["Audit User"];
                oLookupAttr.EntityID = Convert.ToInt32(psUserID);
                oLookupAttr = null;
            }

            // Result, group and code are stored as doubles: a rejection stores 5.0 in Event Result
            // and 6.0 in Event Group.
            oAuditEntity.Attributes["Event Result"].Value = Convert.ToDouble(plEventResult);
            oAuditEntity.Attributes["Event Group"].Value = Convert.ToDouble(EVENT_GROUP_WORKFLOW);
            oAuditEntity.Attributes["Event Code"].Value = Convert.ToDouble(lAuditEventCode);
            oAuditEntity.Attributes["Comment"].Value = psComment;

            // One audit entity and its Audit Entity lookup attribute are shared by the loop: each
            // resolved document repoints the lookup and passes the same entity object to
            // AddDmsEntity again, so fields not reset here keep their earlier values.
            oLookupAttr = (CLookupAttribute)oAuditEntity.Attributes["Audit Entity"];
            foreach (System.Xml.XmlNode oDocNode in oNodeList.ChildNodes)
            {
                oFileLookup = new CLookup();
                oFileLookup.EntityID = Convert.ToInt32(oDocNode.Attributes.GetNamedItem("id").InnerText);
                oFileLookup.EntityType = DOC_ENTITY;
                // The same sign rule as in ProcessDocument: negative ids are looked up as drafts,
                // others as documents.
                oFileLookup.EntityTypeCode = (oFileLookup.EntityID < 0 ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT);
                oDocEntity = poDmsService.GetDocEntityByID(oFileLookup);
                if (oDocEntity != null)
                {
                    oLookupAttr.EntityID = oDocEntity.Id;
                    // The type code is derived from the sign of the resolved entity's Id.
                    oLookupAttr.EntityTypeCode = (oLookupAttr.EntityID < 0 ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT);
                    // Versions come from the document's Major Version and Minor Version
                    // attributes; Convert.ToInt32 yields 0 when a value is null.
                    oLookupAttr.EntityMajorVersion = Convert.ToInt32(oDocEntity.Attributes["Major Version"].Value);
                    oLookupAttr.EntityMinorVersion = Convert.ToInt32(oDocEntity.Attributes["Minor Version"].Value);
                    poDmsService.AddDmsEntity(oAuditEntity);
                }
                oDocEntity = null;
                oFileLookup = null;
            }
        }
        #endregion


        /// <summary>
        /// Creates the wrapper on first use with fixed constructor values, then forwards the call
        /// to it.
        /// </summary>
        private void Log(LogType pLogType, System.Collections.Generic.IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
                _logWrapper = new LogHelper.LogWrapper("000000", "WorkflowSDK", "");

            // The params array is null only when a caller passes null explicitly; calls without
            // format arguments get an empty array and take this branch.
            if (args != null)
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            else
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
        }
    }
}
