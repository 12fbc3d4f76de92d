using renvevex;
using Xunit;

namespace ActivityTests
{
    public class FieldValueTests
    {
        private const string DB = "acts_wkf_fields";

        /// <summary>The VALUE a Get activity run from the server's start leaves.</summary>
        private static string Get(string psClassID, string psDmsObject, params object[] paValues)
        {
            using (ServerJob oJob = new ServerJob(DB, psClassID, psDmsObject, paValues))
            {
                Assert.Equal(ServerJob.CLOSE_COMPLETED, oJob.State);
                return oJob.Output("VALUE");
            }
        }

        // From the server's start: GetFieldValue reads a document's text and numeric fields and the process's
        // own parameters.
        [Fact]
        public void Text_and_numeric_fields_of_the_document_and_the_process_are_read()
        {
            string sObject = Dms.DocumentObject(Dms.NewDocument("actS fields"));

            Assert.Equal("actS fields", Get("Activities.GetFieldValue", sObject, "FIELDNAME", "self.DocumentTitle"));
            Assert.Equal("1", Get("Activities.GetFieldValue", sObject, "FIELDNAME", "self.Major Version"));
            Assert.Equal("ann", Get("Activities.GetFieldValue", sObject, "FIELDNAME", "process.Requester", "process.Requester", "ann"));
        }

        // From the server's start: SetFieldValue writes the task's value into the document's text field; the
        // typed Get activities read a numeric and a date-time field of it.
        [Fact]
        public void A_text_field_is_set_and_numeric_and_date_fields_are_read()
        {
            int lDoc = Dms.NewDocument("actS set");
            string sObject = Dms.DocumentObject(lDoc);

            ServerJob.Run(DB, "Activities.SetFieldValue", sObject, "FIELDNAME", "self.DocumentTitle", "VALUE", "actS title set");
            Assert.Equal("actS title set", Dms.Sql("SELECT DocumentTitle FROM tblDocument WHERE DocumentID = " + lDoc));

            Assert.Equal(1.0, System.Convert.ToDouble(Get("Activities.GetNumericFieldValue", sObject, "FIELDNAME", "self.Major Version")));
            Assert.Equal(System.DateTime.Today, System.DateTime.FromOADate(System.Convert.ToDouble(
                Get("Activities.GetDateTimeFieldValue", sObject, "FIELDNAME", "self.Created Date"))).Date);
        }

        // From the server's start: a parent field (a dotted name) of a document that has no parent data item
        // is set nowhere, not in the document's own field of that name.
        [Fact]
        public void A_parent_field_of_a_document_without_parent_is_not_set_on_the_document()
        {
            int lDoc = Dms.NewDocument("actS no parent");

            ServerJob.Run(DB, "Activities.SetFieldValue", Dms.DocumentObject(lDoc), "FIELDNAME", "order.DocumentTitle", "VALUE", "actS parent title");

            Assert.Equal("actS no parent", Dms.Sql("SELECT DocumentTitle FROM tblDocument WHERE DocumentID = " + lDoc));
        }

        // From the server's start: a yes/no field (of a data item: a custom entity made through the SDK) changed
        // by Change (the property's value), read by Get and set by Set (the task's value); a text field changed by Change.
        [Fact]
        public void A_yes_no_field_is_changed_read_and_set()
        {
            Sdk oSdk = new Sdk();
            CDB oDB = oSdk.DB;
            CEntity oEntity = new CEntity();
            try
            {
                oEntity.Name = "actS order " + System.Guid.NewGuid().ToString("N").Substring(0, 8);
                oEntity.EntityType = dmsHelper.EntityTypeEnum.etDataEntity;
                oEntity.IsSecured = true;
                oDB.Schema.SaveEntity(oEntity);
                // role 1 (admin's and the service account's) gets every privilege of it
                CSecurityManager oSecMgr = new CSecurityManager();
                oSecMgr.MasterDB = oSdk.Session.MasterDB;
                foreach (CPrivilege oPrivilege in oSecMgr.SecureEntityPrivileges(oDB.GUID, oEntity.EntityTypeCode))
                {
                    CRolePrivilege oGrant = new CRolePrivilege();
                    oGrant.RoleID = 1;
                    oGrant.PrivilegeID = oPrivilege.OID;
                    oGrant.PrivilegeLevel = PrivilegeLevelEnum.plOrganization;
                    oSecMgr.SaveRolePrivilege(oGrant);
                }
                CFieldSmallText oTitle = new CFieldSmallText();
                oTitle.FieldName = "Title";
                oTitle.MaxLength = 50;
                oTitle.IsPrimaryNameKey = true;
                oEntity.SaveAttribute(oTitle);
                CFieldYesNo oPaid = new CFieldYesNo();
                oPaid.FieldName = "Paid";
                oEntity.SaveAttribute(oPaid);
                CDataManager oDataMgr = new CDataManager();
                oDataMgr.DB = oDB;
                CDataListItem oItem = oDataMgr.CreateDataListItem(oEntity.EntityTypeCode);
                ((CStringValue)oItem.Columns["gxTitle"]).Value = "first";
                int lItem = oDataMgr.SaveDataListItem(oItem);
                string sObject = "<dmsobject dbid='1' entitytype='stackitem' dbpath='' dbtype='2'><stack><item id='" + lItem + "' typecode='" +
                    oEntity.EntityTypeCode + "' name='first'/></stack></dmsobject>";
                string sPaid = "SELECT gxPaid FROM " + oEntity.SchemaName; // the entity's only item

                ServerJob.Run(DB, "Activities.ChangeYesNoFieldValue", sObject, "FIELDNAME", "self.Paid", "FIELDVALUE", "true");
                Assert.Equal("1", Dms.Sql(sPaid));
                Assert.Equal("1", Get("Activities.GetYesNoFieldValue", sObject, "FIELDNAME", "self.Paid"));

                ServerJob.Run(DB, "Activities.SetYesNoFieldValue", sObject, "FIELDNAME", "self.Paid", "VALUE", false);
                Assert.Equal("0", Dms.Sql(sPaid));

                ServerJob.Run(DB, "Activities.ChangeFieldValue", sObject, "FIELDNAME", "self.Title", "FIELDVALUE", "changed");
                Assert.Equal("changed", Dms.Sql("SELECT gxTitle FROM " + oEntity.SchemaName));
            }
            finally
            {
                if (oEntity.OID != 0)
                    oDB.Schema.DeleteEntity(oEntity, "ActivityTests");
                oSdk.Dispose();
            }
        }
    }
}
