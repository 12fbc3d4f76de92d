/*
 * Stores split instances in tblProcSplitInstance on MySQL and answers the queries a join step
 * needs by pairing each split with the tblProcPathInstance rows whose FKSplitInstanceID points at
 * it. Init must supply the connection before any other call. Add allocates a key through
 * modGeneral.GetNextID inside a session, Update and ChangeSIState rewrite rows by key, and the
 * three GetSplitFor methods differ in which paths they return and whether an open path holds a
 * split back.
 */
using System.Linq;
using WkfHelper;

namespace wkfmysql
{
    public class CSplitInstanceDP : ISplitInstanceDP , IDataSource
    {
        /// <summary>
        /// State codes for split and path rows; the join queries test paths against STATE_OPEN.
        /// </summary>
        const int STATE_OPEN = 1;
        const int STATE_CLOSE = 2;

        private IConnection moConn = null;

        public void Init(WkfHelper.IConnection poConn)
        {
            moConn = poConn;
        }

        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }
        #region ==================== Public methods ====================

        #region Public methods implements methods from ISplitInstanceDP interface
        /// <summary>
        /// Deletes a split only when both its ID and its process instance match; returns true even
        /// if nothing was deleted.
        /// </summary>
        public bool Delete(int piwkfInstanceID, int piSplitInstanceID)
        {
            // MySQL.
            string lsSQL = "DELETE FROM tblProcSplitInstance"
                            + " WHERE SplitInstanceID = " + piSplitInstanceID.ToString()
                            + " AND FKProcInstanceID = " + piwkfInstanceID.ToString();
            moConn.ExecuteNonQuery(lsSQL);
            return true;
        }

        /// <summary>
        /// Change the state of the SplitInstance ( Open or Close )
        /// </summary>
        /// <param name="piSplitInstanceID"></param>
        /// <param name="piState"></param>
        /// <returns></returns>
        public bool ChangeSIState(int piSplitInstanceID, int piState)
        {
            bool retvalue = false;
            // MySQL.
            string sSQL = string.Empty;
            // Writes piState as given; the result is true only when a row with that
            // SplitInstanceID was affected.
            sSQL = "UPDATE tblProcSplitInstance"
                   + " SET "
                   + " `State` = "
                   + piState.ToString()
                   + " WHERE SplitInstanceID = " + piSplitInstanceID.ToString();
            if( moConn.ExecuteNonQuery(sSQL)>0)
                retvalue = true;

            return retvalue;
        }

        /// <summary>
        /// Returns one row per path with PathID piPathID, joined to its split, but only for splits
        /// none of whose paths is in state 1. Example: split 7 with paths of PathID 3 and 4, both
        /// in state 2, gives one row for GetSplitForAndJoin(3); while path 4 is in state 1 it gives
        /// none. Both State columns are aliased because the two tables share that name.
        /// </summary>
        public IListIterator GetSplitForAndJoin(int piPathID)
        {
            // MySQL.
            string lSQL = " SELECT SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,"
                            + "tblProcSplitInstance.FKProcInstanceID,tblProcSplitInstance.State AS `tblProcSplitInstance_State`,"
                            + "SplitType,PathID,FKSplitInstanceID,tblProcPathInstance.State AS `tblProcPathInstance_State` "
                            + "FROM tblProcSplitInstance "
                            + "INNER JOIN tblProcPathInstance ON tblProcSplitInstance.SplitInstanceID = tblProcPathInstance.FKSplitInstanceID "
                            + " WHERE tblProcPathInstance.PathID = " + piPathID.ToString()
                            + " AND NOT EXISTS "
                            + " ( SELECT * "
                            + " FROM tblProcPathInstance "
                            + " WHERE tblProcPathInstance.FKSplitInstanceID = tblProcSplitInstance.SplitInstanceID "
                            + " AND tblProcPathInstance.State = " + STATE_OPEN.ToString() + " )";
            return moConn.Execute(lSQL);
        }

        /// <summary>
        /// Like GetSplitForAndJoin but returns every path of each qualifying split, not only the
        /// one with plPathID: in the same example GetSplitForOrJoin(3) yields two rows, and still
        /// none while any path of split 7 is open.
        /// </summary>
        public IListIterator GetSplitForOrJoin(int plPathID)
        {
            // MySQL.
            string lSQL = " SELECT SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,"
                            + "tblProcSplitInstance.FKProcInstanceID,tblProcSplitInstance.State AS `tblProcSplitInstance_State`,"
                            + "SplitType,PathID,FKSplitInstanceID,tblProcPathInstance.State AS `tblProcPathInstance_State` "
                            + "FROM tblProcSplitInstance "
                            + "INNER JOIN tblProcPathInstance ON tblProcSplitInstance.SplitInstanceID = tblProcPathInstance.FKSplitInstanceID "
                            + " WHERE tblProcPathInstance.FKSplitInstanceID IN "
                            + " (SELECT FKSplitInstanceID"
                            + " FROM tblProcPathInstance WHERE "
                            + " tblProcPathInstance.PathID = " + plPathID.ToString() + ")"
                            + " AND NOT EXISTS "
                            + " ( SELECT * "
                            + " FROM tblProcPathInstance "
                            + " WHERE tblProcPathInstance.FKSplitInstanceID = tblProcSplitInstance.SplitInstanceID "
                            + " AND tblProcPathInstance.State = " + STATE_OPEN.ToString() + " )";
            return moConn.Execute(lSQL);
        }

        /// <summary>
        /// Returns every split/path pair for PathID piPathID with no test on open paths, so a split
        /// qualifies while its other paths are still open.
        /// </summary>
        public IListIterator GetSplitForXorJoin(int piPathID)
        {
            // MySQL.
            string lSQL = " SELECT SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,"
                            + "tblProcSplitInstance.FKProcInstanceID,tblProcSplitInstance.State AS `tblProcSplitInstance_State`,"
                            + "SplitType,PathID,FKSplitInstanceID,tblProcPathInstance.State AS `tblProcPathInstance_State` "
                            + "FROM tblProcSplitInstance "
                            + "INNER JOIN tblProcPathInstance ON tblProcSplitInstance.SplitInstanceID = tblProcPathInstance.FKSplitInstanceID "
                            + " WHERE tblProcPathInstance.PathID = " + piPathID.ToString();
            return moConn.Execute(lSQL);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            
            // MySQL.
            string lsSQL = "SELECT *"
                             + " FROM tblProcSplitInstance ";
            // The filter is appended after a space even when empty, which SQL ignores; a non-empty
            // filter must be a full clause such as a WHERE condition.
            lsSQL = lsSQL + " " + ParseFilter(psQueryXML);

            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Same split/path row shape as the join queries, narrowed only by the caller's filter.
        /// </summary>
        public IListIterator LoadSplitPathInfo(string psQueryXML = "")
        {
            // MySQL.
            string lsSQL = "SELECT SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,tblProcSplitInstance.FKProcInstanceID,"
                            + "tblProcSplitInstance.State AS `tblProcSplitInstance_State`,SplitType,PathID,FKSplitInstanceID,"
                            + "tblProcPathInstance.State AS `tblProcPathInstance_State` "
                            + "FROM tblProcSplitInstance "
                            + "INNER JOIN tblProcPathInstance ON tblProcSplitInstance.SplitInstanceID = tblProcPathInstance.FKSplitInstanceID ";
            lsSQL = lsSQL + " " + ParseFilter(psQueryXML);

            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// poParams layout shared with Add: 0 ParentID, 1 FKThreadInstanceID as a string that is
        /// quoted into SQL, 2 FKPathInstanceID, 3 FKProcInstanceID, 4 State, 5 SplitType. The other
        /// slots must hold boxed ints or unboxing throws InvalidCastException. Returns true when a
        /// row changed.
        /// </summary>
        public bool Update(int piSplitInstanceID, params object[] poParams)
        {
            bool retValue = false;

            int liFKParentID = (int)poParams[0];
            string liFKThreadInstanceID_QUOTED = "'" + modGeneral.GetQuotedString((string)poParams[1], true) + "'";
            int liFKPathInstanceID = (int)poParams[2];
            int liFKProcInstanceID = (int)poParams[3];
            int liState = (int)poParams[4];
            int liSplitType = (int)poParams[5];
            // MySQL.
            string lsSQL = "UPDATE tblProcSplitInstance"
                           + " SET "
                           + " `ParentID` = " + liFKParentID.ToString()
                           + ",`FKThreadInstanceID` = " + liFKThreadInstanceID_QUOTED
                           + ",`FKPathInstanceID` = " + liFKPathInstanceID.ToString()
                           + ",`FKProcInstanceID` = " + liFKProcInstanceID.ToString()
                           + ",`State` = " + liState.ToString()
                           + ",`SplitType` = " + liSplitType.ToString()
                           + " WHERE SplitInstanceID = " + piSplitInstanceID.ToString();
            if (moConn.ExecuteNonQuery(lsSQL) > 0)
                retValue = true;
            return retValue;    
        }

        public int Add(params object[] poParams)
        {
            int stiSplitInstanceID = 0;
            stiSplitInstanceID = -1;

            int liFKParentID = (int)poParams[0];
            string liFKThreadInstanceID_QUOTED = "'" + modGeneral.GetQuotedString((string)poParams[1], true) + "'";
            int liFKPathInstanceID = (int)poParams[2];
            int liFKProcInstanceID = (int)poParams[3];
            int liState = (int)poParams[4];
            int liSplitType = (int)poParams[5];            
            // The key is drawn and the row inserted inside one session closed by EndSession(true)
            // in finally; the result is the new SplitInstanceID, or -1 when the INSERT affects no
            // rows, and exceptions propagate after the session ends.
            this.moConn.StartSession();
            try
            {
                stiSplitInstanceID = int.Parse(modGeneral.GetNextID(moConn, -15));
                // MySQL.
                string lsSQL = "INSERT INTO tblProcSplitInstance "
                                + " (SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,FKProcInstanceID,`State`,SplitType)"
                                + " VALUES ("
                                + stiSplitInstanceID.ToString() + ","
                                + liFKParentID.ToString() + ","
                                + liFKThreadInstanceID_QUOTED + ","
                                + liFKPathInstanceID.ToString() + ","
                                + liFKProcInstanceID.ToString() + ","
                                + liState.ToString() + ","
                                + liSplitType.ToString() + ")" ;
                if (this.moConn.ExecuteNonQuery(lsSQL) == 0)
                    stiSplitInstanceID = -1;
            
            }
            finally
            {
                this.moConn.EndSession(true);
            }
            return stiSplitInstanceID;
        }
        #endregion

        #endregion
    }
}
