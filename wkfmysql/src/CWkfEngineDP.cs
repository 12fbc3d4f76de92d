/*
 * Reads and changes workflow-engine rows in a MySQL database through the IConnection that Init
 * stores. It covers start gateways, outgoing transitions, copies of instance parameters into
 * tblPIReleventData, and state changes on process instances, activity instances and work items.
 * Every statement is built as SQL text and run through moConn's Execute, ExecuteScalar or
 * ExecuteNonQuery. The writing methods wrap their work in StartSession and EndSession: they end
 * with true when they finish, and with false before rethrowing any exception. Pause, resume and
 * terminate act on the whole process tree that GetAllProcInstanceSiblings collects through TreeID.
 * EndProcess and TerminateProcess can pass that tree to ClearLog, which deletes the instance rows
 * from the child tables up to tblProcessInstance.
 */
using System;
using System.Globalization;
using System.Linq;
using WkfHelper;

namespace wkfmysql
{
    /// <summary>
    /// Implements both IWkfEngineDP and IDataSource over one shared connection; no method opens a
    /// connection of its own, so each one depends on Init having run first.
    /// </summary>
    public class CWkfEngineDP : IWkfEngineDP, IDataSource
    {
        /// <summary>
        /// Set only by Init. Every public method calls into it without a null check, so a call made
        /// before Init throws a NullReferenceException.
        /// </summary>
        private IConnection moConn;
        private const int ENTITYTYPE_PROCESS = 0;
        private const int ENTITYTYPE_ACTIVITY = 1;
        /// <summary>
        /// Passed to modGeneral.GetNextID as the key that selects which id sequence supplies new
        /// PIReleventDataID values.
        /// </summary>
        private const int REFTABLE_PIRELEVANTDATA = -21;
        /// <summary>
        /// Raw state value written as-is to work items and activity instances that are skipped; it
        /// replaces the whole State column instead of setting a bit.
        /// </summary>
        private const int STATE_SKIPPED = 134217732;
        /// <summary>
        /// Only stores the reference; the caller keeps ownership of the connection and its
        /// lifetime.
        /// </summary>
        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }

        /// <summary>
        /// Checks that a comma-separated id string holds only integers and rebuilds it in invariant
        /// form, so that only digits, signs and commas reach an IN (...) clause. For example, " 3,
        /// +17,007" becomes "3,17,7". Any part that fails to parse makes the method return false
        /// with an empty output, including an empty part as in "3,,4".
        /// </summary>
        private static bool TryGetIDList(string psIDs, out string psIDList)
        {
            psIDList = string.Empty;
            // An empty input still splits into one empty part, and that part fails TryParse, so ""
            // returns false.
            string[] laParts = psIDs.Split(',');
            long[] laIDs = new long[laParts.Length];
            for (int i = 0; i < laParts.Length; i++)
            {
                // NumberStyles.Integer accepts surrounding white space and a leading sign, but
                // rejects decimals, thousands separators and hex.
                if (!long.TryParse(laParts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out laIDs[i]))
                {
                    return false;
                }
            }
            // Re-formats the parsed longs instead of reusing the input text, so leading zeros,
            // plus signs and spaces are dropped from the list.
            psIDList = string.Join(",", laIDs.Select(id => id.ToString(CultureInfo.InvariantCulture)));
            return true;
        }

        /// <summary>
        /// Returns, through the ref argument, a comma list of every process instance whose TreeID
        /// matches the given instance, the given one included. Callers pass an empty string because
        /// the code prepends a comma before each id and then cuts off only the first character. For
        /// example, ids 5, 7 and 9 build ",5,7,9", which becomes "5,7,9".
        /// </summary>
        private void GetAllProcInstanceSiblings(ref string psProcInstanceIDs, int piParentProcInstanceID)
        {
            string lsSQLStatement  = string.Empty;
            string lsProcInstanceIDs = string.Empty;

        //Get all the processes

            lsSQLStatement = " SELECT  tblProcessInstance.ProcInstanceID " +
                                " FROM tblProcessInstance " +
                                " WHERE tblProcessInstance.TreeID IN ( SELECT tblProcessInstance.TreeID " +
                                                                                    " FROM tblProcessInstance " +
                                                                                    " WHERE " +
                                                                                    " tblProcessInstance.ProcInstanceID = " +
                                                                                    piParentProcInstanceID.ToString() + ")";


            // The inner SELECT finds the parent's TreeID; the outer one lists every instance in
            // that tree.
            IListIterator loListIterator = moConn.Execute(lsSQLStatement);

            // When no row matches, for example because the id does not exist, the list falls back
            // to the given id alone, so the IN (...) clauses built by the callers are never empty.
            if (loListIterator.Count() == 0)
            {
                loListIterator = null;
                psProcInstanceIDs = piParentProcInstanceID.ToString();
                return;
            }

            loListIterator.Reset();
            while (loListIterator.GetNext())
            {
                psProcInstanceIDs = psProcInstanceIDs + "," +
                                                        loListIterator.CurrentItem().GetValue("ProcInstanceID").ToString();
            }
            // Drops the leading comma added before the first id.
            psProcInstanceIDs =  psProcInstanceIDs.Substring(1);
        }

        /// <summary>
        /// Looks up the gateway of type GTSTART in a process definition and wraps its SwitchID in a
        /// CNode of type NODETYPE_GATEWAY. It returns null when the query yields the -1 passed as
        /// the fallback argument.
        /// </summary>
        public INode GetStartNodeID(int pivProcDefID)
        {
            INode lvNode  = null;
            string lsSQLStatement  = string.Empty;
            int liSwitchID = 0;

            lvNode  = null;
            lsSQLStatement = " SELECT SwitchID " +
                                        " FROM  tblSwitches " +
                                        " WHERE SwitchType = " +
                                        ((int)WkfHelper.EnumGatewayType.GTSTART).ToString() +
                                        " AND FKProcDefinitionID = " +
                                        pivProcDefID.ToString();

            // The scalar comes back as text with "-1" supplied as the fallback, and
            // Convert.ToInt32 turns it into the int that is tested below.
            liSwitchID =
                Convert.ToInt32(moConn.ExecuteScalar(lsSQLStatement, (-1).ToString()));
            if (liSwitchID != -1)
            {
                CNode loNode = new CNode();
                loNode.NodeID = liSwitchID;
                loNode.NodeType = WkfHelper.EnumNodeType.NODETYPE_GATEWAY;
                lvNode = loNode;
            }
            return lvNode;
        }

        /// <summary>
        /// Returns every tblTransitions row that leaves the given node. A node is identified by
        /// both its id and its type within the process definition, because node ids of different
        /// types are matched together with FromNodeType. The caller iterates the result.
        /// </summary>
        public IListIterator GetTransitions(int piProcdefID, int piNodeType, int piNodeDefID)
        {
            string lsSQLStatement = " SELECT tblTransitions.* " +
                                            " FROM tblTransitions " +
                                            " WHERE  " +
                                            " FKFromNodeID = " +
                                            piNodeDefID.ToString() +
                                            " AND FromNodeType = " +
                                            piNodeType.ToString() +
                                            " AND  FKProcDefinitionID = " +
                                            piProcdefID.ToString();
            return moConn.Execute(lsSQLStatement);
        }

        /// <summary>
        /// Copies parameter rows of a process or activity instance into tblPIReleventData. Each
        /// copy gets a new id, and the rows are stamped with the case id, entity, task index and
        /// resource values. The method always returns true; a failure rolls the session back and
        /// rethrows. Which source query runs depends on piObjectTypeCode and piIndex, as the three
        /// branches below show.
        /// </summary>
        public bool InsertCaseRelatedData(int piCaseID, int piObjectID, int piObjectTypeCode,
                                        int piIndex, string psResourceID, string psResourceType, string psResourceName)
        {
            string lsSQLStatement = string.Empty;
            IListItem loListItem = null;
            string lsPIReleventDataID = string.Empty;
            bool lbGAApplicable = false;

            // Process branch: reads tblProcInstanceData for the process instance. EID, EType,
            // IIndex, CaseID and the resource fields are selected as constant columns, so every
            // row carries the caller's values.
            if (piObjectTypeCode == ENTITYTYPE_PROCESS)
            {
                lsSQLStatement = " SELECT tblProcInstanceData.ParameterName, " +
                                        " tblProcInstanceData.TextValue, tblProcInstanceData.DataType, " +
                                        " tblProcInstanceData.Attributes, tblProcInstanceData.Min, " +
                                        " tblProcInstanceData.Max, tblProcInstanceData.ParameterType, " +
                                        " tblProcInstanceData.NumericValue, " +
                                        piObjectID.ToString() +
                                        " AS EID, " +
                                        piObjectTypeCode.ToString() +
                                        " AS EType, " +
                                        piIndex.ToString() +
                                        " AS IIndex," +
                                        piCaseID.ToString() +
                                        " AS CaseID,'" +
                                        modGeneral.GetQuotedString(psResourceID, true) +
                                        "' AS ResourceID,'" +
                                        modGeneral.GetQuotedString(psResourceType,  true) +
                                        "' AS ResourceType,'" +
                                        modGeneral.GetQuotedString(psResourceName, true) +
                                        "' AS ResourceName" +
                                        ",LookupTypeCode,ListAttribute,Relevance " +
                                        " FROM tblProcInstanceData " +
                                        " WHERE FKProcInstanceID = " + piObjectID.ToString();
            }
            else if (piIndex >= 0)
            {
                // Activity branch with a task index: reads only that task's rows and uses the
                // caller's resource values, like the process branch.
                lsSQLStatement = " SELECT tblActivityInstanceData.ParameterName, " +
                                        " tblActivityInstanceData.TextValue, tblActivityInstanceData.DataType, " +
                                        " tblActivityInstanceData.Attributes, tblActivityInstanceData.Min, " +
                                        " tblActivityInstanceData.Max, tblActivityInstanceData.ParameterType, " +
                                        " tblActivityInstanceData.NumericValue, " +
                                        piObjectID.ToString() +
                                        " AS EID, " +
                                        piObjectTypeCode.ToString() +
                                        " AS EType, " +
                                        piIndex.ToString() +
                                        " AS IIndex," +
                                        piCaseID.ToString() +
                                        " AS CaseID," +
                                        "'" +
                                        modGeneral.GetQuotedString(psResourceID, true) +
                                        "' AS ResourceID,'" +
                                        modGeneral.GetQuotedString(psResourceType, true) +
                                        "' AS ResourceType,'" +
                                        modGeneral.GetQuotedString(psResourceName, true) +
                                        "' AS ResourceName" +
                                        ",LookupTypeCode,ListAttribute,Relevance " +
                                        " FROM tblActivityInstanceData " +
                                        "  WHERE FKActivityInstanceID = " + piObjectID.ToString() +
                                        " AND TasKIndex = " + piIndex.ToString();
                // Marks that, after the insert, older copies from other instances of the same
                // activity in the same process instance are to be removed.
                lbGAApplicable = true;
            }
            else
            {
                // Activity branch with a negative index: reads all tasks of the activity instance.
                // It joins tblWorkitems on activity instance and task index, so that each row
                // takes its own TaskIndex and resource values from the matching work item instead
                // of from the arguments.
                lsSQLStatement = " SELECT tblActivityInstanceData.ParameterName, " +
                                        " tblActivityInstanceData.TextValue, tblActivityInstanceData.DataType, " +
                                        " tblActivityInstanceData.Attributes, tblActivityInstanceData.Min, " +
                                        " tblActivityInstanceData.Max, tblActivityInstanceData.ParameterType, " +
                                        " tblActivityInstanceData.NumericValue," +
                                        "tblActivityInstanceData.FKActivityInstanceID AS EID, " +
                                        piObjectTypeCode.ToString() +
                                        " AS EType," +
                                        "tblActivityInstanceData.TaskIndex AS IIndex," +
                                        piCaseID.ToString() +
                                        " AS CaseID,tblWorkitems.ResourceID,tblWorkitems.ResourceType,tblWorkitems.ResourceName " +
                                        ",LookupTypeCode,ListAttribute,Relevance " +
                                        " FROM tblActivityInstanceData,tblWorkitems " +
                                        " WHERE tblActivityInstanceData.FKActivityInstanceID = " +
                                        " tblWorkitems.FKActivityInstanceID " +
                                        " AND tblActivityInstanceData.TaskIndex = " +
                                        " tblWorkitems.TaskIndex " +
                                        " AND tblActivityInstanceData.FKActivityInstanceID = " +
                                        piObjectID.ToString();
            }

            // The session is started only after the SELECT text is built, so every insert and the
            // later delete commit or roll back together.
            moConn.StartSession();
            try
            {
            IListIterator loListIterator = moConn.Execute(lsSQLStatement);
            loListIterator.Reset();
            while (loListIterator.GetNext())
            {
                loListItem = loListIterator.CurrentItem();


                // One new id is requested for each copied row, inside the same session as the
                // insert that uses it.
                lsPIReleventDataID = modGeneral.GetNextID(moConn, REFTABLE_PIRELEVANTDATA);

                lsSQLStatement = " INSERT INTO tblPIReleventData " +
                                         "(PIReleventDataID, ParameterName, " +
                                         "TextValue, DataType, Attributes, ";

                // The column order here must match the value order appended below: EID goes to
                // EntityID, EType to EntityType, IIndex to Taskindex and CaseID to
                // FKProcInstanceID.
                lsSQLStatement += "`Min`, " +
                                         "`Max`, " +
                                         " ParameterType, NumericValue, EntityID, EntityType, " +
                                         " Taskindex,FKProcInstanceID,ResourceID,ResourceType,ResourceName" +
                                         ",LookupTypeCode,ListAttribute,Relevance )" +
                                         " VALUES (";
                lsSQLStatement = lsSQLStatement + lsPIReleventDataID + ",";
                lsSQLStatement += "'" + modGeneral.GetQuotedString((string)loListItem.GetValue("ParameterName"), true) + "',";
                // A null TextValue is stored as an empty quoted string rather than SQL NULL.
                // Unlike the other text fields, it is passed to GetQuotedString with false.
                lsSQLStatement += "'" + modGeneral.GetQuotedString(((string)loListItem.GetValue("TextValue")) ?? "", false) + "',";
                lsSQLStatement += loListItem.GetValue("DataType").ToString() + ",";
                lsSQLStatement += loListItem.GetValue("Attributes").ToString() + ",";
                lsSQLStatement += loListItem.GetValue("Min").ToString() + ",";
                lsSQLStatement += loListItem.GetValue("Max").ToString() + ",";
                lsSQLStatement += loListItem.GetValue("ParameterType").ToString() + ",";
                // A null NumericValue becomes SQL NULL; without this check the following ToString
                // call would throw.
                if (loListItem.GetValue("NumericValue") == null)
                {
                    lsSQLStatement += "NULL,";
                }
                else
                {
                    // Swaps a decimal comma for a point, so that a value formatted under a comma
                    // culture, such as "3,5", reaches SQL as 3.5.
                    lsSQLStatement += loListItem.GetValue("NumericValue").ToString().Replace(",", ".") + ",";
                }

                // These four aliased columns exist in all three source queries, which lets one
                // INSERT shape serve every branch.
                lsSQLStatement += loListItem.GetValue("EID").ToString() + ",";
                lsSQLStatement += loListItem.GetValue("EType").ToString() + ",";
                lsSQLStatement += loListItem.GetValue("IIndex").ToString() + ",";
                lsSQLStatement += loListItem.GetValue("CaseID").ToString() + ",";
                lsSQLStatement += "'" + modGeneral.GetQuotedString((string)loListItem.GetValue("ResourceID"), true) + "',";
                lsSQLStatement += "'" + modGeneral.GetQuotedString((string)loListItem.GetValue("ResourceType"), true) + "',";
                lsSQLStatement += "'" + modGeneral.GetQuotedString((string)loListItem.GetValue("ResourceName"), true) + "',";
                // LookupTypeCode, ListAttribute and Relevance default to empty strings when the
                // source column is null.
                lsSQLStatement += "'" + modGeneral.GetQuotedString(((string)loListItem.GetValue("LookupTypeCode")) ?? "", true) + "',";
                lsSQLStatement += "'" + modGeneral.GetQuotedString(((string)loListItem.GetValue("ListAttribute")) ?? "", true) + "',";
                lsSQLStatement += "'" + modGeneral.GetQuotedString(((string)loListItem.GetValue("Relevance")) ?? "", true) + "'";

                lsSQLStatement += ")";
                moConn.ExecuteNonQuery(lsSQLStatement);

                loListItem = null;

            }
            loListIterator = null;


            if (lbGAApplicable)
            {
                // Deletes the tblPIReleventData rows of this entity type that belong to other
                // activity instances sharing both the FKActivityID and the FKProcInstanceID of
                // piObjectID. Only the copies just inserted for piObjectID remain. The two IN
                // subqueries find that activity and process through piObjectID's own
                // tblPIReleventData rows, so when the loop inserted nothing, nothing is deleted.
                // The ids to remove are first gathered in the derived table vObseleteData, then
                // joined back in the DELETE ... USING form.
                lsSQLStatement = " DELETE " +
                                        " FROM tblPIReleventData USING tblPIReleventData INNER JOIN " +
                                        " ( " +
                                        " SELECT " +
                                        " PIReleventDataID " +
                                        " FROM " +
                                        " tblPIReleventData INNER JOIN tblActivityInstance ON " +
                                        " tblPIReleventData.EntityID = " +
                                        " tblActivityInstance.ActivityInstanceID " +
                                        " WHERE " +
                                        " tblPIReleventData.EntityType = " +
                                        piObjectTypeCode.ToString() +
                                        " AND " +
                                        " tblActivityInstance.FKActivityID IN ( " +
                                        "                               SELECT " +
                                        "                               tblActivityInstance.FKActivityID " +
                                        "                               FROM tblPIReleventData INNER JOIN tblActivityInstance ON " +
                                        "                               tblPIReleventData.EntityID = " +
                                        "                               tblActivityInstance.ActivityInstanceID " +
                                        "                               WHERE " +
                                        "                               tblPIReleventData.EntityType = " +
                                        piObjectTypeCode.ToString() +
                                        "                              AND " +
                                        "                              tblActivityInstance.ActivityInstanceID = " +
                                        piObjectID.ToString() +
                                        ") " +
                                        " AND " +
                                        " tblActivityInstance.FKProcInstanceID IN ( " +
                                        "                             SELECT " +
                                        "                             tblActivityInstance.FKProcInstanceID " +
                                        "                             FROM tblPIReleventData INNER JOIN tblActivityInstance ON " +
                                        "                             tblPIReleventData.EntityID = " +
                                        "                             tblActivityInstance.ActivityInstanceID " +
                                        "                             WHERE " +
                                        "                             tblPIReleventData.EntityType = " +
                                        piObjectTypeCode.ToString() +
                                        "                            AND " +
                                        "                            tblActivityInstance.ActivityInstanceID = " +
                                        piObjectID.ToString() +
                                        ") " +
                                        " AND " +
                                        " tblActivityInstance.ActivityInstanceID <> " +
                                        piObjectID.ToString() +
                                        ") " +
                                        " AS vObseleteData " +
                                        " ON " +
                                        " vObseleteData.PIReleventDataID = " +
                                        " tblPIReleventData.PIReleventDataID";


                moConn.ExecuteNonQuery(lsSQLStatement);
            }
            }
            catch
            {
                // Any failure in the reads, id generation, inserts or delete ends the session with
                // false before rethrowing, so partially copied rows are not kept.
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return true;
        }

        /// <summary>
        /// Suspends a process instance and every instance in its tree. It sets the WSSUSPEND bit on
        /// work items, then activity instances, then process instances that are active and not
        /// already suspended. It returns true only if at least one process instance row changed, so
        /// pausing an already paused tree returns false.
        /// </summary>
        public bool PauseProcess(int piProcInstanceID)
        {
            int liRecordAffected = 0;
            string lsProcInstanceIDs = string.Empty;

        //Start the transaction


            moConn.StartSession();
            try
            {

            string lsSQLStatement = string.Empty;

            // The sibling lookup runs inside the session, so its read belongs to the same unit as
            // the updates.
            GetAllProcInstanceSiblings(ref lsProcInstanceIDs, piProcInstanceID);

            // Because the WHERE excludes rows that already carry WSSUSPEND, the bitwise OR sets
            // exactly one new bit, and other state bits are kept.
            lsSQLStatement =
                " UPDATE tblWorkitems SET tblWorkitems.State = tblWorkitems.State | " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                " WHERE FKProcInstanceID IN (" + lsProcInstanceIDs + ") AND " +
                "(tblWorkitems.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                " AND (tblWorkitems.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                ") = 0";
            moConn.ExecuteNonQuery(lsSQLStatement);


            lsSQLStatement =
                " UPDATE tblActivityInstance SET tblActivityInstance.State = " +
                "tblActivityInstance.State | " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                " " +
                " WHERE FKProcInstanceID IN (" + lsProcInstanceIDs + ") AND (tblActivityInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                " AND (tblActivityInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                ") = 0";
            moConn.ExecuteNonQuery(lsSQLStatement);


            lsSQLStatement =
                " UPDATE tblProcessInstance SET tblProcessInstance.State = tblProcessInstance.State | " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                " WHERE tblProcessInstance.ProcInstanceID IN (" + lsProcInstanceIDs + ") AND " +
                "(tblProcessInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                " AND (tblProcessInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                ") = 0";
            // Only this count decides the return value; the counts from work items and activity
            // instances are not kept.
            liRecordAffected = moConn.ExecuteNonQuery(lsSQLStatement);



            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return (liRecordAffected > 0);
        }

        /// <summary>
        /// Reverses PauseProcess across the process tree by subtracting WSSUSPEND from rows that
        /// are active and suspended. For each of the three tables it first resumes rows without
        /// WSSEEKHELP. Only when that update changes no row does it run a second update, which
        /// clears both WSSUSPEND and WSSEEKHELP on rows that carry both. The return value reflects
        /// only the tblProcessInstance update or its fallback.
        /// </summary>
        public bool ResumeProcess(int piProcInstanceID)
        {
            int liRecordAffected = 0;
            string lsProcInstanceIDs = string.Empty;

        //Start the transaction


            moConn.StartSession();
            try
            {


            string lsSQLStatement = string.Empty;

            GetAllProcInstanceSiblings(ref lsProcInstanceIDs, piProcInstanceID);

            // Subtraction works as a bit clear here only because the WHERE requires the WSSUSPEND
            // bit to be set; without that check, a row lacking the bit would have its state
            // decreased into unrelated bits.
            lsSQLStatement =
                " UPDATE tblWorkitems SET tblWorkitems.State = tblWorkitems.State - " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                " WHERE FKProcInstanceID IN (" + lsProcInstanceIDs + ") AND " +
                "(tblWorkitems.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                " AND (tblWorkitems.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                " AND (tblWorkitems.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSEEKHELP).ToString() +
                ") = 0";
            liRecordAffected = moConn.ExecuteNonQuery(lsSQLStatement);
            // The fallback runs only when no row was changed above. So if the tree holds rows both
            // with and without WSSEEKHELP, only the rows without it are resumed in this call.
            if (liRecordAffected == 0)
            {
                // The two flags are ORed as enum values and subtracted at once. A row with
                // ACTIVE|SUSPEND|SEEKHELP is left with ACTIVE plus any other bits it had, because
                // the WHERE ensures both subtracted bits are set.
                lsSQLStatement =
                " UPDATE tblWorkitems SET tblWorkitems.State = tblWorkitems.State - " +
                ((int)(WkfHelper.EnumWorkItemState.WSSUSPEND | WkfHelper.EnumWorkItemState.WSSEEKHELP)).ToString() +
                " WHERE FKProcInstanceID IN (" + lsProcInstanceIDs + ") AND " +
                "(tblWorkitems.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                " AND (tblWorkitems.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                " AND (tblWorkitems.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSEEKHELP).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSSEEKHELP).ToString();
                liRecordAffected = moConn.ExecuteNonQuery(lsSQLStatement);

            }
            // Same first pass as for work items, applied to activity instances in the tree.
            lsSQLStatement =
                " UPDATE tblActivityInstance SET tblActivityInstance.State = tblActivityInstance.State - " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                " " +
                " WHERE FKProcInstanceID IN (" + lsProcInstanceIDs + ") AND (tblActivityInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                " AND (tblActivityInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                " AND (tblActivityInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSEEKHELP).ToString() +
                ") = 0";
            liRecordAffected = moConn.ExecuteNonQuery(lsSQLStatement);
            if (liRecordAffected == 0)
            {
                // The activity fallback also sets ActivityNote to NULL while clearing WSSUSPEND
                // and WSSEEKHELP; the other two tables have no such step.
                lsSQLStatement =
                " UPDATE tblActivityInstance SET tblActivityInstance.ActivityNote = NULL,tblActivityInstance.State =" +
                " tblActivityInstance.State - " +
                ((int)(WkfHelper.EnumWorkItemState.WSSUSPEND | WkfHelper.EnumWorkItemState.WSSEEKHELP)).ToString() +
                " " +
                " WHERE FKProcInstanceID IN (" + lsProcInstanceIDs + ") AND (tblActivityInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                " AND (tblActivityInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                " AND (tblActivityInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSEEKHELP).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSSEEKHELP).ToString();
                liRecordAffected = moConn.ExecuteNonQuery(lsSQLStatement);
            }

            // Same first pass for the process instances themselves; its count, or its fallback's
            // count, becomes the result.
            lsSQLStatement =
                " UPDATE tblProcessInstance SET tblProcessInstance.State = tblProcessInstance.State - " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                " WHERE tblProcessInstance.ProcInstanceID IN (" + lsProcInstanceIDs + ") AND " +
                "(tblProcessInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                " AND (tblProcessInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                " AND (tblProcessInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSEEKHELP).ToString() +
                ") = 0";
            liRecordAffected = moConn.ExecuteNonQuery(lsSQLStatement);
            if (liRecordAffected == 0)
            {
                lsSQLStatement =
                " UPDATE tblProcessInstance SET tblProcessInstance.State = tblProcessInstance.State - " +
                ((int)(WkfHelper.EnumWorkItemState.WSSUSPEND | WkfHelper.EnumWorkItemState.WSSEEKHELP)).ToString() +
                " WHERE tblProcessInstance.ProcInstanceID IN (" + lsProcInstanceIDs + ") AND " +
                "(tblProcessInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                " AND (tblProcessInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                " AND (tblProcessInstance.State & " +
                ((int)WkfHelper.EnumWorkItemState.WSSEEKHELP).ToString() +
                ") = " +
                ((int)WkfHelper.EnumWorkItemState.WSSEEKHELP).ToString();
                liRecordAffected = moConn.ExecuteNonQuery(lsSQLStatement);

            }
            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return (liRecordAffected > 0);
        }

        /// <summary>
        /// Marks every activity instance matched by psFilterStr as skipped, together with all of
        /// its work items. The filter is appended as the whole WHERE condition of a SELECT on
        /// tblActivityInstance, so it must be a valid SQL condition on that table. It returns false
        /// only for an empty or blank filter; when no row matches, or after the updates, it returns
        /// true.
        /// </summary>
        public bool SkipActivity(string psFilterStr)
        {
            bool lbRetVal = false;
            string psUpdatePart = string.Empty;
            string psActivityInstanceID = string.Empty;

            // The blank-filter check comes before StartSession, so no session is opened in that
            // case.
            if (string.IsNullOrEmpty(psFilterStr) || (psFilterStr.Trim().Length == 0))
            {
                return lbRetVal;
            }

        //Start the transaction


            moConn.StartSession();
            try
            {

            string psSQLStatement = " SELECT tblActivityInstance.ActivityInstanceID " +
                                                        " FROM tblActivityInstance WHERE " +
                                        psFilterStr;

            IListIterator loListIterator = moConn.Execute(psSQLStatement);
            // No matching activity: the session is closed as committed and the method reports
            // success, although nothing changed.
            if (loListIterator.Count() == 0)
            {
                loListIterator = null;
                moConn.EndSession(true);
                lbRetVal = true;
                return lbRetVal;
            }


            // Uses DateTime.Today, so FinishedOn holds the date at midnight rather than the
            // current time. It is computed once, and every skipped work item gets the same value.
            string lsCurrentDateTime = modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Today);


            loListIterator.Reset();
            while (loListIterator.GetNext())
            {
                psUpdatePart = " ,FinishedOn = " + lsCurrentDateTime;

                psActivityInstanceID = Convert.ToString(loListIterator.CurrentItem().GetValue("ActivityInstanceID"));

                // Work items get both STATE_SKIPPED and FinishedOn; the activity instance below
                // gets only the state.
                psSQLStatement = " UPDATE tblWorkitems SET " +
                                        " `State` = " +
                                        STATE_SKIPPED.ToString() +
                                        psUpdatePart +
                                        " WHERE FKActivityInstanceID = " +
                                        psActivityInstanceID;
                moConn.ExecuteNonQuery(psSQLStatement);


                psSQLStatement = " UPDATE tblActivityInstance SET " +
                                        " `State` = " +
                                        STATE_SKIPPED.ToString() +
                                        " WHERE ActivityInstanceID = " +
                                        psActivityInstanceID;

                moConn.ExecuteNonQuery(psSQLStatement);
            }
            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            lbRetVal = true;
            return lbRetVal;

        }

        /// <summary>
        /// Completes one process instance, setting WSCOMPLETED and FinishedOn to the current time,
        /// but only while none of its activity instances still has the WSACTIVE bit. When
        /// pbClearLog is true it then passes the whole process tree to ClearLog. Returns false when
        /// the update changed no row, which covers an unknown id as well as one that still has
        /// active activities.
        /// </summary>
        public bool EndProcess(int piProcInstanceID, bool pbClearLog = true)
        {
            string lsSQLStatement = string.Empty;
            string lsProcInstanceIDs = string.Empty;
            // The NOT EXISTS guard makes the check and the update one statement. A process with
            // even one active activity instance is left unchanged.
            lsSQLStatement = " UPDATE tblProcessInstance SET tblProcessInstance.State = " +
                                        ((int)WkfHelper.EnumWorkItemState.WSCOMPLETED).ToString() +
                                        " ,tblProcessInstance.FinishedOn = " +
                                        modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now) +
                                        " WHERE tblProcessInstance.ProcInstanceID = " +
                                        piProcInstanceID.ToString() +
                                        " AND NOT EXISTS ( SELECT 1 FROM tblActivityInstance " +
                                        " WHERE FKProcInstanceID = " + piProcInstanceID.ToString() +
                                        " AND (tblActivityInstance.State & " +
                                        ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                                        ") = " +
                                        ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                                        ")";


            moConn.StartSession();
            try
            {
            // A zero count is not treated as an error; the session is committed and false is
            // returned.
            if (moConn.ExecuteNonQuery(lsSQLStatement) <= 0)
            {
                moConn.EndSession(true);
                return false;
            }

            if (pbClearLog)
            {
                lsProcInstanceIDs = string.Empty;
                // Only the ended instance was completed above, but the log is cleared for every
                // instance sharing its TreeID.
                GetAllProcInstanceSiblings(ref lsProcInstanceIDs, piProcInstanceID);

                // ClearLog opens and ends a session of its own while this one is open. Its result
                // is not checked, so EndProcess returns true even when ClearLog declines to
                // delete, for example when an instance in the tree lacks the
                // WSREMOVEFROMPROCESSMONITORING bit.
                ClearLog(lsProcInstanceIDs);

            }
            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return true;
        }

        /// <summary>
        /// Skips the activity instances still pending under the split that the given path belongs
        /// to. It finds the split through tblProcPathInstance.PathID and selects the activities of
        /// that split instance whose state lacks the tested bit, then applies the same skip updates
        /// as SkipActivity. It returns true when nothing matched and after the updates.
        /// </summary>
        public bool SkipPendingTaskOnSplit(int piSplitPathID)
        {
            string psUpdatePart = string.Empty;
            string psActivityInstanceID = string.Empty;
            string lsCurrentDateTime = string.Empty;

            // All paths of the split share FKSplitInstanceID, so activities on every path of that
            // split are selected, not only those on piSplitPathID.
            string psSQLStatement = " SELECT tblActivityInstance.ActivityInstanceID FROM tblActivityInstance " +
                                            " WHERE  tblActivityInstance.FKsplitInstanceID IN " +
                                        " (  SELECT tblProcPathInstance.FKSplitInstanceID " +
                                        " FROM tblProcPathInstance " +
                                        " WHERE tblProcPathInstance.PathID = " +
                                        piSplitPathID.ToString() +
                                        ") AND (tblActivityInstance.State & 134217728) = 0";

        //Start the transaction

            moConn.StartSession();
            try
            {
            IListIterator loListIterator = moConn.Execute(psSQLStatement);
            if (loListIterator.Count() == 0)
            {
                loListIterator = null;
                moConn.EndSession(true);
                return true;
            }

            // As in SkipActivity, FinishedOn uses today's date at midnight, computed once for all
            // rows.
            lsCurrentDateTime = modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Today);


            loListIterator.Reset();
            while (loListIterator.GetNext())
            {
                psUpdatePart = " ,FinishedOn = " + lsCurrentDateTime;

                psActivityInstanceID = Convert.ToString(loListIterator.CurrentItem().GetValue("ActivityInstanceID"));

                psSQLStatement = " UPDATE tblWorkitems SET " +
                                        " `State` = " +
                                        STATE_SKIPPED.ToString() +
                                        psUpdatePart +
                                        " WHERE FKActivityInstanceID = " +
                                        psActivityInstanceID;
                moConn.ExecuteNonQuery(psSQLStatement);


                psSQLStatement = " UPDATE tblActivityInstance SET " +
                                        " `State` = " +
                                        STATE_SKIPPED.ToString() +
                                        " WHERE ActivityInstanceID = " +
                                        psActivityInstanceID;

                moConn.ExecuteNonQuery(psSQLStatement);
            }
            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);

            return true;
        }

        /// <summary>
        /// Terminates every process instance in the tree of the given one, together with their
        /// activity instances and work items. Rows that have either the WSACTIVE or the WSSUSPEND
        /// bit get state WSTERMINATED and FinishedOn set to now; it then optionally clears the log.
        /// Returns true when at least one process instance row was terminated.
        /// </summary>
        public bool TerminateProcess(int piProcInstanceID, bool pbClearLog = true)
        {
            string lsSQLStatement = string.Empty;
            string lsProcInstanceIDs = string.Empty;
            int liRecordAffected = 0;


            // Unlike PauseProcess and ResumeProcess, the sibling list is read before the session
            // starts.
            GetAllProcInstanceSiblings(ref lsProcInstanceIDs, piProcInstanceID);

        //Start the transaction

            moConn.StartSession();
            try
            {
            // Assigns WSTERMINATED outright instead of setting a bit, so all other state bits of
            // the matched rows are dropped.
            lsSQLStatement = " UPDATE tblWorkitems SET tblWorkitems.State = " +
                                        ((int)WkfHelper.EnumWorkItemState.WSTERMINATED).ToString() +
                                        " ,tblWorkitems.FinishedOn = " +
                                        modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now) +
                                        " WHERE FKProcInstanceID IN (" + lsProcInstanceIDs + ") AND " +
                                        "((tblWorkitems.State & " +
                                        ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                                        ") = " +
                                        ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                                        " OR (tblWorkitems.State & " +
                                        ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                                        ") = " +
                                        ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                                        ")";
            moConn.ExecuteNonQuery(lsSQLStatement);


            // DateTime.Now is read again for each statement, so the three tables can receive
            // FinishedOn values that differ slightly.
            lsSQLStatement = " UPDATE tblActivityInstance SET tblActivityInstance.State = " +
                            ((int)WkfHelper.EnumWorkItemState.WSTERMINATED).ToString() +
                            " ,tblActivityInstance.FinishedOn = " +
                            modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now) +
                            " " +
                            " WHERE FKProcInstanceID IN (" + lsProcInstanceIDs + ") AND " +
                            "((tblActivityInstance.State & " +
                            ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                            ") = " +
                            ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                            " OR (tblActivityInstance.State & " +
                            ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                            ") = " +
                            ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                            ")";
            moConn.ExecuteNonQuery(lsSQLStatement);


            lsSQLStatement = " UPDATE tblProcessInstance SET tblProcessInstance.State = " +
                                        ((int)WkfHelper.EnumWorkItemState.WSTERMINATED).ToString() +
                                        " ,tblProcessInstance.FinishedOn = " +
                                        modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now) +
                                        " WHERE tblProcessInstance.ProcInstanceID IN (" + lsProcInstanceIDs + ") AND " +
                                        "((tblProcessInstance.State & " +
                                        ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                                        ") = " +
                                        ((int)WkfHelper.EnumWorkItemState.WSACTIVE).ToString() +
                                        " OR (tblProcessInstance.State & " +
                                        ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                                        ") = " +
                                        ((int)WkfHelper.EnumWorkItemState.WSSUSPEND).ToString() +
                                        ")";
            // Only the process-instance count is kept for the return value.
            liRecordAffected = moConn.ExecuteNonQuery(lsSQLStatement);
            if (pbClearLog)
            {
                // ClearLog's own result is ignored; it deletes nothing unless every instance in
                // the list carries WSREMOVEFROMPROCESSMONITORING.
                ClearLog(lsProcInstanceIDs);
            }
            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return (liRecordAffected > 0);
        }

        /// <summary>
        /// Deletes every stored row of the given process instances. With a blank argument, it
        /// instead takes all instances whose state has the WSREMOVEFROMPROCESSMONITORING bit. A
        /// given list is rejected with false when it does not parse as integers, or when any listed
        /// instance that exists lacks that bit. Returns true when nothing matched or after the
        /// deletes.
        /// </summary>
        public bool ClearLog(string psProcInstanceID)
        {
            string lsSQLStatement = string.Empty;
            IListIterator loListIterator = null;


        //Start the transaction
            moConn.StartSession();
            try
            {
            // Blank input selects the candidates from the database; psProcInstanceID is then
            // rebuilt from the result, for example ",4,8" trimmed to "4,8".
            if (string.IsNullOrEmpty(psProcInstanceID) || (psProcInstanceID.Trim().Length == 0))
            {
                lsSQLStatement = " SELECT ProcInstanceID FROM tblProcessInstance WHERE (tblProcessInstance.State & " +
                                            ((int)WkfHelper.EnumWorkItemState.WSREMOVEFROMPROCESSMONITORING).ToString() +
                                            ") = " +
                                            ((int)WkfHelper.EnumWorkItemState.WSREMOVEFROMPROCESSMONITORING).ToString();

                loListIterator = moConn.Execute(lsSQLStatement);
                if (loListIterator.Count() > 0)
                {
                    psProcInstanceID = string.Empty;
                    loListIterator.Reset();
                    while (loListIterator.GetNext())
                    {
                        psProcInstanceID = psProcInstanceID + "," + Convert.ToString(loListIterator.CurrentItem().GetValue("ProcInstanceID"));
                    }
                    psProcInstanceID = psProcInstanceID.Substring(1);
                }
                else
                {
                    // No flagged instance exists, so there is nothing to delete; the session is
                    // committed and success is reported.
                    loListIterator = null;
                    moConn.EndSession(true);
                    return true;
                }
            }
            else
            {
        // If ProcInstanceID is passed then we need to check whether these will be deleted or not

                string lsIDList;
                // Normalises the caller's list; a part such as "4a" ends the method with false
                // before any query uses the text.
                if (!TryGetIDList(psProcInstanceID, out lsIDList))
                {
                    moConn.EndSession(true);
                    return false;
                }
                psProcInstanceID = lsIDList;

                // Searches for a listed instance that is not flagged for removal. Ids with no row
                // at all match nothing here, so they pass the check and the deletes simply find
                // nothing for them.
                lsSQLStatement = " SELECT ProcInstanceID FROM tblProcessInstance " +
                                        " WHERE ProcInstanceID IN (" + psProcInstanceID + ") " +
                                        " AND (tblProcessInstance.State & " +
                                        ((int)WkfHelper.EnumWorkItemState.WSREMOVEFROMPROCESSMONITORING).ToString() +
                                        ") = 0";

                // Any id coming back instead of the -1 fallback means at least one listed instance
                // is still monitored, and the whole list is left untouched.
                if (int.Parse(moConn.ExecuteScalar(lsSQLStatement, (-1).ToString())) != -1)
                {
                    moConn.EndSession(true);
                    return false;
                }
            }

            lsSQLStatement = " DELETE FROM tblWorkitems WHERE FKProcInstanceID IN (" + psProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSQLStatement);

            // This delete and the next one find their rows through tblActivityInstance, so both
            // must run before the tblActivityInstance delete below; run after it, they would match
            // nothing.
            lsSQLStatement = " DELETE FROM tblAIPropertyData WHERE FKActivityInstanceID" +
                                     " IN (SELECT tblActivityInstance.ActivityInstanceID " +
                                     " FROM tblActivityInstance " +
                                     " WHERE FKProcInstanceID IN (" + psProcInstanceID + "))";
            moConn.ExecuteNonQuery(lsSQLStatement);

            lsSQLStatement = " DELETE FROM tblActivityInstanceData WHERE FKActivityInstanceID" +
                                     " IN (SELECT tblActivityInstance.ActivityInstanceID " +
                                     " FROM tblActivityInstance " +
                                     " WHERE FKProcInstanceID IN (" + psProcInstanceID + "))";
            moConn.ExecuteNonQuery(lsSQLStatement);

            // Activity instances are removed only after the rows that are reached through them.
            lsSQLStatement = " DELETE FROM tblActivityInstance WHERE FKProcInstanceID IN (" + psProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSQLStatement);

            lsSQLStatement = " DELETE FROM tblProcPathInstance WHERE FKProcInstanceID IN (" + psProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSQLStatement);

            lsSQLStatement = " DELETE FROM tblProcSplitInstance WHERE FKProcInstanceID IN (" + psProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSQLStatement);

            lsSQLStatement = " DELETE FROM tblPIReleventData WHERE FKProcInstanceID IN (" + psProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSQLStatement);

            lsSQLStatement = " DELETE FROM tblProcInstanceData WHERE FKProcInstanceID IN (" + psProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSQLStatement);

            lsSQLStatement = " DELETE FROM tblProcThreadInstance WHERE FKProcInstanceID IN (" + psProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSQLStatement);

            // The process instance rows go last, after every table that references
            // FKProcInstanceID.
            lsSQLStatement = " DELETE FROM tblProcessInstance WHERE ProcInstanceID IN (" + psProcInstanceID + ")";
            moConn.ExecuteNonQuery(lsSQLStatement);

            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            // Reached only after all deletes succeed; any failure above rolls the whole sequence
            // back and rethrows.
            moConn.EndSession(true);
            return true;
        }

    }

}
