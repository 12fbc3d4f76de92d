/*
 * Reads and writes activity rows of tblActivities through the IConnection handed to Init, which
 * must be called before any other member because every method uses moConn. The reads return the
 * connection's IListIterator. Add and Delete wrap their statements in StartSession/EndSession,
 * while Update, ActivityExist and the reads open no session here. Add draws the new ActivityID
 * from modGeneral.GetNextID inside the same session as its INSERT. String fields go through
 * modGeneral.GetQuotedString and are wrapped in single quotes, and empty optional text is written
 * as SQL NULL.
 */
using System;
using WkfHelper;
using modWkflib;

namespace wkfAccess
{
    /// <summary>
    /// CActivitiesDP
    /// </summary>
    public class CActivitiesDP : IActivitiesDP, IDataSource
    {
        //Database connection object
        private IConnection moConn;

        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }

        /// <summary>
        /// Returns its input unchanged, so whatever text a caller passes to Load is appended to the
        /// SELECT as is.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }

        #region IActivitiesDP Members
        public bool Delete(int piwkfDefinitionID, string psActivityID)
        {
            int liActivityID;
            // TryParse leaves 0 when psActivityID is not an integer, so "abc" turns into "0" and
            // the three statements below target ActivityID 0; piwkfDefinitionID takes no part in
            // the deletes.
            int.TryParse(psActivityID, out liActivityID);
            string lsActivityID = liActivityID.ToString();

            // The three deletes run in one session, and EndSession(true) sits in finally, so it is
            // called whether the statements succeed or throw.
            moConn.StartSession();
            try
            {
                // Rows in the parameter and property bags that reference the activity through
                // FKActivityID are deleted first, so none are left pointing at an activity row
                // that is already gone.
                string lsSQL = "DELETE FROM tblActivityParamBag WHERE FKActivityID = " + lsActivityID;
                moConn.ExecuteNonQuery(lsSQL);
                lsSQL = "DELETE FROM tblActivityPropertyBag WHERE FKActivityID = " + lsActivityID;
                moConn.ExecuteNonQuery(lsSQL);
                lsSQL = "DELETE FROM tblActivities WHERE ActivityID = " + lsActivityID;
                moConn.ExecuteNonQuery(lsSQL);
            }
            finally
            {
                moConn.EndSession(true);
            }
            // True is returned on every path that returns; the affected row counts are not
            // inspected.
            return true;
        }

        public IListIterator GetActivitiesForProcess(int piProcessID)
        {
            string lsSQL = "SELECT ActivityID,ActivityName,Description,ActivityType,StartTime,StartTimeUnit,Duration,DurationUnit,Timeout,TimeoutUnit,FKProcDefinitionID,Priority,Subject,Message,ActivityProcDefID,ActivityTypeMask,ClassID ";
            lsSQL += "FROM tblActivities ";
            // Selects every activity whose FKProcDefinitionID equals piProcessID, using the same
            // column list as the other two reads.
            lsSQL += " WHERE FKProcDefinitionID = " + piProcessID.ToString();

            return moConn.Execute(lsSQL);
        }

        public IListIterator GetActivityByID(int ActivityID)
        {
            string lsSQL = "SELECT ActivityID,ActivityName,Description,ActivityType,StartTime,StartTimeUnit,Duration,DurationUnit,Timeout,TimeoutUnit,FKProcDefinitionID,Priority,Subject,Message,ActivityProcDefID,ActivityTypeMask,ClassID ";
            lsSQL += "FROM tblActivities ";
            lsSQL += " WHERE ActivityID = " + ActivityID.ToString();

            return moConn.Execute(lsSQL);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            string lsSQL = "SELECT ActivityID,ActivityName,Description,ActivityType,StartTime,StartTimeUnit,Duration,DurationUnit,Timeout,TimeoutUnit,FKProcDefinitionID,Priority,Subject,Message,ActivityProcDefID,ActivityTypeMask,ClassID ";
            lsSQL = lsSQL + "FROM tblActivities ";
            // With the default empty filter the statement ends after FROM tblActivities and
            // returns every row; otherwise the caller's text, e.g. "WHERE Priority = 1", follows
            // verbatim.
            lsSQL = lsSQL + " " + ParseFilter(psQueryXML);
            return moConn.Execute(lsSQL);
        }

        public bool ActivityExist(string psName, int piWkfDefID, int piActivityID)
        {
            string lsName = modQueryHelper.EscapeLikeExpression(psName);

            // A name match counts only within the same definition and only for rows whose
            // ActivityID differs from piActivityID, so checking an existing activity's own name
            // during a rename does not report the activity itself as a duplicate.
            return modQueryHelper.Exists(moConn, "tblActivities", "FKProcDefinitionID = " + piWkfDefID.ToString() + " AND ActivityID <> " + piActivityID.ToString() + " AND ActivityName LIKE '" + modGeneral.GetQuotedString(lsName, true) + "'");
        }

        public int Add(params object[] Params)
        {
            int liNewID = 0;
            // Starts at -1 so the caller sees -1 when the insert affects no rows.
            liNewID = -1; //assume failure
            // Params is positional: 0 name, 1 description, 2 type, 3-6 start and duration with
            // their units, 7 definition ID, 8 priority, 9 subject, 10 message, 11
            // ActivityProcDefID, 12-13 timeout and unit, 14 type mask, 15 ClassID; each cast
            // unboxes, so a slot holding another type throws InvalidCastException.
            string lsActivityName = "'" + modGeneral.GetQuotedString((string)Params[0], true) + "'";
            string lsDescription = (string)Params[1];
            // An empty description is stored as NULL rather than as an empty string; a non-empty
            // one is wrapped in quotes after GetQuotedString.
            if (lsDescription.Length > 0)
                lsDescription = "'" + modGeneral.GetQuotedString(lsDescription, true) + "'";
            else
                lsDescription = "NULL";
            int liActivityType = (int)Params[2];
            int start = (int)Params[3];
            int sunit = (int)Params[4];
            int duration = (int)Params[5];
            int dunit = (int)Params[6];
            int liWkfDefId = (int)Params[7];
            int _priority = (int)Params[8];
            string _sub = (string)Params[9];
            if (_sub.Length > 0)
                _sub = "'" + modGeneral.GetQuotedString(_sub, true) + "'";
            else
                _sub = "NULL";
            string _meg = (string)Params[10];
            if (_meg.Length > 0)
                _meg = "'" + modGeneral.GetQuotedString(_meg, true) + "'";
            else
                _meg = "NULL";
            string _actProcDefId = "'" + modGeneral.GetQuotedString((string)Params[11], true) + "'";
            int outwardtimeout = (int)Params[12];
            int outwardtimeunit = (int)Params[13];            
            int _typeMask = (int)Params[14];
            string _classid = "'" + modGeneral.GetQuotedString((string)Params[15], true) + "'";

            moConn.StartSession();
            try
            {
            //Use the generic object ID generator to create a new unique object id
            liNewID = System.Convert.ToInt32(modGeneral.GetNextID(moConn, (int)ObjectIdResource.okWkfActivity));
            // The column list and VALUES are matched by position, so Params[12] and Params[13]
            // land in Timeout and TimeoutUnit right after DurationUnit; reordering one side
            // without the other shifts values into the wrong columns.
            string lsSQL = "INSERT INTO tblActivities " 
                        + " ([ActivityID],[ActivityName],[Description],[ActivityType],[StartTime],[StartTimeUnit],[Duration],[DurationUnit],[Timeout],[TimeoutUnit],[FKProcDefinitionID],[Priority],[Subject],[Message],[ActivityProcDefID],[ActivityTypeMask],ClassID) "
                        + " VALUES (" + liNewID.ToString() + "," + lsActivityName + "," + lsDescription + "," 
                        + liActivityType.ToString() + "," + start.ToString() + "," + sunit.ToString() + "," 
                        + duration.ToString() + "," + dunit.ToString() + "," + outwardtimeout.ToString() + "," 
                        + outwardtimeunit.ToString() + "," + liWkfDefId.ToString() + "," 
                        + _priority.ToString() + "," + _sub + "," + _meg + "," + _actProcDefId + "," + _typeMask.ToString()  + "," + _classid + ")";            
            // When zero rows are affected, the ID already drawn from GetNextID is replaced by -1
            // and is not returned.
            if (moConn.ExecuteNonQuery(lsSQL) == 0)
                liNewID = -1; //insert failed
            }
            finally
            {
                moConn.EndSession(true);
            }
            return liNewID;
        }

        public bool Update(int piwkfDefinitionID, string psActivityID, params object[] Params)
        {
            bool lbResult = false;
            string lsActivityName = "'" + modGeneral.GetQuotedString((string)Params[0], true) + "'";
            string lsDescription = (string)Params[1];
            if (lsDescription.Length > 0)
                lsDescription = "'" + modGeneral.GetQuotedString(lsDescription, true) + "'";
            else
                lsDescription = "NULL";
            int liActivityType = (int)Params[2];
            int start = (int)Params[3];
            int sunit = (int)Params[4];
            int duration = (int)Params[5];
            int dunit = (int)Params[6];
            // The row to update is chosen by Params[7] as FKProcDefinitionID together with
            // Params[11] as ActivityProcDefID; the piwkfDefinitionID and psActivityID arguments
            // take no part in the WHERE clause.
            int progID = (int)Params[7];
            int _priority = (int)Params[8];
            string _sub = (string)Params[9];
            if (_sub.Length > 0)
                _sub = "'" + modGeneral.GetQuotedString(_sub, true) + "'";
            else
                _sub = "NULL";
            string _meg = (string)Params[10];
            if (_meg.Length > 0)
                _meg = "'" + modGeneral.GetQuotedString(_meg, true) + "'";
            else
                _meg = "NULL";
            string _actProcDefId = "'" + modGeneral.GetQuotedString((string)Params[11], true) + "'";
            int outwardtimeout = (int)Params[12];
            int outwardtimeunit = (int)Params[13];
            int timeout_action = (int)Params[14];

            // Only name, description, timing, timeout, priority, subject and message are
            // rewritten; ActivityType, ActivityTypeMask and ClassID keep their stored values.
            string lsSQL = " UPDATE tblActivities SET  [ActivityName] = " + lsActivityName
                        + ",[Description] = " + lsDescription + ",[StartTime] = " + start.ToString()
                        + ",[StartTimeUnit] = " + sunit.ToString() + ",[Duration] = " + duration.ToString()
                        + ",[DurationUnit] = " + dunit.ToString() + ",[Timeout] = " + outwardtimeout.ToString() 
                        + ",[TimeoutUnit] = " + outwardtimeunit.ToString()
                        + ",[Priority] = " + _priority.ToString() + ",[Subject] = " + _sub + ",[Message] = " + _meg
                        + " WHERE FKProcDefinitionID = " + progID.ToString() + " AND ActivityProcDefID = " + _actProcDefId;
            // True when at least one row matched; every row sharing that definition ID and
            // ActivityProcDefID is updated together.
            if (moConn.ExecuteNonQuery(lsSQL) > 0)
                lbResult = true;

            return lbResult;
        }
        #endregion
    }
}
