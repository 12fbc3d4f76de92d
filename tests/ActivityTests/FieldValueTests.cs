using Activities;
using wkflib;
using Xunit;

namespace ActivityTests
{
    public class FieldValueTests
    {
        private static string Get(Runtime poRuntime, string psFieldName)
        {
            TaskContext oTask = Dms.NewTask(new object[] { "NAME", "get step", "FIELDNAME", psFieldName }, "VALUE");
            Assert.Equal(EnumTaskStatus.tsCompleted, ((IActivityRuntime)new GetFieldValue()).Execute(poRuntime, oTask));
            return (string)Dms.Output(oTask, "VALUE");
        }

        // Job 6: GetFieldValue reads a document's text and numeric fields and the process's own parameters.
        [Fact]
        public void Text_and_numeric_fields_of_the_document_and_the_process_are_read()
        {
            int lDoc = Dms.NewDocument("actS fields");
            Runtime oRuntime = Dms.NewRuntime(Dms.DocumentObject(lDoc));
            oRuntime.Process.Parameters = new Values((ParamValue)oRuntime.Process.Parameters.Item(0),
                new ParamValue("Requester", "ann", EnumDataType.dtText), new ParamValue("Amount", 150.5, EnumDataType.dtNumber));

            Assert.Equal("actS fields", Get(oRuntime, "self.DocumentTitle"));
            Assert.Equal("1", Get(oRuntime, "self.Major Version"));
            Assert.Equal("ann", Get(oRuntime, "process.Requester"));
            Assert.Equal(150.5.ToString(), Get(oRuntime, "process.Amount"));
        }
    }
}
