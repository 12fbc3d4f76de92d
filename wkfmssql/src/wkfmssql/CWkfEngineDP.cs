/*
 * Reads and updates workflow-engine rows by building SQL text and running it through the
 * IConnection stored by Init. These rows are process, activity and work-item instances,
 * transitions, start switches and per-case data. Init must be called before any other method. Each
 * writing method opens a session, runs its statements in order inside a try block, ends the
 * session with false and rethrows on any exception, and ends it with true on success or an early
 * exit. Pause, resume and terminate act on every process instance sharing a TreeID, gathered by
 * GetAllProcInstanceSiblings as a comma-separated ID list. State columns are bit sets, tested with
 * & and changed with |, subtraction or whole-value assignment.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using WkfHelper;

namespace wkfmssql
{
    public class CWkfEngineDP : IWkfEngineDP, IDataSource
    {
        /// <summary>
        /// Entity type codes compared with ObjectTypeCode in InsertCaseRelatedData: 0 selects the
        /// process-instance branch, and any other value selects an activity-instance branch.
        /// </summary>
        private const int ENTITYTYPE_PROCESS = 0;
        private const int ENTITYTYPE_ACTIVITY = 1;

        /// <summary>
        /// Connection set by Init and used by every method for queries and sessions; it is null
        /// until Init runs, so a call made earlier fails on the first dereference.
        /// </summary>
        private IConnection moConn;
        public void Init(IConnection poConn)
        {
            this.moConn = poConn;
        }

        /// <summary>
        /// Get Start Node ID for the process definition ID passed
        /// </summary>
        /// <param name="vProcDefID">Process Definition ID</param>
        /// <returns>Returns either null in case no start node is found or the start node if one exists for the process defition passed</returns>
        public INode GetStartNodeID(int vProcDefID)
        {
            INode functionReturnValue = null;           
            string lsSQL;
            CNode node = null;
            functionReturnValue = null;


            // Finds the switch of type GTSTART within this process definition; that switch's ID
            // becomes the start node's ID.
            lsSQL = " SELECT SwitchID FROM  tblSwitches  WHERE SwitchType = " + ((int)EnumGatewayType.GTSTART).ToString() + " AND FKProcDefinitionID = " + vProcDefID.ToString();
            // -1 is passed to ExecuteScalar with the query, and a converted result of -1 is taken
            // as no start switch, so null is returned; otherwise a CNode of type NODETYPE_START
            // with that ID is returned.
            int result = Convert.ToInt32(this.moConn.ExecuteScalar(lsSQL, (-1).ToString()));

            if (result != -1)
            {
                node = new CNode();
                node.NodeID = result;
                node.NodeType = EnumNodeType.NODETYPE_START;
                functionReturnValue = node;
            }


            return functionReturnValue;
        }

        public IListIterator GetTransitions(int pProcdefID, int pNodeType, int pNodeDefID)
        {
            // Selects every column of each transition leaving node pNodeDefID of kind pNodeType in
            // definition pProcdefID; the iterator is returned as is, without being read.
            string sql = " SELECT tblTransitions.* FROM tblTransitions WHERE  FKFromNodeID = " + pNodeDefID.ToString() + " AND FromNodeType = " + pNodeType.ToString() + " AND  FKProcDefinitionID = " + pProcdefID.ToString();
            return this.moConn.Execute(sql);
        }

        /// <summary>
        /// Copies the parameter rows of one process instance or activity instance into
        /// tblPIReleventData under case CaseID and returns true when every statement succeeds.
        /// </summary>
        public bool InsertCaseRelatedData(int CaseID, int ObjectID, int ObjectTypeCode, int Index, string ResourceID, string ResourceType, string ResourceName)
        {
            string sql = string.Empty;
            IListItem oItem = null;
            string nextID = string.Empty;
            bool bDeleteDuplicate = false;
            // Process branch: rows of tblProcInstanceData for instance ObjectID, with EID, EType,
            // IIndex, CaseID and the three resource values written in as constants, so every
            // copied row carries the caller's values.
            if (ObjectTypeCode == ENTITYTYPE_PROCESS)
                sql = " SELECT tblProcInstanceData.ParameterName,  tblProcInstanceData.TextValue, tblProcInstanceData.DataType,  tblProcInstanceData.Attributes, tblProcInstanceData.Min,  tblProcInstanceData.Max, tblProcInstanceData.ParameterType,  tblProcInstanceData.NumericValue, " + ObjectID.ToString() + " AS EID, " + ObjectTypeCode.ToString() + " AS EType, " + Index.ToString() + " AS IIndex," + CaseID.ToString() + " AS CaseID,'" + modGeneral.GetQuotedString(ResourceID, true) + "' AS ResourceID,'" + modGeneral.GetQuotedString(ResourceType, true) + "' AS ResourceType,'" + modGeneral.GetQuotedString(ResourceName, true) + "' AS ResourceName,LookupTypeCode,ListAttribute,Relevance FROM tblProcInstanceData  WHERE FKProcInstanceID = " + ObjectID.ToString();
            else if (Index >= 0)
            {
                // Activity branch with a non-negative task index: only that task's rows, again
                // with the caller's resource values, and the duplicate cleanup below is switched
                // on.
                sql = " SELECT tblActivityInstanceData.ParameterName,  tblActivityInstanceData.TextValue, tblActivityInstanceData.DataType,  tblActivityInstanceData.Attributes, tblActivityInstanceData.Min,  tblActivityInstanceData.Max, tblActivityInstanceData.ParameterType,  tblActivityInstanceData.NumericValue, " + ObjectID.ToString() + " AS EID, " + ObjectTypeCode.ToString() + " AS EType, " + Index.ToString() + " AS IIndex," + CaseID.ToString() + " AS CaseID,'" + modGeneral.GetQuotedString(ResourceID, true) + "' AS ResourceID,'" + modGeneral.GetQuotedString(ResourceType, true) + "' AS ResourceType,'" + modGeneral.GetQuotedString(ResourceName, true) + "' AS ResourceName,LookupTypeCode,ListAttribute,Relevance FROM tblActivityInstanceData   WHERE FKActivityInstanceID = " + ObjectID.ToString() + " AND TasKIndex = " + Index.ToString();
                bDeleteDuplicate = true;
            }
            else
            {
                // Negative Index: all tasks of the activity instance, inner-joined to tblWorkitems
                // on instance and task index, so EID, IIndex and the resource columns come from
                // each row instead of from the arguments, and rows without a matching work item
                // are left out.
                sql = " SELECT tblActivityInstanceData.ParameterName,  tblActivityInstanceData.TextValue, tblActivityInstanceData.DataType,  tblActivityInstanceData.Attributes, tblActivityInstanceData.Min,  tblActivityInstanceData.Max, tblActivityInstanceData.ParameterType,  tblActivityInstanceData.NumericValue,tblActivityInstanceData.FKActivityInstanceID AS EID, " + ObjectTypeCode.ToString() + " AS EType,tblActivityInstanceData.TaskIndex AS IIndex," + CaseID.ToString() + " AS CaseID,tblWorkitems.ResourceID,tblWorkitems.ResourceType,tblWorkitems.ResourceName,LookupTypeCode,ListAttribute,Relevance FROM tblActivityInstanceData,tblWorkitems  WHERE tblActivityInstanceData.FKActivityInstanceID = tblWorkitems.FKActivityInstanceID  AND tblActivityInstanceData.TaskIndex = tblWorkitems.TaskIndex  AND tblActivityInstanceData.FKActivityInstanceID = " + ObjectID.ToString();
            }

            this.moConn.StartSession();
            try
            {

            IListIterator Items = this.moConn.Execute(sql);
            Items.Reset();
            while (Items.GetNext())
            {
                oItem = Items.CurrentItem();


                // Each copied row gets a fresh ID from modGeneral.GetNextID before its INSERT is
                // built.
                nextID = modGeneral.GetNextID(moConn, OBJECT_TYPE_ENUM.otPIReleventData);
                sql = " INSERT INTO tblPIReleventData (PIReleventDataID, ParameterName,  TextValue, DataType, Attributes, [Min], [Max],  ParameterType, NumericValue, EntityID, EntityType,  Taskindex,FKProcInstanceID,ResourceID,ResourceType,ResourceName,LookupTypeCode,ListAttribute,Relevance) VALUES (";
                sql = sql + nextID + ",";
                sql = sql + "'" + modGeneral.GetQuotedString((string)oItem.GetValue("ParameterName"), true) + "',";
                // TextValue, LookupTypeCode, ListAttribute and Relevance may be null in the
                // source; the ?? turns a null into an empty string before quoting.
                sql = sql + "'" + modGeneral.GetQuotedString((string)oItem.GetValue("TextValue") ?? "", false) + "',";
                // DataType through ParameterType and the EID, EType, IIndex and CaseID values are
                // appended unquoted via ToString, so they must come back non-null; only
                // NumericValue has a NULL branch.
                sql = sql + oItem.GetValue("DataType").ToString() + ",";
                sql = sql + oItem.GetValue("Attributes").ToString() + ",";
                sql = sql + oItem.GetValue("Min").ToString() + ",";

                sql = sql + oItem.GetValue("Max").ToString() + ",";
                sql = sql + oItem.GetValue("ParameterType").ToString() + ",";
                // A missing NumericValue is written as SQL NULL.
                if (oItem.GetValue("NumericValue") == null)
                    sql = sql + "NULL" + ",";
                else
                {
                    // Replacing commas with dots keeps the literal valid when the current culture
                    // writes a decimal comma: 3.5 formats as "3,5" under such a culture and is
                    // sent as 3.5.
                    sql = sql + oItem.GetValue("NumericValue").ToString().Replace(",", ".") + ",";
                }
                sql = sql + oItem.GetValue("EID").ToString() + ",";
                sql = sql + oItem.GetValue("EType").ToString() + ",";
                sql = sql + oItem.GetValue("IIndex").ToString() + ",";
                sql = sql + oItem.GetValue("CaseID").ToString() + ",";
                sql = sql + "'" + modGeneral.GetQuotedString((string)oItem.GetValue("ResourceID"), true) + "',";
                sql = sql + "'" + modGeneral.GetQuotedString((string)oItem.GetValue("ResourceType"), true) + "',";
                sql = sql + "'" + modGeneral.GetQuotedString((string)oItem.GetValue("ResourceName"), true) + "',";
                sql = sql + "'" + modGeneral.GetQuotedString((string)oItem.GetValue("LookupTypeCode") ?? "", true) + "',";
                sql = sql + "'" + modGeneral.GetQuotedString((string)oItem.GetValue("ListAttribute") ?? "", true) + "',";
                sql = sql + "'" + modGeneral.GetQuotedString((string)oItem.GetValue("Relevance") ?? "", true) + "'";

                sql = sql + ")";

                this.moConn.ExecuteNonQuery(sql);

                oItem = null;
            }

            Items = null;

            if (bDeleteDuplicate)
            {
                // Deletes relevant-data rows of the same entity type that belong to other
                // instances of the same activity (same FKActivityID) in the same process instance,
                // keeping only ObjectID's rows. Both subqueries find the activity and process
                // through tblPIReleventData rows for ObjectID, so this must follow the inserts;
                // with no such rows nothing is deleted.
                sql = " DELETE  FROM tblPIReleventData WHERE PIReleventDataID IN  (SELECT  PIReleventDataID  FROM  tblPIReleventData INNER JOIN tblActivityInstance ON  tblPIReleventData.EntityID =  tblActivityInstance.ActivityInstanceID  WHERE tblPIReleventData.EntityType = " + ObjectTypeCode.ToString() + " AND  tblActivityInstance.FKActivityID IN (                               SELECT  tblActivityInstance.FKActivityID                               FROM tblPIReleventData INNER JOIN tblActivityInstance ON  tblPIReleventData.EntityID =  tblActivityInstance.ActivityInstanceID                               WHERE tblPIReleventData.EntityType = " + ObjectTypeCode.ToString() + "                              AND  tblActivityInstance.ActivityInstanceID = " + ObjectID.ToString() + ")  AND tblActivityInstance.FKProcInstanceID IN (                             SELECT  tblActivityInstance.FKProcInstanceID                             FROM tblPIReleventData INNER JOIN tblActivityInstance ON  tblPIReleventData.EntityID =  tblActivityInstance.ActivityInstanceID                             WHERE tblPIReleventData.EntityType = " + ObjectTypeCode.ToString() + "                            AND  tblActivityInstance.ActivityInstanceID = " + ObjectID.ToString() + ")  AND  tblActivityInstance.ActivityInstanceID <> " + ObjectID.ToString() + ")";

                this.moConn.ExecuteNonQuery(sql);
            }


            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            this.moConn.EndSession(true);
            return true;
        }

        /// <summary>
        /// Pauses a process
        /// </summary>
        /// <param name="vProcInstanceID">The instance ID of the process to be paused</param>
        /// <returns>Boolean value indicating success of the operation</returns>
        public bool PauseProcess(int vProcInstanceID)
        {
            string lsSql = string.Empty;
            bool functionReturnValue;
            this.moConn.StartSession();
            try
            {
            string lsProcInstanceID = "";
            // Collects every process instance in the same tree so that siblings are paused
            // together.
            GetAllProcInstanceSiblings(ref lsProcInstanceID, vProcInstanceID);
            // Sets the WSSUSPEND bit only on work items that have WSACTIVE set and WSSUSPEND
            // clear; rows that are inactive or already suspended are untouched, so a repeated call
            // changes nothing.
            lsSql = " UPDATE tblWorkitems SET tblWorkitems.State = tblWorkitems.State | " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " WHERE FKProcInstanceID IN (" + lsProcInstanceID + ") AND (tblWorkitems.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + " AND (tblWorkitems.State & " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") = 0";
            this.moConn.ExecuteNonQuery(lsSql);

            // Same filter and bit change for activity instances of the tree.
            lsSql = " UPDATE tblActivityInstance SET tblActivityInstance.State = tblActivityInstance.State | " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + "  WHERE FKProcInstanceID IN (" + lsProcInstanceID + ") AND (tblActivityInstance.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + " AND (tblActivityInstance.State & " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") = 0";
            this.moConn.ExecuteNonQuery(lsSql);

            lsSql = " UPDATE tblProcessInstance SET tblProcessInstance.State = tblProcessInstance.State | " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " WHERE tblProcessInstance.ProcInstanceID IN (" + lsProcInstanceID + ") AND (tblProcessInstance.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + " AND (tblProcessInstance.State & " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") = 0";
            // The result comes from the process-instance update alone: true if at least one
            // instance in the tree was newly suspended, false if all were inactive or already
            // suspended.
            functionReturnValue = this.moConn.ExecuteNonQuery(lsSql) > 0;
            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            this.moConn.EndSession(true);
            return functionReturnValue;
        }

        /// <summary>
        /// Resume work on a paused process
        /// </summary>
        /// <param name="vProcInstanceID">Instance ID of the process instance to resume</param>
        /// <returns>Boolean value indicating success of operation</returns>
        public bool ResumeProcess(int vProcInstanceID)
        {
            string lsSql = string.Empty;
            bool functionReturnValue;
            this.moConn.StartSession();
            try
            {
            string lsProcInstanceID = "";
            GetAllProcInstanceSiblings(ref lsProcInstanceID, vProcInstanceID);

            // The filter guarantees that WSSUSPEND is set, so subtracting its value clears exactly
            // that bit; for example, WSACTIVE | WSSUSPEND becomes WSACTIVE. This first pass only
            // takes rows whose 1073741824 bit is clear.
            lsSql = " UPDATE tblWorkitems SET tblWorkitems.State = tblWorkitems.State - " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " WHERE FKProcInstanceID IN (" + lsProcInstanceID + ") AND (tblWorkitems.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + " AND (tblWorkitems.State & " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") = " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " AND (tblWorkitems.State & 1073741824) = 0";
            int recordsAffected = this.moConn.ExecuteNonQuery(lsSql);
            // The second pass, for rows with the 1073741824 bit set, runs only when the first pass
            // changed no row, and it subtracts WSSUSPEND | WSSEEKHELP as one value.
            if (recordsAffected == 0)
            {
                lsSql = " UPDATE tblWorkitems SET tblWorkitems.State = tblWorkitems.State - " + ((int)(EnumWorkItemState.WSSUSPEND | EnumWorkItemState.WSSEEKHELP)).ToString() + " WHERE FKProcInstanceID IN (" + lsProcInstanceID + ") AND (tblWorkitems.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + " AND (tblWorkitems.State & " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") = " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " AND (tblWorkitems.State & 1073741824) = 1073741824";
                recordsAffected = this.moConn.ExecuteNonQuery(lsSql);
            }


            lsSql = " UPDATE tblActivityInstance SET tblActivityInstance.State = tblActivityInstance.State - " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + "  WHERE FKProcInstanceID IN (" + lsProcInstanceID + ") AND (tblActivityInstance.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + " AND (tblActivityInstance.State & " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") = " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " AND (tblActivityInstance.State & 1073741824) = 0";
            recordsAffected = this.moConn.ExecuteNonQuery(lsSql);
            if (recordsAffected == 0)
            {
                // In this second pass, activity instances also have ActivityNote set to NULL.
                lsSql = " UPDATE tblActivityInstance SET tblActivityInstance.ActivityNote = NULL,tblActivityInstance.State = tblActivityInstance.State - " + ((int)(EnumWorkItemState.WSSUSPEND | EnumWorkItemState.WSSEEKHELP)).ToString() + "  WHERE FKProcInstanceID IN (" + lsProcInstanceID + ") AND (tblActivityInstance.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + " AND (tblActivityInstance.State & " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") = " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " AND (tblActivityInstance.State & 1073741824) = 1073741824";
                recordsAffected = this.moConn.ExecuteNonQuery(lsSql);
            }



            lsSql = " UPDATE tblProcessInstance SET tblProcessInstance.State = tblProcessInstance.State - " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " WHERE tblProcessInstance.ProcInstanceID IN (" + lsProcInstanceID + ") AND (tblProcessInstance.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + " AND (tblProcessInstance.State & " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") = " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " AND (tblProcessInstance.State & 1073741824) = 0";
            recordsAffected = this.moConn.ExecuteNonQuery(lsSql);
            if (recordsAffected == 0)
            {
                lsSql = " UPDATE tblProcessInstance SET tblProcessInstance.State = tblProcessInstance.State - " + ((int)(EnumWorkItemState.WSSUSPEND | EnumWorkItemState.WSSEEKHELP)).ToString() + " WHERE tblProcessInstance.ProcInstanceID IN (" + lsProcInstanceID + ") AND (tblProcessInstance.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + " AND (tblProcessInstance.State & " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") = " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " AND (tblProcessInstance.State & 1073741824) = 1073741824";
                recordsAffected = this.moConn.ExecuteNonQuery(lsSql);
            }


            // recordsAffected holds the count of whichever process-instance update ran last, so
            // the result is true when that update resumed at least one instance.
            functionReturnValue = recordsAffected > 0;
            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            this.moConn.EndSession(true);
            return functionReturnValue;
        }

        /// <summary>
        /// Skips a number of Activities using where filter.
        /// </summary>
        /// <param name="FilterStr">The Where Filter String with the filter conditions to filter Activities.</param>
        /// <returns>Boolean value indicating success of the operation</returns>
        public bool SkipActivity(string FilterStr)
        {
            bool functionReturnValue = false;
            string vCompletedOn = string.Empty;
            string ActivityInstanceID = string.Empty;
            // A blank filter returns false before any session is opened or any select is run.
            if (string.IsNullOrEmpty(FilterStr) || FilterStr.Trim().Length == 0)
                return functionReturnValue; //Failed
            // FilterStr is appended as the whole WHERE clause and must be valid SQL over
            // tblActivityInstance.
            string lsSql = " SELECT tblActivityInstance.ActivityInstanceID FROM tblActivityInstance WHERE " + FilterStr;
            this.moConn.StartSession();
            try
            {
            IListIterator Acts = this.moConn.Execute(lsSql);
            // No matching activity counts as success: the session ends with true and true is
            // returned.
            if (Acts.Count() == 0)
            {
                Acts = null;
                this.moConn.EndSession(true);
                functionReturnValue = true;
                return functionReturnValue; //Mean there is no items to skip activities it's fine.
            }
            // Today's date (midnight, not the current time) is computed once and used as
            // FinishedOn for all skipped work items.
            string CurrDate = modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Today);
            Acts.Reset();
            while (Acts.GetNext())
            {
                vCompletedOn = " ,FinishedOn = " + CurrDate;
                ActivityInstanceID = (string)Acts.CurrentItem().GetValue("ActivityInstanceID");

                // The activity's work items get state 134217732 and the finish date; the activity
                // instance gets the same state, while its FinishedOn is left unchanged.
                lsSql = " UPDATE tblWorkitems SET  [State] = " + 134217732.ToString() + vCompletedOn + " WHERE FKActivityInstanceID = " + ActivityInstanceID;
                this.moConn.ExecuteNonQuery(lsSql);

                lsSql = " UPDATE tblActivityInstance SET  [State] = " + 134217732.ToString() + " WHERE ActivityInstanceID = " + ActivityInstanceID;
                this.moConn.ExecuteNonQuery(lsSql);

            }
            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            this.moConn.EndSession(true);
            return true;
        }

        /// <summary>
        /// Builds into vProcInstanceIDs the comma-separated IDs of all process instances sharing a
        /// TreeID with vParentProcInstanceID, including that instance. It expects an empty string
        /// on entry, as every caller passes.
        /// </summary>
        private void GetAllProcInstanceSiblings(ref string vProcInstanceIDs, int vParentProcInstanceID)
        {
            string lsSql = string.Empty;
            string lsProcInstanceID = string.Empty;
            lsSql = " SELECT  tblProcessInstance.ProcInstanceID FROM tblProcessInstance  WHERE tblProcessInstance.TreeID IN ( SELECT tblProcessInstance.TreeID FROM tblProcessInstance WHERE tblProcessInstance.ProcInstanceID = " + vParentProcInstanceID.ToString() + ")";
            IListIterator Procs = this.moConn.Execute(lsSql);
            // An unknown ID matches nothing, so the list falls back to that ID alone, which keeps
            // the callers' IN (...) clauses non-empty.
            if (Procs.Count() == 0)
            {
                Procs = null;
                vProcInstanceIDs = vParentProcInstanceID.ToString();
                return;
            }
            Procs.Reset();
            while (Procs.GetNext())
            {
                vProcInstanceIDs = vProcInstanceIDs + "," + Procs.CurrentItem().GetValue("ProcInstanceID").ToString();
            }
            // Each ID was added with a leading comma and Substring(1) drops the first one; for
            // example, instances 7 and 9 give ",7,9" and then "7,9".
            vProcInstanceIDs = vProcInstanceIDs.Substring(1);
        }

        /// <summary>
        /// Sets the end time/date of a process instance. This is done only if the process contains no activities in the RUNNING state.
        /// </summary>
        /// <param name="vProcInstanceID">Process instance ID of process to end</param>
        /// <returns>Boolean value indicating success of the operation</returns>
        public bool EndProcess(int vProcInstanceID, bool vClearLog = true)
        {
            string lsSql = string.Empty;
            string lsProcInstanceID = string.Empty;
            // Sets WSCOMPLETED and FinishedOn on this instance only, and only while none of its
            // activity instances has the WSACTIVE bit; siblings in the tree are not updated here.
            lsSql = " UPDATE tblProcessInstance SET tblProcessInstance.State = " + ((int)EnumWorkItemState.WSCOMPLETED).ToString() + " ,tblProcessInstance.FinishedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now) + " WHERE tblProcessInstance.ProcInstanceID = " + vProcInstanceID.ToString() + " AND NOT EXISTS ( SELECT 1 FROM tblActivityInstance  WHERE FKProcInstanceID = " + vProcInstanceID.ToString() + " AND (tblActivityInstance.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ")";
            this.moConn.StartSession();
            try
            {
            // No changed row means the ID is unknown or an activity is still active; the session
            // ends with true and false is returned.
            if (this.moConn.ExecuteNonQuery(lsSql) <= 0)
            {
                this.moConn.EndSession(true);
                return false;
            }
            if (vClearLog)
            {
                // The whole tree's log is cleared. ClearLog's result is ignored, and ClearLog
                // deletes nothing unless every listed instance carries
                // WSREMOVEFROMPROCESSMONITORING.
                lsProcInstanceID = "";
                GetAllProcInstanceSiblings(ref lsProcInstanceID, vProcInstanceID);
                ClearLog(lsProcInstanceID);
            }
            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            bool functionReturnValue = true;
            this.moConn.EndSession(true);
            return functionReturnValue;
        }


        /// <summary>
        /// Used in case of Splits(OR or AND) sqitches.If some Tasks are not Starting because the Split
        /// skips it we need to terminate their state.
        /// </summary>
        /// <param name="plSplitPathID">The spilt path ID </param>
        /// <returns>Boolean value indicating success of the operation</returns>
        public bool SkipPendingTaskOnSplit(int plSplitPathID)
        {
            string vCompletedOn = string.Empty;
            string ActivityInstanceID = string.Empty;
            // Selects activity instances of the split instances recorded for path plSplitPathID
            // whose state lacks the 134217728 bit.
            string lsSql = " SELECT tblActivityInstance.ActivityInstanceID " +
                            " FROM tblActivityInstance " +
                             " WHERE  " +
                                " tblActivityInstance.FKsplitInstanceID IN (  " +
                                    " SELECT  " +
                                      " tblProcPathInstance.FKSplitInstanceID  " +
                                    " FROM tblProcPathInstance " +
                                    " WHERE tblProcPathInstance.PathID = " + plSplitPathID.ToString() + ") AND (tblActivityInstance.State & 134217728) = 0";
            this.moConn.StartSession();
            try
            {
            IListIterator Acts = this.moConn.Execute(lsSql);
            if (Acts.Count() == 0)
            {
                Acts = null;
                this.moConn.EndSession(true);
                return true; //Mean there is no items to skip activities it's fine.
            }
            string CurrDate = modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Today);
            Acts.Reset();
            while (Acts.GetNext())
            {
                vCompletedOn = " ,FinishedOn = " + CurrDate;
                ActivityInstanceID = (string)Acts.CurrentItem().GetValue("ActivityInstanceID");
                // Same updates as SkipActivity; 134217732 is 134217728 + 4, so skipped activities
                // fail the filter above and are not picked again on a later call.
                lsSql = " UPDATE tblWorkitems SET  [State] = " + 134217732.ToString()
                + vCompletedOn + " WHERE FKActivityInstanceID = " + ActivityInstanceID;
                this.moConn.ExecuteNonQuery(lsSql);
                lsSql = " UPDATE tblActivityInstance SET  [State] = " + 134217732.ToString()
                + " WHERE ActivityInstanceID = " + ActivityInstanceID;
                this.moConn.ExecuteNonQuery(lsSql);
            }
            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            this.moConn.EndSession(true);
            return true;
        }

        /// <summary>
        /// Ends a process and sets the state of the process, its activities and work items to terminated
        /// </summary>
        /// <param name="vProcInstanceID">Process Instance ID of process</param>
        /// <returns>Boolean value indicating success of the operation</returns>
        public bool TerminateProcess(int vProcInstanceID, bool vClearLog = true)
        {
            string lsSql = string.Empty;
            string lsProcInstanceID = "";
            // The tree lookup runs before StartSession, so a failure there leaves no session to
            // end.
            GetAllProcInstanceSiblings(ref lsProcInstanceID, vProcInstanceID);

            // Overwrites the whole state with WSTERMINATED and stamps the current time on every
            // work item in the tree that has WSACTIVE or WSSUSPEND set; rows with neither bit keep
            // their state.
            lsSql = " UPDATE tblWorkitems SET tblWorkitems.State = " + ((int)EnumWorkItemState.WSTERMINATED).ToString() + " ,tblWorkitems.FinishedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now) + " WHERE FKProcInstanceID IN (" + lsProcInstanceID + ") AND ((tblWorkitems.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + " OR (tblWorkitems.State & " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") = " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ")";
            bool functionReturnValue;
            this.moConn.StartSession();
            try
            {
            this.moConn.ExecuteNonQuery(lsSql);

            // The same rule applies to activity instances, then to process instances.
            lsSql = " UPDATE tblActivityInstance SET tblActivityInstance.State = " + ((int)EnumWorkItemState.WSTERMINATED).ToString() + " ,tblActivityInstance.FinishedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now) + "  WHERE FKProcInstanceID IN (" + lsProcInstanceID + ") AND ((tblActivityInstance.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + " OR (tblActivityInstance.State & " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") = " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ")";
            this.moConn.ExecuteNonQuery(lsSql);

            lsSql = " UPDATE tblProcessInstance SET tblProcessInstance.State = " + ((int)EnumWorkItemState.WSTERMINATED).ToString() + " ,tblProcessInstance.FinishedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now) + " WHERE tblProcessInstance.ProcInstanceID IN (" + lsProcInstanceID + ") AND ((tblProcessInstance.State & " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") = " + ((int)EnumWorkItemState.WSACTIVE).ToString() + " OR (tblProcessInstance.State & " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") = " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ")";
            int recordsAffected = this.moConn.ExecuteNonQuery(lsSql);
            // Log clearing runs inside this session before the result is taken; the result is true
            // when at least one process instance was terminated.
            if (vClearLog)
                ClearLog(lsProcInstanceID);
            functionReturnValue = recordsAffected > 0;
            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            this.moConn.EndSession(true);
            return functionReturnValue;
        }


        /// <summary>
        /// Clears all the log entries of the process instances with instance IDs in vProcInstanceID
        /// only if the processes are in the ended state. This function deletes the process, activity(all activities) instances.
        /// </summary>
        /// <param name="vProcInstanceID">Process instance IDs of processes to clear log entries for</param>
        /// <returns>Boolean value indicating success of operation</returns>
        public bool ClearLog(string vProcInstanceID)
        {
            string lsSql = string.Empty;
            IListIterator Procs = null;

            this.moConn.StartSession();
            try
            {

            // Empty or blank input means clearing every process instance whose state has the
            // WSREMOVEFROMPROCESSMONITORING bit; if there are none, true is returned and nothing
            // is deleted.
            if (string.IsNullOrEmpty(vProcInstanceID) || vProcInstanceID.Trim().Length == 0)
            {
                lsSql = " SELECT ProcInstanceID FROM tblProcessInstance WHERE (tblProcessInstance.State & " + ((int)EnumWorkItemState.WSREMOVEFROMPROCESSMONITORING).ToString() + ") = " + ((int)EnumWorkItemState.WSREMOVEFROMPROCESSMONITORING).ToString();
                Procs = this.moConn.Execute(lsSql);
                if (Procs.Count() > 0)
                {
                    vProcInstanceID = "";
                    Procs.Reset();
                    while (Procs.GetNext())
                    {
                        vProcInstanceID = vProcInstanceID + "," + (string)Procs.CurrentItem().GetValue("ProcInstanceID");
                    }
                    // Drops the leading comma, the same way GetAllProcInstanceSiblings does.
                    vProcInstanceID = vProcInstanceID.Substring(1);
                }
                else
                {
                    this.moConn.EndSession(true);
                    return true;
                }
            }
            else
            {
                string lsIdList;
                // A caller-supplied list must parse as integers; otherwise false is returned and
                // nothing is deleted.
                if (!TryGetIdList(vProcInstanceID, out lsIdList))
                {
                    this.moConn.EndSession(true);
                    return false;
                }
                vProcInstanceID = lsIdList;

                // Refuses the whole list if any listed instance lacks the
                // WSREMOVEFROMPROCESSMONITORING bit: a result other than -1 means such an instance
                // exists, and false is returned before any delete.
                lsSql = " SELECT ProcInstanceID FROM tblProcessInstance WHERE ProcInstanceID IN (" + vProcInstanceID + ") AND (tblProcessInstance.State & " + ((int)EnumWorkItemState.WSREMOVEFROMPROCESSMONITORING).ToString() + ") = 0";
                if (int.Parse(this.moConn.ExecuteScalar(lsSql, (-1).ToString())) != -1)
                {
                    this.moConn.EndSession(true);
                    return false;
                }
            }


            // Deletes children before parents. The tblAIPropertyData and tblActivityInstanceData
            // deletes find their rows through tblActivityInstance, so they must run before
            // tblActivityInstance is emptied, and tblProcessInstance goes last.
            lsSql = " DELETE FROM tblWorkitems WHERE FKProcInstanceID IN (" + vProcInstanceID + ")";
            this.moConn.ExecuteNonQuery(lsSql);

            lsSql = " DELETE FROM tblAIPropertyData WHERE FKActivityInstanceID IN (SELECT tblActivityInstance.ActivityInstanceID FROM tblActivityInstance WHERE FKProcInstanceID IN (" + vProcInstanceID + "))";
            this.moConn.ExecuteNonQuery(lsSql);

            lsSql = " DELETE FROM tblActivityInstanceData WHERE FKActivityInstanceID IN (SELECT tblActivityInstance.ActivityInstanceID FROM tblActivityInstance WHERE FKProcInstanceID IN (" + vProcInstanceID + "))";
            this.moConn.ExecuteNonQuery(lsSql);

            lsSql = " DELETE FROM tblActivityInstance WHERE FKProcInstanceID IN (" + vProcInstanceID + ")";
            this.moConn.ExecuteNonQuery(lsSql);

            lsSql = " DELETE FROM tblProcPathInstance WHERE FKProcInstanceID IN (" + vProcInstanceID + ")";
            this.moConn.ExecuteNonQuery(lsSql);

            lsSql = " DELETE FROM tblProcSplitInstance WHERE FKProcInstanceID IN (" + vProcInstanceID + ")";
            this.moConn.ExecuteNonQuery(lsSql);

            lsSql = " DELETE FROM tblPIReleventData WHERE FKProcInstanceID IN (" + vProcInstanceID + ")";
            this.moConn.ExecuteNonQuery(lsSql);

            lsSql = " DELETE FROM tblProcInstanceData WHERE FKProcInstanceID IN (" + vProcInstanceID + ")";
            this.moConn.ExecuteNonQuery(lsSql);

            lsSql = " DELETE FROM tblProcThreadInstance WHERE FKProcInstanceID IN (" + vProcInstanceID + ")";
            this.moConn.ExecuteNonQuery(lsSql);

            lsSql = " DELETE FROM tblProcessInstance WHERE ProcInstanceID IN (" + vProcInstanceID + ")";
            this.moConn.ExecuteNonQuery(lsSql);

            }
            catch
            {
                this.moConn.EndSession(false);
                throw;
            }
            bool functionReturnValue = true;
            this.moConn.EndSession(true);
            return functionReturnValue;
        }

        /// <summary>
        /// Checks that vIds is a comma-separated list of integers and rewrites it in invariant
        /// form; for example, " 12, 007,-3" becomes "12,7,-3". Any empty, non-numeric or
        /// out-of-range part, as in "12,,3" or "12,abc", returns false, while null or empty input
        /// returns true unchanged.
        /// </summary>
        private static bool TryGetIdList(string vIds, out string vIdList)
        {
            vIdList = vIds;
            if (string.IsNullOrEmpty(vIds))
                return true;
            string[] parts = vIds.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                int id;
                if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    return false;
                // Each part is rebuilt from the parsed int, so only digits and an optional minus
                // sign reach the list.
                parts[i] = id.ToString(CultureInfo.InvariantCulture);
            }
            vIdList = string.Join(",", parts);
            return true;
        }
    }
}
