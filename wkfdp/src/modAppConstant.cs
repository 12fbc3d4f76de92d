/*
 * Holds numeric error codes for type mismatch, unset object, full disk and out-of-range subscript.
 */
namespace wkfdp
{
    internal static class modAppConstant
    {
        public const int STDERR_TYPE_MISSMATCH = 13;
        public const int STDERR_OBJECT_NOT_SET = 91;
        public const int STDERR_DISK_FULL = 61;
        public const int STDERR_SUBSCRIPT_OUT_OF_RANGE = 9;
    }
}
