/*
 * Measures elapsed milliseconds from Environment.TickCount, supports pausing, and scales results
 * to seconds or minutes when they are read. Calling StartWatch after PauseWatch resumes timing and
 * keeps the accumulated total. Calling StartWatch on a stopped watch resets the total.
 */
using System;
using System.Runtime.InteropServices;
namespace renvevex
{
	public class CStopWatch
	{
		private TimeUnitEnum meTimeUnit = TimeUnitEnum.tuSecond;
		private int miElapsedTime;
		private int miStart;
		private int miEnd;
		private int miPause;
		private bool mbInProgress;
		private bool mbPaused;
		[DllImportAttribute("kernel32.dll", EntryPoint = "GetTickCount", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		       extern public static int GetTickCount();
		public CStopWatch()
		{
			
				// Overrides the field initializer, so a new watch reports milliseconds.
				meTimeUnit = TimeUnitEnum.tuMillisecond;
		}
		public void PauseWatch()
		{
			if (mbInProgress == false || mbPaused)
			{
				return;
			}
			mbPaused = true;
			miPause = System.Environment.TickCount;
			// Adds the running segment to the total. While paused, ElapsedTime reports this total
			// without a live part.
			miElapsedTime = miElapsedTime + (miPause - miStart);
		}
		public void StartWatch()
		{
			miStart = System.Environment.TickCount;
			miEnd = 0;
			miPause = 0;
			if (mbInProgress == false)
			{
				miElapsedTime = 0;
			}
			mbInProgress = true;
			mbPaused = false;
		}
		public TimeUnitEnum TimeUnit
		{
			set
			{
				meTimeUnit = value;
			}
			get
			{
				return meTimeUnit;
			}
		}
		/// <summary>
		/// Covers only the segment since the last StartWatch, not the accumulated total. Example:
		/// starting at tick 1000 and pausing at 4000 gives 3000 ms, or 3 in seconds.
		/// </summary>
		public double ElapsedSessionTime
		{
			get
			{
				
				double ldSessionTime = 0;
				if (mbInProgress)
				{
					if (mbPaused)
					{
						ldSessionTime = miPause - miStart;
					}
					else
					{
						ldSessionTime = System.Environment.TickCount - miStart;
					}
				}
				else
				{
					ldSessionTime = miEnd - miStart;
				}
				if (meTimeUnit == TimeUnitEnum.tuSecond)
				{
					ldSessionTime = ldSessionTime * 0.001;
				}
				if (meTimeUnit == TimeUnitEnum.tuMinutes)
				{
					ldSessionTime = ldSessionTime * 0.001 / 60;
				}
				return ldSessionTime;
			}
		}
		public double ElapsedTime
		{
			get
			{
				
				double ldElapsedTime = 0;
				if (mbInProgress && (!mbPaused))
				{
					// The total from earlier segments plus the live segment since the last
					// StartWatch.
					ldElapsedTime = (miElapsedTime + (System.Environment.TickCount - miStart));
				}
				else
				{
					ldElapsedTime = miElapsedTime;
				}
				if (meTimeUnit == TimeUnitEnum.tuSecond)
				{
					ldElapsedTime = ldElapsedTime * 0.001;
				}
				if (meTimeUnit == TimeUnitEnum.tuMinutes)
				{
					ldElapsedTime = ldElapsedTime * 0.001 / 60;
				}
				return ldElapsedTime;
			}
		}
		public void StopWatch()
		{
			mbInProgress = false;
			if (mbPaused == false)
			{
				miEnd = System.Environment.TickCount;
				// When the watch was paused, that segment was already added by PauseWatch, so only
				// miEnd is set.
				miElapsedTime = miElapsedTime + (miEnd - miStart);
			}
			else
			{
				miEnd = miPause;
			}
		}
	}
}
