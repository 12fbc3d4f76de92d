/*
 * Exports the entities listed in a workflow process's DMS object XML to a folder on disk, as a
 * workflow activity. Execute reads the first process parameter and parses its XML for the database
 * id and entity type. It then opens that database and, inside a try/finally so CloseDB follows a
 * successful open, builds one CLookup per listed item through GetEntityLookupType. For each lookup
 * it calls the service's document export and, when data export is also enabled, passes that
 * export's result to the data export in XML format. The two mapping helpers turn the entity type
 * into the XML list element and the entity name, and Log creates its wrapper on first use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using wkflib;
using LibDmsSvr20;
using LogHelper;

using System.Data.OleDb;

namespace Activities
{
    /// <summary>
    /// Keeps no state between calls except the lazily created log wrapper.
    /// </summary>
    public class ExportToFolder : IActivityRuntime
    {
        /// <summary>
        /// Entity names stored on each CLookup; GetEntityNameFromEntityType picks one from the
        /// parsed entity type.
        /// </summary>
        const string RECORDSERIES_ENTITY = "RecordSeries";
        const string DATA_ENTITY = "DataEntity";
        const string DOC_ENTITY = "Document";
        /// <summary>
        /// Created on the first Log call and reused for the life of this instance.
        /// </summary>
        LogHelper.LogWrapper _logWrapper;

        #region IActivityRuntime Members

        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
            // no code required
        }

        /// <summary>
        /// Reports COMPOSITETASK_NESTED whatever the inputs, unlike the other activities here,
        /// which return COMPOSITETASK_FINISHED.
        /// </summary>
        wkflib.EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.COMPOSITETASK_NESTED;
        }

        /// <summary>
        /// Every non-throwing path ends in TASK_FINISHED, and nothing is exported when the
        /// DmsService is missing, there are no process parameters, the parameter is not a non-null
        /// dms.object, or dbid is -1. Exceptions from XML parsing, property conversion or the
        /// export calls are not caught here and leave the method.
        /// </summary>
        wkflib.EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogHelper.LogType.Debug, null, null, "BEGIN");

            CDmsService oDmsService = null;
            IProcessInstanceContext pOutputPIC;

            IParameterValue pPV;
            XmlDocument oXMLDoc = null;
            string strEntityType = string.Empty;
            int nDBID = 0;
            string strDBPath = string.Empty;
            int nDBType = 0;
            CCredentials oCredentials = null;

            bool exportDocument = false;
            bool exportData = false;
            renvevex.CKeyValueList exportedDocumentResult = null;

            CLookup oLooktype = null;
            string strDestinationFolder = string.Empty;

            // The service is looked up by name and later cast to CDmsService, so a differently
            // typed DmsService makes that cast throw InvalidCastException.
            IService oService = vRuntime.GetService("DmsService");
            if (oService != null)
            {
                pOutputPIC = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                Log(LogHelper.LogType.Info, null, null, "Process Name {0} started on {1} by {2}", pOutputPIC.ProcessName, pOutputPIC.StartedOn, pOutputPIC.InitiatorName);
                // Only the first process parameter is read; any others are ignored.
                if (pOutputPIC.Parameters.Count > 0)
                {
                    pPV = pOutputPIC.Parameters.Item(0);
                    // The lookup type is lowercased before comparing, so "DMS.Object" also
                    // matches.
                    if (pPV.LookupType.ToLower() == "dms.object" && pPV.IsNull == false)
                    {
                        oDmsService = (CDmsService)oService;
                        oXMLDoc = new XmlDocument();
                        // The parameter value must be well-formed XML text, or LoadXml throws
                        // XmlException.
                        oXMLDoc.LoadXml(Convert.ToString(pPV.Value));
                        // The first dmsobject element at any depth supplies the four attributes
                        // below; if the element or an attribute is missing, the null result makes
                        // the next access throw NullReferenceException.
                        XmlNode xn = oXMLDoc.SelectSingleNode("//dmsobject");
                        strEntityType = xn.Attributes.GetNamedItem("entitytype").InnerText;
                        nDBID = Convert.ToInt32(xn.Attributes.GetNamedItem("dbid").InnerText);
                        strDBPath = xn.Attributes.GetNamedItem("dbpath").InnerText;
                        nDBType = Convert.ToInt32(xn.Attributes.GetNamedItem("dbtype").InnerText);

                        // A dbid of -1 skips opening the database and exporting; any other value,
                        // such as 3, is passed to OpenDB.
                        if (nDBID != -1)
                        {
                            oCredentials = new CCredentials();
                            // OpenDB is called before the try, so the finally's CloseDB runs only
                            // once the open has returned.
                            oDmsService.OpenDB(nDBID, oCredentials);
                            oCredentials = null;
                            try
                            {

                            // Convert.ToBoolean turns a null property value into false and parses
                            // "True" or "false" text; other text throws FormatException.
                            exportDocument = Convert.ToBoolean(vTaskContext.Properties.Item("EXPORT_DOCUMENT").Value);
                            exportData = Convert.ToBoolean(vTaskContext.Properties.Item("EXPORT_DATA").Value);
                            // A null FOLDER becomes an empty string, which makes
                            // Directory.CreateDirectory throw ArgumentException; the finally still
                            // closes the database.
                            strDestinationFolder = vTaskContext.Properties.Item("FOLDER").Value?.ToString() ?? "";

                            Log(LogHelper.LogType.Info, null, null, "Export Document: {0} | Export Data: {1} | Destination Folder {2}", exportDocument, exportData, strDestinationFolder);
                            // CreateDirectory also creates missing parent folders and does nothing
                            // when the folder already exists, so repeated runs into the same
                            // folder do not fail here.
                            MakeDirectory(strDestinationFolder);
                            // An absent list element yields an empty list, so the loop body never
                            // runs and nothing is exported.
                            foreach (CLookup oItemLookup in GetEntityLookupType(oXMLDoc, oDmsService, vTaskContext, strEntityType))
                            {
                            oLooktype = oItemLookup;
                            Log(LogHelper.LogType.Info, null, null, "Export Entity ID: {0} | TypeCode: {1}", oLooktype.EntityID, oLooktype.EntityTypeCode);
                            // exportedDocumentResult is assigned only here, so with
                            // EXPORT_DOCUMENT false it stays null and the data step below is
                            // skipped even when EXPORT_DATA is true.
                            if (exportDocument == true)
                            {
                                exportedDocumentResult = oDmsService.ExportDocumentToFolder(oLooktype, strDestinationFolder);
                                Log(LogHelper.LogType.Info, null, null, "Documents exported");
                            }

                            // Data export is driven by this item's document export result; a null
                            // return from ExportDocumentToFolder skips it.
                            if (exportData == true && exportedDocumentResult != null)
                            {
                                // The format argument is fixed at "XML"; a false return is neither
                                // logged nor treated as an error.
                                if (oDmsService.ExportDataToFolder(oLooktype, exportedDocumentResult, strDestinationFolder, "XML"))
                                {
                                    Log(LogHelper.LogType.Info, null, null, "Data exported");
                                }

                            }
                            }
                            }
                            finally
                            {
                                // Runs both after the loop completes and when it throws, so the
                                // opened database is closed before any exception leaves Execute.
                                oDmsService.CloseDB();
                            }
                        }
                    }
                    // Clean up
                    pPV = null;
                }
            }

            Log(LogHelper.LogType.Info, null, null, "Result: {0}", EnumTaskStatus.TASK_FINISHED);
            Log(LogHelper.LogType.Debug, null, null, "END");
            return EnumTaskStatus.TASK_FINISHED;
        }


        #endregion

        /// <summary>
        /// Maps the entity type, ignoring case, to the element whose children list the items:
        /// "Document" gives "documents", "StackItem" gives "stack", and "RecordSeries" gives
        /// "recordserieslist". Any other value gives an empty string.
        /// </summary>
        private string GetListNodeFromEntityType(string psEntityType)
        {
            var result = string.Empty;
            if (string.Compare(psEntityType, "document", true) == 0)
            {
                result = "documents";
            }
            else if (string.Compare(psEntityType, "stackitem", true) == 0)
            {
                result = "stack";
            }
            else if (string.Compare(psEntityType, "recordseries", true) == 0)
            {
                result = "recordserieslist";
            }

            return result;
        }

        /// <summary>
        /// Uses the same case-insensitive matching as GetListNodeFromEntityType to give the entity
        /// name stored on each CLookup; unknown types give an empty string.
        /// </summary>
        private string GetEntityNameFromEntityType(string psEntityType)
        {
            var result = string.Empty;
            if (string.Compare(psEntityType, "document", true) == 0)
            {
                result = DOC_ENTITY;
            }
            else if (string.Compare(psEntityType, "stackitem", true) == 0)
            {
                result = DATA_ENTITY;
            }
            else if (string.Compare(psEntityType, "recordseries", true) == 0)
            {
                result = RECORDSERIES_ENTITY;
            }

            return result;
        }
        /// <summary>
        /// Builds a new CLookup for every child of the list element, in document order; a child
        /// without a numeric id attribute throws, and the exception passes through Execute.
        /// </summary>
        private List<CLookup> GetEntityLookupType(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext, string psEntityType)
        {
            CLookup oLooktype = null;
            List<CLookup> colLookups = new List<CLookup>();
            var typecode = 0;
            // The leading // finds the first such element at any depth, for example //documents
            // for a Document type.
            XmlNode xmlItems = poxmldoc.SelectSingleNode("//" + GetListNodeFromEntityType(psEntityType));

            if (xmlItems == null)
            {
                // A missing list element is not an error; the empty list simply makes Execute
                // export nothing.
                return colLookups;
            }

            var entityName = GetEntityNameFromEntityType(psEntityType);
            foreach (XmlNode item in xmlItems.ChildNodes)
            {
                oLooktype = new CLookup();
                colLookups.Add(oLooktype);
                oLooktype.EntityID = Convert.ToInt32(item.Attributes.GetNamedItem("id").InnerText);
                oLooktype.EntityType = entityName;
                if (string.Compare(psEntityType, "document", true) == 0)
                {
                    // For documents no typecode attribute is read, and the sign of the id picks
                    // the code instead: id -7 gives ETC_DRAFT, while id 42 or 0 gives
                    // ETC_DOCUMENT.
                    typecode = ((oLooktype.EntityID < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT);
                }
                else
                {
                    // Stack items and record series need a numeric typecode attribute on each
                    // child.
                    typecode = Convert.ToInt32(item.Attributes.GetNamedItem("typecode").InnerText);
                }
                oLooktype.EntityTypeCode = typecode;
            }

            return colLookups;
        }

        public bool DirectoryExists(string strPathName)
        {
            return System.IO.Directory.Exists(strPathName);
        }

        /// <summary>
        /// Execute calls this to create the destination folder before any export.
        /// </summary>
        public void MakeDirectory(string strPathName)
        {
            System.IO.Directory.CreateDirectory(strPathName);
        }

        /// <summary>
        /// Creates the wrapper on the first call. Because args is a params array, ordinary calls
        /// pass an empty array rather than null, so the first branch runs unless a caller passes
        /// null explicitly.
        /// </summary>
        private void Log(LogHelper.LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                _logWrapper = new LogHelper.LogWrapper("000000", "WorkflowSDK", "");
            }

            if (args != null)
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            }
            else
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
            }
        }
    }
}
