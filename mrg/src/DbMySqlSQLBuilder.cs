/*
 * Builds the MySQL dialect of the migrator's SQL: DDL for databases, tables, columns and indexes,
 * and the DML and criteria that DbCatalog and DbConditionBuilder run through a DbMySqlDB session.
 * Values arrive in the generic text form (DbGenericEncoder) and are written as MySQL literals.
 * DbMsSqlSQLBuilder derives from it and overrides what the SQL Server dialect writes otherwise.
 */
using System;
using System.Globalization;
using renvevex;

namespace mrg
{
	public class DbMySqlSQLBuilder: IDbSqlBuilder
	{
		private DbGenericDecoder moDecoder;

		private const int NUMBER_OF_DAYS_IN_WEEK = 7;
		//Default Constructor
		public DbMySqlSQLBuilder()
		{
			moDecoder = new DbGenericDecoder();
		}
		// Common SQL
	public string CommandDelimiter()
	{
		return ";";
	}

	public virtual string InlineCommentDelimiter()
	{
		return "-- ";
	}

	public string BlockCommentDelimiter()
	{
		return "/*";
	}
		// DDL
	public string DropDBSql(string psDatabaseName)
	{
		return "DROP DATABASE " + DBName(psDatabaseName);
	}
	public string CreateDBSql(string psDatabaseName)
	{
		return "CREATE DATABASE " + DBName(psDatabaseName);
	}

	public string CreateIndexSql(string psIndexName, string psTableName, string psIdxColumns, int plFlagBitMask)
	{
		string lsSql = string.Empty;

		if (!psIdxColumns.Length.Equals(0))
		{
			if ((plFlagBitMask & modAppConstants.BM_ISPRIMARY).Equals(modAppConstants.BM_ISPRIMARY))
			{
				lsSql = "ALTER TABLE " + DBName(psTableName) + " ADD " + KeyClause(modAppConstants.BM_ISPRIMARY, psIndexName) + " (" + IndexColumnList(psIdxColumns) + ")";
			}
			else if ((plFlagBitMask & modAppConstants.BM_ISUNIQUE).Equals(modAppConstants.BM_ISUNIQUE))
			{
				lsSql = "CREATE UNIQUE INDEX " + DBName(psIndexName) + " ON " + DBName(psTableName) + " (" + IndexColumnList(psIdxColumns) + ")";
			}
			else
			{
				lsSql = "CREATE INDEX " + DBName(psIndexName) + " ON " + DBName(psTableName) + " (" + IndexColumnList(psIdxColumns) + ")";
			}
		}
		return lsSql;
	}
	public virtual string DropIndexSql(string psIndexName, string psTableName, int plFlagBitMask)
	{
		if ((plFlagBitMask & modAppConstants.BM_ISPRIMARY).Equals(modAppConstants.BM_ISPRIMARY))
		{
			return "ALTER TABLE " + DBName(psTableName) + " DROP PRIMARY KEY";
		}
		return "DROP INDEX " + DBName(psIndexName) + " ON " + DBName(psTableName);
	}
		public string CreateKeySql()
		{
			// Do nothing, just the signature purpose
			return string.Empty;
		}
		public string DropKeySql()
		{
			// Do nothing, just the signature purpose
			return string.Empty;
		}

	public virtual string AlterColumnSql(string psTableName, string psColumnDetail)
	{
		return "ALTER TABLE " + DBName(psTableName) + " MODIFY COLUMN " + ColumnDefinition(psColumnDetail, null, true);
	}

	public string ModifyColumnSql(string psTableName, string psColumnDetail)
	{
		return AlterColumnSql(psTableName, psColumnDetail);
	}
	public virtual string RenameColumnSql(string psTableName, string psColumnName, string psNewColumnName, string psColumnDetail)
	{
		return "ALTER TABLE " + DBName(psTableName) + " CHANGE COLUMN " + DBName(psColumnName) + " " + ColumnDefinition(psColumnDetail, psNewColumnName, true);
	}

	public string CreateTableSql(string psTableName, string psColumns, string psIndexes)
	{
		System.Text.StringBuilder sbBuffer = new System.Text.StringBuilder();
		string[] lsIndicesDetail = null;
		string[] lsColumnDetailAttributes = null;

		foreach (string lsColumn in psColumns.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
		{
			sbBuffer.Append(", " + ColumnDefinition(lsColumn, null, true));
		}

		if (!string.IsNullOrEmpty(psIndexes))
		{
			foreach (string lsIndices in psIndexes.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
			{
				lsIndicesDetail = lsIndices.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
				lsColumnDetailAttributes = lsIndicesDetail[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				if (lsIndicesDetail.Length > 1 && !lsIndicesDetail[1].Length.Equals(0))
				{
					if (IsTrue(lsColumnDetailAttributes[2]))
					{
						sbBuffer.Append(", " + KeyClause(modAppConstants.BM_ISPRIMARY, lsColumnDetailAttributes[1]) + " (" + IndexColumnList(lsIndicesDetail[1]) + ")");
					}
					else if (IsTrue(lsColumnDetailAttributes[3]))
					{
						sbBuffer.Append(", " + KeyClause(modAppConstants.BM_ISUNIQUE, lsColumnDetailAttributes[1]) + " (" + IndexColumnList(lsIndicesDetail[1]) + ")");
					}
					else
					{
						sbBuffer.Append(", " + KeyClause(0, lsColumnDetailAttributes[1]) + " (" + IndexColumnList(lsIndicesDetail[1]) + ")");
					}
				}
			}
		}

		return "CREATE TABLE " + DBName(psTableName) + " (" + sbBuffer.ToString().Substring(2) + ")";
	}

	public string DropTableSql(string psTableName)
	{
		return "DROP TABLE " + DBName(psTableName);
	}

	public virtual string DropColumnSql(string psTableName, string psColumns)
	{
		string lsDropClause = string.Empty;

		foreach (string lsColumnName in psColumns.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
		{
			lsDropClause += ", DROP COLUMN " + DBName(lsColumnName);
		}
		return "ALTER TABLE " + DBName(psTableName) + lsDropClause.Substring(1);
	}

	public virtual string AddColumnSql(string psTableName, string psColumns)
	{
		string lsAddClause = string.Empty;

		foreach (string lsColumn in psColumns.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
		{
			lsAddClause += ", ADD COLUMN " + ColumnDefinition(lsColumn, null, true);
		}
		return "ALTER TABLE " + DBName(psTableName) + lsAddClause.Substring(1);
	}

		// DML
	public string DeleteSql(string psTableName)
	{
		return "DELETE FROM " + DBName(psTableName);
	}
	public string BulkInsertSql(string psTableName, string psColumnSet, string psValue, string psBlobValueSubstibute)
	{
		string lsRowToken = "%" + ((int)Convert.ToChar(';')).ToString("X");
		string lsPrefix = string.Empty;
		string lsRows = string.Empty;

		// Rows are separated by the token; a token inside a value was written as "%3%B".
		foreach (string lsRow in psValue.Split(new string[] { lsRowToken }, StringSplitOptions.RemoveEmptyEntries))
		{
			string lsInsert = InsertSql(psTableName, psColumnSet, lsRow.Replace("%3%B", lsRowToken), psBlobValueSubstibute);
			int liValuesPos = lsInsert.IndexOf(" VALUES (") + 8;
			lsPrefix = lsInsert.Substring(0, liValuesPos);
			lsRows += "," + lsInsert.Substring(liValuesPos);
		}
		return lsRows.Length.Equals(0) ? string.Empty : lsPrefix + lsRows.Substring(1);
	}

		public string InsertSql(string psTableName, string psColumnSet, string psValue, string psBlobValueSubstibute)
		{
			string lsSql = string.Empty;
			string[] lsColumn = null;
			string lsColumnName = string.Empty;
			DataTypeGroupEnum lOutputNeDataType = DataTypeGroupEnum.dtUnknown;
			string lsColumns = string.Empty;
			string[] lsValue = null;
			string lsValues = string.Empty;

			if (psColumnSet.Length != 0)
			{
				lsColumn = psColumnSet.Split(new string[] { "," }, StringSplitOptions.None);
				lsValue = psValue.Split(new string[] { "," }, StringSplitOptions.None);
				for (int i = lsColumn.GetLowerBound(0); i <= lsColumn.GetUpperBound(0); i++)
				{
					lOutputNeDataType = (DataTypeGroupEnum)int.Parse(lsColumn[i].Substring(0, System.Math.Min(2, lsColumn[i].Length)));
					lsColumnName = lsColumn[i].Substring(2);
					lsColumns += "," + DBName(lsColumnName);
					lsValues += "," + GetValue(lsValue[i], (int)lOutputNeDataType, psBlobValueSubstibute);
				}
				lsColumns = lsColumns.Substring(1);
				lsValues = lsValues.Substring(1);

				lsSql = "INSERT INTO " + DBName(psTableName) + " (" + lsColumns + ") VALUES (" + lsValues + ")";
			}

			return lsSql;
		}

		//DQL
		public string CriteriaClause(string psAlias, string psColumn, int plDataType, int plOperator, string psValue)
		{
			string lsRtnValue = string.Empty;

			switch ((DataTypeGroupEnum)plDataType)
			{
				case DataTypeGroupEnum.dtVarChar:
				case DataTypeGroupEnum.dtCharBLOB:
					lsRtnValue = GetStringCondition(psAlias, psColumn, plOperator, DecodeValue(psValue, (int)DataTypeGroupEnum.dtVarChar));
					break;
				case DataTypeGroupEnum.dtDouble:
				case DataTypeGroupEnum.dtSingle:
				case DataTypeGroupEnum.dtDecimal:
				case DataTypeGroupEnum.dtCurrency:
					lsRtnValue = GetDecimalCondition(psAlias, psColumn, plOperator, DecodeValue(psValue, plDataType));
					break;
				case DataTypeGroupEnum.dtInteger:
				case DataTypeGroupEnum.dtUnsignedInteger:
					lsRtnValue = GetIntegerCondition(psAlias, psColumn, plOperator, DecodeValue(psValue, plDataType));
					break;
				case DataTypeGroupEnum.dtDateTime:
					lsRtnValue = GetDateTimeCondition(psAlias, psColumn, plOperator, psValue);
					break;
				case DataTypeGroupEnum.dtDate:
					lsRtnValue = GetDateCondition(psAlias, psColumn, plOperator, psValue);
					break;
				case DataTypeGroupEnum.dtTime:
					lsRtnValue = GetTimeCondition(psAlias, psColumn, plOperator, psValue);
					break;
				case DataTypeGroupEnum.dtBoolean:
					lsRtnValue = GetBooleanCondition(psAlias, psColumn, plOperator, DecodeValue(psValue, plDataType));
					break;
			}
			return lsRtnValue;

		}

		public string SelectSql(string psTableName, string psColumnSet, string psFilter)
		{
			string lsSql = string.Empty;
			string lsColumns = string.Empty;

			if (psColumnSet.Length.Equals(0))
			{
				lsSql = "SELECT * FROM " + DBName(psTableName);
			}
			else
			{
				lsColumns = string.Join(",", Array.ConvertAll(psColumnSet.Split(','), DBName));

				lsSql = "SELECT " + lsColumns + " FROM " + DBName(psTableName);
			}

			if (psFilter.Length != 0)
			{
				lsSql += " WHERE " + psFilter;
			}

			return lsSql;
		}

		public string SelectByAttributeSql(string psTableName, string psColumnSet, string psAttributes, string psAttributeValue)
		{

			string lsSql = string.Empty;
			string[] lsColumns = null;
			string lsColumnName = string.Empty;
			DataTypeGroupEnum lOutputNeDataType = DataTypeGroupEnum.dtUnknown;
			string[] lsValue = null;
			string lsCriteria = string.Empty;

			if (psAttributes.Length != 0)
			{
				lsColumns = psAttributes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
				lsValue = psAttributeValue.Split(new string[] { "," }, StringSplitOptions.None);
				for (int i = 0; i <= lsColumns.GetUpperBound(0); i++)
				{
					lOutputNeDataType = (DataTypeGroupEnum)int.Parse(lsColumns[i].Substring(0, System.Math.Min(2, lsColumns[i].Length)));
					lsColumnName = lsColumns[i].Substring(2);
					if (string.Compare(lsValue[i], "null", true) == 0)
					{
						lsCriteria += " AND " + DBName(lsColumnName) + " IS NULL ";
					}
					else
					{
						lsCriteria += " AND " + DBName(lsColumnName) + " = " + GetValue(lsValue[i], (int)lOutputNeDataType, "NULL");
					}
				}
				lsCriteria = lsCriteria.Substring(5);

			}

			lsSql = SelectSql(psTableName, psColumnSet, lsCriteria);
			return lsSql;
		}

		public string UpdateByAttributeSql(string psTableName, string psColumnSet, string psValue, string psBlobValueSubstibute, string psAttributes, string psAttributeValue)
		{
			string lsUpdateSql = string.Empty;
			string[] lsColumns = null;
			string lsColumnName = string.Empty;
			DataTypeGroupEnum lOutputNeDataType = DataTypeGroupEnum.dtUnknown;
			string[] lsValue = null;
			string lsCriteria = string.Empty;
			string lsValues = string.Empty;

			if (psAttributes.Length != 0)
			{
				lsColumns = psAttributes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
				lsValue = psAttributeValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

				if (lsColumns.GetUpperBound(0).Equals(0))
				{
					lOutputNeDataType = (DataTypeGroupEnum)int.Parse(lsColumns[0].Substring(0, System.Math.Min(2, lsColumns[0].Length)));
					lsColumnName = lsColumns[0].Substring(2);
					if (string.Compare(psAttributeValue, "null", true) == 0)
					{
						lsCriteria = " " + DBName(lsColumnName) + " IS NULL ";
					}
					else if (lsValue.GetUpperBound(0).Equals(0))
					{
						lsValues = GetValue(lsValue[0], (int)lOutputNeDataType, psBlobValueSubstibute);
						lsCriteria = " " + DBName(lsColumnName) + " = " + lsValues;
					}
					else
					{
						for (int i = 0; i <= lsValue.GetUpperBound(0); i++)
						{
							lsValues += "," + GetValue(lsValue[i], (int)lOutputNeDataType, psBlobValueSubstibute);
						}
						lsValues = lsValues.Substring(1);
						lsCriteria = " " + DBName(lsColumnName) + " IN (" + lsValues + ")";
					}
				}
				else
				{
					for (int i = 0; i <= lsColumns.GetUpperBound(0); i++)
					{
						lOutputNeDataType = (DataTypeGroupEnum)int.Parse(lsColumns[i].Substring(0, System.Math.Min(2, lsColumns[i].Length)));
						lsColumnName = lsColumns[i].Substring(2);
						if (string.Compare(lsValue[i], "null", true) == 0)
						{
							lsCriteria += " AND " + DBName(lsColumnName) + " IS NULL ";
						}
						else
						{
							lsCriteria += " AND " + DBName(lsColumnName) + " = " + GetValue(lsValue[i], (int)lOutputNeDataType, psBlobValueSubstibute);
						}

					}
					lsCriteria = lsCriteria.Substring(5);
				}

				lsCriteria = " WHERE " + lsCriteria;

			}
			lsUpdateSql = this.UpdateSql(psTableName, psColumnSet, psValue, psBlobValueSubstibute) + lsCriteria;
			return lsUpdateSql;
		}

		public string UpdateSql(string psTableName, string psColumnSet, string psValue, string psBlobValueSubstibute)
		{
			string lsSql = string.Empty;
			string[] lsColumns = null;
			string lsColumnName = string.Empty;
			DataTypeGroupEnum lOutputNeDataType = DataTypeGroupEnum.dtUnknown;
			string[] lsValue = null;
			string lsUpdateList = string.Empty;

			if (psColumnSet.Length != 0)
			{
				lsColumns = psColumnSet.Split(new string[] { "," }, StringSplitOptions.None);
				lsValue = psValue.Split(new string[] { "," }, StringSplitOptions.None);
				for (int i = 0; i <= lsColumns.GetUpperBound(0); i++)
				{
					lOutputNeDataType = (DataTypeGroupEnum)int.Parse(lsColumns[i].Substring(0, System.Math.Min(2, lsColumns[i].Length)));
					lsColumnName = lsColumns[i].Substring(2);
					lsUpdateList += "," + DBName(lsColumnName) + " = " + GetValue(lsValue[i], (int)lOutputNeDataType, psBlobValueSubstibute);
				}

				lsUpdateList = lsUpdateList.Substring(1);
			}

			lsSql = " UPDATE " + DBName(psTableName) + " SET " + lsUpdateList;

			return lsSql;
		}

		public string CountSql(string psTableName)
		{
			string lsSql = string.Empty;
			lsSql = "SELECT COUNT(*) FROM " + DBName(psTableName);
			return lsSql;
		}

	protected virtual string GetDataType(DataTypeGroupEnum peDataTypeGroup, int plDataType, int plPrecision, int plScale, int plCharLen)
	{
		switch (peDataTypeGroup)
		{
			case DataTypeGroupEnum.dtVarChar:
				return "VARCHAR(" + (plCharLen.Equals(0) ? 255 : plCharLen) + ")";
			case DataTypeGroupEnum.dtCharBLOB:
				return "LONGTEXT";
			case DataTypeGroupEnum.dtInteger:
			case DataTypeGroupEnum.dtUnsignedInteger:
				string lsType = plPrecision > 10 ? "BIGINT" : (plPrecision > 5 || plPrecision.Equals(0)) ? "INT" : plPrecision > 3 ? "SMALLINT" : "TINYINT";
				return peDataTypeGroup == DataTypeGroupEnum.dtUnsignedInteger ? lsType + " UNSIGNED" : lsType;
			case DataTypeGroupEnum.dtSingle:
				return "FLOAT";
			case DataTypeGroupEnum.dtDouble:
				return "DOUBLE";
			case DataTypeGroupEnum.dtCurrency:
				return "DECIMAL(19,4)";
			case DataTypeGroupEnum.dtDecimal:
				return "DECIMAL(" + plPrecision + "," + plScale + ")";
			case DataTypeGroupEnum.dtDate:
				return "DATE";
			case DataTypeGroupEnum.dtTime:
				return "TIME";
			case DataTypeGroupEnum.dtDateTime:
				return "DATETIME";
			case DataTypeGroupEnum.dtBoolean:
				return "TINYINT(1)";
			case DataTypeGroupEnum.dtBinaryBLOB:
				return "LONGBLOB";
			default:
				return string.Empty;
		}
	}

	// A column detail (DbColumn.GetString): table, column, position, data type, data type group,
	// has default, default, precision, scale, character length, nullable. ALTER COLUMN of SQL Server takes no default.
	protected string ColumnDefinition(string psColumnDetail, string psNewColumnName, bool pbWithDefault)
	{
		string[] lsColumnDetail = psColumnDetail.Split(new string[] { "," }, StringSplitOptions.None);
		string lsDefinition = DBName(psNewColumnName ?? lsColumnDetail[1]) + " "
			+ GetDataType((DataTypeGroupEnum)int.Parse(lsColumnDetail[4]), int.Parse(lsColumnDetail[3]), int.Parse(lsColumnDetail[7]), int.Parse(lsColumnDetail[8]), int.Parse(lsColumnDetail[9]))
			+ (IsTrue(lsColumnDetail[10]) ? " NULL" : " NOT NULL");
		if (pbWithDefault && IsTrue(lsColumnDetail[5]) && !lsColumnDetail[6].Length.Equals(0))
		{
			lsDefinition += " DEFAULT " + lsColumnDetail[6];
		}
		return lsDefinition;
	}

	// A key of CREATE TABLE or ADD, by the flag mask of CreateIndexSql: 1 primary, 2 unique, 0 plain.
	protected virtual string KeyClause(int plFlagBitMask, string psIndexName)
	{
		if ((plFlagBitMask & modAppConstants.BM_ISPRIMARY).Equals(modAppConstants.BM_ISPRIMARY))
		{
			return "PRIMARY KEY";
		}
		return ((plFlagBitMask & modAppConstants.BM_ISUNIQUE).Equals(modAppConstants.BM_ISUNIQUE) ? "UNIQUE KEY " : "KEY ") + DBName(psIndexName);
	}

	protected virtual string DBName(string psName)
	{
		return "`" + psName + "`";
	}

	// Index columns come as "name<" (ascending) or "name>" (descending), separated by commas.
	string IndexColumnList(string psIdxColumns)
	{
		string lsColumns = string.Empty;
		foreach (string lsColumn in psIdxColumns.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string lsName = lsColumn.TrimEnd('<', '>');
			lsColumns += "," + DBName(lsName) + (lsColumn.EndsWith(">") ? " DESC" : "");
		}
		return lsColumns.Substring(1);
	}

	static bool IsTrue(string psFlag)
	{
		bool lbFlag;
		if (!bool.TryParse(psFlag, out lbFlag))
		{
			lbFlag = Convert.ToBoolean(int.Parse(psFlag));
		}
		return lbFlag;
	}

		string DecodeValue(string psValue, int peDataTypeGroup)
		{
			string lsRtnValue = string.Empty;

			if (string.Compare(psValue, "null", true) == 0)
			{
				return "NULL";
			}
			else
			{
				switch ((DataTypeGroupEnum)peDataTypeGroup)
				{
					case DataTypeGroupEnum.dtVarChar:
					case DataTypeGroupEnum.dtCharBLOB:
						lsRtnValue = moDecoder.DecodeString(psValue, "%2C", ",");
						break;
					case DataTypeGroupEnum.dtInteger:
					case DataTypeGroupEnum.dtUnsignedInteger:
						lsRtnValue = DBInteger(psValue);
						break;
					case DataTypeGroupEnum.dtDate:
						lsRtnValue = DBDate(moDecoder.DecodeDate(psValue));
						break;
					case DataTypeGroupEnum.dtTime:
						lsRtnValue = DBTime(moDecoder.DecodeDate(psValue));
						break;
					case DataTypeGroupEnum.dtDateTime:
						lsRtnValue = DBDateTime(moDecoder.DecodeDate(psValue));
						break;
					case DataTypeGroupEnum.dtBoolean:
						lsRtnValue = moDecoder.DecodeBoolean(psValue).ToString();
						break;
					case DataTypeGroupEnum.dtDouble:
						lsRtnValue = moDecoder.DecodeDouble(psValue).ToString();
						break;
					case DataTypeGroupEnum.dtSingle:
						lsRtnValue = moDecoder.DecodeSingle(psValue).ToString();
						break;
					case DataTypeGroupEnum.dtDecimal:
						lsRtnValue = moDecoder.DecodeDecimal(psValue).ToString();
						break;
					case DataTypeGroupEnum.dtCurrency:
						lsRtnValue = moDecoder.DecodeCurrency(psValue).ToString();
						break;
				}
			}
			return lsRtnValue;
		}

		string GetValue(string psValue, int peDataTypeGroup, string psBlobValueSubstibute)
		{
			string lsRtnValue = string.Empty;

			if (psValue.ToLower().Equals("null") && !peDataTypeGroup.Equals((int)DataTypeGroupEnum.dtCharBLOB) && !peDataTypeGroup.Equals((int)DataTypeGroupEnum.dtBinaryBLOB))
			{
				return "NULL";
			}
			else
			{
				switch ((DataTypeGroupEnum)peDataTypeGroup)
				{
					case DataTypeGroupEnum.dtVarChar:
						lsRtnValue = DBString(moDecoder.DecodeString(psValue, "%2C", ","), false, 255);
						break;
					case DataTypeGroupEnum.dtCharBLOB:
						if (!psBlobValueSubstibute.Equals("="))
						{
							lsRtnValue = psBlobValueSubstibute;
						}
						else if (string.Compare(psValue, "null", true) == 0)
						{
							lsRtnValue = "NULL";
						}
						else
						{
							lsRtnValue = DBString(moDecoder.DecodeString(psValue, "%2C", ","), true, 255);
						}
						break;
					case DataTypeGroupEnum.dtInteger:
					case DataTypeGroupEnum.dtUnsignedInteger:
						lsRtnValue = DBInteger(psValue);
						break;
					case DataTypeGroupEnum.dtDate:
						lsRtnValue = DBDate(moDecoder.DecodeDate(psValue));
						break;
					case DataTypeGroupEnum.dtTime:
						lsRtnValue = DBTime(moDecoder.DecodeDate(psValue));
						break;
					case DataTypeGroupEnum.dtDateTime:
						lsRtnValue = DBDateTime(moDecoder.DecodeDate(psValue));
						break;
					case DataTypeGroupEnum.dtBoolean:
						lsRtnValue = DBBool(moDecoder.DecodeBoolean(psValue));
						break;
					case DataTypeGroupEnum.dtDouble:
						lsRtnValue = DBNumber(moDecoder.DecodeDouble(psValue).ToString());
						break;
					case DataTypeGroupEnum.dtSingle:
						lsRtnValue = DBNumber(moDecoder.DecodeSingle(psValue).ToString());
						break;
					case DataTypeGroupEnum.dtDecimal:
						lsRtnValue = DBNumber(moDecoder.DecodeDecimal(psValue).ToString());
						break;
					case DataTypeGroupEnum.dtCurrency:
						lsRtnValue = DBNumber(moDecoder.DecodeCurrency(psValue).ToString());
						break;
					case DataTypeGroupEnum.dtBinaryBLOB:
						if (!psBlobValueSubstibute.Equals("="))
						{
							lsRtnValue = psBlobValueSubstibute;
						}
						else
						{
							lsRtnValue = "NULL";
						}
						break;
					case DataTypeGroupEnum.dtUnknown:
						break;
				}
			}
			return lsRtnValue;
		}

		private string DBInteger(string psValue)
		{
			string[] lsParts = psValue.Split(',');
			for (int i = 0; i < lsParts.Length; i++)
			{
				decimal ldValue;
				if (!decimal.TryParse(lsParts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out ldValue))
				{
					throw new FormatException("Invalid integer value: " + psValue);
				}
				lsParts[i] = ldValue.ToString(CultureInfo.InvariantCulture);
			}
			return string.Join(",", lsParts);
		}

	string DBBool(bool pbBoolean)
	{
		return pbBoolean ? "1" : "0";
	}

	protected virtual string DBDateTime(DateTime pdDateTime)
	{
		return pdDateTime.ToString(" \\'yyyy-MM-dd HH\\:mm\\:ss\\' ");
	}

	protected virtual string DBDate(DateTime pdDateTime)
	{
		return pdDateTime.ToString(" \\'yyyy-MM-dd\\' ");
	}

	protected virtual string DBTime(DateTime pdDateTime)
	{
		return pdDateTime.ToString("\\'HH\\:mm\\:ss\\'");
	}

		string DBNumber(string psNumberstr)
		{
			string lsNum = string.Empty;

			return psNumberstr.Trim().Replace(mrg.modGeneral.GetThousandSeparator(), "").Replace(mrg.modGeneral.GetDecimalSeparator(), ".");
		}

		protected string DBString(string psParameterValue, bool pbIsLargeText = false, int plLength = 255)
		{

			string sRet = string.Empty;

			if (string.IsNullOrEmpty(psParameterValue))
            {
				return DBQuote(string.Empty);
            }

			sRet = psParameterValue;

			sRet = sRet.Replace(((char)0000).ToString(), "");

			sRet = DBEscape(sRet);


			if (!pbIsLargeText)
			{
				if (sRet.Length > plLength)
				{
					sRet = sRet.Substring(0, plLength);
				}
			}

			// If it was a quote character and the slash was added to it. If you trim the 
			//last character you cause a bad thing to happen by leaving a trailing slash.
			if ((sRet.Length - sRet.TrimEnd('\'').Length) % 2 == 1)
			{
				sRet = sRet.Substring(0, sRet.Length - 1);
			}


			return DBQuote(sRet);
		}

		protected virtual string DBEscape(string psText)
		{
			return psText.Replace("'", "''").Replace("\\", "\\\\");
		}

		protected virtual string DBQuote(string psText)
		{
			return "'" + psText + "'";
		}

		// The bit of an integer column that a power of two names, for contains / does not contain.
		protected virtual string BitSql(string psColumn, string psValue)
		{
			return "(" + psColumn + " DIV " + psValue + ") MOD 2";
		}

		string GetStringCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;

			switch ((DbConditionOperatorEnum)plOperator)
			{
				case DbConditionOperatorEnum.dcoNull:
					lsCondition = psAlias + "." + DBName(psColumn) + " IS NULL ";
					break;
				case DbConditionOperatorEnum.dcoNotNull:
					lsCondition = psAlias + "." + DBName(psColumn) + " IS NOT NULL ";
					break;
				case DbConditionOperatorEnum.dcoBeginsWith:
					lsCondition = psAlias + "." + DBName(psColumn) + " LIKE " + DBString(psValue + "%");
					break;
				case DbConditionOperatorEnum.dcoDoesNotBeginWith:
					lsCondition = psAlias + "." + DBName(psColumn) + " NOT LIKE " + DBString(psValue + "%");
					break;
				case DbConditionOperatorEnum.dcoEndsWith:
					lsCondition = psAlias + "." + DBName(psColumn) + " LIKE " + DBString("%" + psValue);
					break;
				case DbConditionOperatorEnum.dcoDoesNotEndWith:
					lsCondition = psAlias + "." + DBName(psColumn) + " NOT LIKE " + DBString("%" + psValue);
					break;
				case DbConditionOperatorEnum.dcoContains:
					if (!psValue.Length.Equals(0))
					{
						lsCondition = psAlias + "." + DBName(psColumn) + " LIKE " + DBString("%" + psValue + "%");
					}
					else
					{
						lsCondition = psAlias + "." + DBName(psColumn) + " LIKE " + DBString("");
					}
					break;
				case DbConditionOperatorEnum.dcoDoesNotContain:
					if (!psValue.Length.Equals(0))
					{
						lsCondition = psAlias + "." + DBName(psColumn) + " NOT LIKE " + DBString("%" + psValue + "%");
					}
					else
					{
						lsCondition = psAlias + "." + DBName(psColumn) + " NOT LIKE " + DBString("");
					}
					break;
				case DbConditionOperatorEnum.dcoEqualto:
					lsCondition = psAlias + "." + DBName(psColumn) + " = " + DBString(psValue);
					break;
				case DbConditionOperatorEnum.dconotequalto:
					lsCondition = psAlias + "." + DBName(psColumn) + " <> " + DBString(psValue);
					break;
				default:
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, GetType().Name + ":GetStringCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
					break;
			}

			return lsCondition;
		}

		string GetDecimalCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;

			//Fix for the isue with Char operation always fetches and dsiplays records
			if (!psValue.Equals("NULL"))
			{
				switch ((DbConditionOperatorEnum)plOperator)
				{
					case DbConditionOperatorEnum.dcoNull:
						lsCondition = psAlias + "." + DBName(psColumn) + " IS NULL ";
						break;
					case DbConditionOperatorEnum.dcoNotNull:
						lsCondition = psAlias + "." + DBName(psColumn) + " IS NOT NULL ";
						break;
					case DbConditionOperatorEnum.dcoEqualto:
						lsCondition = psAlias + "." + DBName(psColumn) + " = " + psValue;
						break;
					case DbConditionOperatorEnum.dconotequalto:
						lsCondition = psAlias + "." + DBName(psColumn) + " <> " + psValue;
						break;
					case DbConditionOperatorEnum.dcoLessThan:
						lsCondition = psAlias + "." + DBName(psColumn) + " < " + psValue;
						break;
					case DbConditionOperatorEnum.dcoGreaterThan:
						lsCondition = psAlias + "." + DBName(psColumn) + " > " + psValue;
						break;
					case DbConditionOperatorEnum.dcoLessThanEqualTo:
						lsCondition = psAlias + "." + DBName(psColumn) + " <= " + psValue;
						break;
					case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
						lsCondition = psAlias + "." + DBName(psColumn) + " >= " + psValue;
						break;
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, GetType().Name + ":GetDecimalCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
						break;
				}

			}
			else
			{
				switch ((DbConditionOperatorEnum)plOperator)
				{
					case DbConditionOperatorEnum.dcoEqualto:
					case DbConditionOperatorEnum.dcoLessThanEqualTo:
					case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
					case DbConditionOperatorEnum.dcoNull:
						lsCondition = psAlias + "." + DBName(psColumn) + " IS NULL ";
						break;
					case DbConditionOperatorEnum.dconotequalto:
					case DbConditionOperatorEnum.dcoLessThan:
					case DbConditionOperatorEnum.dcoGreaterThan:
					case DbConditionOperatorEnum.dcoNotNull:
						lsCondition = psAlias + "." + DBName(psColumn) + " IS NOT NULL ";
						break;
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, GetType().Name + ":GetDecimalCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
						break;
				}
			}
			return lsCondition;
		}

		string GetIntegerCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;
			//Fix for the isue with Char operation always fetches and dsiplays records
			if (!psValue.Equals("NULL"))
			{
				switch ((DbConditionOperatorEnum)plOperator)
				{
					case DbConditionOperatorEnum.dcoNull:
						lsCondition = psAlias + "." + DBName(psColumn) + " IS NULL ";
						break;
					case DbConditionOperatorEnum.dcoNotNull:
						lsCondition = psAlias + "." + DBName(psColumn) + " IS NOT NULL ";
						break;
					case DbConditionOperatorEnum.dcoEqualto:
						lsCondition = psAlias + "." + DBName(psColumn) + " = " + psValue;
						break;
					case DbConditionOperatorEnum.dconotequalto:
						lsCondition = psAlias + "." + DBName(psColumn) + " <> " + psValue;
						break;
					case DbConditionOperatorEnum.dcoLessThan:
						lsCondition = psAlias + "." + DBName(psColumn) + " < " + psValue;
						break;
					case DbConditionOperatorEnum.dcoGreaterThan:
						lsCondition = psAlias + "." + DBName(psColumn) + " > " + psValue;
						break;
					case DbConditionOperatorEnum.dcoLessThanEqualTo:
						lsCondition = psAlias + "." + DBName(psColumn) + " <= " + psValue;
						break;
					case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
						lsCondition = psAlias + "." + DBName(psColumn) + " >= " + psValue;
						break;
					case DbConditionOperatorEnum.dcoContains:
						lsCondition = BitSql(psAlias + "." + DBName(psColumn), psValue) + " = 1 ";
						break;
					case DbConditionOperatorEnum.dcoDoesNotContain:
						lsCondition = BitSql(psAlias + "." + DBName(psColumn), psValue) + " = 0 ";
						break;
					case DbConditionOperatorEnum.dcoIn:
						lsCondition = psAlias + "." + DBName(psColumn) + " IN (" + psValue + ")";
						break;
					case DbConditionOperatorEnum.dcoNotIn:
						lsCondition = psAlias + "." + DBName(psColumn) + " NOT IN (" + psValue + ")";
						break;
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, GetType().Name + ":GetIntegerCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
						break;
				}
			}
			else
			{
				switch ((DbConditionOperatorEnum)plOperator)
				{
					case DbConditionOperatorEnum.dcoEqualto:
					case DbConditionOperatorEnum.dcoLessThanEqualTo:
					case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
					case DbConditionOperatorEnum.dcoNull:
						lsCondition = psAlias + "." + DBName(psColumn) + " IS NULL ";
						break;
					case DbConditionOperatorEnum.dconotequalto:
					case DbConditionOperatorEnum.dcoLessThan:
					case DbConditionOperatorEnum.dcoGreaterThan:
					case DbConditionOperatorEnum.dcoNotNull:
						lsCondition = psAlias + "." + DBName(psColumn) + " IS NOT NULL ";
						break;
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, GetType().Name + ":GetIntegerCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
						break;
				}
			}
			return lsCondition;
		}

		string GetDateTimeCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;
			DateTime ldParameterDate1 = DateTime.FromOADate(0);
			DateTime ldPeriodStartDate = DateTime.FromOADate(0);
			DateTime ldPeriodEndDate = DateTime.FromOADate(0);
			string lsFilterStartDate = string.Empty;
			string lsFilterEndDate = string.Empty;

			if (!psValue.Equals("NULL"))
			{
				ldParameterDate1 = moDecoder.DecodeDate(psValue);
			}

			switch ((DbConditionOperatorEnum)plOperator)
			{
				case DbConditionOperatorEnum.dcoNotNull:
					lsCondition = psAlias + "." + DBName(psColumn) + " IS NOT NULL ";
					break;
				case DbConditionOperatorEnum.dcoNull:
					lsCondition = psAlias + "." + DBName(psColumn) + " IS NULL ";
					break;
				case DbConditionOperatorEnum.dcoYesterday:
					ldPeriodStartDate = DateTime.Today.AddDays(-1);
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoToday:
					ldPeriodStartDate = DateTime.Today;
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoTomorrow:
					ldPeriodStartDate = DateTime.Today.AddDays(1);
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextSevenDays:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddDays(7);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastSevenDays:
					ldPeriodEndDate = DateTime.Now;
					ldPeriodStartDate = ldPeriodEndDate.AddDays(-7);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextWeek:
					ldPeriodStartDate = DateTime.Today.AddDays(NUMBER_OF_DAYS_IN_WEEK - (int)DateTime.Today.DayOfWeek + 1);
					ldPeriodEndDate = ldPeriodStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastWeek:
					ldPeriodStartDate = DateTime.Today.AddDays(-1 * (int)DateTime.Today.DayOfWeek);
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(-1);
					ldPeriodStartDate = ldPeriodStartDate.AddDays(-7); // For US WEEK start with sunday add 

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoThisWeek:
					// for US WEEK start Adding 1 for sunday, for ROW we need to remove 1 akaa +2
					ldPeriodStartDate = DateTime.Today.AddDays(1 - (int)DateTime.Today.DayOfWeek);
					ldPeriodEndDate = ldPeriodStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;

				case DbConditionOperatorEnum.dcoThisMonth:
					ldPeriodStartDate = DateTime.Today.AddDays(1 - DateTime.Today.Day);
					ldPeriodEndDate = ldPeriodStartDate.AddMonths(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastMonth:
					ldPeriodStartDate = DateTime.Today.AddDays(1 - DateTime.Today.Day);
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(-1);
					ldPeriodStartDate = ldPeriodStartDate.AddMonths(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextMonth:
					ldPeriodStartDate = DateTime.Today.AddMonths(1);
					ldPeriodStartDate = ldPeriodStartDate.AddDays(1 - ldPeriodStartDate.Day);
					ldPeriodEndDate = ldPeriodStartDate.AddMonths(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoThisYear:
					ldPeriodStartDate = new DateTime(DateTime.Now.Year, 1, 1);
					ldPeriodEndDate = ldPeriodStartDate.AddYears(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastYear:
					ldPeriodStartDate = new DateTime(DateTime.Now.Year - 1, 1, 1);
					ldPeriodEndDate = ldPeriodStartDate.AddYears(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextYear:
					ldPeriodStartDate = new DateTime(DateTime.Now.Year + 1, 1, 1);
					ldPeriodEndDate = ldPeriodStartDate.AddYears(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXDays:
					ldPeriodEndDate = DateTime.Now;
					ldPeriodStartDate = ldPeriodEndDate.AddDays((-1 * Convert.ToInt32(ldParameterDate1.ToOADate())));

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXDays:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddDays((Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXWeeks:
					ldPeriodStartDate = DateTime.Today.AddDays(-7 * (Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodStartDate = ldPeriodStartDate.AddDays(1 - ((int)DateTime.Today.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
					ldPeriodEndDate = DateTime.Now;

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXWeeks:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddDays(7 * (Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodEndDate = ldPeriodEndDate.AddDays(-1 * ((int)ldPeriodEndDate.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXMonths:
					ldPeriodStartDate = DateTime.Now.AddMonths((-1 * Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodStartDate = ldPeriodStartDate.AddDays(1 - ldPeriodStartDate.Day);
					ldPeriodEndDate = DateTime.Now;

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXMonths:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddMonths((Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodEndDate = ldPeriodEndDate.AddDays(1 - ldPeriodEndDate.Day);
					ldPeriodEndDate = ldPeriodEndDate.AddMonths(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXYears:
					ldPeriodStartDate = new DateTime(DateTime.Today.Year - Convert.ToInt32(ldParameterDate1.ToOADate()), 1, 1);
					ldPeriodEndDate = DateTime.Now;

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXYears:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = new DateTime(DateTime.Today.Year + Convert.ToInt32(ldParameterDate1.ToOADate()) + 1, 1, 1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXHours:
					ldPeriodEndDate = DateTime.Now;
					ldPeriodStartDate = ldPeriodEndDate.AddHours((-1 * Convert.ToInt32(ldParameterDate1.ToOADate())));

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXHours:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddHours((Convert.ToInt32(ldParameterDate1.ToOADate())));

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLessThan:
				case DbConditionOperatorEnum.dcoBefore:
					lsFilterEndDate = DBDateTime(ldParameterDate1);
					lsCondition = psAlias + "." + DBName(psColumn) + " < " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoGreaterThan:
				case DbConditionOperatorEnum.dcoAfter:
					lsFilterEndDate = DBDateTime(ldParameterDate1);
					lsCondition = psAlias + "." + DBName(psColumn) + " > " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoEqualto:
				case DbConditionOperatorEnum.dcoOn:
					ldPeriodStartDate = ldParameterDate1;
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLessThanEqualTo:
				case DbConditionOperatorEnum.dcoOnOrBefore:
					lsFilterEndDate = DBDateTime(ldParameterDate1);
					lsCondition = psAlias + "." + DBName(psColumn) + " <= " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
				case DbConditionOperatorEnum.dcoOnOrAfter:
					lsFilterEndDate = DBDateTime(ldParameterDate1);
					lsCondition = psAlias + "." + DBName(psColumn) + " >= " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dconotequalto:
					ldPeriodStartDate = ldParameterDate1;
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " NOT BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				default:
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, GetType().Name + ":GetDateTimeCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
					break;
			}
			return lsCondition;
		}

		string GetDateCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;
			DateTime ldParameterDate1 = DateTime.FromOADate(0);
			DateTime ldPeriodStartDate = DateTime.FromOADate(0);
			DateTime ldPeriodEndDate = DateTime.FromOADate(0);
			string lsFilterStartDate = string.Empty;
			string lsFilterEndDate = string.Empty;

			if (!psValue.Equals("NULL"))
			{
				ldParameterDate1 = moDecoder.DecodeDate(psValue);
			}

			switch ((DbConditionOperatorEnum)plOperator)
			{
				case DbConditionOperatorEnum.dcoNotNull:
					lsCondition = psAlias + "." + DBName(psColumn) + " IS NOT NULL ";
					break;
				case DbConditionOperatorEnum.dcoNull:
					lsCondition = psAlias + "." + DBName(psColumn) + " IS NULL ";
					break;
				case DbConditionOperatorEnum.dcoYesterday:
					ldPeriodStartDate = DateTime.Today.AddDays(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + "." + DBName(psColumn) + " = " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoToday:
					ldPeriodStartDate = DateTime.Today;

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + "." + DBName(psColumn) + " = " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoTomorrow:
					ldPeriodStartDate = DateTime.Today.AddDays(1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + "." + DBName(psColumn) + " = " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoNextSevenDays:
					ldPeriodStartDate = DateTime.Today;
					ldPeriodEndDate = ldPeriodStartDate.AddDays(7);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastSevenDays:
					ldPeriodEndDate = DateTime.Today;
					ldPeriodStartDate = ldPeriodEndDate.AddDays(-7);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);
					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextWeek:
					ldPeriodStartDate = DateTime.Today.AddDays(NUMBER_OF_DAYS_IN_WEEK - (int)DateTime.Today.DayOfWeek + (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
					ldPeriodEndDate = ldPeriodStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastWeek:
					ldPeriodStartDate = DateTime.Today.AddDays(-1 * ((int)DateTime.Today.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
					ldPeriodEndDate = ldPeriodStartDate.AddDays(-1);
					ldPeriodStartDate = ldPeriodStartDate.AddDays(-7); // For US WEEK start with sunday add 

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoThisWeek:
					ldPeriodStartDate = DateTime.Today.AddDays(-1 * ((int)DateTime.Today.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
					ldPeriodEndDate = ldPeriodStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoThisMonth:
					ldPeriodStartDate = DateTime.Today.AddDays(1 - DateTime.Today.Day);
					ldPeriodEndDate = ldPeriodStartDate.AddMonths(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastMonth:
					ldPeriodStartDate = DateTime.Today.AddDays(1 - DateTime.Today.Day);
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(-1);
					ldPeriodStartDate = ldPeriodStartDate.AddMonths(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextMonth:
					ldPeriodStartDate = DateTime.Now.AddMonths(1);
					ldPeriodStartDate = ldPeriodStartDate.AddDays(1 - ldPeriodStartDate.Day);
					ldPeriodEndDate = ldPeriodStartDate.AddMonths(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoThisYear:
					ldPeriodStartDate = new DateTime(DateTime.Now.Year, 1, 1);
					ldPeriodEndDate = ldPeriodStartDate.AddYears(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastYear:
					ldPeriodStartDate = new DateTime(DateTime.Now.Year - 1, 1, 1);
					ldPeriodEndDate = ldPeriodStartDate.AddYears(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextYear:
					ldPeriodStartDate = new DateTime(DateTime.Now.Year + 1, 1, 1);
					ldPeriodEndDate = ldPeriodStartDate.AddYears(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXDays:
					ldPeriodEndDate = DateTime.Now;
					ldPeriodStartDate = ldPeriodEndDate.AddDays((-1 * Convert.ToInt32(ldParameterDate1.ToOADate())));

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXDays:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddDays((Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(86399);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXWeeks:
					ldPeriodStartDate = DateTime.Today.AddDays(-7 * (Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodStartDate = ldPeriodStartDate.AddDays(1 - ((int)ldPeriodStartDate.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
					ldPeriodEndDate = DateTime.Now;

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXWeeks:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddDays(7 * (Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodEndDate = ldPeriodEndDate.AddDays(-1 * ((int)ldPeriodEndDate.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXMonths:
					ldPeriodStartDate = DateTime.Now.AddMonths((-1 * Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodStartDate = ldPeriodStartDate.AddDays(1 - ldPeriodStartDate.Day);
					ldPeriodEndDate = DateTime.Now;

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXMonths:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddMonths((Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodEndDate = ldPeriodEndDate.AddDays(1 - ldPeriodEndDate.Day);
					ldPeriodEndDate = ldPeriodEndDate.AddMonths(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXYears:
					ldPeriodStartDate = new DateTime(DateTime.Today.Year - Convert.ToInt32(ldParameterDate1.ToOADate()), 1, 1);
					ldPeriodEndDate = DateTime.Now;

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXYears:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = new DateTime(DateTime.Today.Year + Convert.ToInt32(ldParameterDate1.ToOADate()) + 1, 1, 1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLessThan:
				case DbConditionOperatorEnum.dcoBefore:
					ldPeriodStartDate = DateTime.Parse(ldParameterDate1.ToString());

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + "." + DBName(psColumn) + " < " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoGreaterThan:
				case DbConditionOperatorEnum.dcoAfter:
					ldPeriodStartDate = DateTime.Parse(ldParameterDate1.ToString());

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + "." + DBName(psColumn) + " > " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoEqualto:
				case DbConditionOperatorEnum.dcoOn:
					ldPeriodStartDate = DateTime.Parse(ldParameterDate1.ToString());

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + "." + DBName(psColumn) + " = " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoLessThanEqualTo:
				case DbConditionOperatorEnum.dcoOnOrBefore:
					ldPeriodStartDate = DateTime.Parse(ldParameterDate1.ToString());

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + "." + DBName(psColumn) + " <= " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
				case DbConditionOperatorEnum.dcoOnOrAfter:
					ldPeriodStartDate = DateTime.Parse(ldParameterDate1.ToString());

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + "." + DBName(psColumn) + " >= " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dconotequalto:
					ldPeriodStartDate = DateTime.Parse(ldParameterDate1.ToString());

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + "." + DBName(psColumn) + " <> " + lsFilterStartDate;
					break;
				default:
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, GetType().Name + ":GetDateCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
					break;
			}
			return lsCondition;
		}

		string GetTimeCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;
			DateTime ldTime = DateTime.FromOADate(0);
			string lsTime = string.Empty;
			DateTime ldStartTime = DateTime.FromOADate(0);
			DateTime ldEndTime = DateTime.FromOADate(0);
			string lsStartTime = string.Empty;
			string lsEndTime = string.Empty;

			if (!psValue.Equals("NULL"))
			{
				ldTime = moDecoder.DecodeDate(psValue);
				lsTime = DBTime(ldTime);

				switch ((DbConditionOperatorEnum)plOperator)
				{
					case DbConditionOperatorEnum.dcoNull:
						lsCondition = psAlias + "." + DBName(psColumn) + " IS NULL ";
						break;
					case DbConditionOperatorEnum.dcoNotNull:
						lsCondition = psAlias + "." + DBName(psColumn) + " IS NOT NULL ";
						break;
					case DbConditionOperatorEnum.dcoEqualto:
					case DbConditionOperatorEnum.dcoOn:
						lsCondition = psAlias + "." + DBName(psColumn) + " = " + lsTime;
						break;
					case DbConditionOperatorEnum.dconotequalto:
						lsCondition = psAlias + "." + DBName(psColumn) + " <> " + lsTime;
						break;
					case DbConditionOperatorEnum.dcoLessThan:
					case DbConditionOperatorEnum.dcoBefore:
						lsCondition = psAlias + "." + DBName(psColumn) + " < " + lsTime;
						break;
					case DbConditionOperatorEnum.dcoGreaterThan:
					case DbConditionOperatorEnum.dcoAfter:
						lsCondition = psAlias + "." + DBName(psColumn) + " > " + lsTime;
						break;
					case DbConditionOperatorEnum.dcoLessThanEqualTo:
					case DbConditionOperatorEnum.dcoOnOrBefore:
						lsCondition = psAlias + "." + DBName(psColumn) + " <= " + lsTime;
						break;
					case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
					case DbConditionOperatorEnum.dcoOnOrAfter:
						lsCondition = psAlias + "." + DBName(psColumn) + " >= " + lsTime;
						break;
					case DbConditionOperatorEnum.dcoLastXHours:
						ldEndTime = DateTime.Now;
						ldStartTime = ldEndTime.AddHours((-1 * Convert.ToInt32(ldTime.ToOADate())));

						lsStartTime = DBTime(ldStartTime);
						lsEndTime = DBTime(ldEndTime);

						lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsStartTime + " AND " + lsEndTime;
						break;
					case DbConditionOperatorEnum.dcoNextXHours:
						ldStartTime = DateTime.Now;
						ldEndTime = ldStartTime.AddHours((Convert.ToInt32(ldTime.ToOADate())));

						lsStartTime = DBTime(ldStartTime);
						lsEndTime = DBTime(ldEndTime);

						lsCondition = psAlias + "." + DBName(psColumn) + " BETWEEN " + lsStartTime + " AND " + lsEndTime;
						break;
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, GetType().Name + ":GetTimeCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
						break;
				}
			}
			else
			{
				switch ((DbConditionOperatorEnum)plOperator)
				{
					case DbConditionOperatorEnum.dcoEqualto:
					case DbConditionOperatorEnum.dcoLessThanEqualTo:
					case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
					case DbConditionOperatorEnum.dcoNull:
						lsCondition = psAlias + "." + DBName(psColumn) + " IS NULL ";
						break;
					case DbConditionOperatorEnum.dconotequalto:
					case DbConditionOperatorEnum.dcoLessThan:
					case DbConditionOperatorEnum.dcoGreaterThan:
					case DbConditionOperatorEnum.dcoNotNull:
						lsCondition = psAlias + "." + DBName(psColumn) + " IS NOT NULL ";
						break;
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, GetType().Name + ":GetTimeCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
						break;
				}
			}

			return lsCondition;
		}

		string GetBooleanCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;
			switch ((DbConditionOperatorEnum)plOperator)
			{
				case DbConditionOperatorEnum.dcoNotNull:
					lsCondition = psAlias + "." + DBName(psColumn) + " IS NOT NULL ";
					break;
				case DbConditionOperatorEnum.dcoNull:
					lsCondition = psAlias + "." + DBName(psColumn) + " IS NULL ";
					break;
				case DbConditionOperatorEnum.dcoEqualto:
					lsCondition = psAlias + "." + DBName(psColumn) + " = " + psValue;
					break;
				case DbConditionOperatorEnum.dconotequalto:
					lsCondition = psAlias + "." + DBName(psColumn) + "<> " + psValue;
					break;
				default:
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, GetType().Name + ":GetBooleanCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
					break;
			}
			return lsCondition;
		}
	}
}
