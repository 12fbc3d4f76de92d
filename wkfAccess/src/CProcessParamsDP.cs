/*
 * Maintains the parameters declared on process definitions in tblProcessParams via the IConnection
 * passed to Init, which must precede the other calls. The reads share one column list and select
 * by parameter ID, by owning process, or by free text in Load, while ParameterExist checks for a
 * name clash within a process. Add and Update read fourteen positional Params. They substitute the
 * quoted name when the display name is empty and write NULL for the other empty optional strings.
 * Add allocates ParameterID from modGeneral.GetNextID inside a session whose EndSession(true) runs
 * in finally.
 */
using System;
using System.Globalization;
using WkfHelper;
using modWkflib;

namespace wkfAccess
{
    /// <summary>
    /// tblProcessParams
    /// </summary>
    public class CProcessParamsDP : IProcessParamsDP, IDataSource
    {

        /// <summary>
        /// The value Add returns when no row is inserted.
        /// </summary>
        private const int NEW_OBJECT_ID = -1;

        //Database connection object
        private IConnection moConn;

        /// <summary>
        /// Returns its argument as is, so Load's filter reaches the SQL unchanged.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }

        #region IProcessParamsDP Members
        
        public IListIterator GetParameterByID(int piParameterID)
        {
            string lsSQL = "SELECT ParameterID,FKProcDefID,ParameterName,DisplayName,DataType,DefaultValue,[Attributes],ParameterType,[Min],[Max],CreatorType,ExtendedAttributes,Relevance,LookupTypeCode,ListAttribute ";
            lsSQL += "FROM tblProcessParams ";
            lsSQL += " WHERE ParameterID = " + piParameterID.ToString();
            return moConn.Execute(lsSQL);
        }

        public IListIterator GetParameterForProcess(int piProcessID)
        {

            string lsSQL = "SELECT ParameterID,FKProcDefID,ParameterName,DisplayName,DataType,DefaultValue,[Attributes],ParameterType,[Min],[Max],CreatorType,ExtendedAttributes,Relevance,LookupTypeCode,ListAttribute ";
            lsSQL += "FROM tblProcessParams ";
            // All parameters whose FKProcDefID matches piProcessID.
            lsSQL += " WHERE FKProcDefID = " + piProcessID.ToString();

            return moConn.Execute(lsSQL);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            string lsSQL = "SELECT ParameterID,FKProcDefID,ParameterName,DisplayName,DataType,DefaultValue,[Attributes],ParameterType,[Min],[Max],CreatorType,ExtendedAttributes,Relevance,LookupTypeCode,ListAttribute ";
            lsSQL = lsSQL + "FROM tblProcessParams ";
            // With the default "" the query returns all rows.
            lsSQL = lsSQL + " " + ParseFilter(psQueryXML);
            return moConn.Execute(lsSQL);
        }

        public Boolean ParameterExist(string psName, int piProcessID)
        {
            string lsName = modQueryHelper.EscapeLikeExpression(psName);

            // ParameterName is matched with LIKE within one process and no ID is excluded, so an
            // existing parameter's own name counts as taken.
            return modQueryHelper.Exists(moConn, "tblProcessParams", "FKProcDefID = " + piProcessID.ToString() + " AND ParameterName LIKE '" + modGeneral.GetQuotedString(lsName, true) + "'");
        }

        public bool Update(int pivParameterID, params object[] Params)
        {
            bool lbResult = false;

            // Params: 0 process ID, 1 name, 2 display name, 3 data type, 4 default value, 5
            // attributes, 6 parameter type, 7-8 min and max as boxed doubles, 9 creator type, 10
            // extended attributes, 11 relevance, 12 lookup code, 13 list attribute.
            int liProcessID = (int)Params[0];
            string lsName = "'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
            string lsDisplayName = (string)Params[2];
            // An empty display name falls back to the already quoted name, so a name of "Amount"
            // with a display name of "" stores the same quoted text in both columns.
            if (lsDisplayName.Length > 0)
                lsDisplayName = "'" + modGeneral.GetQuotedString(lsDisplayName, true) + "'";
            else
                lsDisplayName = lsName;
            int liDataType = (int)Params[3];
            string lsDefaultValue = (string)Params[4];
            if (lsDefaultValue.Length > 0)
                lsDefaultValue = "'" + modGeneral.GetQuotedString(lsDefaultValue, true) + "'";
            else
                lsDefaultValue = "NULL";
            int liAttributes = (int)Params[5];
            int liParameterType = (int)Params[6];
            double ldMin = (double)Params[7];
            double ldMax = (double)Params[8];
            int liCreatorType = (int)Params[9];
            string lsExtendedAttributes = (string)Params[10];
            if (lsExtendedAttributes.Length > 0)
                lsExtendedAttributes = "'" + modGeneral.GetQuotedString(lsExtendedAttributes, true) + "'";
            else
                lsExtendedAttributes = "NULL";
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

            // Every column, including FKProcDefID, is rewritten for the given ParameterID. Min and
            // Max use the invariant culture, so 3.25 is never written as 3,25.
            string lsSQL = "UPDATE tblProcessParams SET " +
                " FKProcDefID =" + liProcessID.ToString() +
                " ,[ParameterName] =" + lsName +
                " ,[DisplayName] =" + lsDisplayName +
                " ,[DataType] =" + liDataType.ToString() +
                " ,[DefaultValue] =" + lsDefaultValue +
                " ,[Attributes] =" + liAttributes.ToString() +
                " ,[ParameterType] =" + liParameterType.ToString() +
                " ,[Min] =" + ldMin.ToString(CultureInfo.InvariantCulture) +
                " ,[Max] =" + ldMax.ToString(CultureInfo.InvariantCulture) +
                " ,CreatorType =" + liCreatorType.ToString() +
                " ,ExtendedAttributes =" + lsExtendedAttributes +
                " ,Relevance = " + lsRelevance +
                " ,LookupTypeCode = " + lsLookupTypeCode +
                " ,ListAttribute = " + lsListAttribute +
                " WHERE ParameterID = " + pivParameterID.ToString();
            // True only when the ParameterID exists.
            if (moConn.ExecuteNonQuery(lsSQL) > 0)
                lbResult = true;

            return lbResult;
        }

        public int Add(params object[] Params)
        {
            int liNewID = 0;
            // Starts at NEW_OBJECT_ID so that a zero-row insert reports -1.
            liNewID = NEW_OBJECT_ID; //assume failure
            int liProcessID = (int)Params[0];
            string lsName = "'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
            string lsDisplayName = (string)Params[2];
            // Uses the same display-name fallback as Update.
            if (lsDisplayName.Length > 0)
                lsDisplayName = "'" + modGeneral.GetQuotedString(lsDisplayName, true) + "'";
            else
                lsDisplayName = lsName;
            int liDataType = (int)Params[3];
            string lsDefaultValue = (string)Params[4];
            if (lsDefaultValue.Length > 0)
                lsDefaultValue = "'" + modGeneral.GetQuotedString(lsDefaultValue, true) + "'";
            else
                lsDefaultValue = "NULL";
            int liAttributes = (int)Params[5];
            int liParameterType = (int)Params[6];
            double ldMin = (double)Params[7];
            double ldMax = (double)Params[8];
            int liCreatorType = (int)Params[9];
            string lsExtendedAttributes = (string)Params[10];
            if (lsExtendedAttributes.Length > 0)
                lsExtendedAttributes = "'" + modGeneral.GetQuotedString(lsExtendedAttributes, true) + "'";
            else
                lsExtendedAttributes = "NULL";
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

            // ID allocation and insert run in the same session, and EndSession(true) is in
            // finally, so it is called whether the insert succeeds or throws.
            moConn.StartSession();
            try
            {
            //Use the generic object ID generator to create a new unique object id
            liNewID = System.Convert.ToInt32(modGeneral.GetNextID(moConn, (int)ObjectIdResource.okWkfProcessParameter));
            
            // VALUES follow the column list, which matches the Params order apart from the new ID
            // placed first.
            string lsSQL = "INSERT INTO tblProcessParams " +
                    " (ParameterID,FKProcDefID,[ParameterName],[DisplayName], [DataType],[DefaultValue],[Attributes],[ParameterType],[Min],[Max], CreatorType,ExtendedAttributes,Relevance,LookupTypeCode,ListAttribute) " +
                    " VALUES (" + liNewID.ToString() + "," + liProcessID.ToString() + "," + lsName + "," + lsDisplayName + "," +
                        liDataType.ToString() + "," + lsDefaultValue + "," + liAttributes.ToString() + "," + liParameterType.ToString() + "," +
                        ldMin.ToString(CultureInfo.InvariantCulture) + "," + ldMax.ToString(CultureInfo.InvariantCulture) + "," + liCreatorType.ToString() + "," + lsExtendedAttributes + "," +
                        lsRelevance + "," + lsLookupTypeCode + "," + lsListAttribute +
                        ")";
            
            // A zero row count replaces the allocated ID with -1.
            if (moConn.ExecuteNonQuery(lsSQL) == 0)
                liNewID = NEW_OBJECT_ID; //insert failed                
            }
            finally
            {
                moConn.EndSession(true);
            }
            return liNewID;
        }

        public Boolean Delete(int piParameterID)
        {
            string lsSQL = "DELETE FROM tblProcessParams WHERE ParameterID = " + piParameterID.ToString();
            // The row count is ignored, and true is returned even if no parameter matched.
            moConn.ExecuteNonQuery(lsSQL);
            return true;
        }

        /// <summary>
        /// Must be called before any other member, since each of them uses moConn.
        /// </summary>
        public void Init(WkfHelper.IConnection poConn)
        {
            moConn = poConn;
        }

        #endregion
    }
}
