/*
 * Manages the sign-in sessions stored in tblLogonSession through the CMasterDB assigned via
 * MasterDB, which every member dereferences and so must be set first. Reading ConnectedUsers first
 * runs the inactivity sweep, then returns a repository whose filter joins each session to its user
 * name, ordered by logon time. The sweep has two forms: one starts a policy service with a service
 * ticket, passes it to the helper and stops it afterwards; the other takes an application name and
 * a timeout in minutes from the caller. DisconnectUser checks the caller's privilege, deletes one
 * session row by ticket and writes an audit event.
 */
using dmsHelper;

namespace renvevex
{
    public class CConnectionManager
    {
        private CMasterDB moMasterDB;
        public CMasterDB MasterDB
        {
            get
            {
                return moMasterDB;
            }
            set
            {
                moMasterDB = value;
            }
        }

        //Function: get all the users' logon record in they system(tblLogonSession).
        public CConnectedUsers ConnectedUsers
        {
            get
            {
                // Runs before the query is built, so every read of this property can disconnect
                // users as a side effect.
                DisconnectInActiveUsers();//Disconnect users who have been inactive for a certain amount of time.

                CStatusQuery loSQLQuery = new CStatusQuery();
                loSQLQuery.SQL = "SELECT tblLogonSession.*,tblUsers.UserName AS UserIDName FROM tblLogonSession INNER JOIN tblUsers ON tblLogonSession.UserID = tblUsers.UserID ORDER BY tblLogonSession.LogonDateTime ";

                CConnectedUsers loConnectedUsers = new CConnectedUsers();

                ((IObjectRepository)loConnectedUsers).Init(moMasterDB, DependencyTypeEnum.dtChild, 0, true);
                ((IObjectRepository)loConnectedUsers).Filter = loSQLQuery;

                return loConnectedUsers;
            }
        }

        // Calls moddmsHelper.DisconnectInActiveUsers to forcibly disconnect inactive users
        public int DisconnectInActiveUsers()
        {
            CPolicyManagementService lo_Ticket_Mgmt = new CPolicyManagementService();

            // The ticket comes from the session's config folder and the DB connector, and the
            // service must be started before the helper receives it.
            lo_Ticket_Mgmt.StartService(moddmsHelper.GetServiceTicket(moMasterDB.Session.ConfigFolder, moMasterDB.DBConnector));

            int piInactiveUsersCount = moddmsHelper.DisconnectInActiveUsers(this, lo_Ticket_Mgmt,
                moMasterDB);

            // Stopped once the helper returns, and the helper's count is passed back unchanged.
            lo_Ticket_Mgmt.StopService();
            return piInactiveUsersCount;

        }

        /// <summary>
        /// Needs no policy service: the caller supplies the application name and the idle cutoff in
        /// minutes.
        /// </summary>
        public int DisconnectInActiveUsers(string psAppName, int piTimeOutMinutes)
        {
            return moddmsHelper.DisconnectInActiveUsers(this, psAppName, piTimeOutMinutes, moMasterDB, ErrorModeEnum.ThrowException);
        }

        public bool DisconnectUser(string psTicketID, string psReason)
        {
            bool pbSuccess = false;
            CAuthorizationManager loAuthMgr = new CAuthorizationManager();
            // Only srDeny blocks the call, so any other security result goes on to the delete.
            if (loAuthMgr.AllowAccess(moMasterDB.Session.WhoAmI, PrivilegeGroupEnum.pDisconnectUser) == SecurityResultEnum.srDeny)
            {
                modAuditTrail.AuditEvent(moMasterDB, 3002.ToString(), EventGroupEnum.egOthers
                , 0, 0, EventResultEnum.erPermissionDenied);
                // If RaiseError returns instead of throwing, the caller gets false.
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DISCONNECT_USER, "CConnectionManager:DisconnectUser");
                return pbSuccess;
            }


            CPassThroughQuery loDBQuery = new CPassThroughQuery();
            IPersistContext loPersistContext = moMasterDB;
            // The ticket ID goes through the adaptor's DBStringW before it is joined into the SQL
            // text.
            loDBQuery.SQL = "DELETE FROM tblLogonSession WHERE TicketID = " + loPersistContext.Adaptor().DBStringW(psTicketID);
            // Success needs at least one deleted row, so an unknown ticket returns false and
            // writes no audit record.
            if (loPersistContext.ExecuteNonQuery(loDBQuery) > 0)
            {
                modAuditTrail.AuditEvent(moMasterDB, 3002.ToString(), EventGroupEnum.egOthers
                                       , 0, 0, EventResultEnum.erSuccess, psReason);
                pbSuccess = true;
            }

            return pbSuccess;

        }
    }
}
