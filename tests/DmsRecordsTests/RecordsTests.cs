/*
 * Retention states of data items through CDataManager on MariaDB: vital, record, on hold,
 * archived, expiry and undelete, each with its undo, and the rules that refuse a change.
 */
using System;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsRecordsTests
{
    public class RecordsTests
    {
        private static CDataListItem Reread(CDataManager poDataMgr, CDataListItem poItem)
        {
            return poDataMgr.RetriveDataListItem(((IEntity)poItem).EntityTypeCode, poItem.OID);
        }

        [Fact]
        public void DataItemMarkedVitalRecordHoldArchivedExpired_AndUndone()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = null;
                CDB loExpiryDB = null;
                string lsExpiry = loSession.DB.Registry.GetDBRegistryKey(DBRegKeysEnum.dbrkDBExpiryDateEnabled);
                try
                {
                    loEntity = DataItemTests.EntityWithTitle(loSession, "Case");
                    CDataManager loDataMgr = new CDataManager();
                    loDataMgr.DB = loSession.DB;
                    CDataListItem loItem = DataItemTests.NewItem(loDataMgr, loEntity, "case 1");

                    Assert.True(loDataMgr.MarkDataListItemAsVital(loItem, "keep"));
                    Assert.True(Reread(loDataMgr, loItem).IsVital);
                    Assert.True(loDataMgr.UnmarkDataListItemAsVital(loItem, "done"));
                    Assert.False(Reread(loDataMgr, loItem).IsVital);

                    Assert.True(loDataMgr.MarkDataListItemAsRecord(loItem, "final"));
                    Assert.Equal(4, Reread(loDataMgr, loItem).Status.Value);
                    Assert.True(loDataMgr.UnMarkDataListItemAsRecord(loItem, "reopen"));
                    Assert.Equal(1, Reread(loDataMgr, loItem).Status.Value);

                    Assert.True(loDataMgr.DataListItemPutOnHold(loItem, "audit"));
                    Assert.True(Reread(loDataMgr, loItem).OnHold);
                    Assert.True(loDataMgr.ReleaseDataListItemOnHold(loItem, "audit over"));
                    Assert.False(Reread(loDataMgr, loItem).OnHold);

                    // Expiry needs the data DB's expiry setting, read when the DB is mounted. (The
                    // schema cache is shared, so that mount stays open until the entity is gone.)
                    loSession.DB.Registry.SetDBRegistryKey(DBRegKeysEnum.dbrkDBExpiryDateEnabled, "1");
                    loExpiryDB = loSession.Mount();
                    loSession.DB.Registry.SetDBRegistryKey(DBRegKeysEnum.dbrkDBExpiryDateEnabled, lsExpiry);
                    CDataManager loExpiryMgr = new CDataManager();
                    loExpiryMgr.DB = loExpiryDB;
                    CDataListItem loExpiring = loExpiryMgr.RetriveDataListItem(loEntity.EntityTypeCode, loItem.OID);
                    Assert.True(loExpiryMgr.SetExpiryDate(loExpiring, new DateTime(2030, 5, 6)));
                    CDataListItem loSet = Reread(loExpiryMgr, loExpiring);
                    Assert.True(loSet.ExpiryDateSet);
                    Assert.Equal(new DateTime(2030, 5, 6), loSet.ExpiryDate.Date);
                    Assert.True(loExpiryMgr.ExpireDataListItem(loSet, "expired"));

                    Assert.True(loDataMgr.ArchiveDataListItem(loItem, "old"));
                    Assert.Equal(6, Reread(loDataMgr, loItem).Status.Value);
                    CDataListItem loArchived = loDataMgr.RetriveArchiveDataListItemMetadata(loEntity.EntityTypeCode, loItem.OID);
                    Assert.NotNull(loArchived);
                    Assert.Equal("case 1", ((CStringValue)loArchived.Columns["gxTitle"]).Value);

                    CDataListItem loOther = DataItemTests.NewItem(loDataMgr, loEntity, "case 2");
                    Assert.True(loDataMgr.DeleteDataListItem(loOther, "mistake"));
                    Assert.True(Reread(loDataMgr, loOther).IsMarkedForDeletion);
                    Assert.True(loDataMgr.UndeleteDataListItem(Reread(loDataMgr, loOther)));
                    Assert.False(Reread(loDataMgr, loOther).IsMarkedForDeletion);
                }
                finally
                {
                    loSession.DB.Registry.SetDBRegistryKey(DBRegKeysEnum.dbrkDBExpiryDateEnabled, lsExpiry);
                    loSession.DropEntity(loEntity);
                    if (loExpiryDB != null)
                        loExpiryDB.Unmount();
                }
            }
        }

        [Fact]
        public void VitalOrHeldItem_IsNotArchivedOrRecorded_AndExpiryNeedsTheSetting()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = null;
                try
                {
                    loEntity = DataItemTests.EntityWithTitle(loSession, "Rule");
                    CDataManager loDataMgr = new CDataManager();
                    loDataMgr.DB = loSession.DB;
                    CDataListItem loVital = DataItemTests.NewItem(loDataMgr, loEntity, "vital");
                    Assert.True(loDataMgr.MarkDataListItemAsVital(loVital, ""));
                    Assert.False(loDataMgr.ArchiveDataListItem(Reread(loDataMgr, loVital), ""));
                    Assert.Equal(1, Reread(loDataMgr, loVital).Status.Value);

                    // Held, the vital item can't be unmarked, and the refusal says so.
                    CDataListItem loVitalHeld = DataItemTests.NewItem(loDataMgr, loEntity, "vital held");
                    Assert.True(loDataMgr.MarkDataListItemAsVital(loVitalHeld, ""));
                    Assert.True(loDataMgr.DataListItemPutOnHold(loVitalHeld, ""));
                    Assert.False(loDataMgr.UnmarkDataListItemAsVital(Reread(loDataMgr, loVitalHeld), ""));
                    Assert.True(Reread(loDataMgr, loVitalHeld).IsVital);

                    CDataListItem loHeld = DataItemTests.NewItem(loDataMgr, loEntity, "held");
                    Assert.True(loDataMgr.DataListItemPutOnHold(loHeld, ""));
                    Assert.False(loDataMgr.MarkDataListItemAsRecord(Reread(loDataMgr, loHeld), ""));
                    Assert.Equal(1, Reread(loDataMgr, loHeld).Status.Value);

                    if (!loSession.DB.IsFeatureEnabled(FeatureTypeEnum.SetExpiryDate))
                        Assert.False(loDataMgr.SetExpiryDate(loVital, new DateTime(2031, 1, 1)));
                }
                finally
                {
                    loSession.DropEntity(loEntity);
                }
            }
        }
    }
}
