/*
 * Holds descriptive time-zone details for one country as six strings, set together by Init and
 * read back through read-only properties.
 */
using System;

namespace renvevex
{
    public class tzTimezone
    {
        #region Private Variables

        /// <summary>
        /// Each field stays empty until Init runs.
        /// </summary>
        private String msCountryCode = String.Empty;
        private String msCountry = String.Empty;
        private String msTZName = String.Empty;
        private String msLatitude = String.Empty;
        private String msLongitude = String.Empty;
        private String msComment = String.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// Each property returns its value exactly as passed to Init, with no trimming or checks.
        /// </summary>
        public String CountryCode
        {
            get
            {
                return msCountryCode;
            }
        }

        public String Country
        {
            get
            {
                return msCountry;
            }
        }

        public String TZName
        {
            get
            {
                return msTZName;
            }
        }

        public String Latitude
        {
            get
            {
                return msLatitude;
            }
        }

        public String Longitude
        {
            get
            {
                return msLongitude;
            }
        }

        public String Comment
        {
            get
            {
                return msComment;
            }
        }


        #endregion


        /// <summary>
        /// Stores each value as given and replaces any earlier values. Latitude and longitude stay
        /// text and are neither parsed nor range-checked, and a null argument is kept as null.
        /// </summary>
        public void Init(String psCountryCode, String psCountry, String psTZName, String psLatitude, String psLongitude, String psComment)
        {
            msCountryCode = psCountryCode;
            msCountry = psCountry;
            msTZName = psTZName;
            msLatitude = psLatitude;
            msLongitude = psLongitude;
            msComment = psComment;
        }


        /// <summary>
        /// The zone named by TZName (a system time-zone id); the machine's own zone when none is set.
        /// </summary>
        private TimeZoneInfo Zone()
        {
            return String.IsNullOrEmpty(msTZName) ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(msTZName);
        }

        public DateTime LocalToUTC(DateTime ptLocal)
        {
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(ptLocal, DateTimeKind.Unspecified), Zone());
        }

        public DateTime UTCToLocal(DateTime ptUTC)
        {
            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(ptUTC, DateTimeKind.Utc), Zone()), DateTimeKind.Unspecified);
        }

        public DateTime Now()
        {
            return UTCToLocal(DateTime.UtcNow);
        }

        public DateTime UTCNow()
        {
            return DateTime.UtcNow;
        }

    }
}
