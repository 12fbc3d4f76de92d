/*
 * Applies a named DMS security label to documents or record series described by the first workflow
 * process parameter, which is an XML descriptor of DMS objects. Execute reads the dmsobject
 * element's entitytype and dbid, opens that database, dispatches to a handler chosen by entity
 * type, and closes the database in a finally block. Each handler resolves the label from the
 * task's LABEL_NAME property and calls ApplySecurityLabel once per listed entity, returning
 * whether it got that far. Execute returns activity_completed whenever it returns normally and
 * reports the outcome through the LABELNAME and LABELAPPLIED task output parameters. All logging
 * goes through one lazily created LogWrapper.
 */
using System;
using System.Xml;
using LibDmsSvr20;
using wkflib;
using LogHelper;


namespace Activities
{
    public partial class ApplySecurityLabel : IActivityRuntime
    {
        /// <summary>
        /// Entity type names placed in CLookup.EntityType when entities are handed to the DMS
        /// service.
        /// </summary>
        private  const string RECORDSERIES_ENTITY                       = "RecordSeries";
        private  const string DATA_ENTITY                               = "DataEntity";
        private  const String DOC_ENTITY                                = "Document";
        private  const string SECURITYLABEL_ENTITY                      = "SecurityLabel";

        private  const string ATTR_DOCTYPE                              = "DocTypeCode";

        #region "IActivityRuntime Implementation"
        /// <summary>
        /// No per-activity setup is needed, so initialization does nothing.
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime,
                                         ICompositeTaskContext vCompositeTaskContext)
        {
        }

        /// <summary>
        /// This activity has no composite-task work, so evaluation only logs and reports
        /// completion.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime,
                                                                       ICompositeTaskContext vCompositeTaskContext,
                                                                       ITaskContext vCompositeTaskOutput)
        {
            Log(LogType.Debug, null, null, "BEGIN");
            Log(LogType.Info, null, null, "Result: {0}", wkflib.EnumCompositeTaskStatus.activity_completed);
            Log(LogType.Debug, null, null, "END");

            return wkflib.EnumCompositeTaskStatus.activity_completed;
        }
        #endregion

        /// <summary>
        /// Executes the CYROREL Apply Securitylabel activity to apply securitylabel to DMS entities.
        /// </summary>
        #region "Activity Execution"
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime,
                                                ITaskContext vTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");                       

            CDmsService loDmsService = null;
            IProcessInstanceContext loProcessInstanceContext = null;
            IParameterValue loParamVal = null;
            XmlDocument loxmldoc = null;
            string lsEntityType = string.Empty;
            int liDatabaseId = 0;
            string lsEntityPath = string.Empty;
            CCredentials loCredentials = null;

            // Without a DmsService nothing is opened or labelled; lbIsApplied stays false and
            // execution falls through to the audit logging and the output parameters.
            var service = (IService)vRuntime.GetService("DmsService");
            bool lbIsApplied = false;
            if (service != null)
            {
                loProcessInstanceContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                
                Log(LogType.Info, null, null, "Process Name {0} started on {1} by {2}", loProcessInstanceContext.ProcessName, loProcessInstanceContext.StartedOn, loProcessInstanceContext.InitiatorName);

                // Only the first process parameter is read. It must have lookup type dms.object,
                // compared case-insensitively, and a non-null value, otherwise no label is
                // applied.
                if (loProcessInstanceContext.Parameters.Count > 0)
                {
                    loParamVal = loProcessInstanceContext.Parameters.Item(0);
                    if (loParamVal.LookupType.ToLower() == "dms.object" && ! loParamVal.IsNull)
                    {
                        loDmsService = (CDmsService)service;
                        loxmldoc = new XmlDocument();
                        // The value must be XML containing a dmsobject element with entitytype,
                        // dbid, dbpath and dbtype attributes; a missing element or attribute
                        // yields a null node, and the following InnerText access throws.
                        loxmldoc.LoadXml(Convert.ToString(loParamVal.Value));
                        XmlNode loDmsNode = loxmldoc.SelectSingleNode("//dmsobject");
                        lsEntityType = loDmsNode.Attributes.GetNamedItem("entitytype").InnerText;
                        liDatabaseId = Convert.ToInt32(loDmsNode.Attributes.GetNamedItem("dbid").InnerText);
                        lsEntityPath = loDmsNode.Attributes.GetNamedItem("dbpath").InnerText;

                        // dbtype must be an integer string, or Convert.ToInt32 throws
                        // FormatException before the database is opened.
                        int iDBType = Convert.ToInt32(loDmsNode.Attributes.GetNamedItem("dbtype").InnerText);
                    

                        // A dbid of -1 skips opening the database and all handlers, so
                        // LABELAPPLIED is reported as false.
                        if (liDatabaseId != -1 )
                        {
                            loCredentials = new CCredentials();
                            // OpenDB runs before the try block, so the CloseDB in the finally is
                            // reached only after the open has succeeded; if OpenDB throws, no
                            // close is attempted.
                            loDmsService.OpenDB(liDatabaseId, loCredentials);
                            try
                            {
                            loCredentials = null;

                            Log(LogType.Info, null, null, "DB Opened");

                            Log(LogType.Info, null, null, "Entity Type: {0}", lsEntityType);

                            // Entity types are matched case-insensitively against document,
                            // stackitem and recordseries; any other value leaves lbIsApplied false
                            // while the database is still opened and closed.
                            if (string.Compare(lsEntityType, "document", true) == 0)
                            {
                                lbIsApplied = this.ProcessDocument(loxmldoc, loDmsService, vTaskContext);
                            }
                            else if (string.Compare(lsEntityType, "stackitem", true) == 0)
                            {
                                lbIsApplied = this.ProcessStack(loxmldoc, loDmsService, vTaskContext);
                            }
                            else if (string.Compare(lsEntityType, "recordseries", true) == 0)
                            {
                                lbIsApplied = this.ProcessRecordSeries(loxmldoc, loDmsService, vTaskContext);
                            }

                            }
                            finally
                            {
                            // Closing in the finally keeps the database from staying open when a
                            // handler throws; that exception then leaves Execute before the output
                            // parameters are set.
                            loDmsService.CloseDB();
                            Log(LogType.Info, null, null, "DB Closed");
                            }
                        }
                    }
                }

            }

            // Audit entry at User level. The process name and ID fall back to null when no process
            // context was fetched because the DMS service was missing.
            Log(LogType.User, null, null, string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Label Name={5}|Result={6}",
                                    loProcessInstanceContext != null ? (object)loProcessInstanceContext.ProcessName : null, loProcessInstanceContext != null ? (object)loProcessInstanceContext.ProcessID : null, "ApplySecurityLabel", vTaskContext.Properties.Item("NAME").Value, vTaskContext.ResourceName, vTaskContext.Properties.Item("LABEL_NAME").Value, lbIsApplied));

            Log(LogType.Info, null, null, "Security Label Name: {0}", vTaskContext.Properties.Item("LABEL_NAME").Value);
            Log(LogType.Info, null, null, "Label Applied: {0}", lbIsApplied);

            // Downstream steps must read LABELAPPLIED to learn the outcome, because the task
            // status returned below is activity_completed whether or not a label was applied.
            vTaskContext.ParameterValues.Item("LABELNAME").Value = vTaskContext.Properties.Item("LABEL_NAME").Value;
            vTaskContext.ParameterValues.Item("LABELAPPLIED").Value = lbIsApplied;

            Log(LogType.Info, null, null, "Result: {0}", EnumTaskStatus.activity_completed);
            Log(LogType.Debug, null, null, "END");

            return EnumTaskStatus.activity_completed;
        }
        #endregion

        #region "Private Routines"

        /// <summary>
        /// Returns false when the XML has no documents element or when no label matches the
        /// LABEL_NAME property. Otherwise it applies the label to every child of the first
        /// documents element and returns true, even when there are no children.
        /// </summary>
        private bool ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");

            bool lbApplied = false;
            XmlNode docsNode = poxmldoc.SelectSingleNode("//documents");

            if (docsNode == null)
            {
                return lbApplied;
            }

            // The LABEL_NAME property is cast to string, so a non-string value throws
            // InvalidCastException instead of making the method return false.
            CDmsEntity ldmsSecLabel = poDmsService.GetSecurityLabelByName((string)poTaskContext.Properties.Item("LABEL_NAME").Value);

            if (ldmsSecLabel == null)
            {
                return lbApplied;
            }

            // The label lookup is built once from the resolved label entity and reused for every
            // document.
            CLookup lookupSecLabel = new CLookup();
            lookupSecLabel.EntityID = ldmsSecLabel.Id;
            lookupSecLabel.EntityType = ldmsSecLabel.TypeName;
            lookupSecLabel.EntityTypeCode = ldmsSecLabel.TypeCode;

            // A single lookup instance is reused; its fields are overwritten on each pass before
            // ApplySecurityLabel receives it.
            CLookup lookupDoc = new CLookup();

            // Each child must be an element with an integer id attribute; a non-element child has
            // null Attributes, and a missing id makes GetNamedItem return null, so either case
            // throws.
            foreach (XmlNode docNode in docsNode.ChildNodes)
            {
                lookupDoc.EntityID = Convert.ToInt32(docNode.Attributes.GetNamedItem("id").InnerText);
                lookupDoc.EntityType = DOC_ENTITY;
                // Negative ids are treated as drafts. For example, id -15 gets ETC_DRAFT and id 42
                // gets ETC_DOCUMENT.
                lookupDoc.EntityTypeCode = (lookupDoc.EntityID < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;

                poDmsService.ApplySecurityLabel(lookupDoc, lookupSecLabel);
                Log(LogType.Info, null, null, "Applied Security Label {0} to Document {1}", ldmsSecLabel.Id, lookupDoc.EntityID);
            }
            Log(LogType.Debug, null, null, "END");

            return true;
        }

        /// <summary>
        /// Follows the same contract as ProcessDocument, but works on the children of the first
        /// recordserieslist element and writes no per-item log entry.
        /// </summary>
        private bool ProcessRecordSeries(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            bool lbApplied = false;
            int liRecordSeriesID = 0;
            int liTypeCode = 0;
            string liEntityID = string.Empty;

            XmlNode rsNode = poxmldoc.SelectSingleNode("//recordserieslist");

            if (rsNode == null)
            {
                return lbApplied;
            }

            CDmsEntity ldmsSecLabel = poDmsService.GetSecurityLabelByName((string)(poTaskContext.Properties.Item("LABEL_NAME").Value));

            if (ldmsSecLabel == null)
            {
                rsNode = null;
                return lbApplied;
            }

            CLookup lookupSecLabel = new CLookup();
            lookupSecLabel.EntityID = ldmsSecLabel.Id;
            lookupSecLabel.EntityType = ldmsSecLabel.TypeName;
            lookupSecLabel.EntityTypeCode = ldmsSecLabel.TypeCode;

            CLookup lookupRecordSeries = new CLookup();

            foreach (XmlNode rsNode1 in rsNode.ChildNodes)
            {
                // Both id and typecode come from the XML and must parse as integers; the type code
                // is passed through unchanged rather than derived from the id.
                liRecordSeriesID = Convert.ToInt32(rsNode1.Attributes.GetNamedItem("id").InnerText);
                liTypeCode = Convert.ToInt32(rsNode1.Attributes.GetNamedItem("typecode").InnerText);

                lookupRecordSeries.EntityID = liRecordSeriesID;
                lookupRecordSeries.EntityType = RECORDSERIES_ENTITY;
                lookupRecordSeries.EntityTypeCode = liTypeCode;

                poDmsService.ApplySecurityLabel(lookupRecordSeries, lookupSecLabel);
            }

            return true;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Created on the first Log call and then kept for the lifetime of this activity instance.
        /// </summary>
        private LogWrapper _logWrapper;

        /// <summary>
        /// Forwards to LogWrapper. Because of params, a call with no arguments after the message
        /// passes an empty array rather than null, so the second branch runs only when a caller
        /// passes null explicitly.
        /// </summary>
        void Log(LogType pLogType, System.Collections.Generic.IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null) _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");

            if (args != null)
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            }
            else
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
            }
        }

        #endregion

    }
}
