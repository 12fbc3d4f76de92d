/*
 * Workflow activity that publishes the documents named by a process instance's first parameter.
 * Execute reads that parameter as XML and takes the entity type and database id from its dmsobject
 * node. It then opens the database through the runtime's DmsService and, for document entities,
 * hands the XML to ProcessDocument, which walks the documents node and calls Publish on the
 * service for each selected entry. CloseDB runs in a finally block, so a database opened in
 * Execute is closed even if publishing throws. Log creates one LogWrapper on first use and reuses
 * it for later calls on the same instance.
 */
using LibDmsSvr20;
using LogHelper;
using System;
using wkflib;

namespace Activities
{
    public class Publish : IActivityRuntime
    {
        #region Constants
        #region Entity constants
        //Entity names
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";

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
        #endregion
        #endregion

        #region Private variables
        /// <summary>
        /// Null until the first Log call creates it; reused by every later call on this instance.
        /// </summary>
        private LogHelper.LogWrapper _logWrapper;
        #endregion
        #region IActivityRuntime members
        /// <summary>
        /// No setup is done here; all work happens in Execute.
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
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
        /// Returns tstFinished on every path that does not throw, including when the service, the
        /// parameter or a usable database id is missing and nothing is published.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogType.FileOnly, null, null, "BEGIN");
            CDmsService oDmsService = null;
            IProcessInstanceContext oPIContext = null;
            IParameterValue oPIDocParam = null;
            System.Xml.XmlDocument oXmlDoc = null;
            string sEntityType = string.Empty;
            int nDBID = 0;
            string sDatabasePath = string.Empty;
            int tempDbType = 0;
            CCredentials oCredentials = null;
            // When the runtime has no DmsService, oPIContext stays null, which is why the audit
            // line at the end uses the null-conditional operator and logs empty instance fields.
            IService oService = vRuntime.GetService("DmsService");
            if (oService != null)
            {
                oPIContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                Log(LogType.Info, null, null, "Process Name {0} started on {1} by {2}", oPIContext.ProcessName, oPIContext.StartedOn, oPIContext.InitiatorName);
                //Check activity input parameter
                if (oPIContext.Parameters.Count > 0)
                {
                    // Only the first process parameter is considered, and only when its lookup
                    // type equals dms.object after ToLower and it holds a value.
                    oPIDocParam = oPIContext.Parameters.Item(0);
                    if (oPIDocParam.LookupType.ToLower() == "dms.object" && !oPIDocParam.IsNull)
                    {
                        oDmsService = (CDmsService)oService;
                        //Get single document Id or attachment Id
                        oXmlDoc = new System.Xml.XmlDocument();
                        // A value with no dmsobject node, or one missing its entitytype, dbid,
                        // dbpath or dbtype attribute, throws NullReferenceException; a non-numeric
                        // dbid or dbtype makes Convert.ToInt32 throw FormatException.
                        oXmlDoc.LoadXml(Convert.ToString(oPIDocParam.Value));
                        System.Xml.XmlNode oListNode = oXmlDoc.SelectSingleNode("//dmsobject");
                        sEntityType = oListNode.Attributes.GetNamedItem("entitytype").InnerText;
                        nDBID = Convert.ToInt32(oListNode.Attributes.GetNamedItem("dbid").InnerText);
                        sDatabasePath = oListNode.Attributes.GetNamedItem("dbpath").InnerText;
                        tempDbType = Convert.ToInt32(oListNode.Attributes.GetNamedItem("dbtype").InnerText);
                        // A dbid of -1 skips opening the database and publishing altogether.
                        if (nDBID != -1)
                        {
                            oCredentials = new CCredentials();
                            oDmsService.OpenDB(nDBID, oCredentials);
                            oCredentials = null;
                            // OpenDB runs outside the try, so if it throws, CloseDB is not called;
                            // once it succeeds, the finally always closes the database. Entity
                            // types other than document (compared case-insensitively) just open
                            // and close it.
                            try
                            {
                                if (string.Compare(sEntityType, "document", true) == 0)
                                {
                                    ProcessDocument(oXmlDoc, oDmsService, vTaskContext);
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
            Log(LogType.Audit, null, null, $"WkfInstanceName={oPIContext?.ProcessName}|WkfInstanceID={oPIContext?.ProcessID}|Activity={"Publish"}({vTaskContext.Properties.Item("NAME").Value})|User={vTaskContext.ResourceName}|Result=Published");
            Log(LogType.Info, null, null, "Result: {0}", EnumTaskStatus.tstFinished);

            Log(LogType.FileOnly, null, null, "END");
            return EnumTaskStatus.tstFinished;
        }
        #endregion
        /// <summary>
        /// Reads the publish mode from the task properties, then publishes entries listed under the
        /// documents node of the parsed parameter XML; returns early, without the END log, when
        /// that node is absent.
        /// </summary>
        private void ProcessDocument(System.Xml.XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.FileOnly, null, null, "BEGIN");
            int nDocumentId = 0;
            bool bPublishAsMajorVersion = true;
            System.Xml.XmlNode oNodeList;
            CLookup oFileLookup;

            //Set whether document to be checked-in as Major version
            if (poTaskContext.Properties.Exist("PUBLISH_AS_MAJOR_VERSION"))
            {
                // Publishing defaults to major version; a property that exists but holds null
                // leaves that default in place.
                object oTemp = poTaskContext.Properties.Item("PUBLISH_AS_MAJOR_VERSION").Value;
                if (oTemp != null)
                {
                    // Convert.ToBoolean accepts a bool or the strings true/false in any case; any
                    // other string throws FormatException.
                    bPublishAsMajorVersion = Convert.ToBoolean(oTemp);
                    Log(LogType.Info, null, null, "Publish as major version");
                }
            }

            oNodeList = poxmldoc.SelectSingleNode("//documents");
            if (oNodeList == null)
                return;
            oFileLookup = new CLookup();
            // One CLookup is reused and overwritten for each child node, and every child must
            // carry a numeric id attribute or Convert.ToInt32 throws.
            foreach (System.Xml.XmlNode oDocNode in oNodeList.ChildNodes)
            {
                nDocumentId = Convert.ToInt32(oDocNode.Attributes.GetNamedItem("id").InnerText);
                if (!(nDocumentId < 0))
                    continue;

                oFileLookup.EntityID = nDocumentId;
                oFileLookup.EntityType = DOC_ENTITY;
                oFileLookup.EntityTypeCode = (nDocumentId < 0 ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT);
                Log(LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oFileLookup.EntityType, oFileLookup.EntityID, oFileLookup.EntityTypeCode);
                // With major-version publishing off, the two-argument overload is called with the
                // negated flag, which is true; otherwise the one-argument overload is used.
                if (!bPublishAsMajorVersion)
                    poDmsService.Publish(oFileLookup, !bPublishAsMajorVersion);
                else
                    poDmsService.Publish(oFileLookup);
                Log(LogType.Info, null, null, "Document published");
            }
            Log(LogType.FileOnly, null, null, "END");
        }


        /// <summary>
        /// Creates the wrapper on first use with fixed constructor values, then forwards the call
        /// to it.
        /// </summary>
        private void Log(LogType pLogType, System.Collections.Generic.IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
                _logWrapper = new LogHelper.LogWrapper("000000", "WorkflowSDK", "");

            // A params array is null only when a caller passes null explicitly; a call with no
            // format arguments gets an empty array and takes this first branch.
            if (args != null)
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            else
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
        }
    }
}
