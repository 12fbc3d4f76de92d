using System;
using System.Linq;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsAdminTests
{
    /// <summary>Users, groups, roles, membership and passwords under the password policy.</summary>
    public class PrincipalTests
    {
        [Fact]
        public void User_group_and_role_are_created_linked_and_listed()
        {
            CSessionContext loSession = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loSession);
            string lsTag = Admin.Tag();
            CUser loUser = Admin.NewUser(loUserMgr, "u" + lsTag, "Start#123");
            CGroup loGroup = new CGroup();
            loGroup.Name = "g" + lsTag;
            loGroup.Description = "test group";
            int llGroupID = loUserMgr.SaveGroup(loGroup);
            Assert.NotEqual(0, llGroupID);
            CRole loRole = Admin.NewRole(loUserMgr, "r" + lsTag);

            Assert.True(loUserMgr.AddUserGroupLink(loUser, loGroup));
            Assert.True(loUserMgr.AddUserRoleLink(loUser, loRole));

            Assert.Equal(new[] { "u" + lsTag }, loUserMgr.RetriveGroup(llGroupID).Members.Cast<CUser>().Select(u => u.Name).ToArray());
            CUser loReread = loUserMgr.RetriveUser(loUser.OID);
            Assert.Equal(new[] { "Administrators", "g" + lsTag }, loReread.MemberOf.Cast<CGroup>().Select(g => g.Name).OrderBy(n => n).ToArray());
            Assert.Equal(new[] { "r" + lsTag }, loReread.Roles.Cast<CRole>().Select(r => r.Name).ToArray());

            Assert.True(loUserMgr.RemoveUserGroupLink(loUser, loGroup));
            Assert.Empty(loUserMgr.RetriveGroup(llGroupID).Members.Cast<CUser>());
            Admin.Logout(loSession);
        }

        [Fact]
        public void A_user_without_roles_lists_none()
        {
            CSessionContext loSession = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loSession);
            CUser loUser = Admin.NewUser(loUserMgr, "n" + Admin.Tag(), "Start#123");
            Assert.Empty(loUserMgr.RetriveUser(loUser.OID).Roles.Cast<CRole>());
            Admin.Logout(loSession);
        }

        [Fact]
        public void A_role_looked_up_by_name_before_any_filter_is_not_found()
        {
            Assert.Null(new CUserRoles().GetUserRoleByName("Administrators"));
        }

        [Fact]
        public void A_users_system_privileges_are_walked_row_by_row()
        {
            CSessionContext loSession = Admin.Login();
            CUserPrivileges loPrivileges = loSession.WhoAmI.SystemPrivileges;
            string[] laWalked = loPrivileges.Cast<CUserPrivilege>().Select(p => p.PrivilegeID + ":" + p.AccessLevel).ToArray();
            Assert.NotEmpty(laWalked);
            Assert.Equal(Enumerable.Range(0, loPrivileges.Count).Select(i => loPrivileges.Item(i)).Select(p => p.PrivilegeID + ":" + p.AccessLevel).ToArray(), laWalked);
            Admin.Logout(loSession);
        }

        [Fact]
        public void A_link_saved_as_primary_takes_the_mark_from_the_users_other_links()
        {
            CSessionContext loSession = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loSession);
            string lsTag = Admin.Tag();
            CUser loUser = Admin.NewUser(loUserMgr, "k" + lsTag, "Start#123");
            CGroup loGroup = new CGroup();
            loGroup.Name = "g" + lsTag;
            loGroup.Description = "test group";
            Assert.NotEqual(0, loUserMgr.SaveGroup(loGroup));

            CUserGroupLink loLink = new CUserGroupLink();
            loLink.UserID = loUser.OID;
            loLink.GroupID = loGroup.OID;
            loLink.PrimaryGroupLink = true;
            ((IPersistData)loLink).PersistContext = (IPersistContext)loSession.MasterDB;
            ((IPersistData)loLink).Insert(true);

            // only a primary link is refused removal: the new one now, the Administrators one no longer
            Assert.False(loUserMgr.RemoveUserGroupLink(loUser, loGroup));
            Assert.True(loUserMgr.RemoveUserGroupLink(loUser, loUserMgr.RetriveGroup(1)));
            Admin.Logout(loSession);
        }

        [Fact]
        public void A_deactivated_user_cannot_log_in_until_reactivated_and_a_locked_one_until_unlocked()
        {
            CSessionContext loSession = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loSession);
            CUser loUser = Admin.NewUser(loUserMgr, "d" + Admin.Tag(), "Start#123");
            Assert.NotNull(Admin.Login(loUser.Name, "Start#123"));

            Assert.True(loUserMgr.DeactivateUser(loUserMgr.RetriveUser(loUser.OID), "left"));
            Assert.Null(Admin.Login(loUser.Name, "Start#123"));
            // deactivation also locked the account: reactivated, it still needs unlocking
            Assert.True(loUserMgr.ReactivateUser(loUserMgr.RetriveUser(loUser.OID)));
            Assert.Null(Admin.Login(loUser.Name, "Start#123"));
            Assert.True(loUserMgr.UnlockUserAccount(loUser));
            Assert.NotNull(Admin.Login(loUser.Name, "Start#123"));

            Assert.True(loUserMgr.LockUserAccount(loUser));
            Assert.Null(Admin.Login(loUser.Name, "Start#123"));
            Assert.True(loUserMgr.UnlockUserAccount(loUser));
            Assert.NotNull(Admin.Login(loUser.Name, "Start#123"));
        }

        [Fact]
        public void Passwords_are_reset_and_changed_under_the_minimum_length_policy()
        {
            CSessionContext loSession = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loSession);
            string lsName = "p" + Admin.Tag();
            CUser loUser = Admin.NewUser(loUserMgr, lsName, "Start#123");
            int llBefore = Admin.SetPolicy(loSession, PolicyCategoryEnum.pcPassword, PolicyEnum.pMinPasswordLength, 8);
            try
            {
                // reset by the administrator: a 4-character password is refused, an 11-character one is stored
                Assert.False(loUserMgr.SetPassword(loUser, "Ab#1"));
                Assert.True(loUserMgr.SetPassword(loUser, "Reset#12345"));
                Assert.Null(Admin.Login(lsName, "Start#123"));

                // the user's own change: needs the old password and the policy's length
                CSessionContext loOwn = Admin.Login(lsName, "Reset#12345");
                Assert.NotNull(loOwn);
                CUserManager loOwnMgr = Admin.UserManager(loOwn);
                Assert.False(loOwnMgr.ChangePassword("Reset#12345", "x1"));
                Assert.False(loOwnMgr.ChangePassword("not-the-old-one", "Changed#987"));
                Assert.True(loOwnMgr.ChangePassword("Reset#12345", "Changed#987"));
                Admin.Logout(loOwn);
                Assert.NotNull(Admin.Login(lsName, "Changed#987"));
            }
            finally
            {
                Admin.SetPolicy(loSession, PolicyCategoryEnum.pcPassword, PolicyEnum.pMinPasswordLength, llBefore);
            }
        }
    }

    /// <summary>The policy service's checks on a password that is only verified, not stored.</summary>
    public class PasswordPolicyTests
    {
        [Fact]
        public void A_password_over_the_maximum_length_fails_verification()
        {
            CSessionContext loSession = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loSession);
            Assert.True(loUserMgr.VerifyPasswordPolicy(new string('p', 40)));
            int llBefore = Admin.SetPolicy(loSession, PolicyCategoryEnum.pcPassword, PolicyEnum.pMaxPasswordLength, 12);
            try
            {
                Assert.False(loUserMgr.VerifyPasswordPolicy(new string('p', 13)));
                Assert.True(loUserMgr.VerifyPasswordPolicy(new string('p', 12)));
            }
            finally
            {
                Admin.SetPolicy(loSession, PolicyCategoryEnum.pcPassword, PolicyEnum.pMaxPasswordLength, llBefore);
            }
        }

        [Fact]
        public void A_policy_whose_description_alone_is_edited_is_saved()
        {
            CSessionContext loSession = Admin.Login();
            CPolicyManager loPolicyMgr = new CPolicyManager();
            loPolicyMgr.MasterDB = loSession.MasterDB;
            Func<CPolicy> loRead = () => { foreach (CPolicy loP in loPolicyMgr.RetrivePoliciesByCategory(PolicyCategoryEnum.pcPassword)) if (loP.OID == (int)PolicyEnum.pMaxPasswordLength) return loP; return null; };
            CPolicy loPolicy = loRead();
            string lsBefore = loPolicy.Description;
            try
            {
                loPolicy.Description = "edited " + Admin.Tag();
                Assert.Equal((int)PolicyEnum.pMaxPasswordLength, loPolicyMgr.SavePolicy(loSession.Ticket, loPolicy));
                Assert.Equal(loPolicy.Description, loRead().Description);
            }
            finally
            {
                loPolicy = loRead();
                loPolicy.Description = lsBefore;
                loPolicyMgr.SavePolicy(loSession.Ticket, loPolicy);
            }
        }
    }

    /// <summary>System privileges granted to and revoked from a role decide what its user may do.</summary>
    public class PrivilegeTests
    {
        private static CGroup Group(string psName)
        {
            CGroup loGroup = new CGroup();
            loGroup.Name = psName;
            loGroup.Description = "test group";
            return loGroup;
        }

        [Fact]
        public void A_granted_privilege_allows_and_its_revocation_refuses()
        {
            CSessionContext loAdmin = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loAdmin);
            string lsTag = Admin.Tag();
            CUser loUser = Admin.NewUser(loUserMgr, "v" + lsTag, "Start#123");
            CRole loRole = Admin.NewRole(loUserMgr, "r" + lsTag);
            Assert.True(loUserMgr.AddUserRoleLink(loUser, loRole));

            // without the privilege the user may not create a group
            Assert.Equal(0, Admin.UserManager(Admin.Login(loUser.Name, "Start#123")).SaveGroup(Group("a" + lsTag)));

            CSecurityManager loSecMgr = new CSecurityManager();
            loSecMgr.MasterDB = loAdmin.MasterDB;
            CRolePrivilege loGrant = new CRolePrivilege();
            loGrant.RoleID = loRole.OID;
            loGrant.PrivilegeID = (int)PrivilegeGroupEnum.pManageSecurityPrincipal;
            loGrant.PrivilegeLevel = PrivilegeLevelEnum.plOrganization;
            Assert.NotEqual(0, loSecMgr.SaveRolePrivilege(loGrant));
            Assert.Equal(new[] { (int)PrivilegeGroupEnum.pManageSecurityPrincipal }, loSecMgr.RolePrivileges(loRole).Cast<CRolePrivilege>().Select(p => p.PrivilegeID).ToArray());

            // the next session of the user carries the privilege
            Assert.NotEqual(0, Admin.UserManager(Admin.Login(loUser.Name, "Start#123")).SaveGroup(Group("b" + lsTag)));

            Assert.True(loSecMgr.DeleteRolePrivilege(loGrant));
            Assert.Empty(loSecMgr.RolePrivileges(loRole).Cast<CRolePrivilege>());
            Assert.Equal(0, Admin.UserManager(Admin.Login(loUser.Name, "Start#123")).SaveGroup(Group("c" + lsTag)));
        }

        [Fact]
        public void A_secure_entity_gets_its_object_privileges_and_is_removed()
        {
            CSessionContext loAdmin = Admin.Login();
            CSecurityManager loSecMgr = new CSecurityManager();
            loSecMgr.MasterDB = loAdmin.MasterDB;
            Assert.Contains((int)EntityTypeCodeEnum.dmsDocument, loSecMgr.SecureCoreEntities().Cast<CSecureEntity>().Select(e => e.EntityTypeCode).ToArray());

            // a custom entity type of a (throw-away) data DB
            string lsDBGUID = Guid.NewGuid().ToString().ToUpper();
            int llTypeCode = 1000 + new Random().Next(1, 900);
            CSecureEntity loEntity = new CSecureEntity();
            loEntity.EntityTypeCode = llTypeCode;
            loEntity.EntityTypeCodeName = "Orders";
            loEntity.DBGUID = lsDBGUID;
            int llID = loSecMgr.SaveSecureEntity(loEntity);
            Assert.NotEqual(0, llID);
            Assert.Equal(llID, loSecMgr.RetriveSecureEntityByTypecode(lsDBGUID, llTypeCode).OID);
            string[] laPrivileges = loSecMgr.SecureEntityPrivileges(lsDBGUID, llTypeCode).Cast<CPrivilege>().Select(p => p.GroupName).ToArray();
            Assert.Contains("View", laPrivileges);
            Assert.Contains("Share", laPrivileges);

            Assert.True(loSecMgr.DeleteSecureEntity(loSecMgr.RetriveSecureEntity(llID), "test"));
            Assert.Equal(0, loSecMgr.SecureCustomEntities(lsDBGUID).Count);
        }

        [Fact]
        public void A_system_privilege_takes_no_level_below_organization()
        {
            CSessionContext loAdmin = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loAdmin);
            CRole loRole = Admin.NewRole(loUserMgr, "r" + Admin.Tag());
            CSecurityManager loSecMgr = new CSecurityManager();
            loSecMgr.MasterDB = loAdmin.MasterDB;
            CRolePrivilege loGrant = new CRolePrivilege();
            loGrant.RoleID = loRole.OID;
            loGrant.PrivilegeID = (int)PrivilegeGroupEnum.pManageSecurityPrincipal;
            loGrant.PrivilegeLevel = PrivilegeLevelEnum.plOwner;
            Assert.Equal(0, loSecMgr.SaveRolePrivilege(loGrant));
            Assert.Empty(loSecMgr.RolePrivileges(loRole).Cast<CRolePrivilege>());
        }
    }
}
