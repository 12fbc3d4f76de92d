/*
 * Creates, reads, changes and deletes process instance rows in tblProcessInstance. Init must be
 * called first, because every method runs its SQL through the stored connection. Load turns a
 * query XML document into WHERE and ORDER BY clauses, using an attribute map that GetAttributes
 * builds lazily and then keeps for reuse. Add and Update take sixteen positional values in the
 * same order and turn them into SQL literals. Add also sets the instance's TreeID, either from a
 * new GUID or by copying it from the parent instance. ChangeWIState changes only the State column,
 * and sometimes StartedOn.
 */
using System;
using System.Linq;
using Renrato.Workflow.Common;
using WkfHelper;

namespace wkfmysql
{
    /// <summary>
    /// Data provider for process instance rows; one instance holds one connection and one cached
    /// attribute map.
    /// </summary>
    public class CProcInstanceDP : IProcInstanceDP, IDataSource
    {
        private IConnection moConn;

        /// <summary>
        /// Stays null until GetAttributes first runs, and is then reused by every later filter this
        /// instance parses.
        /// </summary>
        private CAttributes moAttributes;
        #region IProcInstance Members

        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }
        #endregion
        

        #region "Private functions"

        #region Attributes declaration

        /// <summary>
        /// Builds the attribute map once and returns the same object on later calls. ParseFilter
        /// uses it to resolve query attribute names to table alias, column name and query data
        /// type.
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
                // State is declared as a bit mask and Priority as an enumerator; these data types
                // are passed with each attribute to the condition builder.
                moAttributes.Add("tblProcessInstance", "State", "State", EnumQueryDataType.dtBitMask);
                moAttributes.Add("tblProcessInstance", "Priority", "Priority", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblProcessInstance", "Note", "Note", EnumQueryDataType.dtMemo);

                moAttributes.Add("tblProcessInstance", "ProcInstanceName", "ProcInstanceName", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessInstance", "CreatorID", "CreatorID", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessInstance", "CreatorType", "CreatorType", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessInstance", "CreatorName", "CreatorName", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessInstance", "GUID", "GUID", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessInstance", "TreeID", "TreeID", EnumQueryDataType.dtText);
           
                // The two foreign keys are declared as lookups, unlike the plain text and date
                // columns above.
                moAttributes.Add("tblProcessInstance", "FKProcDefID", "FKProcDefID", EnumQueryDataType.dtLookup);
                moAttributes.Add("tblProcessInstance", "FKParentProcInstanceID", "FKParentProcInstanceID", EnumQueryDataType.dtLookup);
            }
            return moAttributes;
        }

        #endregion

        /// <summary>
        /// Turns query XML into " WHERE &lt;condition&gt;" followed by " ORDER BY &lt;columns&gt;".
        /// Either part is left out when it comes out empty, and the two are always joined by a
        /// space.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            string lsWhereCondition = string.Empty;
            string lsOrderByCondition = string.Empty;
            CAttribute loAttribute = null;

            CQuery loQuery = new CQuery();
            // psQueryXML goes straight to CQuery.FromXML, and Criteria and OrderBy are then read
            // from the parsed query.
            loQuery.FromXML(psQueryXML);

            CAttributes loAttributes = GetAttributes();

            //
            // WHERE CONDITION
            //
            if (loQuery.Criteria != null)
            {
                CConditionToStringBuilder loConditionString = new CConditionToStringBuilder();
                // The condition text comes from CConditionToStringBuilder, which resolves
                // attribute names through the map built by GetAttributes.
                lsWhereCondition = loConditionString.ToStringHashCode(loQuery.Criteria, loAttributes);
      
                // WHERE is added only when the condition text is not blank, so an empty criteria
                // tree gives no WHERE clause.
                if (lsWhereCondition.Trim().Length>0)
                {
                    lsWhereCondition = " WHERE " + lsWhereCondition;
                }
            
            }

            //
            // ONLY SORTING
            //
            if (loQuery.OrderBy.Count > 0)
            {
                lsOrderByCondition = "";
                // Sort entries are kept in their given order. An entry whose attribute name is not
                // in the map is skipped without an error.
                foreach (COrderExpression loSorting in loQuery.OrderBy)
                {
                    loAttribute = loAttributes.Item(loSorting.AttributeName);
                    if (loAttribute != null)
                    {
                        // Any sort order other than soAscending produces DESC.
                        if (loSorting.SortOrder == EnumQuerySortOrder.soAscending)
                        {
                            lsOrderByCondition += "," + loAttribute.EntityAlias + "." + loAttribute.SchemaName + " ASC";
                        }
                        else
                        {
                            lsOrderByCondition += "," + loAttribute.EntityAlias + "." + loAttribute.SchemaName + " DESC";
                        }
                        loAttribute = null;
                    }
                }
                if (lsOrderByCondition.Trim().Length > 0)
                {
                    // Every term is added with a leading comma, so the first character is cut off.
                    // For example, ",A ASC,B DESC" becomes "A ASC,B DESC" before " ORDER BY" is
                    // put in front.
                    lsOrderByCondition = " " + lsOrderByCondition.Substring(1);
                    lsOrderByCondition = " ORDER BY " + lsOrderByCondition;

                }
            }



            // With neither part present, the result is a single space, which Load appends
            // harmlessly after the table name.
            return lsWhereCondition + " " + lsOrderByCondition;
        }
        #endregion

        #region IProcInstanceDP Members

        /// <summary>
        /// Inserts an instance and returns its new ProcInstanceID, or -1 when no row is affected.
        /// The values at poParams indices 0 to 15 are: name, definition ID, scheduled start,
        /// creator ID, scheduled end, state, priority, scheduled timeout, GUID, parent instance ID,
        /// creator type, creator name, created on, started on, finished on and note. Dates must be
        /// DateTime and IDs int, or the cast throws.
        /// </summary>
        public int Add(params object[] poParams)
        {
            int liReturnID = 0;
            string lsSQLStatement = string.Empty;
            string lsGUID = string.Empty;
            liReturnID = -1;

            string lsProcInstanceName = "'" + modGeneral.GetQuotedString((string)poParams[0], true) + "'";
            int liFKProcDefID = (int)poParams[1];
            
            // The DateTime values are converted to SQL literals by ConvertDateTimeIntoSQLFormat;
            // the result is used without added quotes.
            string lsScheduledStartTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[2]);
            string lsCreatorID = (string)poParams[3];
            if (lsCreatorID.Length > 0)
            {
                lsCreatorID = "'" + modGeneral.GetQuotedString(lsCreatorID, true) + "'";

            }
            else
            {
                lsCreatorID = "NULL";
            }
            string lsScheduledEndTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[4]);
            int liState = (int)poParams[5];
            int liPriority = (int)poParams[6];
            string lsScheduledTimeOut = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[7]);
            string lsGUID1 = "'" + modGeneral.GetQuotedString((string)poParams[8], true) + "'";

            // The parent ID decides the TreeID. An ID of 0 or less starts a new tree with a new
            // GUID. A positive ID copies the parent's TreeID, so every descendant shares the
            // TreeID of its root instance.
            int liFKParentProcInstanceID = (int)poParams[9];
            if (liFKParentProcInstanceID <= 0)
            {
                lsGUID = "'" + modGeneral.GetGUID() + "'";
            }
            else
            {
                lsSQLStatement = "SELECT TreeID FROM tblProcessInstance WHERE ProcInstanceID = " + liFKParentProcInstanceID.ToString();
                // This query runs before the session starts. "" is the default argument passed to
                // ExecuteScalar for this lookup.
                lsGUID = "'" + modGeneral.GetQuotedString(moConn.ExecuteScalar(lsSQLStatement, ""), true) + "'";
            }

            string lsCreatorType = (string)poParams[10];
            if (lsCreatorType.Length > 0)
            {
                lsCreatorType = "'" + modGeneral.GetQuotedString(lsCreatorType, true) + "'";

            }
            else
            {
                lsCreatorType = "NULL";
            }
            string lsCreatorName = (string)poParams[11];
            if (lsCreatorName.Length > 0)
            {
                lsCreatorName = "'" + modGeneral.GetQuotedString(lsCreatorName, true) + "'";

            }
            else
            {
                lsCreatorName = "NULL";
            }

            string lsCreatedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[12]);
            string lsStartedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[13]);
            string lsFinishedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[14]);

            // Note is quoted with false as GetQuotedString's second argument, the same as a
            // parameter's value text and unlike the other strings here.
            string lsNote = (string)poParams[15];
            if (lsNote.Length > 0)
            {
                lsNote = "'" + modGeneral.GetQuotedString(lsNote, false) + "'";

            }
            else
            {
                lsNote = "NULL";
            }

            // Generating the ID and inserting the row happen within one session.
            moConn.StartSession();
            try
            {
                // The ID comes from GetNextID for ctProcessInstance and is parsed from text, which
                // throws if that text is not a number.
                liReturnID = int.Parse(modGeneral.GetNextID(moConn, (int)EnumObjects.ctProcessInstance));
                lsSQLStatement = "INSERT INTO tblProcessInstance ";
                lsSQLStatement += " (ProcInstanceID,`ProcInstanceName`,`FKProcDefID`,`ScheduledStartTime`,`CreatorID`,`CreatorType`,`CreatorName`,`ScheduledEndTime`,`State`,`Priority`,`ScheduledTimeOut`,`Guid`,FKParentProcInstanceID,TreeID,CreatedOn,StartedOn,FinishedOn,`Note`)";
                // The parent ID is written as given, so a root instance stores its 0 or negative
                // value. TreeID receives the value chosen above.
                lsSQLStatement += " VALUES (" + liReturnID.ToString() + "," + lsProcInstanceName + "," + liFKProcDefID.ToString() + "," + lsScheduledStartTime + "," + lsCreatorID + "," + lsCreatorType + "," + lsCreatorName + "," + lsScheduledEndTime + "," + liState.ToString()  + "," + liPriority.ToString() + "," + lsScheduledTimeOut + "," + lsGUID1 + "," + liFKParentProcInstanceID.ToString() + "," + lsGUID + "," + lsCreatedOn + "," + lsStartedOn + "," + lsFinishedOn + "," + lsNote+")";
                if (moConn.ExecuteNonQuery(lsSQLStatement) == 0)
                {
                    liReturnID = -1;
                }
            }
            finally
            {
                // The session is ended with true in the finally block, whether or not the insert
                // threw; an exception still reaches the caller.
                moConn.EndSession(true);
            }
            return liReturnID;
        }

        /// <summary>
        /// Deletes only the tblProcessInstance row and always returns true. The instance's value
        /// rows are removed by CProcInstDataDP.Delete when it is given a positive instance ID.
        /// </summary>
        public bool Delete(int piProcInstanceID)
        {
            string lsSQLStatement = "DELETE FROM tblProcessInstance WHERE ProcInstanceID = " + piProcInstanceID.ToString();
            moConn.ExecuteNonQuery(lsSQLStatement);
            return true;
        }
        public int GetCurrentState(int piProcessID)
        {
            string lsSQLStatement = "SELECT State FROM tblProcessInstance WHERE ProcInstanceID = " + piProcessID.ToString();
            // The scalar text is converted with Convert.ToInt32; "0" is the default argument
            // passed to ExecuteScalar.
            return Convert.ToInt32(moConn.ExecuteScalar(lsSQLStatement, "0"));
        }
        /// <summary>
        /// Uses the same column list as Load, but filters by ID directly instead of through query
        /// XML.
        /// </summary>
        public IListIterator GetProcessByID(int piProcessID)
        {
            string lsSQLStatement = "SELECT ProcInstanceID , ProcInstanceName, FKProcDefID, ScheduledStartTime, ScheduledEndTime, ScheduledTimeOut, CreatorID, CreatorType, CreatorName, State,Priority, `GUID`, FKParentProcInstanceID, CreatedOn, StartedOn, FinishedOn,`Note` FROM tblProcessInstance ";
            lsSQLStatement += " WHERE ProcInstanceID = " + piProcessID.ToString();            
            return moConn.Execute(lsSQLStatement);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            string lsSQLStatement = "SELECT ProcInstanceID , ProcInstanceName, FKProcDefID, ScheduledStartTime, ScheduledEndTime, ScheduledTimeOut, CreatorID, CreatorType, CreatorName, State,Priority, `GUID`, FKParentProcInstanceID, CreatedOn, StartedOn, FinishedOn,`Note` FROM tblProcessInstance ";
            // The parsed WHERE and ORDER BY text follows the FROM clause directly.
            lsSQLStatement += " " + ParseFilter(psQueryXML);
            return moConn.Execute(lsSQLStatement);
        }

        /// <summary>
        /// Overwrites every column of instance piProcInstanceID except TreeID, taking the same
        /// sixteen positional values as Add. Returns true only when at least one row is affected.
        /// </summary>
        public bool Update(int piProcInstanceID, params object[] poParams)
        {
            bool lbReturnValue = false;

            string lsProcInstanceName = "'" + modGeneral.GetQuotedString((string)poParams[0], true) + "'";
            int liFKProcDefID = (int)poParams[1];

            string lsScheduledStartTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[2]);
            string lsCreatorID = (string)poParams[3];
            if (lsCreatorID.Length > 0)
            {
                lsCreatorID = "'" + modGeneral.GetQuotedString(lsCreatorID, true) + "'";

            }
            else
            {
                lsCreatorID = "NULL";
            }
            string lsScheduledEndTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[4]);
            int liState = (int)poParams[5];
            int liPriority = (int)poParams[6];
            string lsScheduledTimeOut = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[7]);
            // Index 8 is written to the Guid column. TreeID is never changed here, so a change of
            // parent does not move the instance to another tree.
            string lsGUID = "'" + modGeneral.GetQuotedString((string)poParams[8], true) + "'";

            int liFKParentProcInstanceID = (int)poParams[9];
            string lsCreatorType = (string)poParams[10];
            if (lsCreatorType.Length > 0)
            {
                lsCreatorType = "'" + modGeneral.GetQuotedString(lsCreatorType, true) + "'";

            }
            else
            {
                lsCreatorType = "NULL";
            }
            string lsCreatorName = (string)poParams[11];
            if (lsCreatorName.Length > 0)
            {
                lsCreatorName = "'" + modGeneral.GetQuotedString(lsCreatorName, true) + "'";

            }
            else
            {
                lsCreatorName = "NULL";
            }

            string lsCreatedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[12]);
            string lsStartedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[13]);
            string lsFinishedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams[14]);

            string lsNote = (string)poParams[15];
            if (lsNote.Length > 0)
            {
                lsNote = "'" + modGeneral.GetQuotedString(lsNote, false) + "'";

            }
            else
            {
                lsNote = "NULL";
            }

            string lsSQLStatement = "UPDATE tblProcessInstance SET  ";
            lsSQLStatement += " `ProcInstanceName` = " + lsProcInstanceName + " ";
            lsSQLStatement += ",`FKProcDefID` = " + liFKProcDefID.ToString() + " ";
            lsSQLStatement += ",`ScheduledStartTime` = " + lsScheduledStartTime + " ";
            lsSQLStatement += ",`CreatorID` = " + lsCreatorID + " ";
            lsSQLStatement += ",`CreatorType` = " + lsCreatorType + " ";
            lsSQLStatement += ",`CreatorName` = " + lsCreatorName + " ";
            lsSQLStatement += "," + "`ScheduledEndTime` = " + lsScheduledEndTime + " ";
            lsSQLStatement += ",`State` = " + liState.ToString() + " ";
            lsSQLStatement += ",`Priority` = " + liPriority.ToString() + " ";
            lsSQLStatement += ",`ScheduledTimeOut` = " + lsScheduledTimeOut + " ";
            lsSQLStatement += ",`Guid` = " + lsGUID + " ";
            // The parent ID is stored exactly as passed, with no TreeID lookup as in Add.
            lsSQLStatement += ",FKParentProcInstanceID = " + liFKParentProcInstanceID.ToString() + " ";
            lsSQLStatement += ",CreatedOn = " + lsCreatedOn + " ";
            lsSQLStatement += ",StartedOn = " + lsStartedOn + " ";
            lsSQLStatement += ",FinishedOn = " + lsFinishedOn + " ";
            lsSQLStatement += ",`Note` = " + lsNote + " ";
          
            lsSQLStatement += " WHERE ProcInstanceID = " + piProcInstanceID.ToString();
            if (moConn.ExecuteNonQuery(lsSQLStatement) > 0)
            {
                lbReturnValue = true;
            }
            return lbReturnValue;
        }
        #endregion

        /// <summary>
        /// Sets or adds to State for one instance inside a session and returns whether a row was
        /// affected. piState is used only for the StartedOn check below.
        /// </summary>
        public bool ChangeWIState(int piCaseID, int piState, int piSubState, bool piPreserveOldState = false)
        {
            bool isOK = false;
            string lsSQLStatement = string.Empty;

            moConn.StartSession();
            try
            {
                // Without preservation, State is replaced by piSubState. With preservation,
                // piSubState is ORed into the stored State, so bits that are already set stay set.
                if (piPreserveOldState == false)
                {
                    lsSQLStatement = "UPDATE tblProcessInstance SET `State` = " + piSubState.ToString();
                }
                else
                {
                    lsSQLStatement = "UPDATE tblProcessInstance SET `State` = `State` | " + piSubState.ToString();
                }

                //if case has been started
                if ((piState & 0x4000000) == 0x4000000 && (piSubState & 0x4000004) == 0x4000004)
                {
                    // StartedOn is set only when piState has bit 0x4000000 and piSubState has both
                    // 0x4000000 and 0x4. For example, piSubState 0x4000004 sets it and 0x4000000
                    // does not. The time is DateTime.Now, which is local time.
                    lsSQLStatement += " ,StartedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);
                }

                lsSQLStatement += " WHERE ProcInstanceID = " + piCaseID.ToString();

                if (moConn.ExecuteNonQuery(lsSQLStatement) > 0)
                {
                    isOK = true;
                }
            }
            finally
            {
                // The session is ended with true on both the success and the exception paths.
                moConn.EndSession(true);
            }
            return isOK;
        }

    }


}
