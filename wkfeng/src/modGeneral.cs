/*
 * Shared constants and a helper that returns a new random GUID as a string.
 */
using System;

namespace wkfeng
{
    internal static class modGeneral
    {
        public const int LOCALE_SDECIMAL = 0xE;
        public const int LOCALE_STHOUSAND = 0xF;
        public const int NEW_OBJECT_ID = -1;
        internal static string GetGUID()
        {
            // The default format gives 36 lowercase characters, hex digits separated by hyphens.
            return Guid.NewGuid().ToString();
        }
    }
}
