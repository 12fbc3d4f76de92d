/*
 * Example of the DMS SDK (renvevex): logs in with the settings of a config folder (multi-user.gdx
 * names the master DB), lists the connected users and the registered data DBs, opens (mounts) a
 * data DB, lists the entities (tables) in it with their row counts, closes it and logs out.
 *   mono SdkExample.exe [config folder] [user] [password] [DB ID]
 */
using System;
using renvevex;

namespace SdkExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string lsConfigFolder = args.Length > 0 ? args[0] : System.IO.Path.GetFullPath("config");
            string lsUser = args.Length > 1 ? args[1] : "admin";
            string lsPassword = args.Length > 2 ? args[2] : "admin";
            int llDBID = args.Length > 3 ? int.Parse(args[3]) : 1;

            CAuthenticationManager loAuthMgr = new CAuthenticationManager();
            loAuthMgr.AppSettings.ConfigFolder = lsConfigFolder;
            CCredentials loCredentials = new CCredentials();
            loCredentials.UserName = lsUser;
            loCredentials.Password = lsPassword;
            CSessionContext loSession = loAuthMgr.Login(loCredentials, AccessModeEnum.amFullAccess);
            if (loSession == null)
            {
                Console.WriteLine("login refused");
                return 1;
            }
            Console.WriteLine("logged in as " + loSession.WhoAmI.UserName + ", ticket " + loSession.Ticket.TicketID);

            CConnectionManager loConnMgr = new CConnectionManager();
            loConnMgr.MasterDB = loSession.MasterDB;
            foreach (CConnectedUser loUser in loConnMgr.ConnectedUsers)
            {
                Console.WriteLine("connected: " + loUser.OID + " " + loUser.AppName + " " + loUser.MachineName + " since " + loUser.SessionStartedOn);
            }

            CDBManager loDBMgr = new CDBManager();
            loDBMgr.MasterDB = loSession.MasterDB;
            foreach (CDBConnector loConnector in loDBMgr.DBConnectors)
            {
                Console.WriteLine("data DB " + loConnector.OID + ": " + loConnector.DisplayName + " (" + loConnector.DBName + " on " + loConnector.DBLocation + ")" + (loConnector.OnHold ? " on hold" : ""));
            }

            CDB loDB = new CDB();
            loDB.Mount(loDBMgr.Retrive(llDBID), loSession);
            Console.WriteLine("opened " + loDB.DisplayName + ", version " + loDB.DBVersion + (loDB.IsReadonly ? ", read-only" : ""));
            foreach (CEntity loEntity in loDB.Schema.Entities)
            {
                Console.WriteLine("  " + loEntity.SchemaName + " (" + loEntity.Name + ", type code " + loEntity.EntityTypeCode + ")");
            }
            loDB.Unmount();
            Console.WriteLine("closed");

            loAuthMgr.Logout(loSession);
            Console.WriteLine("logged out");
            return 0;
        }
    }
}
