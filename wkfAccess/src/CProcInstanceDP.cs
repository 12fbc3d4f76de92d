/*
 * Stores and queries workflow process instances in tblProcessInstance through the IConnection
 * given to Init, which must run before any other call. Add and Update take one positional object
 * array and render it into SQL literals. Load turns an XML query into WHERE and ORDER BY clauses,
 * using an attribute map that is built once and cached. GetCurrentState and ChangeWIState read and
 * write the State column on its own, and ChangeWIState also stamps StartedOn when a case starts.
 */
using System;
using WkfHelper;
using System.Data;
using wll;
using Renrato.Workflow.Common;

namespace wkfAccess
{
    public class CProcInstanceDP : IProcInstanceDP, IDataSource
    {
        private IConnection moConn;
        /// <summary>
        /// Filled lazily by GetAttributes and reused for every later filter.
        /// </summary>
        private CAttributes moAttributes = null;

        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }

        /// <summary>
        /// Maps each queryable attribute name to its tblProcessInstance column and query data type.
        /// The condition builder and the ORDER BY lookup both resolve names through this map, so an
        /// attribute missing here cannot be sorted on.
        /// </summary>
        private CAttributes GetAttributes()
        {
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

        /// <summary>
        /// Parses the XML query, builds the WHERE text from its criteria and the ORDER BY text from
        /// its sort list, and joins the two with a space. When both are empty, the result is a
        /// single space.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            string lsWHERE = System.String.Empty;
            string lsOrderBy = System.String.Empty;

            CAttribute loAttr = null;
            CQuery loQuery = new CQuery();

            loQuery.FromXML(psQueryXML);
            CAttributes loProcInstAttributes = GetAttributes();

            if (loQuery.Criteria != null)
            {
                CConditionToStringBuilder loConditionToStringBuilder = new CConditionToStringBuilder();
                // The builder's output is prefixed with WHERE only when it is non-blank, so blank
                // criteria add no clause.
                lsWHERE = loConditionToStringBuilder.ToStringHashCode(loQuery.Criteria, loProcInstAttributes);
                if (lsWHERE.Trim().Length > 0)
                {
                    lsWHERE = " WHERE " + lsWHERE;
                }
            }

            if (loQuery.OrderBy.Count > 0)
            {
                lsOrderBy = "";
                foreach (COrderExpression loOrderElement in loQuery.OrderBy)
                {
                    // A sort entry whose attribute is not in the map is skipped and adds nothing
                    // to the ORDER BY.
                    loAttr = loProcInstAttributes.Item(loOrderElement.AttributeName);
                    if (loAttr != null)
                    {
                        if (loOrderElement.SortOrder == EnumSortOrder.soAscending)
                        {
                            lsOrderBy += "," + loAttr.EntityAlias + "." + loAttr.SchemaName + " ASC";
                        }
                        else
                        {
                            lsOrderBy += "," + loAttr.EntityAlias + "." + loAttr.SchemaName + " DESC";
                        }
                        loAttr = null;
                    }
                }

                // Each entry was written with a leading comma, and Substring(1) drops the first
                // one. So entries A ascending and B descending become " ORDER BY  A ASC,B DESC".
                if (lsOrderBy.Trim().Length > 0)
                {
                    lsOrderBy = " " + lsOrderBy.Substring(1);
                    lsOrderBy = " ORDER BY " + lsOrderBy;
                }
            }

            return lsWHERE + " " + lsOrderBy;
        }

        /// <summary>
        /// Params is positional. 0 name, 3 creator ID, 8 Guid, 10 creator type, 11 creator name and
        /// 15 note are non-null strings. 1 definition ID, 5 state, 6 priority and 9 parent instance
        /// ID are ints. 2, 4, 7, 12, 13 and 14 are the scheduled start, scheduled end, timeout,
        /// created, started and finished times as DateTime. Returns the new ProcInstanceID, or -1
        /// when no row was inserted.
        /// </summary>
        public int Add(params object[] Params)
        {
            int liResult = 0;
            string lsSQL = string.Empty;
            string lsGUID = string.Empty;

            liResult = -1;
            string lsName = "'" + modGeneral.GetQuotedString((string)Params[0],true) + "'";
            int liProcDefID = (int)Params[1];
            string lsScheduledStartTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[2]);
            string lsCreatorID = (string)Params[3];
            if(lsCreatorID.Length > 0)
                lsCreatorID = "'" + modGeneral.GetQuotedString((string)Params[3],true) + "'";
            else
                lsCreatorID = "NULL";
            string lsScheduledEndTime = modGeneral.ConvertDateTimeIntoSQLFormat ((DateTime)Params[4]);
            int liState = (int)Params[5];
            int liPriority = (int)Params[6];
            string lsScheduledTimeOut = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[7]);
            // Params[8] fills the [Guid] column; lsGUID below is a separate value that fills
            // TreeID.
            string lsGuid = "'"+modGeneral.GetQuotedString((string)Params[8],true)+"'";
            int liParentProcInstanceID = (int)Params[9];
            // A root instance (parent ID zero or less) starts a new tree with a fresh GUID. A
            // child copies its parent's TreeID, so every instance under one root shares it. This
            // lookup runs before the session starts.
            if (liParentProcInstanceID <= 0)
            {
                lsGUID = "'" + modGeneral.GetGUID() + "'";
            }
            else
            {
                lsSQL = "SELECT TreeID FROM tblProcessInstance WHERE ProcInstanceID = " + liParentProcInstanceID.ToString();
                lsGUID = "'" + modGeneral.GetQuotedString(moConn.ExecuteScalar(lsSQL, ""), true) + "'";
            }
            string lsCreatorType = (string)Params[10];
            if (lsCreatorType.Length > 0)
                lsCreatorType = "'" + modGeneral.GetQuotedString((string)Params[10], true) + "'";
            else
                lsCreatorType = "NULL";

            string lsCreatorName = (string)Params[11];
            if (lsCreatorName.Length > 0)
                lsCreatorName = "'" + modGeneral.GetQuotedString((string)Params[11], true) + "'";
            else
                lsCreatorName = "NULL";

            string lsCreatedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[12]);
            string lsStartedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[13]);
            string lsFinishedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[14]);
            string lsNote = (string)Params[15];
            if (lsNote.Length > 0)
                lsNote = "'" + modGeneral.GetQuotedString((string)Params[15],false) + "'";
            else
                lsNote = "NULL"; // Null for memo

            // The ID is drawn and the row inserted within one session, which is closed in the
            // finally block with EndSession(true).
            moConn.StartSession();
            try
            {
            liResult = Convert.ToInt32(modGeneral.GetNextID(moConn, -11));

            // The parent ID is stored as given, so a root instance keeps its zero or negative
            // value in FKParentProcInstanceID.
            lsSQL = "INSERT INTO tblProcessInstance " +
                    " (ProcInstanceID,[ProcInstanceName],[FKProcDefID],[ScheduledStartTime],[CreatorID],[CreatorType],[CreatorName],[ScheduledEndTime],[State],[Priority],[ScheduledTimeOut],[Guid],FKParentProcInstanceID,TreeID,CreatedOn,StartedOn,FinishedOn,[Note]) " +
                    "VALUES ("
                        + liResult.ToString() + "," +
                        lsName + "," +
                        liProcDefID.ToString() + "," +
                        lsScheduledStartTime + "," +
                        lsCreatorID + "," +
                        lsCreatorType + "," +
                        lsCreatorName + "," +
                        lsScheduledEndTime + "," +
                        liState.ToString() + "," +
                        liPriority.ToString() + "," +
                        lsScheduledTimeOut + "," +
                        lsGuid + "," +
                        liParentProcInstanceID.ToString() + "," +
                        lsGUID + "," +
                        lsCreatedOn + "," +
                        lsStartedOn + "," +
                        lsFinishedOn + "," +
                        lsNote +
                    ")";
            if (moConn.ExecuteNonQuery(lsSQL) == 0)
            {
                liResult = -1;
            }
            }
            finally
            {
                moConn.EndSession(true);
            }

            return liResult;
        }

        /// <summary>
        /// Removes only the instance row itself; always returns true.
        /// </summary>
        public bool Delete(int piProcInstanceID)
        {
            string lsSQL = "DELETE FROM tblProcessInstance WHERE ProcInstanceID = " + piProcInstanceID.ToString();
            moConn.ExecuteNonQuery(lsSQL);
            return true;
        }

		/// <summary>
		/// This function returns the current state of the process
		/// </summary>
		/// <param name="pProcessID">the process ID</param>
		/// <returns>the current state of the process</returns>
		public int GetCurrentState(int pProcessID)
		{
			// ExecuteScalar is given "0" as its fallback text, which Convert.ToInt32 then reads as
			// state 0.
			string lsSQL = "SELECT State FROM tblProcessInstance WHERE ProcInstanceID = " + pProcessID.ToString();
			return Convert.ToInt32(moConn.ExecuteScalar(lsSQL,"0"));		
		}

        /// <summary>
        /// Uses the same column list as Load, restricted to one instance.
        /// </summary>
        public IListIterator GetProcessByID(int piProcessID)
        {
            string lsSQL = @"SELECT ProcInstanceID , ProcInstanceName, FKProcDefID, ScheduledStartTime, ScheduledEndTime, ScheduledTimeOut, CreatorID, CreatorType, CreatorName, State,Priority, [GUID], FKParentProcInstanceID, CreatedOn, StartedOn, FinishedOn,[Note] FROM tblProcessInstance ";
            lsSQL += " WHERE ProcInstanceID = " + piProcessID.ToString();
            return moConn.Execute(lsSQL);
        }
        public IListIterator Load(string psQueryXML = "")
        {
            // Appends ParseFilter's WHERE and ORDER BY text after the fixed column list.
            string lsSQL = @"SELECT ProcInstanceID , ProcInstanceName, FKProcDefID, ScheduledStartTime, ScheduledEndTime, ScheduledTimeOut, CreatorID, CreatorType, CreatorName, State,Priority, [GUID], FKParentProcInstanceID, CreatedOn, StartedOn, FinishedOn,[Note] FROM tblProcessInstance ";
            lsSQL += " " + this.ParseFilter(psQueryXML);

            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Takes the same Params layout as Add and writes every column except the key and TreeID.
        /// Changing the parent here does not recompute TreeID. Returns true when at least one row
        /// changed.
        /// </summary>
        public bool Update(int piProcInstanceID, params object[] Params)
        {
            bool lbResult = false;
            string lbIsNullValue = "NULL"; // Null for memo

            string lsName = "'" + modGeneral.GetQuotedString((string)Params[0], true) + "'";
            int liProcDefID = (int)Params[1];
            string lsScheduledStartTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[2]);
            string lsCreatorID = (string)Params[3];
            if (lsCreatorID.Length > 0)
                lsCreatorID = "'" + modGeneral.GetQuotedString((string)Params[3], true) + "'";
            else
                lsCreatorID = "NULL";
            string lsScheduledEndTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[4]);
            int liState = (int)Params[5];
            int liPriority = (int)Params[6];
            string lsScheduledTimeOut = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[7]);
            string lsGuid = "'" + modGeneral.GetQuotedString((string)Params[8], true) + "'";
            int liParentProcInstanceID = (int)Params[9];
            string lsCreatorType = (string)Params[10];
            if (lsCreatorType.Length > 0)
                lsCreatorType = "'" + modGeneral.GetQuotedString((string)Params[10], true) + "'";
            else
                lsCreatorType = "NULL";

            string lsCreatorName = (string)Params[11];
            if (lsCreatorName.Length > 0)
                lsCreatorName = "'" + modGeneral.GetQuotedString((string)Params[11], true) + "'";
            else
                lsCreatorName = "NULL";
            string lsCreatedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[12]);
            string lsStartedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[13]);
            string lsFinishedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[14]);
            string lsNote = (string)Params[15];
            if (lsNote.Length > 0)
                lsNote = "'" + modGeneral.GetQuotedString((string)Params[15],false) + "'";
            else
                lsNote = lbIsNullValue; 

            string lsSQL = "UPDATE tblProcessInstance SET  [ProcInstanceName] = " +
                                        lsName + " ,[FKProcDefID] = " +
                                        liProcDefID.ToString() + " ,[ScheduledStartTime] = " +
                                        lsScheduledStartTime + " ,[CreatorID] = " +
                                        lsCreatorID + " ,[CreatorType] = " +
                                        lsCreatorType + " ,[CreatorName] = " +
                                        lsCreatorName + " ,[ScheduledEndTime] = " +
                                        lsScheduledEndTime + " ,[State] = " +
                                        liState.ToString() + " ,[Priority] = " +
                                        liPriority.ToString() + " ,[ScheduledTimeOut] = " +
                                        lsScheduledTimeOut + " ,[Guid] = " +
                                        lsGuid + " ,FKParentProcInstanceID = " +
                                        liParentProcInstanceID.ToString() + " ,CreatedOn = " +
                                        lsCreatedOn + " ,StartedOn = " +
                                        lsStartedOn + " ,FinishedOn = " +
                                        lsFinishedOn + " ,[Note] = " +
                                        lsNote + 
                                    " WHERE ProcInstanceID = " + piProcInstanceID.ToString();
            if (moConn.ExecuteNonQuery(lsSQL) > 0)
            {
                lbResult = true;
            }

            return lbResult;
        }

        /// <summary>
        /// Writes State for instance pCaseID inside a session and returns true when a row changed.
        /// Normally State is replaced by pSubState. With pPreserveOldState, pSubState is added to
        /// the stored number, so a stored 3 plus 8 gives 11.
        /// </summary>
        public bool ChangeWIState(int pCaseID, int pState, int pSubState, bool pPreserveOldState = false)
        {
            bool lbResult = false;
            string lsSQL = string.Empty;
            moConn.StartSession();
            try
            {
            if (!pPreserveOldState)
                lsSQL = "UPDATE tblProcessInstance SET [State] = " + pSubState.ToString();
            else
                lsSQL = "UPDATE tblProcessInstance SET [State] = [State] + " + pSubState.ToString();

            // StartedOn is set to the current local time only when pState contains all the
            // CaseState bits and pSubState contains all the Started bits; other transitions leave
            // it untouched.
            if ((pState & (int)EnumActivityState.CaseState) == (int)EnumActivityState.CaseState && (pSubState & (int)EnumCaseState.Started) == (int)EnumCaseState.Started)
            {
                // Çalışmaya başlıyor
                lsSQL += " ,StartedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);
            }

            // The WHERE clause is appended last so that the optional StartedOn assignment stays
            // inside the SET list.
            lsSQL = lsSQL + " WHERE ProcInstanceID = " + pCaseID.ToString();

            if (moConn.ExecuteNonQuery(lsSQL) > 0)
            {
                lbResult = true;
            }
            }
            finally
            {
                moConn.EndSession(true);
            }
            return lbResult;
        }
    }
}
