/*
 * Deletes the DMS items listed in the first process parameter and reports the outcome on the task.
 * Execute reads that parameter as XML and takes the entity type and database id from its dmsobject
 * node. It opens the database, hands the XML to ProcessItems, and closes the database in a finally
 * block. ProcessItems finds the list element for the entity type, builds a lookup for each child
 * and passes it to DeleteItem, which picks the service delete call by type. The combined result
 * and the current time are written to the DELETED and DELETEDON task parameters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using wkflib;
using LibDmsSvr20;
using System.Xml;
using LogHelper;

namespace Activities
{
    /// <summary>
    /// Exposed to COM under the ProgId below. Only Execute does any work: Initialize is empty and
    /// EvaluateCompositeTask returns completed regardless of its input.
    /// </summary>
    [ComVisible(true)]
    [Guid("4E3C6399-F193-4694-9928-CDAC2C2A27C0")]
    [ProgId("Activities.Delete")]
    public class Delete : IActivityRuntime
    {
        /// <summary>
        /// Entity names placed on each lookup's EntityType. GetEntityNameFromEntityType picks one
        /// of them from the XML entitytype attribute.
        /// </summary>
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";
        /// <summary>
        /// Created on first use by Log, so nothing has to be set up before Execute logs.
        /// </summary>
        private LogWrapper _logWrapper;
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
        }

        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.ctsCompleted;
        }

        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogType.ltMethodStartEnd, null, null, "BEGIN");
            CDmsService pService = null;
            IProcessInstanceContext pContext = null;
            IParameterValue poParameter = null;
            XmlDocument objXMLDocument = null;
            string sEntityType = string.Empty;
            int iDBID = 0;
            string sPath = string.Empty;
            int iDBType = 0;
            CCredentials pCredentials = null;
            bool pbDeletChildItems = false;
            // Stays false unless ProcessItems runs. A missing service, no process parameters, a
            // wrong lookup type, a null value or a dbid of -1 therefore all record DELETED as
            // false.
            bool pbResult = false;
            string psReason = string.Empty;

            // With no DmsService nothing is deleted, but the task parameters are still written and
            // the task still completes.
            IService vService = vRuntime.GetService("DmsService");
            if (vService != null)
            {
                // pContext is assigned only inside this branch, which is why the transaction log
                // below reads it with null-conditional access.
                pContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                Log(LogType.ltInfo, null, null, "Process Name {0} started on {1} by {2}", pContext.ProcessName, pContext.StartedOn, pContext.InitiatorName);
                if (pContext.Parameters.Count > 0)
                {
                    // Only the first process parameter is examined. It must have lookup type
                    // dms.object, compared case-insensitively through ToLower, and a non-null
                    // value.
                    poParameter = pContext.Parameters.Item(0);
                    if ((poParameter.LookupType.ToLower() == "dms.object") && (!poParameter.IsNull))
                    {
                        pService = (CDmsService)vService;

                        objXMLDocument = new XmlDocument();
                        // The value must be XML with a dmsobject element carrying entitytype,
                        // dbid, dbpath and dbtype attributes. If the element or an attribute is
                        // missing, the reads below throw NullReferenceException; a non-numeric
                        // dbid or dbtype makes Convert.ToInt32 throw.
                        objXMLDocument.LoadXml(Convert.ToString(poParameter.Value));
                        XmlNode objDMSObjectNode = objXMLDocument.SelectSingleNode("//dmsobject");
                        sEntityType = objDMSObjectNode.Attributes.GetNamedItem("entitytype").InnerText;
                        iDBID = Convert.ToInt32(objDMSObjectNode.Attributes.GetNamedItem("dbid").InnerText);
                        sPath = objDMSObjectNode.Attributes.GetNamedItem("dbpath").InnerText;
                        iDBType = Convert.ToInt32(objDMSObjectNode.Attributes.GetNamedItem("dbtype").InnerText);
                        // A dbid of -1 skips opening a database and deleting, so DELETED stays
                        // false.
                        if (iDBID != -1)
                        {
                            pCredentials = new CCredentials();
                            // OpenDB must come before ProcessItems because the delete calls run
                            // against the open database. The try starts only after OpenDB returns,
                            // so CloseDB is not called when opening throws.
                            pService.OpenDB(iDBID, pCredentials);
                            try
                            {
                            pCredentials = null;
                            // When the DELETE_CHILD_ITEMS property is absent, child items are
                            // deleted. When it is present, its value is unboxed straight to bool,
                            // so a value stored as anything other than a bool throws
                            // InvalidCastException.
                            if (!vTaskContext.Properties.Exist("DELETE_CHILD_ITEMS"))
                            {
                                pbDeletChildItems = true;
                            }
                            else
                            {
                                pbDeletChildItems = (bool)vTaskContext.Properties.Item("DELETE_CHILD_ITEMS").Value;
                            }
                            // A null REASON value becomes an empty string before it is passed to
                            // every delete call.
                            psReason = vTaskContext.Properties.Item("REASON").Value?.ToString() ?? "";
                            
                            pbResult = ProcessItems(objXMLDocument, pService, vTaskContext, sEntityType, pbDeletChildItems, psReason);
                            }
                            finally
                            {
                                // Runs whether ProcessItems returns or throws, so a database
                                // opened above is closed on both paths.
                                pService.CloseDB();
                            }
                        }
                    }
                    poParameter = null;
                }
            }
            // Written on every path through Execute, including when no deletion was attempted.
            vTaskContext.ParameterValues.Item("DELETED").Value = pbResult;
            vTaskContext.ParameterValues.Item("DELETEDON").Value = DateTime.Now;
            // The transaction line is formatted here into pipe-separated key=value fields, so Log
            // gets no further arguments.
            Log(LogType.ltTransactionStartEnd, null, null, String.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|Result={5}"
                                           , pContext?.ProcessName
                                           , pContext?.ProcessID
                                           , "Delete"
                                           , vTaskContext.Properties.Item("NAME").Value
                                           , vTaskContext.ResourceName
                                           , pbResult));
            Log(LogType.ltInfo, null, null, "Result: {0}", EnumTaskStatus.tskCompleted);
            Log(LogType.ltMethodStartEnd, null, null, "END");
            // Completed is returned even when a delete failed. Failure shows only through the
            // DELETED parameter.
            return EnumTaskStatus.tskCompleted;
        }

        /// <summary>
        /// Maps the entitytype attribute, ignoring case, to the entity name for the lookup. An
        /// unrecognised type yields an empty string.
        /// </summary>
        private string GetEntityNameFromEntityType(string psEntityType)
        {
            string sEntityName = string.Empty;
            if (string.Compare(psEntityType, "document", true) == 0)
            {
                sEntityName = DOC_ENTITY;
            }
            else if (string.Compare(psEntityType, "stackitem", true) == 0)
            {
                sEntityName = DATA_ENTITY;
            }
            else if (string.Compare(psEntityType, "recordseries", true) == 0)
            {
                sEntityName = RECORDSERIES_ENTITY;
            }
            return sEntityName;
        }

        /// <summary>
        /// Gives the element that holds the item list for each type, for example stackitem maps to
        /// stack. An unrecognised type yields an empty string, which ProcessItems turns into the
        /// XPath "//".
        /// </summary>
        private string GetListNodeFromEntityType(string psEntityType)
        {
            string sListNode = string.Empty;
            if (string.Compare(psEntityType, "document", true) == 0)
            {
                sListNode = "documents";
            }
            else if (string.Compare(psEntityType, "stackitem", true) == 0)
            {
                sListNode = "stack";
            }
            else if (string.Compare(psEntityType, "recordseries", true) == 0)
            {
                sListNode = "recordserieslist";
            }
            return sListNode;
        }

        /// <summary>
        /// Chooses the service delete call by type, ignoring case. The document call does not take
        /// pbDeletChildItems. An unrecognised type deletes nothing and returns false.
        /// </summary>
        private bool DeleteItem(string psEntityType, CDmsService poDmsService, CLookup poLookup, bool pbDeletChildItems, string psReason)
        {
            bool pbdeleted = false;
            if (string.Compare(psEntityType, "document", true) == 0)
            {
                pbdeleted = poDmsService.DeleteDocEntity(poLookup, psReason);
            }
            else if (string.Compare(psEntityType, "stackitem", true) == 0)
            {
                pbdeleted = poDmsService.DeleteDataEntity(poLookup, pbDeletChildItems, psReason);
            }
            else if (string.Compare(psEntityType, "recordseries", true) == 0)
            {

                pbdeleted = poDmsService.DeleteDmsEntity(poLookup, pbDeletChildItems, psReason);
            }
            return pbdeleted;
        }

        /// <summary>
        /// Tries to delete every child of the list element and returns true only if each delete
        /// reported success. A failed item does not stop the loop. With no list element the result
        /// is false; with an empty list it is true, because bAllDeleted starts true.
        /// </summary>
        private bool ProcessItems(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext, string psEntityType, bool pbDeletChildItems, string psReason)
        {
            bool pbresult = false;
            bool bAllDeleted = true;
            int dType = 0;
            XmlNode poListParentNode = poxmldoc.SelectSingleNode("//" + GetListNodeFromEntityType(psEntityType));
            if (poListParentNode == null)
            {
                return pbresult;
            }
            
            string sEntityName = GetEntityNameFromEntityType(psEntityType);
            // One lookup is reused for all items. EntityID, EntityType and EntityTypeCode are all
            // overwritten on each pass before the delete call.
            CLookup oEntityLookupForAdd = new CLookup();
            foreach (XmlNode poItemNode in poListParentNode.ChildNodes)
            {
                // Every child node of the list element must carry an integer id attribute;
                // otherwise this line throws and the remaining items are not processed.
                oEntityLookupForAdd.EntityID = Convert.ToInt32(poItemNode.Attributes.GetNamedItem("id").InnerText);
                oEntityLookupForAdd.EntityType = sEntityName;
                
                Log(LogType.ltInfo, null, null, "Delete: ID: {0} | Name: {1}", oEntityLookupForAdd.EntityID, sEntityName);
                if (string.Compare(psEntityType, "document", true) == 0)
                {
                    // For documents the type code comes from the sign of the id: -5 gives
                    // ETC_DRAFT, while 0 or 7 gives ETC_DOCUMENT. Other types read the code from
                    // the item's typecode attribute.
                    dType = (oEntityLookupForAdd.EntityID < 0 ? modAppConstatns.ETC_DRAFT : modAppConstatns.ETC_DOCUMENT);
                }
                else
                {
                    dType = Convert.ToInt32(poItemNode.Attributes.GetNamedItem("typecode").InnerText);
                }
                
                oEntityLookupForAdd.EntityTypeCode = dType;

                if (!DeleteItem(psEntityType, poDmsService, oEntityLookupForAdd, pbDeletChildItems, psReason))
                {
                    bAllDeleted = false;
                    // A failed item skips only the success log line; the remaining items are still
                    // attempted.
                    continue;
                }
                Log(LogType.ltInfo, null, null, "Entity deleted");
            }
            pbresult = bAllDeleted;
            

            return pbresult;
        }

        /// <summary>
        /// Builds the wrapper lazily, then forwards. A call with no extra arguments still receives
        /// an empty array, so the overload without args is chosen only when null is passed
        /// explicitly.
        /// </summary>
        private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");
            }

            if (args != null)
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            else
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
        }
    }
}
