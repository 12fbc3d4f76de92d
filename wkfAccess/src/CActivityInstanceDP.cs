using System;
using WkfHelper;
using Renrato.Workflow.Common;

namespace wkfAccess
{
    /// <summary>
    /// Data provider of the activity instances (tasks), table tblActivityInstance.
    /// </summary>
    public class CActivityInstanceDP : IActivityInstanceDP, IDataSource
    {
        private const string SELECT_TASKS = "SELECT tblActivityInstance.*,tblActivities.ActivityName FROM tblActivityInstance INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";

        private CConnection moConn;
        private CAttributes moAttributes;

        public void Init(IConnection poConn)
        {
            moConn = (CConnection)poConn;
        }

        private CAttributes GetAttributes()
        {
            if (moAttributes == null)
            {
                moAttributes = new CAttributes();
                moAttributes.Add("tblActivityInstance", "ActivityInstanceID", "ActivityInstanceID", EnumQueryDataType.dtLong);
                moAttributes.Add("tblActivityInstance", "State", "State", EnumQueryDataType.dtBitMask);
                moAttributes.Add("tblActivityInstance", "ScheduledStartTime", "ScheduledStartTime", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblActivityInstance", "ScheduledEndTime", "ScheduledEndTime", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblActivityInstance", "ScheduledTimeout", "ScheduledTimeout", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblActivityInstance", "DisplayName", "DisplayName", EnumQueryDataType.dtText);
                moAttributes.Add("tblActivityInstance", "FKActivityID", "FKActivityID", EnumQueryDataType.dtLookup);
                moAttributes.Add("tblActivityInstance", "FKProcInstanceID", "FKProcInstanceID", EnumQueryDataType.dtLookup);
                moAttributes.Add("tblActivityInstance", "ActivityType", "ActivityType", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblActivityInstance", "Min", "Min", EnumQueryDataType.dtText);
                moAttributes.Add("tblActivityInstance", "Max", "Max", EnumQueryDataType.dtText);
                moAttributes.Add("tblActivityInstance", "Threshold", "Threshold", EnumQueryDataType.dtText);
                moAttributes.Add("tblActivityInstance", "ActivityInstanceIndex", "ActivityInstanceIndex", EnumQueryDataType.dtText);
                moAttributes.Add("tblActivityInstance", "ActivityHandlerType", "ActivityHandlerType", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblActivityInstance", "Trigger", "Trigger", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblActivityInstance", "ExtendedAttributes", "ExtendedAttributes", EnumQueryDataType.dtMemo);
                moAttributes.Add("tblActivityInstance", "ResourceSet", "ResourceSet", EnumQueryDataType.dtMemo);
                moAttributes.Add("tblActivityInstance", "FinishedOn", "FinishedOn", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblActivityInstance", "CreatedOn", "CreatedOn", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblActivityInstance", "StartedOn", "StartedOn", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblActivityInstance", "FKPathInstanceID", "FKPathInstanceID", EnumQueryDataType.dtLookup);
                moAttributes.Add("tblActivityInstance", "FKSplitInstanceID", "FKSplitInstanceID", EnumQueryDataType.dtLookup);
                moAttributes.Add("tblActivityInstance", "FKThreadInstanceID", "FKThreadInstanceID", EnumQueryDataType.dtText);
                moAttributes.Add("tblActivityInstance", "FKActivityProcDefID", "FKActivityProcDefID", EnumQueryDataType.dtText);
                moAttributes.Add("tblActivityInstance", "Priority", "Priority", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblActivityInstance", "ActivityNote", "ActivityNote", EnumQueryDataType.dtMemo);
                moAttributes.Add("tblActivities", "ActivityName", "ActivityName", EnumQueryDataType.dtText);
            }
            return moAttributes;
        }

        private string ParseFilter(string psQueryXML)
        {
            string lsFilter = string.Empty;
            string lsOrderBy = string.Empty;
            CAttribute loAttribute = null;

            CQuery loQuery = new CQuery();
            loQuery.FromXML(psQueryXML);
            CAttributes loAttributes = GetAttributes();

            if (loQuery.Criteria != null)
            {
                CConditionToStringBuilder loBuilder = new CConditionToStringBuilder();
                lsFilter = loBuilder.ToStringHashCode(loQuery.Criteria, loAttributes);
                if (lsFilter.Trim().Length > 0)
                    lsFilter = " WHERE " + lsFilter;
            }

            if (loQuery.OrderBy.Count > 0)
            {
                foreach (COrderExpression loOrder in loQuery.OrderBy)
                {
                    loAttribute = loAttributes.Item(loOrder.AttributeName);
                    if (loOrder.SortOrder == EnumSortOrder.soAscending)
                        lsOrderBy = lsOrderBy + "," + loAttribute.EntityAlias + "." + loAttribute.SchemaName + " ASC";
                    else
                        lsOrderBy = lsOrderBy + "," + loAttribute.EntityAlias + "." + loAttribute.SchemaName + " DESC";
                }
                if (lsOrderBy.Length > 0)
                    lsOrderBy = " ORDER BY " + lsOrderBy.Substring(1);
            }
            return lsFilter + " " + lsOrderBy;
        }

        public bool Delete(int piActivityInstanceID)
        {
            moConn.ExecuteNonQuery("DELETE FROM tblActivityInstance WHERE ActivityInstanceID = ?", piActivityInstanceID);
            return true;
        }

        public int GetCurrentState(int pTaskID)
        {
            int liState = 0;
            int.TryParse(moConn.ExecuteScalar("SELECT State FROM tblActivityInstance WHERE ActivityInstanceID = ?", "0", pTaskID), out liState);
            return liState;
        }

        public IListIterator GetTaskByID(int piTaskID)
        {
            return moConn.Execute(SELECT_TASKS + " WHERE ActivityInstanceID = ?", piTaskID);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            return moConn.Execute(SELECT_TASKS + " " + ParseFilter(psQueryXML));
        }

        // Params: state, scheduled start, scheduled timeout, display name, activity id, process
        // instance id, handler type, activity type, max, min, threshold, trigger, extended attributes,
        // index, resource set, split instance id, path instance id, thread instance id, activity
        // definition GUID, scheduled end, created, started, finished, priority, note.
        private static object[] GetValues(object[] Params)
        {
            return new object[] {
                (int)Params[0], (DateTime)Params[1], (DateTime)Params[2], (string)Params[3], (int)Params[4], (int)Params[5],
                (int)Params[7], modGeneral.NullIfEmpty(Params[9]), modGeneral.NullIfEmpty(Params[8]), modGeneral.NullIfEmpty(Params[10]), (string)Params[13],
                (int)Params[6], (int)Params[11], modGeneral.NullIfEmpty(Params[12]), modGeneral.NullIfEmpty(Params[14]), (int)Params[15], (int)Params[16],
                (string)Params[17], (string)Params[18], (DateTime)Params[19], (DateTime)Params[20], (DateTime)Params[21],
                (DateTime)Params[22], (int)Params[23], modGeneral.NullIfEmpty(Params[24]) };
        }

        public int Add(params object[] Params)
        {
            object[] laValues = GetValues(Params);
            object[] laInsert = new object[laValues.Length + 1];

            int liResult;
            moConn.StartSession();
            try
            {
            liResult = Convert.ToInt32(modGeneral.GetNextID(moConn, -14));
            laInsert[0] = liResult;
            laValues.CopyTo(laInsert, 1);

            string lsSQL = "INSERT INTO tblActivityInstance (ActivityInstanceID,[State],[ScheduledStartTime],[ScheduledTimeout],[DisplayName],[FKActivityID],[FKProcInstanceID]," +
                "[ActivityType],[Min],[Max],[Threshold],[ActivityInstanceIndex],[ActivityHandlerType],[Trigger],[ExtendedAttributes],[ResourceSet],FKSplitInstanceID," +
                "FKPathInstanceID,FKThreadInstanceID,FKActivityProcDefID,ScheduledEndTime,CreatedOn,StartedOn,FinishedOn,Priority,ActivityNote)" +
                " VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
            if (moConn.ExecuteNonQuery(lsSQL, laInsert) == 0)
            {
                liResult = -1;
            }
            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return liResult;
        }

        public bool Update(int piActivityInstanceID, params object[] Params)
        {
            object[] laValues = GetValues(Params);
            object[] laUpdate = new object[laValues.Length + 1];
            laValues.CopyTo(laUpdate, 0);
            laUpdate[laValues.Length] = piActivityInstanceID;

            string lsSQL = "UPDATE tblActivityInstance SET [State] = ?,[ScheduledStartTime] = ?,[ScheduledTimeout] = ?,[DisplayName] = ?,[FKActivityID] = ?," +
                "[FKProcInstanceID] = ?,[ActivityType] = ?,[Min] = ?,[Max] = ?,[Threshold] = ?,[ActivityInstanceIndex] = ?,[ActivityHandlerType] = ?," +
                "[Trigger] = ?,[ExtendedAttributes] = ?,[ResourceSet] = ?,[FKSplitInstanceID] = ?,[FKPathInstanceID] = ?,[FKThreadInstanceID] = ?," +
                "[FKActivityProcDefID] = ?,[ScheduledEndTime] = ?,[CreatedOn] = ?,[StartedOn] = ?,[FinishedOn] = ?,[Priority] = ?,[ActivityNote] = ?" +
                " WHERE ActivityInstanceID = ?";
            return moConn.ExecuteNonQuery(lsSQL, laUpdate) > 0;
        }

        public bool ChangeAIState(int pActivityInstanceID, int pState, int pSubState, bool pPreserveOldState = false, string pReason = "")
        {
            string lsSQL;
            if (!pPreserveOldState)
                lsSQL = "UPDATE tblActivityInstance SET [State] = ?";
            else
                lsSQL = "UPDATE tblActivityInstance SET [State] = [State] + ?";

            if ((pState & (int)EnumActivityState.CaseState) == (int)EnumActivityState.CaseState &&
                (pSubState & (int)EnumCaseState.Started) == (int)EnumCaseState.Started)
            {
                return moConn.ExecuteNonQuery(lsSQL + " ,StartedOn = ? ,ActivityNote = ? WHERE ActivityInstanceID = ?", pSubState, DateTime.Now, pReason, pActivityInstanceID) > 0;
            }
            else if ((pState & 134217728) == 134217728)
            {
                return moConn.ExecuteNonQuery(lsSQL + " ,FinishedOn = ? ,ActivityNote = ? WHERE ActivityInstanceID = ?", pSubState, DateTime.Now, pReason, pActivityInstanceID) > 0;
            }
            return moConn.ExecuteNonQuery(lsSQL + " ,ActivityNote = ? WHERE ActivityInstanceID = ?", pSubState, pReason, pActivityInstanceID) > 0;
        }
    }
}
