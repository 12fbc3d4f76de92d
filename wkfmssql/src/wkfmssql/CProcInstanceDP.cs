/*
 * Stores and reads tblProcessInstance rows through the IConnection stored by Init, building every
 * statement as SQL text. Add and Update share a sixteen-slot positional array: strings become N'…'
 * literals or NULL, and dates pass through ConvertDateTimeIntoSQLFormat. Add also derives TreeID,
 * a new GUID for a root instance or the parent's TreeID for a child, so a child inherits its
 * parent's value. Load turns an XML query into WHERE and ORDER BY text through ParseFilter, which
 * checks sort fields against the attribute map that GetAttributes builds once and caches.
 * ChangeWIState rewrites the State column and can stamp StartedOn.
 */
using System;
using Renrato.Workflow.Common;
using WkfHelper;

namespace wkfmssql
{
    public class CProcInstanceDP : IProcInstanceDP, IDataSource
    {
        IConnection moConn;
        /// <summary>
        /// Cache for GetAttributes; null until ParseFilter first runs, then reused for the life of
        /// this object.
        /// </summary>
        CAttributes moAttributes;

        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }

        /// <summary>
        /// Returns the new ProcInstanceID, or -1 when the insert affects no rows.
        /// </summary>
        public int Add(params object[] Params)
        {
            int NewID;
            string sTreeID = String.Empty;
            string sGuid = String.Empty;

            NewID = -1;

            // Slot order is fixed: 0 name, 1 definition ID, 2 scheduled start, 3 creator ID, 4
            // scheduled end, 5 state, 6 priority, 7 scheduled timeout, 8 GUID, 9 parent ID, 10
            // creator type, 11 creator name, 12 created, 13 started, 14 finished, 15 note; date
            // slots must hold boxed DateTime values.
            string strProcInstanceName = "N'" + modGeneral.GetQuotedString((string)Params[0]) + "'";
            int intFKProcDefId        = (int)Params[1];
            string strScheduledStartTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[2]);
            string strCreatorID = (string)Params[3];
            if (strCreatorID.Length > 0)
                strCreatorID = "N'" + modGeneral.GetQuotedString(strCreatorID) + "'";
            else
                strCreatorID = "NULL";
            string strScheduledEndTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[4]);
            int intState                = (int)Params[5];
            int intPriority             = (int)Params[6];
            string strScheduledTimeOut = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[7]);
            // The caller's value fills the Guid column; sGuid, built below, fills TreeID instead.
            string strGuid = "N'" + modGeneral.GetQuotedString((string)Params[8]) + "'";
            int intFKParentProcInstanceID = (int)Params[9];
            // A parent ID of zero or less marks a root instance, which receives a new GUID as its
            // TreeID; a child copies its parent's TreeID, so every instance under one root carries
            // the same value.
            if (intFKParentProcInstanceID <= 0)
            {
                sGuid = "N'" + modGeneral.GetGUID() + "'";
            }
            else
            {
                string SqlCmd = "SELECT TreeID FROM tblProcessInstance WHERE ProcInstanceID = " + intFKParentProcInstanceID.ToString();
                sGuid = "N'" + modGeneral.GetQuotedString(moConn.ExecuteScalar(SqlCmd, "")) + "'";
            }
            string strCreatorType = (string)Params[10];
            if (strCreatorType.Length > 0)
                strCreatorType = "N'" + modGeneral.GetQuotedString(strCreatorType) + "'";
            else
                strCreatorType = "NULL";
            string strCreatorName = (string)Params[11];
            if (strCreatorName.Length > 0)
                strCreatorName = "N'" + modGeneral.GetQuotedString(strCreatorName) + "'";
            else
                strCreatorName = "NULL";
            string strCreatedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[12]);
            string strStartedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[13]);
            string strFinishedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[14]);
            string strNote = (string)Params[15];
            // Note is the one string quoted with GetQuotedString's second argument set to false.
            if (strNote.Length > 0)
                strNote = "N'" + modGeneral.GetQuotedString(strNote,false) + "'";
            else
                strNote = "NULL";

            // The session covers the ID allocation and the insert, and the finally block ends it
            // with true even when an exception escapes.
            moConn.StartSession();
            try
            {
                // Allocated before the insert because the INSERT supplies ProcInstanceID
                // explicitly.
                NewID = Convert.ToInt32(modGeneral.GetNextID(moConn, -11));
                //Try to insert the new workflow.
                string SQLCmd = "INSERT INTO tblProcessInstance "
                                  + " (ProcInstanceID,[ProcInstanceName],[FKProcDefID],[ScheduledStartTime],"
                                 + "[CreatorID],[CreatorType],[CreatorName],[ScheduledEndTime],"
                                 + "[State],[Priority],[ScheduledTimeOut],[Guid],FKParentProcInstanceID,TreeID,CreatedOn,StartedOn,FinishedOn,[Note]) "
                                 +
                                 " VALUES (" + NewID.ToString()
                                + "," + strProcInstanceName
                                + "," + intFKProcDefId.ToString()
                                + "," + strScheduledStartTime
                                + "," + strCreatorID
                                + "," + strCreatorType
                                + "," + strCreatorName
                                + "," + strScheduledEndTime
                                + "," + intState.ToString()
                                + "," + intPriority.ToString()
                                + "," + strScheduledTimeOut
                                + "," + strGuid
                                + "," + intFKParentProcInstanceID.ToString()
                               + "," + sGuid
                               + "," + strCreatedOn
                               + "," + strStartedOn
                               + "," + strFinishedOn
                               + "," + strNote
                               + ")";
                // A zero row count is reported as -1 even though the allocated ID was consumed.
                if (moConn.ExecuteNonQuery(SQLCmd) == 0)
                    NewID = -1;

            }
            finally
            {
                moConn.EndSession(true);
            }
            return NewID;
        }

        public bool Delete(int ProcInstanceID)
        {
            // Only the instance row is removed; this statement leaves tblProcInstanceData
            // untouched, ignores the row count and always returns true.
            string SQLCmd = "DELETE FROM tblProcessInstance WHERE ProcInstanceID = " + ProcInstanceID.ToString();
            moConn.ExecuteNonQuery(SQLCmd);
            return true;
        }

        private CAttributes GetAttributes()
        {
            // Built once per provider object; each entry names a tblProcessInstance column with
            // its query data type, and ParseFilter only sorts by names found here.
            if (moAttributes == null)
            {
                moAttributes = new CAttributes();
                moAttributes.Add("tblProcessInstance", "ProcInstanceID", "ProcInstanceID", EnumQueryDataType.dtLong);
                moAttributes.Add("tblProcessInstance", "FinishedOn", "FinishedOn", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblProcessInstance", "CreatedOn", "CreatedOn", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblProcessInstance", "StartedOn", "StartedOn", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblProcessInstance", "ScheduledStartTime", "ScheduledStartTime", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblProcessInstance", "ScheduledEndTime", "ScheduledEndTime", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblProcessInstance", "ScheduledTimeout", "ScheduledTimeout", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblProcessInstance", "State", "State", EnumQueryDataType.dtBitMask);
                moAttributes.Add("tblProcessInstance", "Priority", "Priority", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblProcessInstance", "Note", "Note", EnumQueryDataType.dtMemo);
                moAttributes.Add("tblProcessInstance", "ProcInstanceName", "ProcInstanceName", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessInstance", "CreatorID", "CreatorID", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessInstance", "CreatorType", "CreatorType", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessInstance", "CreatorName", "CreatorName", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessInstance", "GUID", "GUID", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessInstance", "TreeID", "TreeID", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessInstance", "FKProcDefID", "FKProcDefID", EnumQueryDataType.dtLookup);
                moAttributes.Add("tblProcessInstance", "FKParentProcInstanceID", "FKParentProcInstanceID", EnumQueryDataType.dtLookup);
            }
            return moAttributes;
        }

        private string ParseFilter(string psQueryXML)
        {
            string lsWhere = String.Empty;
            string lsOrderBy = String.Empty;
            CAttribute loAttribute = null;
            CAttributes loAttributes;
            loAttributes = GetAttributes();

            CQuery loQuery = new CQuery();
            // The whole filter comes from the XML; an absent Criteria adds no WHERE clause.
            loQuery.FromXML(psQueryXML);

            //Handle any where clause
            if ((loQuery.Criteria != null))
            {
                CConditionToStringBuilder loBuilder = new CConditionToStringBuilder();
                // CConditionToStringBuilder renders the criteria against the attribute map; a
                // blank result leaves the WHERE clause out.
                lsWhere = loBuilder.ToStringHashCode(loQuery.Criteria, loAttributes);

                if (lsWhere.Trim().Length != 0)
                    lsWhere = " WHERE " + lsWhere;
            }

            //Handle any order by
            if (loQuery.OrderBy.Count > 0)
            {
                lsOrderBy = "";
                foreach (COrderExpression loOrderBy in loQuery.OrderBy)
                {
                    // Sort fields missing from the attribute map are skipped without error.
                    loAttribute = loAttributes.Item(loOrderBy.AttributeName);
                    if (loAttribute != null)
                    {
                        if (loOrderBy.SortOrder == EnumSortOrder.soAscending)
                            lsOrderBy = lsOrderBy + "," + loAttribute.EntityAlias + "." + loAttribute.SchemaName + " ASC";
                        else
                            lsOrderBy = lsOrderBy + "," + loAttribute.EntityAlias + "." + loAttribute.SchemaName + " DESC";
                        loAttribute = null;
                    }
                }
                if (lsOrderBy.Trim().Length != 0)
                {
                    lsOrderBy = " " + lsOrderBy.Substring(1);
                    lsOrderBy = " ORDER BY " + lsOrderBy;
                }
            }

            // Either part may be empty, so the result can be only whitespace, which leaves Load's
            // SELECT unfiltered and unsorted.
            return lsWhere + " " + lsOrderBy;
        }

        public int GetCurrentState(int pProcessID)
        {
            string SQLCmd;
            SQLCmd = "SELECT State FROM tblProcessInstance WHERE ProcInstanceID = " + pProcessID.ToString();

            // Returns the raw State bit field as an int; "0" is passed to ExecuteScalar alongside
            // the query.
            return Convert.ToInt32(moConn.ExecuteScalar(SQLCmd, "0"));
        }

        public IListIterator GetProcessByID(int ProcessID)
        {
            string SQLCmd;

            // Same column list as Load; TreeID is not selected by either.
            SQLCmd = "SELECT ProcInstanceID , ProcInstanceName, FKProcDefID, ScheduledStartTime, ScheduledEndTime, ScheduledTimeOut, CreatorID, CreatorType, CreatorName, State,Priority, [GUID], FKParentProcInstanceID, CreatedOn, StartedOn, FinishedOn,[Note] FROM tblProcessInstance ";
            SQLCmd = SQLCmd + " WHERE ProcInstanceID = " + ProcessID.ToString();
            return moConn.Execute(SQLCmd);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            string SQLCmd;

            SQLCmd = "SELECT ProcInstanceID , ProcInstanceName, FKProcDefID, ScheduledStartTime, ScheduledEndTime, ScheduledTimeOut, CreatorID, CreatorType, CreatorName, State,Priority, [GUID], FKParentProcInstanceID, CreatedOn, StartedOn, FinishedOn,[Note] FROM tblProcessInstance ";
            // The parsed WHERE and ORDER BY text follows the FROM clause directly.
            SQLCmd = SQLCmd + " " + ParseFilter(psQueryXML);
            return moConn.Execute(SQLCmd);
        }

        public bool Update(int ProcInstanceID, params object[] Params)
        {
            var lbRetVal = false;

            // Uses the same sixteen slots as Add, but slot 9 is written straight to
            // FKParentProcInstanceID and TreeID is left as stored.
            string strProcInstanceName = "N'" + modGeneral.GetQuotedString((string)Params[0]) + "'";
            int intFKProcDefId = (int)Params[1];
            string strScheduledStartTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[2]);
            string strCreatorID = (string)Params[3];
            if (strCreatorID.Length > 0)
                strCreatorID = "N'" + modGeneral.GetQuotedString(strCreatorID) + "'";
            else
                strCreatorID = "NULL";
            string strScheduledEndTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[4]);
            int intState = (int)Params[5];
            int intPriority = (int)Params[6];
            string strScheduledTimeOut = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[7]);
            string strGuid = "N'" + modGeneral.GetQuotedString((string)Params[8]) + "'";
            int intFKParentProcInstanceID = (int)Params[9];
            string strCreatorType = (string)Params[10];
            if (strCreatorType.Length > 0)
                strCreatorType = "N'" + modGeneral.GetQuotedString(strCreatorType) + "'";
            else
                strCreatorType = "NULL";
            string strCreatorName = (string)Params[11];
            if (strCreatorName.Length > 0)
                strCreatorName = "N'" + modGeneral.GetQuotedString(strCreatorName) + "'";
            else
                strCreatorName = "NULL";
            string strCreatedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[12]);
            string strStartedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[13]);
            string strFinishedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[14]);
            string strNote = (string)Params[15];
            if (strNote.Length > 0)
                strNote = "N'" + modGeneral.GetQuotedString(strNote,false) + "'";
            else
                strNote = "NULL";

            //Try to update the workflow.
            string SQLCmd = "UPDATE tblProcessInstance SET  [ProcInstanceName] = " + strProcInstanceName 
                     + " ,[FKProcDefID] = " + intFKProcDefId.ToString()
                     + " ,[ScheduledStartTime] = " + strScheduledStartTime
                     + " ,[CreatorID] = " + strCreatorID 
                     + " ,[CreatorType] = " + strCreatorType
                     + " ,[CreatorName] = " + strCreatorName
                     + " ,[ScheduledEndTime] = " + strScheduledEndTime
                     + " ,[State] = " + intState.ToString()
                     + " ,[Priority] = " + intPriority.ToString()
                     + " ,[ScheduledTimeOut] = " + strScheduledTimeOut
                     + " ,[Guid] = " + strGuid
                     + " ,FKParentProcInstanceID = " + intFKParentProcInstanceID.ToString()
                     + " ,CreatedOn = " + strCreatedOn
                     + " ,StartedOn = " + strStartedOn
                     + " ,FinishedOn = " + strFinishedOn
                     + " ,[Note] = " + strNote 
                     + " WHERE ProcInstanceID = " + ProcInstanceID.ToString();
            // Every listed column is overwritten, so callers must pass the full current values;
            // true only when a row with ProcInstanceID matched, and no session is opened.
            if (moConn.ExecuteNonQuery(SQLCmd) > 0)
                lbRetVal = true;
            

            return lbRetVal;
        }

        public bool ChangeWIState(int pCaseID, int pState, int pSubState, bool pPreserveOldState = false)
        {
            var lbRetVal = false;
            string lsSQl = string.Empty;

            moConn.StartSession();
            try
            {
                // Without pPreserveOldState, State is replaced by pSubState; with it, pSubState is
                // ORed into the existing bits, e.g. State 4 with pSubState 1 becomes 5.
                if (!pPreserveOldState)
                {
                    lsSQl = "UPDATE tblProcessInstance SET [State] = " + pSubState.ToString();
                }
                else
                {
                    lsSQl = "UPDATE tblProcessInstance SET [State] = [State] | " + pSubState.ToString();
                }

                // StartedOn is set to local time only when pState has the csRunning bit and
                // pSubState has the csSubStateRunning bit; pState itself is never stored.
                if (((pState & (int)EnumCaseState.csRunning) == (int)EnumCaseState.csRunning) && ((pSubState & (int)EnumCaseState.csSubStateRunning) == (int)EnumCaseState.csSubStateRunning ))
                {
                    lsSQl = lsSQl + " ," + "StartedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);
                }
                lsSQl = lsSQl + " WHERE ProcInstanceID = " + pCaseID.ToString();
           

                // True only when the instance row exists and was updated.
                if (moConn.ExecuteNonQuery(lsSQl) > 0)
                    lbRetVal = true;

            }
            finally
            {
                // The session is ended with true in the finally block, even when the update
                // throws.
                moConn.EndSession(true);
            }
            return lbRetVal;
        }
    }
}
