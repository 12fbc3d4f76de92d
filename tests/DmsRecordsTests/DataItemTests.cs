/*
 * Custom entities and their data items through the SDK (CDBSchemaManager, CEntity.SaveAttribute,
 * CListOptions, CDataManager) on MariaDB.
 */
using System;
using System.Data.Odbc;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsRecordsTests
{
    public class DataItemTests
    {
        internal static CDataListItem NewItem(CDataManager poDataMgr, CEntity poEntity, string psTitle)
        {
            CDataListItem loItem = poDataMgr.CreateDataListItem(poEntity.EntityTypeCode);
            ((CStringValue)loItem.Columns["gxTitle"]).Value = psTitle;
            poDataMgr.SaveDataListItem(loItem);
            return loItem;
        }

        internal static CEntity EntityWithTitle(DmsSession poSession, string psWhat)
        {
            CEntity loEntity = poSession.NewEntity(psWhat);
            CFieldSmallText loTitle = new CFieldSmallText();
            loTitle.FieldName = "Title";
            loTitle.MaxLength = 50;
            loTitle.IsPrimaryNameKey = true;
            loEntity.SaveAttribute(loTitle);
            return loEntity;
        }

        [Fact]
        public void EnumValueByLabel_ALabelNotThereGivesZero()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEnum loGroups = loSession.DB.Schema.BulkRetriveEnumElements("EventGroupEnum");
                Assert.Equal(4, loGroups.GetValue("Delete"));
                Assert.Equal(0, loGroups.GetValue("Erase"));
            }
        }

        [Fact]
        public void CustomEntityWithFields_DataItemsAddUpdateFindDelete()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = null;
                try
                {
                    loEntity = loSession.NewEntity("Order");
                    Assert.True(loEntity.EntityTypeCode >= 1000 && loEntity.EntityTypeCode < 2000, loEntity.OID + " " + loEntity.EntityTypeCode + " " + loEntity.SchemaName);
                    Assert.StartsWith("tblrecROrder", loEntity.SchemaName);

                    CFieldSmallText loText = new CFieldSmallText(); loText.FieldName = "Title"; loText.MaxLength = 50;
                    CFieldInteger loNumber = new CFieldInteger(); loNumber.FieldName = "Amount";
                    CFieldDate loDate = new CFieldDate(); loDate.FieldName = "Due";
                    CFieldYesNo loYesNo = new CFieldYesNo(); loYesNo.FieldName = "Paid";
                    CFieldPicklist loPick = new CFieldPicklist(); loPick.FieldName = "Colour";
                    CFieldLookup loLookup = new CFieldLookup(); loLookup.FieldName = "Parent"; loLookup.ReferencedEntityTypeCode = loEntity.EntityTypeCode;
                    foreach (IField loField in new IField[] { loText, loNumber, loDate, loYesNo, loPick, loLookup })
                        Assert.True(loEntity.SaveAttribute(loField) > 0, loField.FieldName);
                    CEntity loLoaded = loSession.DB.Schema.RetriveEntity(loEntity.OID);
                    foreach (string lsSchemaName in new[] { "gxTitle", "gxAmount", "gxDue", "gxPaid", "gxColour", "gxParent", "IsVital", "OnHold", "StackStatus" })
                        Assert.NotNull(loLoaded.Attributes.GetAttributeBySchemaName(lsSchemaName));

                    COption loOption = new COption();
                    loOption.BindToAttribute(loPick);
                    loOption.ListLabel = "Red";
                    loOption.ListValue = 1;
                    CListOptions loOptions = loPick.Options();
                    Assert.True(loOptions.SaveOption(loSession.DB, loOption) > 0);
                    Assert.Equal("Red", loOptions.GetLabel(1));

                    CDataManager loDataMgr = new CDataManager();
                    loDataMgr.DB = loSession.DB;
                    CDataListItem loFirst = loDataMgr.CreateDataListItem(loEntity.EntityTypeCode);
                    ((CStringValue)loFirst.Columns["gxTitle"]).Value = "first";
                    ((CIntegerValue)loFirst.Columns["gxAmount"]).Value = 42;
                    ((CDateValue)loFirst.Columns["gxDue"]).Value = new DateTime(2027, 1, 2);
                    ((CYesNoValue)loFirst.Columns["gxPaid"]).Value = true;
                    ((CPickListValue)loFirst.Columns["gxColour"]).Value = "Red";
                    int llFirst = loDataMgr.SaveDataListItem(loFirst);
                    Assert.True(llFirst > 0);

                    CDataListItem loSecond = loDataMgr.CreateDataListItem(loEntity.EntityTypeCode);
                    ((CStringValue)loSecond.Columns["gxTitle"]).Value = "second";
                    CEntityProxy loParent = new CEntityProxy();
                    loParent.EntityTypeCode = loEntity.EntityTypeCode;
                    loParent.EntityID = llFirst;
                    ((CLookupValue)loSecond.Columns["gxParent"]).Value = loParent;
                    int llSecond = loDataMgr.SaveDataListItem(loSecond);
                    Assert.NotEqual(llFirst, llSecond);

                    CDataListItem loRead = loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, llFirst);
                    Assert.Equal("first", ((CStringValue)loRead.Columns["gxTitle"]).Value);
                    Assert.Equal(42, ((CIntegerValue)loRead.Columns["gxAmount"]).Value);
                    Assert.Equal(new DateTime(2027, 1, 2), ((CDateValue)loRead.Columns["gxDue"]).Value);
                    Assert.True(((CYesNoValue)loRead.Columns["gxPaid"]).Value);
                    Assert.Equal("Red", ((CPickListValue)loRead.Columns["gxColour"]).Value);
                    Assert.Equal(llFirst, ((CLookupValue)loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, llSecond).Columns["gxParent"]).Value.EntityID);

                    ((CStringValue)loRead.Columns["gxTitle"]).Value = "changed";
                    Assert.Equal(llFirst, loDataMgr.SaveDataListItem(loRead));

                    CQuery loQuery = new CQuery();
                    loQuery.EntityName = loEntity.SchemaName;
                    loQuery.MaxRows = -1;
                    loQuery.Criteria = new ConditionExpression();
                    loQuery.Criteria.Conditions.Add(new Condition() { AttributeName = "gxTitle", Operator = ConditionOperatorEnum.dcoEqualto, Value = "changed", ValueType = ConditionFieldValueTypeEnum.dcfvtConstant, AttributeType = DBFieldTypeEnum.ftSmallText });
                    CDataList loFound = loDataMgr.BulkRetriveDataListItem(loQuery);
                    Assert.Equal(1, loFound.Count);
                    Assert.Equal(llFirst, loFound.Item(0).OID);

                    // Data items linked to each other, and unlinked.
                    CEntityLink loLink = new CEntityLink();
                    loLink.SetLinkFromEntity(loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, llFirst));
                    loLink.SetLinkToEntity(loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, llSecond));
                    Assert.True(loDataMgr.SaveDataListItemLink(loLink) > 0);
                    CEntityLinkList loLinks = loDataMgr.LinkedTo(loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, llFirst));
                    Assert.Equal(1, loLinks.Count);
                    Assert.True(loDataMgr.RemoveDataListItemLink(loLink));
                    Assert.Equal(0, loDataMgr.LinkedTo(loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, llFirst)).Count);

                    // The entity's delete leaves a pick list's options behind; they go first.
                    Assert.True(loOptions.RemoveOption(loSession.DB, 1));

                    // Without the recycle bin the delete marks the item for deletion.
                    CDataListItem loDelete = loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, llSecond);
                    Assert.True(loDataMgr.DeleteDataListItem(loDelete, "test"));
                    Assert.True(loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, llSecond).IsMarkedForDeletion);
                }
                finally
                {
                    loSession.DropEntity(loEntity);
                }
                Assert.Null(loSession.DB.Schema.Entities.GetEntityByTypeCode(loEntity.EntityTypeCode));
            }
        }

        [Fact]
        public void UpdateOfAnItemRemovedMeanwhile_LeavesNoTransactionOpen()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = null;
                try
                {
                    loEntity = EntityWithTitle(loSession, "Removed");
                    CDataManager loDataMgr = new CDataManager();
                    loDataMgr.DB = loSession.DB;
                    CDataListItem loItem = loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, NewItem(loDataMgr, loEntity, "first").OID);
                    System.Reflection.FieldInfo loDepth = typeof(CDB).GetField("miTransaction", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    object loBefore = loDepth.GetValue(loSession.DB);
                    ((IPersistContext)loSession.DB).ExecuteNonQuery(new CPassThroughQuery { SQL = "DELETE FROM " + loEntity.SchemaName });
                    ((CStringValue)loItem.Columns["gxTitle"]).Value = "second";
                    loDataMgr.SaveDataListItem(loItem);
                    Assert.Equal(loBefore, loDepth.GetValue(loSession.DB));
                }
                finally
                {
                    loSession.DropEntity(loEntity);
                }
            }
        }

        [Fact]
        public void EntityRenamedToATakenName_KeepsItsOwn()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loFirst = null;
                CEntity loSecond = null;
                try
                {
                    loFirst = loSession.NewEntity("Taken");
                    loSecond = loSession.NewEntity("Other");
                    string lsOwn = loSecond.Name;
                    loSecond.Name = loFirst.Name;
                    loSession.DB.Schema.SaveEntity(loSecond);
                    Assert.Equal(lsOwn, ((IPersistContext)loSession.DB).ExecuteScalar(new CPassThroughQuery { SQL = "SELECT EntityName FROM tblEntity WHERE EntityID = " + loSecond.OID }, ""));
                }
                finally
                {
                    loSession.DropEntity(loFirst);
                    if (loSecond != null)
                        loSession.DropEntity(loSession.DB.Schema.RetriveEntity(loSecond.OID));
                }
            }
        }

        [Fact]
        public void UnsecuredEntity_ItemsSaveAndReadBack()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = new CEntity();
                loEntity.Name = DmsSession.UniqueName("Note");
                loEntity.EntityType = EntityTypeEnum.etDataEntity;
                try
                {
                    loSession.DB.Schema.SaveEntity(loEntity);
                    CFieldSmallText loNote = new CFieldSmallText(); loNote.FieldName = "Note"; loNote.MaxLength = 20;
                    Assert.True(loEntity.SaveAttribute(loNote) > 0);
                    CDataManager loDataMgr = new CDataManager();
                    loDataMgr.DB = loSession.DB;
                    foreach (string lsNote in new[] { "first open", "second open" })
                    {
                        CDataListItem loItem = loDataMgr.CreateDataListItem(loEntity.EntityTypeCode);
                        ((CStringValue)loItem.Columns["gxNote"]).Value = lsNote;
                        CDataListItem loRead = loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, loDataMgr.SaveDataListItem(loItem));
                        Assert.Equal(lsNote, ((CStringValue)loRead.Columns["gxNote"]).Value);
                        Assert.Null(loRead.Owner);
                    }
                }
                finally
                {
                    loSession.DropEntity(loEntity);
                }
            }
        }

        /// <summary>Number of indexes on the column, read from MariaDB's catalogue.</summary>
        private static int IndexCount(DmsSession poSession, string psTable, string psColumn)
        {
            using (OdbcConnection loConn = new OdbcConnection("Driver=RENRATO-MySQL Unicode;SERVER=127.0.0.1;DATABASE=" + poSession.DB.DBConnector.DBName + ";UID=renrato;PASSWORD=renrato;PORT=3306;OPTION=3;"))
            using (OdbcCommand loCmd = new OdbcCommand("SELECT COUNT(*) FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = ? AND COLUMN_NAME = ?", loConn))
            {
                loCmd.Parameters.Add(new OdbcParameter { Value = psTable });
                loCmd.Parameters.Add(new OdbcParameter { Value = psColumn });
                loConn.Open();
                return Convert.ToInt32(loCmd.ExecuteScalar());
            }
        }

        [Fact]
        public void IndexedStatusOfASavedField_CreatesAndDropsTheIndex()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = null;
                try
                {
                    loEntity = loSession.NewEntity("Indexed");
                    CFieldSmallText loCode = new CFieldSmallText(); loCode.FieldName = "Code"; loCode.MaxLength = 20;
                    Assert.True(loEntity.SaveAttribute(loCode) > 0);
                    Assert.Equal(0, IndexCount(loSession, loEntity.SchemaName, "gxCode"));

                    loCode.IsIndexed = true;
                    loEntity.SaveAttribute(loCode);
                    Assert.Equal(1, IndexCount(loSession, loEntity.SchemaName, "gxCode"));
                    Assert.True(((CFieldSmallText)loSession.DB.Schema.RetriveEntity(loEntity.OID).Attributes.GetAttributeBySchemaName("gxCode")).IsIndexed);

                    loCode.IsIndexed = false;
                    loEntity.SaveAttribute(loCode);
                    Assert.Equal(0, IndexCount(loSession, loEntity.SchemaName, "gxCode"));
                }
                finally
                {
                    loSession.DropEntity(loEntity);
                }
            }
        }

        [Fact]
        public void UtcDateFieldWithAFixedDefault_SavesAndKeepsItsDay()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = null;
                try
                {
                    loEntity = loSession.NewEntity("UtcDefault");
                    CFieldDate loDue = new CFieldDate(); loDue.FieldName = "Due"; loDue.ConvertToUTC = true;
                    loDue.DefaultValue = new DateTime(2027, 1, 2, 12, 0, 0);
                    Assert.True(loEntity.SaveAttribute(loDue) > 0);
                    CFieldDate loLoaded = (CFieldDate)loSession.DB.Schema.RetriveEntity(loEntity.OID).Attributes.GetAttributeBySchemaName("gxDue");
                    Assert.Equal(new DateTime(2027, 1, 2), loLoaded.DefaultValue.Date);
                }
                finally
                {
                    loSession.DropEntity(loEntity);
                }
            }
        }

        [Fact]
        public void ValueGenerator_PrefixedTemplate_CountsOnPastItsWidth()
        {
            CValueGenerator loGen = new CValueGenerator();
            Assert.Equal("INV-1000", loGen.GenerateValue("INV-###", 1, "INV-999"));
            Assert.Equal("INV-1001", loGen.GenerateValue("INV-###", 1, "INV-1000"));
            string lsError = null;
            Assert.True(loGen.ValidateValue("INV-###", "INV-1000", ref lsError, false));
            Assert.False(loGen.ValidateValue("INV-###", "INV-1", ref lsError, false));
        }
    }
}
