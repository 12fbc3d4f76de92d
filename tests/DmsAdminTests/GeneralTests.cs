using renvevex;
using Xunit;

namespace DmsAdminTests
{
    /// <summary>The SDK's one-byte value to yes/no conversion.</summary>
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
    }
}
