/*
 * Declares a flat table of named integer error codes, grouped into numeric blocks: 4096 upward for
 * access and permission denials, 8192 upward for validation failures and document state conflicts,
 * 12288 upward for session, storage and runtime failures, 40960 upward for entity access codes,
 * 61440 upward for licensing, setup and version failures, and 65535 for the fatal catch-all. The
 * class has no state and no methods; every member is a const int, so the compiler copies each
 * value into any code that names it. Two failures are told apart only by their numbers. Each value
 * must therefore stay fixed once in use, and a new code takes a free number in the block that fits
 * its kind.
 */
namespace renvevex
{
	/// <summary>
	/// Has no access modifier, so it is internal to its assembly. It is not static, yet it has no
	/// instance members, so all use goes through the type name: modErrorNumbers.ERR_LOGIN_FAILED,
	/// for example, yields 8309. Because the members are constants, changing a value takes effect
	/// only when the code that uses it is rebuilt.
	/// </summary>
	class modErrorNumbers
	{

		// OFFSETS
		public const int vbObjectError = -2147221504;
		/// <summary>
		/// Lies above the Visual Basic style runtime numbers below (at most 91) and below the
		/// smallest block base (4096), so it collides with neither. The offset just above it has
		/// the value of Visual Basic's own vbObjectError. Adding a code to that offset gives a
		/// negative int: -2147221504 + 4096 = -2147217408, which is still well inside the int
		/// range.
		/// </summary>
		public const int MyUnhandledError = 1000;

		//Standard Errors
		public const int STDERR_TYPE_MISSMATCH = 13;
		/// <summary>
		/// Together with the type-mismatch code above, these reuse the Visual Basic runtime error
		/// numbers for the same conditions: 5 invalid procedure call or argument, 9 subscript out
		/// of range, 13 type mismatch, 61 disk full, 91 object not set. They are therefore small
		/// numbers far below the 4096 block, and they must keep these exact values to match that
		/// numbering.
		/// </summary>
		public const int STDERR_OBJECT_NOT_SET = 91;
		public const int STDERR_DISK_FULL = 61;
		public const int STDERR_SUBSCRIPT_OUT_OF_RANGE = 9;
		public const int STDERR_INVALID_PROCEDURE_CALL_OR_ARG = 5;

		//Database access denied errors
		public const int ERR_ACCESS_DENIED_OPENDB = 4096;
		/// <summary>
		/// From the 4096 base, the access-denied block rises by one with no gaps up to
		/// ERR_ACCESS_DENIED_MANAGE_EXPIRY_DATE at 4292, so it holds 4292 - 4096 + 1 = 197 codes.
		/// It stays well below the 8192 validation base. A new denial code takes 4293 rather than
		/// reusing or shifting an existing number.
		/// </summary>
		public const int ERR_ACCESS_DENIED_DISCONNECT_USER = 4097;
		public const int ERR_ACCESS_DENIED_ADD_USER = 4098;
		public const int ERR_ACCESS_DENIED_DEACTIVATE_USER = 4099;
		public const int ERR_ACCESS_DENIED_DEACTIVATE_GROUP = 4100;
		public const int ERR_ACCESS_DENIED_MODIFY_USER = 4101;
		public const int ERR_ACCESS_DENIED_ADD_GROUP = 4102;
		public const int ERR_ACCESS_DENIED_MODIFY_GROUP = 4103;
		public const int ERR_ACCESS_DENIED_ADD_FILESTORE = 4104;
		public const int ERR_ACCESS_DENIED_MODIFY_FILESTORE = 4105;
		public const int ERR_ACCESS_DENIED_DELETE_FILESTORE = 4106;
		/// <summary>
		/// The administrative objects come in add, modify and delete triples with separate numbers,
		/// and their order varies: roles run delete 4107, add 4108, modify 4109. The offset from
		/// one operation to another is therefore not the same for every object, and no code can be
		/// derived from another by arithmetic.
		/// </summary>
		public const int ERR_ACCESS_DENIED_DELETE_ROLE = 4107;
		public const int ERR_ACCESS_DENIED_ADD_ROLE = 4108;
		public const int ERR_ACCESS_DENIED_MODIFY_ROLE = 4109;
		public const int ERR_ACCESS_DENIED_SET_PASSWORD = 4110;
		public const int ERR_ACCESS_DENIED_CHANGE_PASSWORD = 4111;
		public const int ERR_ACCESS_DENIED_MANAGE_USERS = 4112;
		public const int ERR_ACCESS_DENIED_LINK_USERGROUP = 4113;
		public const int ERR_ACCESS_DENIED_REMOVE_USERGROUP_LINK = 4114;
		public const int ERR_ACCESS_DENIED_LINK_USERROLE = 4115;
		public const int ERR_ACCESS_DENIED_REMOVE_USERROLE_LINK = 4116;
		public const int ERR_ACCESS_DENIED_DELETE_TAG = 4117;
		public const int ERR_ACCESS_DENIED_ADD_TAG = 4118;
		public const int ERR_ACCESS_DENIED_MERGE_TAG = 4119;
		public const int ERR_ACCESS_DENIED_MODIFY_TAG = 4120;
		public const int ERR_ACCESS_DENIED_DELETE_SECURITYLABEL = 4121;
		public const int ERR_ACCESS_DENIED_ADD_SECURITYLABEL = 4122;
		public const int ERR_ACCESS_DENIED_MODIFY_SECURITYLABEL = 4123;
		public const int ERR_ACCESS_DENIED_DELETE_COMMENT = 4124;
		public const int ERR_ACCESS_DENIED_MODIFY_COMMENT = 4125;
		public const int ERR_ACCESS_DENIED_DELETE_CONNECTOR = 4126;
		public const int ERR_ACCESS_DENIED_ADD_CONNECTOR = 4127;
		public const int ERR_ACCESS_DENIED_MODIFY_CONNECTOR = 4128;
		/// <summary>
		/// Viewing and deleting document versions are denied under distinct numbers, 4135 and 4129,
		/// so a caller that must cover both actions has to test each value.
		/// </summary>
		public const int ERR_ACCESS_DENIED_DELETE_DOC_VERSIONS = 4129;
		/// <summary>
		/// Releasing a hold and placing one (4130, 4131) have their own codes for documents. The
		/// data-item counterparts come much later, at 4247 and 4248, so hold-related denials do not
		/// form one contiguous range.
		/// </summary>
		public const int ERR_ACCESS_DENIED_RELEASE_HOLDON_DOCUMENT = 4130;
		public const int ERR_ACCESS_DENIED_HOLDON_DOCUMENT = 4131;
		public const int ERR_ACCESS_DENIED_DELETE_DOCTYPE_ENTITY = 4132;
		public const int ERR_ACCESS_DENIED_ADD_DOCTYPE_ENTITY = 4133;
		public const int ERR_ACCESS_DENIED_MODIFY_DOCTYPE_ENTITY = 4134;
		public const int ERR_ACCESS_DENIED_VIEW_DOC_VERSIONS = 4135;
		public const int ERR_ACCESS_DENIED_CHANGE_DBSETTINGS = 4136;
		public const int ERR_ACCESS_DENIED_VIEW_AUDIT_TRAIL = 4137;
		public const int ERR_ACCESS_DENIED_ADD_FOLDER = 4138;
		public const int ERR_ACCESS_DENIED_MODIFY_FOLDER = 4139;
		public const int ERR_ACCESS_DENIED_DELETE_FOLDER = 4140;
		public const int ERR_ACCESS_DENIED_SET_LABEL = 4141;
		public const int ERR_ACCESS_DENIED_ASSIGN = 4142;
		public const int ERR_ACCESS_DENIED_SHARE = 4143;
		public const int ERR_ACCESS_DENIED_RESTRICT = 4144;
		/// <summary>
		/// Documents have add, modify and delete denials here (4145 to 4147), and the same three
		/// actions on annotations follow at 4148 to 4150. Further document-specific annotation and
		/// comment denials sit at 4192 to 4197, so annotation denials appear in two separate spots.
		/// </summary>
		public const int ERR_ACCESS_DENIED_ADD_DOCUMENT = 4145;
		public const int ERR_ACCESS_DENIED_MODIFY_DOCUMENT = 4146;
		public const int ERR_ACCESS_DENIED_DELETE_DOCUEMNT = 4147;
		public const int ERR_ACCESS_DENIED_ADD_ANNOTATION = 4148;
		public const int ERR_ACCESS_DENIED_MODIFY_ANNOTATION = 4149;
		public const int ERR_ACCESS_DENIED_DELETE_ANNOTATION = 4150;
		public const int ERR_ACCESS_DENIED_DELETE_QUERY = 4151;
		public const int ERR_ACCESS_DENIED_ADD_QUERY = 4152;
		public const int ERR_ACCESS_DENIED_MODIFY_QUERY = 4153;
		public const int ERR_ACCESS_DENIED_DELETE_STAMP = 4154;
		public const int ERR_ACCESS_DENIED_ADD_STAMP = 4155;
		public const int ERR_ACCESS_DENIED_MODIFY_STAMP = 4156;
		public const int ERR_ACCESS_DENIED_MODIFY_DATALIST = 4157;
		public const int ERR_ACCESS_DENIED_DELETE_DATALIST = 4158;
		public const int ERR_ACCESS_DENIED_ADD_DATALIST = 4159;
		/// <summary>
		/// Editing metadata (4160) is kept apart from modifying the document (4146), so the two
		/// actions are distinguished by number even though both change the document.
		/// </summary>
		public const int ERR_ACCESS_DENIED_EDITMETADATA_DOCUMENT = 4160;
		public const int ERR_ACCESS_DENIED_SET_DOCUMENT_TYPE = 4161;
		public const int ERR_ACCESS_DENIED_DELETE_AUDIT_TRAIL = 4162;
		public const int ERR_ACCESS_DENIED_DISTRIBUTE_DOCUMENT = 4163;
		public const int ERR_ACCESS_DENIED_SETFOLDER_DOCUMENT = 4164;
		/// <summary>
		/// Linking (4165 to 4167) and unlinking (4205 to 4207) folders, documents and data items
		/// use the same entity order in both runs. This keeps a fixed distance of 40 between a link
		/// code and its unlink code: 4165 + 40 = 4205, 4166 + 40 = 4206, 4167 + 40 = 4207.
		/// </summary>
		public const int ERR_ACCESS_DENIED_LINK_FOLDER = 4165;
		public const int ERR_ACCESS_DENIED_LINK_DOCUMENT = 4166;
		public const int ERR_ACCESS_DENIED_LINK_DATAITEM = 4167;
		public const int ERR_ACCESS_DENIED_TAG_DOCUMENT = 4168;

		/// <summary>
		/// The PERMISSION_DENIED codes have numbers separate from the ACCESS_DENIED codes for the
		/// same action; modifying a folder is 4139 in one family and 4169 in the other. A test
		/// against one value never matches the other, so handling the action in full means checking
		/// both.
		/// </summary>
		public const int ERR_PERMISSION_DENIED_MODIFY_FOLDER = 4169;
		public const int ERR_PERMISSION_DENIED_DELETE_FOLDER = 4170;
		public const int ERR_PERMISSION_DENIED_DELETE_DOCUMENT = 4171;
		public const int ERR_PERMISSION_DENIED_MODIFY_DOCUMENT = 4172;
		public const int ERR_PERMISSION_DENIED_DELETE_ANNOTATION = 4173;
		public const int ERR_PERMISSION_DENIED_MODIFY_ANNOTATION = 4174;
		public const int ERR_PERMISSION_DENIED_DELETE_QUERY = 4175;
		public const int ERR_PERMISSION_DENIED_MODIFY_QUERY = 4176;
		public const int ERR_PERMISSION_DENIED_DELETE_STAMP = 4177;
		public const int ERR_PERMISSION_DENIED_MODIFY_STAMP = 4178;
		public const int ERR_PERMISSION_DENIED_DELETE_DATALIST = 4179;
		public const int ERR_PERMISSION_DENIED_MODIFY_DATALIST = 4180;
		public const int ERR_PERMISSION_DENIED_EDITMETADATA_DOCUMENT = 4181;
		public const int ERR_PERMISSION_DENIED_DOCUMENT_SETTYPE = 4182;
		public const int ERR_PERMISSION_DENIED_DOCUMENT_DISTRIBUTE = 4183;
		/// <summary>
		/// These four names each join a missing entity, or a missing ACE, with a denial under a
		/// single number. A receiver of any code from 4184 to 4187 cannot tell from the number
		/// alone which of the two conditions held.
		/// </summary>
		public const int ERR_ENTITY_DOES_NOT_EXIST_OR_PERMISSION_DENIED_SETLABEL = 4184;
		public const int ERR_ENTITY_DOES_NOT_EXIST_OR_ACCESS_DENIED_ASSIGN = 4185;
		public const int ERR_ACE_DOES_NOT_EXIST_OR_ACCESS_DENIED_DELETESHARE = 4186;
		public const int ERR_ACE_DOES_NOT_EXIST_OR_ACCESS_DENIED_DELETERESTRICTACE = 4187;
		/// <summary>
		/// Sharing and restricting a record (4188, 4189) have codes apart from the general share
		/// and restrict denials (4143, 4144), so the record case is reported under its own number.
		/// </summary>
		public const int ERR_ACCESS_DENIED_SHARE_RECORD = 4188;
		public const int ERR_ACCESS_DENIED_RESTRICT_RECORD = 4189;
		public const int ERR_ACCESS_DENIED_SELECTIVE_ENCRYPT = 4190;
		public const int ERR_PERMISSION_DENIED_VIEW_RESOURCE = 4191;
		/// <summary>
		/// These six codes for annotations and comments on a document run add, modify, delete for
		/// annotations (4192 to 4194) and then the same order for comments (4195 to 4197). Each
		/// comment code is exactly three above the matching annotation code.
		/// </summary>
		public const int ERR_ACCESS_DENIED_ADDANNOTATION_TO_A_DOCUMENT = 4192;
		public const int ERR_ACCESS_DENIED_MODIFYANNOTATION_TO_A_DOCUMENT = 4193;
		public const int ERR_ACCESS_DENIED_DELETEANNOTATION_TO_A_DOCUMENT = 4194;
		public const int ERR_ACCESS_DENIED_ADDCOMMENT_TO_A_DOCUMENT = 4195;
		public const int ERR_ACCESS_DENIED_MODIFYCOMMENT_TO_A_DOCUMENT = 4196;
		public const int ERR_ACCESS_DENIED_DELETECOMMENT_TO_A_DOCUMENT = 4197;
		public const int ERR_ACCESS_DENIED_UPGRADE_DB = 4198;
		public const int ERR_ACCESS_DENIED_DELETE_REPORT = 4199;
		public const int ERR_ACCESS_DENIED_ADD_REPORT = 4200;
		public const int ERR_ACCESS_DENIED_MODIFY_REPORT = 4201;
		/// <summary>
		/// Changing an audit event (4202) has its own number, apart from viewing (4137) and
		/// deleting (4162) the audit trail.
		/// </summary>
		public const int ERR_ACCESS_DENIED_MODIFY_AUDITEVENT = 4202;
		public const int ERR_PERMISSION_DENIED_MODIFY_REPORT = 4203;
		public const int ERR_PERMISSION_DENIED_DELETE_REPORT = 4204;
		public const int ERR_ACCESS_DENIED_UNLINK_FOLDER = 4205;
		public const int ERR_ACCESS_DENIED_UNLINK_DOCUMENT = 4206;
		public const int ERR_ACCESS_DENIED_UNLINK_DATAITEM = 4207;
		public const int ERR_ACCESS_DENIED_CHANGE_POLICY_SETTINGS = 4208;
		public const int ERR_ACCESS_DENIED_ADD_ENCRYPTION_SETTINGS = 4209;
		public const int ERR_ACCESS_DENIED_MODIFY_ENCRYPTION_SETTINGS = 4210;
		/// <summary>
		/// A generic denial with no action in its name, placed at 4211 in the middle of the block
		/// and not at the base. Comparing against it matches only 4211, never the other denials
		/// around it.
		/// </summary>
		public const int ERR_PERMISSION_DENIED = 4211;

		/// <summary>
		/// Routing a document, draft or data item is denied under 4212 to 4214. The
		/// permission-denied forms exist only for documents and data items, at 4215 and 4216; there
		/// is no draft counterpart.
		/// </summary>
		public const int ERR_ACCESS_DENIED_ROUTE_DOCUMENT = 4212;
		public const int ERR_ACCESS_DENIED_ROUTE_DRAFT = 4213;
		public const int ERR_ACCESS_DENIED_ROUTE_DATAITEM = 4214;
		public const int ERR_PERMISSION_DENIED_ROUTE_DOCUMENT = 4215;
		public const int ERR_PERMISSION_DENIED_ROUTE_DATAITEM = 4216;
		/// <summary>
		/// The stack-type triple (4217 to 4219) keeps the same delete, add, modify order as the
		/// doc-type triple at 4132 to 4134, so each stack-type code is 85 above its doc-type
		/// partner: 4132 + 85 = 4217.
		/// </summary>
		public const int ERR_ACCESS_DENIED_DELETE_STACKTYPE_ENTITY = 4217;
		public const int ERR_ACCESS_DENIED_ADD_STACKTYPE_ENTITY = 4218;
		public const int ERR_ACCESS_DENIED_MODIFY_STACKTYPE_ENTITY = 4219;
		/// <summary>
		/// The four outbound actions, export, fax, email and print, take 4220 to 4223. Their
		/// in-workflow forms appear later in the order print, fax, email, export (4286 to 4289), so
		/// the two runs cannot be matched by a fixed offset.
		/// </summary>
		public const int ERR_ACCESS_DENIED_EXPORT_DOCUMENT = 4220;
		public const int ERR_ACCESS_DENIED_FAX_DOCUMENT = 4221;
		public const int ERR_ACCESS_DENIED_EMAIL_DOCUMENT = 4222;
		public const int ERR_ACCESS_DENIED_PRINT_DOCUMENT = 4223;
		/// <summary>
		/// The retention label delete, add and modify denials (4224 to 4226) follow the same order
		/// as the stack-type triple. Publishing is at 4227, while unpublishing sits far off at
		/// 4258.
		/// </summary>
		public const int ERR_ACCESS_DENIED_DELETE_RETENTIONLABEL = 4224;
		public const int ERR_ACCESS_DENIED_ADD_RETENTIONLABEL = 4225;
		public const int ERR_ACCESS_DENIED_MODIFY_RETENTIONLABEL = 4226;
		public const int ERR_ACCESS_DENIED_PUBLISH_RETENTIONLABEL = 4227;
		public const int ERR_ACCESS_DENIED_ADD_JOB = 4228;
		public const int ERR_ACCESS_DENIED_MODIFY_JOB = 4229;
		public const int ERR_ACCESS_DENIED_DELETE_JOB = 4230;
		/// <summary>
		/// Record series denials open with the two permission forms (4231, 4232) and then a delete,
		/// add, modify triple (4233 to 4235). This again follows the delete-first order seen for
		/// roles and entity types.
		/// </summary>
		public const int ERR_PERMISSION_DENIED_MODIFY_RECORDSERIES = 4231;
		public const int ERR_PERMISSION_DENIED_DELETE_RECORDSERIES = 4232;
		public const int ERR_ACCESS_DENIED_DELETE_RECORDSERIES = 4233;
		public const int ERR_ACCESS_DENIED_ADD_RECORDSERIES = 4234;
		public const int ERR_ACCESS_DENIED_MODIFY_RECORDSERIES = 4235;
		public const int ERR_ACCESS_DENIED_DELETE_ARCHIVED_DOCUEMNT = 4236;
		public const int ERR_ACCESS_DENIED_ARCHIVE_DOCUMENT = 4237;
		public const int ERR_ACCESS_DENIED_MARKASVITAL_DOCUMENT = 4238;
		/// <summary>
		/// The hold and release codes for the database (4239, 4240) are separate from those for
		/// documents (4130, 4131) and data items (4247, 4248), so one number covers each target.
		/// </summary>
		public const int ERR_ACCESS_DENIED_ONHOLD_DB = 4239;
		public const int ERR_ACCESS_DENIED_RELEASEONHOLD_DB = 4240;
		public const int ERR_ACCESS_DENIED_DELETE_ARCHIVED_DATALIST = 4241;
		public const int ERR_PERMISSION_DENIED_DELETE_ARCHIVED_DATALIST = 4242;
		public const int ERR_ACCESS_DENIED_MANAGE_ARCHIVED_DOCUMENTS = 4243;
		public const int ERR_ACCESS_DENIED_MANAGE_ARCHIVED_DATALISTITEM = 4244;
		public const int ERR_ACCESS_DENIED_UNMARK_DOCUMENT_AS_RECORD = 4245;
		public const int ERR_ACCESS_DENIED_MARKASRECORD_DOCUMENT = 4246;
		/// <summary>
		/// Data items get their own hold, vital, record and archive denials (4247 to 4253).
		/// Document marking is scattered instead, at 4238, 4245, 4246 and 4254, so a per-entity
		/// lookup cannot assume matching offsets.
		/// </summary>
		public const int ERR_ACCESS_DENIED_HOLDON_DATAITEM = 4247;
		public const int ERR_ACCESS_DENIED_RELEASE_HOLDON_DATAITEM = 4248;
		public const int ERR_ACCESS_DENIED_MARKASVITAL_DATAITEM = 4249;
		public const int ERR_ACCESS_DENIED_UNMARKASVITAL_DATAITEM = 4250;
		public const int ERR_ACCESS_DENIED_MARKASRECORD_DATAITEM = 4251;
		public const int ERR_ACCESS_DENIED_UNMARKASRECORD_DATAITEM = 4252;
		public const int ERR_ACCESS_DENIED_ARCHIVE_DATAITEM = 4253;
		public const int ERR_ACCESS_DENIED_UNMARK_DOCUMENT_AS_VITAL = 4254;
		public const int ERR_ACCESS_DENIED_REPLACE_DOCUMENT = 4255;
		public const int ERR_ACCESS_DENIED_DELETE_RECORD_DOCUMENT = 4256;
		public const int ERR_ACCESS_DENIED_DELETE_RECORD_DATALISTITEM = 4257;
		public const int ERR_ACCESS_DENIED_UNPUBLISH_RETENTIONLABEL = 4258;
		public const int ERR_ACCESS_DENIED_ADD_SUB_FOLDER = 4259;
		/// <summary>
		/// The in-workflow run from 4260 to 4291 holds 4291 - 4260 + 1 = 32 contiguous codes, one
		/// per document action refused while the document is in workflow. It ends one below
		/// ERR_ACCESS_DENIED_MANAGE_EXPIRY_DATE, which is the last code of the 4096 block.
		/// </summary>
		public const int ERR_ACCESS_DENIED_CHECKIN_DOCUMENT_WHEN_IN_WORKFLOW = 4260;
		public const int ERR_ACCESS_DENIED_CHECKOUT_DOCUMENT_WHEN_IN_WORKFLOW = 4261;
		public const int ERR_ACCESS_DENIED_CANCEL_CHECKOUT_DOCUMENT_WHEN_IN_WORKFLOW = 4262;
		public const int ERR_ACCESS_DENIED_PROMOTE_VERSION_WHEN_IN_WORKFLOW = 4263;
		public const int ERR_ACCESS_DENIED_DELETE_DOCUMENT_WHEN_IN_WORKFLOW = 4264;
		public const int ERR_ACCESS_DENIED_MODIFY_DOCUMENT_WHEN_IN_WORKFLOW = 4265;
		public const int ERR_ACCESS_DENIED_REPLACE_DOCUMENT_VERSION_WHEN_IN_WORKFLOW = 4266;
		public const int ERR_ACCESS_DENIED_DECRYPT_DOCUMENT_WHEN_IN_WORKFLOW = 4267;
		public const int ERR_ACCESS_DENIED_ENCRYPT_DOCUMENT_WHEN_IN_WORKFLOW = 4268;
		public const int ERR_ACCESS_DENIED_SET_SECURITY_LABEL_DOCUMENT_WHEN_IN_WORKFLOW = 4269;
		public const int ERR_ACCESS_DENIED_REMOVE_SECURITY_LABEL_DOCUMENT_WHEN_IN_WORKFLOW = 4270;
		public const int ERR_ACCESS_DENIED_SHARE_DOCUMENT_WHEN_IN_WORKFLOW = 4271;
		public const int ERR_ACCESS_DENIED_REMOVE_SHARE_DOCUMENT_WHEN_IN_WORKFLOW = 4272;
		public const int ERR_ACCESS_DENIED_RESTRICT_DOCUMENT_WHEN_IN_WORKFLOW = 4273;
		public const int ERR_ACCESS_DENIED_REMOVE_RESTRICT_DOCUMENT_WHEN_IN_WORKFLOW = 4274;
		public const int ERR_ACCESS_DENIED_ASSIGN_DOCUMENT_WHEN_IN_WORKFLOW = 4275;
		public const int ERR_ACCESS_DENIED_LINK_DOCUMENT_WHEN_IN_WORKFLOW = 4276;
		public const int ERR_ACCESS_DENIED_UNLINK_DOCUMENT_WHEN_IN_WORKFLOW = 4277;
		public const int ERR_ACCESS_DENIED_ADD_ANNOTATION_DOCUMENT_WHEN_IN_WORKFLOW = 4278;
		public const int ERR_ACCESS_DENIED_MODIFY_ANNOTATION_DOCUMENT_WHEN_IN_WORKFLOW = 4279;
		public const int ERR_ACCESS_DENIED_DELETE_ANNOTATION_DOCUMENT_WHEN_IN_WORKFLOW = 4280;
		public const int ERR_ACCESS_DENIED_DELETE_VERSION_DOCUMENT_WHEN_IN_WORKFLOW = 4281;
		public const int ERR_ACCESS_DENIED_REMOVE_DOCUMENT_FROM_FOLDER_WHEN_IN_WORKFLOW = 4282;
		public const int ERR_ACCESS_DENIED_ADD_DOCUMENT_TO_FOLDER_WHEN_IN_WORKFLOW = 4283;
		public const int ERR_ACCESS_DENIED_APPLY_TAGS_ON_DOCUMENT_WHEN_IN_WORKFLOW = 4284;
		public const int ERR_ACCESS_DENIED_REMOVE_TAGS_FROM_DOCUMENT_WHEN_IN_WORKFLOW = 4285;
		public const int ERR_ACCESS_DENIED_PRINT_DOCUMENT_WHEN_IN_WORKFLOW = 4286;
		public const int ERR_ACCESS_DENIED_FAX_DOCUMENT_WHEN_IN_WORKFLOW = 4287;
		public const int ERR_ACCESS_DENIED_EMAIL_DOCUMENT_WHEN_IN_WORKFLOW = 4288;
		public const int ERR_ACCESS_DENIED_EXPORT_DOCUMENT_WHEN_IN_WORKFLOW = 4289;
		public const int ERR_ACCESS_DENIED_PUBLISH_DOCUMENT_WHEN_IN_WORKFLOW = 4290;
		public const int ERR_ACCESS_DENIED_SETEXPIRYDATE_DOCUMENT_WHEN_IN_WORKFLOW = 4291;
		/// <summary>
		/// This is the highest value in the 4096 block. The validation block begins at 8192, 4096
		/// further on, which leaves 4293 to 8191 free for more denials.
		/// </summary>
		public const int ERR_ACCESS_DENIED_MANAGE_EXPIRY_DATE = 4292;

		//Validation errors
		public const int VALIDATION_ERROR = 8192;

		/// <summary>
		/// The validation block's base code, VALIDATION_ERROR at 8192, is twice the denial base.
		/// Numbers from there rise through 8666, with a few unused values between, and every code
		/// until the session block at 12288 belongs here.
		/// </summary>
		public const int PARSE_NUMBER_ERROR = 8193;

		/// <summary>
		/// Login input problems come in this order: a missing user name (8194), a failed name and
		/// password check (8195), and the minimum-length policy (8196). Other password policy codes
		/// sit much later, at 8601 to 8603 and 8665 to 8666.
		/// </summary>
		public const int SYS_USERNAME_NOT_PROVIDED = 8194;
		public const int SYS_ERR_INVALID_USERNAME_OR_PASSWORD = 8195;
		public const int DMS_MIN_PASSWORD_LENGTH_POLICY_ERR = 8196;

		// errors while assigning values to specified instance fields
		public const int DMS_VALUE_ABOVE_MAX_ALLOWED_RANGE = 8197;
		/// <summary>
		/// Together with the above-maximum code, these three cover a value assigned to an instance
		/// field that is too large, too small or null. They take the contiguous numbers 8197 to
		/// 8199.
		/// </summary>
		public const int DMS_VALUE_BELOW_MIN_ALLOWED_RANGE = 8198;
		public const int DMS_VALUE_CANNOT_BE_NULL = 8199;

		// errors thrown while performing some operation on a specified entity
		public const int ERR_FILE_DOES_NOT_EXIST = 8200;
		/// <summary>
		/// A missing file, a missing source folder and a missing entity of any kind are told apart
		/// as 8200, 8201 and 8202. More specific not-found codes, such as users (8330), folders
		/// (8365) and documents (8366), are separate numbers that do not match 8202.
		/// </summary>
		public const int ERR_SRC_FOLDER_DOES_NOT_EXIST = 8201;
		public const int ERR_ENTITY_DOES_NOT_EXIST = 8202;

		// errors raised while validating field entity instance properties
		public const int CFIELD_FIELD_COULD_NOT_BE_DELETE = 8203;
		/// <summary>
		/// Field definition checks run from 8203 to 8221 and cover name length, a missing name,
		/// characters and duplicates, then autogenerate masks, small-text limits, defaults and
		/// bitmask options.
		/// </summary>
		public const int ERR_FIELDNAME_MAX_CHAR_LIMIT = 8204;
		public const int FIELD_NAME_NOT_SET_ERR = 8205;
		public const int FIELD_NAME_INVALID_CHARACTERS_ERR = 8206;
		public const int FIELD_NAME_DUPLICATE_ERR = 8207;
		public const int FIELD_AUTOGENERATE_EDIT_MASK_NOT_SET_ERR = 8208;
		public const int FIELD_MAX_COUNT_EXCEEDED_ERR = 8209;
		public const int CVALUEGEN_FORMATSTR_VALUESTR_LENGTH_MISMATCH_ERR = 8210;
		public const int CVALUEGEN_VALUESTR_INVALID_NUMERIC_CHAR_ERR = 8211;
		public const int CVALUEGEN_VALUESTR_INVALID_CHAR_ERR = 8212;
		public const int FIELD_AUTOGEN_STARTVALUE_MISMATCH_ERR = 8213;
		public const int FIELD_SMALLTEXT_MINMAXVALUE_ERR = 8214;
		public const int FIELDSMALLTEXT_DEFAULTVALUE_MAXLENGTH_ERR = 8215;
		public const int FIELDSMALLTEXT_DEFAULTVALUE_MINLENGTH_ERR = 8216;
		public const int FIELDSMALLTEXT_AUTOGEN_FORMATMASK_ERR = 8217;
		public const int ERR_DEFAULTVALUE_EXCEED_MAX_VALUE = 8218;
		public const int ERR_DEFAULTVALUE_EXCEED_MIN_VALUE = 8219;
		public const int ERR_INVALID_BITMASK_OPTION_VALUE = 8220;
		public const int DATALISTITEM_DUPLICATE_FIELD_VALUE_PROVIDED = 8221;

		/// <summary>
		/// A parent that a child entity still references, and a document-to-entity relation that is
		/// not defined, share no number with the field checks before them, although they follow
		/// directly at 8222 and 8223.
		/// </summary>
		public const int ERR_ENTITY_REFERENCED_IN_A_CHILD_ENTITY = 8222;
		public const int ERR_DOC_ENTITY_RELATION_NOT_DEFINED = 8223;

		// errors raised while validating storage directory entity instance properties
		public const int DIRECTORY_NAME_NOTSET = 8224;
		/// <summary>
		/// Storage directory checks occupy 8224 to 8231. A missing name (8224) and invalid
		/// characters (8231) are at opposite ends, with the deletion refusals for documents, system
		/// folders, subfolders and the root between them.
		/// </summary>
		public const int DIRECTORY_ERR_DUPLICATE_NAME = 8225;
		public const int DIRECTORY_ERR_DELETING_DIRECTORY_CONTAINING_DOCUMENTS = 8226;
		public const int CANNOT_DELETE_SYSTEMFOLDER = 8227;
		public const int STORAGE_DELETE_ERR_CONTAINS_SUBFOLDERS = 8228;
		public const int STORAGE_DELETE_ERR_ROOT_FOLDER_CANNOT_BE_DELETED = 8229;
		public const int STORAGE_FOLDER_READONLY_ERR = 8230;
		public const int DIRECTORY_ERR_INVALID_CHARACTER_IN_NAME = 8231;

		// errors raised while validating file store entity instance properties
		public const int FILESTORE_ERR_LIMIT_EXCEEDS_EXPECTED_RANGE = 8232;
		/// <summary>
		/// File store checks continue directly after the directory codes, from 8232 to 8241. The
		/// path-not-set code is named DIRECTORY_ yet belongs to this run, between the limit check
		/// (8232) and the default file store check (8234).
		/// </summary>
		public const int DIRECTORY_ERR_PATH_NOTSET = 8233;
		public const int ERR_DEFAULT_FILESTORE_NOTSET = 8234;
		public const int FILESTORE_ERR_NOT_MOUNTED = 8235;
		public const int FILESTORE_STORAGELOCATION_NOTSET = 8236;
		public const int FILESTORE_NAME_NOT_SET = 8237;
		public const int FILESTORE_PATH_NOT_SET = 8238;
		public const int FILESTORE_NOT_EMPTY = 8239;
		public const int ERR_FILESTORE_ID_FOLDER_DOES_NOT_EXIST = 8240;
		public const int ERR_FILESTORE_LINKED_TO_A_FILE = 8241;

		// errors raised while validating the document entity instance properties
		public const int ERR_DOCUMENT_NAME_NOTSET = 8242;
		/// <summary>
		/// Document state codes run contiguously from 8242 to 8295, which is 54 values. Most name
		/// one operation blocked by one state, such as checked out, locked, archived or on hold.
		/// </summary>
		public const int ERR_VERSION_FILE_NOTSET = 8243;
		public const int ERR_CANNOT_CHECKIN_ALREADY_CHECKIN_DOCUMENT = 8244;
		public const int ERR_CANNOT_CHECKIN_DOCUMENT_CHECKOUT_BY_ANOTHER_USER_ERR = 8245;
		public const int DOCUMENT_ALREADY_ENCRYPTED_ERR = 8246;
		public const int ERR_CHECKEDOUT_DOCUMENT_CANNOT_BE_ENCRYPTED = 8247;
		public const int ERR_CHECKEDOUT_DOCUMENT_CANNOT_BE_DECRYPT = 8248;
		public const int ERR_CANNOT_CANCEL_CHECKOUT_FOR_DOCUMENT = 8249;
		public const int ERR_DOCUMENT_ALREADY_CHECKEDOUT = 8250;
		public const int ERR_INVALID_CHARACTER_IN_DOCUMENT_NAME = 8251;
		public const int ERR_DUPLICATE_FIELD_VALUE_PROVIDED = 8252;
		public const int ERR_CANNOT_ANNOTATE_UNREGISTERED_VERSION_FILE = 8253;
		/// <summary>
		/// Locking and checking out refuse each other both ways: 8254 refuses to lock a checked-out
		/// document, and 8255 refuses to check out a locked one. The state that blocks and the
		/// operation attempted are both part of the name, so the two codes are not interchangeable.
		/// </summary>
		public const int ERR_CANNOT_LOCK_CHECKOUT_DOCUMENT = 8254;
		public const int ERR_CANNOT_CHECKOUT_LOCKED_DOCUMENT = 8255;
		public const int ERR_CANNOT_LOCK_ARCHIVED_DOCUMENT = 8256;
		public const int ERR_CANNOT_LOCK_DOCUMENT_ONHOLD = 8257;
		public const int ERR_CANNOT_ARCHIVE_CHECKOUT_DOCUMENT = 8258;
		public const int ERR_CANNOT_ARCHIVE_DOCUMENT_ONHOLD = 8259;
		public const int ERR_CANNOT_CANCEL_CHECKOUT_DOCUMENT_ONHOLD = 8260;
		public const int ERR_CANNOT_UNMARKASRECORD_DOCUMENT_ONHOLD = 8261;
		public const int ERR_CANNOT_CHECKIN_DOCUMENT_ONHOLD = 8262;
		public const int ERR_CANNOT_CHECKOUT_DOCUMENT_ONHOLD = 8263;
		public const int DOCUMENT_CANNOT_UNLOCK_LOCKED_DOC_ERR = 8264;
		public const int ERR_CANNOT_DELETE_DOCUMENT_ONHOLD = 8265;
		public const int ERR_CANNOT_MODIFY_ARCHIVE_DOCUMENT = 8266;
		public const int ERR_CANNOT_MODIFY_LOCKED_DOCUMENT = 8267;
		public const int ERR_CANNOT_MODIFY_DOCUMENT_ONHOLD = 8268;
		public const int ERR_CANNOT_CANCEL_CHECKOUT_ON_A_LOCKED_DOCUMENT = 8269;
		public const int ERR_CANNOT_ARCHIVE_ON_A_LOCKED_DOCUMENT = 8270;
		public const int ERR_CANNOT_UNMARKASRECORD_CHECKEDOUT_DOCUMENT = 8271;
		public const int ERR_CANNOT_UNMARKASRECORD_LOCKED_DOCUMENT = 8272;
		public const int ERR_DOCUMENT_LOCKED_BY_OTHER_USER = 8273;
		public const int ERR_CANNOT_UNLOCK_DOCUMENT_ONHOLD = 8274;
		public const int ERR_CANNOT_CHECKOUT_ARCHIVE_DOCUMENT = 8275;
		public const int ERR_CANNOT_CHANGETYPE_DOCUMENT_ONHOLD = 8276;
		public const int ERR_CANNOT_CHANGETYPE_ARCHIVE_DOCUMENT = 8277;
		public const int ERR_CANNOT_CHANGETYPE_ON_A_LOCKED_DOCUMENT = 8278;
		public const int ERR_VERSION_DOCUMENT_NOTSET = 8279;
		public const int ERR_DOCUMENT_NOT_ATTACTED_TO_A_DOCIAMGE = 8280;
		/// <summary>
		/// Adding and replacing versions each have four codes in the same state order: checked out,
		/// on hold, archived, locked. Each replace code is exactly four above its add partner; for
		/// an archived document, adding is 8283 and replacing is 8283 + 4 = 8287.
		/// </summary>
		public const int ERR_CANNOT_ADDVERSION_TO_A_CHECKEDOUT_DOCUMENT = 8281;
		public const int ERR_CANNOT_ADDVERSION_TO_A_DOCUMENT_ONHOLD = 8282;
		public const int ERR_CANNOT_ADDVERSION_TO_A_ARCHIVE_DOCUMENT = 8283;
		public const int ERR_CANNOT_ADDVERSION_TO_A_LOCKED_DOCUMENT = 8284;
		public const int ERR_CANNOT_REPLACEVERSION_TO_A_CHECKEDOUT_DOCUMENT = 8285;
		public const int ERR_CANNOT_REPLACEVERSION_TO_A_DOCUMENT_ONHOLD = 8286;
		public const int ERR_CANNOT_REPLACEVERSION_TO_A_ARCHIVE_DOCUMENT = 8287;
		public const int ERR_CANNOT_REPLACEVERSION_TO_A_LOCKED_DOCUMENT = 8288;
		/// <summary>
		/// Encrypting and decrypting each have three codes in the order on hold, archived, locked,
		/// so each decrypt code is three above its encrypt partner: 8289 + 3 = 8292. The
		/// checked-out case for these operations is coded earlier, at 8247 and 8248.
		/// </summary>
		public const int ERR_CANNOT_ENCRYPT_DOCUMENT_ONHOLD = 8289;
		public const int ERR_CANNOT_ENCRYPT_ARCHIVE_DOCUMENT = 8290;
		public const int ERR_CANNOT_ENCRYPT_A_LOCKED_DOCUMENT = 8291;
		public const int ERR_CANNOT_DECRYPT_DOCUMENT_ONHOLD = 8292;
		public const int ERR_CANNOT_DECRYPT_ARCHIVE_DOCUMENT = 8293;
		public const int ERR_CANNOT_DECRYPT_A_LOCKED_DOCUMENT = 8294;
		public const int ERR_CANNOT_REPLACE_DOCVERSION_WITH_A_REGISTERED_VERSION = 8295;

		// validation error codes for mastedb calss connectinfo properties..
		public const int ERR_SYS_USERNAME_NOT_PROVIDED_ERR = 8296;
		/// <summary>
		/// Connection settings are checked field by field as system password, database name,
		/// location and type (8297 to 8300). These are followed by the case of a database already
		/// registered with another master database (8301).
		/// </summary>
		public const int ERR_SYS_PASSWORD_NOT_PROVIDED_ERR = 8297;
		public const int ERR_DBNAME_NOT_SET = 8298;
		public const int ERR_DBLOCATION_NOT_SET = 8299;
		public const int ERR_DBTYPE_NOT_SET = 8300;
		public const int ERR_DBREGISTERED_WITH_ANOTHER_MASTERDB = 8301;

		//Search Service
		public const int ERR_UNREGISTERED_ATTRIBUTE = 8302;
		/// <summary>
		/// Query and search failures take 8302 to 8307: an unknown attribute, a bad comparison
		/// operator, a missing parameter value, a protected system query, and a missing query or
		/// query name.
		/// </summary>
		public const int ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID = 8303;
		public const int ERR_NO_VALUE_PROVIDED_FOR_PARAMETERIZED_FIELD = 8304;
		public const int ERR_CANNOT_DELETE_SYSTEM_SAVED_QUERIES = 8305;
		public const int ERR_QUERY_NOTSET = 8306;
		public const int ERR_QUERYNAME_NOTSET = 8307;

		// validation errors..
		public const int OLD_PASSWORD_INNCORRECT_ERR = 8308;
		/// <summary>
		/// A failed login (8309) is separate from an invalid user name or password (8195), so tests
		/// for login failure must name the exact one raised.
		/// </summary>
		public const int ERR_LOGIN_FAILED = 8309;

		// errors raised while validating user entity instance properties
		public const int LOGIN_USER_COUNT_EXCEEDS_NUMBER_OF_LIC_USERS = 8310;
		/// <summary>
		/// Licence seat checks separate the total seat count (8310), full-access seats (8311) and
		/// view-only seats (8312), along with the refusal to grant full access to a view-only user
		/// (8313).
		/// </summary>
		public const int LOGIN_USER_COUNT_EXCEEDS_NUMBER_OF_FULL_ACCESS_LIC_USERS = 8311;
		public const int LOGIN_USER_COUNT_EXCEEDS_NUMBER_OF_VIEW_ONLY_LIC_USERS = 8312;
		public const int LOGIN_CANNOT_GRANT_FULLACCESS_TO_VIEWONLY_USER = 8313;

		public const int TEMPLATE_DOES_NOT_EXIST = 8314;

		public const int ERR_DUPLICATE_GROUPNAME = 8315;
		/// <summary>
		/// Group name checks here (8315, 8316) are separate numbers from the group name codes at
		/// 8347 and 8348, so a test against one pair does not match the other.
		/// </summary>
		public const int ERR_GROUPNAME_NOT_SET = 8316;

		public const int ERR_CANNOT_GROUP_FIELD_FROM_ANOTHER_ENTITY = 8317;
		public const int ERR_FIELDGROUP_NOT_BOUND_TO_ENTITY = 8318;

		public const int ERR_ENCRYPTION_KEY_PHASE_CANNOT_BE_CHANGED = 8319;
		/// <summary>
		/// Encryption settings cover refused changes (8319, 8320), an invalid type (8321), name
		/// problems (8322 to 8324) and system-defined deletion (8325). The in-use and
		/// marked-default deletion cases sit at 8599 and 8600.
		/// </summary>
		public const int ERR_ENCRYPTION_TYPE_CANNOT_BE_CHANGED = 8320;

		public const int ERR_ENCRYPTION_TYPE_IS_INVALID = 8321;
		public const int ERR_ENCRYPTION_NAME_CONTAINS_INVALID_CHARACTERS = 8322;

		public const int ERR_ENCRYPTION_NAME_NOTSET = 8323;
		public const int ERR_DUPLICATE_ENCRYPTION_NAME = 8324;
		public const int ERR_SYSTEM_DEFINED_ENCRYPTION_CANNOT_BE_DELETED = 8325;

		//User/Group/Role/UserGroup/UserRole
		public const int ERR_CANNOT_DELETE_SYS_USER = 8326;
		/// <summary>
		/// Membership and identity codes for users, groups and roles run from 8326 to 8336. These
		/// include protected system accounts, missing principals and duplicate links.
		/// </summary>
		public const int ERR_CANNOT_DELETE_SYS_GROUP = 8327;
		public const int ERR_PRIMARY_GROUP_CANNOT_BE_DELETED = 8328;
		public const int ERR_CANNOT_DELETE_SYS_ROLE = 8329;
		public const int ERR_USER_DOES_NOT_EXIST = 8330;
		public const int ERR_GROUP_DOES_NOT_EXIST = 8331;
		public const int ERR_USER_ALREADY_MEMBER_OF_THE_GROUP = 8332;
		public const int ERR_ROLE_DOES_NOT_EXIST = 8333;
		public const int ERR_USER_ALREADY_PERFORMS_THE_ROLE = 8334;
		public const int ERR_CANNOT_REMOVE_A_PRIMARY_GROUP_LINK = 8335;
		public const int ERR_USER_ACCOUNT_DOES_NOT_EXIST = 8336;

		public const int ERR_DELETE_SPECIALGROUP = 8337;
		/// <summary>
		/// Special groups have their own delete, insert, missing-name and duplicate codes (8337 to
		/// 8340), apart from those for ordinary groups.
		/// </summary>
		public const int ERR_INSERT_SPECIALGROUP = 8338;
		public const int ERR_SPECIALGROUP_NAME_NOT_PROVIDED = 8339;
		public const int ERR_DUPLICATE_SPECIALGROUP = 8340;
		public const int ERR_DUPLICATE_USER_NAME = 8341;

		public const int ERR_GROUP_DELETED = 8342;
		/// <summary>
		/// User entity checks include a deleted group (8342) and missing fields, namely name, email
		/// address, access type and primary group (8343 to 8346). These are followed by another
		/// pair of group name codes.
		/// </summary>
		public const int ERR_USERNAME_NOTSET = 8343;
		public const int ERR_USER_EMAILADDR_NOTSET = 8344;
		public const int ERR_USER_ACCESSTYPE_NOTSET = 8345;
		public const int ERR_PRIMARYGROUP_NOTSET = 8346;
		public const int ERR_GROUPNAME_NOTSET = 8347;
		public const int ERR_DUPLICATE_GROUP_NAME = 8348;

		// validation errors raised while validating dms objects..
		public const int ERR_TEMPLATE_NAME_NOTSET = 8349;
		/// <summary>
		/// Template checks include missing names, duplicates and deletion (8349 to 8354). The
		/// missing file type (8448) and template existence (8314) are coded elsewhere.
		/// </summary>
		public const int ERR_DUPLICATE_TEMPLATE_NAME = 8350;
		public const int ERR_TEMPLATE_ALREADY_DELETED = 8351;
		public const int ERR_TEMPLATE_DOCUMENT_NAME_NOTSET = 8352;
		public const int ERR_TEMPLATE_FILENAME_NOTSET = 8353;
		public const int ERR_TEMPLATE_DUPLICATE_DOCUMENT_NAME = 8354;

		// validation errors raised while validating calculated fields
		public const int ERR_INVALID_ENTITYNAME_1 = 8355;
		/// <summary>
		/// Calculated field checks report a bad entity name, attribute name, date format or syntax
		/// as 8355 to 8358.
		/// </summary>
		public const int ERR_INVALID_ATTRIBUTENAME_1 = 8356;
		public const int ERR_INVALID_DATEFORMAT_1 = 8357;
		public const int ERR_SYNTAX_ERROR_1 = 8358;

		public const int UNIQUE_VALUE_CONSTRAINT_VIOLATION = 8359;
		/// <summary>
		/// Folder checks run from 8359 to 8368 and end with a comment bound to no entity. The next
		/// named code is 8372, so 8369 to 8371 carry no constant here.
		/// </summary>
		public const int ERR_FOLDERNAME_NOTSET = 8360;
		public const int ERR_INVALID_CHAR_IN_FOLDERNAME = 8361;
		public const int ERR_DUPLICATE_CHILD_FOLDERNAME = 8362;
		public const int ERR_DUPLICATE_ROOT_FOLDERNAME = 8363;
		public const int ERR_INVALID_FOLDER_REPARINTING = 8364;
		public const int ERR_FOLDER_DOES_NOT_EXIST = 8365;
		public const int ERR_DOCUMENT_DOES_NOT_EXIST = 8366;
		public const int ERR_FOLDER_ALREADY_LINKED_TO_THE_DOCUMENT = 8367;
		public const int COMMENT_NOT_BOUND_TO_ANY_ENTITY = 8368;

		// Entity 
		public const int ERR_ENTITYNAME_NOT_SET = 8372;
		/// <summary>
		/// Entity definition checks from 8372 to 8380 protect system-defined entities and inherited
		/// or system attributes from deletion and modification, alongside name limits and character
		/// rules.
		/// </summary>
		public const int ERR_ENTITYNAME_ALREADY_EXIST = 8373;
		public const int ERR_SYSTEM_DEFINED_ENTITIES_CANNOT_BE_DELETED = 8374;
		public const int ERR_INHERITED_ATTRIBUTE_CANNOT_BE_DELETED = 8375;
		public const int ERR_SYSTEM_ATTRIBUTE_CANNOT_BE_DELETED = 8376;
		public const int ERR_INHERITED_ATTRIBUTE_CANNOT_BE_MODIFIED = 8377;
		public const int ERR_SYSTEM_ATTRIBUTE_CANNOT_BE_MODIFIED = 8378;
		public const int ERR_ENTITYNAME_MAX_CHAR_LIMIT = 8379;
		public const int ERR_ENTITY_NAME_INVALID_CHARACTERS = 8380;


		// Annotation
		public const int ERR_ANNOTATION_TYPE_NOTSET = 8381;
		/// <summary>
		/// The annotation checks end at 8384, and the stamp label duplicate is at 8388. No constant
		/// here uses 8385 to 8387.
		/// </summary>
		public const int ERR_LABEL_NOTSET = 8382;
		public const int ERR_IMAGE_NOTSET = 8383;
		public const int ERR_STAMP_NOTSET = 8384;
		// Stamp
		public const int ERR_DUPLICATE_STAMP_LABEL = 8388;

		//stack option
		public const int ERR_OPTION_NOT_BOUND = 8389;
		/// <summary>
		/// Stack option checks take 8389 to 8393. The duplicate value (8391) and duplicate label
		/// (8392) are separate, so each uniqueness rule reports its own number.
		/// </summary>
		public const int ERR_OPTION_LABEL_NOTSET = 8390;
		public const int ERR_DUPLICATE_LIST_VALUE = 8391;
		public const int ERR_DUPLICATE_LIST_LABEL = 8392;
		public const int ERR_OPTION_LABEL_CONTAINS_INVALID_CHARACTERS = 8393;

		public const int ERR_POLICY_LABEL_NOT_SET = 8394;

		// Common
		public const int ERR_WHILE_GENERATING_PRIMARY_KEY = 8395;
		/// <summary>
		/// Common failures cover primary key generation (8395) and tag names (8396, 8397).
		/// </summary>
		public const int ERR_TAGNAME_NOT_SET = 8396;
		public const int ERR_DUPLICATE_TAGNAME = 8397;

		// Role Error codes..
		public const int CROLE_ERR_ROLENAME_NOT_PROVIDED = 8398;
		public const int CROLE_ERR_DUPLICATE_ROLE = 8399;

		//SecureEntity
		public const int ERR_CANNOT_UPDATE_SYSTEMDEFINED_SECUREENTITY = 8400;
		/// <summary>
		/// System-defined secure entities refuse update (8400) and delete (8401), and missing
		/// identity fields follow at 8402 to 8404.
		/// </summary>
		public const int ERR_CANNOT_DELETE_SYSTEMDEFINED_SECUREENTITY = 8401;
		public const int ERR_DATABASE_GUID_NOTSET = 8402;
		public const int ERR_ENTITYTYPECODENAME_NOTSET = 8403;
		public const int ERR_ENTITYTYPECODE_NOTSET = 8404;

		//Security Laels
		public const int ERR_SL_NAME_NOTSET = 8405;
		/// <summary>
		/// Security label and ACE checks run contiguously from 8405 to 8424, which is 20 values.
		/// They cover names, principals, privileges, roles and duplicate share or restrict entries.
		/// </summary>
		public const int ERR_DUPLICATE_SL = 8406;
		public const int ERR_PRINCIPAL_NOT_REGISTERED = 8407;
		public const int ERR_SECURITYLABEL_DOES_NOT_EXIST = 8408;
		public const int ERR_PRINCIPAL_NOTSET = 8409;
		public const int ERR_PRINCIPAL_DOESNOT_EXIST = 8410;
		public const int ERR_DUPLICATE_ACE = 8411;
		public const int ERR_DUPLICATE_SHARE_ACE = 8412;
		public const int ERR_DUPLICATE_RESTRICT_ACE = 8413;
		public const int ERR_SECURITYLABEL_NOTSET = 8414;
		public const int ERR_NO_PERMISSION_SET = 8415;
		public const int ERR_PRIVILEGE_NOTSET = 8416;
		public const int ERR_ROLE_NOTSET = 8417;
		public const int ERR_DUPLICATE_ROLEPRIVILEGE = 8418;
		public const int ERR_PRIVILEGE_DOESNOT_EXIST = 8419;
		public const int ERR_INVALID_PRIVILEGE_LEVEL = 8420;
		public const int ERR_CANNOT_APPLY_SECURITYLABEL_ENTITY_UNSECURE = 8421;
		public const int ERR_PRINCIPAL_SHARE_ENTITY = 8422;
		public const int ERR_PRINCIPAL_RESTRICT_ENTITY = 8423;
		public const int ERR_ACETYPE_NOTSET = 8424;

		//Link
		public const int ERR_TARGET_ENTITY_NOTSET = 8425;
		/// <summary>
		/// Link checks name both ends of the link: missing or absent link-to (8426, 8427), missing
		/// or absent link-from (8428, 8429), and an existing link (8430).
		/// </summary>
		public const int ERR_LINKTO_ENTITY_NOTSET = 8426;
		public const int ERR_LINKTO_ENTITY_DOES_NOT_EXIST = 8427;
		public const int ERR_LINKFROM_ENTITY_NOTSET = 8428;
		public const int ERR_LINKFROM_ENTITY_DOES_NOT_EXIST = 8429;
		public const int ERR_LINK_BETWEEN_THE_ENTITIES_ALREADY_EXIST = 8430;

		//Enumeration list
		public const int ERR_ENUMTYPENAME_NOT_SET = 8431;
		/// <summary>
		/// Enumeration lists separate a duplicate data value (8432) from a duplicate label (8433),
		/// as stack options do.
		/// </summary>
		public const int ERR_DATAVALUE_ALREADY_EXIST = 8432;
		public const int ERR_DATALABEL_ALREADY_EXIST = 8433;

		//Event Trigger
		public const int ERR_SYSTEM_DEFINED_EVENTS_CANNOT_BE_DELETE = 8434;

		//Database Schema
		public const int ERR_SCHEMA_NAME_NOTSET = 8435;
		/// <summary>
		/// Schema name checks take 8435 and 8436, and the calendar reminder checks follow at 8437
		/// to 8441.
		/// </summary>
		public const int ERR_SCHEMA_NAME_CONTAINS_INVALID_CHARACTERS = 8436;

		// Calendar reminder set error code
		public const int ERR_USER_NOTSET = 8437;
		/// <summary>
		/// These reminder settings cover the user, reminder, entity, referenced database and an
		/// already registered database (8437 to 8441).
		/// </summary>
		public const int ERR_REMINDER_NOTSET = 8438;
		public const int ERR_ENTITY_NOTSET = 8439;
		public const int ERR_REFERENCED_DB_NOTSET = 8440;
		public const int ERR_DBALREADY_REGISTERED = 8441;

		// Common entity alias validation errors
		public const int ERR_ENTITY_ALIAS_NOT_SET = 8442;
		/// <summary>
		/// Entity alias checks (8442, 8443) are followed by a deactivated security label (8444) and
		/// two small-text and autogenerate limits (8445, 8446).
		/// </summary>
		public const int ERR_ENTITY_ALIAS_INVALID_CHARACTERS_OR_SPACE = 8443;

		public const int ERR_SECURITYLABEL_DEACTIVATED = 8444;

		public const int FIELD_SMALLTEXT_MAXVALUE_LIMIT_ERR = 8445;
		public const int ERR_INVALID_AUTOGENERATE_INCREMENT_VALUE = 8446;

		public const int ERR_ENCRYPTION_TYPE_NOTSET = 8447;

		public const int ERR_TEMPLATE_FILETYPE_NOTSET = 8448;

		/// <summary>
		/// Connector and file store association failures take 8449 to 8451. Data and main database
		/// connectors have separate numbers.
		/// </summary>
		public const int ERR_DATADB_CONNECTOR_ASSOCIATION_ERROR = 8449;
		public const int ERR_MAINDB_CONNECTOR_ASSOCIATION_ERROR = 8450;
		public const int ERR_ASSOCIATED_FILESTORE_ERROR = 8451;

		public const int ERR_RELATED_DOCUMENT_NOTSET = 8452;
		/// <summary>
		/// Related-document checks run 8452 to 8458, including refusal to relate to a document on
		/// hold (8457). The marked-for-deletion form of that refusal is at 8628.
		/// </summary>
		public const int ERR_REALTED_DOCUMENT_DOES_NOT_EXIST = 8453;
		public const int ERR_DATAENTITY_ENTITY_NOTSET = 8454;
		public const int ERR_DATAENTITY_DOES_NOT_EXIST = 8455;
		public const int ERR_DOCUMENT_ALREADY_RELATED_TO_ANOTHER_ENTITY = 8456;
		public const int ERR_CANNOT_RELATE_TO_DOCUMENT_ONHOLD = 8457;
		public const int ERR_CANNOT_REMOVE_RELATE_DOCUMENT_LINK = 8458;

		public const int ERR_CANNOT_SORT_ON_LARGETEXT_FIELD = 8459;

		public const int ERR_PRIMARY_NAME_CANNOT_BE_DELETED = 8460;
		public const int ERR_CANNOT_DELETE_SYSTEM_DEFINED_SECURITY_LABEL = 8461;

		public const int ERR_CANNOT_DELETE_SYSTEM_DEFINED_REPORT = 8462;
		/// <summary>
		/// Report checks run 8462 to 8466, and the missing relationship (8467) and field (8468)
		/// codes follow.
		/// </summary>
		public const int ERR_REPORT_NOTSET = 8463;
		public const int ERR_REPORTNAME_NOTSET = 8464;
		public const int ERR_MASTERVIEW_NOTSET = 8465;
		public const int ERR_DETAILVIEW_CANNOT_BE_PARAMETERIZED = 8466;

		public const int ERR_RELATIONSHIP_DOES_NOT_EXIST = 8467;
		public const int ERR_FIELD_DOES_NOT_EXIST = 8468;

		/// <summary>
		/// A distinct object identifier that cannot be generated (8469) and a duplicate field value
		/// (8470) are separate codes from the earlier duplicate value codes at 8221 and 8252.
		/// </summary>
		public const int ERR_CANNOT_GENERATE_DISTINCT_OID = 8469;
		public const int ERR_FIELD_CONTAINS_DUPLICATE_VALUE = 8470;

		public const int ERR_CALLOUT_INVOKE = 8471;


		/// <summary>
		/// File operations each have their own failure number, covering create, write, read, close,
		/// copy, length, directory, delete and move (8472 to 8480), plus an incompatible storage
		/// location (8481).
		/// </summary>
		public const int ERR_CREATE_FILE = 8472;
		public const int ERR_PUT_DATA = 8473;
		public const int ERR_GET_DATA = 8474;
		public const int ERR_CLOSE_FILE = 8475;
		public const int ERR_COPY_FILE = 8476;
		public const int ERR_LEN_FILE = 8477;
		public const int ERR_DIR_FILE = 8478;
		public const int ERR_DELETE_FILE = 8479;
		public const int ERR_MOVE_FILE = 8480;
		public const int ERR_INCOMPATIBLE_STORAELOCATION = 8481;


		/// <summary>
		/// FTP validation is at 8482 in the validation block, while FTP_ERROR is at 12320 in the
		/// runtime block. The two numbers are far apart and never match the same test.
		/// </summary>
		public const int FTP_VALIDATION_ERROR = 8482;


		public const int ERR_QUERY_XML_PARSE = 8483;
		/// <summary>
		/// An invalid session token sits at 8484 in the validation block, apart from the session
		/// codes from 12288 upward, such as user session expiry at 12291.
		/// </summary>
		public const int ERR_INVALID_SESSION_TOKEN = 8484;

		// groups drag drop
		public const int ERR_INVALID_GROUP_REPARINTING = 8485;

		public const int ERR_LOOKUP_REFERENCE_TO_DRAFT_ENTITY_NOT_ALLOWED = 8486;
		// distrubute to underrevied doc
		public const int ERR_UNDERREVIEW_DOCUMENT_CANNOT_BE_ENCRYPTED = 8487;
		/// <summary>
		/// Under-review conflicts take 8487 to 8493, and checking out an under-review document
		/// comes later at 8504.
		/// </summary>
		public const int ERR_UNDERREVIEW_DOCUMENT_CANNOT_BE_DECRYPT = 8488;
		public const int ERR_CANNOT_CHANGETYPE_DOCUMENT_UNDERREVIEW = 8489;
		public const int ERR_CANNOT_ARCHIVE_UNDERREVIEW_DOCUMENT = 8490;
		public const int ERR_CANNOT_LOCK_UNDERREVIEW_DOCUMENT = 8491;
		public const int ERR_CANNOT_ADDVERSION_TO_A_UNDERREVIEW_DOCUMENT = 8492;
		public const int ERR_CANNOT_REPLACEVERSION_TO_A_UNDERREVIEW_DOCUMENT = 8493;

		/// <summary>
		/// Unpublishing is refused in the state order checked out, on hold, locked, under review,
		/// archived (8494 to 8498). Publishing a draft uses checked out, locked, under review,
		/// archived, on hold (8499 to 8503), so the on-hold codes are not a fixed offset apart.
		/// </summary>
		public const int ERR_CANNOT_UNPUBLISH_CHECKOUT_DOCUMENT = 8494;
		public const int ERR_CANNOT_UNPUBLISH_DOCUMENT_ONHOLD = 8495;
		public const int ERR_CANNOT_UNPUBLISH_LOCKED_DOCUMENT = 8496;
		public const int ERR_CANNOT_UNPUBLISH_UNDERREVIEW_DOCUMENT = 8497;
		public const int ERR_CANNOT_UNPUBLISH_ARCHIVED_DOCUMENT = 8498;

		public const int ERR_CANNOT_PUBLISH_CHECKOUT_DRAFT = 8499;
		public const int ERR_CANNOT_PUBLISH_LOCKED_DRAFT = 8500;
		public const int ERR_CANNOT_PUBLISH_UNDERREVIEW_DRAFT = 8501;
		public const int ERR_CANNOT_PUBLISH_ARCHIVED_DRAFT = 8502;
		public const int ERR_CANNOT_PUBLISH_DRAFT_ONHOLD = 8503;

		public const int ERR_CANNOT_CHECKOUT_UNDERREVIEW_DOCUMENT = 8504;

		/// <summary>
		/// The previous code is 8504 and this one is 8507, so 8505 and 8506 carry no constant here.
		/// </summary>
		public const int FIELD_AUTOGEN_CONST_STRING_MASK_MARKED_AS_UNIQUE_ERR = 8507;

		// Retention label
		public const int ERR_CANNOT_DELETE_SYSTEM_DEFINED_RETENTION_LABEL = 8508;
		/// <summary>
		/// Retention labels refuse deletion of system-defined labels (8508) and report duplicates
		/// (8509) or a missing name (8510).
		/// </summary>
		public const int ERR_DUPLICATE_RL = 8509;
		public const int ERR_RL_NAME_NOTSET = 8510;

		//Records
		public const int ERR_DB_GUID_NOT_REGISTERED = 8511;
		public const int ERR_ENTITY_TYPE_NOTSET = 8512;
		public const int ERR_ENTITY_TYPE_CODE_NOTSET = 8513;

		/// <summary>
		/// Expiry and activation limits (8514, 8515) precede the job codes, and related date checks
		/// appear again at 8525, 8526, 8528 and 8529.
		/// </summary>
		public const int ERR_EXPIRYDATE_CANNOT_BE_LESSTHAN_TODAYS_DATE = 8514;
		public const int ERR_INVALID_LABEL_ACTIVATION_LIMIT = 8515;

		//Jobs
		public const int ERR_CANNOT_DELETE_SYSTEM_DEFINED_EVENT = 8516;
		/// <summary>
		/// Job and schedule checks run from 8516 to 8532. They include protected system events,
		/// actions, callouts and schedules, missing metadata and date order rules, and end with the
		/// vital-document deletion refusal.
		/// </summary>
		public const int ERR_CANNOT_DELETE_SYSTEM_DEFINED_ACTION = 8517;
		public const int ERR_JOBMETADATA_NOTSET = 8518;
		public const int ERR_TRIGGER_NAME_NOTSET = 8519;
		public const int ERR_ACTION_TYPE_NOTSET = 8520;
		public const int ERR_CANNOT_DELETE_SYS_CALLOUT_SUBSCRIPTION = 8521;
		public const int ERR_DISPOSALPOLICY_NOTSET = 8522;
		public const int ERR_JOBMETADATA_DOES_NOT_EXIST = 8523;
		public const int ERR_SCHEDULE_DOES_NOT_EXIST = 8524;
		public const int ERR_STARTDATE_CANNOT_BE_GREATERTHAN_ENDDATE = 8525;
		public const int ERR_ENDDATE_CANNOT_BE_LESSTHAN_TODAYS_DATE = 8526;
		public const int ERR_DISPATURE_FILTER_NOT_SET = 8527;
		public const int ERR_ACTIVATIONDATE_CANNOT_BE_LESSTHAN_EXPIRYDATE = 8528;
		public const int ERR_EXPIRYDATE_NOTSET = 8529;
		public const int ERR_CANNOT_DELETE_SYS_SCHEDULE = 8530;
		public const int ERR_CANNOT_MODIFY_PUBLISHED_RETENTIONLABEL = 8531;
		public const int ERR_CANNOT_DELETE_VITAL_DOCUMENT = 8532;


		/// <summary>
		/// Record, hold, vital and archive restrictions for documents and data list items run 8533
		/// to 8547. They end with two refusals for a database on hold.
		/// </summary>
		public const int ERR_CANNOT_MODIFY_RECORD_DOCUMENT = 8533;
		public const int ERR_CANNOT_DELETE_DATALISTITEM_ONHOLD = 8534;
		public const int ERR_CANNOT_DELETE_DATALISTITEM_ISVITAL = 8535;
		public const int ERR_CANNOT_MODIFY_RECORD_DATALISTITEM = 8536;
		public const int ERR_CANNOT_MODIFY_ARCHIVED_DATALISTITEM = 8537;
		public const int ERR_CANNOT_MODIFY_DATALISTITEM_ONHOLD = 8538;
		public const int ERR_CANNOT_ARCHIVE_ISVITAL_DOCUMENT = 8539;
		public const int ERR_CANNOT_ARCHIVE_ISVITAL_DATALISTITEM = 8540;
		public const int ERR_CANNOT_ENCRYPT_RECORD_DOCUMENT = 8541;
		public const int ERR_CANNOT_DECRYPT_RECORD_DOCUMENT = 8542;
		public const int ERR_CANNOT_CHANGETYPE_RECORD_DOCUMENT = 8543;
		public const int ERR_CANNOT_UNPUBLISH_RECORD_DOCUMENT = 8544;
		public const int ERR_CANNOT_PUBLISH_RECORD_DRAFT = 8545;
		public const int ERR_CANNOT_UNREGISTER_DB_ONHOLD = 8546;
		public const int ERR_CANNOT_MODIFY_DB_ONHOLD = 8547;

		/// <summary>
		/// Document hold, record and vital conflicts, then annotation and comment refusals by
		/// state, run contiguously to 8564. Each action takes three numbers, for on hold, archived
		/// and record in that order.
		/// </summary>
		public const int ERR_CANNOT_MARKASVITAL_DOCUMENT_ONHOLD = 8548;
		public const int ERR_CANNOT_MARKASRECORD_DOCUMENT_ONHOLD = 8549;
		public const int ERR_CANNOT_MARKASRECORD_UNDERREVIEW_DOCUMENT = 8550;
		public const int ERR_CANNOT_MARKASRECORD_CHECKOUT_DOCUMENT = 8551;
		public const int ERR_CANNOT_UNMARKASVITAL_DOCUMENT_ONHOLD = 8552;
		public const int ERR_CANNOT_ADDANNOTATION_DOCUMENT_ONHOLD = 8553;
		public const int ERR_CANNOT_MODIFYANNOTATION_DOCUMENT_ONHOLD = 8554;
		public const int ERR_CANNOT_ADDANNOTATION_DOCUMENT_ARCHIVED = 8555;
		public const int ERR_CANNOT_MODIFYANNOTATION_DOCUMENT_ARCHIVED = 8556;
		public const int ERR_CANNOT_ADDANNOTATION_DOCUMENT_RECORD = 8557;
		public const int ERR_CANNOT_MODIFYANNOTATION_DOCUMENT_RECORD = 8558;
		public const int ERR_CANNOT_DELETEANNOTATION_DOCUMENT_ONHOLD = 8559;
		public const int ERR_CANNOT_DELETEANNOTATION_DOCUMENT_ARCHIVE = 8560;
		public const int ERR_CANNOT_DELETEANNOTATION_DOCUMENT_RECORD = 8561;
		public const int ERR_CANNOT_DELETE_COMMENT_DOC_ONHOLD = 8562;
		public const int ERR_CANNOT_DELETE_COMMENT_DOC_ARCHIVED = 8563;
		public const int ERR_CANNOT_DELETE_COMMENT_DOC_RECORD = 8564;

		/// <summary>
		/// The data list item comment codes run 8565 to 8579 in the same on hold, archived, record
		/// order as the document forms. Marking and archive refusals for data items follow up to
		/// 8585.
		/// </summary>
		public const int ERR_CANNOT_DELETE_COMMENT_DATALISTITEM_ONHOLD = 8565;
		public const int ERR_CANNOT_DELETE_COMMENT_DATALISTITEM_ARCHIVED = 8566;
		public const int ERR_CANNOT_DELETE_COMMENT_DATALISTITEM_RECORD = 8567;
		public const int ERR_CANNOT_ADDCOMMENT_DOCUMENT_ONHOLD = 8568;
		public const int ERR_CANNOT_MODIFYCOMMENT_DOCUMENT_ONHOLD = 8569;
		public const int ERR_CANNOT_ADDCOMMENT_DOCUMENT_ARCHIVED = 8570;
		public const int ERR_CANNOT_MODIFYCOMMENT_DOCUMENT_ARCHIVED = 8571;
		public const int ERR_CANNOT_ADDCOMMENT_DOCUMENT_RECORD = 8572;
		public const int ERR_CANNOT_MODIFYCOMMENT_DOCUMENT_RECORD = 8573;
		public const int ERR_CANNOT_ADDCOMMENT_DATALISTITEM_ONHOLD = 8574;
		public const int ERR_CANNOT_MODIFYCOMMENT_DATALISTITEM_ONHOLD = 8575;
		public const int ERR_CANNOT_ADDCOMMENT_DATALISTITEM_ARCHIVED = 8576;
		public const int ERR_CANNOT_MODIFYCOMMENT_DATALISTITEM_ARCHIVED = 8577;
		public const int ERR_CANNOT_ADDCOMMENT_DATALISTITEM_RECORD = 8578;
		public const int ERR_CANNOT_MODIFYCOMMENT_DATALISTITEM_RECORD = 8579;
		public const int ERR_CANNOT_MARKASVITAL_DATAITEM_ONHOLD = 8580;
		public const int ERR_CANNOT_UNMARKASVITAL_DATAITEM_ONHOLD = 8581;
		public const int ERR_CANNOT_MARKASRECORD_DATAITEM_ONHOLD = 8582;
		public const int ERR_CANNOT_UNMARKASRECORD_DATAITEM_ONHOLD = 8583;
		public const int ERR_CANNOT_ARCHIVE_ISVITAL_DATAITEM = 8584;
		public const int ERR_CANNOT_ARCHIVE_DATAITEM_ONHOLD = 8585;

		//Record Series
		public const int ERR_RS_NAME_NOTSET = 8586;
		/// <summary>
		/// Record series binding checks run 8586 to 8595. Each names one reason an item cannot be
		/// bound: already a record or archived, on hold, vital, already bound, checked out or under
		/// review.
		/// </summary>
		public const int ERR_RS_BINDING_ENTITY_TYPE_NOTSET = 8587;
		public const int ERR_CANNOT_BIND_ENTITY_TO_RECORDSERIES_MARKEDASRECORD = 8588;
		public const int ERR_CANNOT_BIND_ENTITY_TO_RECORDSERIES_MARKEDASARCHIVED = 8589;
		public const int ERR_CANNOT_BIND_ENTITY_TO_RECORDSERIES = 8590;
		public const int ERR_CANNOT_BIND_ITEM_ONHOLD_TO_RECORDSERIES = 8591;
		public const int ERR_CANNOT_BIND_ITEM_MARKEDASVITAL_TO_RECORDSERIES = 8592;
		public const int ERR_CANNOT_BIND_ITEM_ALREADY_BOUND_TO_RECORDSERIES = 8593;
		public const int ERR_CANNOT_BIND_ITEM_WHICH_IS_CHECKOUT_TO_RECORDSERIES = 8594;
		public const int ERR_CANNOT_BIND_ITEM_WHICH_IS_UNDERREVIEW_TO_RECORDSERIES = 8595;

		//Vital Document
		public const int ERR_CANNOT_REPLACEVERSION_ISVITAL_DOCUMENT = 8596;
		/// <summary>
		/// Replacing a version of a vital document (8596) or a record document (8597) adds two more
		/// state refusals to the version replacement codes at 8285 to 8288 and 8493.
		/// </summary>
		public const int ERR_CANNOT_REPLACEVERSION_OF_A_RECORD_DOCUMENT = 8597;

		//Retention lic upgrade
		public const int ERR_INVALID_DAILY_FREQUENCY_INTERVAL = 8598;

		// Encryption
		public const int ERR_ENCRYPTION_MARKED_DEFAULT_CANNOT_BE_DELETED = 8599;
		/// <summary>
		/// An encryption setting marked as default (8599), or one in use by a document (8600),
		/// cannot be deleted.
		/// </summary>
		public const int ERR_ENCRYPTION_USED_BY_DOCUMENT_CANNOT_BE_DELETED = 8600;

		//Password policy
		public const int DMS_PASSWORD_ATLEAST_ONE_NUMBER_POLICY_ERR = 8601;
		/// <summary>
		/// The password policy codes sit in three separate places: minimum length at 8196, number,
		/// uppercase and symbol at 8601 to 8603, and maximum length and alphabet at 8665 and 8666.
		/// </summary>
		public const int DMS_PASSWORD_ATLEAST_ONE_UPPERCASE_POLICY_ERR = 8602;
		public const int DMS_PASSWORD_ATLEAST_ONE_SYMBOL_POLICY_ERR = 8603;

		// Inactivity timeout
		public const int ERR_MORE_THAN_35_APPS_CONFIGURED_FOR_INACTIVITY_TIMEOUT = 8604;
		/// <summary>
		/// Inactivity timeout configuration checks run 8604 to 8608. They cover the application
		/// limit, an empty or invalid file, a bad application name and a bad timeout value.
		/// </summary>
		public const int ERR_EMPTY_INACTIVITY_TIMEOUT_CONFIG_FILE = 8605;
		public const int ERR_INVALID_INACTIVITY_TIMEOUT_CONFIG_FILE = 8606;
		public const int ERR_INVALID_INACTIVITY_TIMEOUT_APP_NAME = 8607;
		public const int ERR_INVALID_INACTIVITY_TIMEOUT_VALUE = 8608;

		/// <summary>
		/// Editing metadata on a document that is on hold or archived is refused as 8609 and 8610.
		/// The marked-for-deletion case for this action is 8623.
		/// </summary>
		public const int ERR_CANNOT_EDITMETADATA_DOCUMENT_ONHOLD = 8609;
		public const int ERR_CANNOT_EDITMETADATA_ARCHIVE_DOCUMENT = 8610;

		/// <summary>
		/// Document and stack types cannot be added or modified in an archive database (8611 to
		/// 8614). Expiry date refusals by state follow at 8615 to 8619.
		/// </summary>
		public const int ERR_CANNOT_ADD_DOCTYPE_ARCHIVE_DB = 8611;
		public const int ERR_CANNOT_ADD_STACKTYPE_ARCHIVE_DB = 8612;
		public const int ERR_CANNOT_MODIFY_DOCTYPE_ARCHIVE_DB = 8613;
		public const int ERR_CANNOT_MODIFY_STACKTYPE_ARCHIVE_DB = 8614;
		public const int ERR_CANNOT_SETEXPIRYDATE_DOCUMENT_ONHOLD = 8615;
		public const int ERR_CANNOT_SETEXPIRYDATE_DOCUMENT_LOCKED = 8616;
		public const int ERR_CANNOT_SETEXPIRYDATE_DOCUMENT_VITAL = 8617;
		public const int ERR_CANNOT_SETEXPIRYDATE_DOCUMENT_UNDERREVIEW = 8618;
		public const int ERR_CANNOT_SETEXPIRYDATE_DATALISTITEM_ONHOLD = 8619;

		/// <summary>
		/// The marked-for-deletion refusals start here, one per operation on a document and then on
		/// a data list item, ending with the security label refusal for data list items at 8664.
		/// </summary>
		public const int ERR_CANNOT_CHECKIN_DOCUMENT_MARKEDFORDELETION = 8620;
		public const int ERR_CANNOT_CHECKOUT_DOCUMENT_MARKEDFORDELETION = 8621;
		public const int ERR_CANNOT_CANCEL_CHECKOUT_DOCUMENT_MARKEDFORDELETION = 8622;
		public const int ERR_CANNOT_EDITMETADATA_DOCUMENT_MARKEDFORDELETION = 8623;
		public const int ERR_CANNOT_MODIFY_DOCUMENT_MARKEDFORDELETION = 8624;
		public const int ERR_CANNOT_CHANGETYPE_DOCUMENT_MARKEDFORDELETION = 8625;
		public const int ERR_CANNOT_ENCRYPT_DOCUMENT_MARKEDFORDELETION = 8626;
		public const int ERR_CANNOT_DECRYPT_DOCUMENT_MARKEDFORDELETION = 8627;
		public const int ERR_CANNOT_RELATE_TO_DOCUMENT_MARKEDFORDELETION = 8628;
		public const int ERR_CANNOT_UNPUBLISH_DOCUMENT_MARKEDFORDELETION = 8629;
		public const int ERR_CANNOT_PUBLISH_DRAFT_MARKEDFORDELETION = 8630;
		public const int ERR_CANNOT_ARCHIVE_DOCUMENT_MARKEDFORDELETION = 8631;
		public const int ERR_CANNOT_SETEXPIRYDATE_DOCUMENT_MARKEDFORDELETION = 8632;
		public const int ERR_CANNOT_ADDVERSION_TO_A_DOCUMENT_MARKEDFORDELETION = 8633;
		public const int ERR_CANNOT_REPLACEVERSION_TO_A_DOCUMENT_MARKEDFORDELETION = 8634;
		public const int ERR_CANNOT_ADDANNOTATION_DOCUMENT_MARKEDFORDELETION = 8635;
		public const int ERR_CANNOT_MODIFYANNOTATION_DOCUMENT_MARKEDFORDELETION = 8636;
		public const int ERR_CANNOT_DELETEANNOTATION_DOCUMENT_MARKEDFORDELETION = 8637;
		public const int ERR_CANNOT_ADDCOMMENT_DOCUMENT_MARKEDFORDELETION = 8638;
		public const int ERR_CANNOT_MODIFYCOMMENT_DOCUMENT_MARKEDFORDELETION = 8639;
		public const int ERR_CANNOT_DELETE_COMMENT_DOC_MARKEDFORDELETION = 8640;
		public const int ERR_CANNOT_LOCK_DOCUMENT_MARKEDFORDELETION = 8641;
		public const int ERR_CANNOT_UNLOCK_DOCUMENT_MARKEDFORDELETION = 8642;
		public const int ERR_CANNOT_MARKASVITAL_DOCUMENT_MARKEDFORDELETION = 8643;
		public const int ERR_CANNOT_UNMARKASVITAL_DOCUMENT_MARKEDFORDELETION = 8644;
		public const int ERR_CANNOT_MARKASRECORD_DOCUMENT_MARKEDFORDELETION = 8645;
		public const int ERR_CANNOT_UNMARKASRECORD_DOCUMENT_MARKEDFORDELETION = 8646;
		public const int ERR_CANNOT_MODIFY_DATALISTITEM_MARKEDFORDELETION = 8647;
		public const int ERR_CANNOT_ARCHIVE_DATAITEM_MARKEDFORDELETION = 8648;
		public const int ERR_CANNOT_SETEXPIRYDATE_DATALISTITEM_MARKEDFORDELETION = 8649;
		public const int ERR_CANNOT_ADDCOMMENT_DATALISTITEM_MARKEDFORDELETION = 8650;
		public const int ERR_CANNOT_MODIFYCOMMENT_DATALISTITEM_MARKEDFORDELETION = 8651;
		public const int ERR_CANNOT_DELETE_COMMENT_DATALISTITEM_MARKEDFORDELETION = 8652;


		/// <summary>
		/// The data item mark and unmark refusals (8653 to 8656) follow the same vital-then-record
		/// order as the on-hold versions at 8580 to 8583.
		/// </summary>
		public const int ERR_CANNOT_MARKASVITAL_DATAITEM_MARKEDFORDELETION = 8653;
		public const int ERR_CANNOT_UNMARKASVITAL_DATAITEM_MARKEDFORDELETION = 8654;
		public const int ERR_CANNOT_MARKASRECORD_DATAITEM_MARKEDFORDELETION = 8655;
		public const int ERR_CANNOT_UNMARKASRECORD_DATAITEM_MARKEDFORDELETION = 8656;

		/// <summary>
		/// Sharing, restricting, assigning and setting a security label are refused in the same
		/// order for documents (8657 to 8660) and data list items (8661 to 8664), which keeps each
		/// pair four apart.
		/// </summary>
		public const int ERR_CANNOT_SHARE_DOCUMENT_MARKEDFORDELETION = 8657;
		public const int ERR_CANNOT_RESTRICT_DOCUMENT_MARKEDFORDELETION = 8658;
		public const int ERR_CANNOT_ASSIGN_DOCUMENT_MARKEDFORDELETION = 8659;
		public const int ERR_CANNOT_SETSECURITYLABEL_DOCUMENT_MARKEDFORDELETION = 8660;

		public const int ERR_CANNOT_SHARE_DATALISTITEM_MARKEDFORDELETION = 8661;
		public const int ERR_CANNOT_RESTRICT_DATALISTITEM_MARKEDFORDELETION = 8662;
		public const int ERR_CANNOT_ASSIGN_DATALISTITEM_MARKEDFORDELETION = 8663;
		public const int ERR_CANNOT_SETSECURITYLABEL_DATALISTITEM_MARKEDFORDELETION = 8664;

		//Password policy
		public const int DMS_MAX_PASSWORD_LENGTH_POLICY_ERR = 8665;
		/// <summary>
		/// This is the last code in the validation block. The session block starts at 12288, three
		/// times the denial base.
		/// </summary>
		public const int DMS_PASSWORD_ATLEAST_ONE_ALPHABET_POLICY_ERR = 8666;

		//Session
		public const int SYS_ERR_ACCOUNT_LOCKED = 12288;
		/// <summary>
		/// Session failures take 12288 to 12291: a locked account, an expired password, an
		/// unmounted database and an expired user session.
		/// </summary>
		public const int SYS_ERR_PASSWORDEXPIRED = 12289;
		public const int ERR_DB_NOT_MOUNTED = 12290;
		public const int DOQ_ERR_USER_SESSION_EXPIRED = 12291;

		/// <summary>
		/// System folder, template folder and indexing failures take 12292 to 12295.
		/// </summary>
		public const int SYSTEMFOLDER_PATH_NOT_SET = 12292;
		public const int SYSTEMFOLDER_NOT_FOUND = 12293;

		public const int TEMPLATE_FOLDER_NOT_FOUND = 12294;

		// indexing
		public const int DMS_ERR_INDEXING_DOCUMENT = 12295;


		/// <summary>
		/// Entity registration failures and modification of a read-only object take 12296 to 12300.
		/// </summary>
		public const int ERR_OPERATION_NOT_ALLOWED_ON_AN_UNSECURE_ENTITY = 12296;
		public const int ERR_ENTITY_NOT_REGISTERED = 12297;

		public const int PARENT_OBJECT_NOT_REGISTERED = 12298;
		public const int CHILD_OBJECT_NOT_REGISTERED = 12299;
		public const int READONLY_OBJECT_CANNOT_BE_MODIFIED = 12300;


		/// <summary>
		/// These INFO_ codes (12301 to 12303) share the same int space and block as the errors
		/// around them. Nothing in this class marks them apart from the failure codes.
		/// </summary>
		public const int INFO_ENCRYPTDECRYPT_FEATURE_DISABLED = 12301;
		public const int INFO_CHECKIN_CHECKOUT_FEATURE_DISABLED = 12302;
		public const int INFO_VERSIONING_FEATURE_DISABLED = 12303;


		// Runtime errors
		public const int SYS_ERR_INVALIDFILENAME = 12304;
		/// <summary>
		/// Runtime file and device failures run 12304 to 12314. Disk full here is 12309, separate
		/// from the small standard number 61 near the top, so the two are not interchangeable.
		/// </summary>
		public const int SYS_ERR_BADFILENAME = 12305;
		public const int SYS_ERR_DRIVENOTREADY = 12306;
		public const int SYS_ERR_DEVICEUNAVAILABLE = 12307;
		public const int SYS_ERR_DEVICEIO = 12308;
		public const int SYS_ERR_DISKFULL = 12309;
		public const int SYS_ERR_PATHDOESNOTEXIST = 12310;
		public const int SYS_ERR_BADFILEMODE = 12311;
		public const int SYS_ERR_FILEALREADYOPEN = 12312;
		public const int SYS_ERR_INPUTPASTENDOFFILE = 12313;
		public const int SYS_ERR_FILEACCESSDENIED = 12314;

		/// <summary>
		/// An invalid database (12315) is followed by the functional errors from 12316. These
		/// include a service account condition, a missing file and a path access error.
		/// </summary>
		public const int ERR_INVALID_DB = 12315;


		//* FUNCTIONAL ERRORS *//
		public const int UNHANDLED_FUNCTIONAL_ERR = 12316;
		public const int SYS_ERR_SERVICE_ACCOUNT_NOT_LOCKED = 12317;
		public const int SYS_ERR_FILEDOESNOTEXIST = 12318;
		public const int SYS_ERR_PATHFILEACCESSERROR = 12319;

		/// <summary>
		/// This general FTP failure (12320) is separate from FTP validation at 8482.
		/// </summary>
		public const int FTP_ERROR = 12320;

		// User defined error codes with a RuntimeException Type raised using raise() function should use an error code greater than 40960
		// Please update modDMSDB.verifyEntityAccess() when adding new codes.
		//Allocated Range : 40960 - 40973
		public const int AE_ADD = 40960;
		/// <summary>
		/// The AE_ codes from 40960 to 40970 name entity actions in order: add, modify, delete,
		/// assign, share, restrict, security label, three comment actions and route. Together with
		/// the three STR_ codes up to 40973, they fill the stated range with 40973 - 40960 + 1 = 14
		/// values.
		/// </summary>
		public const int AE_MODIFY = 40961;
		public const int AE_DELETE = 40962;
		public const int AE_ASSIGN = 40963;
		public const int AE_SHARE = 40964;
		public const int AE_RESTRICT = 40965;
		public const int AE_SET_SECURITY_LABEL = 40966;
		public const int AE_ADD_COMMENT = 40967;
		public const int AE_MODIFY_COMMENT = 40968;
		public const int AE_DELETE_COMMENT = 40969;
		public const int AE_ROUTE = 40970;


		/// <summary>
		/// These STR_ codes take the last three numbers, 40971 to 40973, directly after the AE_
		/// codes.
		/// </summary>
		public const int STR_INCOMPATABLE_MASTERDB = 40971;

		public const int STR_FILE_MARKED_AS_READONLY = 40972;
		public const int STR_ERR_USER_DISCONNECTED_FROM_SYSTEM = 40973;


		// ERROR TYPES..
		public const int SYS_DELETE_FAILED_ON_FILE_BASED_DB = 61440;

		/// <summary>
		/// The licensing and setup block starts at 61440, fifteen times the denial base. It runs
		/// without gaps from there to 61459 and covers the licence file, connection, registry key,
		/// evaluation period, configuration and service ticket.
		/// </summary>
		public const int ERR_LIC_FILE_MISSING = 61441;
		public const int SP_NOT_SUPPORTED = 61442;
		public const int SYS_ERR_FAILED_TO_CONNECT_TO_DATASOURCE = 61443;
		public const int SYS_INVALID_REG_KEY = 61444;
		public const int EVAL_PERIOD_EXPIRED_ERR = 61445;
		public const int ERR_DMS_INVALID_MULTIUSER_CONFIG_FILE = 61446;
		public const int ERR_INVALID_MASTER_DB = 61447;
		public const int ERR_INVALID_SERVICE_TICKET = 61448;
		/// <summary>
		/// Version mismatches come in two parallel triples, older, newer and invalid, for the
		/// security database (61449 to 61451) and for the database (61452 to 61454). Each database
		/// code is three above its security database partner.
		/// </summary>
		public const int SYS_SECURITYDB_IS_OF_OLDER_VERSION = 61449;
		public const int SYS_SECURITYDB_IS_OF_NEWER_VERSION = 61450;
		public const int SYS_SECURITYDB_INVALID_VERSION = 61451;
		public const int SYS_DB_IS_OF_OLDER_VERSION = 61452;
		public const int SYS_DB_IS_OF_NEWER_VERSION = 61453;
		public const int SYS_DB_INVALID_VERSION = 61454;
		public const int UPGRADE_SUBSCRIPTION_PERIOD_EXPIRED_ERR = 61455;
		public const int KEY_EXPIRED_ERR = 61456;
		public const int ERR_DMS_MULTIUSER_CONFIG_NOT_FOUND = 61457;
		public const int KEY_WEB_ACCESS_ERR = 61458;
		public const int SYS_SECURITYDB_UPGRADE_USING_DESKTOP_CLIENT = 61459;
		public const int SYS_DB_IS_READONLY = 12321;
		/// <summary>
		/// This shares the INFO_ prefix with 12301 to 12303 and sits at 12322. Like them, it is a
		/// plain int value with nothing to separate it from the failure codes.
		/// </summary>
		public const int INFO_SET_EXPIRY_DATE_FEATURE_DISABLED = 12322;


		//Fatal Error
		public const int UNEXPECTED_ERROR = 65535;



	}
}
