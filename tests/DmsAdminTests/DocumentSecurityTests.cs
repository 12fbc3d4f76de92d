using System;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsAdminTests
{
    /// <summary>
    /// Who may see a document. The test user's role opens the data DB and views documents at
    /// the "shared" level only, so the user sees a document of the administrator once it is shared
    /// with the user or labelled with a label whose entries grant the user the view permission, and
    /// no longer once it is restricted for the user.
    /// </summary>
    public class DocumentSecurityTests
    {
        private const int DB_VIEW_PRIVILEGE = 902;         // view of the "Database" secure entity (dms-master-mysql.sql)
        private const int DOCUMENT_VIEW_PRIVILEGE = 912;   // view of the "Document" secure entity

        private static void Grant(CSecurityManager poSecMgr, CRole poRole, int plPrivilegeID, PrivilegeLevelEnum peLevel)
        {
            CRolePrivilege loGrant = new CRolePrivilege();
            loGrant.RoleID = poRole.OID;
            loGrant.PrivilegeID = plPrivilegeID;
            loGrant.PrivilegeLevel = peLevel;
            Assert.NotEqual(0, poSecMgr.SaveRolePrivilege(loGrant));
        }

        private static CSecurityObjectProxy Principal(CUser poUser)
        {
            CSecurityObjectProxy loProxy = new CSecurityObjectProxy();
            loProxy.ID = poUser.OID;
            loProxy.Name = poUser.Name;
            loProxy.PrincipalType = SecurityPrincipalTypeEnum.User;
            return loProxy;
        }

        private static CEntityAccessAce Ace(CDocumentManager poDocMgr, int plDocumentID, AceTypeEnum peType, CUser poUser)
        {
            CEntityAccessAce loAce = new CEntityAccessAce();
            loAce.AceTypeMask = peType;
            loAce.BindToTarget(poDocMgr.RetriveDocument(plDocumentID));
            loAce.PrincipalAccess.SecurityPrincipal = Principal(poUser);
            loAce.PrincipalAccess.PermissionBitMask = PermissionEnum.pView;
            return loAce;
        }

        /// <summary>Whether a new session of the user finds the document.</summary>
        private static bool Sees(CUser poUser, int plDocumentID)
        {
            CDocumentManager loDocMgr = new CDocumentManager();
            loDocMgr.DB = Docs.MountDataDB(Admin.Login(poUser.Name, "Start#123"));
            return loDocMgr.RetriveDocument(plDocumentID) != null;
        }

        [Fact]
        public void Shares_restrictions_and_labels_decide_what_a_user_sees()
        {
            CSessionContext loAdmin = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loAdmin);
            CSecurityManager loSecMgr = new CSecurityManager();
            loSecMgr.MasterDB = loAdmin.MasterDB;
            string lsTag = Admin.Tag();
            CUser loUser = Admin.NewUser(loUserMgr, "s" + lsTag, "Start#123");
            CRole loRole = Admin.NewRole(loUserMgr, "r" + lsTag);
            Assert.True(loUserMgr.AddUserRoleLink(loUser, loRole));
            Grant(loSecMgr, loRole, (int)PrivilegeGroupEnum.pOpenDB, PrivilegeLevelEnum.plOrganization);
            Grant(loSecMgr, loRole, DB_VIEW_PRIVILEGE, PrivilegeLevelEnum.plOrganization);
            Grant(loSecMgr, loRole, DOCUMENT_VIEW_PRIVILEGE, PrivilegeLevelEnum.plShared);

            CDB loDB = Docs.MountDataDB(loAdmin);
            CDocumentManager loDocMgr = new CDocumentManager();
            loDocMgr.DB = loDB;
            int llShared = Docs.NewDocument(loDB, "shared " + lsTag);
            int llLabelled = Docs.NewDocument(loDB, "labelled " + lsTag);
            Assert.False(Sees(loUser, llShared));
            Assert.False(Sees(loUser, llLabelled));

            // share: the user now sees the document, the administrator lists the entry
            Assert.NotEqual(0, loSecMgr.Share(loDB, Ace(loDocMgr, llShared, AceTypeEnum.atShare, loUser)));
            Assert.True(Sees(loUser, llShared));
            Assert.Equal(1, loSecMgr.BulkRetriveShareAce(loDB, loDocMgr.RetriveDocument(llShared)).Count);

            // restriction beats the share
            Assert.True(loSecMgr.Restrict(loDB, Ace(loDocMgr, llShared, AceTypeEnum.atRestrict, loUser)));
            Assert.False(Sees(loUser, llShared));
            Assert.Equal(1, loSecMgr.BulkRetriveRestrictAce(loDB, loDocMgr.RetriveDocument(llShared)).Count);

            // the restriction removed, the share counts again; the share removed, nothing is left
            Assert.True(loSecMgr.RemoveRestriction(loDB, loSecMgr.BulkRetriveRestrictAce(loDB, loDocMgr.RetriveDocument(llShared)).Item(0)));
            Assert.True(Sees(loUser, llShared));
            Assert.True(loSecMgr.RemoveShare(loDB, loSecMgr.BulkRetriveShareAce(loDB, loDocMgr.RetriveDocument(llShared)).Item(0)));
            Assert.False(Sees(loUser, llShared));

            // a label whose entry grants the user the view permission
            CSecurityLabel loLabel = new CSecurityLabel();
            loLabel.Name = "l" + lsTag;
            loLabel.Description = "test label";
            loLabel.LabelType = LabelTypeEnum.ltDocument;
            Assert.NotEqual(0, loSecMgr.SaveSecurityLabel(loLabel));
            CSecurityLabelAce loLabelAce = new CSecurityLabelAce();
            loLabelAce.BindToSecurityLabel(loLabel);
            loLabelAce.PrincipalAccess.SecurityPrincipal = Principal(loUser);
            loLabelAce.PrincipalAccess.PermissionBitMask = PermissionEnum.pView;
            Assert.NotEqual(0, loSecMgr.SaveSecurityLabelAce(loLabelAce));
            Assert.True(loSecMgr.SetSecurityLabel(loDB, loDocMgr.RetriveDocument(llLabelled), loLabel));
            Assert.True(Sees(loUser, llLabelled));

            // assigned to the user, the document is the user's own; the owner level then shows it
            int llAssigned = Docs.NewDocument(loDB, "assigned " + lsTag);
            Assert.False(Sees(loUser, llAssigned));
            Assert.True(loSecMgr.Assign(loDB, loDocMgr.RetriveDocument(llAssigned), Principal(loUser)));
            Assert.Equal(loUser.OID, loDocMgr.RetriveDocument(llAssigned).Owner.ID);

            // the administrator sees both throughout
            Assert.NotNull(loDocMgr.RetriveDocument(llShared));
            Assert.NotNull(loDocMgr.RetriveDocument(llLabelled));
        }

        /// <summary>
        /// A mount copies the users created since the last copy into the data DB. Dates are kept to
        /// the second, so a user created in the second of the last copy is copied at the next one;
        /// else a document assigned to the user drops out of every listing.
        /// </summary>
        [Fact]
        public void A_user_created_in_the_second_of_the_last_copy_reaches_the_data_db()
        {
            CSessionContext loAdmin = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loAdmin);
            CSecurityManager loSecMgr = new CSecurityManager();
            loSecMgr.MasterDB = loAdmin.MasterDB;
            Admin.NewUser(loUserMgr, "w" + Admin.Tag(), "Start#123");
            while (DateTime.UtcNow.Millisecond > 100)
                System.Threading.Thread.Sleep(10);
            Docs.MountDataDB(loAdmin);
            CUser loUser = Admin.NewUser(loUserMgr, "n" + Admin.Tag(), "Start#123");
            System.Threading.Thread.Sleep(1100);
            Assert.True(loUserMgr.SetPassword(loUser, "Start#124"));

            CDB loDB = Docs.MountDataDB(loAdmin);
            CDocumentManager loDocMgr = new CDocumentManager();
            loDocMgr.DB = loDB;
            int llDocument = Docs.NewDocument(loDB, "copied " + loUser.Name);
            Assert.True(loSecMgr.Assign(loDB, loDocMgr.RetriveDocument(llDocument), Principal(loUser)));
            Assert.NotNull(loDocMgr.RetriveDocument(llDocument));
        }

        [Fact]
        public void A_folder_takes_a_content_label_and_gives_it_up()
        {
            CSessionContext loAdmin = Admin.Login();
            CSecurityManager loSecMgr = new CSecurityManager();
            loSecMgr.MasterDB = loAdmin.MasterDB;
            CDB loDB = Docs.MountDataDB(loAdmin);
            CVirtualFolderManager loFolderMgr = new CVirtualFolderManager();
            loFolderMgr.DB = loDB;
            CVirtualFolder loFolder = new CVirtualFolder();
            loFolder.Name = "f" + Admin.Tag();
            int llFolderID = loFolderMgr.Save(loFolder);
            Assert.NotEqual(0, llFolderID);
            CSecurityLabel loLabel = new CSecurityLabel();
            loLabel.Name = "c" + Admin.Tag();
            loLabel.Description = "content label";
            loLabel.LabelType = LabelTypeEnum.ltDocument;
            Assert.NotEqual(0, loSecMgr.SaveSecurityLabel(loLabel));

            Assert.True(loSecMgr.SetContentSecurityLabel(loDB, loFolderMgr.Retrive(llFolderID), loLabel));
            Assert.Equal(loLabel.OID, loFolderMgr.Retrive(llFolderID).ContentSecurityLabel.EntityID);
            Assert.True(loSecMgr.SetContentSecurityLabel(loDB, loFolderMgr.Retrive(llFolderID), null));
            Assert.Null(loFolderMgr.Retrive(llFolderID).ContentSecurityLabel);
        }

        [Fact]
        public void A_user_without_the_share_privilege_may_not_share()
        {
            CSessionContext loAdmin = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loAdmin);
            CSecurityManager loAdminSec = new CSecurityManager();
            loAdminSec.MasterDB = loAdmin.MasterDB;
            string lsTag = Admin.Tag();
            CUser loUser = Admin.NewUser(loUserMgr, "q" + lsTag, "Start#123");
            CUser loOther = Admin.NewUser(loUserMgr, "o" + lsTag, "Start#123");
            CRole loRole = Admin.NewRole(loUserMgr, "r" + lsTag);
            Assert.True(loUserMgr.AddUserRoleLink(loUser, loRole));
            Grant(loAdminSec, loRole, (int)PrivilegeGroupEnum.pOpenDB, PrivilegeLevelEnum.plOrganization);
            Grant(loAdminSec, loRole, DB_VIEW_PRIVILEGE, PrivilegeLevelEnum.plOrganization);
            Grant(loAdminSec, loRole, DOCUMENT_VIEW_PRIVILEGE, PrivilegeLevelEnum.plOrganization);
            int llDocumentID = Docs.NewDocument(Docs.MountDataDB(loAdmin), "d" + lsTag);

            CSessionContext loSession = Admin.Login(loUser.Name, "Start#123");
            CDB loDB = Docs.MountDataDB(loSession);
            CDocumentManager loDocMgr = new CDocumentManager();
            loDocMgr.DB = loDB;
            Assert.NotNull(loDocMgr.RetriveDocument(llDocumentID));
            CSecurityManager loSecMgr = new CSecurityManager();
            loSecMgr.MasterDB = loSession.MasterDB;
            Assert.Equal(0, loSecMgr.Share(loDB, Ace(loDocMgr, llDocumentID, AceTypeEnum.atShare, loOther)));
            CDocumentManager loAdminDocs = new CDocumentManager();
            loAdminDocs.DB = Docs.MountDataDB(loAdmin);
            Assert.Equal(0, loAdminSec.BulkRetriveShareAce(loAdminDocs.DB, loAdminDocs.RetriveDocument(llDocumentID)).Count);
        }

        /// <summary>A virtual folder is not a secured entity: the object check lets any user link to it.</summary>
        [Fact]
        public void An_entity_that_is_not_secured_passes_the_object_check()
        {
            CSessionContext loAdmin = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loAdmin);
            CSecurityManager loSecMgr = new CSecurityManager();
            loSecMgr.MasterDB = loAdmin.MasterDB;
            string lsTag = Admin.Tag();
            CUser loUser = Admin.NewUser(loUserMgr, "u" + lsTag, "Start#123");
            CRole loRole = Admin.NewRole(loUserMgr, "r" + lsTag);
            Assert.True(loUserMgr.AddUserRoleLink(loUser, loRole));
            Grant(loSecMgr, loRole, (int)PrivilegeGroupEnum.pOpenDB, PrivilegeLevelEnum.plOrganization);
            Grant(loSecMgr, loRole, DB_VIEW_PRIVILEGE, PrivilegeLevelEnum.plOrganization);
            CVirtualFolderManager loFolderMgr = new CVirtualFolderManager();
            loFolderMgr.DB = Docs.MountDataDB(loAdmin);
            CVirtualFolder loFolder = new CVirtualFolder();
            loFolder.Name = "f" + lsTag;
            int llFolderID = loFolderMgr.Save(loFolder);

            CDB loDB = Docs.MountDataDB(Admin.Login(loUser.Name, "Start#123"));
            Assert.False(loDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeCodeEnum.dmsVirtualFolder).IsSecured);
            Assert.Equal(0, new CAuthorizationManager().EnforceObjectLevelAccess(loDB, loFolderMgr.Retrive(llFolderID), PrivilegeGroupEnum.pLink, PermissionEnum.pLink));
        }
    }
}
