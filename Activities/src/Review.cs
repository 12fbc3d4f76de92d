/*
 * Implements a workflow review activity through three runtime entry points. Initialize records a
 * review_request audit event. EvaluateCompositeTask counts the child reviewer tasks that have
 * responded and reports Completed or Intermediate. Execute finishes one reviewer's task: it fills
 * the review output parameters, renders a detail text from a format template, can file the
 * reviewer's comment as a note, and records a review_acknowledge audit event. The note and audit
 * paths both read the first process parameter as XML describing a document-management object, open
 * the database it names through the DmsService, dispatch by entity type to helpers that write
 * Comment or AuditRecord entities, and close the database in a finally block. Auditing is on by
 * default and is turned off only by an AUDIT_ACTIVITY property holding false.
 */
using wkflib;

using LibDmsSvr20;

using System;

using System.Xml;

using System.Text.RegularExpressions;

using System.Collections.Generic;

using System.Collections.Specialized;



namespace Activities

{

    /// <summary>
    /// Runs as a workflow activity through IActivityRuntime. It keeps no state between calls except
    /// the lazily created log wrapper, so each interface method works only from the runtime and
    /// contexts passed in.
    /// </summary>
    public class Review : IActivityRuntime

    {

        // CONSTANTS SECTION - START

        const string RECORDSERIES_ENTITY = "RecordSeries";

        /// <summary>
        /// Entity type name given to CLookup targets when ProcessStack attaches comments to stack
        /// items.
        /// </summary>
        const string DATA_ENTITY = "DataEntity";

        /// <summary>
        /// Entity type name for document lookups, used both when fetching a document for auditing
        /// and when attaching comments to it.
        /// </summary>
        const string DOC_ENTITY = "Document";

        /// <summary>
        /// Used in two ways: as the entity type passed to NewDmsEntity for notes, and as the
        /// attribute name that holds the text on both comment and audit record entities.
        /// </summary>
        const string COMMENT_ENTITY = "Comment";

        /// <summary>
        /// Entity type created by each of the three audit helpers; each call builds one instance
        /// and adds it once per matching target.
        /// </summary>
        const string AUDITRECORD_ENTITY = "AuditRecord";



        /// <summary>
        /// Written, as a double, to the Event Group attribute of every audit record this class
        /// creates.
        /// </summary>
        const int EVENT_GROUP_WORKFLOW = 6;



        /// <summary>
        /// Event Result codes; every AuditEvent call in this class passes AUDIT_EVENT_SUCCESS.
        /// </summary>
        const int AUDIT_EVENT_SUCCESS = 1;

        /// <summary>
        /// Also passed as the first argument to GetAuditEventCode when auditing documents, where
        /// the record series and stack helpers pass each node's type code instead.
        /// </summary>
        const int AUDIT_EVENT_FAILURE = 2;

        const int AUDIT_EVENT_PERMISSION_DENIED = 3;

        const int AUDIT_EVENT_APPROVED = 4;

        const int AUDIT_EVENT_REJECTED = 5;

        // CONSTANTS SECTION - END



        LogHelper.LogWrapper _logWrapper;



        /// <summary>
        /// Records a review_request audit event attributed to the process initiator unless
        /// AUDIT_ACTIVITY is present and false. The comment gives the case name and the number of
        /// reviewer tasks in the composite; for example, ProcessName Alpha with 3 tasks gives
        /// CaseID: Alpha; Review Request: 3;.
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)

        {

            // PRE VALIDATE INPUT START

            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - START

            Log(LogHelper.LogType.Info, null, null, "BEGIN");

            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - END

            // PRE VALIDATE INPUT END



            // CUSTOM CODE START



            string lsEventComment = string.Empty;

            IProcessInstanceContext loPIContext = null;

            bool liAuditEnabled = true;



            // The property is optional, but when present its value is cast straight to bool, so a
            // non-boolean value throws InvalidCastException here.
            if (vCompositeTaskContext.Properties.Exist("AUDIT_ACTIVITY"))

            {

                liAuditEnabled = (bool)vCompositeTaskContext.Properties.Item("AUDIT_ACTIVITY").Value;

                Log(LogHelper.LogType.Debug, null, null, "Audit Enabled");

            }



            if (liAuditEnabled)

            {

                // The process instance context is fetched only when auditing, because it is needed
                // solely for the case name and the initiator ID.
                loPIContext = vRuntime.GetProcessInstanceContext(vCompositeTaskContext.ProcessID);

                Log(LogHelper.LogType.Debug, null, null, "Process Name {0} started on {1} by {2}", loPIContext.ProcessName, loPIContext.StartedOn, loPIContext.InitiatorName);



                lsEventComment = "CaseID: " + loPIContext.ProcessName +

                    "; Review Request: " + vCompositeTaskContext.TaskContextCollection.Count.ToString() + ";";



                // Passing InitiatorID makes the initiator the Audit User on the record. AuditEvent
                // does nothing if the DmsService is unavailable or the first process parameter is
                // not a dms.object.
                AuditEvent(vRuntime, loPIContext, lsEventComment, "review_request", AUDIT_EVENT_SUCCESS, loPIContext.InitiatorID);

                Log(LogHelper.LogType.Debug, null, null, "Event recorded");



                loPIContext = null;

            }



            // CUSTOM CODE END



            // POST VALIDATE INPUT START

            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - START

            Log(LogHelper.LogType.Info, null, null, "END");

            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - END

            // POST VALIDATE INPUT END

        }



        /// <summary>
        /// Counts child reviewer tasks in one specific WorkitemState and concatenates their
        /// DETAILS. It returns Completed once that count reaches MinResponse or the total number of
        /// child tasks, and Intermediate otherwise. Output parameters are written on every call
        /// whichever status results, and the review_response audit event is recorded only on the
        /// Completed path.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)

        {

            // PRE VALIDATE INPUT START

            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - START

            Log(LogHelper.LogType.Info, null, null, "BEGIN");

            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - END

            // PRE VALIDATE INPUT END



            // DECLARATION SECTION - START

            EnumCompositeTaskStatus ReturnValue = EnumCompositeTaskStatus.Completed;

            // Starts false and is set to true only inside the Completed branch, which then applies
            // the same AUDIT_ACTIVITY default as the other methods.
            bool liAuditEnabled = false;

            string lsEventComment = string.Empty;

            IProcessInstanceContext loPIContext = null;

            // Number of child tasks counted as responded in the loop below; it is also reported in
            // the audit comment.
            int loCompleted = 0;

            // Collects DETAILS from responded tasks in collection order, with no separator between
            // entries.
            System.Text.StringBuilder loDetails = new System.Text.StringBuilder();

            // DECLARATION SECTION - END



            // CUSTOM CODE START



            foreach (ITaskContext loTaskContext in vCompositeTaskContext.TaskContextCollection)

            {

                // Only tasks whose WorkitemState equals this exact value count as responses. Any
                // other state is skipped and contributes no DETAILS.
                if (loTaskContext.WorkitemState == 134217729)

                {

                    loCompleted++;

                    // A responded task with a null DETAILS value still counts toward loCompleted
                    // but adds no text.
                    if (!loTaskContext.ParameterValues.Item("DETAILS").IsNull)

                    {

                        loDetails.Append(Convert.ToString(loTaskContext.ParameterValues.Item("DETAILS").Value));

                    }

                }

            }



            // MaxResources and Threshold are logged for diagnosis but play no part in the decision
            // below.
            Log(LogHelper.LogType.Debug, null, null, "vCompositeTaskContext.MaxResources: {0}", vCompositeTaskContext.MaxResources);

            Log(LogHelper.LogType.Debug, null, null, "vCompositeTaskContext.MinResponse: {0}", vCompositeTaskContext.MinResponse);

            Log(LogHelper.LogType.Debug, null, null, "vCompositeTaskContext.Threshold: {0}", vCompositeTaskContext.Threshold);

            Log(LogHelper.LogType.Debug, null, null, "Total Response: {0}", loCompleted);



            // Either test is enough. With 5 child tasks and MinResponse 3, 2 responses give
            // Intermediate and 3 give Completed. With MinResponse 10 the task count caps the
            // requirement, so 5 responses complete it. An empty collection gives 0 >= 0 and
            // completes at once.
            if (loCompleted >= vCompositeTaskContext.MinResponse || loCompleted >= vCompositeTaskContext.TaskContextCollection.Count)

            {

                ReturnValue = EnumCompositeTaskStatus.Completed;

            }

            else

            {

                ReturnValue = EnumCompositeTaskStatus.Intermediate;

            }



            // REVIEWDATE and DETAILS are written without an Exist check, unlike TASKNAME and
            // REVIEWER below.
            vCompositeTaskOutput.ParameterValues.Item("REVIEWDATE").Value = DateTime.Now;

            vCompositeTaskOutput.ParameterValues.Item("DETAILS").Value = loDetails.ToString();



            if (vCompositeTaskOutput.ParameterValues.Exist("TASKNAME"))

            {

                // TASKNAME is copied from the output task's own NAME property, not from any child
                // task.
                vCompositeTaskOutput.ParameterValues.Item("TASKNAME").Value = vCompositeTaskOutput.Properties.Item("NAME").Value;

            }

            if (vCompositeTaskOutput.ParameterValues.Exist("REVIEWER"))

            {

                // REVIEWER takes the resource name of the output task context.
                vCompositeTaskOutput.ParameterValues.Item("REVIEWER").Value = vCompositeTaskOutput.ResourceName;

            }



            // Intermediate results skip auditing, so a response event is recorded only on a
            // Completed evaluation.
            if (ReturnValue == EnumCompositeTaskStatus.Completed)

            {

                liAuditEnabled = true;

                if (vCompositeTaskContext.Properties.Exist("AUDIT_ACTIVITY"))

                {

                    liAuditEnabled = (bool)vCompositeTaskContext.Properties.Item("AUDIT_ACTIVITY").Value;

                    Log(LogHelper.LogType.Debug, null, null, "Audit event enabled");

                }

                if (liAuditEnabled)

                {

                    loPIContext = vRuntime.GetProcessInstanceContext(vCompositeTaskContext.ProcessID);

                    Log(LogHelper.LogType.Debug, null, null, "Process Name {0} started on {1} by {2}", loPIContext.ProcessName, loPIContext.StartedOn, loPIContext.InitiatorName);



                    // Example: ProcessName Alpha, 5 child tasks and 3 responses give CaseID:
                    // Alpha; Review Request: 5; Reviewer Acknolegements: 3, with no trailing
                    // semicolon.
                    lsEventComment = "CaseID: " + loPIContext.ProcessName +

                        "; Review Request: " + vCompositeTaskContext.TaskContextCollection.Count.ToString() +

                        "; Reviewer Acknolegements: " + loCompleted.ToString();



                    // No user ID is passed, so psUserID defaults to empty and the audit helpers
                    // mark Audit User as null.
                    AuditEvent(vRuntime, loPIContext, lsEventComment, "review_response", AUDIT_EVENT_SUCCESS);

                    Log(LogHelper.LogType.Debug, null, null, "Event recorded");

                }

            }



            // CUSTOM CODE END



            // POST VALIDATE INPUT START

            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - START

            Log(LogHelper.LogType.Debug, null, null, "Result: {0}", ReturnValue);

            Log(LogHelper.LogType.Info, null, null, "END");

            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - END

            // POST VALIDATE INPUT END



            return ReturnValue;

        }
        /// <summary>
        /// Handles one reviewer's completion. It stamps REVIEWDATE, TASKNAME and REVIEWER onto the
        /// task and renders a detail text from a template filled with task, process and DMS object
        /// values. It can file the trimmed COMMENTS as a note on the linked DMS objects, writes the
        /// detail text to DETAILS, logs an analytic line and audits review_acknowledge for the
        /// reviewer. It always returns Completed.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            // PRE VALIDATE INPUT START
            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - START
            Log(LogHelper.LogType.Info, null, null, "BEGIN");
            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - END
            // PRE VALIDATE INPUT END

            // DECLARATION SECTION - START
            EnumTaskStatus ReturnValue = EnumTaskStatus.Completed;
            string lsEventComment = string.Empty;
            string lsWorkflowDetails = string.Empty;
            string lsDetailFormat = string.Empty;
            // Captured once so the same timestamp is stored in REVIEWDATE and later read back by
            // SetVariableValue when the template refers to reviewdate.
            DateTime loReviewDate = DateTime.Now;
            // DECLARATION SECTION - END

            // CUSTOM CODE START



            vTaskContext.ParameterValues.Item("REVIEWDATE").Value = loReviewDate;

            // TASKNAME and REVIEWER are optional parameters and are filled only when the task
            // defines them.
            if (vTaskContext.ParameterValues.Exist("TASKNAME"))

            {

                vTaskContext.ParameterValues.Item("TASKNAME").Value = vTaskContext.Properties.Item("NAME").Value;

            }

            if (vTaskContext.ParameterValues.Exist("REVIEWER"))

            {

                vTaskContext.ParameterValues.Item("REVIEWER").Value = vTaskContext.ResourceName;

            }



            // Template choice. With DETAIL_FORMAT set and a TASKNAME parameter present, the fixed
            // template below is used and the property's own text is ignored. With DETAIL_FORMAT
            // set and no TASKNAME parameter, the property text is used. With DETAIL_FORMAT null,
            // an empty string is parsed.
            if (!vTaskContext.Properties.Item("DETAIL_FORMAT").IsNull)

            {

                if (vTaskContext.ParameterValues.Exist("TASKNAME"))

                {

                    // Fixed template used whenever a TASKNAME parameter exists. Its quoted part
                    // holds the labels with tab and newline escapes, and the names after it are
                    // the variables it refers to.
                    lsDetailFormat = "{{\"Task Name:\\t\\t\\0\\nReviewer:\\t\\t\\1\nReviewed on:\\t\\2\\nComment:\\t\\t\\3\\n\\n\",taskname,resourcename,reviewdate,comments}}";

                }

                else

                {

                    lsDetailFormat = (string)vTaskContext.Properties.Item("DETAIL_FORMAT").Value;

                }

            }

            else

            {

                lsDetailFormat = "";

            }



            CFormatParser loFormatParser = new CFormatParser();

            // The parser turns the template into an ordered set of expressions, each with named
            // variables to fill. A null result skips rendering and leaves DETAILS empty.
            OrderedDictionary loFormatExpressions = loFormatParser.Parse(lsDetailFormat);



            // Fetched up front because the analytic log and the audit below need it. It is passed
            // by ref to the helpers, which reuse it instead of fetching it again.
            IProcessInstanceContext loProcessInstance = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);

            Log(LogHelper.LogType.Debug, null, null, "Process Name {0} started on {1} by {2}", loProcessInstance.ProcessName, loProcessInstance.StartedOn, loProcessInstance.InitiatorName);



            if (loFormatExpressions != null)

            {

                // Each expression overwrites lsWorkflowDetails, so only the text of the last
                // expression enumerated ends up in DETAILS.
                foreach (CFormatExpression loFormatExp in loFormatExpressions.Values)

                {

                    // Repeat expressions hold one value per index for each variable, and LoopCount
                    // decides how many indices there are.
                    if (loFormatExp.Repeat == true)

                    {

                        // A named loop object fills the dmsobject variables per index from the
                        // process parameter of that name. It also sets LoopCount to the number of
                        // matching XML elements, which may be 0.
                        if (loFormatExp.LoopObject != "") loFormatExp.LoopCount = SetObjectVariable(vRuntime, loFormatExp.LoopObject, vTaskContext, ref loProcessInstance, loFormatExp);

                        foreach (CVariable loVariable in loFormatExp.Variables.Values)

                        {

                            // Variables whose lower-cased name matches the loop object name
                            // followed by anything were already filled per index by
                            // SetObjectVariable, so they are skipped. With LoopObject dmsobject,
                            // dmsobject.id is skipped while reviewer is resolved here.
                            // Regex.IsMatch searches anywhere in the name, and the loop object
                            // text is treated as a pattern.
                            if (loFormatExp.LoopObject == "" || !Regex.IsMatch(loVariable.Name.ToLower(), loFormatExp.LoopObject.ToLower() + ".*"))

                            {

                                // Variables outside the loop object get one value at index 0 from
                                // the task or process context.
                                loVariable.SetValue(0, SetVariableValue(vRuntime, loVariable.Name.ToUpper(), vTaskContext, ref loProcessInstance));

                                if (loFormatExp.LoopCount > 1)

                                {

                                    // The index-0 value is copied to the other slots so every
                                    // repeated entry shows it. With LoopCount 3, indices 1 and 2
                                    // receive index 0's value; LoopCount 0 or 1 needs no copies.
                                    for (int liLoop = loFormatExp.LoopCount, liIndex = 1; liIndex < liLoop; liIndex++)

                                    {

                                        loVariable.SetValue(liIndex, loVariable.GetValue(0));

                                    }

                                }

                            }

                        }

                        // Whatever ToStringHashCode returns once the variables hold their values
                        // becomes the detail text written to DETAILS.
                        lsWorkflowDetails = loFormatExp.ToStringHashCode;

                    }

                    else

                    {

                        // Non-repeating expressions fill each variable once, at index 0.
                        foreach (CVariable loVariable in loFormatExp.Variables.Values)

                        {

                            loVariable.SetValue(0, SetVariableValue(vRuntime, loVariable.Name.ToUpper(), vTaskContext, ref loProcessInstance));

                        }

                        lsWorkflowDetails = loFormatExp.ToStringHashCode;

                    }

                }

                loFormatExpressions = null;

            }



            string lsComment = string.Empty;

            // COMMENTSASNOTES is read with Convert.ToBoolean, so a null value converts to false
            // and no note is added.
            if (Convert.ToBoolean(vTaskContext.Properties.Item("COMMENTSASNOTES").Value) == true)

            {

                Log(LogHelper.LogType.Debug, null, null, "Add comments as note");

                // Convert.ToString turns a null COMMENTS value into an empty string, so Trim has a
                // string to work on and a null comment ends with length 0 and no note.
                lsComment = Convert.ToString(vTaskContext.ParameterValues.Item("COMMENTS").Value);

                lsComment = lsComment.Trim();

                // Whitespace-only comments trim to length 0 and produce no note.
                if (lsComment.Length > 0)

                {

                    AddNote(vRuntime, vTaskContext, lsComment);

                    Log(LogHelper.LogType.Debug, null, null, "Added comments as note");

                }

            }



            // Written even when no template was rendered; in that case DETAILS becomes an empty
            // string.
            vTaskContext.ParameterValues.Item("DETAILS").Value = lsWorkflowDetails;



            // Analytic record made of pipe-separated key=value pairs. Its Comment field carries
            // the rendered detail text, not the reviewer's COMMENTS.
            Log(LogHelper.LogType.Analytic, null, null, string.Format(

                "WkfInstanceName={0}|" + "WkfInstanceID={1}|" +

                "Activity={2}({3})|" + "User={4}|" + "Comment={5}",

                loProcessInstance.ProcessName, loProcessInstance.ProcessID,

                "Review", vTaskContext.Properties.Item("NAME").Value, vTaskContext.ResourceName, lsWorkflowDetails));



            ReturnValue = EnumTaskStatus.Completed;



            // Same default as the other methods: auditing is on unless AUDIT_ACTIVITY exists and
            // is false.
            bool liAuditEnabled = true;

            if (vTaskContext.Properties.Exist("AUDIT_ACTIVITY"))

            {

                liAuditEnabled = (bool)vTaskContext.Properties.Item("AUDIT_ACTIVITY").Value;

            }



            if (liAuditEnabled)

            {



                Log(LogHelper.LogType.Debug, null, null, "Audti event enabled");



                lsEventComment = "CaseID: " + loProcessInstance.ProcessName +

                    ";";



                // The reviewer's ResourceID becomes the Audit User, so it must parse as an integer
                // in the audit helpers whenever a record is written.
                AuditEvent(vRuntime, loProcessInstance, lsEventComment, "review_acknowledge", AUDIT_EVENT_SUCCESS, vTaskContext.ResourceID);

                Log(LogHelper.LogType.Debug, null, null, "Audit event logged");

            }

            // CUSTOM CODE END



            // POST VALIDATE INPUT START
            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - START
            Log(LogHelper.LogType.Debug, null, null, "Result: {0}", ReturnValue);
            Log(LogHelper.LogType.Info, null, null, "END");
            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - END
            // POST VALIDATE INPUT END

            return ReturnValue;
        }



        /// <summary>
        /// Attaches psNote as a comment to the DMS objects described by the first process
        /// parameter. It proceeds only when the DmsService exists, the process has a parameter, and
        /// that parameter is a non-null dms.object whose XML gives a dbid other than -1. The
        /// database is opened with an empty CCredentials, and CloseDB runs in a finally block even
        /// if adding a comment throws. Documents and stack items get comments; any other entity
        /// type gets none.
        /// </summary>
        void AddNote(IRuntime vRuntime, ITaskContext poTaskContext, string psNote)

        {

            // PRE VALIDATE INPUT START

            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - START

            Log(LogHelper.LogType.Info, null, null, "BEGIN");

            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - END

            // PRE VALIDATE INPUT END



            // DECLARATION SECTION - START

            CDmsService loDmsService = null;

            IProcessInstanceContext loPIContext = null;

            IParameterValue loTemp = null;

            XmlDocument loXmlDoc = null;

            string lsTypeName = string.Empty;

            int liDatabaseId = 0;

            string lsDbPath = string.Empty;

            CCredentials loCredentials = null;

            // DECLARATION SECTION - END



            // CUSTOM CODE START

            IService loDMSService = vRuntime.GetService("DmsService");

            if (loDMSService != null)

            {

                loPIContext = vRuntime.GetProcessInstanceContext(poTaskContext.ProcessID);

                // Without process parameters there is no DMS object to attach the note to.
                if (loPIContext.Parameters.Count > 0)

                {

                    // Only the first process parameter is examined; the others are ignored.
                    loTemp = loPIContext.Parameters.Item(0); // only one parameter

                    if ((loTemp.LookupType.ToLower() == "dms.object") && (!loTemp.IsNull))

                    {

                        loDmsService = (CDmsService)loDMSService;

                        loXmlDoc = new XmlDocument();

                        // The value must be XML. A malformed string makes LoadXml throw, and
                        // unlike SetObjectVariable this call does not catch the exception.
                        loXmlDoc.LoadXml(Convert.ToString(loTemp.Value));

                        // The first dmsobject element anywhere in the document carries the entity
                        // type and database attributes read below.
                        XmlNode loDMSObject = loXmlDoc.SelectSingleNode("//dmsobject");



                        lsTypeName = loDMSObject.Attributes.GetNamedItem("entitytype").InnerText;

                        liDatabaseId = Convert.ToInt32(loDMSObject.Attributes.GetNamedItem("dbid").InnerText);

                        lsDbPath = loDMSObject.Attributes.GetNamedItem("dbpath").InnerText;

                        int liDbType = Convert.ToInt32(loDMSObject.Attributes.GetNamedItem("dbtype").InnerText);



                        // A dbid of -1 skips opening a database and adds no note.
                        if (liDatabaseId != -1)

                        {

                            loCredentials = new CCredentials();

                            // OpenDB is called before the try, so if it throws, CloseDB is not
                            // called.
                            loDmsService.OpenDB(liDatabaseId, loCredentials);

                            loCredentials = null;

                            try

                            {



                            // Entity type matching ignores case, so Document and document both
                            // reach ProcessDocument.
                            if (string.Compare(lsTypeName, "document", true) == 0)

                            {

                                ProcessDocument(loXmlDoc, loDmsService, poTaskContext, psNote);

                            }

                            else if (string.Compare(lsTypeName, "stackitem", true) == 0)

                            {

                                ProcessStack(loXmlDoc, loDmsService, poTaskContext, psNote);

                            }

                            else

                            {

                                // record series should not be able to add comment



                                // do nothing

                            }



                            }

                            finally

                            {

                                // Pairs with OpenDB above and runs whether or not the comment
                                // helpers throw.
                                loDmsService.CloseDB();

                            }

                        }

                    }

                    loTemp = null;

                }

            }

            // CUSTOM CODE END



            // POST VALIDATE INPUT START

            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - START

            Log(LogHelper.LogType.Info, null, null, "END");

            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - END

            // POST VALIDATE INPUT END

        }



        /// <summary>
        /// Writes audit records for the DMS objects named by the first process parameter, following
        /// the same route as AddNote: get the DmsService, read the dms.object XML, open the
        /// database it names, dispatch on entity type and close the database in finally. Unlike
        /// AddNote, it also handles RecordSeries objects. It returns without effect when the
        /// service is missing, there are no parameters, the parameter is not a non-null dms.object,
        /// or dbid is -1. An empty psUserID means no audit user.
        /// </summary>
        void AuditEvent(IRuntime poRuntime, IProcessInstanceContext poPIContext, string psComment, string psEvent, int plEventResult, string psUserID = "")

        {

            // DECLARATION SECTION - START

            string lsTypeName = string.Empty;

            int liDatabaseId = 0;

            CCredentials loCredentials = null;

            IParameterValue loTemp = null;

            XmlDocument loXmlDoc = null;

            CDmsService loDmsService = null;

            // DECLARATION SECTION - END



            // CUSTOM CODE START

            IService loDMSService = poRuntime.GetService("DmsService");

            // Without a DmsService no audit is possible, so the method returns before touching the
            // process context.
            if (loDMSService == null) { return; }



            if (poPIContext.Parameters.Count > 0)

            {

                loTemp = poPIContext.Parameters.Item(0); // only one parameter

                if ((loTemp.LookupType.ToLower() == "dms.object") && (!loTemp.IsNull))

                {

                    loDmsService = (CDmsService)loDMSService;

                    loXmlDoc = new XmlDocument();

                    loXmlDoc.LoadXml(Convert.ToString(loTemp.Value));

                    XmlNode loDMSObject = loXmlDoc.SelectSingleNode("//dmsobject");



                    lsTypeName = loDMSObject.Attributes.GetNamedItem("entitytype").InnerText;

                    liDatabaseId = Convert.ToInt32(loDMSObject.Attributes.GetNamedItem("dbid").InnerText);



                    if (liDatabaseId != -1)

                    {

                        loCredentials = new CCredentials();

                        // As in AddNote, the database is opened before the try, so CloseDB runs
                        // only if OpenDB succeeds.
                        loDmsService.OpenDB(liDatabaseId, loCredentials);

                        loCredentials = null;

                        try

                        {



                        // Matching ignores case. Document, stackitem and RecordSeries each have
                        // their own helper, and any other type writes nothing.
                        if (string.Compare(lsTypeName, "document", true) == 0)

                        {

                            AuditDocumentEvent(loXmlDoc, loDmsService, psEvent, psComment, plEventResult, psUserID);

                        }

                        else if (string.Compare(lsTypeName, "stackitem", true) == 0)

                        {

                            AuditStackEvent(loXmlDoc, loDmsService, psEvent, psComment, plEventResult, psUserID);

                        }

                        else if (string.Compare(lsTypeName, RECORDSERIES_ENTITY, true) == 0)

                        {

                            AuditRecordSeriesEvent(loXmlDoc, loDmsService, psEvent, psComment, plEventResult, psUserID);

                        }



                        }

                        finally

                        {

                            loDmsService.CloseDB();

                        }

                    }

                    loXmlDoc = null;

                    loDmsService = null;

                }

                loTemp = null;

            }

            poPIContext = null;

            // CUSTOM CODE END

        }



        /// <summary>
        /// Builds one AuditRecord entity and adds it once for each listed document that
        /// GetDocEntityByID finds. The event code is looked up once up front, and a result of 0
        /// ends the method before anything else happens. The entity instance is reused: before each
        /// AddDmsEntity, its Audit Entity lookup is repointed to the current document and that
        /// document's major and minor version.
        /// </summary>
        void AuditDocumentEvent(XmlDocument poxmldoc, CDmsService poDmsService, string psAuditEvent, string psComment, int plEventResult, string psUserID = "")

        {

            // DECLARATION SECTION - START

            CDmsEntity loDmsEntity = null;

            CLookupAttribute loLookuptemp = null;

            CLookup loDocID = null;

            // Looked up with AUDIT_EVENT_FAILURE as the first argument and the event name, such as
            // review_request. The single result applies to every document in the list.
            int liAuditEvent = poDmsService.GetAuditEventCode(AUDIT_EVENT_FAILURE, psAuditEvent);

            // DECLARATION SECTION - END

            if (liAuditEvent == 0) { return; }



            // CUSTOM CODE START

            XmlNode loUserList = poxmldoc.SelectSingleNode("//documents");

            // The documents element lists the target documents as children with an id attribute;
            // without it nothing is audited.
            if (loUserList == null) { return; }



            CDmsEntity loAuditRoleEntity = poDmsService.NewDmsEntity(AUDITRECORD_ENTITY);

            loAuditRoleEntity.Id = 0;

            // A null or empty user ID stores a null Audit User. Otherwise the ID must parse as an
            // Int32, or Convert.ToInt32 throws FormatException.
            if (string.IsNullOrEmpty(psUserID))

            {

                loAuditRoleEntity.Attributes["Audit User"].IsNullValue = true;

            }

            else

            {

                loLookuptemp = (CLookupAttribute)loAuditRoleEntity.Attributes["Audit User"];

                loLookuptemp.EntityID = Convert.ToInt32(psUserID);

                loLookuptemp = null;

            }

            // Numeric attributes are stored as doubles; for example, a result of 1 is written as
            // 1.0.
            loAuditRoleEntity.Attributes["Event Result"].Value = Convert.ToDouble(plEventResult);

            loAuditRoleEntity.Attributes["Event Group"].Value = Convert.ToDouble(EVENT_GROUP_WORKFLOW);

            loAuditRoleEntity.Attributes["Event Code"].Value = Convert.ToDouble(liAuditEvent);

            loAuditRoleEntity.Attributes[COMMENT_ENTITY].Value = psComment;

            // This lookup attribute is held across the loop and rewritten for each document before
            // that document's record is added.
            loLookuptemp = (CLookupAttribute)loAuditRoleEntity.Attributes["Audit Entity"];



            foreach (XmlNode loUserNode in loUserList.ChildNodes)

            {

                loDocID = new CLookup();

                loDocID.EntityID = Convert.ToInt32(loUserNode.Attributes.GetNamedItem("id").InnerText);

                loDocID.EntityType = DOC_ENTITY;

                // Negative IDs take the ETC_DRAFT type code, and zero or positive IDs take
                // ETC_DOCUMENT; for example, id -5 gives ETC_DRAFT and id 12 gives ETC_DOCUMENT.
                loDocID.EntityTypeCode = (loDocID.EntityID < 0) ? (modAppConstatns.ETC_DRAFT) : (modAppConstatns.ETC_DOCUMENT);

                loDmsEntity = poDmsService.GetDocEntityByID(loDocID);

                // Documents the service cannot return are skipped and get no audit record.
                if (loDmsEntity != null)

                {

                    loLookuptemp.EntityID = loDmsEntity.Id;

                    loLookuptemp.EntityTypeCode = (loLookuptemp.EntityID < 0) ? (modAppConstatns.ETC_DRAFT) : (modAppConstatns.ETC_DOCUMENT);

                    // Version numbers come from the fetched entity's Major Version and Minor
                    // Version attributes.
                    loLookuptemp.EntityMajorVersion = Convert.ToInt32(loDmsEntity.Attributes["Major Version"].Value);

                    loLookuptemp.EntityMinorVersion = Convert.ToInt32(loDmsEntity.Attributes["Minor Version"].Value);

                    poDmsService.AddDmsEntity(loAuditRoleEntity);

                }

                loDmsEntity = null;

                loDocID = null;

            }

            // CUSTOM CODE END

        }



        /// <summary>
        /// Works like AuditDocumentEvent but reads its targets from the recordserieslist element.
        /// It takes each target's type code from its typecode attribute and looks up the event code
        /// per target with that type code, so targets whose code comes back 0 are skipped while the
        /// others get a record. Versions are set to 0 and no entity is fetched.
        /// </summary>
        void AuditRecordSeriesEvent(XmlDocument poxmldoc, CDmsService poDmsService, string psAuditEvent, string psComment, int plEventResult, string psUserID = "")

        {

            // DECLARATION SECTION - START

            CLookupAttribute loLookuptemp = null;

            int liAuditEvent = 0;

            // DECLARATION SECTION - END

            // CUSTOM CODE START

            XmlNode loUserList = poxmldoc.SelectSingleNode("//recordserieslist");

            if (loUserList == null) { return; }



            CDmsEntity loAuditRoleEntity = poDmsService.NewDmsEntity(AUDITRECORD_ENTITY);

            loAuditRoleEntity.Id = 0;

            if (string.IsNullOrEmpty(psUserID))

            {

                loAuditRoleEntity.Attributes["Audit User"].IsNullValue = true;

            }

            else

            {

                loLookuptemp = (CLookupAttribute)loAuditRoleEntity.Attributes["Audit User"];

                loLookuptemp.EntityID = Convert.ToInt32(psUserID);

                loLookuptemp = null;

            }

            loAuditRoleEntity.Attributes["Event Result"].Value = Convert.ToDouble(plEventResult);

            loAuditRoleEntity.Attributes["Event Group"].Value = Convert.ToDouble(EVENT_GROUP_WORKFLOW);

            loAuditRoleEntity.Attributes[COMMENT_ENTITY].Value = psComment;

            loLookuptemp = (CLookupAttribute)loAuditRoleEntity.Attributes["Audit Entity"];



            foreach (XmlNode loUserNode in loUserList.ChildNodes)

            {

                // A missing or non-numeric id or typecode attribute throws here and stops the
                // remaining targets.
                loLookuptemp.EntityID = Convert.ToInt32(loUserNode.Attributes.GetNamedItem("id").InnerText);

                loLookuptemp.EntityTypeCode = Convert.ToInt32(loUserNode.Attributes.GetNamedItem("typecode").InnerText);

                // The event code is resolved separately for each target's type code, not once for
                // the whole list.
                liAuditEvent = poDmsService.GetAuditEventCode(loLookuptemp.EntityTypeCode, psAuditEvent);

                if (liAuditEvent != 0)

                {

                    // Event Code is set only when a code exists, and it is rewritten per target
                    // before the shared entity is added.
                    loAuditRoleEntity.Attributes["Event Code"].Value = Convert.ToDouble(liAuditEvent);

                    // Both version numbers are fixed at 0 for these targets.
                    loLookuptemp.EntityMajorVersion = 0;

                    loLookuptemp.EntityMinorVersion = 0;

                    poDmsService.AddDmsEntity(loAuditRoleEntity);

                }

            }

            // CUSTOM CODE END

        }



        /// <summary>
        /// Follows the same steps as AuditRecordSeriesEvent but reads its targets from the stack
        /// element instead of recordserieslist.
        /// </summary>
        void AuditStackEvent(XmlDocument poxmldoc, CDmsService poDmsService, string psAuditEvent, string psComment, int plEventResult, string psUserID = "")

        {

            // DECLARATION SECTION - START

            CLookupAttribute loLookuptemp = null;

            int liAuditEvent = 0;

            // DECLARATION SECTION - END



            // CUSTOM CODE START

            XmlNode loUserList = poxmldoc.SelectSingleNode("//stack");

            if (loUserList == null) { return; }



            CDmsEntity loAuditRoleEntity = poDmsService.NewDmsEntity(AUDITRECORD_ENTITY);

            loAuditRoleEntity.Id = 0;

            if (string.IsNullOrEmpty(psUserID))

            {

                loAuditRoleEntity.Attributes["Audit User"].IsNullValue = true;

            }

            else

            {

                loLookuptemp = (CLookupAttribute)loAuditRoleEntity.Attributes["Audit User"];

                loLookuptemp.EntityID = Convert.ToInt32(psUserID);

                loLookuptemp = null;

            }

            loAuditRoleEntity.Attributes["Event Result"].Value = Convert.ToDouble(plEventResult);

            loAuditRoleEntity.Attributes["Event Group"].Value = Convert.ToDouble(EVENT_GROUP_WORKFLOW);

            loAuditRoleEntity.Attributes[COMMENT_ENTITY].Value = psComment;

            loLookuptemp = (CLookupAttribute)loAuditRoleEntity.Attributes["Audit Entity"];



            foreach (XmlNode loUserNode in loUserList.ChildNodes)

            {

                loLookuptemp.EntityID = Convert.ToInt32(loUserNode.Attributes.GetNamedItem("id").InnerText);

                loLookuptemp.EntityTypeCode = Convert.ToInt32(loUserNode.Attributes.GetNamedItem("typecode").InnerText);

                liAuditEvent = poDmsService.GetAuditEventCode(loLookuptemp.EntityTypeCode, psAuditEvent);

                if (liAuditEvent != 0)

                {

                    loAuditRoleEntity.Attributes["Event Code"].Value = liAuditEvent;

                    loLookuptemp.EntityMajorVersion = 0;

                    loLookuptemp.EntityMinorVersion = 0;

                    poDmsService.AddDmsEntity(loAuditRoleEntity);

                }

            }

            // CUSTOM CODE END

        }

        /// <summary>
        /// Creates one Comment entity holding psNote and passes it to AddComment for each child of
        /// the documents element. A single CLookup is reused and rewritten per child with the
        /// document's id and a type code chosen by the id's sign. AddNote does not use the returned
        /// value.
        /// </summary>
        bool ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext, string psNote)
        {
            // PRE VALIDATE INPUT START
            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - START
            Log(LogHelper.LogType.Info, null, null, "BEGIN");
            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - END
            // PRE VALIDATE INPUT END

            // CUSTOM CODE START

            XmlNode loDocumentList = poxmldoc.SelectSingleNode("//documents");
            // Without a documents element, no comment entity is created.
            if (loDocumentList == null) { return false; }

            CDmsEntity loCommentEntity = poDmsService.NewDmsEntity(COMMENT_ENTITY);
            loCommentEntity.Id = 0;
            // CommentedBy, set on the next line, takes the task's ResourceID, which must parse as
            // an integer or Convert.ToInt32 throws.
            loCommentEntity.Attributes[COMMENT_ENTITY].Value = psNote;
            ((CLookupAttribute)loCommentEntity.Attributes["CommentedBy"]).EntityID = Convert.ToInt32(poTaskContext.ResourceID);
            CLookup loObjectID = new CLookup();

            foreach (XmlNode loDocumentNode in loDocumentList.ChildNodes)
            {
                loObjectID.EntityID = Convert.ToInt32(loDocumentNode.Attributes.GetNamedItem("id").InnerText);
                loObjectID.EntityType = DOC_ENTITY;
                // Same sign rule as AuditDocumentEvent: negative ids take ETC_DRAFT, others take
                // ETC_DOCUMENT.
                loObjectID.EntityTypeCode = (loObjectID.EntityID < 0) ? (modAppConstatns.ETC_DRAFT) : (modAppConstatns.ETC_DOCUMENT);
                Log(LogHelper.LogType.Debug, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}",
                    loObjectID.EntityType, loObjectID.EntityID, loObjectID.EntityTypeCode);
                // The same comment entity is handed to AddComment for every listed document.
                poDmsService.AddComment(loObjectID, loCommentEntity);
                Log(LogHelper.LogType.Debug, null, null, "Comment added");
            }

            // POST VALIDATE INPUT START
            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - START
            Log(LogHelper.LogType.Info, null, null, "END");
            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - END
            // POST VALIDATE INPUT END
            return false;
        }

        /// <summary>
        /// Adds psNote as a comment to each child of the stack element, targeting each as a
        /// DataEntity with the node's id and typecode attributes. Unlike ProcessDocument, it sets
        /// the comment entity's TypeName and TypeCode explicitly before use.
        /// </summary>
        void ProcessStack(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext, string psNote)
        {
            // PRE VALIDATE INPUT START
            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - START
            Log(LogHelper.LogType.Info, null, null, "BEGIN");
            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - END
            // PRE VALIDATE INPUT END

            // DECLARATION SECTION - START
            int liObjID = 0;
            int liObjTypeCode = 0;
            // DECLARATION SECTION - END

            // CUSTOM CODE START
            XmlNode loStackList = poxmldoc.SelectSingleNode("//stack");
            // No stack element means nothing to comment on.
            if (loStackList == null) { return; }

            CDmsEntity loCommentEntity = poDmsService.NewDmsEntity(COMMENT_ENTITY);
            loCommentEntity.TypeName = COMMENT_ENTITY;
            loCommentEntity.TypeCode = modAppConstatns.ETC_COMMENT;
            loCommentEntity.Id = 0;
            loCommentEntity.Attributes[COMMENT_ENTITY].Value = psNote;
            ((CLookupAttribute)loCommentEntity.Attributes["CommentedBy"]).EntityID = Convert.ToInt32(poTaskContext.ResourceID);
            CLookup loObjectID = new CLookup();

            foreach (XmlNode loStackNode in loStackList.ChildNodes)
            {
                liObjID = Convert.ToInt32(loStackNode.Attributes.GetNamedItem("id").InnerText);
                // Both attributes must exist and be numeric. A bad node throws and the remaining
                // nodes get no comment, though AddNote still closes the database in its finally
                // block.
                liObjTypeCode = Convert.ToInt32(loStackNode.Attributes.GetNamedItem("typecode").InnerText);
                loObjectID.EntityID = liObjID;
                loObjectID.EntityType = DATA_ENTITY;
                loObjectID.EntityTypeCode = liObjTypeCode;
                Log(LogHelper.LogType.Debug, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}",
                    loObjectID.EntityType, loObjectID.EntityID, loObjectID.EntityTypeCode);
                poDmsService.AddComment(loObjectID, loCommentEntity);
                Log(LogHelper.LogType.Debug, null, null, "Comment added");
            }

            // POST VALIDATE INPUT START
            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - START
            Log(LogHelper.LogType.Info, null, null, "END");
            // DO NOT REMOVE/MODIFY THE LOG STATEMENT - END
            // POST VALIDATE INPUT END
        }

        /// <summary>
        /// Fills the per-index values of the dmsobject.link, dmsobject.id and dmsobject.name
        /// variables of a repeat expression and returns how many objects were found, which Execute
        /// stores as LoopCount. The process parameter named by LoopObject must be a non-null
        /// dms.object holding XML. Invalid XML is caught and yields 0, as does a missing dmsobject
        /// element or an absence of matching elements. The objects are the elements named after the
        /// dmsobject's entitytype attribute.
        /// </summary>
        int SetObjectVariable(IRuntime poRuntime, string psObjName, ITaskContext poTaskContext, ref IProcessInstanceContext poPIContext, CFormatExpression poFormatExp)
        {
            // DECLARATION SECTION - START
            XmlDocument loXmlDoc = null;
            XmlNode loDmsObject = null;
            XmlNodeList loDmsObjectList = null;
            XmlNode loObj = null;
            string lsDbID = string.Empty;
            string lsTypeName = string.Empty;
            string lsFormat = string.Empty;
            string lsLink = string.Empty;
            IService loConfigurationService = null;
            int liCount = 0;

            // CUSTOM CODE START

            if (poPIContext == null) { poPIContext = poRuntime.GetProcessInstanceContext(poTaskContext.ProcessID); }

            // The loop object text also serves as the name of the process parameter to read.
            IParameterValue loTemp = poPIContext.Parameters.Item(poFormatExp.LoopObject);

            if ((loTemp.LookupType.ToLower() == "dms.object") && (!loTemp.IsNull))
            {
                loXmlDoc = new XmlDocument();
                bool isDocXMLValid = false;
                try
                {
                    loXmlDoc.LoadXml(Convert.ToString(loTemp.Value));
                    isDocXMLValid = true;
                }
                catch { isDocXMLValid = false; }
                if (isDocXMLValid)
                {
                    loDmsObject = loXmlDoc.SelectSingleNode("//dmsobject");
                    if (loDmsObject != null)
                    {
                        lsDbID = loDmsObject.Attributes.GetNamedItem("dbid").InnerText;
                        lsTypeName = loDmsObject.Attributes.GetNamedItem("entitytype").InnerText;
                        // The element name comes from entitytype. For entitytype document, every
                        // document element anywhere in the XML becomes one index, in document
                        // order.
                        loDmsObjectList = loXmlDoc.SelectNodes("//" + lsTypeName);
                        liCount = loDmsObjectList.Count;
                        loConfigurationService = poRuntime.GetService("ConfigurationService");
                        if (loConfigurationService != null)
                        {
                            // The link template is read from the Links settings for this entity
                            // type. Without the configuration service the template stays empty,
                            // and every link comes out as an empty string.
                            lsFormat = ((IConfigurationHandler)loConfigurationService).GetSettings("Links", lsTypeName, "");
                            loConfigurationService = null;
                        }
                        if (loDmsObjectList != null)
                        {
                            for (int liIndex = 0; liIndex < liCount; liIndex++)
                            {
                                loObj = loDmsObjectList.Item(liIndex);
                                // Variable names are compared case-insensitively; the expression's
                                // other variables are left alone.
                                foreach (CVariable loVariable in poFormatExp.Variables.Values)
                                {
                                    if (loVariable.Name.ToLower() == "dmsobject.link")
                                    {
                                        lsLink = lsFormat;
                                        // Placeholders are replaced in turn: =# becomes the object
                                        // id, =$ its typecode and =! the database id. With
                                        // template a=#;b=$;c=!, id 42, typecode 7 and dbid 3, the
                                        // result is a=42;b=7;c=3.
                                        lsLink = lsLink.Replace("=#", "=" + loObj.Attributes.GetNamedItem("id").InnerText);
                                        lsLink = lsLink.Replace("=$", "=" + loObj.Attributes.GetNamedItem("typecode").InnerText);
                                        lsLink = lsLink.Replace("=!", "=" + lsDbID);
                                        // The index is the element's position in the node list, so
                                        // each variable's values line up for the same object.
                                        loVariable.SetValue(liIndex, lsLink);
                                    }
                                    else if (loVariable.Name.ToLower() == "dmsobject.id")
                                    {
                                        loVariable.SetValue(liIndex, loObj.Attributes.GetNamedItem("id").InnerText);
                                    }
                                    else if (loVariable.Name.ToLower() == "dmsobject.name")
                                    {
                                        loVariable.SetValue(liIndex, loObj.Attributes.GetNamedItem("name").InnerText);
                                    }
                                }
                            }
                            loDmsObjectList = null;
                        }
                        loDmsObject = null;
                    }
                }
                loXmlDoc = null;
            }
            // Returns 0 when the parameter is not a dms.object, the XML does not load, or there is
            // no dmsobject element.
            return liCount;
            // CUSTOM CODE END
        }

        /// <summary>
        /// Resolves one template variable by upper-case name from three groups: task parameters,
        /// task context fields and process context fields. Group membership is tested by finding
        /// the name inside a comma-separated list string, and within the last two groups the switch
        /// needs the exact name. A name that no case matches returns an empty string.
        /// </summary>
        string SetVariableValue(IRuntime poRuntime, string psVarName, ITaskContext poTaskContext, ref IProcessInstanceContext poPIContext)
        {
            string lsValue = string.Empty;

            // Task parameter values. A null value renders as a dash, REVIEWED is converted with
            // Convert.ToString, REVIEWDATE is formatted as a date, and COMMENTS or DETAILS are
            // cast to string.
            if ("REVIEWED,COMMENTS,DETAILS,REVIEWDATE".IndexOf(psVarName) >= 0)
            {
                if (poTaskContext.ParameterValues.Item(psVarName).IsNull)
                {
                    lsValue = "-";
                }
                else
                {
                    if (string.Compare(psVarName, "REVIEWED", true) == 0)
                    {
                        lsValue = Convert.ToString(poTaskContext.ParameterValues.Item(psVarName).Value);
                    }
                    else if (string.Compare(psVarName, "REVIEWDATE", true) == 0)
                    {
                        // The pattern gives the abbreviated weekday, abbreviated month, unpadded
                        // day, four-digit year, 12-hour hour, two-digit minutes and AM/PM
                        // designator, using the current culture's names.
                        lsValue = ((System.DateTime)poTaskContext.ParameterValues.Item(psVarName).Value).ToString("ddd, MMM d yyyy h:mm tt");
                    }
                    else
                    {
                        lsValue = (string)poTaskContext.ParameterValues.Item(psVarName).Value;
                    }
                }
            }
            else if ("RESOURCENAME,RESOURCEID,RESOURCETYPE,TASKID,TASKINDEX,PROCESSID,ACTIVITYID".IndexOf(psVarName) >= 0)
            {
                switch (psVarName)
                {
                    case "RESOURCENAME":
                        lsValue = poTaskContext.ResourceName;
                        break;
                    case "RESOURCEID":
                        lsValue = poTaskContext.ResourceID;
                        break;
                    case "RESOURCETYPE":
                        lsValue = poTaskContext.ResourceType;
                        break;
                    case "TASKID":
                        lsValue = poTaskContext.TaskID.ToString();
                        break;
                    case "TASKINDEX":
                        lsValue = poTaskContext.TaskIndex.ToString();
                        break;
                    case "PROCESSID":
                        lsValue = poTaskContext.ProcessID.ToString();
                        break;
                    case "ACTIVITYID":
                        lsValue = poTaskContext.ActivityID.ToString();
                        break;
                    default:
                        break;
                }
            }
            else if ("PROCESSNAME,INITIATORCOMMENT,INITIATORID,INITIATORNAME,INITIATORTYPE".IndexOf(psVarName) >= 0)
            {
                // The process context is fetched only if the caller passed null, and the ref hands
                // it back for later calls.
                if (poPIContext == null)
                {
                    poPIContext = poRuntime.GetProcessInstanceContext(poTaskContext.ProcessID);
                }
                switch (psVarName)
                {
                    case "PROCESSNAME":
                        lsValue = poPIContext.ProcessName;
                        break;
                    case "INITIATORCOMMENT":
                        lsValue = poPIContext.InitiatorComments;
                        break;
                    case "INITIATORID":
                        lsValue = poPIContext.InitiatorID;
                        break;
                    case "INITIATORNAME":
                        lsValue = poPIContext.InitiatorName;
                        break;
                    case "INITIATORTYPE":
                        lsValue = poPIContext.InitiatorType;
                        break;
                    default:
                        break;
                }
            }
            return lsValue;
        }

        /// <summary>
        /// Writes through a LogWrapper that is created on first use with fixed constructor
        /// arguments and kept in _logWrapper for later calls. A null args array calls the overload
        /// without arguments; otherwise the message and args are passed on together.
        /// </summary>
        void Log(LogHelper.LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
                _logWrapper = new LogHelper.LogWrapper("000000", "WorkflowSDK", "");
            if (args != null)
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            else
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);

        }
    }
}
