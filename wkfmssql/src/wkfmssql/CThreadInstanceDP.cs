using System;
using Renrato.Workflow.Common;
using WkfHelper;

namespace wkfmssql
{
    public class CThreadInstanceDP : IThreadInstanceDP, IDataSource
    {
        /// <summary>
        /// Connection used by every query method; it stays null until Init is called, so Init must
        /// run first.
        /// </summary>
        private IConnection moConn;

        #region IThreadInstanceDP Members

        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }


        public bool Delete(int wkfInstanceID, string ThreadInstanceID)
        {
            // Single quotes in the thread id are doubled so the id stays one SQL string literal,
            // and a null id matches the empty string.
            string sSQL = "DELETE FROM tblProcThreadInstance WHERE ThreadID = '" + (ThreadInstanceID ?? "").Replace("'", "''") + "' AND FKProcInstanceID = " + wkfInstanceID.ToString();

            moConn.ExecuteNonQuery(sSQL);
            // Returns true whatever the row count, even when no thread matched.
            return true;
        }

        public bool ChangeThreadState(string pThreadInstanceID, int pState)
        {
            bool result = false;
            // Unlike Delete, the id is sent as an N'' Unicode literal and the thread is not
            // narrowed by process instance.
            string lsSQL = "UPDATE tblProcThreadInstance SET  [State] = " + pState.ToString() +
                " WHERE ThreadID = N'" + (pThreadInstanceID ?? "").Replace("'", "''") + "'";

            // True only when at least one row changed; an unknown id gives false.
            if (moConn.ExecuteNonQuery(lsSQL) > 0)
            {
                result = true;
            }
            return result;
        }

        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }



        public IListIterator Load(string psQueryXML = "")
        {
            string lsSQL = "SELECT ThreadID,FKProcInstanceID,State FROM tblProcThreadInstance ";
            // The filter text is appended verbatim after the base SELECT, so an empty string loads
            // every row.
            lsSQL = lsSQL + " " + ParseFilter(psQueryXML);
            return moConn.Execute(lsSQL);
        }

        public bool Update(string ThreadInstanceID, params object[] Params)
        {
            bool result = false;

            // Params must hold boxed ints in order: process instance id, then state; other types
            // throw on the cast.
            int lnProcInstanceId = (int)Params[0];
            int lnState = (int)Params[1];
            string lsThreadID = "N'" + (ThreadInstanceID ?? "").Replace("'", "''") + "'";

            String lsSQL = "UPDATE tblProcThreadInstance SET  FKProcInstanceID = " + lnProcInstanceId.ToString() + ",State = " + lnState.ToString() + " WHERE ThreadID = " + lsThreadID;

            if (moConn.ExecuteNonQuery(lsSQL) > 0)
            {
                result = true;
            }

            return result;

        }

        public string Add(params object[] Params)
        {
            string result = string.Empty;
            int lnProcInstanceId;
            int lnState;

            result = "";


            lnProcInstanceId = (int)Params[0];
            lnState = (int)Params[1];
            // The new row's ThreadID is generated here, not by the database.
            string lsThreadID = modGeneral.GetGUID();
            String lsSQL = "INSERT INTO tblProcThreadInstance  (ThreadID,FKProcInstanceID,State) VALUES (N'" + lsThreadID + "'," + lnProcInstanceId.ToString() + "," + lnState.ToString() + ")";

            // The generated id is returned only when the insert reports a row; otherwise the
            // caller gets an empty string.
            if (moConn.ExecuteNonQuery(lsSQL) > 0)
            {
                result = lsThreadID;
            }

            return result;
        }
        #endregion
    }
}
