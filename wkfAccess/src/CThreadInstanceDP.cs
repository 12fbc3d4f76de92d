/*
 * Reads and writes rows of tblProcThreadInstance through the connection given to Init, which must
 * run before any other method because each one builds a SQL string and executes it on that
 * connection. Add, Update and ChangeThreadState report success only when the statement affects at
 * least one row.
 */
using System;
using WkfHelper;

namespace wkfAccess
{
    public class CThreadInstanceDP : IThreadInstanceDP, IDataSource
    {
        //Local variable(s) to hold property value(s)
        private IConnection moConn;

        public void Init(IConnection poConn)
        {
            this.moConn = poConn;
        }

        /// <summary>
        /// Returns its input unchanged, so Load appends the caller's text as-is after the FROM
        /// clause.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }

        public bool Delete(int piwkfInstanceID, string psThreadInstanceID)
        {
            // Single quotes are doubled so an id like O'Brien stays one literal; a null id is
            // treated as empty.
            string sQuery = "DELETE FROM tblProcThreadInstance WHERE ThreadID = '" + (psThreadInstanceID ?? "").Replace("'", "''") + "' AND FKProcInstanceID = " + piwkfInstanceID;
            this.moConn.ExecuteNonQuery(sQuery);
            // Returns true whether or not a row matched.
            return true;
        }

        public bool ChangeThreadState(string pThreadInstanceID, int pState)
        {
            bool bReturn = false;

            string sQuery = "UPDATE tblProcThreadInstance SET " +
                " [State] = " + pState + " WHERE ThreadID = '" + (pThreadInstanceID ?? "").Replace("'", "''") + "'";

            if (this.moConn.ExecuteNonQuery(sQuery) > 0)
            {
                bReturn = true;
            }

            return bReturn;
        }
        public IListIterator Load(string psQueryXML = "")
        {
            string sQuery = "SELECT ThreadID,FKProcInstanceID,State FROM tblProcThreadInstance ";
            // For example, "WHERE State = 1" yields "SELECT ThreadID,FKProcInstanceID,State FROM
            // tblProcThreadInstance  WHERE State = 1".
            sQuery = sQuery + " " + ParseFilter(psQueryXML);
            return this.moConn.Execute(sQuery);
        }

        public bool Update(string psThreadInstanceID, params object[] Params)
        {
            bool bReturn = false;

            // Params must hold two boxed ints, process instance id then state; other types throw
            // InvalidCastException and fewer items throw IndexOutOfRangeException.
            int liwkfInstanceID = (int)Params[0];
            int liState = (int)Params[1];

            string lsThreadInstanceID = "'" + (psThreadInstanceID ?? "").Replace("'", "''") + "'";
            //Update Database
            string sQuery = "UPDATE tblProcThreadInstance SET " +
                " FKProcInstanceID = " + liwkfInstanceID + ",State = " + liState + " WHERE ThreadID = " + lsThreadInstanceID;

            if (this.moConn.ExecuteNonQuery(sQuery) > 0)
            {
                bReturn = true;
            }

            return bReturn;
        }
        public string Add(params object[] Params)
        {
            string sRetuen = string.Empty;

            sRetuen = "";

            int liwkfInstanceID = (int)Params[0];
            int liState = (int)Params[1];

            //Insert Into Database
            string sThreadId = modGeneral.GetGUID();

            // The new GUID becomes ThreadID and is returned only when the insert affects a row,
            // otherwise an empty string.
            string sQuery = "INSERT INTO tblProcThreadInstance " +
                " (ThreadID,FKProcInstanceID,State)" +
                " VALUES" +
                " ('" + sThreadId + "'," + liwkfInstanceID + "," + liState + ")";

            if (this.moConn.ExecuteNonQuery(sQuery) > 0)
            {
                sRetuen = sThreadId;
            }
            return sRetuen;
        }
    }
}
