/*
 * Holds the catalog description of one table column: its table, name, position, data type and
 * group, default, numeric precision and scale, maximum character length and nullability. Init sets
 * all of these in one step, and get-only properties read them back. Collections build a fresh
 * instance for each catalog row and fill it through Init with values converted from that row.
 * GetString flattens every field into one delimited line, writing both flags as -1 for true and 0
 * for false.
 */
using System;

namespace mrg
{
	public class DbColumn
	{
		private	string msTablename = string.Empty;
		private	string msColumnName = string.Empty;
		private	int mlPosition = 0;
		private	int mlDataType = 0;
		private	int mlDataTypeGroup = 0;
		private	bool mbHasDefault = false;
		private	string msDefault = string.Empty;
		private	int mlPrecision = 0;
		private	int mlScale = 0;
		private	int mlCharLength = 0;
		private	bool mbIsNullable = false;

		public string TableName
        {
            get
            {
				return (msTablename);
			}
		}

		public string ColumnName
        {
            get
            {
				return (msColumnName);
			}
		}

		public int ListOrder
		{
            get
            {
				return(mlPosition);
			}
		}

        public int DataType
		{
            get
            {
				return(mlDataType);
			}
		}

		public int DataTypeGroup
		{
            get
            {
				return(mlDataTypeGroup);
			}
		}

		public bool HasDefault
		{
            get
            {
				return(mbHasDefault);
			}
		}

        public string Default
		{
            get
            {
				return(msDefault);
			}
		}

		public int NumericPrecision
		{
            get
            {
				return(mlPrecision);
			}
		}

		public int NumericScale
		{
            get
            {
				return(mlScale);
			}
		}

		public int MaxCharLength
		{
            get
            {
				return(mlCharLength);
			}
		}

		/// <summary>
		/// Returns an int rather than a bool: -1 for a nullable column and 0 otherwise, the same
		/// convention GetString uses for both flags.
		/// </summary>
		public int IsNullable
		{
            get
            {
				if(!mbIsNullable)
                {
					return(0);
				}
                else
                {
                    return(-1);
                }
			}
		}


        public string GetString(string psColumnDelimiter)
        {
			string lsBuf = String.Empty;

     		System.Text.StringBuilder lobjBuffer = new System.Text.StringBuilder();

			// Fields are written in a fixed order of eleven. With delimiter "|", a nullable column
			// Name at position 2 with no default gives Orders|Name|2|type|group|0||0|0|length|-1,
			// where the empty default leaves two delimiters side by side.
			lobjBuffer.Append(msTablename);
			lobjBuffer.Append(psColumnDelimiter);
			lobjBuffer.Append(msColumnName);
			lobjBuffer.Append(psColumnDelimiter);
			lobjBuffer.Append(mlPosition.ToString());
			lobjBuffer.Append(psColumnDelimiter);
			lobjBuffer.Append(mlDataType.ToString());
			lobjBuffer.Append(psColumnDelimiter);
			lobjBuffer.Append(mlDataTypeGroup.ToString());
			lobjBuffer.Append(psColumnDelimiter);
            // The flag is written as "-1" or "0", never as "True" or "False".
            lobjBuffer.Append((mbHasDefault ? -1 : 0).ToString());
			lobjBuffer.Append(psColumnDelimiter);
			lobjBuffer.Append(msDefault);
			lobjBuffer.Append(psColumnDelimiter);
			lobjBuffer.Append(mlPrecision.ToString());
			lobjBuffer.Append(psColumnDelimiter);
			lobjBuffer.Append(mlScale.ToString());
			lobjBuffer.Append(psColumnDelimiter);
			lobjBuffer.Append(mlCharLength.ToString());
			lobjBuffer.Append(psColumnDelimiter);
            lobjBuffer.Append((mbIsNullable ? -1 : 0).ToString());

			lsBuf = lobjBuffer.ToString();
			
			return(lsBuf);
		}


		/// <summary>
		/// Overwrites every field at once and validates nothing. Null strings are stored as given
		/// and then appended as empty text by GetString.
		/// </summary>
		public void Init(string psTableName, string psColumnName, int plPosition,
			int plDataType, int plDataTypeGroup, bool pbHasDefault, string psDefault,
			int plPrecision, int plScale, int plCharLength, bool pbIsNullable)
		{
			msTablename = psTableName;
			msColumnName = psColumnName;
			mlPosition = plPosition;
			mlDataType = plDataType;
			mlDataTypeGroup = plDataTypeGroup;
			mbHasDefault = pbHasDefault;
			msDefault = psDefault;
			mlPrecision = plPrecision;
			mlScale = plScale;
			mlCharLength = plCharLength;
			mbIsNullable = pbIsNullable;
		}

		/// <summary>Data type groups of columns written through parameters (values of DataTypeGroupEnum).</summary>
		public static class DataTypeGroups
		{
			/// <summary>
			/// Exposes the two BLOB groups as int constants, so they can be compared directly with
			/// DataTypeGroup values.
			/// </summary>
			public const int DT_MEMOTEXT = (int)DataTypeGroupEnum.dtCharBLOB;
			public const int DT_BINARY = (int)DataTypeGroupEnum.dtBinaryBLOB;
		}

		/// <summary>Draft flag passed as the last field of a column detail.</summary>
		public enum DraftTypes
		{
			dtNone = 0
		}
	}
}
