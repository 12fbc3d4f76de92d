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
    
        // Job 6: SetFieldValue writes the task's value into the document's text field; the typed Get activities
        // read a numeric and a date-time field of it.
        [Fact]
        public void A_text_field_is_set_and_numeric_and_date_fields_are_read()
        {
            int lDoc = Dms.NewDocument("actS set");
            Runtime oRuntime = Dms.NewRuntime(Dms.DocumentObject(lDoc));

            TaskContext oTask = Dms.NewTask(new object[] { "NAME", "set step", "FIELDNAME", "self.DocumentTitle" }, "VALUE");
            ((Values)oTask.ParameterValues)["VALUE"].Value = "actS title set";
            ((IActivityRuntime)new SetFieldValue()).Execute(oRuntime, oTask);
            Assert.Equal("actS title set", Dms.Sql("SELECT DocumentTitle FROM tblDocument WHERE DocumentID = " + lDoc));

            oTask = Dms.NewTask(new object[] { "NAME", "get number", "FIELDNAME", "self.Major Version" }, "VALUE");
            ((IActivityRuntime)new GetNumericFieldValue()).Execute(oRuntime, oTask);
            Assert.Equal(1.0, System.Convert.ToDouble(Dms.Output(oTask, "VALUE")));

            oTask = Dms.NewTask(new object[] { "NAME", "get date", "FIELDNAME", "self.Created Date" }, "VALUE");
            ((IActivityRuntime)new GetDateTimeFieldValue()).Execute(oRuntime, oTask);
            Assert.Equal(System.DateTime.Today, System.Convert.ToDateTime(Dms.Output(oTask, "VALUE")).Date);
        }
    }
}
