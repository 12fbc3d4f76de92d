/*
 * Reads and writes process path instance rows in tblProcPathInstance, each linking a path to a
 * split instance and a process instance with a state. It builds SQL text and runs it through the
 * IConnection passed to Init. Only Add wraps its work in a session.
 */
using System;
using WkfHelper;

namespace wkfAccess
{
    public class CPathInstanceDP : IPathInstanceDP, IDataSource
    {
        const int STATE_OPEN = 1;

        const int STATE_CLOSE = 2;
        //Local variable(s) to hold property value(s)
        private IConnection moConn;

        public void Init(IConnection poConn)
        {
            this.moConn = poConn;
        }
        /// <summary>
        /// Returns the query text unchanged, so Load appends the caller's string right after the
        /// FROM clause. It must be empty or already valid SQL, such as a WHERE clause.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }

        public bool Delete(int piwkfInstanceID, int piPathInstanceID)
        {
            string sQuery = "DELETE FROM tblProcPathInstance WHERE PathID = " + piPathInstanceID + " AND FKProcInstanceID = " + piwkfInstanceID;
            this.moConn.ExecuteNonQuery(sQuery);
            return true;
        }

        /// <summary>
        /// Closing is conditional: the UPDATE matches only when no tblActivityInstance row of this
        /// path has a State outside 256, 512, 1024 and 2048. Other target states are set unchecked.
        /// Returns false when no row changed, whether the path is missing or an activity blocked
        /// the close.
        /// </summary>
        public bool ChangePathState(int pPathInstanceID, int pState)
        {
            bool bReturn = false;
            string sQuery = string.Empty;
            if (pState == STATE_CLOSE)
            {
                sQuery = "UPDATE tblProcPathInstance SET " +
                " [State] = " + pState + " WHERE PathID = " + pPathInstanceID + " AND NOT EXISTS (SELECT 1 FROM tblActivityInstance WHERE FKPathInstanceID = " + pPathInstanceID +
              " AND tblActivityInstance.State NOT IN (256,512,1024,2048)) ";

            }
            else
            {
                sQuery = "UPDATE tblProcPathInstance SET " +
                " [State] = " + pState + " WHERE PathID = " + pPathInstanceID;

            }

            if (this.moConn.ExecuteNonQuery(sQuery) > 0)
            {
                bReturn = true;
            }

            return bReturn;

        }

        /// <summary>
        /// Returns every open path sharing the split instance of plSplitPathID, including that path
        /// itself when it is open.
        /// </summary>
        public IListIterator GetAllOpenPathFromASplit(int plSplitPathID)
        {
            string sQuery = " SELECT PathID,FKSplitInstanceID,FKProcInstanceID,State" +
                " FROM tblProcPathInstance " +
                " WHERE tblProcPathInstance.State = " + STATE_OPEN +
                " AND tblProcPathInstance.FKSplitInstanceID IN ( " +
                " SELECT tblProcPathInstance.FKSplitInstanceID " +
                " FROM tblProcPathInstance WHERE tblProcPathInstance.PathID = " + plSplitPathID + ")";
            return this.moConn.Execute(sQuery);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            string sQuery = "SELECT PathID,FKSplitInstanceID,FKProcInstanceID,State FROM tblProcPathInstance ";
            sQuery = sQuery + " " + ParseFilter(psQueryXML);
            return this.moConn.Execute(sQuery);
        }

        /// <summary>
        /// Params 0 to 2 are the split instance id, process instance id and state, each unboxed
        /// with (int). Returns true only when a row with that PathID was updated.
        /// </summary>
        public bool Update(int piPathInstanceID, params object[] Params)
        {
            bool bReturn = false;

            int liSplitInstanceID = (int)Params[0];
            int liwkfInstanceID = (int)Params[1];
            int liState = (int)Params[2];

            int liPathInstanceID = piPathInstanceID;
            //Update Database
            string sQuery = "UPDATE tblProcPathInstance SET " +
                " FKProcInstanceID = " + liwkfInstanceID + ",FKSplitInstanceID = " + liSplitInstanceID + ",State = " + liState + " WHERE PathID = " + liPathInstanceID;

            if (this.moConn.ExecuteNonQuery(sQuery) > 0)
            {
                bReturn = true;
            }

            return bReturn;

        }

        /// <summary>
        /// Allocates a PathID with GetNextID and -16, inserts the row and returns the id, or -1 if
        /// nothing was inserted. The finally block ends the session with true on success and when
        /// an exception propagates.
        /// </summary>
        public int Add(params object[] Params)
        {
            int liReturn = 0;

            liReturn = -1;

            int liSplitInstanceID = (int)Params[0];
            int liwkfInstanceID = (int)Params[1];
            int liState = (int)Params[2];

            //Insert Into Database
            this.moConn.StartSession();
            try
            {

            liReturn = Convert.ToInt32(modGeneral.GetNextID(this.moConn, -16));

            string sQuery = "INSERT INTO tblProcPathInstance " +
                " (PathID,FKSplitInstanceID,FKProcInstanceID,[State])" +
                " VALUES" +
                " (" + liReturn + "," + liSplitInstanceID + "," + liwkfInstanceID + "," + liState + ")";

            if (this.moConn.ExecuteNonQuery(sQuery) == 0)
            {
                liReturn = -1;
            }
            }
            finally
            {
                this.moConn.EndSession(true);
            }
            return liReturn;

        }
    }
}
