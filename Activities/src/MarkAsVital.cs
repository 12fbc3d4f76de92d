/*
 * Marks each entity listed in a workflow process's DMS object XML as vital, as a workflow
 * activity. Execute reads the first process parameter, parses its dmsobject attributes and opens
 * the named database. It then calls ProcessItems in a try/finally so CloseDB follows a successful
 * open. ProcessItems maps the entity type to the list element and entity name, refills one shared
 * CLookup per child and passes it, with the task's REASON property, to the service's vital call.
 * Its boolean result and the current time are stored in ISVITAL and MARKEDASVITALON.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using wkflib;
using LibDmsSvr20;

using System.Data.OleDb;

namespace Activities
{
    public class MarkAsVital : IActivityRuntime
    {
        /// <summary>
        /// Entity names that GetEntityNameFromEntityType sets on the lookup.
        /// </summary>
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";
        private const string SECURITYLABEL_ENTITY = "SecurityLabel";

        /// <summary>
        /// Built on the first Log call and kept for this instance.
        /// </summary>
        private LogHelper.LogWrapper _logWrapper;

        #region IActivityRuntime Members

        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
            // no code required
        }

        /// <summary>
        /// Reports COMPOSITETASK_FINISHED regardless of input.
        /// </summary>
        wkflib.EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.COMPOSITETASK_FINISHED;
        }

        /// <summary>
        /// Returns TASK_FINISHED on every non-throwing path, leaving success to the ISVITAL
        /// parameter. Parsing errors for the dmsobject attributes are not caught and leave the
        /// method.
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
            // Stays false unless ProcessItems runs to completion, for example when the service is
            // missing or dbid is -1.
            bool isSuccess = false;

            IService oService = vRuntime.GetService("DmsService");
            if (oService != null)
            {
                pOutputPIC = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                Log(LogHelper.LogType.Info, null, null, "Process Name {0} started on {1} by {2}", pOutputPIC.ProcessName, pOutputPIC.StartedOn, pOutputPIC.InitiatorName);
                if (pOutputPIC.Parameters.Count > 0)
                {
                    pPV = pOutputPIC.Parameters.Item(0);
                    // Considers only the first parameter, and only if its lookup type is
                    // dms.object in any letter case and its value is not null.
                    if (pPV.LookupType.ToLower() == "dms.object" && pPV.IsNull == false)
                    {
                        oDmsService = (CDmsService)oService;
                        oXMLDoc = new XmlDocument();
                        oXMLDoc.LoadXml(Convert.ToString(pPV.Value));
                        // A missing dmsobject element or attribute causes a NullReferenceException
                        // that leaves Execute.
                        XmlNode xn = oXMLDoc.SelectSingleNode("//dmsobject");
                        strEntityType = xn.Attributes.GetNamedItem("entitytype").InnerText;
                        nDBID = Convert.ToInt32(xn.Attributes.GetNamedItem("dbid").InnerText);
                        strDBPath = xn.Attributes.GetNamedItem("dbpath").InnerText;
                        nDBType = Convert.ToInt32(xn.Attributes.GetNamedItem("dbtype").InnerText);

                        // A dbid of -1 skips the database, so ISVITAL is written false.
                        if (nDBID != -1)
                        {
                            oCredentials = new CCredentials();
                            oDmsService.OpenDB(nDBID, oCredentials);
                            oCredentials = null;

                            try
                            {
                                // The finally closes the database whether ProcessItems returns or
                                // throws.
                                isSuccess = ProcessItems(oXMLDoc, oDmsService, vTaskContext, strEntityType);
                            }
                            finally
                            {
                                oDmsService.CloseDB();
                            }
                        }
                    }
                    // Clean up
                    pPV = null;
                }
            }

            // Written even when nothing was marked, so it holds the local time the task ran.
            vTaskContext.ParameterValues.Item("MARKEDASVITALON").Value = DateTime.Now;
            vTaskContext.ParameterValues.Item("ISVITAL").Value = isSuccess;

            Log(LogHelper.LogType.Info, null, null, "Result: {0}", EnumTaskStatus.TASK_FINISHED);
            Log(LogHelper.LogType.Debug, null, null, "END");
            return EnumTaskStatus.TASK_FINISHED;
        }

        #endregion

        /// <summary>
        /// Maps the entity type, ignoring case, to the lookup's entity name: "document" gives
        /// Document, "stackitem" gives DataEntity, and "recordseries" gives RecordSeries. Any other
        /// value gives an empty string.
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
        /// Uses the same matching to name the list element: documents, stack or recordserieslist.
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
        /// Returns false if the list element is absent or an item throws, and true once every child
        /// is handled, including an empty list with nothing marked. Unlike the sibling activities,
        /// it logs no END line on success.
        /// </summary>
        private bool ProcessItems(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext, string psEntityType)
        {
            Log(LogHelper.LogType.Debug, null, null, "BEGIN");

            var isSuccess = false;
            var typecode = 0;
            // The // prefix selects the first matching element at any depth.
            XmlNode xmlItems = poxmldoc.SelectSingleNode("//" + GetListNodeFromEntityType(psEntityType));

            if (xmlItems == null)
            {
                return isSuccess;
            }

            var entityName = GetEntityNameFromEntityType(psEntityType);
            // The same CLookup instance serves every item, and its fields are replaced before each
            // MarkAsVital call.
            CLookup oLooktype = new CLookup();
            try
            {
                foreach (XmlNode item in xmlItems.ChildNodes)
                {
                    // Each child must carry a numeric id attribute, or the exception is caught
                    // below and the method returns false.
                    oLooktype.EntityID = Convert.ToInt32(item.Attributes.GetNamedItem("id").InnerText);
                    oLooktype.EntityType = entityName;
                    if (string.Compare(psEntityType, "document", true) == 0)
                    {
                        // Documents get their code from the sign of the id, so -1 gives ETC_DRAFT
                        // and 3 or 0 gives ETC_DOCUMENT; other types read a numeric typecode
                        // attribute.
                        typecode = ((oLooktype.EntityID < 0) ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT);
                    }
                    else
                    {
                        typecode = Convert.ToInt32(item.Attributes.GetNamedItem("typecode").InnerText);
                    }
                    oLooktype.EntityTypeCode = typecode;

                    Log(LogHelper.LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", oLooktype.EntityType, oLooktype.EntityID, oLooktype.EntityTypeCode);
                    // REASON is fetched for every item, and null is passed as an empty string.
                    poDmsService.MarkAsVital(oLooktype, Convert.ToString(poTaskContext.Properties.Item("REASON").Value) ?? "");
                    Log(LogHelper.LogType.Info, null, null, "Marked as vital");
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and repeats its message in the text; items handled before the
                // failure are not revisited.
                Log(LogHelper.LogType.Error, null, ex, "Marking as vital failed: {0}", ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the wrapper lazily. Ordinary calls pass an empty params array, so the else
        /// branch runs only for an explicit null.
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
