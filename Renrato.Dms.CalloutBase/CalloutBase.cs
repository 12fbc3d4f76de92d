/*
 * The contract between the DMS and a callout handler: the handler implements ISDKCallout and is
 * called before and after an object is created, updated, deleted, retyped, linked, assigned, changes
 * document state or gains/loses a related-document link. A Before member may stop the action by
 * returning Abort. The session and object contexts are handed in as the interfaces below.
 */
namespace Renrato.Dms.CalloutBase
{
    /// <summary>Answer of a Before callout: go on with the action, or stop it.</summary>
    public enum CalloutReturnValue
    {
        Continue = 0,
        Abort = 1
    }

    /// <summary>The callout events; Before events 0-9 and the matching After events 10-19 (the numbers in the callout keys).</summary>
    public enum CalloutEventTypeEnum
    {
        Unknown = -1, eUnknown = Unknown,
        BeforeCreate = 0, BeforeAssign = 1, BeforeUpdate = 2, BeforeDelete = 3, BeforeSetType = 4,
        BeforeLink = 5, BeforeUnlink = 6, BeforeChangeDocumentState = 7, BeforeAddRelatedDocLink = 8, BeforeRemoveRelatedDocLink = 9,
        AfterCreate = 10, AfterAssign = 11, AfterUpdate = 12, AfterDelete = 13, AfterSetType = 14,
        AfterLink = 15, AfterUnlink = 16, AfterChangeDocumentState = 17, AfterAddRelatedDocLink = 18, AfterRemoveRelatedDocLink = 19
    }

    /// <summary>Kind of object a callout is raised for.</summary>
    public enum CalloutEntityTypeEnum
    {
        Unknown = 0,
        // 1 is the data-list number of the keys CDataManager builds for its callouts ("<DB GUID>::1_<event>").
        DataList = 1,
        DocumentFile,
        UntypedDocumentFile,
        TypedDocumentFile,
        DraftDocumentFile,
        ArchiveDocumentFile,
        ArchiveDataList,
        Folder,
        Tag,
        Annotation,
        SecurityLabel,
        DmsTypeNA
    }

    /// <summary>The database and session a callout runs in.</summary>
    public interface ICalloutSessionContext
    {
        object DB { get; }
        int DBID { get; }
        string DBName { get; }
        object Session { get; }
    }

    /// <summary>The object a callout is raised for.</summary>
    public interface ICalloutObjectArgs
    {
        object EntityInstance { get; }
        int EntityInstanceID { get; }
        int EntityTypeCode { get; }
    }

    /// <summary>An object whose type changes, and the type code it changes to.</summary>
    public interface ICalloutSettypeArgs : ICalloutObjectArgs
    {
        int ChangeToETC { get; }
    }

    public interface ICalloutAssignArgs
    {
    }

    public interface ICalloutChangeDocStateArgs
    {
    }

    public interface ICalloutEntityLinkArgs
    {
    }

    public interface ICalloutRelatedDocArgs
    {
    }

    /// <summary>A callout handler.</summary>
    public interface ISDKCallout
    {
        CalloutReturnValue BeforeCreate(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx, ref string psErrorMessage);
        CalloutReturnValue BeforeUpdate(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx, ref string psErrorMessage);
        CalloutReturnValue BeforeDelete(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx, ref string psErrorMessage);
        CalloutReturnValue BeforeSettype(ICalloutSessionContext poSessionCtx, ICalloutSettypeArgs poObjectCtx, ref string psErrorMessage);
        CalloutReturnValue BeforeAssign(ICalloutSessionContext poSessionCtx, ICalloutAssignArgs poAssignCtx, ref string psErrorMessage);
        CalloutReturnValue BeforeLink(ICalloutSessionContext poSessionCtx, ICalloutEntityLinkArgs poObjectCtx, ref string psErrorMessage);
        CalloutReturnValue BeforeUnlink(ICalloutSessionContext poSessionCtx, ICalloutEntityLinkArgs poObjectCtx, ref string psErrorMessage);
        CalloutReturnValue BeforeChangeDocState(ICalloutSessionContext poSessionCtx, ICalloutChangeDocStateArgs poObjectCtx, ref string psErrorMessage);
        CalloutReturnValue BeforeAddRelatedDocLink(ICalloutSessionContext poSessionCtx, ICalloutRelatedDocArgs poObjectCtx, ref string psErrorMessage);
        CalloutReturnValue BeforeRemoveRelatedDocLink(ICalloutSessionContext poSessionCtx, ICalloutRelatedDocArgs poObjectCtx, ref string psErrorMessage);
        void AfterCreate(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx);
        void AfterUpdate(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx);
        void AfterDelete(ICalloutSessionContext poSessionCtx, ICalloutObjectArgs poObjectCtx);
        CalloutReturnValue AfterSettype(ICalloutSessionContext poSessionCtx, ICalloutSettypeArgs poObjectCtx, ref string psErrorMessage);
        void AfterAssign(ICalloutSessionContext poSessionCtx, ICalloutAssignArgs poAssignCtx);
        void AfterLink(ICalloutSessionContext poSessionCtx, ICalloutEntityLinkArgs poObjectCtx);
        void AfterUnlink(ICalloutSessionContext poSessionCtx, ICalloutEntityLinkArgs poObjectCtx);
        void AfterChangeDocState(ICalloutSessionContext poSessionCtx, ICalloutChangeDocStateArgs poObjectCtx);
        void AfterAddRelatedDocLink(ICalloutSessionContext poSessionCtx, ICalloutRelatedDocArgs poObjectCtx);
        void AfterRemoveRelatedDocLink(ICalloutSessionContext poSessionCtx, ICalloutRelatedDocArgs poObjectCtx);
    }
}
