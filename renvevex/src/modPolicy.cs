/*
 * Holds integer codes for policy outcomes: password checks, failed logons, expiry, permission,
 * version limits and access results.
 */
namespace renvevex
{
	internal class modPolicy
	{
		/// <summary>
		/// The value -1 is shared by all groups and means no policy applies.
		/// </summary>
		public const int ACTION_POLICY_NOT_ENFORCED = -1;

		public const int ACTION_REJECT_PASSWORD = 0;

		public const int ACTION_ACCEPT_PASSWORD = 1;

		/// <summary>
		/// Values repeat across groups (0 is reject, log, expired, not allowed or disabled), so a
		/// code only has meaning with its policy.
		/// </summary>
		public const int ACTION_LOG_FAILED_LOGON_ATTEMPT = 0;

		public const int ACTION_LOCK_USER_ACCOUNT = 1;

		public const int ACTION_RESET_LOGON_ATTEMPT = 2;

		public const int ACTION_PASSWORD_EXPIRED = 0;

		public const int ACTION_PASSWORD_VALID = 1;

		public const int ACTION_NOT_ALLOWED = 0;

		public const int ACTION_ALLOWED = 1;

		public const int ACTION_FEATURE_DISABLED = 0;

		public const int ACTION_ENFORCE_DB_LEVEL_VERSION_LIMIT = 1;

		public const int ACTION_ENFORCE_OBJECT_LEVEL_VERSION_LIMIT = 2;

		public const int ACTION_ALLOW_UNLIMITED_VERSIONS = 3;

		public const int SYSTEM_LEVEL_ACCESS_DENIED = 1;

		public const int OBJECT_LEVEL_PERMISSION_DENIED = 2;

		public const int OBJECT_ONHOLD = 3;

		public const int OBJECT_UNDERREVIEW = 4;

		/// <summary>
		/// Code 5 is a single value for the combined case of codes 2 and 3; ACCESS_GRANTED is 0,
		/// apart from the denial codes 1 to 5.
		/// </summary>
		public const int OBJECT_LEVEL_PERMISSION_DENIED_OR_ONHOLD = 5;

		public const int ACCESS_GRANTED = 0;
	}
}
