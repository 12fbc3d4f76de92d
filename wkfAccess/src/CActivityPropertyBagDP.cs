/*
 * Persists the named property values of activities in tblActivityPropertyBag through the
 * IConnection given to Init, which must be called first. The reads share one column list and
 * filter by property ID, by owning activity, or by caller-supplied text in Load. Add and Update
 * take fifteen positional Params. Name, display name and description are always quoted, while
 * value and the other optional strings become NULL when empty. Add draws ActivityPropertyID from
 * modGeneral.GetNextID inside a session; on an exception it ends the session with false and
 * rethrows, and otherwise it ends it with true.
 */
using System;
using WkfHelper;
using modWkflib;

namespace wkfAccess
{
    /// <summary>
    /// tblActivityPropertyBag
    /// </summary>
    public class CActivityPropertyBagDP : IPropertyValueDP, IDataSource
    {

        /// <summary>
        /// Assigned by Init and used by every member.
        /// </summary>
        private IConnection moConn;

        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }

        /// <summary>
        /// Passes the text through unchanged; Load appends whatever it returns.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }

        #region IPropertyValueDP Members

        public bool Delete(int piPropertyID, int piActivityID)
        {
            string lsSQL = string.Empty;

            // A positive activity ID takes precedence: Delete(4, 9) clears all properties of
            // activity 9 and ignores property 4, while Delete(4, 0) deletes only property 4.
            if (piActivityID > 0)
            {
                lsSQL = "DELETE FROM tblActivityPropertyBag WHERE FKActivityID = " + piActivityID.ToString();
            }
            else
            {
                lsSQL = "DELETE FROM tblActivityPropertyBag WHERE ActivityPropertyID = " + piPropertyID.ToString();
            }

            // The row count is ignored, so the result is true whether or not anything was deleted.
            moConn.ExecuteNonQuery(lsSQL);
            return true;
        }

        public IListIterator GetPropertiesForEntity(int piEntityID)
        {
            string lsSQL = "SELECT ActivityPropertyID,FKActivityID,PropertyName,DisplayName,PropertyDescription,[Value],DataType,Attributes,Min,Max,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute ";
            lsSQL += "FROM tblActivityPropertyBag ";
            // Returns all properties whose FKActivityID matches piEntityID.
            lsSQL += " WHERE FKActivityID = " + piEntityID.ToString();

            return moConn.Execute(lsSQL);
        }

        public IListIterator GetPropertyByID(int piPropertyID)
        {
            string lsSQL = "SELECT ActivityPropertyID,FKActivityID,PropertyName,DisplayName,PropertyDescription,[Value],DataType,Attributes,Min,Max,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute ";
            lsSQL += "FROM tblActivityPropertyBag ";
            lsSQL += " WHERE ActivityPropertyID = " + piPropertyID.ToString();

            return moConn.Execute(lsSQL);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            string lsSQL = "SELECT ActivityPropertyID,FKActivityID,PropertyName,DisplayName,PropertyDescription,[Value],DataType,Attributes,Min,Max,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute ";
            lsSQL = lsSQL + "FROM tblActivityPropertyBag ";
            // The empty default produces a SELECT over the whole table.
            lsSQL = lsSQL + " " + ParseFilter(psQueryXML);

            return moConn.Execute(lsSQL);
        }

        public bool Update(int piPropertyID, params object[] Params)
        {
            bool lbResult = false;
            // The slot order here differs from the parameter bag: 0 activity ID, 1 name, 2 display
            // name, 3 description, 4 data type, 5 value, 6 attributes, 7-8 min and max as boxed
            // doubles, 9 extended attributes, 10 mapping, 11 relevance, 12 lookup code, 13 list
            // attribute, 14 creator type.
            int liActivityID = (int)Params[0];
            string lsName = "'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
            // Display name and description are never turned into NULL; an empty string is still
            // wrapped in quotes.
            string lsDisplayName = "'" + modGeneral.GetQuotedString((string)Params[2], true) + "'";
            string lsDescription = "'" + modGeneral.GetQuotedString((string)Params[3], true) + "'";
            int liDataType = (int)Params[4];
            string lsValue = (string)Params[5];
            if (lsValue.Length > 0)
                lsValue = "'" + modGeneral.GetQuotedString(lsValue, true) + "'";
            else
                lsValue = "NULL";
            int iAttributes = (int)Params[6];
            double ldMin = (double)Params[7];
            double ldMax = (double)Params[8];
            string lsExtAttribute = (string)Params[9];
            if (lsExtAttribute.Length > 0)
                lsExtAttribute = "'" + modGeneral.GetQuotedString(lsExtAttribute, true) + "'";
            else
                lsExtAttribute = "NULL";
            string lsMapping = (string)Params[10];
            if (lsMapping.Length > 0)
                lsMapping = "'" + modGeneral.GetQuotedString(lsMapping, true) + "'";
            else
                lsMapping = "NULL";
            string lsRelevance = (string)Params[11];
            if (lsRelevance.Length > 0)
                lsRelevance = "'" + modGeneral.GetQuotedString(lsRelevance, true) + "'";
            else
                lsRelevance = "NULL";
            string lsLookupTypeCode = (string)Params[12];
            if (lsLookupTypeCode.Length > 0)
                lsLookupTypeCode = "'" + modGeneral.GetQuotedString(lsLookupTypeCode, true) + "'";
            else
                lsLookupTypeCode = "NULL";
            string lsListAttribute = (string)Params[13];
            if (lsListAttribute.Length > 0)
                lsListAttribute = "'" + modGeneral.GetQuotedString(lsListAttribute, true) + "'";
            else
                lsListAttribute = "NULL";
            // Unlike the other slots, this one is not cast: its ToString text goes into the SQL
            // without quotes, so it must read as a number. A boxed 2 yields 2.
            string lsCreatorType = Params[14].ToString();

            // Every listed column is rewritten, FKActivityID included, for the row with the given
            // ActivityPropertyID. Min and Max use the invariant culture, so 0.5 stays 0.5 rather
            // than 0,5.
            string lsSQL = "UPDATE tblActivityPropertyBag "
                        + " SET  FKActivityID = " + liActivityID.ToString()
                        + " ,[PropertyName] = " + lsName
                        + " ,[DisplayName] = " + lsDisplayName
                        + " ,[PropertyDescription] = " + lsDescription
                        + " ,[Value] = " + lsValue
                        + " ,[DataType] = " + liDataType.ToString()
                        + " ,[Attributes] = " + iAttributes.ToString()
                        + " ,[Min] = " + ldMin.ToString(System.Globalization.CultureInfo.InvariantCulture)
                        + " ,[Max] = " + ldMax.ToString(System.Globalization.CultureInfo.InvariantCulture)
                        + " ,[ExtendedAttributes] = " + lsExtAttribute
                        + " ,[CreatorType] = " + lsCreatorType
                        + " ,[Mapping] = " + lsMapping
                        + " ,[relevance] = " + lsRelevance
                        + " ,[LookupTypeCode] = " + lsLookupTypeCode
                        + " ,[ListAttribute] = " + lsListAttribute
                        + " WHERE ActivityPropertyID = " + piPropertyID.ToString();
            // True when the property ID matched a row.
            if (moConn.ExecuteNonQuery(lsSQL) > 0)
                lbResult = true;

            return lbResult;
        }

        public int Add(params object[] Params)
        {
            int liNewID = 0;
            // Stays -1 if the insert affects no rows.
            liNewID = -1; //assume failure
            int liActivityID = (int)Params[0];
            string lsName = "'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
            string lsDisplayName = "'" + modGeneral.GetQuotedString((string)Params[2], true) + "'";
            string lsDescription = "'" + modGeneral.GetQuotedString((string)Params[3], true) + "'";
            int liDataType = (int)Params[4];
            string lsValue = (string)Params[5];
            if (lsValue.Length > 0)
                lsValue = "'" + modGeneral.GetQuotedString(lsValue, true) + "'";
            else
                lsValue = "NULL";
            int iAttributes = (int)Params[6];
            double ldMin = (double)Params[7];
            double ldMax = (double)Params[8];
            string lsExtAttribute = (string)Params[9];
            if (lsExtAttribute.Length > 0)
                lsExtAttribute = "'" + modGeneral.GetQuotedString(lsExtAttribute, true) + "'";
            else
                lsExtAttribute = "NULL";
            string lsMapping = (string)Params[10];
            if (lsMapping.Length > 0)
                lsMapping = "'" + modGeneral.GetQuotedString(lsMapping, true) + "'";
            else
                lsMapping = "NULL";
            string lsRelevance = (string)Params[11];
            if (lsRelevance.Length > 0)
                lsRelevance = "'" + modGeneral.GetQuotedString(lsRelevance, true) + "'";
            else
                lsRelevance = "NULL";
            string lsLookupTypeCode = (string)Params[12];
            if (lsLookupTypeCode.Length > 0)
                lsLookupTypeCode = "'" + modGeneral.GetQuotedString(lsLookupTypeCode, true) + "'";
            else
                lsLookupTypeCode = "NULL";
            string lsListAttribute = (string)Params[13];
            if (lsListAttribute.Length > 0)
                lsListAttribute = "'" + modGeneral.GetQuotedString(lsListAttribute, true) + "'";
            else
                lsListAttribute = "NULL";
            string lsCreatorType = Params[14].ToString();

            // GetNextID and the INSERT share this session.
            moConn.StartSession();
            try
            {
            //Use the generic object ID generator to create a new unique object id
            liNewID = System.Convert.ToInt32(modGeneral.GetNextID(moConn, (int)ObjectIdResource.okWkfActivityPropertyValue));
            // VALUES follow the column list, with PropertyDescription after DisplayName and
            // CreatorType before Mapping; the raw lsCreatorType text lands in CreatorType.
            string lsSQL = "INSERT INTO tblActivityPropertyBag "
                        + " (ActivityPropertyID,FKActivityID,[PropertyName],[DisplayName],PropertyDescription,[Value], [DataType],[Attributes],[Min],[Max],ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute)"
                        + " VALUES "
                        + "(" + liNewID.ToString() + "," + liActivityID.ToString() + "," + lsName + "," + lsDisplayName + "," + lsDescription
                        + "," + lsValue + "," + liDataType.ToString() + "," + iAttributes.ToString() + "," + ldMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + ldMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + lsExtAttribute
                        + "," + lsCreatorType + "," + lsMapping + "," + lsRelevance + "," + lsLookupTypeCode + "," + lsListAttribute
                        + ")";

            // -1 replaces the drawn ID when no row is inserted.
            if (moConn.ExecuteNonQuery(lsSQL) == 0)
                liNewID = -1; //insert failed                       

            }
            catch
            {
                // On any exception the session is ended with false and the exception is rethrown;
                // the normal path ends it with true.
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return liNewID;
        }
        #endregion
    }
}
