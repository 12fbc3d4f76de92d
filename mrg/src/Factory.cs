/*
 * Collects the integer and string constants shared by the data-access code: column-detail,
 * index-detail and schema positions, index flag bits, sort markers, load modes, fetch sentinels
 * and error numbers. The positional constants only mean something when they match the order of
 * values in the rows they index.
 */
using System;
using System.Data.Common;

namespace mrg
{
    internal static class modAppConstants
    {
        /// <summary>
        /// Encode to preserve a cvs depiction of a value.
        /// </summary>
        public const string COMMA_CHAR_ENCODE = "%2C";

        // Index column flag bit mask
        public const int BM_ISPRIMARY = 0x1;
        /// <summary>
        /// The flags are separate bits, so a mask of 3 marks an index as both primary and unique.
        /// </summary>
        public const int BM_ISUNIQUE = 0x2;

        /// <summary>
        /// Column detail index look up
        /// </summary>
        public const int CD_TABLE_NAME = 0;
        /// <summary>
        /// Positions run without gaps from 0 to 10, so a column-detail row needs at least 11
        /// entries to reach CD_IS_NULLABLE.
        /// </summary>
        public const int CD_COLUMN_NAME = 1;
        public const int CD_COLUMN_POSITION = 2;
        public const int CD_DATA_TYPE = 3;
        public const int CD_DATA_TYPE_GROUP = 4;
        public const int CD_COLUMN_HASDEFAULT = 5;
        public const int CD_COLUMN_DEFAULT = 6;
        public const int CD_NUMERIC_PRECISION = 7;
        public const int CD_NUMERIC_SCALE = 8;
        public const int CD_CHARACTER_MAXIMUM_LENGTH = 9;
        public const int CD_IS_NULLABLE = 10;

        /// <summary>
        /// Index detail index look up
        /// </summary>
        public const int IDX_TABLE_NAME = 0;
        public const int IDX_INDEX_NAME = 1;
        public const int IDX_PRIMARY_KEY = 2;
        public const int IDX_UNIQUE = 3;

        /// <summary>
        /// Index keys for sorting
        /// </summary>
        public const string SORT_ASCENDING = "<";
        public const string SORT_DESCENDNG = ">";

        /// <summary>
        /// DS_DEFAULT is -1, outside the 0 to 3 range of the explicit load modes, and those modes
        /// are not declared in value order.
        /// </summary>
        public const int DS_DEFAULT = -1;
        public const int DS_BLOCK_LOAD = 2;
        public const int DS_LASY_LOAD = 1;
        public const int DS_BULK_LOAD = 0;
        public const int DS_BULK_ASYNC_LOAD = 3;

        /// <summary>
        /// Schema lookups
        /// </summary>
        public const int DC_COLUMN_NAME = 0;
        public const int DC_DATA_TYPE_GROUP = 1;
        public const int DC_POSITION = 2;
        public const int DC_COLUMN_TYPE = 3;
        public const int DC_COLUMN_EXPRESSION = 4;

        /// <summary>
        /// Number of records to fetch from database.
        /// </summary>
        public const int FETCH_ALL_RECORDS = -1;

        /// <summary>
        /// FETCH_ALL_RECORDS uses -1 as a count sentinel, which keeps it apart from any real record
        /// count such as this buffer size of 200.
        /// </summary>
        public const int CACHE_RECORD_BUFFER = 200;
    }

    internal static class modErrorNumbers
    {
        public const int MyUnhandledError = 1000;
        /// <summary>
        /// The unchecked cast keeps the bit pattern of 0x80040000, so vbObjectError is a negative
        /// int.
        /// </summary>
        public const int vbObjectError = unchecked((int)0x80040000);

        public const int STDERR_TYPE_MISSMATCH = 13;
        public const int STDERR_OBJECT_NOT_SET = 91;
        public const int STDERR_DISK_FULL = 61;
        public const int STDERR_SUBSCRIPT_OUT_OF_RANGE = 9;
        public const int STDERR_INVALID_PROCEDURE_CALL_OR_ARG = 5;
        
        /// <summary>
        /// The ERR_ numbers run consecutively from 8192 (0x2000), the SYS_ERR_ connection failures
        /// run from 61440 (0xF000), and UNEXPECTED_ERROR is 0xFFFF, which is 65535.
        /// </summary>
        public const int ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID = 8192;
        public const int ERR_FILE_DOES_NOT_EXIST = 8193;
        public const int ERR_SRC_FOLDER_DOES_NOT_EXIST = 8194;

        public const int SYS_ERR_DB_NOT_MOUNTED = 12288;
        public const int SYS_ERR_CREAT_DB_FAILED = 61440;
        public const int SYS_ERR_FAILED_TO_CONNECT_TO_DATASOURCE = 61441;
        public const int SYS_ERR_FAILED_TO_CONNECT_TO_SERVER = 61442;
        public const int UNEXPECTED_ERROR = unchecked((int)0xFFFF);
    }
}
