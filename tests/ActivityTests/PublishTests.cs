using dmsHelper;
using renvevex;
using Xunit;

namespace ActivityTests
{
    public class PublishTests
    {
        // From the server's start: a draft made through the DMS's own API (a negative ID) is published by
        // the Publish activity of a process that lists it; the document is then no draft.
        [Fact]
        public void A_listed_draft_is_published()
        {
            Dms.NewDocument("actS store"); // the test file store 700001 in /tmp/actS-store
            int lDraft;
            using (Sdk oSdk = new Sdk())
            {
                CDocumentManager oDocMgr = new CDocumentManager();
                oDocMgr.DB = oSdk.DB;
                CDocument oDraft = oDocMgr.CreateTypedDocument((int)EntityTypeCodeEnum.DraftDocument);
                System.IO.File.WriteAllText("/tmp/actS-store/actS-draft.txt", "draft text");
                CImage oImage = new CImage();
                oImage.FromDisk("/tmp/actS-store/actS-draft.txt", "");
                CEntityProxy oStore = new CEntityProxy();
                oStore.EntityID = 700001;
                oStore.EntityTypeCode = (int)EntityTypeCodeEnum.FileStore;
                oDraft.BindToFile(oDocMgr.RegisterFile(oImage, oStore));
                oDraft.DocumentTitle = "actS draft";
                lDraft = oDocMgr.SaveDocument(oDraft);
                Assert.True(lDraft < 0);
                Assert.Null(oDocMgr.RetriveDocument(-lDraft));
            }

            ServerJob.Run("acts_wkf_publish", "Activities.Publish", Dms.DocumentObject(lDraft));

            using (Sdk oSdk = new Sdk())
            {
                CDocumentManager oDocMgr = new CDocumentManager();
                oDocMgr.DB = oSdk.DB;
                CDocument oPublished = oDocMgr.RetriveDocument(-lDraft);
                Assert.NotNull(oPublished);
                Assert.False(oPublished.IsDraft);
                Assert.Equal("actS draft", oPublished.DocumentTitle);
            }
        }
    }
}
