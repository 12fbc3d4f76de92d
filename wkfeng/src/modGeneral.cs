using System;
using System.Threading;

namespace wkfeng
{
    internal static class modGeneral
    {
        public const int LOCALE_SDECIMAL = 0xE;
        public const int LOCALE_STHOUSAND = 0xF;
        public const int NEW_OBJECT_ID = -1;
        internal static string GetGUID()
        {
            return Guid.NewGuid().ToString();
        }

        internal static string GetDecimalSeparator()
        {
            return Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }

        internal static string GetThousandSeparator()
        {
            return Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator;
        }
    }
}
