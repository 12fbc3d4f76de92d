/*
 * Writes two kinds of record through the dmsHelper persistence layer. UpdateReplicationLog builds
 * a literal SQL INSERT into tblReplicationLog with a freshly generated ID and runs it on the given
 * context. The two audit methods first ask the database whether the event code is audited. If it
 * is, they fill a CAuditRecord from the session and the arguments and return whatever
 * CAuditManager reports for the save.
 */
using dmsHelper;
using System;

namespace renvevex
{
	internal static class modAuditTrail
	{
		public const int ETC_REPLICATION_LOG = 0;
		public const int MASTERDB_REPLICA_ID = 0;
		public const int DEACTIVATE_EVENT = 4;
		public const int DELETE_EVENT = 3;
		public const int UPDATE_EVENT = 2;
		public const int INSERT_EVENT = 1;
		/// <summary>
		/// Returns false without touching the database when the ID is not numeric; true only means
		/// the INSERT was issued.
		/// </summary>
		internal static bool UpdateReplicationLog(IPersistContext poPersistCtx, int plEntityTypeCode, string psEntityID, int plEventType, DateTime ptLoggedOn, int plEditMask)
		{
			// EntityID is written unquoted, so only a numeric value is accepted
			long lEntityID;
			if (!long.TryParse(psEntityID, out lEntityID))
			{
				return false;
			}

			CPassThroughQuery oQry = new CPassThroughQuery();
			CAutoValueGenerator oGenerator = new CAutoValueGenerator();
			// The ID is drawn only after validation, so a rejected call consumes no replication
			// ID; the ID is spliced into the SQL as it stands.
			string sReplicationID = oGenerator.GetNextID(poPersistCtx, ETC_REPLICATION_LOG);

			oQry.SQL = "INSERT INTO tblReplicationLog(ReplicationID,ReplicaID,EntityTypeCode,EntityID,EventType,EditMask,LoggedOn) VALUES(";
			oQry.SQL = oQry.SQL + sReplicationID;
			// Every row is stamped with replica 0, the master database.
			oQry.SQL = oQry.SQL + "," + MASTERDB_REPLICA_ID.ToString();
			oQry.SQL = oQry.SQL + "," + plEntityTypeCode.ToString();
			oQry.SQL = oQry.SQL + "," + lEntityID.ToString();
			oQry.SQL = oQry.SQL + "," + plEventType.ToString();
			oQry.SQL = oQry.SQL + "," + plEditMask.ToString();
			// The adaptor renders the timestamp as a literal in the database's own date syntax.
			oQry.SQL = oQry.SQL + "," + poPersistCtx.Adaptor().DBDateTime(ptLoggedOn);
			oQry.SQL = oQry.SQL + ")";

			poPersistCtx.ExecuteNonQuery(oQry);
			return true;
		}




		internal static int AuditEventEx(IDB poDB, string pEventCode,
			EventGroupEnum peEventGroup,
			int plEntityTypeCode,
			int plEntityObjectID,
			EventResultEnum peEventResult,
			string psComment,
			int plMajorVersion,
			int plMinorVersion,
			params object[] vParams
		)
		{
			// A zero result skips saving; any other value is the numeric code stored on the
			// record.
			int lEventCode = poDB.IsEventAudited(pEventCode);
			if (lEventCode == 0) // Event is not being audited
			{
				return 0;
			}

			// Replace the parameter symbols (%0 %1 %2 e.t.c) in the comment with the actual values
			int i = 0;
			string tmpComment = psComment;
            foreach (object item in vParams)
            {
				tmpComment = tmpComment.Replace("%"+i.ToString(), Convert.ToString(item));
				i++;
            }


			// Save the Audit Trail Record
			CAuditRecord tmpAuditRecord = new CAuditRecord();
			tmpAuditRecord.SetAppType(poDB.Session.AppType);
			// Entity type, object ID and versions are set only for a positive type code, so a code
			// of 0 yields a record with no entity reference.
			if (plEntityTypeCode > 0)
			{
				tmpAuditRecord.SetEntityTypeCode(plEntityTypeCode);
				tmpAuditRecord.SetEntityObjectID(plEntityObjectID);
				tmpAuditRecord.SetEntityMajorVersion(plMajorVersion);
				tmpAuditRecord.SetEntityMinorVersion(plMinorVersion);
			}
			tmpAuditRecord.SetEventCode(lEventCode);
			tmpAuditRecord.SetEventGroup(peEventGroup);
			tmpAuditRecord.SetEventResult(peEventResult);
			tmpAuditRecord.SetAppName(poDB.Session.AppName);
			tmpAuditRecord.SetComment(tmpComment);
			// The event date comes from the local clock at save time, not from the caller.
			tmpAuditRecord.SetEventDate(DateTime.Now);

			CAuditManager tmpAuditManager = new CAuditManager();
			tmpAuditManager.DB = poDB;
			// The early exits return 0; otherwise the manager's save result is passed back.
			return tmpAuditManager.SaveAuditRecord(tmpAuditRecord);
		}

		internal static int AuditEvent(IDB poDB,string pEventCode,
			EventGroupEnum peEventGroup,
			int plEntityTypeCode,
			int plEntityObjectID,
			EventResultEnum peEventResult,
			string psComment = "",int plMajorVersion=0,int plMinorVersion=0)
		{
			int lEventCode = poDB.IsEventAudited(pEventCode);
			if(lEventCode == 0) // Event is not being audited
			{
				return 0;
			}
			
			// Save the Audit Trail Record
			CAuditRecord tmpAuditRecord = new CAuditRecord();
			tmpAuditRecord.SetAppType(poDB.Session.AppType);
			// EntityTypeCode should be positive (else it could cause it overflow if its negative -2,147,483,648)
			if(plEntityTypeCode<0) {
				// For example, -5 becomes 5, so a negated code still passes the positive check
				// below.
				plEntityTypeCode = (-1*plEntityTypeCode);
			}
			// EntityId should be positive (else it could cause it overflow if its negative -2,147,483,648)
			if(plEntityObjectID<0) {
				plEntityObjectID = (-1*plEntityObjectID);
			}
			if(plEntityTypeCode >0)
			{
				tmpAuditRecord.SetEntityTypeCode(plEntityTypeCode);
				tmpAuditRecord.SetEntityObjectID(plEntityObjectID);
				tmpAuditRecord.SetEntityMajorVersion(plMajorVersion);
				tmpAuditRecord.SetEntityMinorVersion(plMinorVersion);
			}
			tmpAuditRecord.SetEventCode(lEventCode);
			tmpAuditRecord.SetEventGroup(peEventGroup);
			tmpAuditRecord.SetEventResult(peEventResult);
			tmpAuditRecord.SetAppName(poDB.Session.AppName);
			tmpAuditRecord.SetComment(psComment);
			tmpAuditRecord.SetEventDate(DateTime.Now);
			
			CAuditManager tmpAuditManager = new CAuditManager();
			tmpAuditManager.DB = poDB;
			return tmpAuditManager.SaveAuditRecord(tmpAuditRecord);
		}
	}
}
