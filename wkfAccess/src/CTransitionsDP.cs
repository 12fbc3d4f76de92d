using System;
using Renrato.Workflow.Common;
using WkfHelper;

namespace wkfAccess
{
    /// <summary>
    /// Data provider of the transitions of a workflow definition, table tblTransitions. A row read
    /// back carries the GUIDs (ActivityProcDefID / SwitchProcDefID) of its from and to nodes.
    /// </summary>
    public class CTransitionsDP : ITransitionsDP, IDataSource
    {
        private const string SELECT_COLUMNS = "SELECT tblTransitions.TransitionID,tblTransitions.TransitionProcDefID,tblTransitions.FKProcDefinitionID," +
            "tblTransitions.FKFromNodeID,tblTransitions.FromNodeType,tblTransitions.FKToNodeID,tblTransitions.ToNodeType,tblTransitions.TransitionCondition," +
            "FromActivity.ActivityProcDefID AS FromActivityGUID,FromSwitch.SwitchProcDefID AS FromSwitchGUID," +
            "ToActivity.ActivityProcDefID AS ToActivityGUID,ToSwitch.SwitchProcDefID AS ToSwitchGUID" +
            " FROM ((((tblTransitions LEFT JOIN tblActivities AS FromActivity ON tblTransitions.FKFromNodeID = FromActivity.ActivityID)" +
            " LEFT JOIN tblSwitches AS FromSwitch ON tblTransitions.FKFromNodeID = FromSwitch.SwitchID)" +
            " LEFT JOIN tblActivities AS ToActivity ON tblTransitions.FKToNodeID = ToActivity.ActivityID)" +
            " LEFT JOIN tblSwitches AS ToSwitch ON tblTransitions.FKToNodeID = ToSwitch.SwitchID) ";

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
                moAttributes.Add("tblTransitions", "TransitionID", "TransitionID", EnumQueryDataType.dtLong);
                moAttributes.Add("tblTransitions", "TransitionProcDefID", "TransitionProcDefID", EnumQueryDataType.dtText);
                moAttributes.Add("tblTransitions", "FKProcDefinitionID", "FKProcDefinitionID", EnumQueryDataType.dtLookup);
                moAttributes.Add("tblTransitions", "FKFromNodeID", "FKFromNodeID", EnumQueryDataType.dtLookup);
                moAttributes.Add("tblTransitions", "FromNodeType", "FromNodeType", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblTransitions", "FKToNodeID", "FKToNodeID", EnumQueryDataType.dtLookup);
                moAttributes.Add("tblTransitions", "ToNodeType", "ToNodeType", EnumQueryDataType.dtEnumerator);
                moAttributes.Add("tblTransitions", "TransitionCondition", "TransitionCondition", EnumQueryDataType.dtMemo);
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

        // Params: from node id, from node type, to node id, to node type, condition, definition id, GUID.
        public int Add(params object[] Params)
        {
            int liNewID;
            moConn.StartSession();
            try
            {
            liNewID = Convert.ToInt32(modGeneral.GetNextID(moConn, -(int)DataSourceEnum.DS_TABLE_TRANSITIONS));

            string lsSQL = "INSERT INTO tblTransitions (TransitionID,FKFromNodeID,FromNodeType,FKToNodeID,ToNodeType,TransitionCondition,FKProcDefinitionID,TransitionProcDefID) VALUES (?,?,?,?,?,?,?,?)";
            if (moConn.ExecuteNonQuery(lsSQL, liNewID, Convert.ToInt32(Params[0]), Convert.ToInt32(Params[1]), Convert.ToInt32(Params[2]),
                    Convert.ToInt32(Params[3]), Params[4], Convert.ToInt32(Params[5]), Params[6]) == 0)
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

        public bool Update(int piWkfDefinitionID, string psTransitionID, params object[] Params)
        {
            string lsSQL = "UPDATE tblTransitions SET FKFromNodeID = ?,FromNodeType = ?,FKToNodeID = ?,ToNodeType = ?,TransitionCondition = ?,TransitionProcDefID = ?" +
                " WHERE TransitionID = ? AND FKProcDefinitionID = ?";
            return moConn.ExecuteNonQuery(lsSQL, Convert.ToInt32(Params[0]), Convert.ToInt32(Params[1]), Convert.ToInt32(Params[2]),
                    Convert.ToInt32(Params[3]), Params[4], Params[6], Convert.ToInt32(psTransitionID), piWkfDefinitionID) > 0;
        }

        public bool Delete(int piWkfDefinitionID, string psTransitionID)
        {
            moConn.ExecuteNonQuery("DELETE FROM tblTransitions WHERE TransitionID = ? AND FKProcDefinitionID = ?", Convert.ToInt32(psTransitionID), piWkfDefinitionID);
            return true;
        }

        public IListIterator GetTransitionsForProcess(int piWkfDefinitionID)
        {
            return moConn.Execute(SELECT_COLUMNS + " WHERE tblTransitions.FKProcDefinitionID = ?", piWkfDefinitionID);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            return moConn.Execute(SELECT_COLUMNS + " " + ParseFilter(psQueryXML));
        }
    }
}
