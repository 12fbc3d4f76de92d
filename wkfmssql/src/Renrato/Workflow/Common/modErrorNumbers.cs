/*
 * Holds the numeric IDs of the data layer's messages as constants. modErrorHandling turns an ID
 * into the resource key "str" plus its decimal value, so each number must match a string resource
 * of that name; ERR_FILE_DOES_NOT_EXIST gives "str8197". Being const, the values are copied into
 * every use when compiled.
 */
namespace Renrato.Workflow.Common
{
	internal static class modErrorNumbers
	{
		
		/// <summary>
		/// Outside the run that starts at 8192; its text comes from the resource str1000.
		/// </summary>
		public const int 	MyUnhandledError = 1000;
		/// <summary>
		/// The three negative values give resource keys such as "str-1".
		/// </summary>
		public const int	EXCEPTION_TASK_SUSPENDED							= -1;
		public const int	EXCEPTION_TASK_TIMEOUT								= -2;
		public const int	EXCEPTION_TASK_INPROGRESS							= -3;

		/// <summary>
		/// Workflow messages run from 8192 (0x2000) upward, one number each.
		/// </summary>
		public const int    ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED				= 8192;
        public const int    ERR_READONLY_PROPERTY								= 8193;
        public const int    ERR_UNREGISTERED_ATTRIBUTE							= 8194;
		public const int	ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID		= 8195;
		public const int	ERR_WHILE_GENERATING_PRIMARY_KEY					= 8196;
		/// <summary>
		/// ERR_FILE_DOES_NOT_EXIST and CACC_VALIDATE_CAT_ALREADY_EXIST share 8197, and
		/// ERR_SRC_FOLDER_DOES_NOT_EXIST and CACC_VALIDATE_CAT_NAME_EXIST share 8198. Each pair
		/// therefore resolves to the same resource text and cannot be told apart by number.
		/// </summary>
		public const int	ERR_FILE_DOES_NOT_EXIST								= 8197;
		public const int	ERR_SRC_FOLDER_DOES_NOT_EXIST						= 8198;
		public const int	CACC_VALIDATE_CAT_ALREADY_EXIST						= 8197;
		public const int	CACC_VALIDATE_CAT_NAME_EXIST						= 8198;
		public const int	CACC_ERR_CANNOT_DELECT_CATEGORY_LINKED_TO_ACTIVITY	= 8199;
		public const int	CACC_VALIDATE_CAT_NAME_NOT_PROVIDED					= 8200;
		public const int	CATC_ADD_TEMPLATE_ALREADY_EXIST						= 8201;
		public const int	CATC_VALIDATE_TEMPLATE_NAME_NOT_PROVIDED				= 8202;
		public const int	CATC_VALIDATE_TEMPLATE_NAME_EXIST					= 8203;
		public const int	CATC_CLASSID_NOT_PROVIDED							= 8204;
		public const int	CATC_ERR_CANNOT_DELECT_TEMPLATE_INUSE				= 8205;
		public const int	CP_ERR_TYPE_MISSMATCH								= 8206;
		public const int	CP_ERR_LOOKUPTYPE_NOT_SET							= 8207;
		public const int	CWKF_VALIDATE_NAME_ALREADY_EXIST					= 8208;
		public const int	CWKF_VALIDATE_NO_NAME_PROVIDED						= 8209;
		public const int	CWKF_VALIDATE_NO_AUTHOR_PROVIDED					= 8210;
		public const int	WORKFLOW_DOES_NOT_EXIST								= 8211;
		public const int	INFO_DELETE_FAILED_WORKFLOW_DEF_ALREADY_INUSE		= 8212;
		public const int	ERR_SWITCH_TYPE_NOTSET								= 8213;
		public const int	ERR_FROM_NODE_NOTSET								= 8214;
		public const int	ERR_TO_NODE_NOTSET									= 8215;
		public const int	ERR_TRANSITION_DOES_NOT_EXIST						= 8216;
		public const int	ERR_SWITCH_DOES_NOT_EXIST							= 8217;
		public const int	ERR_ACTIVITY_DOES_NOT_EXIST							= 8218;
		public const int	CACTIVITY_VALIDATE_NO_NAME_PROVIDED					= 8219;
		public const int	CACTIVITY_VALIDATE_NAME_ALREADY_EXIST				= 8220;
		public const int	REQUIRED_PROPERTY_NOT_SET							= 8221;
		public const int	PARAMETER1_IS_GREATER_THAN_PARAMETER2_ERR			= 8222;
		public const int	PARAMETER1_IS_LESS_THAN_PARAMETER2_ERR				= 8223;
		public const int	REGISTERED_KEYWORDS_CANNOT_BE_USER_FOR_ACTIVITY_NAME	= 8224;
		public const int	ERR_ACTIVITY_NAME_CONTAINS_INVALID_CHARACTER		= 8225;
		public const int	CACTIVITY_VALIDATE_ACTIVITY_NOT_LINKED_TO_PROCESS_DEFINITION = 8226;
		public const int	INFO_SAVE_WORKFLOW_DEF_BEFORE_PUBLISH				= 8227;
		public const int	WKFDEF_HAS_NO_ACTIVITIES_DEFINED					= 8228;
		public const int	RESOURCE_NOT_ALLOCATED								= 8229;
		public const int	ERR_FIELD_TYPE_MISSMATCH							= 8230;
		public const int	ERR_INVALID_ACTIVITYNAME							= 8231;
		public const int	ERR_INVALID_ATTRIBUTENAME							= 8232;
		public const int	ERR_FIELD_CANNOT_BE_USED_IN_CONDITION				= 8233;
		public const int	ERR_SYNTAX_ERROR_1									= 8234;
		public const int	ERR_INVALID_DATEFORMAT_1							= 8235;
		public const int	SERVICE_DOES_NOT_EXIST = 8236;
		public const int	SERVICE_ALREADY_RUNNING = 8237;
		public const int	ERR_CANNOT_PROCESS_PAUSED_WORKITEM = 8238;
		public const int	ERR_CANNOT_PROCESS_PAUSED_ACTIVITY = 8239;
		public const int	ERR_CANNOT_PROCESS_PAUSED_PROCESS = 8240;
		public const int	ERR_PARAMETER_DOES_NOT_EXIST = 8241;
		public const int	ERR_WKFDEF_UNPUBLISHED_OR_DELETED = 8242;
		public const int	ERR_INITIATOR_NOTSET = 8243;
		public const int	ERR_REQUIERD_PARAMETER_NOTSET = 8244;
		public const int	ERR_PROCESS_CONTEXT_NOTSET = 8245;
		public const int	ERR_INVALID_STATE_CHANGE = 8246;
		public const int	ERR_PROCESS_ALREADY_REGISTERED = 8247;
		public const int	ERR_INVALID_ACTION_UNDER_CURRENT_CONTEXT = 8248;
		public const int	ERR_INCORRECT_OR_INSUFFICIENT_DATA = 8249;

		/// <summary>
		/// These three continue the same run straight after 8249.
		/// </summary>
		public const int	SENDER_NOT_SPECIFIED = 8250;
		public const int	RECEPIENT_NOT_SPECIFIED = 8251;
		public const int	INVALID_NUMBER_ERR = 8252;

		//Syscomponent Library specific errors
		public const int	CANNOT_SET_ENVIORNMENT_VARIABLE_WHEN_WORKFLOW_SERVICE_ISRUNNING = 12288;
		/// <summary>
		/// STR_YES and STR_NO are IDs for plain strings, not errors, kept at 40960 (0xA000) and up.
		/// </summary>
		public const int	STR_YES = 40960;
		public const int	STR_NO	= 40961;

		//mscsys errors from 61440 to 65535
		public const int ERR_CONN_OBJECT_NOT_SET = 61440;
		public const int SYS_ERR_FAILED_TO_CONNECT_TO_DATAPROVIDER = 61441;


	}
}
