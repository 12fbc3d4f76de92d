/*
 * Gathers small static helpers for the data layer that take no part in each other's work except
 * logging. Log and LogTimeout each create their own wrapper on first use and keep it in a static
 * field for every later call. Dates travel as fixed-width "yyyyMMddTHHmmss" text: EncodeDate
 * writes it and DecodeDate reads it back by position. The other helpers are pure transforms of
 * strings, the current culture or the database type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.CompilerServices;
using LogHelper;
using Newtonsoft.Json;

namespace renvevex
{
	internal static class modGeneral
	{
		[DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern void CopyMemory(IntPtr Destination, IntPtr Source, int Length);

		[DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern void MoveMemory(int Destination, ref byte Source, int Length);

		internal static string PrefixChr(string psString, string psPrefixChar)
		{
			return psPrefixChar + psString;
		}

		internal static bool ConvertVT_I1ToBool(object pValue)
		{
			bool flag = false;
			// The value is run through binary serialization, and the result is true only when the
			// one-byte value, the byte before the closing end-of-stream byte, is nonzero; fewer
			// than two bytes gives false.
			byte[] array = modGeneral.ObjectToByteArray(pValue);
			if (array != null && array.Length >= 2)
			{
				flag = (array[array.Length - 2] != 0);
			}
			return flag;
		}

		/// <summary>
		/// Returns null for a null object; otherwise returns the full serialized stream as a new
		/// array.
		/// </summary>
		private static byte[] ObjectToByteArray(object obj)
		{			
			if (obj == null)
			{
				return null;
			}
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			MemoryStream memoryStream = new MemoryStream();
			binaryFormatter.Serialize(memoryStream, obj);
			return memoryStream.ToArray();
		}

		internal static string GetGUID()
		{
			return Guid.NewGuid().ToString();
		}

		internal static string StripBackSlashFromRight(string psFileName)
		{
			string text = string.Empty;
			text = psFileName;
			// Removes every trailing backslash, not just one, so "C:\dir\\" becomes "C:\dir"; an
			// empty string comes back empty.
			while (text.EndsWith("\\"))
			{
				text = text.Substring(0, text.Length - 1);
			}
			return text;
		}

		/// <summary>
		/// Both separator helpers follow the current thread culture, so results change with the
		/// user's regional settings.
		/// </summary>
		internal static string GetDecimalSeparator()
		{
			return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
		}

		internal static string GetThousandSeparator()
		{
			return CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
		}

		internal static string TrimNull(string psStrIn)
		{
			return psStrIn.Trim();
		}

		internal static DateTime DecodeDate(string psValue)
		{
			// Fields are read by fixed offsets and character 8 (the "T" separator) is skipped, so
			// the input must match EncodeDate's layout exactly.
			int year = Convert.ToInt32(psValue.Substring(0, 4));
			int month = Convert.ToInt32(psValue.Substring(4, 2));
			int day = Convert.ToInt32(psValue.Substring(6, 2));
			int hour = Convert.ToInt32(psValue.Substring(9, 2));
			int minute = Convert.ToInt32(psValue.Substring(11, 2));
			int second = Convert.ToInt32(psValue.Substring(13, 2));
			// The time is added as total seconds, for example 13:45:02 gives 13*3600+45*60+2 =
			// 49502 seconds.
			return new DateTime(year, month, day).AddSeconds((double)(hour * 3600 + minute * 60 + second));
		}

		internal static string EncodeDate(DateTime ptValue)
		{
			return ptValue.ToString("yyyyMMddTHHmmss", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Binds the Parameters of a pass-through query to the command, one per "?" marker in
		/// order; SQL Server takes them as @p0, @p1, ... in place of the markers.
		/// </summary>
		internal static void BindParameters(System.Data.Common.DbCommand poCommand, dmsHelper.IQuery poQuery, DBTypeEnum peDBType)
		{
			CPassThroughQuery loQuery = poQuery as CPassThroughQuery;
			if (loQuery == null || loQuery.Parameters.Count == 0)
			{
				return;
			}
			string lsSQL = poCommand.CommandText;
			for (int i = 0; i < loQuery.Parameters.Count; i++)
			{
				System.Data.Common.DbParameter loParam = poCommand.CreateParameter();
				loParam.ParameterName = "@p" + i.ToString();
				loParam.Value = loQuery.Parameters[i] ?? DBNull.Value;
				poCommand.Parameters.Add(loParam);
				if (peDBType == DBTypeEnum.dbMSSQL)
				{
					int liPos = lsSQL.IndexOf('?');
					lsSQL = lsSQL.Substring(0, liPos) + loParam.ParameterName + lsSQL.Substring(liPos + 1);
				}
			}
			poCommand.CommandText = lsSQL;
		}

		internal static string GetFactoryName(DBTypeEnum peDBType)
		{
			string result = string.Empty;
			switch (peDBType)
			{
			// Any database type not listed here yields an empty string.
			case DBTypeEnum.dbAccess:
				result = "Access";
				break;
			case DBTypeEnum.dbMSSQL:
				result = "SQLServer";
				break;
			case DBTypeEnum.dbMySQL:
				result = "MySQL";
				break;
			}
			return result;
		}

		/// <summary>
		/// Logs a message with no extended columns and no exception.
		/// </summary>
		public static void Log(LogType pLogType, string pMessage, params object[] args)
		{
			Log(pLogType, null, null, pMessage, args);
		}

		public static void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
		{
			// The wrapper is built on the first call and then reused.
			if (modGeneral._logWrapper == null)
			{
				modGeneral._logWrapper = new LogWrapper("000000", "DmsSDK", "");
			}
			// A null argument array is replaced by an empty one, so the wrapper always receives an
			// array.
			if (args != null)
			{
				modGeneral._logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
			}
			else
			{
				modGeneral._logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, new object[0]);
			}
		}

		public static void LogTimeout(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
		{
			// Uses its own wrapper, separate from Log, so timeout entries go to a distinct log
			// source.
			if (modGeneral._logWrapperTimeout == null)
			{
				modGeneral._logWrapperTimeout = new LogWrapper("000000", "DmsSDKTimeout", "");
			}
			if (args != null)
			{
				modGeneral._logWrapperTimeout.Log(pLogType, pExtendedColumns, pException, pMessage, args);
			}
			else
			{
				modGeneral._logWrapperTimeout.Log(pLogType, pExtendedColumns, pException, pMessage, new object[0]);
			}
		}

		public static string HexEncodeStr(string lsBuffer, string psSubstituteChar = " ")
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(lsBuffer);
			// Each UTF-8 byte becomes two uppercase hex digits, and the dashes between them are
			// swapped for the substitute: "Hi" gives "48 69", and "" as substitute gives "4869".
			return BitConverter.ToString(bytes).Replace("-", psSubstituteChar);
		}

		private const int CC_INCREMENT = 1024;

		public const int LOCALE_SDECIMAL = 14;

		public const int LOCALE_STHOUSAND = 15;

		public const int GMEM_MOVEABLE = 2;

		public const int GMEM_ZEROINIT = 64;

		/// <summary>
		/// Both wrappers stay null until the first matching log call creates them.
		/// </summary>
		private static LogWrapper _logWrapper = null;
		private static LogWrapper _logWrapperTimeout = null;
	}
}
