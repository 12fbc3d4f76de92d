/*
 * Workflow activity that places each DMS item listed in the process's first parameter on hold.
 * Execute reads that parameter as XML and takes the entity type and database id from the dmsobject
 * element. It opens the database and passes the XML to ProcessItems, which walks the matching list
 * element and calls the service's PutOnHold once per child, using the task's REASON property. The
 * database is closed in a finally block whatever ProcessItems does. Execute then writes the
 * current time and the success flag to task parameters and returns Completed whenever it does not
 * throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using LibDmsSvr20;
using wkflib;
using LogHelper;

namespace Activities
{
    public class PutOnHold : IActivityRuntime
    {
        #region CONSTANT DECLARATIONS

        private const string RECORDSERIES_ENTITY = "RecordSeries";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";
        private const string SECURITYLABEL_ENTITY = "SecurityLabel";

        #endregion

        #region PRIVATE DATA
        /// <summary>
        /// Created on the first Log call and reused by every later call on the same instance.
        /// </summary>
        LogWrapper _logWrapper;
        #endregion

        #region IActivityRuntime Members

        /// <summary>
        /// Nothing is prepared here; all of the work happens in Execute.
        /// </summary>
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {

        }

        /// <summary>
        /// Reports the composite task as completed without reading either context.
        /// </summary>
        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.Completed;
        }

        /// <summary>
        /// Every path that reaches the end returns Completed. A failure inside ProcessItems shows
        /// only as a false PUTOBHOLD value. XML or attribute errors raised before that call
        /// propagate out of this method and leave both output parameters unwritten.
        /// </summary>
        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogType.Debug, null, null, "BEGIN");
            CDmsService loService = null;
            IProcessInstanceContext poProcessInstanceContext = null;
            IParameterValue poParameterValue = null;
            XmlDocument poXmlDoc = null;
            string lsEntityType = string.Empty;
            int liDatabaseId = 0;
            string lsDbPath = string.Empty;
            CCredentials loCredential = null;
            // Stays false unless ProcessItems runs and finishes its loop. A missing service, no
            // parameters, a dbid of -1 or record series input all leave it false.
            bool IsPutOnHold = false;

            // When the runtime has no DmsService, all DMS work is skipped and only the two output
            // parameters below are written.
            IService oService = vRuntime.GetService("DmsService");

            if (oService != null)
            {
                poProcessInstanceContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
                Log(LogType.Info, null, null, "Process Name {0} started on {1} by {2}", poProcessInstanceContext.ProcessName, poProcessInstanceContext.StartedOn, poProcessInstanceContext.InitiatorName);
                if (poProcessInstanceContext.Parameters.Count > 0)
                {
                    // Only the first process parameter is examined; any later ones are ignored.
                    poParameterValue = poProcessInstanceContext.Parameters.Item(0);
                    // The lookup type is lowercased before the comparison, so "DMS.Object" also
                    // matches; any other type skips the DMS work.
                    if (poParameterValue.LookupType.ToLower() == "dms.object")
                    {
                        if (poParameterValue.IsNull == false)
                        {
                            loService = (CDmsService)oService;
                            poXmlDoc = new XmlDocument();
                            // The parameter value must be an XML string; malformed text throws
                            // XmlException out of Execute.
                            poXmlDoc.LoadXml(Convert.ToString(poParameterValue.Value));

                            // Takes the first dmsobject element at any depth. If there is none, or
                            // any of the four attributes read below is missing, a
                            // NullReferenceException propagates out of Execute.
                            XmlNode poNode = poXmlDoc.SelectSingleNode("//dmsobject");
                            lsEntityType = poNode.Attributes.GetNamedItem("entitytype").InnerText;
                            liDatabaseId = Convert.ToInt32(poNode.Attributes.GetNamedItem("dbid").InnerText);
                            lsDbPath = poNode.Attributes.GetNamedItem("dbpath").InnerText;
                            Convert.ToInt32(poNode.Attributes.GetNamedItem("dbtype").InnerText);
                            // A dbid of -1 means no database is opened and nothing is processed.
                            if (liDatabaseId != -1)
                            {
                                loCredential = new CCredentials();
                                // The database must be open before ProcessItems calls the service,
                                // and the finally block below closes it even when processing
                                // throws.
                                loService.OpenDB(liDatabaseId, loCredential);
                                loCredential = null;
                                try
                                {
                                    // Record series input is skipped here. The database is still
                                    // opened and closed, but no hold is placed and the flag stays
                                    // false.
                                    if (String.Compare(lsEntityType, "recordseries", true) != 0)
                                    {
                                        IsPutOnHold = ProcessItems(poXmlDoc, loService, vTaskContext, lsEntityType);
                                    }
                                }
                                finally
                                {
                                    loService.CloseDB();
                                }
                            }
                        }
                    }
                    poParameterValue = null;
                }
            }

            // Written on every path that reaches this point, including when nothing was processed.
            vTaskContext.ParameterValues.Item("PUTONHOLDON").Value=DateTime.Now;
            vTaskContext.ParameterValues.Item("PUTOBHOLD").Value = IsPutOnHold;
            
            Log(LogType.Info, null, null, "Result: {0}", EnumTaskStatus.Completed);
            Log(LogType.Debug, null, null, "END");
            return EnumTaskStatus.Completed;
        }
        #endregion

        #region helpers
        /// <summary>
        /// Maps the input type, case-insensitively, to the entity name set on each CLookup.
        /// document gives Document, stackitem gives DataEntity and recordseries gives RecordSeries;
        /// any other value gives an empty string.
        /// </summary>
        private string GetEntityNameFromEntityType(string psEntityType)
        {
            string lsRet = string.Empty;
            if (String.Compare(psEntityType, "document", true) == 0)
            {
                lsRet = DOC_ENTITY;
            }
            else if (String.Compare(psEntityType, "stackitem", true) == 0)
            {
                lsRet = DATA_ENTITY;
            }
            else if (String.Compare(psEntityType, "recordseries", true) == 0)
            {
                lsRet = RECORDSERIES_ENTITY;
            }
            return lsRet;
        }

        /// <summary>
        /// Gives the name of the element that holds the item list, for example stackitem gives
        /// stack; unmatched types give an empty string.
        /// </summary>
        private string GetListNodeFromEntityType(string psEntityType)
        {
            string lsRet = string.Empty;
            if (String.Compare(psEntityType, "document", true) == 0)
            {
                lsRet = "documents";
            }
            else if (String.Compare(psEntityType, "stackitem", true) == 0)
            {
                lsRet = "stack";
            }
            else if (String.Compare(psEntityType, "recordseries", true) == 0)
            {
                lsRet = "recordserieslist";
            }
            return lsRet;
        }

        /// <summary>
        /// Returns false when the list element is absent or when any item throws. Returns true when
        /// every child was handled, including a list with no children. Calls made for items before
        /// a failure are not undone here.
        /// </summary>
        private bool ProcessItems(XmlDocument poxmldoc, CDmsService poDmsService, ITaskContext poTaskContext, string psEntityType)
        {
            Log(LogType.Debug, null, null, "BEGIN");
            bool lbRet = false;
            int IntTypeCode = 0;
            // The // prefix matches the list element anywhere in the document, not only beneath
            // dmsobject.
            XmlNode poNodeList = poxmldoc.SelectSingleNode("//" + GetListNodeFromEntityType(psEntityType));
            if (poNodeList == null)
            {
                return lbRet;
            }

            string lsEntityType = GetEntityNameFromEntityType(psEntityType);
            // One lookup object serves all items; its three fields are overwritten on each pass
            // before the service call.
            CLookup poLookup = new CLookup();
            try
            {
                // Every child must be an element with an id attribute. A comment or other
                // non-element child has no attribute collection, so it ends the loop through the
                // catch.
                foreach (XmlNode poNode in poNodeList.ChildNodes)
                {
                     poLookup.EntityID = Convert.ToInt32(poNode.Attributes.GetNamedItem("id").InnerText);
                    poLookup.EntityType = lsEntityType;
                    if (String.Compare(psEntityType, "document", true) == 0)
                    {
                        // Documents need no typecode attribute; the sign of the id picks the type
                        // code. For example, id -7 gives DocStackOnly and id 42 gives DocOnly.
                        if (poLookup.EntityID < 0)
                        {
                            IntTypeCode = (int)EntityObjectTypes.DocStackOnly;
                        }
                        else
                        {
                            IntTypeCode = (int)EntityObjectTypes.DocOnly;
                        }

                    }
                    else
                    {
                        // Non-document items must carry a numeric typecode attribute; typecode="3"
                        // sets EntityTypeCode to 3, and a non-numeric value throws into the catch.
                        IntTypeCode = Convert.ToInt32(poNode.Attributes.GetNamedItem("typecode").InnerText);
                    }
                    poLookup.EntityTypeCode = IntTypeCode;
                    Log(LogType.Info, null, null, "EntityType: {0} | EntityID: {1} | EntityTypeCode: {2}", poLookup.EntityType, poLookup.EntityID, poLookup.EntityTypeCode);
                    // REASON is read from the task properties for each item and passed to the
                    // service as the hold reason.
                    poDmsService.PutOnHold(poLookup, Convert.ToString(poTaskContext.Properties.Item("REASON").Value) ?? "");
                    Log(LogType.Info, null, null, "Put on Hold");
                }
            }
            catch (Exception poException)
            {
                // The exception is logged with an empty message and not rethrown, so the caller
                // sees only false.
                Log(LogType.Error, null, poException, "");
                return false;
            }
            Log(LogType.Debug, null, null, "END");
            return true;
        }

        /// <summary>
        /// Creates the log wrapper lazily on first use. A call with no format values gets an empty
        /// params array rather than null, so the first branch handles it; the second branch runs
        /// only when null is passed explicitly.
        /// </summary>
        private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");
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
        #endregion
    }

}
