/*
 * Loading the engine's objects from stored rows and strings: a loaded object keeps the edit mode it was
 * asked for and is not dirty until it is changed.
 */
using System;
using System.Collections.Generic;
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

        [Fact]
        public void CollectionItemsGetTheEditModeOfTheLoadArgument()
        {
            var loWorkitems = new CWorkitemsCollection();
            var loSplits = new CSplitInstanceCollection();
            var loPaths = new CPathInstanceCollection();
            var loThreads = new CThreadInstanceCollection();
            ((ISerializable)loWorkitems).Deserialize(null, ReadOnlyList());
            ((ISerializable)loSplits).Deserialize(null, ReadOnlyList());
            ((ISerializable)loPaths).Deserialize(null, ReadOnlyList());
            ((ISerializable)loThreads).Deserialize(null, ReadOnlyList());

            Assert.Equal(wkfEditModeEnum.emReadOnly, loWorkitems.Item(0).EditMode);
            Assert.Equal(wkfEditModeEnum.emReadOnly, loSplits.Item(0).EditMode);
            Assert.Equal(wkfEditModeEnum.emReadOnly, loPaths.Item(0).EditMode);
            Assert.Equal(wkfEditModeEnum.emReadOnly, loThreads.Item(0).EditMode);
        }

        // wkfeng's CLoadFromList in read-only mode over one stored row of a workitem, split, path and thread.
        private static IArgument ReadOnlyList()
        {
            Type loType = typeof(CWorkitem).Assembly.GetType("wkfeng.CLoadFromList");
            object loArg = Activator.CreateInstance(loType);
            loType.GetProperty("List").SetValue(loArg, new OneRow());
            loType.GetProperty("EditMode").SetValue(loArg, wkfEditModeEnum.emReadOnly);
            return (IArgument)loArg;
        }

        private class OneRow : IListIterator, IListItem
        {
            private readonly Dictionary<string, object> mcolValues = new Dictionary<string, object> {
                { "WorkitemID", 1 }, { "SplitInstanceID", 2 }, { "ParentID", 0 }, { "FKThreadInstanceID", "{T1}" }, { "ThreadID", "{T1}" },
                { "FKPathInstanceID", 0 }, { "FKProcInstanceID", 9 }, { "SplitType", 0 }, { "tblProcSplitInstance_State", 0 },
                { "PathID", 3 }, { "FKSplitInstanceID", 2 }, { "State", 0 } };
            private int mlPos = -1;

            public object GetValue(string psColumnHeader) { object loValue; return mcolValues.TryGetValue(psColumnHeader, out loValue) ? loValue : null; }
            public int Count() { return 1; }
            public IListItem CurrentItem() { return this; }
            public bool GetNext() { return ++mlPos < 1; }
            public void Reset() { mlPos = -1; }
            public bool Exists(ref object pvIndexKey) { throw new NotSupportedException(); }
            public void Skip(int plSkipCount) { throw new NotSupportedException(); }
        }
    }
}
