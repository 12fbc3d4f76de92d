/*
 * Loading the engine's objects from stored rows and strings: a loaded object keeps the edit mode it was
 * asked for and is not dirty until it is changed.
 */
using WkfHelper;
using wkfEditModeEnum = wkfeng.wkfEditModeEnum;
using wkfeng;
using Xunit;

namespace WkfEngineTests
{
    public class LoadTests
    {
        [Fact]
        public void LoadedExtendedAttributesAreNotDirtyUntilChanged()
        {
            var loAttributes = new CExtAttributesCollection();
            loAttributes.Load(wkfEditModeEnum.emEdit, "|Color=red|");

            Assert.False(loAttributes.IsDirty);
            loAttributes.Item("color").Value = "blue";
            Assert.True(loAttributes.IsDirty);
        }
    }
}
