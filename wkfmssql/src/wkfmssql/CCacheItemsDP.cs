/*
 * Stores, changes, removes and queries rows of the tblClientCache table by building SQL text and
 * running it through the IConnection given to Init. Init must run first, because every other
 * public method uses the stored connection. Add, Update and Delete each wrap their command in a
 * StartSession/EndSession pair on that connection. Load adds a WHERE and ORDER BY tail, built by
 * ParseFilter from query XML, to a fixed SELECT. ParseFilter resolves attribute names through the
 * map that GetAttributes builds.
 */
using System;
using Renrato.Workflow.Common;
using WkfHelper;


namespace wkfmssql
{
	/// <summary>
	/// The CCacheItemsDP class provide methods for manipulating the client cache.
	/// </summary>
	public class CCacheItemsDP : ICacheItemsDP, IDataSource
	{
		//member variable
		private IConnection moConn;
		private CAttributes moAttributes = null;


		/// <summary>
		/// Rebuilds the attribute map on every call, replacing the field, and maps each of the
		/// seven table columns to its query data type, with ItemValue typed as memo text.
		/// </summary>
		private CAttributes GetAttributes()
		{
			moAttributes = new CAttributes();

            moAttributes.Add("tblClientCache", "CacheItemID", "CacheItemID", EnumQueryDataType.dtLong);
            moAttributes.Add("tblClientCache", "ItemType", "ItemType", EnumQueryDataType.dtText);
            moAttributes.Add("tblClientCache", "ItemID", "ItemID", EnumQueryDataType.dtText);
            moAttributes.Add("tblClientCache", "ItemKey", "ItemKey", EnumQueryDataType.dtText);
            moAttributes.Add("tblClientCache", "ItemValue", "ItemValue", EnumQueryDataType.dtMemo);
            moAttributes.Add("tblClientCache", "CreatedDate", "CreatedDate", EnumQueryDataType.dtDateTime);
            moAttributes.Add("tblClientCache", "ModifiedDate", "ModifiedDate", EnumQueryDataType.dtDateTime);

            return moAttributes;
		}

		/// <summary>
		/// Returns the text that follows the SELECT: an optional " WHERE ..." clause, a space, then
		/// an optional " ORDER BY ..." clause. If the query has neither, the result is a single
		/// space.
		/// </summary>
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
                // If the builder returns only whitespace, no WHERE keyword is added.
                lsCriteria = loBuilder.ToStringHashCode(loQuery.Criteria, loAttribs);
                if (lsCriteria.Trim().Length != 0)
                {
                    lsCriteria = " WHERE " + lsCriteria;
                }
			}

			if (loQuery.OrderBy.Count > 0)
			{
                lsOrderBy = "";
				// Each sort term is prefixed with a comma, so two terms give ",t.A ASC,t.B DESC",
				// using each attribute's EntityAlias and SchemaName.
				foreach (COrderExpression loOrderBy in loQuery.OrderBy)
				{
					loAttrib = loAttribs.Item(loOrderBy.AttributeName);
					if (loOrderBy.SortOrder == EnumSortOrder.soAscending)
					{
                        lsOrderBy = lsOrderBy + "," + loAttrib.EntityAlias + "." + loAttrib.SchemaName + " ASC";
					}
					else
					{
                        lsOrderBy = lsOrderBy + "," + loAttrib.EntityAlias + "." + loAttrib.SchemaName + " DESC";
					}
					loAttrib = null;
				}
                if (lsOrderBy.Trim().Length != 0)
                {
                    // Substring(1) drops the leading comma, so the example above becomes " ORDER
                    // BY  t.A ASC,t.B DESC".
                    lsOrderBy = " " + lsOrderBy.Trim().Substring(1);
                    lsOrderBy = " ORDER BY " + lsOrderBy;
                }
			}

			return lsCriteria + " " + lsOrderBy;
		}


		public void Init(IConnection poConn)
		{
			moConn = poConn;
		}

        /// <summary>
        /// Expects at least four non-null strings, in the order type, ID, key and value. Each empty
        /// string is written as SQL NULL, and any other string as a quoted N'' literal.
        /// </summary>
        public int Add(params object[] poParams)
        {
            int nRetVal = 0;
            string insItemType = (string)(poParams[0]);
            if (insItemType.Length > 0)
            {
                insItemType = "N'" + modGeneral.GetQuotedString(insItemType, true) + "'";
            }
            else
            {
                insItemType = "NULL";
            }
            string insItemID = (string)(poParams[1]);
            if (insItemID.Length > 0)
            {
                insItemID = "N'" + modGeneral.GetQuotedString(insItemID, true) + "'";
            }
            else
            {
                insItemID = "NULL";
            }
            string insItemKey = (string)(poParams[2]);
            if (insItemKey.Length > 0)
            {
                insItemKey = "N'" + modGeneral.GetQuotedString(insItemKey, true) + "'";
            }
            else
            {
                insItemKey = "NULL";
            }
            string insItemValue = (string)(poParams[3]);
            if (insItemValue.Length > 0)
            {
                insItemValue = "N'" + modGeneral.GetQuotedString(insItemValue, true) + "'";
            }
            else
            {
                insItemValue = "NULL";
            }
            // The same timestamp fills both CreatedDate and ModifiedDate, so a new row starts with
            // the two values equal.
            string insCreatedDate = modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);

            // Stays -1 if the call to GetNextID throws. An exception still leaves the session
            // through the finally block before it propagates.
            nRetVal = -1;

            moConn.StartSession();
            try
            {

            nRetVal = Convert.ToInt32(modGeneral.GetNextID(moConn, 48));

            string lsSQLCmd = " INSERT INTO tblClientCache ([CacheItemID],[ItemType],[ItemID],[ItemKey],[ItemValue],[CreatedDate],[ModifiedDate])" +
                "VALUES(" + nRetVal.ToString() + "," + insItemType + "," + insItemID + "," + insItemKey + "," + insItemValue + "," + insCreatedDate + "," + insCreatedDate + ")";

            // If no row is inserted, the new ID is thrown away and -1 is returned.
            if (moConn.ExecuteNonQuery(lsSQLCmd) == 0)
            {
                nRetVal = -1;
            }
            }
            finally
            {
                moConn.EndSession(true);
            }
            return nRetVal;
        }


		/// <summary>
		/// Returns true whether or not a row matched the ID. A failure ends the session with false
		/// and rethrows, while success ends it with true.
		/// </summary>
		public bool Delete(int cacheItemID)
		{
            moConn.StartSession();
            try
            {
            string lsSQLCmd = "DELETE FROM tblClientCache" +
                " WHERE CacheItemID = " + cacheItemID.ToString();

            moConn.ExecuteNonQuery(lsSQLCmd);
            
            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);

            return true;
		}


		/// <summary>
		/// Takes the same four strings as Add, with the same rule that an empty string becomes
		/// NULL. It writes only ModifiedDate and leaves CreatedDate untouched.
		/// </summary>
		public bool Update(int cacheItemID, params object[] poParams)
		{
			bool bRetVal = false;
            string inItemType = (string)(poParams[0]);
            if (inItemType.Length > 0)
            {
                inItemType = "N'" + modGeneral.GetQuotedString(inItemType, true) + "'";
            }
            else
            {
                inItemType = "NULL";
            }
            string inItemID = (string)(poParams[1]);
            if (inItemID.Length > 0)
            {
                inItemID = "N'" + modGeneral.GetQuotedString(inItemID, true) + "'";
            }
            else
            {
                inItemID = "NULL";
            }
            string inItemKey = (string)(poParams[2]);
            if (inItemKey.Length > 0)
            {
                inItemKey = "N'" + modGeneral.GetQuotedString(inItemKey, true) + "'";
            }
            else
            {
                inItemKey = "NULL";
            }
            string inItemValue = (string)(poParams[3]);
            if (inItemValue.Length > 0)
            {
                inItemValue = "N'" + modGeneral.GetQuotedString(inItemValue, true) + "'";
            }
            else
            {
                inItemValue = "NULL";
            }
            string inModifiedDate = modGeneral.ConvertDateTimeIntoSQLFormat(DateTime.Now);

            moConn.StartSession();
            try
            {

            string lsSQLCmd = " UPDATE tblClientCache SET " +
                " [ItemType] = " + inItemType + "," +
                "[ItemID] = " + inItemID + "," +
                "[ItemKey] = " + inItemKey + "," +
                "[ItemValue] = " + inItemValue + "," +
                "[ModifiedDate] = " + inModifiedDate +
                " WHERE CacheItemID = " + cacheItemID.ToString();

            // Returns true only when at least one row with this CacheItemID was changed. The
            // session is ended with true even when the command throws.
            if (moConn.ExecuteNonQuery(lsSQLCmd) > 0)
            {
                bRetVal = true;
            }
            }
            finally
            {
                moConn.EndSession(true);
            }

			return bRetVal;
		}


		public IListIterator Load(string QueryXML)
		{
            string lsSQLCmd = " SELECT CacheItemID,ItemType,ItemID,ItemKey,ItemValue,CreatedDate,ModifiedDate FROM tblClientCache ";

            // An empty filter still adds spaces, so the fixed SELECT runs unfiltered and unsorted.
            lsSQLCmd = lsSQLCmd + " " + ParseFilter(QueryXML);

            return moConn.Execute(lsSQLCmd);
		}


	}
}
