/*
 * Builds the SQL Server dialect of the migrator's SQL: DDL for databases, tables, columns and
 * indexes, and the DML and criteria that DbCatalog and DbConditionBuilder run through a DbMsSqlDB
 * session. Values arrive in the generic text form (DbGenericEncoder) and are written as T-SQL
 * literals. The code both dialects share is DbMySqlSQLBuilder's; this class overrides what differs.
 */
using System;

namespace mrg
{
	public class DbMsSqlSQLBuilder: DbMySqlSQLBuilder
	{
		public override string InlineCommentDelimiter()
		{
			return "--";
		}

		public override string DropIndexSql(string psIndexName, string psTableName, int plFlagBitMask)
		{
			if ((plFlagBitMask & modAppConstants.BM_ISPRIMARY).Equals(modAppConstants.BM_ISPRIMARY))
			{
				return "ALTER TABLE " + DBName(psTableName) + " DROP CONSTRAINT " + DBName(psIndexName);
			}
			return base.DropIndexSql(psIndexName, psTableName, plFlagBitMask);
		}

		public override string AlterColumnSql(string psTableName, string psColumnDetail)
		{
			return "ALTER TABLE " + DBName(psTableName) + " ALTER COLUMN " + ColumnDefinition(psColumnDetail, null, false);
		}

		public override string RenameColumnSql(string psTableName, string psColumnName, string psNewColumnName, string psColumnDetail)
		{
			return "EXEC sp_rename " + DBString(psTableName + "." + psColumnName) + ", " + DBString(psNewColumnName) + ", 'COLUMN'";
		}

		public override string DropColumnSql(string psTableName, string psColumns)
		{
			string lsDropClause = string.Empty;

			foreach (string lsColumnName in psColumns.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
			{
				lsDropClause += ", " + DBName(lsColumnName);
			}
			return "ALTER TABLE " + DBName(psTableName) + " DROP COLUMN " + lsDropClause.Substring(2);
		}

		public override string AddColumnSql(string psTableName, string psColumns)
		{
			string lsAddClause = string.Empty;

			foreach (string lsColumn in psColumns.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
			{
				lsAddClause += ", " + ColumnDefinition(lsColumn, null, true);
			}
			return "ALTER TABLE " + DBName(psTableName) + " ADD " + lsAddClause.Substring(2);
		}

		protected override string GetDataType(DataTypeGroupEnum peDataTypeGroup, int plDataType, int plPrecision, int plScale, int plCharLen)
		{
			switch (peDataTypeGroup)
			{
				case DataTypeGroupEnum.dtVarChar:
					return "NVARCHAR(" + (plCharLen.Equals(0) ? 255 : plCharLen) + ")";
				case DataTypeGroupEnum.dtCharBLOB:
					return "NTEXT";
				case DataTypeGroupEnum.dtUnsignedInteger:
					return base.GetDataType(DataTypeGroupEnum.dtInteger, plDataType, plPrecision, plScale, plCharLen);
				case DataTypeGroupEnum.dtSingle:
					return "REAL";
				case DataTypeGroupEnum.dtDouble:
					return "FLOAT";
				case DataTypeGroupEnum.dtCurrency:
					return "MONEY";
				case DataTypeGroupEnum.dtDate:
				case DataTypeGroupEnum.dtTime:
					return "DATETIME";
				case DataTypeGroupEnum.dtBoolean:
					return "BIT";
				case DataTypeGroupEnum.dtBinaryBLOB:
					return "IMAGE";
				default:
					return base.GetDataType(peDataTypeGroup, plDataType, plPrecision, plScale, plCharLen);
			}
		}

		protected override string KeyClause(int plFlagBitMask, string psIndexName)
		{
			if ((plFlagBitMask & 3).Equals(0))
			{
				return "INDEX " + DBName(psIndexName);
			}
			return "CONSTRAINT " + DBName(psIndexName) + ((plFlagBitMask & modAppConstants.BM_ISPRIMARY).Equals(modAppConstants.BM_ISPRIMARY) ? " PRIMARY KEY" : " UNIQUE");
		}

		protected override string DBName(string psName)
		{
			return "[" + psName + "]";
		}

		protected override string DBDateTime(DateTime pdDateTime)
		{
			return pdDateTime.ToString(" \\'yyyyMMdd HH\\:mm\\:ss\\' ");
		}

		protected override string DBDate(DateTime pdDateTime)
		{
			return pdDateTime.ToString(" \\'yyyyMMdd\\' ");
		}

		protected override string DBTime(DateTime pdDateTime)
		{
			return pdDateTime.ToString("\\'18991230 HH\\:mm\\:ss\\'");
		}

		protected override string DBEscape(string psText)
		{
			return psText.Replace("'", "''");
		}

		protected override string DBQuote(string psText)
		{
			return "N'" + psText + "'";
		}

		protected override string BitSql(string psColumn, string psValue)
		{
			return "(" + psColumn + " / " + psValue + ") % 2";
		}
	}
}
