/*
 * Places a stamp annotation on each document listed in the workflow process's first parameter.
 * Execute records the stamping time and reads the dms.object XML from that parameter. It then
 * opens the named DMS database and, for entity type document, hands the XML to ProcessDocument.
 * ProcessDocument looks up each listed document id and calls ApplyAnnotation, which builds an
 * Annotation entity from the task's LEFT, TOP, WIDTH, HEIGHT, PAGE_NUMBER and STAMP_NAME
 * properties. Stack items and record series are only logged. Once opened, the database is closed
 * in a finally block, and the activity reports completion on every path that does not throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using LibDmsSvr20;
using wkflib;
using LogHelper;
using System.Xml;

namespace Activities
{
    /// <summary>
    /// Holds no state beyond the logger, which is created on first use; Initialize does nothing and
    /// EvaluateCompositeTask always reports completed.
    /// </summary>
    public class Autostamp : IActivityRuntime
    {

        private const string ANNOTATION_ENTITY = "Annotation";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";

        /// <summary>
        /// Annotation type code written into the Type attribute of every stamp, converted to a
        /// double first.
        /// </summary>
        private const Int32 ANNOTATION_TYPE_STAMP = 6;

        /// <summary>
        /// Attribute key names matched against the keys of a new Annotation entity in
        /// ApplyAnnotation; any key not listed in the switch keeps the value the new entity starts
        /// with.
        /// </summary>
        private const string ATTR_ANNOTATIONTYPE ="Type";
        private const string ATTR_ANNOTATIONTEXT ="Text";
        private const string ATTR_ANNOTATIONTOP ="Top";
        private const string ATTR_ANNOTATIONLEFT ="Left";
        private const string ATTR_ANNOTATIONRIGHT ="Right";
        private const string ATTR_ANNOTATIONBOTTOM ="Bottom";
        private const string ATTR_ANNOTATIONCOLOR ="Color";
        private const string ATTR_ANNOTATIONBORDERWIDTH ="Border Width";
        private const string ATTR_ANNOTATIONUNIT ="Unit";
        private const string ATTR_ANNOTATIONZORDER ="Zorder";
        private const string ATTR_ANNOTATIONPAGENO ="Page No";
        private const string ATTR_ANNOTATIONDOCVERID ="Document Version Id";
        private const string ATTR_ANNOTATIONSTAMPNAME = "Stamp Name";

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
        /// Created by Log on its first call and reused for the rest of this instance's life.
        /// </summary>
        LogWrapper _logWrapper;
        
        #region IActivityRuntime Members

        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {

        }

        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.COMPOSITETASK_COMPLETED;
        }

        /// <summary>
        /// Returns TASK_COMPLETED unless a call throws. A missing DmsService, no process
        /// parameters, a parameter that is not a non-null dms.object, or dbid -1 all end without
        /// stamping.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");
            CDmsService loDmsService = null;
            IProcessInstanceContext loProcessContext = null;
            IParameterValue loParam = null;

            XmlDocument loxmldoc = null;
            string lsEntityType = string.Empty;

            Int32 lnDatabaseId = 0;
            string lsDbPath = string.Empty;

            CCredentials loDSCreds = null;

            // Set before any check, so STAMPEDON holds the current time even when nothing ends up
            // stamped.
            vTaskContext.ParameterValues.Item("STAMPEDON").Value = DateTime.Now;

            IService loService = vRuntime.GetService("DmsService");
            if (loService != null)
            {
                loProcessContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);

                Log(LogType.DebugDetails, null, null, "Process Name {0} started on {1} by {2}", loProcessContext.ProcessName, loProcessContext.StartedOn, loProcessContext.InitiatorName);

                if (loProcessContext.Parameters.Count > 0)
                {
                    loParam = loProcessContext.Parameters.Item(0);

                    // Only the first process parameter is used. Its lookup type is compared in
                    // lower case, and a null value skips all DMS work.
                    if (loParam.LookupType.ToLower() == "dms.object" && !(loParam.IsNull))
                    {
                        loDmsService = (CDmsService)loService;

                        loxmldoc = new XmlDocument();
                        // The value must be XML with a dmsobject element carrying entitytype,
                        // dbid, dbpath and dbtype attributes. If one is absent, GetNamedItem
                        // returns null and the InnerText access throws.
                        loxmldoc.LoadXml(Convert.ToString(loParam.Value));

                        XmlNode vNode = loxmldoc.SelectSingleNode(@"//dmsobject");
                        lsEntityType = vNode.Attributes.GetNamedItem("entitytype").InnerText;
                        lnDatabaseId = Convert.ToInt32(vNode.Attributes.GetNamedItem("dbid").InnerText);
                        lsDbPath = vNode.Attributes.GetNamedItem("dbpath").InnerText;
                        Int32.Parse(vNode.Attributes.GetNamedItem("dbtype").InnerText);

                        // A dbid of -1 means no database is opened and no document is stamped.
                        if (lnDatabaseId != -1)
                        {
                            loDSCreds = new CCredentials();
                            // The try block starts only after OpenDB returns. CloseDB in the
                            // finally therefore runs only for a database that was opened,
                            // including when stamping throws.
                            loDmsService.OpenDB(lnDatabaseId, loDSCreds);
                            loDSCreds = null;
                            try
                            {

                            // Entity type is matched ignoring case. STAMPNAME is copied from the
                            // STAMP_NAME property only for documents, after every listed document
                            // has been processed.
                            if (string.Compare(lsEntityType, "document", true) == 0)
                            {
                                ProcessDocument(loxmldoc, loDmsService, vTaskContext);

                                vTaskContext.ParameterValues.Item("STAMPNAME").Value = vTaskContext.Properties.Item("STAMP_NAME").Value;
                            }
                            else if (string.Compare(lsEntityType, "stackitem", true) == 0) 
                            {
                                Log(LogType.DebugDetails, null, null, "Ignore since Enitity Type is a stack item");
                            }
                            else if (string.Compare(lsEntityType, "recordseries", true) == 0)
                            {
                                Log(LogType.DebugDetails, null, null, "Ignore since Enitity Type is Record Series");
                            }

                            }
                            finally
                            {
                                loDmsService.CloseDB();
                            }
                        } 
                    }

                    loParam = null;
                } 
            }

            // Written on every normal return, with nulls for the process name and id when no
            // process context was obtained. The NAME, STAMP_NAME and PAGE_NUMBER properties are
            // read either way.
            Log(LogType.Transaction, null, null, string.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Stamp Name={5}|Page Number={6}",
                        loProcessContext == null ? null : loProcessContext.ProcessName,
                        loProcessContext == null ? null : (object)loProcessContext.ProcessID,
                        "Autostamp",
                        vTaskContext.Properties.Item("NAME").Value,
                        vTaskContext.ResourceName,
                        vTaskContext.Properties.Item("STAMP_NAME").Value,
                        vTaskContext.Properties.Item("PAGE_NUMBER").Value));

            Log(LogType.DebugDetails, null, null, "Result: {0}", EnumTaskStatus.TASK_COMPLETED);
            Log(LogType.Debug, null, null, "END");
            
            return EnumTaskStatus.TASK_COMPLETED;
        }

        /// <summary>
        /// Builds one stamp Annotation from the task properties and attaches it with
        /// AnnotateDocument to the document identified by the given lookup.
        /// </summary>
        private void ApplyAnnotation(CLookup loDocEntity, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");

            IAttribute loAttr = null;
            // Right and Bottom are derived from the size: LEFT 1.5 with WIDTH 2 gives Right 3.5,
            // and TOP 1 with HEIGHT 0.5 gives Bottom 1.5. Each property must convert to a double
            // or Convert throws.
            double ldblLeft = Convert.ToDouble(poTaskContext.Properties.Item("LEFT").Value) ;
            double ldblTop = Convert.ToDouble(poTaskContext.Properties.Item("TOP").Value);
            double ldblRight = ldblLeft + Convert.ToDouble(poTaskContext.Properties.Item("WIDTH").Value);
            double ldblBottom = ldblTop + Convert.ToDouble(poTaskContext.Properties.Item("HEIGHT").Value);

            Log(LogType.DebugDetails, null, null, "Stamp Name: {0} | Left: {1} | Top: {2} | Right: {3} | Bottom: {4} | Page Number: {5} ", 
                poTaskContext.Properties.Item("STAMP_NAME").Value, ldblLeft, ldblTop, ldblRight, ldblBottom, poTaskContext.Properties.Item("PAGE_NUMBER").Value);    

            CDmsEntity loAnnotation = poDmsService.NewDmsEntity(ANNOTATION_ENTITY);

            // Every attribute of the fresh entity is visited and set by its key name; the case
            // labels are exact, case-sensitive string matches.
            foreach (IAttribute loAttrTemp in loAnnotation.Attributes)
            {
                loAttr = loAttrTemp;

                switch (loAttr.KeyName)
                {
                    case ATTR_ANNOTATIONTYPE:
                        loAttr.Value = Convert.ToDouble(ANNOTATION_TYPE_STAMP);
                        break;
                    case ATTR_ANNOTATIONTOP:
                        loAttr.Value = ldblTop; 
                        break;
                    case ATTR_ANNOTATIONLEFT:
                        loAttr.Value = ldblLeft;
                        break;
                    case ATTR_ANNOTATIONRIGHT:
                        loAttr.Value = ldblRight;
                        break;
                    case ATTR_ANNOTATIONBOTTOM:
                        loAttr.Value = ldblBottom;
                        break;
                    case ATTR_ANNOTATIONCOLOR:
                        // Colour, border width 1 and z-order 0 are the same for every stamp,
                        // whatever the task properties hold.
                        loAttr.Value = Convert.ToDouble(0x1000000);
                        break;
                    case ATTR_ANNOTATIONBORDERWIDTH:
                        loAttr.Value = Convert.ToDouble(1);
                        break;
                    case ATTR_ANNOTATIONUNIT:
                        // Only the presence of a UNIT property is checked, not its value. When it
                        // exists the unit becomes "in"; otherwise the attribute keeps its initial
                        // value.
                        if (poTaskContext.Properties.Exist("UNIT"))
                        {
                            loAttr.Value = "in"; 
                        }
                        break;
                    case ATTR_ANNOTATIONZORDER:
                        loAttr.Value = Convert.ToDouble(0);
                        break;
                    case ATTR_ANNOTATIONPAGENO:
                        loAttr.Value =  Convert.ToDouble(poTaskContext.Properties.Item("PAGE_NUMBER").Value);
                        break;
                    case ATTR_ANNOTATIONSTAMPNAME:
                        loAttr.Value = poTaskContext.Properties.Item("STAMP_NAME").Value;
                        break;
                }

                loAttr = null;
            }

            // The annotation is stored against the lookup that was passed in, not against a
            // fetched entity.
            poDmsService.AnnotateDocument(loDocEntity, loAnnotation);

            Log(LogType.DebugDetails, null, null, "Stamp annotation applied");
            Log(LogType.Debug, null, null, "END");
        }

        /// <summary>
        /// Walks the children of the first documents element and returns without stamping when
        /// there is none.
        /// </summary>
        private void ProcessDocument(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");

            CDmsEntity loDocEntity = null;
            
            Int32 lnDocId = 0;

            XmlNode loNode = poxmldoc.SelectSingleNode(@"//documents");
            if (loNode == null) { return; }

            CLookup loDocLookup = new CLookup();

            // Each child must carry an id attribute. One CLookup is reused across children, with
            // all three of its fields overwritten on each pass.
            foreach (XmlNode loNode2 in loNode.ChildNodes)
            {
                lnDocId = Convert.ToInt32(loNode2.Attributes.GetNamedItem("id").InnerText);
                 
                loDocLookup.EntityID = lnDocId;
                loDocLookup.EntityType = DOC_ENTITY;
                // Negative ids select the draft type code and others the document type code, so id
                // -12 is looked up as a draft and id 12 as a document.
                loDocLookup.EntityTypeCode = (lnDocId < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT;

                // The fetched entity only decides whether to stamp; an id for which it comes back
                // null is skipped without a log entry.
                loDocEntity = poDmsService.GetDocEntityByID(loDocLookup);

                if (loDocEntity != null)
                {
                    ApplyAnnotation(loDocLookup, poDmsService, poTaskContext);
                    Log(LogType.DebugDetails, null, null,  "Stamp {0} applied to Doc ID: {1}", poTaskContext.Properties.Item("STAMP_NAME").Value, loDocEntity.Id);
                }

                loDocEntity = null;
            }

            Log(LogType.Debug, null, null, "END");
        }

        #endregion
               
        #region Base Functions

        /// <summary>
        /// Every method of the class logs through here, and the wrapper is created on the first
        /// call.
        /// </summary>
        private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");                
            }

            // Because args is a params array, a call with no extra arguments passes an empty array
            // rather than null. The second branch runs only when null is passed explicitly.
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
