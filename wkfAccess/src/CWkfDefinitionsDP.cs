using System;
using Renrato.Workflow.Common;
using WkfHelper;

namespace wkfAccess
{
    /// <summary>
    /// Data provider of the workflow (process) definitions, table tblProcessDef.
    /// </summary>
    public class CWkfDefinitionsDP : IWkfDefinitionsDP, IDataSource
    {
        private const string SELECT_COLUMNS = "SELECT ProcessDefID,ProcDefName,ProcdefDescription,AccessLevel,CreatedDate,ModifiedDate,CreatorName,ProcModifiedByUserName,CreatorID,ProcModifiedByUserID,Duration,DurationUnit,Priority,ExcludeNonWorkingHours,ACLID,MajorVersion,MinorVersion,[State],Layout,CreatorType,ProcModifiedByUserType,Timeout,TimeoutUnit,ProcDefTypeMask,[Trigger] FROM tblProcessDef ";
        private const string SET_COLUMNS = "ProcDefName = ?,ProcdefDescription = ?,AccessLevel = ?,CreatedDate = ?,ModifiedDate = ?,CreatorName = ?,ProcModifiedByUserName = ?,CreatorID = ?,ProcModifiedByUserID = ?,Duration = ?,DurationUnit = ?,Priority = ?,ExcludeNonWorkingHours = ?,ACLID = ?,MajorVersion = ?,MinorVersion = ?,[State] = ?,Layout = ?,CreatorType = ?,ProcModifiedByUserType = ?,Timeout = ?,TimeoutUnit = ?,ProcDefTypeMask = ?,[Trigger] = ?";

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
                moAttributes.Add("tblProcessDef", "ProcessDefID", "ProcessDefID", EnumQueryDataType.dtLong);
                moAttributes.Add("tblProcessDef", "ProcDefName", "ProcDefName", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessDef", "ProcdefDescription", "ProcdefDescription", EnumQueryDataType.dtMemo);
                moAttributes.Add("tblProcessDef", "AccessLevel", "AccessLevel", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblProcessDef", "CreatedDate", "CreatedDate", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblProcessDef", "ModifiedDate", "ModifiedDate", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblProcessDef", "CreatorName", "CreatorName", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessDef", "CreatorID", "CreatorID", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessDef", "CreatorType", "CreatorType", EnumQueryDataType.dtText);
                moAttributes.Add("tblProcessDef", "Priority", "Priority", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblProcessDef", "State", "State", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblProcessDef", "ProcDefTypeMask", "ProcDefTypeMask", EnumQueryDataType.dtBitMask);
                moAttributes.Add("tblProcessDef", "Trigger", "Trigger", EnumQueryDataType.dtLong);
            }
            return moAttributes;
        }

        private string ParseFilter(string psQueryXML)
        {
            string lsWhere = String.Empty;
            string lsOrderBy = String.Empty;
            CAttribute loAttribute = null;
            CAttributes loAttributes = GetAttributes();

            CQuery loQuery = new CQuery();
            loQuery.FromXML(psQueryXML);

            if (loQuery.Criteria != null)
            {
                CConditionToStringBuilder loBuilder = new CConditionToStringBuilder();
                lsWhere = loBuilder.ToStringHashCode(loQuery.Criteria, loAttributes);
                if (lsWhere.Trim().Length != 0)
                    lsWhere = " WHERE " + lsWhere;
            }

            if (loQuery.OrderBy.Count > 0)
            {
                foreach (COrderExpression loOrderBy in loQuery.OrderBy)
                {
                    loAttribute = loAttributes.Item(loOrderBy.AttributeName);
                    if (loAttribute != null)
                    {
                        if (loOrderBy.SortOrder == EnumSortOrder.soAscending)
                            lsOrderBy = lsOrderBy + "," + loAttribute.EntityAlias + ".[" + loAttribute.SchemaName + "] ASC";
                        else
                            lsOrderBy = lsOrderBy + "," + loAttribute.EntityAlias + ".[" + loAttribute.SchemaName + "] DESC";
                    }
                }
                if (lsOrderBy.Length != 0)
                    lsOrderBy = " ORDER BY " + lsOrderBy.Substring(1);
            }

            return lsWhere + " " + lsOrderBy;
        }

        // Params: name, description, access level, created, modified, creator name, modifier name,
        // creator id, modifier id, duration, duration unit, priority, exclude non working hours,
        // ACL id, major version, minor version, state, layout, creator type, modifier type,
        // timeout, timeout unit, definition type mask, trigger.
        private static object[] GetValues(object[] Params)
        {
            return new object[] {
                Params[0],
                Params[1],
                Convert.ToInt32(Params[2]),
                (DateTime)Params[3],
                (DateTime)Params[4],
                Params[5],
                Params[6],
                Params[7],
                Params[8],
                Convert.ToInt32(Params[9]),
                Convert.ToInt32(Params[10]),
                Convert.ToInt32(Params[11]),
                Convert.ToBoolean(Params[12]),
                Convert.ToInt32(Params[13]),
                Convert.ToInt32(Params[14]),
                Convert.ToInt32(Params[15]),
                Convert.ToInt32(Params[16]),
                Params[17],
                Params[18],
                Params[19],
                Convert.ToInt32(Params[20]),
                Convert.ToInt32(Params[21]),
                Convert.ToInt32(Params[22]),
                Convert.ToInt32(Params[23]) };
        }

        public int Add(params object[] Params)
        {
            object[] laValues = GetValues(Params);
            object[] laInsert = new object[laValues.Length + 1];

            int liNewID;
            moConn.StartSession();
            try
            {
            liNewID = Convert.ToInt32(modGeneral.GetNextID(moConn, -(int)DataSourceEnum.DS_WORKFLOWDEF));
            laInsert[0] = liNewID;
            laValues.CopyTo(laInsert, 1);

            string lsSQL = "INSERT INTO tblProcessDef (ProcessDefID,ProcDefName,ProcdefDescription,AccessLevel,CreatedDate,ModifiedDate,CreatorName,ProcModifiedByUserName,CreatorID,ProcModifiedByUserID,Duration,DurationUnit,Priority,ExcludeNonWorkingHours,ACLID,MajorVersion,MinorVersion,[State],Layout,CreatorType,ProcModifiedByUserType,Timeout,TimeoutUnit,ProcDefTypeMask,[Trigger])" +
                " VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
            if (moConn.ExecuteNonQuery(lsSQL, laInsert) == 0)
            {
                liNewID = -1;
            }
            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return liNewID;
        }

        public bool Update(int piWkfDefinitionID, params object[] Params)
        {
            object[] laValues = GetValues(Params);
            object[] laUpdate = new object[laValues.Length + 1];
            laValues.CopyTo(laUpdate, 0);
            laUpdate[laValues.Length] = piWkfDefinitionID;

            return moConn.ExecuteNonQuery("UPDATE tblProcessDef SET " + SET_COLUMNS + " WHERE ProcessDefID = ?", laUpdate) > 0;
        }

        /// <summary>
        /// Deletes a definition with its transitions, switches, activities (and their parameter and
        /// property bags) and process parameters; a definition that process instances use stays.
        /// </summary>
        public bool Delete(int piWkfDefinitionID)
        {
            if (Convert.ToInt32(moConn.ExecuteScalar("SELECT COUNT(*) FROM tblProcessInstance WHERE FKProcDefID = ?", "0", piWkfDefinitionID)) > 0)
            {
                modErrorHandling.RaiseError(modErrorNumbers.INFO_DELETE_FAILED_WORKFLOW_DEF_ALREADY_INUSE, "CWkfDefinitionsDP:Delete");
                return false;
            }

            bool lbResult;
            moConn.StartSession();
            try
            {
            moConn.ExecuteNonQuery("DELETE FROM tblTransitions WHERE FKProcDefinitionID = ?", piWkfDefinitionID);
            moConn.ExecuteNonQuery("DELETE FROM tblSwitches WHERE FKProcDefinitionID = ?", piWkfDefinitionID);
            moConn.ExecuteNonQuery("DELETE FROM tblActivityParamBag WHERE FKActivityID IN (SELECT ActivityID FROM tblActivities WHERE FKProcDefinitionID = ?)", piWkfDefinitionID);
            moConn.ExecuteNonQuery("DELETE FROM tblActivityPropertyBag WHERE FKActivityID IN (SELECT ActivityID FROM tblActivities WHERE FKProcDefinitionID = ?)", piWkfDefinitionID);
            moConn.ExecuteNonQuery("DELETE FROM tblActivities WHERE FKProcDefinitionID = ?", piWkfDefinitionID);
            moConn.ExecuteNonQuery("DELETE FROM tblProcessParams WHERE FKProcDefID = ?", piWkfDefinitionID);
            lbResult = moConn.ExecuteNonQuery("DELETE FROM tblProcessDef WHERE ProcessDefID = ?", piWkfDefinitionID) > 0;
            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return lbResult;
        }

        public IListIterator Load(string psQueryXML = "")
        {
            return moConn.Execute(SELECT_COLUMNS + " " + ParseFilter(psQueryXML));
        }

        public bool WorkflowDefinitionExist(string psName, int piWkfDefinitionID)
        {
            string lsName = modQueryHelper.EscapeLikeExpression(psName);
            return Convert.ToInt32(moConn.ExecuteScalar("SELECT COUNT(*) FROM tblProcessDef WHERE ProcessDefID <> ? AND ProcDefName LIKE ?", "0", piWkfDefinitionID, lsName)) > 0;
        }
    }
}
