using System.Resources;
using wkflib;

namespace Activities
{
    internal static class modAppConstatns
    {
        public const string DMSOBJECT_SELECTOR = "dms.object";
        public const string DMS_USER_TYPE = "dms.user";
        public const string DMS_GROUP_TYPE = "dms.group";
        public const string DMS_ROLE_TYPE = "dms.role";
        public const string WORKFLOW_INITIATORID = "-2";
        public const int ETC_DOCUMENT = 2;
        public const int ETC_DRAFT = -2;
        public const int ETC_SECURITYLABEL = 30;
        public const int ETC_COMMENT = 17;
        public const int ETC_ACE = 45;
        public const int ETC_USER = 18;
        public const int ETC_GROUP = 31;
        public const int ETC_ROLE = 33;
    }

    /// <summary>Entity type code of a document's lookup: a negative document id is a draft.</summary>
    internal enum EntityTypeCodeEnum
    {
        Document = modAppConstatns.ETC_DOCUMENT,
        Version = modAppConstatns.ETC_DRAFT
    }

    /// <summary>Entity type code of a document's lookup: a negative document id is a draft.</summary>
    internal enum EnumEntityType
    {
        ETYPE_ELECTRONIC = modAppConstatns.ETC_DOCUMENT,
        ETYPE_PHYSICAL = modAppConstatns.ETC_DRAFT
    }

    /// <summary>Entity type code of a document's lookup: a negative document id is a draft.</summary>
    internal enum EntityObjectTypes
    {
        DocOnly = modAppConstatns.ETC_DOCUMENT,
        DocStackOnly = modAppConstatns.ETC_DRAFT
    }

    /// <summary>
    /// The results DocApproval gives: an approval task ends when its approver has answered; the
    /// approval as a whole goes on (Continue) until enough answers are in (Approve).
    /// </summary>
    internal static class Wokflow
    {
        internal static class CompositeTaskStatus
        {
            public const EnumCompositeTaskStatus Approve = EnumCompositeTaskStatus.Completed;
            public const EnumCompositeTaskStatus Continue = EnumCompositeTaskStatus.Intermediate;
        }

        internal static class TaskStatus
        {
            public const EnumTaskStatus Continue = EnumTaskStatus.Completed;
        }
    }
}
