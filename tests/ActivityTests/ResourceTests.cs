using System.Xml;
using DmsUserMgr;
using wkflib;
using Xunit;

namespace ActivityTests
{
    /// <summary>The resource manager (DmsUserMgr) as the server hands it out, here without the DMS service.</summary>
    public class ResourceTests
    {
        private static CDmsUserMgr NewManager()
        {
            CDmsUserMgr oMgr = new CDmsUserMgr();
            ((IService)oMgr).Start(new Runtime());
            return oMgr;
        }

        private static string User(int plID, string psName)
        {
            return "<resource><id>" + plID + "</id><type>dms.user</type><name>" + System.Security.SecurityElement.Escape(psName) + "</name><email>u" + plID + "@example.org</email></resource>";
        }

        // A share in percent ("50%") allocates that part of the resources, and names are escaped in the result.
        [Fact]
        public void A_percentage_allocates_that_part_and_the_result_is_well_formed()
        {
            string sProfile = "<resources>" + User(11, "Smith & Sons") + User(12, "b") + User(13, "c") + User(14, "d") + "</resources>";

            string sResult = NewManager().AllocateResource(new ProcessContext(), sProfile, "50%");

            XmlDocument oDoc = new XmlDocument();
            oDoc.LoadXml(sResult);
            Assert.Equal("2", oDoc.DocumentElement.GetAttribute("requested"));
            Assert.Equal(2, oDoc.SelectNodes("//resource").Count);
            Assert.Equal("Smith & Sons", oDoc.SelectSingleNode("//resource[id='11']/name").InnerText);
        }

        // A user is a member of itself only; a group whose members can't be read has none.
        [Fact]
        public void Membership_is_checked_not_assumed()
        {
            CDmsUserMgr oMgr = NewManager();
            Assert.True(oMgr.IsMemberOf("5", "dms.user", "e", "5", "dms.user", "e"));
            Assert.False(oMgr.IsMemberOf("5", "dms.user", "e", "6", "dms.user", "f"));
            Assert.False(oMgr.IsMemberOf("1", "dms.group", "Administrators", "6", "dms.user", "f"));
        }

        // With the DMS service a group's members are read from the DMS (its users of type 0: admin, not
        // the service account), for membership and for allocation.
        [Fact]
        public void A_group_is_expanded_to_its_users_from_the_DMS()
        {
            CDmsUserMgr oMgr = new CDmsUserMgr();
            ((IService)oMgr).Start(Dms.NewRuntime(Dms.DocumentObject(1)));

            Assert.True(oMgr.IsMemberOf("1", "dms.group", "Administrators", "1", "dms.user", "admin"));
            Assert.False(oMgr.IsMemberOf("1", "dms.group", "Administrators", "2", "dms.user", "dmsservice"));
            XmlDocument oDoc = new XmlDocument();
            oDoc.LoadXml(oMgr.AllocateResource(new ProcessContext(), "<resources><resource><id>1</id><type>dms.group</type><name>Administrators</name></resource></resources>", "1"));
            Assert.Equal("1", oDoc.SelectSingleNode("//resource/id").InnerText);
        }
    }
}
