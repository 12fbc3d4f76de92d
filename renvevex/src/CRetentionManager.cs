/*
 * Entry point for retention label administration over one master database: querying labels,
 * saving, deleting, publishing and unpublishing them. MasterDB must be set before any other call.
 * Every operation uses it as the persist context, and the permission checks read the current user
 * from the session cached with it. Each changing operation follows the same order: check the
 * entity type, resolve a proxy to a real label, check the caller's privilege, act, then write an
 * audit event. Permission denials are audited with erPermissionDenied before an error is raised.
 * Publishing and unpublishing switch the trigger row's active flag and the label's IsPublished
 * flag with direct SQL updates, and publishing a schedule-based policy also creates the upcoming
 * disposal jobs.
 */
using dmsHelper;
namespace renvevex;

using System;

using Renrato.Dms.CalloutBase;

public class CRetentionManager
{
	
	/// <summary>
	/// The master database used as the persist context for every query, update and audit entry made
	/// here.
	/// </summary>
	private CMasterDB moPersistCtx;
	/// <summary>
	/// Session of that database, read for the current user (WhoAmI) in every permission check; null
	/// until MasterDB is set.
	/// </summary>
	private CSessionContext moSession;
	
	public CMasterDB MasterDB
	{
		
		get
		{
			return moPersistCtx;
		}
		set
		{
			moPersistCtx = value;
			// The cached session is cleared first, so assigning null leaves no session from a
			// previous database.
			moSession = null;

            if (moPersistCtx is null)
            {
                return;
            }

            moSession = value.Session;
        }
    }

    public CRetentionLabels BulkRetriveRetentionLabels(dmsHelper.IQuery poQuery)
    {
        // The returned repository is lazy: the query runs only when the caller first asks for
        // Count, an item or an enumerator.
        CRetentionLabels result = new CRetentionLabels();
        ((dmsHelper.IObjectRepository)result).Init(moPersistCtx, dmsHelper.DependencyTypeEnum.dmDataSourceBased, 0, true, "");
        ((dmsHelper.IObjectRepository)result).Filter = poQuery;
        return result;
    }

    public CRetentionLabel RetriveRetentionLabel(int plRetentionLabelID)
    {
        CRetentionLabel result = null;
        CRetentionLabels loRetentionLabels = new CRetentionLabels();
        ((dmsHelper.IObjectRepository)loRetentionLabels).Init(moPersistCtx, dmsHelper.DependencyTypeEnum.dmDataSourceBased, 0, true, "");

        var loQuery = moddmsHelper.QueryByIDEx(moPersistCtx, Convert.ToString(plRetentionLabelID), "tblRetentionLabel", "RetentionLabelID");
        // Labels marked for deletion are excluded, so a soft-deleted ID yields null just like an
        // unknown ID.
        loQuery.Criteria.LogicalOperator = LogicalOperatorEnum.dloAnd;
        loQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("MarkForDeletion",
                                                                 ConditionOperatorEnum.dcoEqualto,
                                                                 "0",
                                                                 ConditionFieldValueTypeEnum.dcfvtConstant,
                                                                 DBFieldTypeEnum.ftYesNo));

        ((dmsHelper.IObjectRepository)loRetentionLabels).Filter = loQuery;
        if (loRetentionLabels.Count > 0)
        {
            // Only the first row is loaded, even if the query returned more.
            result = loRetentionLabels.Item(0);
        }

        return result;
    }

    public bool DeleteRetentionLabel(IEntity poRetentionLabel, string psReason)
    {
        bool result = false;
        dmsHelper.IPersistData loRetentionLabel = null;

        // Only retention label entities are accepted; any other type code throws with message 13.
        if (poRetentionLabel.EntityTypeCode != (int)EntityTypeEnum.enRetentionLabel)
        {
            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
        }

        // A proxy is resolved to the real label through this manager's database, and a label
        // object is used directly; anything else throws.
        if (poRetentionLabel is CEntityProxy)
        {
            loRetentionLabel = (dmsHelper.IPersistData)((CEntityProxy)poRetentionLabel).GetEntity(moPersistCtx);
        }
        else if (poRetentionLabel is CRetentionLabel)
        {
            loRetentionLabel = (dmsHelper.IPersistData)poRetentionLabel;
        }
        else
        {
            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
        }

        var loAuthorMan = new CAuthorizationManager();
        // A result of 0 from AllowAccess means the caller lacks the privilege; the denial is
        // audited before error 4224 is raised.
        if (loAuthorMan.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pDeleteRetentionLabel) == 0)
        {
            modAuditTrail.AuditEvent(moPersistCtx,
                                      Convert.ToString((int)EventCodeEnum.ecRetentionLabelMgtOperation),
                                      EventGroupEnum.egDelete,
                                      (int)EntityTypeEnum.enRetentionLabel,
                                      poRetentionLabel.EntityID,
                                      EventResultEnum.erPermissionDenied);
            modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_RETENTIONLABEL, "CRetentionManager:DeleteRetentionLabel");
            return result;
        }

        loRetentionLabel.Delete();
        // Success is judged by the label's status after Delete, and only success is audited; a
        // delete that leaves the status unchanged returns false with no audit entry.
        result = loRetentionLabel.Status == dmsHelper.ObjectStatus.msDelete;

        if (result)
        {
            modAuditTrail.AuditEvent(moPersistCtx,
                                      Convert.ToString((int)EventCodeEnum.ecRetentionLabelMgtOperation),
                                      EventGroupEnum.egDelete,
                                      (int)EntityTypeEnum.enRetentionLabel,
                                      poRetentionLabel.EntityID,
                                      EventResultEnum.erSuccess);
        }

        return result;
    }

    public int SaveRetentionLabel(CRetentionLabel poRetentionLabel)
    {
        dmsHelper.IPersistData loRetentionLabel = poRetentionLabel;

        var loAuthorMan = new CAuthorizationManager();

        // The label's persist status decides the path: msNew needs the add privilege and inserts,
        // msModify needs the modify privilege and updates, and any other status writes nothing but
        // still returns the ID.
        if (loRetentionLabel.Status == dmsHelper.ObjectStatus.msNew)
        {
            if (loAuthorMan.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pAddRetentionLabel) == 0)
            {
                modAuditTrail.AuditEvent(moPersistCtx,
                                          Convert.ToString((int)EventCodeEnum.ecRetentionLabelCreation),
                                          EventGroupEnum.egAdd,
                                          (int)EntityTypeEnum.enRetentionLabel,
                                          poRetentionLabel.OID,
                                          EventResultEnum.erPermissionDenied);
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_RETENTIONLABEL, "CRetentionManager:SaveRetentionLabel");
                return 0;
            }

            // The context is attached before Insert so the new label is written to this manager's
            // database.
            loRetentionLabel.PersistContext = moPersistCtx;

            loRetentionLabel.Insert(true);
            modAuditTrail.AuditEvent(moPersistCtx,
                Convert.ToString((int)EventCodeEnum.ecRetentionLabelCreation),
                EventGroupEnum.egAdd,
                (int)EntityTypeEnum.enRetentionLabel,
                poRetentionLabel.OID,
                EventResultEnum.erSuccess);
        }
        else if (loRetentionLabel.Status == dmsHelper.ObjectStatus.msModify)
        {
            // Published labels are rejected with a failure audit entry and error 8531; the label
            // must be unpublished before it can be edited.
            if (poRetentionLabel.IsPublished)
            {
                modAuditTrail.AuditEvent(moPersistCtx,
                                          Convert.ToString((int)EventCodeEnum.ecRetentionLabelModification),
                                          EventGroupEnum.egModify,
                                          (int)EntityTypeEnum.enRetentionLabel,
                                          poRetentionLabel.OID,
                                          EventResultEnum.erFailure,
                                          "cannot modify published retention label.");
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFY_PUBLISHED_RETENTIONLABEL, "CRetentionManager:SaveRetentionLabel");
                return 0;
            }

            // The modify privilege is checked only after the published check, so a published label
            // fails with 8531 even for a user without the privilege.
            if (loAuthorMan.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pModifyRetentionLabel) == 0)
            {
                modAuditTrail.AuditEvent(moPersistCtx,
                                          Convert.ToString((int)EventCodeEnum.ecRetentionLabelModification),
                                          EventGroupEnum.egModify,
                                          (int)EntityTypeEnum.enRetentionLabel,
                                          poRetentionLabel.OID,
                                          EventResultEnum.erPermissionDenied);
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_RETENTIONLABEL, "CRetentionManager:SaveRetentionLabel");
                return 0;
            }

            loRetentionLabel.Update(true);
            modAuditTrail.AuditEvent(moPersistCtx,
                                      Convert.ToString((int)EventCodeEnum.ecRetentionLabelModification),
                                      EventGroupEnum.egModify,
                                      (int)EntityTypeEnum.enRetentionLabel,
                                      poRetentionLabel.OID,
                                      EventResultEnum.erSuccess);
        }

        // Returns the label's ID as an integer, read after the insert or update.
        return Convert.ToInt32(loRetentionLabel.ID);
    }

    public bool PublishRetentionLabel(IEntity poRetentionLabel)
    {
        bool result = false;
        CRetentionLabel loRetentionLabel = null;

        DateTime ldNow;
        CPassThroughQuery loQuery;
        CSchedular loSchedular;
        CEntityProxy loProxy;

        dmsHelper.IPersistData loPersistData;
        CLoadPublishArgs loArg;
        if (poRetentionLabel.EntityTypeCode != (int)EntityTypeEnum.enRetentionLabel)
        {
            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
        }

        if (poRetentionLabel is CEntityProxy)
        {
            loRetentionLabel = (CRetentionLabel)((CEntityProxy)poRetentionLabel).GetEntity(moPersistCtx);
        }
        else if (poRetentionLabel is CRetentionLabel)
        {
            loRetentionLabel = (CRetentionLabel)poRetentionLabel;
        }
        else
        {
            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
        }

        var loAuthorMan = new CAuthorizationManager();
        // Publishing requires pPublishRetentionLabel; a denial is audited and raises error 4227
        // before anything changes.
        if (loAuthorMan.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pPublishRetentionLabel) == 0)
        {
            modAuditTrail.AuditEvent(moPersistCtx,
                                      Convert.ToString((int)EventCodeEnum.ecPublishRetentionLabel),
                                      EventGroupEnum.egModify,
                                      (int)EntityTypeEnum.enRetentionLabel,
                                      poRetentionLabel.EntityID,
                                      EventResultEnum.erPermissionDenied);
            modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_PUBLISH_RETENTIONLABEL, "CRetentionManager:PublishRetentionLabel");
            return result;
        }

        // Publishing is idempotent: an already published label returns true with no database
        // change and no audit entry.
        if (loRetentionLabel.IsPublished)
        {
            return true;
        }

        // One UTC timestamp is used for every modified and published date written below, so all
        // rows changed by one publish carry the same time.
        ldNow = modDateTime.UTCNow();

        loQuery = new CPassThroughQuery();
        loQuery.EntityTypeCode = (int)EntityTypeEnum.enRetentionLabel;

        // The trigger type decides which table holds the trigger row; in both cases the row is
        // keyed by the disposal policy's OID, which for a callout-based policy is the
        // subscription's OID.
        if (loRetentionLabel.DisposalPolicy.Trigger.TriggerType == TriggerBaseTypeEnum.tCalloutBased)
        {
            loQuery.SQL = @"UPDATE tblCalloutSubscription SET IsActive = "
                 + ((IPersistContext)moPersistCtx).Adaptor().DBBool(true)
                 + @", ModifiedDate = "
                 + ((IPersistContext)moPersistCtx).Adaptor().DBDateTime(ldNow)
                 + @" WHERE CalloutSubscriptionID = "
                 + loRetentionLabel.DisposalPolicy.OID;
            ((IPersistContext)moPersistCtx).ExecuteNonQuery(loQuery);
        }
        else
        {
            loQuery.SQL = @"UPDATE tblSchedule SET IsActive = "
                 + ((IPersistContext)moPersistCtx).Adaptor().DBBool(true)
                 + @", ModifiedDate = "
                 + ((IPersistContext)moPersistCtx).Adaptor().DBDateTime(ldNow)
                 + @" WHERE ScheduleID = "
                 + loRetentionLabel.DisposalPolicy.OID;
            ((IPersistContext)moPersistCtx).ExecuteNonQuery(loQuery);

            loSchedular = new CSchedular();
            loSchedular.MasterDB = moPersistCtx;

            loProxy = new CEntityProxy();
            loProxy.EntityID = loRetentionLabel.DisposalPolicy.OID;
            loProxy.EntityTypeCode = (int)EntityTypeEnum.enRetentionLabelDispositionPolicy;

            // For a schedule-based policy, the scheduler is asked for the next occurrences from
            // now, through a proxy for the disposition policy. A job is saved only for occurrences
            // that have none yet, so publishing again creates no duplicate jobs.
            foreach (CCalanderEvent loEvent in loSchedular.NextOccurence(loProxy, ldNow))
            {
                if (!loSchedular.OccurenceExist((IEntity)loRetentionLabel.DisposalPolicy.Trigger, loEvent))
                {
                    var loJob = new CJob();
                    loJob.BindToSchedule((IEntity)loRetentionLabel.DisposalPolicy.Trigger);
                    loJob.BindToJobMetadata(loRetentionLabel.DisposalPolicy.JobMetadata);
                    loJob.SetJobType(JobTypeEnum.jtScheduleBased);
                    loJob.SetCreatorType(JobCreatorTypeEnum.ctService);
                    loJob.BindToCreatorObject((IEntity)loRetentionLabel);
                    loJob.SetPriority(JobPriorityEnum.jpNormal);
                    loJob.StartDate = loEvent.EventDate;
                    // Each job runs for ten days from its event: an event on day D gets an end
                    // date of D + 10 days.
                    loJob.EndDate = loEvent.EventDate.AddDays(10);
                    loSchedular.SaveJob(loJob);
                }
            }
        }

        // The same query object is reused with new SQL; its entity type code is still the
        // retention label's.
        loQuery.SQL = @"UPDATE tblRetentionLabel SET IsPublished = " +
             ((IPersistContext)moPersistCtx).Adaptor().DBBool(true) +
             @", ModifiedDate = " + ((IPersistContext)moPersistCtx).Adaptor().DBDateTime(ldNow) +
             @", PublishedDate = " + ((IPersistContext)moPersistCtx).Adaptor().DBDateTime(ldNow) +
             @" WHERE RetentionLabelID = " + Convert.ToString(loRetentionLabel.OID);

        // Only when the label row was actually updated is success audited. A label object passed
        // in directly then has its in-memory published flag set through CLoadPublishArgs; the
        // label resolved from a proxy is not refreshed.
        if (((IPersistContext)moPersistCtx).ExecuteNonQuery(loQuery) > 0)
        {
            modAuditTrail.AuditEvent(moPersistCtx,
                Convert.ToString((int)EventCodeEnum.ecPublishRetentionLabel), 
                EventGroupEnum.egModify, 
                (int)EntityTypeEnum.enRetentionLabel, 
                poRetentionLabel.EntityID, 
                EventResultEnum.erSuccess);
            if (poRetentionLabel is CRetentionLabel)
            {
                loPersistData = (dmsHelper.IPersistData)poRetentionLabel;
                loArg = new CLoadPublishArgs();
                loArg.IsPublished = true;
                loPersistData.Load(loArg);
            }
        }

        // True is returned even when no label row was updated.
        return true;
    }

    public bool UnPublishRetentionLabel(IEntity poRetentionLabel)
    {
        bool result = false;
        CRetentionLabel loRetentionLabel = null;

        DateTime ldtNow;
        CPassThroughQuery loQuery;
        dmsHelper.IPersistData loPersistData;
        CLoadPublishArgs loArg;
        if (poRetentionLabel.EntityTypeCode != (int)EntityTypeEnum.enRetentionLabel)
        {
            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
        }

        if (poRetentionLabel is CEntityProxy)
        {
            loRetentionLabel = (CRetentionLabel)((CEntityProxy)poRetentionLabel).GetEntity(moPersistCtx);
        }
        else if (poRetentionLabel is CRetentionLabel)
        {
            loRetentionLabel = (CRetentionLabel)poRetentionLabel;
        }
        else
        {
            throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
        }

        var loAuthorMan = new CAuthorizationManager();
        // Unpublishing needs its own privilege; a denial is audited and raises error 4258.
        if (loAuthorMan.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pUnpublishRetentionLabel) == 0)
        {
            modAuditTrail.AuditEvent(moPersistCtx,
                Convert.ToString((int)EventCodeEnum.ecUnpublishRetentionLabel),
                EventGroupEnum.egModify,
                (int)EntityTypeEnum.enRetentionLabel,
                poRetentionLabel.EntityID,
                EventResultEnum.erPermissionDenied);
            modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_UNPUBLISH_RETENTIONLABEL, "CRetentionManager:UnPublishRetentionLabel");
            return result;
        }

        // Unpublishing a label that is not published returns true without touching the database.
        if (!loRetentionLabel.IsPublished)
        {
            return true;
        }

        ldtNow = modDateTime.UTCNow();

        loQuery = new CPassThroughQuery();
        loQuery.EntityTypeCode = (int)EntityTypeEnum.enRetentionLabel;
        // Only the trigger row is deactivated; this method creates or removes no jobs, so jobs
        // saved at publish time remain.
        if (loRetentionLabel.DisposalPolicy.Trigger.TriggerType == TriggerBaseTypeEnum.tCalloutBased)
        {
            loQuery.SQL = @"UPDATE tblCalloutSubscription SET IsActive = "
                           + ((IPersistContext)moPersistCtx).Adaptor().DBBool(false)
                           + @", ModifiedDate = "
                           + ((IPersistContext)moPersistCtx).Adaptor().DBDateTime(ldtNow)
                           + @" WHERE CalloutSubscriptionID = "
                           + loRetentionLabel.DisposalPolicy.OID;
        }
        else
        {
            loQuery.SQL = @"UPDATE tblSchedule SET IsActive = "
                 + ((IPersistContext)moPersistCtx).Adaptor().DBBool(false)
                 + @", ModifiedDate = "
                 + ((IPersistContext)moPersistCtx).Adaptor().DBDateTime(ldtNow)
                 + @" WHERE ScheduleID = "
                 + loRetentionLabel.DisposalPolicy.OID;
        }

        ((IPersistContext)moPersistCtx).ExecuteNonQuery(loQuery);

        // PublishedDate keeps its value; only IsPublished and ModifiedDate change.
        loQuery.SQL = @"UPDATE tblRetentionLabel SET IsPublished = " 
                      + ((IPersistContext)moPersistCtx).Adaptor().DBBool(false) +
                      @", ModifiedDate = " 
                      + ((IPersistContext)moPersistCtx).Adaptor().DBDateTime(ldtNow) +
                      @" WHERE RetentionLabelID = " + Convert.ToString(loRetentionLabel.OID);

        // As in publishing, success is audited and a directly passed label is refreshed only when
        // the label row changed; the method returns true either way.
        if (((IPersistContext)moPersistCtx).ExecuteNonQuery(loQuery) > 0)
        {
            modAuditTrail.AuditEvent(moPersistCtx,
                Convert.ToString((int)EventCodeEnum.ecUnpublishRetentionLabel), 
                EventGroupEnum.egModify, 
                (int)EntityTypeEnum.enRetentionLabel, 
                poRetentionLabel.EntityID, 
                EventResultEnum.erSuccess);
            if (poRetentionLabel is CRetentionLabel)
            {
                loPersistData = (dmsHelper.IPersistData)poRetentionLabel;
                loArg = new CLoadPublishArgs();
                loArg.IsPublished = false;
                loPersistData.Load(loArg);
            }
        }

        return true;
    }
}
