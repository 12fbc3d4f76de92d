/*
 * Gregorian calendar arithmetic: finding and counting a weekday within a month, weeks per month
 * and week of year, plus clock and timezone wrappers.
 */
using System;
using System.Globalization;

namespace renvevex
{
    internal static class modDateTime
	{
		internal static DateTime UTCNow()
		{
			return DateTime.UtcNow;
		}
		internal static DateTime tzLocalToUTC(DateTime pttzLocalTime, tzTimezone poTZ)
		{
			// Without a session time zone the machine's own zone applies.
			return (poTZ ?? new tzTimezone()).LocalToUTC(pttzLocalTime);
		}
		internal static DateTime tzUTCToLocal(DateTime ptUTCTime, tzTimezone poTZ)
		{
			return (poTZ ?? new tzTimezone()).UTCToLocal(ptUTCTime);
		}
		internal static DateTime NthDOWOfMonth(DateTime dteDate, DayOfWeek vbDay, int nthWeek)
		{
			DateTime dResult = new DateTime(dteDate.Year, dteDate.Month, 1);
			// Days from the 1st to the first wanted weekday, plus whole weeks. Month starting
			// Wednesday (3), Monday (1), nth 2: (7+1-3)%7=5, plus 7 gives 12, so the 13th. A large
			// nth can roll into the next month.
			int iDaysToAdd = (7 + (int)vbDay - (int)dResult.DayOfWeek) % 7 + 7 * (nthWeek - 1);
			return dResult.AddDays(iDaysToAdd);
		}
		internal static int WeeksInMonth(DateTime dt, DayOfWeek StartingDay)
		{
			DateTime firstDayOfMonth = new DateTime(dt.Year, dt.Month, 1);
			int numOfDays = DaysInMonth(firstDayOfMonth);
			// Offset ends in 1..7: the days before the first StartingDay, or 7 if the month starts
			// on it.
			int Offset = (((int)StartingDay + 7) - (int)firstDayOfMonth.DayOfWeek);
			if (Offset > 7)
			{
				Offset = Offset % 7;
			}

			// Partial leading week, full weeks, then any remainder. For 31 days starting Wednesday
			// with Sunday start: Offset 4, giving 1+3+1=5.
			int numOfWeeks = (Offset > 0 ? 1 : 0) + ((numOfDays - Offset) / 7) + ((((numOfDays - Offset) % 7) == 0 ? 0 : 1));

			return numOfWeeks;
		}
		internal static int DaysInMonth(DateTime dDate)
		{
			return System.DateTime.DaysInMonth(dDate.Year, dDate.Month);
		}
		internal static int WeekOfTheYear(DateTime pdtDate, DayOfWeek peFirstdayofweek)
		{
			// Week 1 begins on 1 January, and each later week begins on the given day.
			return (new GregorianCalendar()).GetWeekOfYear(pdtDate, CalendarWeekRule.FirstDay, peFirstdayofweek);
		}
		internal static int CountDOWInMonth(DateTime dtmDate, DayOfWeek intDOW)
		{
			// counts number of days of the week for the month.
			// reference http://mathforum.org/library/drmath/view/55924.html

			// setup initial paramaters
			int iMonth;
			int iCountDOW;

			// setup initial variables
			iMonth = dtmDate.Month;

			var dtmGivenDate = new DateTime(dtmDate.Year, iMonth, 1);
			int day = (7 + (int)intDOW - (int)dtmGivenDate.DayOfWeek) % 7;
			dtmGivenDate = dtmGivenDate.AddDays(day);

			iCountDOW = 3;
			// Jumps from the first occurrence to the fourth; every month has at least 28 days, so
			// four always fit, and the loop adds a fifth when it stays in the month.
			dtmGivenDate = dtmGivenDate.AddDays(21);


			while (dtmGivenDate.Month == iMonth)
			{
				iCountDOW = iCountDOW + 1;
				dtmGivenDate = dtmGivenDate.AddDays(7);
			}

			return iCountDOW;


		}
	}
}
