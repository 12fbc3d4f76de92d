using renvevex;
using Xunit;

namespace ActivityTests
{
    public class ShareTests
    {
        private static void Share(int plDocumentID, string psType, int plPrincipalID, bool pbModify, bool pbDelete)
        {
            string sWith = "<resources><resource><id>" + plPrincipalID + "</id><type>" + psType + "</type><name>p" + plPrincipalID + "</name></resource></resources>";
            ServerJob.Run("acts_wkf_share", "Activities.ShareEntity", Dms.DocumentObject(plDocumentID),
                "SHARED_WITH", sWith, "ALLOW_MODIFY", pbModify, "ALLOW_DELETE", pbDelete, "CHILD_INHERITS", false);
        }

        /// <summary>"principal type:id mask" of each share entry of a document.</summary>
        private static string Aces(int plDocumentID)
        {
            return Dms.Sql("SELECT CONCAT(PrincipalType, ':', PrincipalID, ' ', PermissionBitMask) FROM tblExtLabelAce WHERE EntityObjectID = " + plDocumentID +
                " AND EntityTypeCode = 2 ORDER BY PrincipalType, PrincipalID").Replace("\n", ";");
        }

        // From the server's start: a document shared with a user (modify: every permission together) and a group (read and delete).
        [Fact]
        public void Documents_are_shared_with_a_user_and_a_group()
        {
            int lFull = (int)(PermissionEnum.Read | PermissionEnum.ChangeDACL | PermissionEnum.Create | PermissionEnum.CreatePhysical | PermissionEnum.CreateRecord |
                PermissionEnum.Delete | PermissionEnum.Modify | PermissionEnum.ChangeEntityState | PermissionEnum.ChangeRetention | PermissionEnum.ChangeOwner |
                PermissionEnum.MarkAsDestroyed | PermissionEnum.MarkAsTransferred | PermissionEnum.ChangeFrozenState | PermissionEnum.MarkAsOnHold | PermissionEnum.ChangeSecurityLabel);

            int lDoc1 = Dms.NewDocument("actS share user");
            Share(lDoc1, "dms.user", 1, true, false);
            Assert.Equal("2:1 " + lFull, Aces(lDoc1));

            int lDoc2 = Dms.NewDocument("actS share group");
            Share(lDoc2, "dms.group", 1, false, true);
            Assert.Equal("1:1 " + (int)(PermissionEnum.Read | PermissionEnum.Delete), Aces(lDoc2));
        }
    
        // From the server's start: ApplySecurityLabel puts the named security label on the process's document.
        [Fact]
        public void The_named_security_label_is_applied()
        {
            int lLabel = 700000 + new System.Random().Next(99999);
            string sName = "actS label " + lLabel;
            Dms.Sql("INSERT INTO tblSecurityLabel (SecurityLabelID, CreatedDate, Deactivated, Description, IsSystemDefined, LabelTypeMask, ModifiedDate, Name) " +
                "VALUES (" + lLabel + ", NOW(), 0, 'actS', 0, 0, NOW(), '" + sName + "');", "renrato_dms_master");
            int lDoc = Dms.NewDocument("actS labelled");

            using (ServerJob oJob = new ServerJob("acts_wkf_label", "Activities.ApplySecurityLabel", Dms.DocumentObject(lDoc), "LABEL_NAME", sName))
            {
                Assert.Equal(ServerJob.CLOSE_COMPLETED, oJob.State);
                Assert.Equal("1", oJob.Output("LABELAPPLIED"));
            }
            Assert.Equal(lLabel.ToString(), Dms.Sql("SELECT SecurityLabelID FROM tblDocument WHERE DocumentID = " + lDoc));
        }

        // A document shared with a role is shared with the role's member users of type 0 (role 1: admin;
        // its other member, the service account dmsservice, is of type 1).
        [Fact]
        public void A_role_is_shared_as_its_member_users()
        {
            int lDoc = Dms.NewDocument("finV share role");
            Share(lDoc, "dms.role", 1, false, false);
            Assert.Equal("2:1 " + (int)PermissionEnum.Read, Aces(lDoc));
        }
    }
}
