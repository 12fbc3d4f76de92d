using wkfAHAdpators;
using wkflib;
using Xunit;

namespace ActivityTests
{
    public class AdaptorTests
    {
        private sealed class Attribute : IExtendedAttribute
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        private sealed class Attributes : IExtAttributesCollection
        {
            private readonly System.Collections.Specialized.OrderedDictionary moItems = new System.Collections.Specialized.OrderedDictionary();
            public EnumObjectState State { get; }
            public IExtendedAttribute Add(string vName, string vValue) { Attribute o = new Attribute { Name = vName, Value = vValue }; moItems[vName] = o; return o; }
            public IExtendedAttribute Item(int piIndexKey) => (IExtendedAttribute)moItems[piIndexKey];
            public IExtendedAttribute Item(string psIndexKey) => (IExtendedAttribute)moItems[psIndexKey];
            public int Count => moItems.Count;
            public void Remove(int piIndexKey) => moItems.RemoveAt(piIndexKey);
            public void Remove(string psIndexKey) => moItems.Remove(psIndexKey);
        }

        // The adaptor loads the activity its progid names from Activities.dll and runs that one; without a
        // progid it has none.
        [Fact]
        public void The_adaptor_loads_the_named_activity_and_none_without_a_progid()
        {
            Attributes oAttributes = new Attributes();
            oAttributes.Add("progid", "Activities.EndWorkflow");
            WkfComActivityHandler oHandler = new WkfComActivityHandler();
            Assert.IsType<Activities.EndWorkflow>(oHandler.LoadHandler(oAttributes));
            // the handler itself now runs the loaded activity: without the DMS service EndWorkflow completes at once
            TaskContext oTask = Dms.NewTask(new object[] { "NAME", "end" }, "JOBID");
            Assert.NotEqual(EnumTaskStatus.STATUS_NOTRUNNING, ((IActivityRuntime)oHandler).Execute(new Runtime(), oTask));

            Assert.Null(new WkfComActivityHandler().LoadHandler(new Attributes()));
        }
    }
}
