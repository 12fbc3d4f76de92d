using System;
using WkfHelper;
using Renrato.Workflow.Common;

namespace wkfAccess
{
    /// <summary>
    /// Data provider of the workitems, table tblWorkitems (with the view vWorkitemsProcess over the
    /// activity instance, process instance and process definition).
    /// </summary>
    public class CWorkitemsDP : IWorkitemsDP, IDataSource
    {
        private const string SELECT_WORKITEMS = "SELECT WorkitemID,ResourceID,ResourceType,resourceName,Subject,Note,tblWorkitems.State,FKActivityInstanceID,WorkitemActivityInstanceType,tblWorkitems.FKProcInstanceID,AcknowledgedOn,tblWorkitems.FinishedOn,tblWorkitems.CreatedOn,tblWorkitems.StartedOn,TaskIndex,tblWorkitems.Priority,tblWorkitems.ScheduledStartTime,tblWorkitems.ScheduledEndTime,tblWorkitems.ScheduledTimeout,tblWorkitems.DisplayMask,tblActivityInstance.FKActivityID " +
            " FROM tblWorkitems INNER JOIN tblActivityInstance ON tblWorkitems.FKActivityInstanceID = tblActivityInstance.ActivityInstanceID ";

        private CConnection moConn;
        private CAttributes moAttributes;
        private CAttributes moWorkitemProcessView;

        public void Init(IConnection poConn)
        {
            moConn = (CConnection)poConn;
        }

        private static void AddWorkitemAttributes(CAttributes poAttributes)
        {
            poAttributes.Add("tblWorkitems", "WorkitemID", "WorkitemID", EnumQueryDataType.dtLong);
            poAttributes.Add("tblWorkitems", "ResourceID", "ResourceID", EnumQueryDataType.dtText);
            poAttributes.Add("tblWorkitems", "ResourceType", "ResourceType", EnumQueryDataType.dtText);
            poAttributes.Add("tblWorkitems", "ResourceName", "ResourceName", EnumQueryDataType.dtText);
            poAttributes.Add("tblWorkitems", "Subject", "Subject", EnumQueryDataType.dtText);
            poAttributes.Add("tblWorkitems", "Note", "Note", EnumQueryDataType.dtMemo);
            poAttributes.Add("tblWorkitems", "State", "State", EnumQueryDataType.dtBitMask);
            poAttributes.Add("tblWorkitems", "FKActivityInstanceID", "FKActivityInstanceID", EnumQueryDataType.dtLookup);
            poAttributes.Add("tblWorkitems", "WorkitemActivityInstanceType", "WorkitemActivityInstanceType", EnumQueryDataType.dtEnumerator);
            poAttributes.Add("tblWorkitems", "FKProcInstanceID", "FKProcInstanceID", EnumQueryDataType.dtLookup);
            poAttributes.Add("tblWorkitems", "AcknowledgedOn", "AcknowledgedOn", EnumQueryDataType.dtDateTime);
            poAttributes.Add("tblWorkitems", "FinishedOn", "FinishedOn", EnumQueryDataType.dtDateTime);
            poAttributes.Add("tblWorkitems", "CreatedOn", "CreatedOn", EnumQueryDataType.dtDateTime);
            poAttributes.Add("tblWorkitems", "StartedOn", "StartedOn", EnumQueryDataType.dtDateTime);
            poAttributes.Add("tblWorkitems", "TaskIndex", "TaskIndex", EnumQueryDataType.dtLong);
            poAttributes.Add("tblWorkitems", "Priority", "Priority", EnumQueryDataType.dtEnumerator);
            poAttributes.Add("tblWorkitems", "ScheduledStartTime", "ScheduledStartTime", EnumQueryDataType.dtDateTime);
            poAttributes.Add("tblWorkitems", "ScheduledEndTime", "ScheduledEndTime", EnumQueryDataType.dtDateTime);
            poAttributes.Add("tblWorkitems", "ScheduledTimeout", "ScheduledTimeout", EnumQueryDataType.dtDateTime);
            poAttributes.Add("tblWorkitems", "DisplayMask", "DisplayMask", EnumQueryDataType.dtBitMask);
            poAttributes.Add("tblActivityInstance", "FKActivityID", "FKActivityID", EnumQueryDataType.dtLong);
        }

        private CAttributes GetAttributes(string psViewName)
        {
            CAttributes loReturn = null;

            switch (psViewName)
            {
                case "tblWorkitems":
                    if (moAttributes == null)
                    {
                        moAttributes = new CAttributes();
                        AddWorkitemAttributes(moAttributes);
                    }
                    loReturn = moAttributes;
                    break;

                case "vWorkitemsProcess":
                    if (moWorkitemProcessView == null)
                    {
                        moWorkitemProcessView = new CAttributes();
                        AddWorkitemAttributes(moWorkitemProcessView);

                        moWorkitemProcessView.Add("tblActivityInstance", "DisplayName", "ActivityName", EnumQueryDataType.dtText);
                        moWorkitemProcessView.Add("tblActivityInstance", "ActivityNote", "ActivityNote", EnumQueryDataType.dtMemo);
                        moWorkitemProcessView.Add("tblActivityInstance", "ExtendedAttributes", "ExtendedAttributes", EnumQueryDataType.dtMemo);
                        moWorkitemProcessView.Add("tblActivityInstance", "FinishedOn", "ActivityInstanceFinishedOn", EnumQueryDataType.dtDateTime);
                        moWorkitemProcessView.Add("tblActivityInstance", "CreatedOn", "ActivityInstanceCreatedOn", EnumQueryDataType.dtDateTime);
                        moWorkitemProcessView.Add("tblActivityInstance", "StartedOn", "ActivityInstanceStartedOn", EnumQueryDataType.dtDateTime);

                        moWorkitemProcessView.Add("tblProcessInstance", "ProcInstanceName", "ProcInstanceName", EnumQueryDataType.dtText);
                        moWorkitemProcessView.Add("tblProcessInstance", "State", "ProcessInstanceState", EnumQueryDataType.dtBitMask);
                        moWorkitemProcessView.Add("tblProcessInstance", "CreatorID", "CreatorID", EnumQueryDataType.dtText);
                        moWorkitemProcessView.Add("tblProcessInstance", "CreatorType", "CreatorType", EnumQueryDataType.dtText);
                        moWorkitemProcessView.Add("tblProcessInstance", "CreatorName", "CreatorName", EnumQueryDataType.dtText);
                        moWorkitemProcessView.Add("tblProcessInstance", "FinishedOn", "ProcessInstanceFinishedOn", EnumQueryDataType.dtDateTime);
                        moWorkitemProcessView.Add("tblProcessInstance", "CreatedOn", "ProcessInstanceCreatedOn", EnumQueryDataType.dtDateTime);
                        moWorkitemProcessView.Add("tblProcessInstance", "StartedOn", "ProcessInstanceStartedOn", EnumQueryDataType.dtDateTime);

                        moWorkitemProcessView.Add("tblProcessDef", "ProcessDefID", "ProcessDefID", EnumQueryDataType.dtLong);
                        moWorkitemProcessView.Add("tblProcessDef", "ProcDefName", "ProcDefName", EnumQueryDataType.dtText);
                    }
                    loReturn = moWorkitemProcessView;
                    break;
            }

            return loReturn;
        }

        private string ParseFilter(string psQueryXML)
        {
            string lsReturn = string.Empty;
            string lsFilter = string.Empty;
            string lsOrderBy = string.Empty;
            CAttribute loAttribute = null;

            CQuery loQuery = new CQuery();
            loQuery.FromXML(psQueryXML);

            if (loQuery.EntityName == "tblWorkitems" || loQuery.EntityName == "")
            {
                lsReturn = SELECT_WORKITEMS;
            }
            else if (loQuery.EntityName == "vWorkitemsProcess")
            {
                // Jet wants every join but the last in parentheses.
                lsReturn = " SELECT tblProcessDef.ProcessDefID, tblProcessDef.ProcDefName," +
                            " tblProcessInstance.ProcInstanceName, tblProcessInstance.State AS ProcessInstanceState, tblProcessInstance.CreatorID," +
                            " tblProcessInstance.CreatorType, tblProcessInstance.CreatorName, tblProcessInstance.FinishedOn AS ProcessInstanceFinishedOn," +
                            " tblProcessInstance.CreatedOn AS ProcessInstanceCreatedOn, tblProcessInstance.StartedOn AS ProcessInstanceStartedOn, " +
                            " tblActivityInstance.FKActivityID, tblActivityInstance.DisplayName AS ActivityName, tblActivityInstance.ExtendedAttributes, FKActivityInstanceID, " +
                            " tblActivityInstance.FinishedOn AS ActivityInstanceFinishedOn, tblActivityInstance.CreatedOn AS ActivityInstanceCreatedOn, tblActivityInstance.StartedOn AS ActivityInstanceStartedOn, " +
                            " tblWorkitems.FKProcInstanceID, WorkitemID, ResourceID, ResourceType, resourceName, Subject, tblWorkitems.Note AS Note, tblWorkitems.State AS State, WorkitemActivityInstanceType, AcknowledgedOn, tblWorkitems.FinishedOn AS FinishedOn, tblWorkitems.CreatedOn AS CreatedOn, tblWorkitems.StartedOn AS StartedOn, " +
                            " TaskIndex, tblWorkitems.Priority AS Priority, tblWorkitems.ScheduledStartTime AS ScheduledStartTime, tblWorkitems.ScheduledEndTime AS ScheduledEndTime, tblWorkitems.ScheduledTimeout AS ScheduledTimeout, tblWorkitems.DisplayMask AS DisplayMask, tblActivityInstance.ActivityNote " +
                            " FROM ((tblWorkitems INNER JOIN tblActivityInstance ON tblWorkitems.FKActivityInstanceID = tblActivityInstance.ActivityInstanceID) " +
                            " INNER JOIN tblProcessInstance ON tblWorkitems.FKProcInstanceID = tblProcessInstance.ProcInstanceID) " +
                            " INNER JOIN tblProcessDef ON tblProcessInstance.FKProcDefID = tblProcessDef.ProcessDefID ";
            }

            CAttributes loEntityAttributes = GetAttributes(loQuery.EntityName == "" ? "tblWorkitems" : loQuery.EntityName);

            if (loQuery.Criteria != null)
            {
                CConditionToStringBuilder loBuilder = new CConditionToStringBuilder();
                lsFilter = loBuilder.ToStringHashCode(loQuery.Criteria, loEntityAttributes);
                if (lsFilter.Trim().Length > 0)
                    lsFilter = " WHERE " + lsFilter;
            }

            if (loQuery.OrderBy.Count > 0)
            {
                foreach (COrderExpression loOrderExpression in loQuery.OrderBy)
                {
                    string lsAttributeName = loOrderExpression.AttributeName;
                    if (string.Compare(lsAttributeName, "displayname", true) == 0)
                    {
                        lsAttributeName = "ProcInstanceName";
                    }
                    loAttribute = loEntityAttributes.Item(lsAttributeName);
                    if (loAttribute == null)
                        continue;

                    if (loOrderExpression.SortOrder == EnumSortOrder.soAscending)
                        lsOrderBy = lsOrderBy + "," + loAttribute.EntityAlias + "." + loAttribute.SchemaName + " ASC";
                    else
                        lsOrderBy = lsOrderBy + "," + loAttribute.EntityAlias + "." + loAttribute.SchemaName + " DESC";
                }

                if (lsOrderBy.Length > 0)
                    lsOrderBy = " ORDER BY " + lsOrderBy.Substring(1);
            }

            return lsReturn + " " + lsFilter + " " + lsOrderBy;
        }

        public bool ChangeWorkitemState(int pWorkItemID, int pState, int pSubState, bool pPreserveOldState = false)
        {
            string lsSQL;
            if (!pPreserveOldState)
                lsSQL = "UPDATE tblWorkitems SET [State] = ?";
            else
                lsSQL = "UPDATE tblWorkitems SET [State] = [State] + ?";

            if (((pState & (int)EnumActivityState.CaseState) == (int)EnumActivityState.CaseState) &&
                ((pSubState & (int)EnumCaseState.Started) == (int)EnumCaseState.Started))
            {
                DateTime ldtNow = DateTime.Now;
                return moConn.ExecuteNonQuery(lsSQL + " ,StartedOn = ? ,AcknowledgedOn = ? WHERE WorkitemID = ?", pSubState, ldtNow, ldtNow, pWorkItemID) > 0;
            }
            else if ((pState & 134217728) == 134217728)
            {
                return moConn.ExecuteNonQuery(lsSQL + " ,FinishedOn = ? WHERE WorkitemID = ?", pSubState, DateTime.Now, pWorkItemID) > 0;
            }
            return moConn.ExecuteNonQuery(lsSQL + " WHERE WorkitemID = ?", pSubState, pWorkItemID) > 0;
        }

        public bool Delete(int piWorkitemID)
        {
            moConn.ExecuteNonQuery("DELETE FROM tblWorkitems WHERE WorkitemID = ?", piWorkitemID);
            return true;
        }

        public int GetCurrentState(int pWorkItemID)
        {
            return Convert.ToInt32(moConn.ExecuteScalar("SELECT State FROM tblWorkitems WHERE WorkitemID = ?", "0", pWorkItemID));
        }

        public IListIterator GetWorkItemByID(int piWorkitemID)
        {
            return moConn.Execute(SELECT_WORKITEMS + " WHERE WorkitemID = ?", piWorkitemID);
        }

        public IListIterator GetWorkItemsForAProcess(int piProcessID)
        {
            return moConn.Execute(SELECT_WORKITEMS + " WHERE tblWorkitems.FKProcInstanceID = ?", piProcessID);
        }

        public IListIterator GetWorkItemsForATask(int piTaskID)
        {
            return moConn.Execute(SELECT_WORKITEMS + " WHERE FKActivityInstanceID = ?", piTaskID);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            return moConn.Execute(ParseFilter(psQueryXML));
        }

        // Params: state, created, finished, acknowledged, resource id, resource type, resource name,
        // subject, note, activity instance id, process instance id, task index, started, workitem
        // activity instance type, scheduled start, scheduled end, scheduled timeout, priority, display mask.
        private static object[] GetValues(object[] Params)
        {
            return new object[] {
                modGeneral.NullIfEmpty(Params[4]), modGeneral.NullIfEmpty(Params[5]), modGeneral.NullIfEmpty(Params[6]), modGeneral.NullIfEmpty(Params[7]), modGeneral.NullIfEmpty(Params[8]),
                (int)Params[0], (int)Params[9], (int)Params[13], (int)Params[10],
                (DateTime)Params[3], (DateTime)Params[2], (DateTime)Params[1], (DateTime)Params[12], (int)Params[11],
                (DateTime)Params[14], (DateTime)Params[15], (DateTime)Params[16], (int)Params[17], (int)Params[18] };
        }

        public bool Update(int piWorkitemID, params object[] Params)
        {
            object[] laValues = GetValues(Params);
            object[] laUpdate = new object[laValues.Length + 1];
            laValues.CopyTo(laUpdate, 0);
            laUpdate[laValues.Length] = piWorkitemID;

            string lsSQL = "UPDATE tblWorkitems SET [ResourceID] = ?,[ResourceType] = ?,[ResourceName] = ?,[Subject] = ?,[Note] = ?,[State] = ?," +
                "[FKActivityInstanceID] = ?,[WorkitemActivityInstanceType] = ?,[FKProcInstanceID] = ?,[AcknowledgedOn] = ?,[FinishedOn] = ?," +
                "[CreatedOn] = ?,[StartedOn] = ?,[TaskIndex] = ?,[ScheduledStartTime] = ?,[ScheduledEndTime] = ?,[ScheduledTimeout] = ?," +
                "[Priority] = ?,[DisplayMask] = ? WHERE WorkitemID = ?";
            return moConn.ExecuteNonQuery(lsSQL, laUpdate) > 0;
        }

        public int Add(params object[] Params)
        {
            object[] laValues = GetValues(Params);
            object[] laInsert = new object[laValues.Length + 1];

            moConn.StartSession();
            int liResult;
            try
            {
            liResult = Convert.ToInt32(modGeneral.GetNextID(moConn, -10));
            laInsert[0] = liResult;
            laValues.CopyTo(laInsert, 1);

            string lsSQL = "INSERT INTO tblWorkitems (WorkitemID,[ResourceID],[ResourceType],[ResourceName],[Subject],[Note],[State],[FKActivityInstanceID]," +
                "WorkitemActivityInstanceType,[FKProcInstanceID],[AcknowledgedOn],[FinishedOn],[CreatedOn],[StartedOn],[TaskIndex],ScheduledStartTime," +
                "ScheduledEndTime,ScheduledTimeout,[Priority],DisplayMask) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
            if (moConn.ExecuteNonQuery(lsSQL, laInsert) == 0)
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
    }
}
