/*
 * Turns an entity update into a scheduled callout-based job and otherwise takes no part. Every
 * before-event returns Continue, so it never stops an action, and every other after-event does
 * nothing. CCallout.BeforeUpdate stores the matching subscriber record through ISubscriberCtx.
 * AfterUpdate then passes that record to QueueCalloutJob, and does nothing while it is unset.
 */
using Renrato.Dms.CalloutBase;
namespace renvevex
{
internal class CCalloutQueueJobs : ISDKCallout, ISubscriberCtx
	{
		void ISDKCallout.AfterAddRelatedDocLink(ICalloutSessionContext poSessionCtx, ICalloutRelatedDocArgs poObjectCtx) {
		}
		
		void ISDKCallout.AfterAssign(ICalloutSessionContext poSessionCtx, ICalloutAssignArgs poAssignCtx) {
		}
		
		void ISDKCallout.AfterCreate(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx) {
		}
		
		void ISDKCallout.AfterDelete(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx) {
		}
		
		void ISDKCallout.AfterChangeDocState(ICalloutSessionContext poSessionCtx, ICalloutChangeDocStateArgs poObjectCtx) {
		}
		
		void ISDKCallout.AfterLink(ICalloutSessionContext poSessionCtx, ICalloutEntityLinkArgs poObjectCtx) {
		}
		
		void ISDKCallout.AfterRemoveRelatedDocLink(ICalloutSessionContext poSessionCtx, ICalloutRelatedDocArgs poObjectCtx) {
		}
		
		void ISDKCallout.AfterUnlink(ICalloutSessionContext poSessionCtx, ICalloutEntityLinkArgs poObjectCtx) {
		}
		
		/// <summary>
		/// Set only through ISubscriberCtx; the last subscriber stored supplies the job's metadata
		/// and its creator.
		/// </summary>
		private CCalloutSubscriber moSubscriber;
		void ISDKCallout.AfterUpdate(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx) {
			if (moSubscriber == null) {
				return;
			}
			QueueCalloutJob(poSessionCtx, poObjectCtx, moSubscriber);
		}
		
		CalloutReturnValue ISDKCallout.AfterSettype(ICalloutSessionContext poSessionCtx, ICalloutSettypeArgs poObjectCtx, ref string psErrorMessage) {
			return CalloutReturnValue.Continue;
		}
		
		CalloutReturnValue ISDKCallout.BeforeAddRelatedDocLink(ICalloutSessionContext poSessionCtx, ICalloutRelatedDocArgs poObjectCtx, ref string psErrorMessage) {
			return CalloutReturnValue.Continue;
		}
		
		CalloutReturnValue ISDKCallout.BeforeAssign(ICalloutSessionContext poSessionCtx, ICalloutAssignArgs poAssignCtx, ref string psErrorMessage) {
			return CalloutReturnValue.Continue;
		}
		
		CalloutReturnValue ISDKCallout.BeforeCreate(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx, ref string psErrorMessage) {
			return CalloutReturnValue.Continue;
		}
		
		CalloutReturnValue ISDKCallout.BeforeDelete(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx, ref string psErrorMessage) {
			return CalloutReturnValue.Continue;
		}
		
		CalloutReturnValue ISDKCallout.BeforeChangeDocState(ICalloutSessionContext poSessionCtx, ICalloutChangeDocStateArgs poObjectCtx, ref string psErrorMessage) {
			return CalloutReturnValue.Continue;
		}
		
		CalloutReturnValue ISDKCallout.BeforeLink(ICalloutSessionContext poSessionCtx, ICalloutEntityLinkArgs poObjectCtx, ref string psErrorMessage) {
			return CalloutReturnValue.Continue;
		}
		
		CalloutReturnValue ISDKCallout.BeforeRemoveRelatedDocLink(ICalloutSessionContext poSessionCtx, ICalloutRelatedDocArgs poObjectCtx, ref string psErrorMessage) {
			return CalloutReturnValue.Continue;
		}
		
		CalloutReturnValue ISDKCallout.BeforeSettype(ICalloutSessionContext poSessionCtx, ICalloutSettypeArgs poObjectCtx, ref string psErrorMessage) {
			return CalloutReturnValue.Continue;
		}
		
		CalloutReturnValue ISDKCallout.BeforeUnlink(ICalloutSessionContext poSessionCtx, ICalloutEntityLinkArgs poObjectCtx, ref string psErrorMessage) {
			return CalloutReturnValue.Continue;
		}
		
		CalloutReturnValue ISDKCallout.BeforeUpdate(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx, ref string psErrorMessage) {
			return CalloutReturnValue.Continue;
		}
		
		CCalloutSubscriber ISubscriberCtx.Subscriber {
			get { return moSubscriber; }
			set { moSubscriber = value; }
		}

		private void QueueCalloutJob(ICalloutSessionContext poCalloutSessionCtx, ICalloutObjectArgs poObjectCtx, CCalloutSubscriber poSubscriber) {
			CEntityProxy loEntity = null;
			// The session and database are cast to the concrete CSessionContext and CDB, so the
			// callout contexts must wrap such objects. The scheduler works against the session's
			// master database.
			var loSessionCtx = (CSessionContext)poCalloutSessionCtx.Session;
			var loSchedular = new CSchedular();
			loSchedular.MasterDB = loSessionCtx.MasterDB;
			var ldb = (CDB)poCalloutSessionCtx.DB;
			var lJob = new CJob();
			// The job takes its definition from the subscriber's JobMetadata and is marked as
			// callout-based and service-created.
			lJob.BindToJobMetadata(poSubscriber.JobMetadata);
			lJob.SetJobType(JobTypeEnum.jtCalloutBased);
			lJob.SetCreatorType(JobCreatorTypeEnum.ctService);
			if (poSubscriber != null) {
				// The creator is a proxy for the subscriber itself: its OID with entity type code
				// 59.
				loEntity = new CEntityProxy();
				loEntity.EntityID = poSubscriber.OID;
				loEntity.EntityTypeCode = 59;
			}
			lJob.BindToCreatorObject(loEntity);
			lJob.SetPriority(JobPriorityEnum.jpNormal);
			// These parameters identify the updated entity. Example: an entity with type code 12
			// and ID 345 gives entitytypecode "12" and entityid "345", while entitytype holds the
			// integer of the enum that the helper derives from 12.
			lJob.Parameters.SetValue("entity.dbguid", ldb.GUID);
			lJob.Parameters.SetValue("entity.entitytypecode", poObjectCtx.EntityTypeCode.ToString());
			lJob.Parameters.SetValue("entity.entitytype", ((int)moddmsHelper.GetEntityTypeFromETC(poObjectCtx.EntityTypeCode)).ToString());
			lJob.Parameters.SetValue("entity.entityid", poObjectCtx.EntityInstanceID.ToString());
			// The job runs from the current UTC time until 100 years later and is then saved
			// through the scheduler.
			lJob.StartDate = modDateTime.UTCNow();
			lJob.EndDate = lJob.StartDate.AddYears(100);
			loSchedular.SaveJob(lJob);
		}
	}

}
