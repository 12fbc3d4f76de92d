using System;
using System.Linq;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsAdminTests
{
    /// <summary>Audited events are configured, performed and read back from the audit trail.</summary>
    public class AuditTests
    {
        private const int USER_ADD_EVENT = 4;   // tblAuditEvent row of event code 2006 (user added)

        private static CQuery TrailOf(int plObjectID)
        {
            CQuery loQuery = new CQuery();
            loQuery.EntityName = "tblAuditTrail";
            loQuery.MaxRows = -1;
            loQuery.Criteria = new ConditionExpression();
            loQuery.Criteria.Conditions.Add(new Condition() { AttributeName = "EntityObjectID", Operator = ConditionOperatorEnum.dcoEqualto, Value = plObjectID.ToString(), ValueType = ConditionFieldValueTypeEnum.dcfvtConstant, AttributeType = DBFieldTypeEnum.ftInteger });
            return loQuery;
        }

        private static void SetAudited(CAuditManager poAuditMgr, int plEventID, bool pbAudited)
        {
            CAuditEvent loEvent = poAuditMgr.RetriveAuditEvent(plEventID);
            loEvent.IsAudited = pbAudited;
            Assert.Equal(plEventID, poAuditMgr.SaveAuditEvent(loEvent));
        }

        [Fact]
        public void A_configured_event_is_written_to_the_trail_and_read_back()
        {
            CSessionContext loSession = Admin.Login();
            CAuditManager loAuditMgr = new CAuditManager();
            loAuditMgr.DB = loSession.MasterDB;
            CUserManager loUserMgr = Admin.UserManager(loSession);
            SetAudited(loAuditMgr, USER_ADD_EVENT, true);
            try
            {
                Assert.True(loAuditMgr.RetriveAuditEvent(USER_ADD_EVENT).IsAudited);
                CUser loUser = Admin.NewUser(loUserMgr, "a" + Admin.Tag(), "Start#123");
                CAuditRecord[] laRecords = loAuditMgr.BulkRetriveAuditRecords(TrailOf(loUser.OID)).Cast<CAuditRecord>()
                    .Select(r => loAuditMgr.RetriveAuditRecord(r.OID)).ToArray();
                CAuditRecord loRecord = Assert.Single(laRecords);
                Assert.Equal(2006, loRecord.EventCode.Value);
                Assert.Equal("User added", loRecord.EventCode.Label);
                Assert.Equal((int)EventResultEnum.erSuccess, loRecord.EventResult.Value);
                Assert.Equal("Administrator", loRecord.AuditUser.Name);
            }
            finally
            {
                SetAudited(loAuditMgr, USER_ADD_EVENT, false);
            }
        }

        [Fact]
        public void The_extended_audit_fills_the_callers_values_into_the_comment()
        {
            CSessionContext loSession = Admin.Login();
            CAuditManager loAuditMgr = new CAuditManager();
            loAuditMgr.DB = loSession.MasterDB;
            CUser loUser = Admin.NewUser(Admin.UserManager(loSession), "x" + Admin.Tag(), "Start#123");
            SetAudited(loAuditMgr, USER_ADD_EVENT, true);
            try
            {
                Assert.NotEqual(0, modAuditTrail.AuditEventEx(loSession.MasterDB, "2006", EventGroupEnum.egAdd, (int)ObjectTypeEnum.otUser, loUser.OID, EventResultEnum.erSuccess, "%0 added by %1", 0, 0, loUser.Name, "admin"));
                CAuditRecord loRecord = loAuditMgr.RetriveAuditRecord(Assert.Single(loAuditMgr.BulkRetriveAuditRecords(TrailOf(loUser.OID)).Cast<CAuditRecord>()).OID);
                Assert.Equal(loUser.Name + " added by admin", loRecord.Comment);
            }
            finally
            {
                SetAudited(loAuditMgr, USER_ADD_EVENT, false);
            }
        }

        [Fact]
        public void An_entitys_delete_event_is_registered_in_the_delete_group()
        {
            CSessionContext loSession = Admin.Login();
            CAuditManager loAuditMgr = new CAuditManager();
            loAuditMgr.DB = loSession.MasterDB;
            string lsName = "t" + Admin.Tag();
            modDBSchemaHelper.RegisterAuditEventsEx(loSession.MasterDB, 0, lsName, "Test", modDBSchemaHelper.AuditEventFlag.aeDelete);
            CQuery loQuery = new CQuery();
            loQuery.EntityName = "tblAuditEvent";
            loQuery.MaxRows = -1;
            loQuery.Criteria = new ConditionExpression();
            loQuery.Criteria.Conditions.Add(new Condition() { AttributeName = "SchemaName", Operator = ConditionOperatorEnum.dcoEqualto, Value = lsName + "_delete", ValueType = ConditionFieldValueTypeEnum.dcfvtConstant, AttributeType = DBFieldTypeEnum.ftSmallText });
            CAuditEvent loEvent = loAuditMgr.BulkRetriveAuditEvent(loQuery).Item(0);
            Assert.True(loAuditMgr.DeleteAuditEvent(loEvent, "test"));
            Assert.Equal(EventGroupEnum.egDelete, loEvent.EventGroup);
        }

        [Fact]
        public void An_event_not_configured_leaves_no_trail()
        {
            CSessionContext loSession = Admin.Login();
            CAuditManager loAuditMgr = new CAuditManager();
            loAuditMgr.DB = loSession.MasterDB;
            Assert.False(loAuditMgr.RetriveAuditEvent(USER_ADD_EVENT).IsAudited);
            CUser loUser = Admin.NewUser(Admin.UserManager(loSession), "n" + Admin.Tag(), "Start#123");
            Assert.Empty(loAuditMgr.BulkRetriveAuditRecords(TrailOf(loUser.OID)).Cast<CAuditRecord>());
        }
    }
}
