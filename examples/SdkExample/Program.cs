/*
 * Example of the DMS SDK (renvevex). Logs in with the settings of a config folder (its
 * multi-user.gdx names the master DB), runs one command and logs out.
 *   mono SdkExample.exe [-c config folder] [-u user] [-p password] [command]
 * Commands:
 *   list (default)                 connected users, registered data DBs; opens data DB 1 (or -d ID),
 *                                  lists the entities in it and closes it
 *   disconnect TICKET              ends one user's session
 *   disconnect-inactive MINUTES    ends the sessions of this application idle longer than that
 *   register NAME DBNAME [HOST [PORT [USER PASSWORD]]]   tests the connection, registers the data DB
 *   hold ID | release ID           puts a registered data DB on hold / releases it
 *   registry ID KEY [VALUE]        opens data DB ID, reads (and sets) a registry key (DBRegKeysEnum)
 *   upgrade-data DBNAME [HOST [PORT [USER PASSWORD]]]     upgrades a data DB to 3820
 *   upgrade-master DBNAME [HOST [PORT [USER PASSWORD]]]   upgrades a master DB as far as the steps go (4009)
 */
using System;
using dmsHelper;
using renvevex;

namespace SdkExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string lsConfigFolder = System.IO.Path.GetFullPath("config");
            string lsUser = "admin", lsPassword = "admin";
            int llDBID = 1, i = 0;
            for (; i + 1 < args.Length && args[i].StartsWith("-"); i += 2)
            {
                switch (args[i])
                {
                    case "-c": lsConfigFolder = System.IO.Path.GetFullPath(args[i + 1]); break;
                    case "-u": lsUser = args[i + 1]; break;
                    case "-p": lsPassword = args[i + 1]; break;
                    case "-d": llDBID = int.Parse(args[i + 1]); break;
                }
            }
            string[] laCmd = new string[args.Length - i];
            Array.Copy(args, i, laCmd, 0, laCmd.Length);
            string lsCommand = laCmd.Length > 0 ? laCmd[0] : "list";

            CAuthenticationManager loAuthMgr = new CAuthenticationManager();
            loAuthMgr.AppSettings.ConfigFolder = lsConfigFolder;
            CCredentials loCredentials = new CCredentials();
            loCredentials.UserName = lsUser;
            loCredentials.Password = lsPassword;
            CSessionContext loSession;
            try
            {
                loSession = loAuthMgr.Login(loCredentials, AccessModeEnum.amFullAccess);
            }
            catch (Exception ex)
            {
                Console.WriteLine("login refused: " + ex.Message);
                return 1;
            }
            if (loSession == null)
            {
                Console.WriteLine("login refused");
                return 1;
            }
            Console.WriteLine("logged in as " + loSession.WhoAmI.UserName + ", ticket " + loSession.Ticket.TicketID);

            CConnectionManager loConnMgr = new CConnectionManager();
            loConnMgr.MasterDB = loSession.MasterDB;
            CDBManager loDBMgr = new CDBManager();
            loDBMgr.MasterDB = loSession.MasterDB;
            switch (lsCommand)
            {
                case "list":
                    foreach (CConnectedUser loUser in loConnMgr.ConnectedUsers)
                        Console.WriteLine("connected: " + loUser.OID + " " + ((ISecurityPrincipal)loUser.LogonUser).Name + " " + loUser.AppName + " on " + loUser.MachineName + " since " + loUser.SessionStartedOn);
                    foreach (CDBConnector loConnector in loDBMgr.DBConnectors)
                        Console.WriteLine("data DB " + loConnector.OID + ": " + loConnector.DisplayName + " (" + loConnector.DBName + " on " + loConnector.DBLocation + ")" + (loConnector.OnHold ? " on hold" : ""));
                    CDB loDB = new CDB();
                    loDB.Mount(loDBMgr.Retrive(llDBID), loSession);
                    Console.WriteLine("opened " + loDB.DisplayName + ", version " + loDB.DBVersion + (loDB.IsReadonly ? ", read-only" : ""));
                    foreach (CEntity loEntity in loDB.Schema.Entities)
                        Console.WriteLine("  " + loEntity.SchemaName + " (type code " + loEntity.EntityTypeCode + ")");
                    loDB.Unmount();
                    Console.WriteLine("closed");
                    break;
                case "disconnect":
                    Console.WriteLine("disconnected: " + loConnMgr.DisconnectUser(laCmd[1], "SdkExample"));
                    break;
                case "disconnect-inactive":
                    Console.WriteLine("disconnected inactive: " + loConnMgr.DisconnectInActiveUsers(loAuthMgr.AppSettings.AppName, int.Parse(laCmd[1])));
                    break;
                case "register":
                    CDBConnector loNew = Connector(laCmd, 2, loSession);
                    Console.WriteLine("connection test: " + ((IDBConnector)loNew).TestConnection());
                    Console.WriteLine("registered as data DB " + loDBMgr.SaveConnector(loNew));
                    break;
                case "hold":
                    Console.WriteLine("on hold: " + loDBMgr.DBPutOnHold(loDBMgr.Retrive(int.Parse(laCmd[1])), "SdkExample"));
                    break;
                case "release":
                    Console.WriteLine("released: " + loDBMgr.ReleaseDBOnHold(loDBMgr.Retrive(int.Parse(laCmd[1])), "SdkExample"));
                    break;
                case "registry":
                    CDB loRegDB = new CDB();
                    loRegDB.Mount(loDBMgr.Retrive(int.Parse(laCmd[1])), loSession);
                    DBRegKeysEnum leKey = (DBRegKeysEnum)Enum.Parse(typeof(DBRegKeysEnum), laCmd[2]);
                    if (laCmd.Length > 3)
                        Console.WriteLine("set: " + loRegDB.Registry.SetDBRegistryKey(leKey, laCmd[3]));
                    Console.WriteLine(laCmd[2] + " = " + loRegDB.Registry.GetDBRegistryKey(leKey));
                    loRegDB.Unmount();
                    break;
                case "upgrade-data":
                case "upgrade-master":
                    CDBConnector loUpg = Connector(laCmd, 1, loSession);
                    CDBUpgradeManager loUpgMgr = new CDBUpgradeManager();
                    Console.WriteLine("upgraded " + laCmd[1] + " to " + (lsCommand == "upgrade-data" ? loUpgMgr.UpgradeDataDB(loUpg, loSession) : loUpgMgr.UpgradeMasterDB(loUpg)));
                    break;
            }

            loAuthMgr.Logout(loSession);
            Console.WriteLine("logged out");
            return 0;
        }

        /// <summary>A MySQL connector named by paCmd[1] for the DB named at piAt, then host, port, user, password (the
        /// master DB's login unless given).</summary>
        private static CDBConnector Connector(string[] paCmd, int piAt, CSessionContext poSession)
        {
            CDBConnector loConnector = new CDBConnector();
            loConnector.DBType = DBTypeEnum.dbMySQL;
            loConnector.DisplayName = paCmd[1];
            loConnector.DBName = paCmd[piAt];
            loConnector.DBLocation = paCmd.Length > piAt + 1 ? paCmd[piAt + 1] : "127.0.0.1";
            loConnector.Port = paCmd.Length > piAt + 2 ? paCmd[piAt + 2] : "3306";
            loConnector.UserName = paCmd.Length > piAt + 3 ? paCmd[piAt + 3] : poSession.MasterDB.DBConnector.UserName;
            loConnector.Password = paCmd.Length > piAt + 4 ? paCmd[piAt + 4] : poSession.MasterDB.DBConnector.Password;
            return loConnector;
        }
    }
}
