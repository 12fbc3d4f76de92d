/*
 * Stores and reads workflow workitem rows in a MySQL database. Each method builds its SQL
 * statement as text and runs it through the IConnection that Init stores in moConn, so Init must
 * be called before any other member. Load passes query XML to ParseFilter, which picks a SELECT
 * for the requested entity and uses the attribute map from GetAttributes to turn the query's
 * criteria and sort orders into WHERE and ORDER BY clauses. Add and Update take the same nineteen
 * positional values in the same order, and Add runs its ID allocation and its INSERT inside one
 * connection session.
 */
using System;
using WkfHelper;
using Renrato.Workflow.Common;
using System.Data;

namespace wkfmysql
{
    /// <summary>
    /// Data provider for workitems. It serves both the workitem interface (ID lookups, state
    /// changes, insert, update, delete) and the generic data-source role through Load. Query
    /// results come back as the IListIterator returned by the connection's Execute.
    /// </summary>
    public class CWorkitemsDP: WkfHelper.IWorkitemsDP, IDataSource
	{
        /// <summary>
        /// Connection set by Init and used by every query and command. No member checks it for
        /// null.
        /// </summary>
        private IConnection moConn;
        /// <summary>
        /// Attribute map for the "tblWorkitems" entity (also used for an empty entity name).
        /// GetAttributes builds it on first use and then reuses it for the life of this instance.
        /// </summary>
        private Renrato.Workflow.Common.CAttributes moAttributes;
        /// <summary>
        /// Attribute map for the "vWorkitemsProcess" entity. GetAttributes builds it on first use
        /// and then reuses it, like moAttributes.
        /// </summary>
        private Renrato.Workflow.Common.CAttributes moWorkitemProcessView;

        /// <summary>
        /// Holds the OLE Automation base date (FromOADate of zero).
        /// </summary>
        private DateTime DEFAULT_DATE = DateTime.FromOADate(0);

        /// <summary>
        /// Stores the connection that every later call runs its SQL through. Call it once before
        /// Load, Add, Update or any other member.
        /// </summary>
        public void Init(IConnection poConn) 
        {
            //assign member
            this.moConn = poConn;
        }

        #region "Private Functions"
        /// <summary>
        /// Returns the cached attribute map for a view name, building it on the first request.
        /// "tblWorkitems" and "" share one map, and "vWorkitemsProcess" has its own. Any other name
        /// returns null. ParseFilter passes the map to the criteria builder and looks up sort
        /// attributes in it by name.
        /// </summary>
        private CAttributes GetAttributes(string psViewName)
        {
            Renrato.Workflow.Common.CAttributes oTmp = null;
            switch (psViewName)
            {
                case "tblWorkitems":
                case "":
                    // The map is built only when still null, so the Add calls below run at most
                    // once per instance.
                    if (this.moAttributes == null)
                    {
                        this.moAttributes = new Renrato.Workflow.Common.CAttributes();
                        
                        // Each entry gives the owning table, the column in that table, the name
                        // the SELECT exposes it under, and the value type the criteria builder
                        // works with. For tblWorkitems the column and exposed name are the same.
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
                        
                        // FKActivityID belongs to the joined activity-instance row, because
                        // ParseFilter's tblWorkitems SELECT joins tblActivityInstance and returns
                        // tblActivityInstance.FKActivityID.
                        this.moAttributes.Add("tblActivityInstance", "FKActivityID", "FKActivityID", EnumQueryDataType.dtLong);

                    }
                    oTmp = this.moAttributes;
                    break;
                case "vWorkitemsProcess":
                    if (this.moWorkitemProcessView == null)
                    {
                        this.moWorkitemProcessView = new Renrato.Workflow.Common.CAttributes();

                        // The first twenty-one entries repeat the tblWorkitems map, so both views
                        // filter and sort workitem columns the same way.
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
                        // The column and exposed names differ here, matching
                        // "tblActivityInstance.DisplayName AS ActivityName" in the
                        // vWorkitemsProcess SELECT. The timestamp entries below get prefixed names
                        // for the same reason.
                        this.moWorkitemProcessView.Add("tblActivityInstance", "DisplayName", "ActivityName", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblActivityInstance", "ActivityNote", "ActivityNote", EnumQueryDataType.dtMemo);
                        this.moWorkitemProcessView.Add("tblActivityInstance", "ExtendedAttributes", "ExtendedAttributes", EnumQueryDataType.dtMemo);
                        this.moWorkitemProcessView.Add("tblActivityInstance", "FinishedOn", "ActivityInstanceFinishedOn", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblActivityInstance", "CreatedOn", "ActivityInstanceCreatedOn", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblActivityInstance", "StartedOn", "ActivityInstanceStartedOn", EnumQueryDataType.dtDateTime);

                        // Process-instance columns whose names also exist on tblWorkitems (State,
                        // FinishedOn, CreatedOn, StartedOn) are exposed with a ProcessInstance
                        // prefix. This keeps them apart from the workitem columns of the same
                        // name.
                        this.moWorkitemProcessView.Add("tblProcessInstance", "ProcInstanceName", "ProcInstanceName", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "State", "ProcessInstanceState", EnumQueryDataType.dtBitMask);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "CreatorID", "CreatorID", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "CreatorType", "CreatorType", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "CreatorName", "CreatorName", EnumQueryDataType.dtText);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "FinishedOn", "ProcessInstanceFinishedOn", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "CreatedOn", "ProcessInstanceCreatedOn", EnumQueryDataType.dtDateTime);
                        this.moWorkitemProcessView.Add("tblProcessInstance", "StartedOn", "ProcessInstanceStartedOn", EnumQueryDataType.dtDateTime);


                        this.moWorkitemProcessView.Add("tblProcessDef", "ProcessDefID", "ProcessDefID", EnumQueryDataType.dtLong);
                        this.moWorkitemProcessView.Add("tblProcessDef", "ProcDefName", "ProcDefName", EnumQueryDataType.dtText);
                        
                    }
                    oTmp = this.moWorkitemProcessView;
                    break;
            }
            return oTmp;
        }

        /// <summary>
        /// Turns query XML into a full SELECT statement: base query for the entity, then an
        /// optional WHERE from the criteria, then an optional ORDER BY from the sort list. For an
        /// entity name other than the two handled here, sQuery stays empty and GetAttributes
        /// returns null.
        /// </summary>
        private string ParseFilter(string psQueryXML)
		{
			
			string sQuery = string.Empty;
			
            //from
            string sJoin = string.Empty;

            //where
            string sFilter = string.Empty;

            //orderby
            string sOrderBy = string.Empty;
            
            CAttribute oAttribute = null;
			CQuery oQuery = new CQuery();

			// EntityName, Criteria and OrderBy are all read from oQuery after this call, so it
			// must come first.
			oQuery.FromXML(psQueryXML);

            // An empty entity name is treated like "tblWorkitems", matching the shared case in
            // GetAttributes.
            if (oQuery.EntityName == "tblWorkitems" || oQuery.EntityName == "")
            {
                sQuery = " SELECT WorkitemID,ResourceID,ResourceType,resourceName,`Subject`,Note,tblWorkitems.State,FKActivityInstanceID,WorkitemActivityInstanceType,tblWorkitems.FKProcInstanceID,AcknowledgedOn,tblWorkitems.FinishedOn,tblWorkitems.CreatedOn,tblWorkitems.StartedOn,TaskIndex,tblWorkitems.Priority,tblWorkitems.ScheduledStartTime,tblWorkitems.ScheduledEndTime,tblWorkitems.ScheduledTimeout,tblWorkitems.DisplayMask,tblActivityInstance.FKActivityID " +
                          " FROM tblWorkitems INNER JOIN tblActivityInstance ON tblWorkitems.FKActivityInstanceID = tblActivityInstance.ActivityInstanceID ";
            }
            else if (oQuery.EntityName == "vWorkitemsProcess")
            {
                // Joins workitem, activity instance, process instance and process definition.
                // Inner joins mean a workitem is listed only when all three parent rows exist.
                // Columns that share a name across tables are aliased to the names registered for
                // this view in GetAttributes.
                sQuery = " SELECT tblProcessDef.ProcessDefID, tblProcessDef.ProcDefName, " +
                        " tblProcessInstance.ProcInstanceName, tblProcessInstance.State AS ProcessInstanceState, tblProcessInstance.CreatorID, tblProcessInstance.CreatorType, tblProcessInstance.CreatorName, tblProcessInstance.FinishedOn AS ProcessInstanceFinishedOn, tblProcessInstance.CreatedOn AS ProcessInstanceCreatedOn, tblProcessInstance.StartedOn AS ProcessInstanceStartedOn, " +
                        " tblActivityInstance.FKActivityID, tblActivityInstance.DisplayName AS ActivityName, tblActivityInstance.ExtendedAttributes, FKActivityInstanceID, " +
                        " tblActivityInstance.FinishedOn AS ActivityInstanceFinishedOn, tblActivityInstance.CreatedOn AS ActivityInstanceCreatedOn, tblActivityInstance.StartedOn AS ActivityInstanceStartedOn, " +
                        " tblWorkitems.FKProcInstanceID, WorkitemID, ResourceID, ResourceType, resourceName, Subject, tblWorkitems.Note AS Note, tblWorkitems.State AS State, WorkitemActivityInstanceType, AcknowledgedOn, tblWorkitems.FinishedOn AS FinishedOn, tblWorkitems.CreatedOn AS CreatedOn, tblWorkitems.StartedOn AS StartedOn, " +
                        " TaskIndex, tblWorkitems.Priority AS Priority, tblWorkitems.ScheduledStartTime AS ScheduledStartTime, tblWorkitems.ScheduledEndTime AS ScheduledEndTime, tblWorkitems.ScheduledTimeout AS ScheduledTimeout, tblWorkitems.DisplayMask AS DisplayMask, tblActivityInstance.ActivityNote " +
                        " FROM tblWorkitems INNER JOIN tblActivityInstance ON tblWorkitems.FKActivityInstanceID = tblActivityInstance.ActivityInstanceID " +
                        " INNER JOIN tblProcessInstance ON tblWorkitems.FKProcInstanceID = tblProcessInstance.ProcInstanceID " +
                        " INNER JOIN tblProcessDef ON tblProcessInstance.FKProcDefID = tblProcessDef.ProcessDefID ";
            }
            // Fetches the map for the same entity name as the SELECT above, so the names used in
            // criteria and sort orders resolve against the columns that SELECT exposes.
            Renrato.Workflow.Common.CAttributes oAttributes = GetAttributes(oQuery.EntityName);

            if(oQuery.Criteria != null)
			{
                CConditionToStringBuilder oBuilder = new CConditionToStringBuilder();
                // The builder turns the criteria tree into condition text using the attribute map.
                // WHERE is added only when that text is not blank, so an empty criteria set leaves
                // sFilter empty.
                sFilter = oBuilder.ToStringHashCode(oQuery.Criteria, oAttributes);

				if(sFilter.Trim().Length != 0)
				{
					sFilter = " WHERE " + sFilter;
				}
			
			}
			
			//If there are sort orders, then generate Orderby string
			if(oQuery.OrderBy.Count > 0)
			{

                sOrderBy = "";

				foreach(COrderExpression oOrderExpr in oQuery.OrderBy)
				{
                    // A sort on "displayname", matched case-insensitively, is redirected to
                    // ProcInstanceName, an attribute registered only in the vWorkitemsProcess map.
                    string sAttrName = oOrderExpr.AttributeName;
                    // handle the displayname case
                    if (String.Compare(sAttrName, "displayname", true) == 0)
                    {
                        sAttrName = "ProcInstanceName";
                    }
                    // Item looks up the attribute by its exposed name. The EntityAlias and
                    // SchemaName of the result form the column reference written into ORDER BY.
                    oAttribute = oAttributes.Item(sAttrName);

                    if (oOrderExpr.SortOrder == EnumSortOrder.soAscending)
                    {
                        // Each term is prefixed with a comma. For two sort expressions, one
                        // ascending and one descending, sOrderBy becomes ",alias.colA
                        // ASC,alias.colB DESC".
                        sOrderBy = sOrderBy + "," + oAttribute.EntityAlias + "." + oAttribute.SchemaName + " ASC";
                    }
                    else
                    {
                        sOrderBy = sOrderBy + "," + oAttribute.EntityAlias + "." + oAttribute.SchemaName + " DESC";
                    }

					oAttribute = null;
				
				}

				// Substring(1) drops the leading comma from the loop. Continuing the example, this
				// gives " ORDER BY  alias.colA ASC,alias.colB DESC".
				if(sOrderBy.Trim().Length != 0)
				{
					sOrderBy = " " + sOrderBy.Substring(1);
					sOrderBy = " ORDER BY " + sOrderBy;

				}
				
				
			}

			// Empty filter or sort parts only leave extra spaces between the clauses.
			return sQuery + " " + sFilter + " " + sOrderBy;
		}
       #endregion
        #region IWorkitemsDP Members

        /// <summary>
        /// Writes a new workitem State and stamps timestamps depending on pState. pSubState is the
        /// value written to State. pState is used only to choose which timestamps are set and is
        /// not stored. Returns true when at least one row was updated, so an unknown ID gives
        /// false.
        /// </summary>
        public bool ChangeWorkitemState(int pWorkItemID, int pState, int pSubState, bool pPreserveOldState = false)
        {
            bool blnRetVal = false;
            string sql = string.Empty;

            if (!pPreserveOldState)
            {
                sql = "UPDATE tblWorkitems SET `State` = " + pSubState.ToString();
            }
            else
            {
                // With pPreserveOldState the sub-state bits are ORed into the stored value. For
                // example, a stored State of 4 with pSubState 2 becomes 6, while without the flag
                // it becomes 2.
                sql = "UPDATE tblWorkitems SET `State` = `State` | " + pSubState.ToString();
            }

            // An open state with the started sub-state bit sets StartedOn and AcknowledgedOn to
            // the current time. This test runs first, so a pState carrying both open and close
            // bits takes this branch.
            if (((pState & (int)CWorkitem.EnumWorkitemState.sOpen) == (int)CWorkitem.EnumWorkitemState.sOpen) && ((pSubState & (int)CWorkitem.EnumSubWorkitemState.ssStarted) == (int)CWorkitem.EnumSubWorkitemState.ssStarted))
            {
                sql = sql + " ,StartedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now) + " ,AcknowledgedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);
            }
            else if ((pState & (int)CWorkitem.EnumWorkitemState.sClose) == (int)CWorkitem.EnumWorkitemState.sClose)
            {
                sql = sql + " ,FinishedOn = " + modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);
            }
            sql = sql + " WHERE WorkitemID = " + pWorkItemID.ToString();

            if ((this.moConn.ExecuteNonQuery(sql)) > 0)
            {
                blnRetVal = true;
            }
            return blnRetVal;
        }

        /// <summary>
        /// Removes the workitem row with the given ID. The row count from ExecuteNonQuery is
        /// ignored, so the result is true whether or not a row matched.
        /// </summary>
        public bool Delete(int piWorkitemID)
        {

            string sql = "DELETE FROM tblWorkitems WHERE WorkitemID = " + piWorkitemID.ToString();
            this.moConn.ExecuteNonQuery(sql);
           return true;
        }

        public Int32 GetCurrentState(int pWorkItemID)
        {
            // Reads the raw State column for one workitem.
            string sql = "SELECT State FROM tblWorkitems WHERE WorkitemID = " + pWorkItemID.ToString();
            // The string returned by ExecuteScalar (called with "0" as its second argument) is
            // parsed with Int32.Parse, which throws FormatException for text that is not an
            // integer.
            return Int32.Parse(this.moConn.ExecuteScalar(sql, "0"));
        }

        /// <summary>
        /// Returns the single workitem with this ID, using the same column list and join as the
        /// tblWorkitems SELECT in ParseFilter. A workitem whose activity-instance row is missing is
        /// not returned because of the inner join.
        /// </summary>
        public WkfHelper.IListIterator GetWorkItemByID(int piWorkitemID)
        {
            string sql = "SELECT WorkitemID,ResourceID,ResourceType,resourceName,Subject,Note,tblWorkitems.State,FKActivityInstanceID,WorkitemActivityInstanceType,tblWorkitems.FKProcInstanceID,AcknowledgedOn,tblWorkitems.FinishedOn,tblWorkitems.CreatedOn,tblWorkitems.StartedOn,TaskIndex,tblWorkitems.Priority,tblWorkitems.ScheduledStartTime,tblWorkitems.ScheduledEndTime,tblWorkitems.ScheduledTimeout,tblWorkitems.DisplayMask,tblActivityInstance.FKActivityID " +
                        " FROM tblWorkitems INNER JOIN tblActivityInstance ON tblWorkitems.FKActivityInstanceID = tblActivityInstance.ActivityInstanceID ";
            sql = sql + " WHERE WorkitemID = " + piWorkitemID.ToString();
            return this.moConn.Execute(sql);
        }

        /// <summary>
        /// Lists all workitems whose FKProcInstanceID equals piProcessID, with the same columns as
        /// GetWorkItemByID.
        /// </summary>
        public WkfHelper.IListIterator GetWorkItemsForAProcess(int piProcessID)
        {
            string sql = "SELECT WorkitemID,ResourceID,ResourceType,resourceName,Subject,Note,tblWorkitems.State,FKActivityInstanceID,WorkitemActivityInstanceType,tblWorkitems.FKProcInstanceID,AcknowledgedOn,tblWorkitems.FinishedOn,tblWorkitems.CreatedOn,tblWorkitems.StartedOn,TaskIndex,tblWorkitems.Priority,tblWorkitems.ScheduledStartTime,tblWorkitems.ScheduledEndTime,tblWorkitems.ScheduledTimeout,tblWorkitems.DisplayMask,tblActivityInstance.FKActivityID " +
                        " FROM tblWorkitems INNER JOIN tblActivityInstance ON tblWorkitems.FKActivityInstanceID = tblActivityInstance.ActivityInstanceID ";
            sql = sql + " WHERE tblWorkitems.FKProcInstanceID = " + piProcessID.ToString();
            return this.moConn.Execute(sql);
        }

        public WkfHelper.IListIterator GetWorkItemsForATask(int piTaskID)
        {
            string sql = "SELECT WorkitemID,ResourceID,ResourceType,resourceName,Subject,Note,tblWorkitems.State,FKActivityInstanceID,WorkitemActivityInstanceType,tblWorkitems.FKProcInstanceID,AcknowledgedOn,tblWorkitems.FinishedOn,tblWorkitems.CreatedOn,tblWorkitems.StartedOn,TaskIndex,tblWorkitems.Priority,tblWorkitems.ScheduledStartTime,tblWorkitems.ScheduledEndTime,tblWorkitems.ScheduledTimeout,tblWorkitems.DisplayMask,tblActivityInstance.FKActivityID " +
                        " FROM tblWorkitems INNER JOIN tblActivityInstance ON tblWorkitems.FKActivityInstanceID = tblActivityInstance.ActivityInstanceID ";
            // The "task" ID is compared with FKActivityInstanceID, so callers pass an
            // activity-instance ID here.
            sql = sql + " WHERE FKActivityInstanceID = " + piTaskID.ToString();
            return this.moConn.Execute(sql);
        }

        /// <summary>
        /// Runs the SELECT that ParseFilter builds from the query XML. With the default empty
        /// string, ParseFilter receives "" as its XML.
        /// </summary>
        public IListIterator Load(string psQueryXML = "")
        {

            string sQuery = ParseFilter(psQueryXML);

            return this.moConn.Execute(sQuery);

        }

        /// <summary>
        /// Overwrites every column of one workitem with the nineteen positional values. The order
        /// is: State, CreatedOn, FinishedOn, AcknowledgedOn, ResourceID, ResourceType,
        /// ResourceName, Subject, Note, FKActivityInstanceID, FKProcInstanceID, TaskIndex,
        /// StartedOn, WorkitemActivityInstanceType, ScheduledStartTime, ScheduledEndTime,
        /// ScheduledTimeout, Priority, DisplayMask. Returns true when at least one row changed.
        /// </summary>
        public bool Update(int pivWorkitemID, params Object[] poParams)
        {
            bool blnRetVal = false;
            // The (int) cast unboxes, so the element must be a boxed Int32. A boxed long or a null
            // throws here, as do non-DateTime values at the date positions.
            int viState = (int)poParams.GetValue(0);
            // Dates are converted to SQL literal text by ConvertDateTimeIntoSQLFormat and placed
            // in the statement without added quotes, so that helper's output is used as-is.
            string viCreatedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(1));
            string viFinishedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(2));
            string viAcknowledgedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(3));
            // String parameters must be non-null because Length is read directly. An empty string
            // is stored as SQL NULL, and any other value is passed through GetQuotedString and
            // wrapped in single quotes.
            string vsResourceID = (string)poParams.GetValue(4);
            if (vsResourceID.Length > 0)
            {
                vsResourceID = "'" + modGeneral.GetQuotedString(vsResourceID, true) + "'";
            }
            else
            {
                vsResourceID = "NULL";
            }
            string vsResourceType = (string)poParams.GetValue(5);
            if (vsResourceType.Length > 0)
            {
                vsResourceType = "'" + modGeneral.GetQuotedString(vsResourceType, true) + "'";
            }
            else
            {
                vsResourceType = "NULL";
            }
            string vsResourceName = (string)poParams.GetValue(6);
            if (vsResourceName.Length > 0)
            {
                vsResourceName = "'" + modGeneral.GetQuotedString(vsResourceName, true) + "'";
            }
            else
            {
                vsResourceName = "NULL";
            }
            string vsSubject = (string)poParams.GetValue(7);
            if (vsSubject.Length > 0)
            {
                vsSubject = "'" + modGeneral.GetQuotedString(vsSubject, true) + "'";
            }
            else
            {
                vsSubject = "NULL";
            }
            string vsNote = (string)poParams.GetValue(8);
            if (vsNote.Length > 0)
            {
                // Note is the only text value passed to GetQuotedString with false as the second
                // argument. The resource fields and Subject pass true.
                vsNote = "'" + modGeneral.GetQuotedString(vsNote, false) + "'";
            }
            else
            {
                vsNote = "NULL";
            }
            int viFKActivityInstanceID = (int)poParams.GetValue(9);
            int viFKProcessInstanceID = (int)poParams.GetValue(10);
            int viTaskIndex = (int)poParams.GetValue(11);
            string viStartedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(12));
            int viWorkitemActivityInstanceType = (int)poParams.GetValue(13);
            string viScheduledStartTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(14));
            string viScheduledEndTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(15));
            string viScheduledTimeout = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(16));
            int viNewPriority = (int)poParams.GetValue(17);
            int viDisplayMask = (int)poParams.GetValue(18);
            
            // Every column is set, so a caller changing one field must still pass the current
            // values of all the others. Otherwise they are overwritten, and empty strings become
            // NULL.
            string sql = " UPDATE tblWorkitems SET "
               + " `ResourceID` = " + vsResourceID + " "
               + " ,`ResourceType` = " + vsResourceType + " "
               + " ,`ResourceName` = " + vsResourceName + " "
               + " ,`Subject` = " + vsSubject + " "
               + " ,`Note` = " + vsNote + " "
               + " ,`State` = " + viState.ToString() + " "
               + " ,`FKActivityInstanceID` = " + viFKActivityInstanceID.ToString() + " "
               + " ,`WorkitemActivityInstanceType` = " + viWorkitemActivityInstanceType.ToString() + " "
               + " ,`FKProcInstanceID` = " + viFKProcessInstanceID.ToString() + " "
               + " ,`AcknowledgedOn` = " + viAcknowledgedOn + " "
               + " ,`FinishedOn` = " + viFinishedOn + " "
               + " ,`CreatedOn` = " + viCreatedOn + " "
               + " ,`StartedOn` = " + viStartedOn + " "
               + " ,`TaskIndex` = " + viTaskIndex.ToString() + " "
               + " ,`ScheduledStartTime` = " + viScheduledStartTime + " "
               + " ,`ScheduledEndTime` = " + viScheduledEndTime + " "
               + " ,`ScheduledTimeout` = " + viScheduledTimeout + " "
               + " ,`Priority` = " + viNewPriority.ToString() + " "
               + " ,`DisplayMask` = " + viDisplayMask.ToString() + " "
               + " WHERE WorkitemID = " + pivWorkitemID.ToString();

            // Success means the UPDATE reported at least one affected row.
            if ((this.moConn.ExecuteNonQuery(sql)) > 0)
            {
                blnRetVal = true;
            }
            return blnRetVal;
        }

        /// <summary>
        /// Inserts a new workitem from the same nineteen positional values as Update, in the same
        /// order. Returns the new WorkitemID, or -1 when the INSERT affects no rows. Parameter
        /// conversion runs before the session starts, so a bad value throws without opening a
        /// session.
        /// </summary>
        public int Add(params Object[] poParams)
        {
            int viWorkitemID = 0;

            viWorkitemID = -1;
            int viState = (int)poParams.GetValue(0);
            string viCreatedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(1));
            string viFinishedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(2));
            string viAcknowledgedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(3));
            string vsResourceID = (string)poParams.GetValue(4);
            if (vsResourceID.Length > 0)
            {
                vsResourceID = "'" + modGeneral.GetQuotedString(vsResourceID, true) + "'";
            }
            else
            {
                vsResourceID = "NULL";
            }
            string vsResourceType = (string)poParams.GetValue(5);
            if (vsResourceType.Length > 0)
            {
                vsResourceType = "'" + modGeneral.GetQuotedString(vsResourceType, true) + "'";
            }
            else
            {
                vsResourceType = "NULL";
            }
            string vsResourceName = (string)poParams.GetValue(6);
            if (vsResourceName.Length > 0)
            {
                vsResourceName = "'" + modGeneral.GetQuotedString(vsResourceName, true) + "'";
            }
            else
            {
                vsResourceName = "NULL";
            }
            string vsSubject = (string)poParams.GetValue(7);
            if (vsSubject.Length > 0)
            {
                vsSubject = "'" + modGeneral.GetQuotedString(vsSubject, true) + "'";
            }
            else
            {
                vsSubject = "NULL";
            }
            string vsNote = (string)poParams.GetValue(8);
            if (vsNote.Length > 0)
            {
                vsNote = "'" + modGeneral.GetQuotedString(vsNote, false) + "'";
            }
            else
            {
                vsNote = "NULL";
            }
            int viFKActivityInstanceID = (int)poParams.GetValue(9);
            int viFKProcessInstanceID = (int)poParams.GetValue(10);
            int viTaskIndex = (int)poParams.GetValue(11);
            string viStartedOn = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(12));
            int viWorkitemActivityInstanceType = (int)poParams.GetValue(13);
            string viScheduledStartTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(14));
            string viScheduledEndTime = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(15));
            string viScheduledTimeout = modGeneral.ConvertDateTimeIntoSQLFormat((DateTime)poParams.GetValue(16));
            int viNewPriority = (int)poParams.GetValue(17);
            int viDisplayMask = (int)poParams.GetValue(18);

            //start transaction
            this.moConn.StartSession();
            try
            {

            //get next instance ID
            viWorkitemID = Int32.Parse(modGeneral.GetNextID(moConn, (int)EnumResetPoint.rpOnNone));

            // The column list and the VALUES list are positional and must stay in the same order.
            // WorkitemID is written explicitly from the allocated ID.
            string sql = " INSERT INTO tblWorkitems "
                + " (WorkitemID,`ResourceID`,`ResourceType`,`ResourceName`,`Subject`,`Note`,`State`,`FKActivityInstanceID`,WorkitemActivityInstanceType,`FKProcInstanceID`,`AcknowledgedOn`,`FinishedOn`,`Createdon`,`StartedOn`,`TaskIndex`,ScheduledStartTime,ScheduledEndTime,ScheduledTimeout,`Priority`,DisplayMask)"
                + " VALUES ("
                + viWorkitemID.ToString() + ","
                + vsResourceID + ", "
                + vsResourceType + ", "
                + vsResourceName + ", "
                + vsSubject + ", "
                + vsNote + ", "
                + viState.ToString() + ", "
                + viFKActivityInstanceID.ToString() + ", "
                + viWorkitemActivityInstanceType.ToString() + ", "
                + viFKProcessInstanceID.ToString() + ", "
                + viAcknowledgedOn + ", "
                + viFinishedOn + ", "
                + viCreatedOn + ", "
                + viStartedOn + ", "
                + viTaskIndex.ToString() + ", "
                + viScheduledStartTime + ", "
                + viScheduledEndTime + ", "
                + viScheduledTimeout + ", "
                + viNewPriority.ToString() + ", "
                + viDisplayMask.ToString()
                + ")";

            // When no row is inserted the result falls back to -1. The session is still ended with
            // true below, because only an exception takes the false path.
            if ((this.moConn.ExecuteNonQuery(sql)) == 0)
            {
                viWorkitemID = -1;
            }
            }
            catch
            {
                // Any exception from ID allocation or the INSERT ends the session with false and
                // is rethrown unchanged to the caller.
                this.moConn.EndSession(false);
                throw;
            }
            // Reached only when no exception occurred. The session ends with true before the ID is
            // returned.
            this.moConn.EndSession(true);
            return viWorkitemID;

        }

     #endregion

    }
}
