/*
 * Stores, changes, deletes and reads rows of tblClientCache by building SQL text and running it
 * through an IConnection. Init must be called first, because every other public method uses the
 * connection it stores. Add, Update and Delete each run inside a session that is ended with true
 * after the statement and with false before rethrowing when it fails. Load turns query XML into
 * WHERE and ORDER BY clauses through ParseFilter, which resolves attribute names to columns using
 * the list from GetAttributes.
 */
#region Using directives

using System;
using System.Data;
using Renrato.Workflow.Common;

using WkfHelper;

#endregion

namespace wkfmysql
{
	public class CCacheItemsDP : ICacheItemsDP, IDataSource
	{
		#region Declarations
		/// <summary>
		/// Set only by Init; Add, Delete, Update and Load all read it without a null check.
		/// </summary>
		private IConnection moConn;
		/// <summary>
		/// Replaced on every GetAttributes call, so it holds the list from the most recent
		/// ParseFilter.
		/// </summary>
		CAttributes moAttributes;
		#endregion

		/// <summary>
		/// Attribute names here match the column names one to one, and the data type tells the
		/// condition builder how to format each value.
		/// </summary>
		private CAttributes GetAttributes()
		{
            moAttributes = new CAttributes();
			 moAttributes.Add("tblClientCache","CacheItemID","CacheItemID",EnumQueryDataType.dtLong);
			 moAttributes.Add("tblClientCache","ItemType","ItemType",EnumQueryDataType.dtText);
			 moAttributes.Add("tblClientCache","ItemID","ItemID",EnumQueryDataType.dtText);
			 moAttributes.Add("tblClientCache","ItemKey","ItemKey",EnumQueryDataType.dtText);
			 moAttributes.Add("tblClientCache","ItemValue","ItemValue",EnumQueryDataType.dtMemo);
			 moAttributes.Add("tblClientCache","CreatedDate","CreatedDate",EnumQueryDataType.dtDateTime);
			 moAttributes.Add("tblClientCache","ModifiedDate","ModifiedDate",EnumQueryDataType.dtDateTime);
            return moAttributes;
		}
		private string ParseFilter(string psQueryXML)
		{
			string lsFilter = string.Empty;
			string lsOrderBy = string.Empty;
            CAttribute lObjAttribute = null;

            CQuery Query = new CQuery();

			Query.FromXML(psQueryXML);

            CAttributes oAttributes = GetAttributes();

			if(Query.Criteria != null)
			{
                CConditionToStringBuilder oConditionToStringBuilder = new CConditionToStringBuilder();
                // Criteria are rendered against the attribute list; " WHERE " is added only when
                // the result is not blank.
                lsFilter = oConditionToStringBuilder.ToStringHashCode(Query.Criteria, oAttributes);
				if(lsFilter.Trim().Length > 0)
				{
					lsFilter = " WHERE " + lsFilter;
				}
			}

			if(Query.OrderBy.Count > 0)
			{
				lsOrderBy = "";
				// Each sort entry is appended with a leading comma, so two entries give
				// ",alias.ItemKey ASC,alias.CreatedDate DESC".
				foreach (COrderExpression objOrderExpression in Query.OrderBy) 
				{
                    lObjAttribute = oAttributes.Item(objOrderExpression.AttributeName);
					if (objOrderExpression.SortOrder == EnumSortOrder.soAscending) 
					{
						lsOrderBy = lsOrderBy + "," + lObjAttribute.EntityAlias +"." + lObjAttribute.SchemaName + " ASC";
					} 
					else 
					{
						lsOrderBy = lsOrderBy + "," + lObjAttribute.EntityAlias +"." + lObjAttribute.SchemaName + " DESC";
					}
                    lObjAttribute = null;
				}
				if(lsOrderBy.Trim().Length > 0)
				{
					// Substring(1) drops that first comma, leaving "alias.ItemKey
					// ASC,alias.CreatedDate DESC" after the ORDER BY keyword.
					lsOrderBy = " " + lsOrderBy.Trim().Substring(1);
					lsOrderBy = " ORDER BY " + lsOrderBy;
				}
			}
			// With no criteria and no sort entries this is just a space, so Load then selects
			// every row.
			return(lsFilter + " " + lsOrderBy);
		}

		public void Init(IConnection poConn)
		{
			moConn = poConn;
		}

		/// <summary>
		/// poParams holds ItemType, ItemID, ItemKey and ItemValue in that order; an empty string
		/// becomes SQL NULL, and any other value is passed through GetQuotedString and wrapped in
		/// single quotes.
		/// </summary>
		public int Add(params object[] poParams)
		{
            int liReturnCode = 0;
			//ItemType
			string lsItemType = ((string)poParams[0]);
			if(lsItemType.Length > 0)
			{
				lsItemType = "'" + modGeneral.GetQuotedString(lsItemType,true) + "'";
			}
			else
			{
                lsItemType = "NULL";
			}

			//ItemID
			string lsItemID = ((string)poParams[1]);
			if(lsItemID.Length > 0)
			{
				lsItemID = "'" + modGeneral.GetQuotedString(lsItemID,true) + "'";
			}
			else
			{
                lsItemID = "NULL";
			}

			//ItemKey
			string lsItemKey = ((string)poParams[2]);
			if(lsItemKey.Length > 0)
			{
				lsItemKey = "'" + modGeneral.GetQuotedString(lsItemKey,true) + "'";
			}
			else
			{
                lsItemKey = "NULL";
			}

			//ItemValue
			string lsItemValue = ((string)poParams[3]);
			if(lsItemValue.Length > 0)
			{
				lsItemValue = "'" + modGeneral.GetQuotedString(lsItemValue,true) + "'";
			}
			else
			{
                lsItemValue = "NULL";
			}

			//CreatedDate
			//ModifiedDate
			string lsModifiedDate = modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now);

            liReturnCode = -1;
			moConn.StartSession();
			try
			{
            
            // The new key is taken inside the session and is returned when the insert affects a
            // row.
            liReturnCode = System.Convert.ToInt32(modGeneral.GetNextID(moConn,48));
            string sqlInsert=" INSERT INTO tblClientCache (`CacheItemID`,`ItemType`,`ItemID`,`ItemKey`,`ItemValue`,`CreatedDate`,`ModifiedDate`)VALUES(" + liReturnCode.ToString() + "," + lsItemType + "," + lsItemID + "," + lsItemKey + "," + lsItemValue + "," + lsModifiedDate + "," + lsModifiedDate + ")";
			int iRows=moConn.ExecuteNonQuery(sqlInsert);
			// A zero row count returns -1, yet the session still ends with true.
			if(iRows == 0)
			{
				liReturnCode = -1;
			}
			}
			catch
			{
				// The session is closed as failed before the original exception is rethrown to the
				// caller.
				moConn.EndSession(false);
				throw;
			}
			moConn.EndSession(true);
			return(liReturnCode);
		}

		/// <summary>
		/// Returns true whenever no exception occurs, including when no row has that id.
		/// </summary>
		public bool Delete(int cacheItemID)
		{
			moConn.StartSession();
			try
			{
			
            string sqlDelete="DELETE FROM tblClientCache WHERE CacheItemID = " + cacheItemID.ToString();

			moConn.ExecuteNonQuery(sqlDelete);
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
		/// Encodes poParams the same way as Add; CreatedDate is left as it is and ModifiedDate is
		/// set to now.
		/// </summary>
		public bool Update(int cacheItemID, params object[] poParams)
		{
			bool lbReturnCode = false;
			//ItemType
			string lsItemType = ((string)poParams[0]);
			if(lsItemType.Length > 0)
			{
				lsItemType = "'" + modGeneral.GetQuotedString(lsItemType,true) + "'";
			}
			else
			{
                lsItemType = "NULL";
			}

			//ItemID
			string lsItemID = ((string)poParams[1]);
			if(lsItemID.Length > 0)
			{
				lsItemID = "'" + modGeneral.GetQuotedString(lsItemID,true) + "'";
			}
			else
			{
                lsItemID = "NULL";
			}

			//ItemKey
			string lsItemKey = ((string)poParams[2]);
			if(lsItemKey.Length > 0)
			{
				lsItemKey = "'" + modGeneral.GetQuotedString(lsItemKey,true) + "'";
			}
			else
			{
                lsItemKey = "NULL";
			}

			//ItemValue
			string lsItemValue = ((string)poParams[3]);
			if(lsItemValue.Length > 0)
			{
				lsItemValue = "'" + modGeneral.GetQuotedString(lsItemValue,true) + "'";
			}
			else
			{
                lsItemValue = "NULL";
			}

			//ModifiedDate
			string lsModifiedDate = modGeneral.ConvertDateTimeIntoSQLFormat(System.DateTime.Now);
			moConn.StartSession();
			try
			{
            string sqlUpdate=" UPDATE tblClientCache SET  `ItemType` = " + lsItemType + ",`ItemID` = " + lsItemID + ",`ItemKey` = " + lsItemKey + ",`ItemValue` = " + lsItemValue + ",`ModifiedDate` = " + lsModifiedDate + " WHERE CacheItemID = " + cacheItemID.ToString();
			// True only when at least one row changed, so an unknown id gives false.
			if(moConn.ExecuteNonQuery(sqlUpdate)>0)
			{
				lbReturnCode = true;
			}
			}
			catch
			{
				moConn.EndSession(false);
				throw;
			}
			moConn.EndSession(true);
			return lbReturnCode;
		}
		public IListIterator Load(string QueryXML)
		{
            string sqlString = "SELECT CacheItemID,ItemType,ItemID,ItemKey,ItemValue,CreatedDate,ModifiedDate FROM tblClientCache ";
			// The filter text follows the FROM clause, and Load returns the iterator from Execute
			// without opening a session.
			sqlString = sqlString + " " + ParseFilter(QueryXML);

			return moConn.Execute(sqlString);
		}
	}
}
