/*
 * Time-zone conversion of the session time zone (tzTimezone): a zone named by its system id, and
 * the machine's zone when none is named.
 */
using System;
using renvevex;
using Xunit;

namespace DmsRecordsTests
{
    public class TimeZoneTests
    {
        [Fact]
        public void NamedZoneConvertsBothWaysWithDaylightSaving()
        {
            tzTimezone loZone = new tzTimezone();
            loZone.Init("DE", "Germany", "Europe/Berlin", "+5230", "+01322", "");
            Assert.Equal(new DateTime(2027, 7, 1, 10, 0, 0), loZone.LocalToUTC(new DateTime(2027, 7, 1, 12, 0, 0)));
            Assert.Equal(new DateTime(2027, 1, 1, 11, 0, 0), loZone.LocalToUTC(new DateTime(2027, 1, 1, 12, 0, 0)));
            Assert.Equal(new DateTime(2027, 7, 1, 12, 0, 0), loZone.UTCToLocal(new DateTime(2027, 7, 1, 10, 0, 0)));
            Assert.True(Math.Abs((loZone.UTCNow() - DateTime.UtcNow).TotalSeconds) < 5);
            Assert.True(Math.Abs((loZone.Now() - loZone.UTCToLocal(DateTime.UtcNow)).TotalSeconds) < 5);
        }

        [Fact]
        public void UnnamedZoneIsTheMachinesZone()
        {
            tzTimezone loZone = new tzTimezone();
            DateTime ldLocal = new DateTime(2027, 3, 4, 5, 6, 7);
            Assert.Equal(TimeZoneInfo.ConvertTimeToUtc(ldLocal, TimeZoneInfo.Local), loZone.LocalToUTC(ldLocal));
            Assert.Equal(ldLocal, loZone.UTCToLocal(loZone.LocalToUTC(ldLocal)));
        }
    }
}
