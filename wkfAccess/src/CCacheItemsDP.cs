using System;
using WkfHelper;
using Renrato.Workflow.Common;

namespace wkfAccess
{
    /// <summary>
    /// The CCacheItemsDP class provides methods for manipulating the client cache, table tblClientCache.
    /// </summary>
    public class CCacheItemsDP : ICacheItemsDP, IDataSource
    {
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
                moAttributes.Add("tblClientCache", "CacheItemID", "CacheItemID", EnumQueryDataType.dtLong);
                moAttributes.Add("tblClientCache", "ItemType", "ItemType", EnumQueryDataType.dtText);
                moAttributes.Add("tblClientCache", "ItemID", "ItemID", EnumQueryDataType.dtText);
                moAttributes.Add("tblClientCache", "ItemKey", "ItemKey", EnumQueryDataType.dtText);
                moAttributes.Add("tblClientCache", "ItemValue", "ItemValue", EnumQueryDataType.dtMemo);
                moAttributes.Add("tblClientCache", "CreatedDate", "CreatedDate", EnumQueryDataType.dtDateTime);
                moAttributes.Add("tblClientCache", "ModifiedDate", "ModifiedDate", EnumQueryDataType.dtDateTime);
            }
            return moAttributes;
        }

        private string ParseFilter(string psQueryXML)
        {
            string lsCriteria = string.Empty;
            string lsOrderBy = string.Empty;
            CAttribute loAttrib = null;

            CQuery loQuery = new CQuery();
            loQuery.FromXML(psQueryXML);
            CAttributes loAttribs = GetAttributes();

            if (loQuery.Criteria != null)
            {
                CConditionToStringBuilder loBuilder = new CConditionToStringBuilder();
                lsCriteria = loBuilder.ToStringHashCode(loQuery.Criteria, loAttribs);
                if (lsCriteria.Trim().Length != 0)
                    lsCriteria = " WHERE " + lsCriteria;
            }

            if (loQuery.OrderBy.Count > 0)
            {
                foreach (COrderExpression loOrderBy in loQuery.OrderBy)
                {
                    loAttrib = loAttribs.Item(loOrderBy.AttributeName);
                    if (loOrderBy.SortOrder == EnumSortOrder.soAscending)
                        lsOrderBy = lsOrderBy + "," + loAttrib.EntityAlias + "." + loAttrib.SchemaName + " ASC";
                    else
                        lsOrderBy = lsOrderBy + "," + loAttrib.EntityAlias + "." + loAttrib.SchemaName + " DESC";
                }
                if (lsOrderBy.Length != 0)
                    lsOrderBy = " ORDER BY " + lsOrderBy.Substring(1);
            }

            return lsCriteria + " " + lsOrderBy;
        }

        // Params: item type, item id, item key, item value.
        public int Add(params object[] poParams)
        {
            DateTime ldtCreated = DateTime.Now;

            moConn.StartSession();
            int liResult;
            try
            {
            liResult = Convert.ToInt32(modGeneral.GetNextID(moConn, 48));

            string lsSQL = "INSERT INTO tblClientCache ([CacheItemID],[ItemType],[ItemID],[ItemKey],[ItemValue],[CreatedDate],[ModifiedDate]) VALUES (?,?,?,?,?,?,?)";
            if (moConn.ExecuteNonQuery(lsSQL, liResult, modGeneral.NullIfEmpty(poParams[0]), modGeneral.NullIfEmpty(poParams[1]), modGeneral.NullIfEmpty(poParams[2]), modGeneral.NullIfEmpty(poParams[3]), ldtCreated, ldtCreated) == 0)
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

        public bool Delete(int piCacheItemID)
        {
            moConn.ExecuteNonQuery("DELETE FROM tblClientCache WHERE CacheItemID = ?", piCacheItemID);
            return true;
        }

        public bool Update(int piCacheItemID, params object[] poParams)
        {
            string lsSQL = "UPDATE tblClientCache SET [ItemType] = ?,[ItemID] = ?,[ItemKey] = ?,[ItemValue] = ?,[ModifiedDate] = ? WHERE CacheItemID = ?";
            return moConn.ExecuteNonQuery(lsSQL, modGeneral.NullIfEmpty(poParams[0]), modGeneral.NullIfEmpty(poParams[1]), modGeneral.NullIfEmpty(poParams[2]), modGeneral.NullIfEmpty(poParams[3]), DateTime.Now, piCacheItemID) > 0;
        }

        public IListIterator Load(string psQueryXML)
        {
            return moConn.Execute("SELECT CacheItemID,ItemType,ItemID,ItemKey,ItemValue,CreatedDate,ModifiedDate FROM tblClientCache " + ParseFilter(psQueryXML));
        }
    }
}
