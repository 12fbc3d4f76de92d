/*
 * Reads and writes rows of tblWorkitems in SQL Server by building SQL text and running it through
 * a WkfHelper.IConnection that Init must store before any other call. Single-row reads join each
 * work item to tblActivityInstance. Load turns an XML query into a SELECT, WHERE and ORDER BY by
 * way of ParseFilter, which uses GetAttributes to map attribute names onto columns. Add and Update
 * take a positional object array of nineteen values, quote text as Unicode literals and format
 * dates through modGeneral. Add runs ID allocation and the INSERT inside one connection session
 * and ends it with false on any exception.
 */
using System;
using Renrato.Workflow.Common;

/// <summary>
/// Data provider class for Workitems.
/// </summary>

namespace wkfmssql
{
    /// <summary>
    /// Implements both the work item provider interface and IDataSource. Each instance holds one
    /// connection and two lazily built attribute sets, so Init runs first and the cached sets live
    /// as long as the instance.
    /// </summary>
    public class CWorkitemsDP : WkfHelper.IWorkitemsDP, IDataSource
    {
        /// <summary>
        /// Connection used by every public data method. It is null until Init is called, so any
        /// such method called before Init throws a NullReferenceException.
        /// </summary>
        private WkfHelper.IConnection moConn;
        /// <summary>
        /// Cached attribute set for tblWorkitems or an empty entity name. GetAttributes builds it
        /// on first use, and later calls share it.
        /// </summary>
        private CAttributes moAttributes;
        /// <summary>
        /// Cached attribute set for the vWorkitemsProcess view, built on first use. It repeats the
        /// tblWorkitems entries and adds activity, process instance and process definition columns.
        /// </summary>
        private CAttributes moWorkitemProcessView;
        private DateTime DEFAULT_DATE = DateTime.FromOADate(0d);

        /// <summary>
        /// Stores the connection for all later calls and does no other setup. Calling it again
        /// swaps the connection while the cached attribute sets stay.
        /// </summary>
        public void Init(WkfHelper.IConnection poConn)
        {
            this.moConn = poConn;
        }

        /// <summary>
        /// Writes a new State value for one work item, stamps timing columns and returns true when
        /// at least one row was updated. The State column receives pSubState; pState only decides
        /// which timestamps are set alongside it.
        /// </summary>
        public bool ChangeWorkitemState(int pWorkItemID, int pState, int pSubState, bool pPreserveOldState = false)
        {
            bool lbReturn = false;
            string lsSQL = string.Empty;

            // Without preservation the column is overwritten. With it, the new bits are ORed into
            // the stored value, so bits can be added but never cleared here. Example: stored 4 and
            // pSubState 1 give 1 when overwriting and 5 when preserving.
            if (!pPreserveOldState)
                lsSQL = "UPDATE tblWorkitems SET [State] = " + pSubState;
            else
                lsSQL = "UPDATE tblWorkitems SET [State] = [State] | " + pSubState;
            

            // StartedOn and AcknowledgedOn get the current time only when both the running bit of
            // pState and the running sub-state bit of pSubState are set. If only one of them is
            // set, control falls to the next test.
            if (((pState & (int)EnumCaseState.csRunning) == (int)EnumCaseState.csRunning) &&
                ((pSubState & (int)EnumCaseState.csSubStateRunning) == (int)EnumCaseState.csSubStateRunning))
            {
                lsSQL = lsSQL + " ,StartedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now) + " ,AcknowledgedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);

            }
            else if ((pState & 134217728) == 134217728)
            {
                // Reached only when the running test fails and pState has the bit given by this
                // literal mask; FinishedOn then gets the current time. When neither test matches,
                // only State changes.
                lsSQL = lsSQL + " ,FinishedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);

            }

            // The WHERE clause goes last so the SET list above, which may have grown by one or two
            // assignments, stays a single comma-separated clause.
            lsSQL = lsSQL + " WHERE WorkitemID = " + pWorkItemID.ToString();

            // Any result above zero from ExecuteNonQuery counts as success; zero or a negative
            // value gives false rather than an exception.
            if (this.moConn.ExecuteNonQuery(lsSQL) > 0)
                lbReturn = true;

            return lbReturn;
        }

        /// <summary>
        /// Removes one work item row by ID. The result of ExecuteNonQuery is not inspected, so true
        /// comes back whether or not a row matched.
        /// </summary>
        public bool Delete(int WorkitemID)
        {
            string lsSQL = "DELETE FROM tblWorkitems WHERE WorkitemID = " + WorkitemID.ToString();
            this.moConn.ExecuteNonQuery(lsSQL);
            return true;
        }

        /// <summary>
        /// Returns the cached attribute set for the given entity, building it on first request; the
        /// set maps query attribute names to tables, columns and data types. An empty name is
        /// treated as tblWorkitems, and any other unrecognised name returns null and leaves both
        /// caches untouched. Callers receive the shared instance, so a change made to it affects
        /// every later query.
        /// </summary>
        private CAttributes GetAttributes(string psViewName)
        {
            CAttributes loReturn = null;

            switch (psViewName)
            {
                // The empty-name case matches ParseFilter, which also treats an empty entity name
                // as the work item table.
                case "":
                case "tblWorkitems":
                    if (this.moAttributes == null)
                    {
                        this.moAttributes = new CAttributes();
                        // Each entry gives the owning table, two names and a query data type. The
                        // names must agree with the column list in the tblWorkitems SELECT used by
                        // ParseFilter and the GetWorkItem methods.
                        this.moAttributes.Add("tblWorkitems", "WorkitemID", "WorkitemID", EnumQueryDataType.dtLong);
                        this.moAttributes.Add("tblWorkitems", "ResourceID", "ResourceID", EnumQueryDataType.dtText);
                        this.moAttributes.Add("tblWorkitems", "ResourceType", "ResourceType", EnumQueryDataType.dtText);
                        this.moAttributes.Add("tblWorkitems", "ResourceName", "ResourceName", EnumQueryDataType.dtText);
                        this.moAttributes.Add("tblWorkitems", "Subject", "Subject", EnumQueryDataType.dtText);
                        this.moAttributes.Add("tblWorkitems", "Note", "Note", EnumQueryDataType.dtMemo);
                        this.moAttributes.Add("tblWorkitems", "State", "State", EnumQueryDataType.dtBitMask);
                        this.moAttributes.Add("tblWorkitems", "FKActivityInstanceID", "FKActivityInstanceID", EnumQueryDataType.dtLookup);
                        this.moAttributes.Add("tblWorkitems", "WorkitemActivityInstanceType", "WorkitemActivityInstanceType", EnumQueryDataType.dtEnumerator);
                        this.moAttributes.Add("tblWorkitems", "FKProcInstanceID", "FKProcInstanceID", EnumQueryDataType.dtLookup);
                        this.moAttributes.Add("tblWorkitems", "AcknowledgedOn", "AcknowledgedOn", EnumQueryDataType.dtDateTime);
                        this.moAttributes.Add("tblWorkitems", "FinishedOn", "FinishedOn", EnumQueryDataType.dtDateTime);
                        this.moAttributes.Add("tblWorkitems", "CreatedOn", "CreatedOn", EnumQueryDataType.dtDateTime);
                        this.moAttributes.Add("tblWorkitems", "StartedOn", "StartedOn", EnumQueryDataType.dtDateTime);
                        this.moAttributes.Add("tblWorkitems", "TaskIndex", "TaskIndex", EnumQueryDataType.dtLong);
                        this.moAttributes.Add("tblWorkitems", "Priority", "Priority", EnumQueryDataType.dtEnumerator);
                        this.moAttributes.Add("tblWorkitems", "ScheduledStartTime", "ScheduledStartTime", EnumQueryDataType.dtDateTime);
                        this.moAttributes.Add("tblWorkitems", "ScheduledEndTime", "ScheduledEndTime", EnumQueryDataType.dtDateTime);
                        this.moAttributes.Add("tblWorkitems", "ScheduledTimeout", "ScheduledTimeout", EnumQueryDataType.dtDateTime);
                        this.moAttributes.Add("tblWorkitems", "DisplayMask", "DisplayMask", EnumQueryDataType.dtBitMask);
                        // FKActivityID lives on tblActivityInstance, so this set only fits queries
                        // that join that table, as every work item SELECT in this class does.
                        this.moAttributes.Add("tblActivityInstance", "FKActivityID", "FKActivityID", EnumQueryDataType.dtLong);
                    }

                    loReturn = this.moAttributes;

                    break;

                case "vWorkitemsProcess":
                    if (this.moWorkitemProcessView == null)
                    {
                        this.moWorkitemProcessView = new CAttributes();

                        // The first twenty-one entries repeat the tblWorkitems set exactly, so
                        // criteria and ordering on plain work item columns behave the same on the
                        // view.
                        this.moWorkitemProcessView.Add("tblWorkitems", "WorkitemID", "WorkitemID", EnumQueryDataType.dtLong);
                        this.moWorkitemProcessView.Add("tblWorkitems", "ResourceID", "ResourceID", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblWorkitems", "ResourceType", "ResourceType", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblWorkitems", "ResourceName", "ResourceName", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblWorkitems", "Subject", "Subject", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblWorkitems", "Note", "Note", EnumQueryDataType.dtMemo);
                        this.moWorkitemProcessView.Add("tblWorkitems", "State", "State", EnumQueryDataType.dtBitMask);
                        this.moWorkitemProcessView.Add("tblWorkitems", "FKActivityInstanceID", "FKActivityInstanceID", EnumQueryDataType.dtLookup);
                        this.moWorkitemProcessView.Add("tblWorkitems", "WorkitemActivityInstanceType", "WorkitemActivityInstanceType", EnumQueryDataType.dtEnumerator);
                        this.moWorkitemProcessView.Add("tblWorkitems", "FKProcInstanceID", "FKProcInstanceID", EnumQueryDataType.dtLookup);
                        this.moWorkitemProcessView.Add("tblWorkitems", "AcknowledgedOn", "AcknowledgedOn", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblWorkitems", "FinishedOn", "FinishedOn", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblWorkitems", "CreatedOn", "CreatedOn", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblWorkitems", "StartedOn", "StartedOn", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblWorkitems", "TaskIndex", "TaskIndex", EnumQueryDataType.dtLong);
                        this.moWorkitemProcessView.Add("tblWorkitems", "Priority", "Priority", EnumQueryDataType.dtEnumerator);
                        this.moWorkitemProcessView.Add("tblWorkitems", "ScheduledStartTime", "ScheduledStartTime", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblWorkitems", "ScheduledEndTime", "ScheduledEndTime", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblWorkitems", "ScheduledTimeout", "ScheduledTimeout", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblWorkitems", "DisplayMask", "DisplayMask", EnumQueryDataType.dtBitMask);
                        this.moWorkitemProcessView.Add("tblActivityInstance", "FKActivityID", "FKActivityID", EnumQueryDataType.dtLong);



                        // From here on, the third argument differs from the column wherever the
                        // view SELECT uses an AS alias. For example, DisplayName is exposed as
                        // ActivityName and FinishedOn as ActivityInstanceFinishedOn. This keeps
                        // the FinishedOn, CreatedOn and StartedOn columns of the three tables
                        // apart.
                        this.moWorkitemProcessView.Add("tblActivityInstance", "DisplayName", "ActivityName", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblActivityInstance", "ActivityNote", "ActivityNote", EnumQueryDataType.dtMemo);
                        this.moWorkitemProcessView.Add("tblActivityInstance", "ExtendedAttributes", "ExtendedAttributes", EnumQueryDataType.dtMemo);
                        this.moWorkitemProcessView.Add("tblActivityInstance", "FinishedOn", "ActivityInstanceFinishedOn", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblActivityInstance", "CreatedOn", "ActivityInstanceCreatedOn", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblActivityInstance", "StartedOn", "ActivityInstanceStartedOn", EnumQueryDataType.dtDateTime);

                        // Process instance columns reach the view through the join on
                        // FKProcInstanceID. Its State becomes ProcessInstanceState so it does not
                        // collide with the work item State.
                        this.moWorkitemProcessView.Add("tblProcessInstance", "ProcInstanceName", "ProcInstanceName", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "State", "ProcessInstanceState", EnumQueryDataType.dtBitMask);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "CreatorID", "CreatorID", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "CreatorType", "CreatorType", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "CreatorName", "CreatorName", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "FinishedOn", "ProcessInstanceFinishedOn", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "CreatedOn", "ProcessInstanceCreatedOn", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "StartedOn", "ProcessInstanceStartedOn", EnumQueryDataType.dtDateTime);

                        // Process definition columns come through the further join on
                        // tblProcessInstance.FKProcDefID.
                        this.moWorkitemProcessView.Add("tblProcessDef", "ProcessDefID", "ProcessDefID", EnumQueryDataType.dtLong);
                        this.moWorkitemProcessView.Add("tblProcessDef", "ProcDefName", "ProcDefName", EnumQueryDataType.dtText);
                    }

                    loReturn = this.moWorkitemProcessView;
                    break;
            }

            return loReturn;
        }

        /// <summary>
        /// Turns the XML query into complete SQL text. It starts with a fixed SELECT and FROM
        /// chosen by entity name. It then adds an optional WHERE built from the query criteria and
        /// an optional ORDER BY built from its order expressions, both resolved through
        /// GetAttributes. Parts that come out empty leave only spaces behind.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            string lsReturn = string.Empty;
            string lsFilter = string.Empty;
            string lsOrderBy = string.Empty;
            CAttribute loAttribute = null;

            // FromXML fills EntityName, Criteria and OrderBy, which the rest of the method reads.
            CQuery loQuery = new CQuery();
            // Load query
            loQuery.FromXML(psQueryXML);
            
            // An empty entity name falls into the work item branch, matching GetAttributes. For a
            // name that neither branch handles, the SELECT text stays empty and the attribute set
            // passed on below is null.
            if ((loQuery.EntityName == "tblWorkitems" || loQuery.EntityName == ""))
            {
                // Uses the same column list and join as GetWorkItemByID and its siblings. The
                // inner join leaves out any work item without a matching activity instance.
                lsReturn = " SELECT WorkitemID,ResourceID,ResourceType,resourceName,Subject,Note,tblWorkitems.State,FKActivityInstanceID,WorkitemActivityInstanceType,tblWorkitems.FKProcInstanceID,AcknowledgedOn,tblWorkitems.FinishedOn,tblWorkitems.CreatedOn,tblWorkitems.StartedOn,TaskIndex,tblWorkitems.Priority,tblWorkitems.ScheduledStartTime,tblWorkitems.ScheduledEndTime,tblWorkitems.ScheduledTimeout,tblWorkitems.DisplayMask,tblActivityInstance.FKActivityID " +
                            " FROM tblWorkitems INNER JOIN tblActivityInstance ON tblWorkitems.FKActivityInstanceID = tblActivityInstance.ActivityInstanceID ";
            }
            else if (loQuery.EntityName == "vWorkitemsProcess")
            {
                // Three inner joins link each work item to its activity instance, process instance
                // and process definition, so a work item missing any of those rows is left out.
                // The AS aliases here are the names registered for vWorkitemsProcess in
                // GetAttributes.
                lsReturn = " SELECT tblProcessDef.ProcessDefID, tblProcessDef.ProcDefName," +
                            " tblProcessInstance.ProcInstanceName, tblProcessInstance.State AS ProcessInstanceState, tblProcessInstance.CreatorID," +
                            " tblProcessInstance.CreatorType, tblProcessInstance.CreatorName, tblProcessInstance.FinishedOn AS ProcessInstanceFinishedOn," +
                            " tblProcessInstance.CreatedOn AS ProcessInstanceCreatedOn, tblProcessInstance.StartedOn AS ProcessInstanceStartedOn, " +
                            " tblActivityInstance.FKActivityID, tblActivityInstance.DisplayName AS ActivityName, tblActivityInstance.ExtendedAttributes, FKActivityInstanceID, " +
                            " tblActivityInstance.FinishedOn AS ActivityInstanceFinishedOn, tblActivityInstance.CreatedOn AS ActivityInstanceCreatedOn, tblActivityInstance.StartedOn AS ActivityInstanceStartedOn, " +
                            " tblWorkitems.FKProcInstanceID, WorkitemID, ResourceID, ResourceType, resourceName, Subject, tblWorkitems.Note AS Note, tblWorkitems.State AS State, WorkitemActivityInstanceType, AcknowledgedOn, tblWorkitems.FinishedOn AS FinishedOn, tblWorkitems.CreatedOn AS CreatedOn, tblWorkitems.StartedOn AS StartedOn, " +
                            " TaskIndex, tblWorkitems.Priority AS Priority, tblWorkitems.ScheduledStartTime AS ScheduledStartTime, tblWorkitems.ScheduledEndTime AS ScheduledEndTime, tblWorkitems.ScheduledTimeout AS ScheduledTimeout, tblWorkitems.DisplayMask AS DisplayMask, tblActivityInstance.ActivityNote " +
                            " FROM tblWorkitems INNER JOIN tblActivityInstance ON tblWorkitems.FKActivityInstanceID = tblActivityInstance.ActivityInstanceID " + 
                            " INNER JOIN tblProcessInstance ON tblWorkitems.FKProcInstanceID = tblProcessInstance.ProcInstanceID " + 
                            " INNER JOIN tblProcessDef ON tblProcessInstance.FKProcDefID = tblProcessDef.ProcessDefID ";
            }

            // Looked up once and used for both the criteria text and the ORDER BY, so both resolve
            // attribute names against the same set.
            CAttributes loEntityAttributes = this.GetAttributes(loQuery.EntityName);

            if (loQuery.Criteria != null)
            {
                CConditionToStringBuilder loBuilder = new CConditionToStringBuilder();
                // The builder receives the attribute set so criteria are rendered against the
                // matching columns. A result that is blank after trimming adds no WHERE at all.
                lsFilter = loBuilder.ToStringHashCode(loQuery.Criteria, loEntityAttributes);

                if (lsFilter.Trim().Length > 0)
                    lsFilter = " WHERE " + lsFilter;
            }

            // Order expressions are appended in the order given, each prefixed by a comma. An
            // attribute name that finds no attribute in the set is skipped rather than rejected.
            if (loQuery.OrderBy.Count > 0)
            {
                lsOrderBy = "";

                foreach (COrderExpression loOrderExpression in loQuery.OrderBy)
                {
                    string orderByAttrbuteName = loOrderExpression.AttributeName;
                    // DisplayName, compared case-insensitively, is redirected to ProcInstanceName,
                    // which is registered only in the vWorkitemsProcess set.
                    if (string.Compare(orderByAttrbuteName, "displayname", true) == 0)
                    {
                        orderByAttrbuteName = "ProcInstanceName";
                    }
                    loAttribute = loEntityAttributes.Item(orderByAttrbuteName);
                    if (loAttribute == null)
                        continue;

                    // Any sort order other than soAscending sorts descending. Example: if the
                    // Subject attribute carries alias tblWorkitems and schema name Subject, an
                    // ascending sort appends ",tblWorkitems.Subject ASC".
                    if (loOrderExpression.SortOrder == EnumSortOrder.soAscending)
                        lsOrderBy = lsOrderBy + "," + loAttribute.EntityAlias + "." + loAttribute.SchemaName + " ASC";
                    else
                        lsOrderBy = lsOrderBy + "," + loAttribute.EntityAlias + "." + loAttribute.SchemaName + " DESC";

                    loAttribute = null;
                }

                // If every expression was skipped, the string is still empty and no ORDER BY is
                // written. Otherwise Substring(1) drops the leading comma, so ",a ASC,b DESC"
                // becomes " ORDER BY  a ASC,b DESC".
                if (lsOrderBy.Trim().Length > 0)
                {
                    //Remove first ','
                    lsOrderBy = " " + lsOrderBy.Substring(1);
                    lsOrderBy = " ORDER BY " + lsOrderBy;
                }
            }

            // The spaces between parts keep the clauses apart even when the filter or ordering is
            // empty.
            return lsReturn + " " + lsFilter + " " + lsOrderBy;
        }

        /// <summary>
        /// Reads the stored State bit value, the same column ChangeWorkitemState writes, and
        /// converts the scalar result with Convert.ToInt32.
        /// </summary>
        public int GetCurrentState(int pWorkItemID)
        {
            string lsSQL = "SELECT State FROM tblWorkitems WHERE WorkitemID = " + pWorkItemID.ToString();
            return Convert.ToInt32(this.moConn.ExecuteScalar(lsSQL, "0"));
        }

        /// <summary>
        /// Returns the connection's iterator for this ID; the query matches no rows when the ID is
        /// absent or has no activity instance to join.
        /// </summary>
        public WkfHelper.IListIterator GetWorkItemByID(int WorkitemID)
        {
            string lsSQL = "SELECT WorkitemID,ResourceID,ResourceType,resourceName,Subject,Note,tblWorkitems.State,FKActivityInstanceID,WorkitemActivityInstanceType,tblWorkitems.FKProcInstanceID,AcknowledgedOn,tblWorkitems.FinishedOn,tblWorkitems.CreatedOn,tblWorkitems.StartedOn,TaskIndex,tblWorkitems.Priority,tblWorkitems.ScheduledStartTime,tblWorkitems.ScheduledEndTime,tblWorkitems.ScheduledTimeout,tblWorkitems.DisplayMask,tblActivityInstance.FKActivityID " +
                "FROM tblWorkitems INNER JOIN tblActivityInstance ON tblWorkitems.FKActivityInstanceID = tblActivityInstance.ActivityInstanceID ";
            lsSQL = lsSQL + " WHERE WorkitemID = " + WorkitemID.ToString();
            return this.moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Filters on tblWorkitems.FKProcInstanceID, so the argument is a process instance ID even
        /// though the parameter is called ProcessID.
        /// </summary>
        public WkfHelper.IListIterator GetWorkItemsForAProcess(int ProcessID)
        {
            string lsSQL = "SELECT WorkitemID,ResourceID,ResourceType,resourceName,Subject,Note,tblWorkitems.State,FKActivityInstanceID,WorkitemActivityInstanceType,tblWorkitems.FKProcInstanceID,AcknowledgedOn,tblWorkitems.FinishedOn,tblWorkitems.CreatedOn,tblWorkitems.StartedOn,TaskIndex,tblWorkitems.Priority,tblWorkitems.ScheduledStartTime,tblWorkitems.ScheduledEndTime,tblWorkitems.ScheduledTimeout,tblWorkitems.DisplayMask,tblActivityInstance.FKActivityID " +
                "FROM tblWorkitems INNER JOIN tblActivityInstance ON tblWorkitems.FKActivityInstanceID = tblActivityInstance.ActivityInstanceID ";
            lsSQL = lsSQL + " WHERE tblWorkitems.FKProcInstanceID = " + ProcessID.ToString();
            return this.moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Filters on FKActivityInstanceID, so TaskID is an activity instance ID. The columns and
        /// join are the same as in GetWorkItemByID.
        /// </summary>
        public WkfHelper.IListIterator GetWorkItemsForATask(int TaskID)
        {
            string lsSQL = "SELECT WorkitemID,ResourceID,ResourceType,resourceName,Subject,Note,tblWorkitems.State,FKActivityInstanceID,WorkitemActivityInstanceType,tblWorkitems.FKProcInstanceID,AcknowledgedOn,tblWorkitems.FinishedOn,tblWorkitems.CreatedOn,tblWorkitems.StartedOn,TaskIndex,tblWorkitems.Priority,tblWorkitems.ScheduledStartTime,tblWorkitems.ScheduledEndTime,tblWorkitems.ScheduledTimeout,tblWorkitems.DisplayMask,tblActivityInstance.FKActivityID " +
                "FROM tblWorkitems INNER JOIN tblActivityInstance ON tblWorkitems.FKActivityInstanceID = tblActivityInstance.ActivityInstanceID ";
            lsSQL = lsSQL + " WHERE FKActivityInstanceID = " + TaskID.ToString();
            return this.moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Entry point for queries described in XML. All SQL building happens in ParseFilter, and
        /// the connection only executes the result.
        /// </summary>
        public WkfHelper.IListIterator Load(string psQueryXML = "")
        {
            string sSQL = this.ParseFilter(psQueryXML);
            return this.moConn.Execute(sSQL);
        }

        /// <summary>
        /// Overwrites every column of one work item from a positional Params array and returns true
        /// when at least one row changed. The layout is: 0 State int; 1 CreatedOn, 2 FinishedOn and
        /// 3 AcknowledgedOn as DateTime; 4 to 8 ResourceID, ResourceType, ResourceName, Subject and
        /// Note as string. Then come 9 FKActivityInstanceID, 10 FKProcInstanceID and 11 TaskIndex
        /// as int; 12 StartedOn DateTime; 13 WorkitemActivityInstanceType int; 14 to 16 the
        /// scheduled times as DateTime; 17 Priority and 18 DisplayMask as int.
        /// </summary>
        public bool Update(int vWorkitemID, params object[] Params)
        {
            bool lbRes = false;

            // Each cast unboxes an object, so a value of another type, such as a long where an int
            // is expected, throws InvalidCastException. Fewer than nineteen elements throws
            // IndexOutOfRangeException. Both happen before any SQL runs.
            int vState = (int)Params[0];
            string vCreatedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[1]);
            string vFinishedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[2]);
            string vAcknowledgedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[3]);
            // A null string throws at Length. An empty one is written as SQL NULL, and anything
            // else becomes an N-prefixed Unicode literal after GetQuotedString. Example: an empty
            // Subject stores NULL, not an empty string.
            string vResourceID = (string)Params[4];
            if (vResourceID.Length > 0)
                vResourceID = "N'" + modGeneral.GetQuotedString(vResourceID, true) + "'";
            else
                vResourceID = "NULL";
            string vResourceType = (string)Params[5];
            if (vResourceType.Length > 0)
                vResourceType = "N'" + modGeneral.GetQuotedString(vResourceType, true) + "'";
            else
                vResourceType = "NULL";
            string vResourceName = (string)Params[6];
            if (vResourceName.Length > 0)
                vResourceName = "N'" + modGeneral.GetQuotedString(vResourceName, true) + "'";
            else
                vResourceName = "NULL";
            string vSubject = (string)Params[7];
            if (vSubject.Length > 0)
                vSubject = "N'" + modGeneral.GetQuotedString(vSubject, true) + "'";
            else
                vSubject = "NULL";
            string vNote = (string)Params[8];
            if (vNote.Length > 0)
                vNote = "N'" + modGeneral.GetQuotedString(vNote) + "'";
            else
                vNote = "NULL";
            int vFKActivityInstanceID = (int)Params[9];
            int vFKProcInstanceID = (int)Params[10];
            int vTaskIndex = (int)Params[11];
            string vStartedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[12]);
            int vWorkitemActivityInstanceType = (int)Params[13];
            string vScheduledStartTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[14]);
            string vScheduledEndTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[15]);
            string vScheduledTimeout = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[16]);
            int vPriority = (int)Params[17];
            int vDisplayMask = (int)Params[18];


            // Every column is written, so a caller changing one field must pass the current values
            // of all the others. WorkitemID itself appears only in the WHERE clause.
            string lsSQL = " UPDATE tblWorkitems SET " +
                " [ResourceID] = " + vResourceID +
                " ,[ResourceType] = " + vResourceType +
                " ,[ResourceName] = " + vResourceName +
                " ,[Subject] = " + vSubject +
                " ,[Note] = " + vNote +
                " ,[State] = " + vState +
                " ,[FKActivityInstanceID] = " + vFKActivityInstanceID +
                " ,[WorkitemActivityInstanceType] = " + vWorkitemActivityInstanceType +
                " ,[FKProcInstanceID] = " + vFKProcInstanceID +
                " ,[AcknowledgedOn] = " + vAcknowledgedOn +
                " ,[FinishedOn] = " + vFinishedOn +
                " ,[CreatedOn] = " + vCreatedOn +
                " ,[StartedOn] = " + vStartedOn +
                " ,[TaskIndex] = " + vTaskIndex +
                " ,[ScheduledStartTime] = " + vScheduledStartTime +
                " ,[ScheduledEndTime] = " + vScheduledEndTime +
                " ,[ScheduledTimeout] = " + vScheduledTimeout +
                " ,[Priority] = " + vPriority +
                " ,[DisplayMask] = " + vDisplayMask +
                " WHERE WorkitemID = " + vWorkitemID.ToString();

            // Same success rule as ChangeWorkitemState: any count above zero gives true.
            if (this.moConn.ExecuteNonQuery(lsSQL) > 0)
                lbRes = true;

            return lbRes;
        }

        /// <summary>
        /// Inserts a new work item from the same nineteen-element Params layout as Update. It
        /// returns the new WorkitemID, or -1 when the INSERT reports no rows. Exceptions propagate
        /// after the session is ended with false.
        /// </summary>
        public int Add(params object[] Params)
        {
            int liRes = 0;
            liRes = -1;

            // All casts and formatting happen before StartSession, so a malformed Params array
            // throws without a session being opened.
            int vState = (int)Params[0];
            string vCreatedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[1]);
            string vFinishedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[2]);
            string vAcknowledgedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[3]);
            string vResourceID = (string)Params[4];
            if (vResourceID.Length > 0)
                vResourceID = "N'" + modGeneral.GetQuotedString(vResourceID, true) + "'";
            else
                vResourceID = "NULL";
            string vResourceType = (string)Params[5];
            if (vResourceType.Length > 0)
                vResourceType = "N'" + modGeneral.GetQuotedString(vResourceType, true) + "'";
            else
                vResourceType = "NULL";
            string vResourceName = (string)Params[6];
            if (vResourceName.Length > 0)
                vResourceName = "N'" + modGeneral.GetQuotedString(vResourceName, true) + "'";
            else
                vResourceName = "NULL";
            string vSubject = (string)Params[7];
            if (vSubject.Length > 0)
                vSubject = "N'" + modGeneral.GetQuotedString(vSubject, true) + "'";
            else
                vSubject = "NULL";
            string vNote = (string)Params[8];
            if (vNote.Length > 0)
                vNote = "N'" + modGeneral.GetQuotedString(vNote, false) + "'";
            else
                vNote = "NULL";
            int vFKActivityInstanceID = (int)Params[9];
            int vFKProcInstanceID = (int)Params[10];
            int vTaskIndex = (int)Params[11];
            string vStartedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[12]);
            int vWorkitemActivityInstanceType = (int)Params[13];
            string vScheduledStartTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[14]);
            string vScheduledEndTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[15]);
            string vScheduledTimeout = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)Params[16]);
            int vPriority = (int)Params[17];
            int vDisplayMask = (int)Params[18];

            // The session spans both ID allocation and the INSERT, so both steps run inside the
            // same session and are closed together below.
            this.moConn.StartSession();
            try
            {
            // WorkitemID comes from GetNextID on the same connection rather than from the table,
            // and the INSERT below writes it explicitly.
            liRes = Convert.ToInt32(modGeneral.GetNextID(moConn, -10));

            string lsSQL = " INSERT INTO tblWorkitems " +
                " (WorkitemID,[ResourceID],[ResourceType],[ResourceName],[Subject],[Note],[State],[FKActivityInstanceID],WorkitemActivityInstanceType,[FKProcInstanceID],[AcknowledgedOn],[FinishedOn],[Createdon],[StartedOn],[TaskIndex],ScheduledStartTime,ScheduledEndTime,ScheduledTimeout,[Priority],DisplayMask) " +
                " VALUES (" + liRes.ToString() + "," + vResourceID + ", " + vResourceType + ", " + vResourceName + ", " + vSubject + ", " + vNote + ", " + vState + ", " + vFKActivityInstanceID + ", " + vWorkitemActivityInstanceType + ", " + vFKProcInstanceID + ", " + vAcknowledgedOn + ", " + vFinishedOn + ", " + vCreatedOn + ", " + vStartedOn + ", " + vTaskIndex + ", " + vScheduledStartTime + ", " + vScheduledEndTime + ", " + vScheduledTimeout + ", " + vPriority + ", " + vDisplayMask + ")";

            // A zero row count turns the result into -1, but the session is still ended with true
            // below, since only an exception reaches the catch.
            if (this.moConn.ExecuteNonQuery(lsSQL) == 0)
                liRes = -1;

            }
            catch
            {
                // The session is ended with false before the bare throw, which rethrows the
                // original exception with its stack trace kept.
                this.moConn.EndSession(false);
                throw;
            }
            this.moConn.EndSession(true);

            return liRes;
        }
    }
}
