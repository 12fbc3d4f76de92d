/*
 * Error code constants in separate numeric blocks for entity and parsing errors, file operations,
 * and system file conditions.
 */
namespace LibDmsSvr20
{
    internal static class modErrorNumbers
    {
        /// <summary>
        /// vbObjectError holds the Visual Basic base for user-defined error numbers, -2147221504,
        /// and UNHANDLED_ERR sits well below the other blocks.
        /// </summary>
        public const int vbObjectError = -2147221504;
        public const int UNHANDLED_ERR = 1000;

        /// <summary>
        /// Entity, name, date and syntax codes run from 8192 to 8198, then 8199 is skipped before
        /// the file checks at 8200 and 8201.
        /// </summary>
        public const int ERR_TYPE_MISSMATCH_2 = 8192;
        public const int ERR_ELEMENT_NOT_FOUND_1 = 8193;
        public const int ERR_ENTITY_DOSENOT_EXIST = 8194;
        public const int ERR_INVALID_ENTITYNAME_1 = 8195;
        public const int ERR_INVALID_ATTRIBUTENAME_1 = 8196;
        public const int ERR_INVALID_DATEFORMAT_1 = 8197;
        public const int ERR_SYNTAX_ERROR_1 = 8198;
        public const int ERR_FILE_DOES_NOT_EXIST = 8200;
        public const int ERR_SRC_FOLDER_DOES_NOT_EXIST = 8201;

        /// <summary>
        /// File operation failures form one unbroken block from 8472 through 8480, with one code
        /// per operation.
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

        /// <summary>
        /// System-level file codes run without gaps from 12304 to 12314, then jump to 12318.
        /// </summary>
        public const int SYS_ERR_INVALIDFILENAME = 12304;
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
        public const int SYS_ERR_FILEDOESNOTEXIST = 12318;
        public const int SYS_ERR_PATHFILEACCESSERROR = 12319;
    }
}
