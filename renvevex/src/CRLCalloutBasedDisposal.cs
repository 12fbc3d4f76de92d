/*
 * Disposal policy that fires on a callout subscription instead of a schedule, holding both the
 * subscription (the trigger) and the job metadata for the disposal job. Persistence calls are
 * forwarded to these two children in a fixed order, with this object's persist context handed to
 * each child just before use. Insert writes the job metadata first and passes its new ID to the
 * subscription. Delete removes the job metadata first and stops if that fails. Dirty state and
 * validation combine both children, and the object's own status becomes msModify after insert or a
 * dataset load, and msDelete after delete.
 */
namespace renvevex;

using System;

using dmsHelper;

using Renrato.Dms.CalloutBase;

public class CRLCalloutBasedDisposal : IDisposalPolicy, IPersistData
{
	
	private IPersistContext moPersistCtx;
	private ObjectStatus meObjectStatus;
	
	[System.Flags]
    private enum EditObjFlags : int
    {

        efNoChange = 0x0,

        efIsDirty = 0x1
    }
	
	private EditObjFlags meEditFlag;
	private CJobMetadata moJobMetadata;
	private CCalloutSubscription moTrigger;
	
	public CCalloutSubscription CalloutSubscription
	{
		
		get
		{
			return moTrigger;
		}
	}
	
	public CJobMetadata JobMetadata
	{
		
		get
		{
			return moJobMetadata;
		}
	}

    public CRLCalloutBasedDisposal()
	{

        moPersistCtx = null;
        // A new policy starts with empty job metadata that has its own dispatch record series, and
        // an inactive subscription; publishing a retention label is what sets the subscription row
        // active.
        moJobMetadata = new CJobMetadata();
		moJobMetadata.Dispature = new CDispatureRecordSeries();
        moTrigger = new CCalloutSubscription();
        moTrigger.IsActive = false;
        meEditFlag = EditObjFlags.efNoChange;
        meObjectStatus = ObjectStatus.msNew;
    }

    string IDisposalPolicy.DBGUID => moTrigger.DBGUID;
    DisposalTypeEnum IDisposalPolicy.DisposalType => DisposalTypeEnum.dtCalloutBasedDisposal;
    CalloutEntityTypeEnum IDisposalPolicy.EntityType => moTrigger.EntityType;
    int IDisposalPolicy.EntityTypeCode => moTrigger.EntityTypeCode;
    int IDisposalPolicy.OID => moTrigger.OID;
    CJobMetadata IDisposalPolicy.JobMetadata => moJobMetadata;
    ITrigger IDisposalPolicy.Trigger => moTrigger;

    string IPersistData.ID
    {
        get
        {
            var functionReturnValue = string.Empty;
            // Reports "0" when there is no trigger, otherwise the subscription OID, the same value
            // IDisposalPolicy.OID exposes.
            if (moTrigger == null)
            {
                functionReturnValue = Convert.ToString(0);
            }
            else
            {
                functionReturnValue = Convert.ToString(moTrigger.OID);
            }

            return functionReturnValue;
        }
    }

    int IPersistData.IsDirty
    {
        get
        {
            int lbResult = 0;
            // The trigger's dirty value is taken first; the job metadata is asked only when the
            // trigger reports 0.
            lbResult = ((IPersistData)moTrigger).IsDirty;
            if (lbResult == 0 && moJobMetadata is object)
            {
                lbResult = ((IPersistData)moJobMetadata).IsDirty;
            }

            return (((meEditFlag & EditObjFlags.efIsDirty) == EditObjFlags.efIsDirty) ? -1 : 0) | lbResult;
        }
    }

    IPersistContext IPersistData.PersistContext
    {
        get
        {
            return moPersistCtx;
        }
        set
        {
            moPersistCtx = value;
        }
    }

    ObjectStatus IPersistData.Status => meObjectStatus;

    void IPersistData.Delete()
    {
        IPersistData loJobMetadata = moJobMetadata;
        loJobMetadata.PersistContext = moPersistCtx;
        loJobMetadata.Delete();
        // If the job metadata did not reach the deleted status, the subscription is left in place
        // and this policy's status and flag stay unchanged.
        if (loJobMetadata.Status != ObjectStatus.msDelete)
        {
            return;
        }

        ((IPersistData)moTrigger).PersistContext = moPersistCtx;
        ((IPersistData)moTrigger).Delete();
        meObjectStatus = ObjectStatus.msDelete;
        meEditFlag = EditObjFlags.efNoChange;
    }

    void IPersistData.Insert(bool pbValidate)
    {
        int liJobMetadataID;
        // Nothing is written when this object and its children report no changes.
        if (((IPersistData)this).IsDirty == 0)
        {
            return;
        }

        if (pbValidate && !((IPersistData)this).Validate())
        {
            return;
        }

        IPersistData loJobMetadata = moJobMetadata;
        loJobMetadata.PersistContext = moPersistCtx;
        // The job metadata is inserted without a second validation, since the Validate above
        // already covered it when requested, and its new ID is read back for the subscription.
        loJobMetadata.Insert(false);
        liJobMetadataID = Convert.ToInt32(loJobMetadata.ID);

        IPersistData loCalloutSubscription = moTrigger;
        loCalloutSubscription.PersistContext = moPersistCtx;
        var loLoadArg = new CLoadIDArg();
        // The job metadata ID reaches the subscription through a CLoadIDArg load before the
        // subscription itself is inserted.
        loLoadArg.ID = Convert.ToString(liJobMetadataID);
        loCalloutSubscription.Load(loLoadArg);
        loCalloutSubscription.Insert(false);

        // After insert the status becomes msModify, the same status a dataset load gives.
        meObjectStatus = ObjectStatus.msModify;
        meEditFlag = EditObjFlags.efNoChange;
    }

    void IPersistData.Load(IArguments poArgument)
    {
        IPersistData loJobMetadata;

        ((IPersistData)moTrigger).Load(poArgument);

        // For a dataset row, a fresh callout-type job metadata object replaces the old one and is
        // loaded from the same argument; other argument types load into the existing job metadata.
        if (poArgument is CLoadFromDataset)
        {
            moJobMetadata = new CJobMetadata();
            moJobMetadata.JobTypeMask = JobTypeMaskEnum.jtmCallout;
            meObjectStatus = ObjectStatus.msModify;
        }

        loJobMetadata = moJobMetadata;
        loJobMetadata.Load(poArgument);
    }

    void IPersistData.ResetDirty()
    {
        ((IPersistData)moTrigger).ResetDirty();
        if (moJobMetadata is object)
        {
            ((IPersistData)moJobMetadata).ResetDirty();
        }

        meEditFlag = EditObjFlags.efNoChange;
    }

    void IPersistData.Update(bool pbValidate)
    {
        IPersistData loPersistData;
        if (((IPersistData)this).IsDirty == 0)
        {
            return;
        }

        if (pbValidate && !((IPersistData)this).Validate())
        {
            return;
        }

        loPersistData = moTrigger;
        loPersistData.PersistContext = moPersistCtx;
        // An OID of 0 means the subscription has not been stored yet, so it is inserted rather
        // than updated; the job metadata is always updated.
        if (moTrigger.OID == 0)
        {
            loPersistData.Insert(false);
        }
        else
        {
            loPersistData.Update(false);
        }

        loPersistData = moJobMetadata;
        loPersistData.PersistContext = moPersistCtx;
        loPersistData.Update(false);

        meEditFlag = EditObjFlags.efNoChange;
    }

    bool IPersistData.Validate()
    {
        bool result = false;
        IPersistData loPersistData;
        // Missing job metadata raises error 8518; otherwise the job metadata is validated before
        // the subscription, and the subscription is not checked when the job metadata fails.
        if (moJobMetadata is null)
        {
            result = false;
            modErrorHandling.RaiseError(modErrorNumbers.ERR_JOBMETADATA_NOTSET, "CRLCalloutBasedDisposal:IPersistData_Validate");
            return result;
        }

        loPersistData = moJobMetadata;
        loPersistData.PersistContext = moPersistCtx;
        result = loPersistData.Validate();
        if (!result)
        {
            return result;
        }

        loPersistData = moTrigger;
        loPersistData.PersistContext = moPersistCtx;

        return loPersistData.Validate();
    }
}
