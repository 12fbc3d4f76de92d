using System.Threading;
using Activities;
using LibDmsSvr20;
using wkflib;
using Xunit;

namespace ActivityTests
{
    public class ServiceTests
    {
        // The one DMS service of the server is shared by activities running at the same time: an activity that
        // opens and closes the DB on its thread leaves the DB another thread has open as it is.
        [Fact]
        public void An_activity_on_another_thread_leaves_this_threads_DB_open()
        {
            int lDoc = Dms.NewDocument("actS threads");
            Runtime oRuntime = Dms.NewRuntime(Dms.DocumentObject(lDoc));
            CDmsService oService = (CDmsService)oRuntime.GetService("DmsService");
            oService.OpenDB(1, new CCredentials());

            Thread oOther = new Thread(() => ((IActivityRuntime)new MarkAsVital()).Execute(oRuntime,
                Dms.NewTask(new object[] { "NAME", "vital", "REASON", "" }, "ISVITAL", "MARKEDASVITALON")));
            oOther.Start();
            oOther.Join();

            CLookup oLookup = new CLookup();
            oLookup.EntityID = lDoc;
            oLookup.EntityType = "Document";
            oLookup.EntityTypeCode = 2;
            Assert.Equal("actS threads", oService.GetDocEntityByID(oLookup).Attributes["DocumentTitle"].Value);
            oService.CloseDB();
            Assert.Equal("1", Dms.Sql("SELECT IsVital FROM tblDocument WHERE DocumentID = " + lDoc));
        }

        // A collection of DMS entities is walked twice: the second walk fills the elements again.
        [Fact]
        public void An_entity_collection_is_walked_twice()
        {
            CDmsService oService = Dms.LoggedInService();
            oService.OpenDB(1, new CCredentials());
            CDmsEntityCollection oAttributes = oService.GetAttributesForEntity(2);
            int lFirst = 0;
            foreach (CDmsEntity oAttribute in oAttributes)
                lFirst++;
            int lSecond = 0;
            foreach (CDmsEntity oAttribute in oAttributes)
                lSecond++;
            oService.CloseDB();
            Assert.True(lFirst > 0);
            Assert.Equal(lFirst, lSecond);
        }
    }
}
