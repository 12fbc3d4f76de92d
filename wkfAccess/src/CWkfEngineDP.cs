/*
 * Reads and changes workflow instance records. It finds start nodes and transitions, copies
 * instance data into tblPIReleventData, and pauses, resumes, skips, ends, terminates or deletes
 * process instances, activity instances and work items. It does this by building SQL text and
 * running it through one shared IConnection, which Init must supply first. State columns hold
 * flags tested as (State \ flag) mod 2, and pause, resume and terminate act on every process
 * instance sharing the target's TreeID. Writing methods wrap their statements in StartSession and
 * EndSession, ending with false and rethrowing on any exception.
 */
using System;
using WkfHelper;

namespace wkfAccess {
    /// <summary>
    /// Holds no state except the connection, so one instance can serve any number of calls once
    /// Init has run.
    /// </summary>
    public class CWkfEngineDP : IWkfEngineDP, IDataSource {
        /// <summary>
        /// Object type code compared with piObjectTypeCode in InsertCaseRelatedData; any other
        /// value, including ENTITYTYPE_ACTIVITY, takes one of the activity-instance branches there.
        /// </summary>
        private const int ENTITYTYPE_PROCESS = 0;

        private const int ENTITYTYPE_ACTIVITY = 1;

        /// <summary>
        /// Set only by Init and used by every other method, so calling anything before Init fails
        /// on a null connection.
        /// </summary>
        private IConnection moConn;

        public void Init(IConnection poConn) {
            moConn = poConn;
        }

        /// <summary>
        /// Builds a comma-separated list of every ProcInstanceID whose TreeID equals the TreeID of
        /// vParentProcInstanceID, for use inside SQL IN (...) clauses. Rows matching 7 and 9 give
        /// ",7,9" in the loop and "7,9" after the leading comma is cut. Callers pass an empty
        /// string in, because any text already in vProcInstanceIDs is kept ahead of the first
        /// comma.
        /// </summary>
        private void GetAllProcInstanceSiblings(ref string vProcInstanceIDs, int vParentProcInstanceID) {
            string lsSql = " SELECT  tblProcessInstance.ProcInstanceID FROM tblProcessInstance " + " WHERE tblProcessInstance.TreeID IN ( " + "SELECT tblProcessInstance.TreeID FROM tblProcessInstance " + "WHERE tblProcessInstance.ProcInstanceID = " + vParentProcInstanceID.ToString() + ")";
            IListIterator listIterator = moConn.Execute(lsSql);
            // When nothing matches, for example because the instance row does not exist, the list
            // falls back to the given ID alone, so callers always get a non-empty IN list.
            if (listIterator.Count() == 0) {
                listIterator = null;
                vProcInstanceIDs = vParentProcInstanceID.ToString();
                return;
            }
            listIterator.Reset();
            while (listIterator.GetNext()) {
                vProcInstanceIDs = vProcInstanceIDs + "," + listIterator.CurrentItem().GetValue("ProcInstanceID").ToString();
            }
            vProcInstanceIDs = vProcInstanceIDs.Substring(1);
        }

        /// <summary>
        /// Looks up the switch of type GTSTART in the given process definition and wraps its ID in
        /// a CNode; returns null when no such switch exists.
        /// </summary>
        public INode GetStartNodeID(int pivProcDefID) {
            INode result = null;
            string lsSQL = " SELECT SwitchID FROM " + " tblSwitches " + " WHERE SwitchType = " + ((int)EnumGatewayType.GTSTART).ToString() + " AND FKProcDefinitionID = " + pivProcDefID.ToString();
            // The scalar call is given "-1" as its second argument, and the -1 result is treated
            // as no start switch found.
            int liSwitchID = Convert.ToInt32(moConn.ExecuteScalar(lsSQL, (-1).ToString()));
            if (liSwitchID != -1) {
                CNode cNode = new CNode();
                cNode.NodeID = liSwitchID;
                cNode.NodeType = EnumNodeType.NODE_TYPE_ACTIVITY;
                result = cNode;
            }
            return result;
        }

        /// <summary>
        /// Returns the unread iterator over every column of the transitions leaving the given node,
        /// matched on node ID, node type and process definition together, because node IDs alone
        /// are not used to tell nodes of different types apart.
        /// </summary>
        public IListIterator GetTransitions(int pProcdefID, int pNodeType, int pNodeDefID) {
            string sql = " SELECT tblTransitions.* FROM tblTransitions " + " WHERE " + " FKFromNodeID = " + pNodeDefID.ToString() + " AND FromNodeType = " + pNodeType.ToString() + " AND " + " FKProcDefinitionID = " + pProcdefID.ToString();
            return moConn.Execute(sql);
        }

        /// <summary>
        /// Copies instance data rows into tblPIReleventData, tagging each with entity ID, entity
        /// type, task index, case ID and resource fields. The type code and index choose the source
        /// query, then each row is inserted one at a time with an ID from GetNextID. For a single
        /// activity task, copies of the same data from other instances of that activity in the same
        /// process instance are then deleted. Returns true on success; failures rethrow after
        /// ending the session with false.
        /// </summary>
        public bool InsertCaseRelatedData(int piCaseID, int piObjectID, int piObjectTypeCode, int piIndex, string psResourceID, string psResourceType, string psResourceName) {
            string sql = string.Empty;
            IListItem resultListItemForData = null;
            string nextID = string.Empty;
            bool findEntityTypeInNextLevel = false;
            // Process branch: the entity, index, case and resource values are written into the
            // SELECT as literal columns, so every copied row carries the caller's values.
            if (piObjectTypeCode == ENTITYTYPE_PROCESS) {
                sql = " SELECT tblProcInstanceData.ParameterName,  tblProcInstanceData.TextValue, " + "tblProcInstanceData.DataType,  tblProcInstanceData.Attributes, " + "tblProcInstanceData.Min,  tblProcInstanceData.Max, " + "tblProcInstanceData.ParameterType,  " + "tblProcInstanceData.NumericValue, " + piObjectID.ToString() + " AS EID, " + piObjectTypeCode.ToString() + " AS EType, " + piIndex.ToString() + " AS IIndex," + piCaseID.ToString() + " AS CaseID,'" + modGeneral.GetQuotedString(psResourceID, true) + "' AS ResourceID,'" + modGeneral.GetQuotedString(psResourceType, true) + "' AS ResourceType,'" + modGeneral.GetQuotedString(psResourceName, true) + "' AS ResourceName,LookupTypeCode,ListAttribute,Relevance " + "FROM tblProcInstanceData " + " WHERE FKProcInstanceID = " + piObjectID.ToString();
            } else if (piIndex >= 0) {
                sql = " SELECT tblActivityInstanceData.ParameterName,  tblActivityInstanceData.TextValue, " + "tblActivityInstanceData.DataType,  tblActivityInstanceData.Attributes, " + "tblActivityInstanceData.Min,  tblActivityInstanceData.Max, " + "tblActivityInstanceData.ParameterType,  " + "tblActivityInstanceData.NumericValue, " + piObjectID.ToString() + " AS EID, " + piObjectTypeCode.ToString() + " AS EType, " + piIndex.ToString() + " AS IIndex," + piCaseID.ToString() + " AS CaseID,'" + modGeneral.GetQuotedString(psResourceID, true) + "' AS ResourceID,'" + modGeneral.GetQuotedString(psResourceType, true) + "' AS ResourceType,'" + modGeneral.GetQuotedString(psResourceName, true) + "' AS ResourceName,LookupTypeCode,ListAttribute,Relevance " + " FROM tblActivityInstanceData " + "  WHERE FKActivityInstanceID = " + piObjectID.ToString() + " AND TasKIndex = " + piIndex.ToString();
                findEntityTypeInNextLevel = true;
            } else {
                sql = " SELECT tblActivityInstanceData.ParameterName,  tblActivityInstanceData.TextValue, " + "tblActivityInstanceData.DataType,  tblActivityInstanceData.Attributes, " + "tblActivityInstanceData.Min,  tblActivityInstanceData.Max, " + "tblActivityInstanceData.ParameterType,  " + "tblActivityInstanceData.NumericValue,tblActivityInstanceData.FKActivityInstanceID AS EID, " + piObjectTypeCode.ToString() + " AS EType," + "tblActivityInstanceData.TaskIndex AS IIndex," + piCaseID.ToString() + " AS CaseID,tblWorkitems.ResourceID,tblWorkitems.ResourceType,tblWorkitems.ResourceName,LookupTypeCode,ListAttribute,Relevance " + " FROM tblActivityInstanceData,tblWorkitems " + "  WHERE " + "tblActivityInstanceData.FKActivityInstanceID = tblWorkitems.FKActivityInstanceID " + " AND tblActivityInstanceData.TaskIndex = tblWorkitems.TaskIndex " + " AND tblActivityInstanceData.FKActivityInstanceID = " + piObjectID.ToString();
            }
            moConn.StartSession();
            try {
            IListIterator listIterator = moConn.Execute(sql);
            listIterator.Reset();
            while (listIterator.GetNext()) {
                resultListItemForData = listIterator.CurrentItem();
                // A new key is requested for every inserted row, inside the same session as the
                // inserts.
                nextID = modGeneral.GetNextID(moConn, -21);
                sql = " INSERT INTO tblPIReleventData (PIReleventDataID, ParameterName, " + " TextValue, DataType, Attributes, [Min], [Max], " + " ParameterType, NumericValue, EntityID, EntityType, " + " Taskindex,FKProcInstanceID,ResourceID,ResourceType,ResourceName,LookupTypeCode,ListAttribute,Relevance)" + " VALUES (";
                sql = sql + nextID + ",";
                sql = sql + "'" + modGeneral.GetQuotedString((string)resultListItemForData.GetValue("ParameterName"), true) + "',";
                // A null TextValue becomes an empty quoted string rather than SQL NULL; the same
                // applies to LookupTypeCode, ListAttribute and Relevance below.
                sql = sql + "'" + modGeneral.GetQuotedString((string)resultListItemForData.GetValue("TextValue") ?? "", false) + "',";
                sql = sql + resultListItemForData.GetValue("DataType").ToString() + ",";
                sql = sql + resultListItemForData.GetValue("Attributes").ToString() + ",";
                sql = sql + resultListItemForData.GetValue("Min").ToString() + ",";
                sql = sql + resultListItemForData.GetValue("Max").ToString() + ",";
                sql = sql + resultListItemForData.GetValue("ParameterType").ToString() + ",";
                // A null NumericValue is written as SQL NULL. Otherwise any comma in its text form
                // is turned into a dot, so 3,5 from a culture that uses a decimal comma is written
                // as 3.5.
                if (resultListItemForData.GetValue("NumericValue") == null) {
                    sql += "NULL,";
                } else {
                    sql = sql + resultListItemForData.GetValue("NumericValue").ToString().Replace(',', '.') + ",";
                }
                sql = sql + resultListItemForData.GetValue("EID").ToString() + ",";
                sql = sql + resultListItemForData.GetValue("EType").ToString() + ",";
                sql = sql + resultListItemForData.GetValue("IIndex").ToString() + ",";
                // CaseID is stored in the FKProcInstanceID column, which is how ClearLog later
                // finds these rows.
                sql = sql + resultListItemForData.GetValue("CaseID").ToString() + ",";
                sql = sql + "'" + modGeneral.GetQuotedString((string)resultListItemForData.GetValue("ResourceID"), true) + "',";
                sql = sql + "'" + modGeneral.GetQuotedString((string)resultListItemForData.GetValue("ResourceType"), true) + "',";
                sql = sql + "'" + modGeneral.GetQuotedString((string)resultListItemForData.GetValue("ResourceName"), true) + "',";
                sql = sql + "'" + modGeneral.GetQuotedString((string)resultListItemForData.GetValue("LookupTypeCode") ?? "", true) + "',";
                sql = sql + "'" + modGeneral.GetQuotedString((string)resultListItemForData.GetValue("ListAttribute") ?? "", true) + "',";
                sql = sql + "'" + modGeneral.GetQuotedString((string)resultListItemForData.GetValue("Relevance") ?? "", true) + "'";
                sql += ")";
                moConn.ExecuteNonQuery(sql);
                resultListItemForData = null;
            }
            listIterator = null;
            // Deletes relevant-data rows of this entity type that belong to other activity
            // instances sharing both the FKActivityID and the FKProcInstanceID of piObjectID. This
            // leaves only the rows just written for this instance. Both inner subqueries join
            // through tblPIReleventData, so they find the activity and process only if rows for
            // piObjectID exist there. If the loop inserted nothing, the delete removes nothing.
            if (findEntityTypeInNextLevel) {
                sql = " DELETE "
                      + " FROM tblPIReleventData "
                      + " WHERE PIReleventDataID IN "
                      + " (SELECT "
                      + "  PIReleventDataID "
                      + "  FROM  "
                      + "  tblPIReleventData INNER JOIN tblActivityInstance ON "
                      + "  tblPIReleventData.EntityID = "
                      + "  tblActivityInstance.ActivityInstanceID "
                      + "  WHERE tblPIReleventData.EntityType = " + piObjectTypeCode.ToString() + " AND "
                      + "  tblActivityInstance.FKActivityID IN ("
                      + "                               SELECT "
                      + "                               tblActivityInstance.FKActivityID"
                      + "                               FROM tblPIReleventData INNER JOIN tblActivityInstance ON "
                      + "                               tblPIReleventData.EntityID = "
                      + "                               tblActivityInstance.ActivityInstanceID"
                      + "                               WHERE tblPIReleventData.EntityType = " + piObjectTypeCode.ToString()
                      + "                              AND  tblActivityInstance.ActivityInstanceID = " + piObjectID.ToString()
                      + ")"
                      + "  AND tblActivityInstance.FKProcInstanceID IN ("
                      + "                             SELECT "
                      + "                             tblActivityInstance.FKProcInstanceID"
                      + "                             FROM tblPIReleventData INNER JOIN tblActivityInstance ON "
                      + "                             tblPIReleventData.EntityID = "
                      + "                             tblActivityInstance.ActivityInstanceID"
                      + "                             WHERE tblPIReleventData.EntityType = " + piObjectTypeCode.ToString()
                      + "                            AND  tblActivityInstance.ActivityInstanceID = " + piObjectID.ToString()
                      + ")"
                      + "  AND  tblActivityInstance.ActivityInstanceID <> " + piObjectID.ToString()
                      + ")";
                moConn.ExecuteNonQuery(sql);
            }
            } catch {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return true;
        }

        /// <summary>
        /// Suspends the whole instance tree of pivProcInstanceID. For each level it adds WSSUSPEND
        /// to State where the active flag is set and the suspend flag is clear. Because the flag is
        /// known to be clear, the addition sets it without carrying into other flags. Work items,
        /// then activity instances, then process instances are updated in one session. Returns true
        /// only if at least one process instance row changed.
        /// </summary>
        public bool PauseProcess(int pivProcInstanceID) {
            bool functionReturnValue;
            moConn.StartSession();
            try {
            string vProcInstanceIDs = "";
            GetAllProcInstanceSiblings(ref vProcInstanceIDs, pivProcInstanceID);
            // (State \ flag) mod 2 = 1 reads one flag of State. With a flag of 4, State 6 gives 6
            // \ 4 = 1, odd, so the flag is set; State 3 gives 0, so it is clear.
            string lsSql = " UPDATE tblWorkitems SET tblWorkitems.State = tblWorkitems.State + " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " WHERE " + "FKProcInstanceID IN (" + vProcInstanceIDs + ") " + "AND (tblWorkitems.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1 AND (tblWorkitems.State \\ " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") mod 2 = 0";
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " UPDATE tblActivityInstance SET tblActivityInstance.State = tblActivityInstance.State + " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + "  WHERE " + "FKProcInstanceID IN (" + vProcInstanceIDs + ") " + "AND (tblActivityInstance.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1 AND (tblActivityInstance.State \\ " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") mod 2 = 0";
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " UPDATE tblProcessInstance SET tblProcessInstance.State = tblProcessInstance.State + " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " WHERE "  + "tblProcessInstance.ProcInstanceID IN (" + vProcInstanceIDs + ") " + "AND (tblProcessInstance.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1 AND (tblProcessInstance.State \\ " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") mod 2 = 0";
            functionReturnValue = moConn.ExecuteNonQuery(lsSql) > 0;
            } catch {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return functionReturnValue;
        }

        /// <summary>
        /// Reverses PauseProcess across the instance tree. At each level, the first update
        /// subtracts WSSUSPEND from rows that are active and suspended and whose 1073741824 flag is
        /// clear. Only when that update changes no rows does a second update subtract WSSUSPEND |
        /// WSSEEKHELP from rows whose 1073741824 flag is set. The result reflects whichever
        /// process-instance update ran last.
        /// </summary>
        public bool ResumeProcess(int pivProcInstanceID) {
            bool functionReturnValue;
            moConn.StartSession();
            try {
            string vProcInstanceIDs = "";
            GetAllProcInstanceSiblings(ref vProcInstanceIDs, pivProcInstanceID);
            string lsSql = " UPDATE tblWorkitems SET tblWorkitems.State = tblWorkitems.State - " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " WHERE " + "FKProcInstanceID IN (" + vProcInstanceIDs + ") " + "AND (tblWorkitems.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1 AND (tblWorkitems.State \\ " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") mod 2 = 1 AND (tblWorkitems.State \\1073741824) mod 2 = 0";
            int vReturnValue = moConn.ExecuteNonQuery(lsSql);
            // Because the second statement depends on a zero count, rows carrying the 1073741824
            // flag are changed only when no row at that level lacked it.
            if (vReturnValue == 0) {
                lsSql = " UPDATE tblWorkitems SET tblWorkitems.State = tblWorkitems.State - " + ((int)(EnumWorkItemState.WSSUSPEND | EnumWorkItemState.WSSEEKHELP)).ToString() + " WHERE " + "FKProcInstanceID IN (" + vProcInstanceIDs + ") " + "AND (tblWorkitems.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1 AND (tblWorkitems.State \\ " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") mod 2 = 1 AND (tblWorkitems.State \\1073741824) mod 2 = 1";
                vReturnValue = moConn.ExecuteNonQuery(lsSql);
            }
            lsSql = " UPDATE tblActivityInstance SET tblActivityInstance.State = tblActivityInstance.State - " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + "  WHERE " + "FKProcInstanceID IN (" + vProcInstanceIDs + ") " + "AND (tblActivityInstance.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1 AND (tblActivityInstance.State \\ " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") mod 2 = 1 AND (tblActivityInstance.State\\1073741824) mod 2 = 0";
            vReturnValue = moConn.ExecuteNonQuery(lsSql);
            if (vReturnValue == 0) {
                // This activity-level update also sets ActivityNote to NULL for the rows it
                // changes.
                lsSql = " UPDATE tblActivityInstance SET tblActivityInstance.ActivityNote = NULL,tblActivityInstance.State = tblActivityInstance.State - " + ((int)(EnumWorkItemState.WSSUSPEND | EnumWorkItemState.WSSEEKHELP)).ToString() + "  WHERE " + "FKProcInstanceID IN (" + vProcInstanceIDs + ") " + "AND (tblActivityInstance.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1 AND (tblActivityInstance.State \\ " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") mod 2 = 1 AND (tblActivityInstance.State\\1073741824) mod 2 = 1";
                vReturnValue = moConn.ExecuteNonQuery(lsSql);
            }
            lsSql = " UPDATE tblProcessInstance SET tblProcessInstance.State = tblProcessInstance.State - " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + " WHERE "  + "tblProcessInstance.ProcInstanceID IN (" + vProcInstanceIDs + ") " + "AND (tblProcessInstance.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1 AND (tblProcessInstance.State \\ " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") mod 2 = 1 AND (tblProcessInstance.State\\1073741824) mod 2 = 0";
            vReturnValue = moConn.ExecuteNonQuery(lsSql);
            if (vReturnValue == 0) {
                lsSql = " UPDATE tblProcessInstance SET tblProcessInstance.State = tblProcessInstance.State - " + ((int)(EnumWorkItemState.WSSUSPEND | EnumWorkItemState.WSSEEKHELP)).ToString() + " WHERE "  + "tblProcessInstance.ProcInstanceID IN (" + vProcInstanceIDs + ") " + "AND (tblProcessInstance.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1 AND (tblProcessInstance.State \\ " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") mod 2 = 1 AND (tblProcessInstance.State\\1073741824) mod 2 = 1";
                vReturnValue = moConn.ExecuteNonQuery(lsSql);
            }
            functionReturnValue = vReturnValue > 0;
            } catch {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return functionReturnValue;
        }

        /// <summary>
        /// Marks activity instances matched by psFilterStr as skipped. The filter is appended as
        /// the WHERE clause of a query on tblActivityInstance. An empty or whitespace-only filter
        /// returns false without touching the database. No matches return true. Each match has its
        /// work items set to State 134217732 with FinishedOn set to today, and its own State set to
        /// the same value.
        /// </summary>
        public bool SkipActivity(string psFilterStr) {
            bool functionReturnValue = false;
            string vCompletedOn = string.Empty;
            string ActivityInstanceID = string.Empty;
            if (string.IsNullOrEmpty(psFilterStr) || psFilterStr.Trim().Length == 0) {
                return functionReturnValue;
            }
            string lsSql = " SELECT tblActivityInstance.ActivityInstanceID FROM tblActivityInstance WHERE " + psFilterStr;
            moConn.StartSession();
            try {
            IListIterator listIterator = moConn.Execute(lsSql);
            if (listIterator.Count() == 0) {
                listIterator = null;
                moConn.EndSession(true);
                functionReturnValue = true;
                return functionReturnValue;
            }
            // DateTime.Today carries no time of day, so FinishedOn gets midnight of the current
            // date, computed once for all rows.
            string CurrDate = modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Today);
            listIterator.Reset();
            while (listIterator.GetNext()) {
                vCompletedOn = " ,FinishedOn = " + CurrDate;
                // The ID is read as a string and pasted into both UPDATE statements; the activity
                // instance row itself gets no FinishedOn value.
                ActivityInstanceID = (string)listIterator.CurrentItem().GetValue("ActivityInstanceID");
                lsSql = " UPDATE tblWorkitems SET " + " [State] = " + 134217732.ToString() + vCompletedOn + " WHERE FKActivityInstanceID = " + ActivityInstanceID;
                moConn.ExecuteNonQuery(lsSql);
                lsSql = " UPDATE tblActivityInstance SET " + " [State] = " + 134217732.ToString() + " WHERE ActivityInstanceID = " + ActivityInstanceID;
                moConn.ExecuteNonQuery(lsSql);
            }
            } catch {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return true;
        }

        /// <summary>
        /// Completes a single process instance, setting State to WSCOMPLETED and FinishedOn to now,
        /// but only if none of its activity instances still has the active flag. Returns false when
        /// that update changes no row, whether because activities remain active or because the
        /// instance does not exist. With pbvClearLog, it then passes the instance's TreeID siblings
        /// to ClearLog.
        /// </summary>
        public bool EndProcess(int pivProcInstanceID, bool pbvClearLog = true) {
            string vProcInstanceIDs = string.Empty;
            string lsSql = " UPDATE tblProcessInstance SET tblProcessInstance.State = " + ((int)EnumWorkItemState.WSCOMPLETED).ToString() + " ,tblProcessInstance.FinishedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now) + " WHERE tblProcessInstance.ProcInstanceID = " + pivProcInstanceID.ToString() + " AND NOT EXISTS ( SELECT 1 FROM tblActivityInstance " + " WHERE FKProcInstanceID = " + pivProcInstanceID.ToString() + " AND (tblActivityInstance.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1)";
            moConn.StartSession();
            try {
            if (moConn.ExecuteNonQuery(lsSql) <= 0) {
                moConn.EndSession(true);
                return false;
            }
            if (pbvClearLog) {
                vProcInstanceIDs = "";
                GetAllProcInstanceSiblings(ref vProcInstanceIDs, pivProcInstanceID);
                // ClearLog starts and ends its own session while this one is still open. Its
                // return value is not checked, so this method returns true once the completion
                // update has succeeded.
                ClearLog(vProcInstanceIDs);
            }
            } catch {
                moConn.EndSession(false);
                throw;
            }
            bool functionReturnValue = true;
            moConn.EndSession(true);
            return functionReturnValue;
        }

        /// <summary>
        /// Skips the activity instances still pending in the split instance, or instances,
        /// referenced by tblProcPathInstance rows with the given PathID. An instance counts as
        /// pending when its 134217728 flag is clear. Each one is set to State 134217732, as
        /// SkipActivity does, along with its work items. Since 134217732 \ 134217728 = 1, a
        /// repeated call no longer finds these rows. Returns true both when nothing is pending and
        /// after updating.
        /// </summary>
        public bool SkipPendingTaskOnSplit(int plSplitPathID) {
            string vCompletedOn = string.Empty;
            string ActivityInstanceID = string.Empty;
            string lsSql = " SELECT tblActivityInstance.ActivityInstanceID FROM " + "tblActivityInstance WHERE " + " tblActivityInstance.FKsplitInstanceID IN " + " (  SELECT tblProcPathInstance.FKSplitInstanceID " + " FROM tblProcPathInstance WHERE " + "tblProcPathInstance.PathID = " + plSplitPathID.ToString() + ") AND (tblActivityInstance.State \\ 134217728) mod 2 = 0";
            moConn.StartSession();
            try {
            IListIterator listIterator = moConn.Execute(lsSql);
            if (listIterator.Count() == 0) {
                listIterator = null;
                moConn.EndSession(true);
                return true;
            }
            string CurrDate = modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Today);
            listIterator.Reset();
            while (listIterator.GetNext()) {
                vCompletedOn = " ,FinishedOn = " + CurrDate;
                ActivityInstanceID = (string)listIterator.CurrentItem().GetValue("ActivityInstanceID");
                lsSql = " UPDATE tblWorkitems SET " + " [State] = " + 134217732.ToString() + vCompletedOn + " WHERE FKActivityInstanceID = " + ActivityInstanceID;
                moConn.ExecuteNonQuery(lsSql);
                lsSql = " UPDATE tblActivityInstance SET " + " [State] = " + 134217732.ToString() + " WHERE ActivityInstanceID = " + ActivityInstanceID;
                moConn.ExecuteNonQuery(lsSql);
            }
            } catch {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return true;
        }

        /// <summary>
        /// Sets State to WSTERMINATED and FinishedOn to now for every work item, activity instance
        /// and process instance in the tree that is active or suspended. It can optionally delete
        /// the tree afterwards through ClearLog. Sibling IDs are gathered before the session
        /// starts. Returns true only if the process-instance update changed at least one row.
        /// </summary>
        public bool TerminateProcess(int pivProcInstanceID, bool pbvClearLog = true) {
            string vProcInstanceIDs = "";
            GetAllProcInstanceSiblings(ref vProcInstanceIDs, pivProcInstanceID);
            // DateTime.Now is read separately for each of the three statements, so the FinishedOn
            // values of one call can differ slightly between tables.
            string lsSql = " UPDATE tblWorkitems SET tblWorkitems.State = " + ((int)EnumWorkItemState.WSTERMINATED).ToString() + " ,tblWorkitems.FinishedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now) + " WHERE FKProcInstanceID IN (" + vProcInstanceIDs + ")" + " AND ((tblWorkitems.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1 OR (tblWorkitems.State \\ " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") mod 2 = 1)";
            bool functionReturnValue;
            moConn.StartSession();
            try {
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " UPDATE tblActivityInstance SET tblActivityInstance.State = " + ((int)EnumWorkItemState.WSTERMINATED).ToString() + " ,tblActivityInstance.FinishedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now) + "  WHERE FKProcInstanceID IN (" + vProcInstanceIDs + ") " + "AND ((tblActivityInstance.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1 OR (tblActivityInstance.State \\ " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") mod 2 = 1)";
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " UPDATE tblProcessInstance SET tblProcessInstance.State = " + ((int)EnumWorkItemState.WSTERMINATED).ToString() + " ,tblProcessInstance.FinishedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now) + " WHERE "  + "tblProcessInstance.ProcInstanceID IN (" + vProcInstanceIDs + ") " + "AND ((tblProcessInstance.State \\ " + ((int)EnumWorkItemState.WSACTIVE).ToString() + ") mod 2 = 1 OR (tblProcessInstance.State \\ " + ((int)EnumWorkItemState.WSSUSPEND).ToString() + ") mod 2 = 1)";
            int vReturnValue = moConn.ExecuteNonQuery(lsSql);
            if (pbvClearLog) {
                // ClearLog returns false and deletes nothing unless every listed instance has the
                // WSREMOVEFROMPROCESSMONITORING flag. That result is not checked, so the return
                // value reports only the termination.
                ClearLog(vProcInstanceIDs);
            }
            functionReturnValue = vReturnValue > 0;
            } catch {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return functionReturnValue;
        }

        /// <summary>
        /// Deletes all rows belonging to the given process instances, a comma-separated ID list.
        /// With an empty or blank list, it instead takes every instance flagged
        /// WSREMOVEFROMPROCESSMONITORING, returning true if there are none. With an explicit list,
        /// it returns false and deletes nothing if the text holds any character other than digits,
        /// commas or whitespace, or if any listed instance lacks that flag. "12, 15" passes the
        /// character check; "12a" fails it.
        /// </summary>
        public bool ClearLog(string psvProcInstanceID) {
            string lsSql = string.Empty;
            IListIterator listIterator = null;
            moConn.StartSession();
            try {
            if (string.IsNullOrEmpty(psvProcInstanceID) || psvProcInstanceID.Trim().Length == 0) {
                lsSql = " SELECT ProcInstanceID FROM tblProcessInstance WHERE " + "(tblProcessInstance.State \\ " + ((int)EnumWorkItemState.WSREMOVEFROMPROCESSMONITORING).ToString() + ") mod 2 = 1";
                listIterator = moConn.Execute(lsSql);
                if (listIterator.Count() > 0) {
                    psvProcInstanceID = "";
                    listIterator.Reset();
                    while (listIterator.GetNext()) {
                        // Builds ",3,8" for instances 3 and 8, then drops the leading comma to get
                        // "3,8".
                        psvProcInstanceID = psvProcInstanceID + "," + (string)listIterator.CurrentItem().GetValue("ProcInstanceID");
                    }
                    psvProcInstanceID = psvProcInstanceID.Substring(1);
                } else {
                    moConn.EndSession(true);
                    return true;
                }
            } else {
                foreach (char ch in psvProcInstanceID) {
                    if ((ch < '0' || ch > '9') && ch != ',' && !char.IsWhiteSpace(ch)) {
                        moConn.EndSession(true);
                        return false;
                    }
                }
                lsSql = " SELECT ProcInstanceID FROM tblProcessInstance WHERE "+ "ProcInstanceID IN (" + psvProcInstanceID + ") AND (tblProcessInstance.State \\ " + ((int)EnumWorkItemState.WSREMOVEFROMPROCESSMONITORING).ToString() + ") mod 2 = 0";
                // The query returns -1 only when every listed instance has the flag set; any other
                // value is an unflagged instance, which blocks the delete.
                if (int.Parse(moConn.ExecuteScalar(lsSql, (-1).ToString())) != -1) {
                    moConn.EndSession(true);
                    return false;
                }
            }
            // Child rows go first. The property-data and activity-data deletes find their rows
            // through a subquery on tblActivityInstance, so they must run before
            // tblActivityInstance is cleared, and the process instance rows are removed last.
            lsSql = " DELETE FROM tblWorkitems WHERE FKProcInstanceID IN (" + psvProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " DELETE FROM tblAIPropertyData WHERE FKActivityInstanceID IN " + "(SELECT tblActivityInstance.ActivityInstanceID FROM tblActivityInstance " + "WHERE FKProcInstanceID IN (" + psvProcInstanceID + "))";
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " DELETE FROM tblActivityInstanceData WHERE FKActivityInstanceID IN " + "(SELECT tblActivityInstance.ActivityInstanceID FROM tblActivityInstance " + "WHERE FKProcInstanceID IN (" + psvProcInstanceID + "))";
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " DELETE FROM tblActivityInstance WHERE FKProcInstanceID IN (" + psvProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " DELETE FROM tblProcPathInstance WHERE FKProcInstanceID IN (" + psvProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " DELETE FROM tblProcSplitInstance WHERE FKProcInstanceID IN (" + psvProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " DELETE FROM tblPIReleventData WHERE FKProcInstanceID IN (" + psvProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " DELETE FROM tblProcInstanceData WHERE FKProcInstanceID IN (" + psvProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " DELETE FROM tblProcThreadInstance WHERE FKProcInstanceID IN (" + psvProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSql);
            lsSql = " DELETE FROM tblProcessInstance WHERE ProcInstanceID IN (" + psvProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSql);
            } catch {
                moConn.EndSession(false);
                throw;
            }
            bool functionReturnValue = true;
            moConn.EndSession(true);
            return functionReturnValue;
        }
    }
}
