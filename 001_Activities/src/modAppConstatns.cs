using System.Resources;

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
}
