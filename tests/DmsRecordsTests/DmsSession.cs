/*
 * The SDK's start as the tests use it (install.sh prepares MariaDB: master DB renrato_dms_master,
 * data DB 1 renrato_dms_data, settings in config/): admin logs in, data DB 1 is mounted. A custom
 * data entity ("recR ..." with a unique suffix) is created through the schema manager, secured, and
 * role 1 gets every privilege of it; Dispose deletes the entity (its table, fields and secure-entity
 * rows) and logs out.
 */
using System;
using System.IO;
using dmsHelper;
using renvevex;

namespace DmsRecordsTests
{
    internal sealed class DmsSession : IDisposable
    {
        internal static readonly string RepoRoot = FindRoot();
        internal static readonly string ConfigFolder = Path.Combine(RepoRoot, "config");

        internal CAuthenticationManager AuthMgr;
        internal CSessionContext Session;
        internal CDB DB;

        private static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string psSourceFile = "")
        {
            foreach (string lsStart in new[] { new Uri(typeof(DmsSession).Assembly.CodeBase).LocalPath, psSourceFile })
            {
                string lsDir = Path.GetDirectoryName(lsStart);
                while (lsDir != null && !File.Exists(Path.Combine(lsDir, "DMS.slnx")))
                    lsDir = Path.GetDirectoryName(lsDir);
                if (lsDir != null)
                    return lsDir;
            }
            return null;
        }

        internal DmsSession(string psConfigFolder = null)
        {
            AuthMgr = new CAuthenticationManager();
            AuthMgr.AppSettings.ConfigFolder = psConfigFolder ?? ConfigFolder;
            AuthMgr.AppSettings.AppName = "DmsRecordsTests";
            CCredentials loCredentials = new CCredentials();
            loCredentials.UserName = "admin";
            loCredentials.Password = "admin";
            Session = AuthMgr.Login(loCredentials, AccessModeEnum.amFullAccess);
            DB = Mount();
        }

        internal CDB Mount()
        {
            CDBManager loDBMgr = new CDBManager();
            loDBMgr.MasterDB = Session.MasterDB;
            CDB loDB = new CDB();
            loDB.Mount(loDBMgr.Retrive(1), Session);
            return loDB;
        }

        internal static string UniqueName(string psWhat)
        {
            return "recR " + psWhat + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>A new secured data entity; role 1 (admin's) gets every privilege of it at plOrganization.</summary>
        internal CEntity NewEntity(string psWhat)
        {
            CEntity loEntity = new CEntity();
            loEntity.Name = UniqueName(psWhat);
            loEntity.EntityType = EntityTypeEnum.etDataEntity;
            loEntity.IsSecured = true;
            DB.Schema.SaveEntity(loEntity);
            CSecurityManager loSecMgr = new CSecurityManager();
            loSecMgr.MasterDB = Session.MasterDB;
            foreach (CPrivilege loPrivilege in loSecMgr.SecureEntityPrivileges(DB.GUID, loEntity.EntityTypeCode))
            {
                CRolePrivilege loGrant = new CRolePrivilege();
                loGrant.RoleID = 1;
                loGrant.PrivilegeID = loPrivilege.OID;
                loGrant.PrivilegeLevel = PrivilegeLevelEnum.plOrganization;
                loSecMgr.SaveRolePrivilege(loGrant);
            }
            return loEntity;
        }

        internal void DropEntity(CEntity poEntity)
        {
            if (poEntity == null || poEntity.OID == 0)
                return;
            DB.Schema.DeleteEntity(poEntity, "DmsRecordsTests");
        }

        public void Dispose()
        {
            DB.Unmount();
            AuthMgr.Logout(Session);
        }
    }
}
