using dmsHelper;
using renvevex;
using Xunit;

namespace DmsAdminTests
{
    /// <summary>The SDK's one-byte value to yes/no conversion, and a blob of the master DB.</summary>
    public class GeneralTests
    {
        [Fact]
        public void A_one_byte_value_converts_to_its_own_truth()
        {
            Assert.False(modGeneral.ConvertVT_I1ToBool((sbyte)0));
            Assert.False(modGeneral.ConvertVT_I1ToBool(false));
            Assert.True(modGeneral.ConvertVT_I1ToBool((sbyte)-1));
            Assert.True(modGeneral.ConvertVT_I1ToBool(true));
        }

        [Fact]
        public void A_blob_saved_empty_in_the_master_DB_reads_back_empty()
        {
            IPersistContext loDB = Admin.Login().MasterDB;
            int liID = 900000000 + new System.Random().Next(1000000);
            CPassThroughQuery loQuery = new CPassThroughQuery();
            loQuery.SQL = "INSERT INTO tblSystemDirectory (FileID) VALUES (" + liID + ")";
            loDB.ExecuteNonQuery(loQuery);
            loQuery.SQL = "UPDATE tblSystemDirectory SET Data = ? WHERE FileID = " + liID;
            CImage loImage = new CImage();
            loImage.FromText("");
            loDB.SaveBlob(loQuery, loImage, BlobTypeEnum.btBinary);
            loImage.FromText("old");
            loQuery.SQL = "SELECT Data FROM tblSystemDirectory WHERE FileID = " + liID;
            try
            {
                loDB.RetriveBlob(loQuery, loImage, BlobTypeEnum.btBinary);
                Assert.Equal(0, loImage.ImageSize);
            }
            finally
            {
                loQuery.SQL = "DELETE FROM tblSystemDirectory WHERE FileID = " + liID;
                loDB.ExecuteNonQuery(loQuery);
            }
        }
    }
}
