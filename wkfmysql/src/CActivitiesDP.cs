/*
 * Reads and writes activity rows in tblActivities by building MySQL statements as text and running
 * them through the IConnection that Init supplies. The read methods return the connection's
 * iterator directly. Add and Update unpack a positional object array, quote strings with
 * modGeneral.GetQuotedString and turn empty text into SQL NULL. Add draws its new key from
 * modGeneral.GetNextID inside a session. Delete removes an activity's parameter and property bag
 * rows before the activity row, all in one session. Init must run before any other member, because
 * every method uses the stored connection.
 */
using WkfHelper;
using modGeneral = WkfHelper.modGeneral;

namespace wkfmysql;

public class CActivitiesDP : IActivitiesDP, IDataSource
{

    /// <summary>
    /// Set only by Init; every query method dereferences it, so calling one of them first throws
    /// NullReferenceException.
    /// </summary>
    private IConnection moConn;
    public void Init(IConnection poConn)
    {
        moConn = poConn;
    }

    /// <summary>
    /// Returns true whenever no exception escapes, whatever number of rows the statements removed.
    /// </summary>
    public bool Delete(int piwkfDefinitionID, string psActivityID)
    {
        // The three deletes share one session, opened here and closed in the finally block even
        // when a statement throws.
        moConn.StartSession();
        try
        {
            string sSQLDel;
            // Bag rows that reference the activity through FKActivityID are cleared first, so none
            // remain once the activity row is gone; the ID is compared as a quoted string.
            sSQLDel = "DELETE FROM tblActivityParamBag WHERE FKActivityID = '" + modGeneral.GetQuotedString(psActivityID) + "'";
            moConn.ExecuteNonQuery(sSQLDel);
            sSQLDel = "DELETE FROM tblActivityPropertyBag WHERE FKActivityID = '" + modGeneral.GetQuotedString(psActivityID) + "'";
            moConn.ExecuteNonQuery(sSQLDel);
            sSQLDel = "DELETE FROM tblActivities WHERE ActivityID = '" + modGeneral.GetQuotedString(psActivityID) + "'";
            moConn.ExecuteNonQuery(sSQLDel);

        }
        finally
        {
            // Called with true on both the normal and the exception path; after it, any exception
            // keeps propagating.
            moConn.EndSession(true);
        }
        return true;
    }

    /// <summary>
    /// The select column list is the same in all three readers, so callers can read their iterators
    /// the same way.
    /// </summary>
    public IListIterator GetActivitiesForProcess(int piProcessID)
    {
        //returns a Database iterator for the Activities entries for the wkfDefinitionID specified
        string sSQLString = "SELECT ActivityID,ActivityName,Description,ActivityType,StartTime,StartTimeUnit,Duration,DurationUnit,Timeout,TimeoutUnit,FKProcDefinitionID,Priority,Subject,Message,ActivityProcDefID,ActivityTypeMask,ClassID " +
            "FROM tblActivities ";
        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " WHERE FKProcDefinitionID = " + piProcessID;

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString) ;
    }

    public IListIterator GetActivityByID(int piActivityID)
    {
        //returns a Database iterator for the Activities entries for the ActivityID specified
        string sSQLString = "SELECT ActivityID,ActivityName,Description,ActivityType,StartTime,StartTimeUnit,Duration,DurationUnit,Timeout,TimeoutUnit,FKProcDefinitionID,Priority,Subject,Message,ActivityProcDefID,ActivityTypeMask,ClassID " +
            "FROM tblActivities ";
        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " WHERE ActivityID = " + piActivityID;

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString) ;
    }

    /// <summary>
    /// ParseFilter passes the argument through unchanged, so the caller supplies a complete SQL
    /// tail. For example, Load("WHERE Priority = 2") runs "... FROM tblActivities  WHERE Priority =
    /// 2", while the empty default returns every row.
    /// </summary>
    public IListIterator Load(string psQueryXML = "")
    {
        //returns a Database iterator for the Activities entries in the Database
        string sSQLString = "SELECT ActivityID,ActivityName,Description,ActivityType,StartTime,StartTimeUnit,Duration,DurationUnit,Timeout,TimeoutUnit,FKProcDefinitionID,Priority,Subject,Message,ActivityProcDefID,ActivityTypeMask,ClassID " +
            "FROM tblActivities ";
        // Prepare Filter XML to be send to the Engine
        sSQLString = sSQLString + " " + ParseFilter(psQueryXML);

        // Carry out the Query and get the Results
        return moConn.Execute(sSQLString) ;
    }

    /// <summary>
    /// True when another activity in the same definition already has a name matching psName; the
    /// row with piActivityID is excluded, so a renamed activity does not clash with itself.
    /// </summary>
    public bool ActivityExist(string psName, int piWkfDefID, int piActivityID)
    {
        // LIKE wildcards are escaped first and quoting is applied afterwards, so psName is matched
        // literally rather than as a pattern.
        string EscapedName = modQueryHelper.EscapeLikeExpression(psName);

        return modQueryHelper.Exists(moConn, "tblActivities", "FKProcDefinitionID = " + piWkfDefID + " AND ActivityID <> " + piActivityID + " AND ActivityName LIKE '" + modGeneral.GetQuotedString(EscapedName) + "'");
    }

    /// <summary>
    /// poParams is positional: 0 name, 1 description, 2-6 type plus start and duration values and
    /// units, 7 the FKProcDefinitionID value, 8 priority, 9 subject, 10 message, 11
    /// ActivityProcDefID, 12-13 timeout and unit, 14 type mask, 15 ClassID. Each int slot must hold
    /// a boxed int, or the cast throws InvalidCastException.
    /// </summary>
    public int Add(params object[] poParams)
    {
        //adds a new Activities entry and returns the newly created Activities' ID when sucessful otherwise returns -1 when there is a failure 
        int iID = 0;
        iID = -1;
        // The name is always quoted, so an empty name is stored as '' rather than NULL.
        string sName = "'" + modGeneral.GetQuotedString((string)poParams[0]) + "'";
        string sDescription = (string)poParams[1];
        // Description, subject and message become NULL when empty. A null string here throws at
        // .Length, unlike slots 11 and 15, which use ?? to fall back to ''.
        if (sDescription.Length > 0)
        {
            sDescription = "'" + modGeneral.GetQuotedString(sDescription, false) + "'";
        }
        else
        {
            sDescription = "NULL";
        }
        int iActivityType = (int)poParams[2];
        int iStartTime = (int)poParams[3];
        int iStartTimeUnit = (int)poParams[4];
        int iDuration = (int)poParams[5];
        int iDurationUnit = (int)poParams[6];
        int iKeyHandle = (int)poParams[7];
        int iPriority = (int)poParams[8];

        //string buffer 
        string sSubject = (string)poParams[9];
        if (sSubject.Length > 0)
        {
            sSubject = "'" + modGeneral.GetQuotedString(sSubject) + "'";
        }
        else
        {
            sSubject = "NULL";
        }

        //string buffer 
        string sMessage = (string)poParams[10];
        if (sMessage.Length > 0)
        {
            sMessage = "'" + modGeneral.GetQuotedString(sMessage, false) + "'";
        }
        else
        {
            sMessage = "NULL";
        }
        // A null ActivityProcDefID or ClassID is stored as an empty quoted string, never as NULL.
        string sActivityProcDefID = "'" + modGeneral.GetQuotedString((string)poParams[11] ?? string.Empty) + "'";
        int iTimeout = (int)poParams[12];
        int iTimeoutUnit = (int)poParams[13];
        int iActivitiesTypeMask = (int)poParams[14];
        string sClassID = "'" + modGeneral.GetQuotedString((string)poParams[15] ?? string.Empty) + "'";

        this.moConn.StartSession();
        try
        {
            // GetNextID returns text that int.Parse converts. Non-numeric text throws
            // FormatException and skips the insert, while the finally block still ends the
            // session.
            iID = int.Parse(modGeneral.GetNextID(this.moConn, -7));

            // Values follow column order, not poParams order: the timeout and its unit (slots
            // 12-13) land between DurationUnit and FKProcDefinitionID.
            string sSQLString = "INSERT INTO tblActivities " +
                " (`ActivityID`,`ActivityName`,`Description`,`ActivityType`,`StartTime`,`StartTimeUnit`," +
                "`Duration`,`DurationUnit`,`Timeout`,`TimeoutUnit`,`FKProcDefinitionID`,`Priority`,`Subject`," +
                "`Message`,`ActivityProcDefID`,`ActivityTypeMask`,ClassID) " +
                " VALUES (" + iID + "," + sName + "," + sDescription + "," + iActivityType + "," + iStartTime + "," + iStartTimeUnit + "," + iDuration + "," + iDurationUnit + "," + iTimeout + "," + iTimeoutUnit + "," + iKeyHandle + "," + iPriority + "," + sSubject + "," + sMessage + "," + sActivityProcDefID + "," + iActivitiesTypeMask + "," + sClassID + ")";
            // Zero affected rows reports failure as -1, even though an ID was already drawn.
            if (this.moConn.ExecuteNonQuery(sSQLString) == 0)
            {
                iID = -1;
            }
        }
        finally
        {
            this.moConn.EndSession(true);
        }
        return iID;
    }

    /// <summary>
    /// Rows are matched by poParams[7] against FKProcDefinitionID and poParams[11] against
    /// ActivityProcDefID, using the same slot layout as Add.
    /// </summary>
    public bool Update(int piwkfDefinitionID, string psActivityID, params object[] poParams)
    {

        //updates the Activities entries with the new values and returns true if sucess
        bool ret = false;


        string sName = "'" + modGeneral.GetQuotedString((string)poParams[0]) + "'";
        string sDescription = (string)poParams[1];
        if (sDescription.Length > 0)
        {
            sDescription = "'" + modGeneral.GetQuotedString(sDescription, false) + "'";
        }
        else
        {
            sDescription = "NULL";
        }

        int iActivityType = (int)poParams[2];
        int iStartTime = (int)poParams[3];
        int iStartTimeUnit = (int)poParams[4];
        int iDuration = (int)poParams[5];
        int iDurationUnit = (int)poParams[6];
        int iKeyHandle = (int)poParams[7];
        int iPriority = (int)poParams[8];

        string sSubject = (string)poParams[9];
        if (sSubject.Length > 0)
        {
            sSubject = "'" + modGeneral.GetQuotedString(sSubject) + "'";
        }
        else
        {
            sSubject = "NULL";
        }


        string sMessage = (string)poParams[10];
        if (sMessage.Length > 0)
        {
            sMessage = "'" + modGeneral.GetQuotedString(sMessage, false) + "'";
        }
        else
        {
            sMessage = "NULL";
        }

        string sActivityProcDefID = "'" + modGeneral.GetQuotedString((string)poParams[11] ?? string.Empty) + "'";
        int iTimeout = (int)poParams[12];
        int iTimeoutUnit = (int)poParams[13];
        int iActivitiesTypeMask = (int)poParams[14];



        // Every row sharing that FKProcDefinitionID and ActivityProcDefID pair receives the same
        // values.
        string sSQLString = " UPDATE tblActivities SET " +
            " `ActivityName` = " + sName + "," +
            "`Description` = " + sDescription + "," +
            "`StartTime` = " + iStartTime + "," +
            "`StartTimeUnit` = " + iStartTimeUnit + "," +
            "`Duration` = " + iDuration + "," +
            "`DurationUnit` = " + iDurationUnit + "," +
            "`Timeout` = " + iTimeout + "," +
            "`TimeoutUnit` = " + iTimeoutUnit + "," +
            "`Priority` = " + iPriority + "," +
            "`Subject` = " + sSubject + "," +
            "`Message` = " + sMessage +
            " WHERE FKProcDefinitionID = " + iKeyHandle +
            " AND ActivityProcDefID = " + sActivityProcDefID;

        // True when at least one row was affected, false when none matched.
        if (moConn.ExecuteNonQuery(sSQLString) > 0)
        {
            ret = true;
        }

        return ret;
    }


    /// <summary>
    /// Identity pass-through; Load relies on it returning the caller's clause exactly as given.
    /// </summary>
    private string ParseFilter(string psQueryXML)
    {
        return psQueryXML;
    }
}
