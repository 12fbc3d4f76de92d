/*
 * Stores the parameter values attached to activities in tblActivityParamBag, using the IConnection
 * set by Init, which has to run before any other call. The reads build a SELECT with one fixed
 * column list and differ only in the WHERE clause, with Load appending the caller's text. Add and
 * Update take the same fifteen positional Params and turn empty optional strings into SQL NULL.
 * Add also allocates ActivityParameterID from modGeneral.GetNextID inside a session that it ends
 * with false on an exception and with true otherwise. Delete removes either a single parameter or
 * all of one activity's parameters.
 */
using System;
using System.Globalization;
using WkfHelper;
using modWkflib;

namespace wkfAccess
{
    /// <summary>
    /// ActivityParamBagDP
    /// </summary>
    public class CActivityParamBagDP : IParameterValueDP, IDataSource
    {
        
        /// <summary>
        /// Assigned by Init; every member dereferences it, so calling any of them before Init
        /// throws NullReferenceException.
        /// </summary>
        private IConnection moConn;
		
        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }
        
        /// <summary>
        /// Returns the filter unchanged, so Load appends it verbatim.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }

        #region IParameterValueDP Members

        public bool Delete(int piParameterID, int piActivityID)
        {
            string lsSQL = string.Empty;

            // A positive activity ID wins over the parameter ID: Delete(7, 3) removes every
            // parameter of activity 3, not only parameter 7, while Delete(7, 0) removes just
            // parameter 7.
            if (piActivityID > 0)
            {
                lsSQL = "DELETE FROM tblActivityParamBag WHERE FKActivityID = " + piActivityID.ToString();
            }
            else
            {
                lsSQL = "DELETE FROM tblActivityParamBag WHERE ActivityParameterID = " + piParameterID.ToString();
            }

            // The affected row count is discarded, and true is returned even when nothing matched.
            moConn.ExecuteNonQuery(lsSQL);            
            return true;
        }

        public IListIterator GetParameterByID(int piParameterID)
        {
            string lsSQL = "SELECT ActivityParameterID,FKActivityID,ParameterName,DisplayName,[Value],DataType,Attributes,Min,Max,ParameterType,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute "; 
            lsSQL += "FROM tblActivityParamBag ";
            lsSQL += " WHERE ActivityParameterID = " + piParameterID.ToString();

            return moConn.Execute(lsSQL);
        }

        public IListIterator GetParameterForEntity(int piEntityID)
        {
            string lsSQL = "SELECT ActivityParameterID,FKActivityID,ParameterName,DisplayName,[Value],DataType,Attributes,Min,Max,ParameterType,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute "; 
            lsSQL += "FROM tblActivityParamBag ";
            // Returns every parameter row whose FKActivityID equals piEntityID.
            lsSQL += " WHERE FKActivityID = " + piEntityID.ToString();
         
            return moConn.Execute(lsSQL);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            string lsSQL = "SELECT ActivityParameterID,FKActivityID,ParameterName,DisplayName,[Value],DataType,Attributes,Min,Max,ParameterType,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute "; 
            lsSQL = lsSQL + "FROM tblActivityParamBag ";
            // An empty filter yields all rows; otherwise the text follows FROM as given.
            lsSQL = lsSQL + " " + ParseFilter(psQueryXML);
            
            return moConn.Execute(lsSQL);
        }

        public bool Update(int piParameterID, params object[] Params)
        {
            bool lbResult = false;
            // Params slots: 0 activity ID, 1 name, 2 value, 3 data type, 4 attributes, 5-6 min and
            // max as boxed doubles, 7 parameter type, 8 extended attributes, 9 mapping, 10
            // relevance, 11 lookup code, 12 list attribute, 13 display name, 14 creator type; an
            // int in slot 5 or 6 fails the (double) unbox with InvalidCastException.
            int liActivityID = (int)Params[0];
            string lsName = "'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
            string lsValue = (string)Params[2];
            // An empty value is written as NULL, and the same rule applies to each optional string
            // that follows.
            if (lsValue.Length > 0)
                lsValue = "'" + modGeneral.GetQuotedString(lsValue, true) + "'";
            else
                lsValue = "NULL";
            int liDataType = (int)Params[3];
            int liAttributes = (int)Params[4];
            double ldMin = (double)Params[5];
            double ldMax = (double)Params[6];
            int liParameterType = (int)Params[7];
            string lsExtendedAttributes = (string)Params[8];
            if (lsExtendedAttributes.Length > 0)
                lsExtendedAttributes = "'" + modGeneral.GetQuotedString(lsExtendedAttributes, true) + "'";
            else
                lsExtendedAttributes = "NULL";
            string lsMapping = (string)Params[9];
            if (lsMapping.Length > 0)
                lsMapping = "'" + modGeneral.GetQuotedString(lsMapping, true) + "'";
            else
                lsMapping = "NULL";
            string lsRelevance = (string)Params[10];
            if (lsRelevance.Length > 0)
                lsRelevance = "'" + modGeneral.GetQuotedString(lsRelevance, true) + "'";
            else
                lsRelevance = "NULL";
            string lsLookupTypeCode = (string)Params[11];
            if (lsLookupTypeCode.Length > 0)
                lsLookupTypeCode = "'" + modGeneral.GetQuotedString(lsLookupTypeCode, true) + "'";
            else
                lsLookupTypeCode = "NULL";
            string lsListAttribute = (string)Params[12];
            if (lsListAttribute.Length > 0)
                lsListAttribute = "'" + modGeneral.GetQuotedString(lsListAttribute, true) + "'";
            else
                lsListAttribute = "NULL";
            string lsDisplayName = (string)Params[13];
            if (lsDisplayName.Length > 0)
                lsDisplayName = "'" + modGeneral.GetQuotedString(lsDisplayName, true) + "'";
            else
                lsDisplayName = "NULL";

            int liCreatorType = (int)Params[14];            
            		// All of these columns are rewritten, FKActivityID included, so an update can
            		// move the parameter to another activity. Min and Max use the invariant
            		// culture, so 1.5 is written as 1.5 and not as 1,5, which would split into two
            		// values in the SQL.
            		string lsSQL = "UPDATE tblActivityParamBag SET  FKActivityID = " 					+liActivityID.ToString()		
					+ " ,[ParameterName] = "		           + lsName			
					+ " ,[Value] = "		           + lsValue			
					+ " ,[DataType] = "				           + liDataType.ToString()				
					+ " ,[Attributes] = "					   + liAttributes.ToString()				
					+ " ,[Min] = "					               + ldMin.ToString(CultureInfo.InvariantCulture)				
					+ " ,[Max] = "					               + ldMax.ToString(CultureInfo.InvariantCulture)				
					+ " ,[ParameterType] = "					   + liParameterType.ToString()				
					+ " ,[ExtendedAttributes] = "				           + lsExtendedAttributes
                    + " ,Mapping = " + lsMapping
                    + " ,Relevance = " + lsRelevance
                    + " ,LookupTypeCode = " + lsLookupTypeCode
                    + " ,ListAttribute = " + lsListAttribute
                    + " ,[DisplayName] = " + lsDisplayName
					+ " WHERE ActivityParameterID = " + piParameterID.ToString();			

            // True only when a row with that ActivityParameterID exists.
            if (moConn.ExecuteNonQuery(lsSQL) > 0)
				lbResult = true;

            return lbResult;
        }

        public int Add(params object[] Params)
        {
            int liNewID = 0;
            // Kept at -1 when the insert affects no rows.
            liNewID = -1; //assume failure
            int liActivityID = (int)Params[0];
            string lsName = "'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
            string lsValue = (string)Params[2];
            if (lsValue.Length > 0)
                lsValue = "'" + modGeneral.GetQuotedString(lsValue, true) + "'";
            else
                lsValue = "NULL";
            int liDataType = (int)Params[3];
            int liAttributes = (int)Params[4];
            double ldMin = (double)Params[5];
            double ldMax = (double)Params[6];
            int liParameterType = (int)Params[7];
            string lsExtendedAttributes = (string)Params[8];
            if (lsExtendedAttributes.Length > 0)
                lsExtendedAttributes = "'" + modGeneral.GetQuotedString(lsExtendedAttributes, true) + "'";
            else
                lsExtendedAttributes = "NULL";
            string lsMapping = (string)Params[9];
            if (lsMapping.Length > 0)
                lsMapping = "'" + modGeneral.GetQuotedString(lsMapping, true) + "'";
            else
                lsMapping = "NULL";
            string lsRelevance = (string)Params[10];
            if (lsRelevance.Length > 0)
                lsRelevance = "'" + modGeneral.GetQuotedString(lsRelevance, true) + "'";
            else
                lsRelevance = "NULL";
            string lsLookupTypeCode = (string)Params[11];
            if (lsLookupTypeCode.Length > 0)
                lsLookupTypeCode = "'" + modGeneral.GetQuotedString(lsLookupTypeCode, true) + "'";
            else
                lsLookupTypeCode = "NULL";
            string lsListAttribute = (string)Params[12];
            if (lsListAttribute.Length > 0)
                lsListAttribute = "'" + modGeneral.GetQuotedString(lsListAttribute, true) + "'";
            else
                lsListAttribute = "NULL";

            string lsDisplayName = (string)Params[13];
            if (lsDisplayName.Length > 0)
                lsDisplayName = "'" + modGeneral.GetQuotedString(lsDisplayName, true) + "'";
            else
                lsDisplayName = "NULL";

            // Add writes CreatorType into the new row, whereas Update leaves that column
            // untouched.
            int liCreatorType = (int)Params[14];

            // The session is opened before the ID is allocated, so GetNextID and the INSERT run in
            // the same session.
            moConn.StartSession();
            try
            {
            //Use the generic object ID generator to create a new unique object id
            liNewID = System.Convert.ToInt32(modGeneral.GetNextID(moConn, (int)ObjectIdResource.okWkfActivityParameterValue));
            // The columns are listed in a different order from Params, with DisplayName fourth, so
            // VALUES must follow the column list rather than the slot order.
            string lsSQL = "INSERT INTO tblActivityParamBag "
                        + " (ActivityParameterID,FKActivityID,[ParameterName],[DisplayName],[Value], "
                        + "    [DataType],[Attributes],[Min],[Max],[ParameterType],[ExtendedAttributes],Mapping,Relevance,LookupTypeCode,ListAttribute,CreatorType) "
                        + " VALUES (" + liNewID.ToString() + "," + liActivityID.ToString() + "," + lsName + "," + lsDisplayName 
                        + "," + lsValue + "," + liDataType.ToString() + "," + liAttributes.ToString() + "," + ldMin.ToString(CultureInfo.InvariantCulture) + "," + ldMax.ToString(CultureInfo.InvariantCulture) 
                        + "," + liParameterType.ToString() + "," + lsExtendedAttributes + "," + lsMapping + "," + lsRelevance + "," + lsLookupTypeCode + "," + lsListAttribute + "," + liCreatorType.ToString()
                        + ")";
            // Zero affected rows give -1 even though an ID has already been drawn.
            if (moConn.ExecuteNonQuery(lsSQL) == 0)
                liNewID = -1; //insert failed                       

            }
            catch
            {
                // Any exception ends the session with false and is rethrown unchanged; the success
                // path below ends it with true.
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return liNewID;
        }

        #endregion
    }
}
