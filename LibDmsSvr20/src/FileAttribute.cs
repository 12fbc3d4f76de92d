/*
 * Combinable bit flags for file entries, where Normal (zero) means no flag is set.
 */
using System;

namespace LibDmsSvr20
{
    [Flags]
    internal enum FileAttribute
    {
        Normal = 0,
        Directory = 1,
        ReadOnly = 2
    }
}
