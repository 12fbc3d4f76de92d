using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using mrg;
using Xunit;

namespace MrgTests
{
    /// <summary>
    /// Two MariaDB databases made for the tests (source and target, same table layout), reached as
    /// renvevex's CDataDBCompact reaches them: through DbCatalog on the ODBC driver "RENRATO-MySQL Unicode".
    /// The server comes from MRG_TEST_DB_HOST (default 127.0.0.1), login renrato/renrato.
    /// </summary>
    public sealed class MariaDbFixture : IDisposable
    {
        public static readonly string Host = Environment.GetEnvironmentVariable("MRG_TEST_DB_HOST") ?? "127.0.0.1";
        public readonly string Source = "mrgtest_src_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly string Target = "mrgtest_trg_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly string Empty = "mrgtest_new_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        public static readonly DateTime Since = new DateTime(2024, 1, 1);

        const string TableDdl = "CREATE TABLE tblItem (ItemID INT NOT NULL, Name VARCHAR(50) NOT NULL, CreatedDate DATETIME NULL, " +
                                "Notes LONGTEXT NULL, IsActive TINYINT(1) NOT NULL, PRIMARY KEY (ItemID), KEY IX_Name (Name))";

        public MariaDbFixture()
        {
            foreach (string lsDb in new[] { Source, Target })
            {
                Run(null, "CREATE DATABASE " + lsDb);
                Run(lsDb, TableDdl);
            }
            Run(null, "CREATE DATABASE " + Empty);
            // rows older and newer than Since; values with a comma, a quote and a null
            Insert(Source, 1, "alpha", new DateTime(2023, 6, 1, 8, 30, 0), "old row", true);
            Insert(Source, 2, "beta, gamma", new DateTime(2024, 3, 2, 9, 15, 5), null, false);
            Insert(Source, 3, "o'brien", new DateTime(2024, 5, 6, 23, 59, 59), "line one; line two", true);
        }

        public static string OdbcConnectionString(string psDb)
        {
            return "Driver=RENRATO-MySQL Unicode;SERVER=" + Host + ";DATABASE=" + (psDb ?? "mysql") + ";UID=renrato;PASSWORD=renrato;PORT=3306;OPTION=3;";
        }

        public string CatalogAttributes(string psDb)
        {
            return "dbtype=mysql;dblocation=" + Host + ";dbname=" + psDb + ";username=renrato;password=renrato;port=3306";
        }

        public static void Run(string psDb, string psSQL, params object[] paValues)
        {
            using (var loConn = new OdbcConnection(OdbcConnectionString(psDb)))
            {
                loConn.Open();
                using (var loCmd = new OdbcCommand(psSQL, loConn))
                {
                    foreach (object loValue in paValues)
                        loCmd.Parameters.Add(new OdbcParameter { Value = loValue ?? DBNull.Value });
                    loCmd.ExecuteNonQuery();
                }
            }
        }

        public static DataTable Query(string psDb, string psSQL)
        {
            using (var loConn = new OdbcConnection(OdbcConnectionString(psDb)))
            using (var loAdapter = new OdbcDataAdapter(psSQL, loConn))
            {
                var loRS = new DataTable();
                loAdapter.Fill(loRS);
                return loRS;
            }
        }

        static void Insert(string psDb, int plId, string psName, DateTime ptCreated, string psNotes, bool pbActive)
        {
            Run(psDb, "INSERT INTO tblItem (ItemID, Name, CreatedDate, Notes, IsActive) VALUES (?, ?, ?, ?, ?)",
                plId, psName, ptCreated, psNotes, pbActive ? 1 : 0);
        }

        public void Dispose()
        {
            foreach (string lsDb in new[] { Source, Target, Empty })
            {
                try { Run(null, "DROP DATABASE IF EXISTS " + lsDb); } catch (OdbcException) { }
            }
        }
    }

    public class DbCatalogTests : IClassFixture<MariaDbFixture>
    {
        readonly MariaDbFixture moDb;

        public DbCatalogTests(MariaDbFixture poDb)
        {
            moDb = poDb;
        }

        DbCatalog Open(string psDb)
        {
            var loCatalog = new DbCatalog();
            loCatalog.Init(moDb.CatalogAttributes(psDb));
            return loCatalog;
        }

        [Fact]
        public void Init_ReadsTablesColumnsAndIndexes()
        {
            DbCatalog loCatalog = Open(moDb.Source);

            Assert.Equal(moDb.Source, loCatalog.Name);
            Assert.True(loCatalog.Tables().Exist("tblItem"));
            Assert.False(loCatalog.Tables().Exist("tblMissing"));

            DbColumns loColumns = loCatalog.Tables().Item("tblItem").Columns;
            Assert.Equal(5, loColumns.Count);
            DbColumn loName = loColumns.Item("Name");
            Assert.Equal((int)DataTypeGroupEnum.dtVarChar, loName.DataTypeGroup);
            Assert.Equal(50, loName.MaxCharLength);
            Assert.Equal(0, loName.IsNullable);
            Assert.Equal((int)DataTypeGroupEnum.dtCharBLOB, loColumns.Item("Notes").DataTypeGroup);
            Assert.Equal(-1, loColumns.Item("Notes").IsNullable);
            Assert.Equal((int)DataTypeGroupEnum.dtDateTime, loColumns.Item("CreatedDate").DataTypeGroup);
            Assert.Equal((int)DataTypeGroupEnum.dtBoolean, loColumns.Item("IsActive").DataTypeGroup);

            var laIndexes = new Dictionary<string, DbIndex>();
            foreach (DbIndex loIndex in loCatalog.Tables().Item("tblItem").Indexes)
                laIndexes[loIndex.IndexName] = loIndex;
            Assert.True(laIndexes["PRIMARY"].PrimaryKey);
            Assert.False(laIndexes["IX_Name"].PrimaryKey);
            Assert.False(laIndexes["IX_Name"].Unique);
            var laColumns = new List<string>();
            foreach (DbIdxColumn loColumn in laIndexes["IX_Name"].Columns)
                laColumns.Add(loColumn.ColumnName + ":" + loColumn.SortOrder);
            Assert.Equal(new[] { "Name:soAscending" }, laColumns);
        }

        [Fact]
        public void Init_TableWithoutPrimaryKey_HasNoPrimaryIndexAndKeepsNullableColumn()
        {
            string lsDb = "mrgtest_nok_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            MariaDbFixture.Run(null, "CREATE DATABASE " + lsDb);
            try
            {
                MariaDbFixture.Run(lsDb, "CREATE TABLE tblNote (Code VARCHAR(10) NULL, Body VARCHAR(50) NULL, KEY (Code))");
                DbTable loTable = Open(lsDb).Tables().Item("tblNote");

                foreach (DbIndex loIndex in loTable.Indexes)
                    Assert.False(loIndex.PrimaryKey);
                Assert.Equal(-1, loTable.Columns.Item("Code").IsNullable);
            }
            finally
            {
                MariaDbFixture.Run(null, "DROP DATABASE IF EXISTS " + lsDb);
            }
        }

        [Fact]
        public void ImportTable_CreatesTableWithColumnsAndIndexes()
        {
            DbCatalog loSource = Open(moDb.Source);
            DbCatalog loEmpty = Open(moDb.Empty);

            loEmpty.ImportTable(loSource.Tables().Item("tblItem"));

            Assert.True(loEmpty.Tables().Exist("tblItem"));
            DbColumns loColumns = loEmpty.Tables().Item("tblItem").Columns;
            Assert.Equal(5, loColumns.Count);
            Assert.Equal(50, loColumns.Item("Name").MaxCharLength);
            Assert.Equal((int)DataTypeGroupEnum.dtCharBLOB, loColumns.Item("Notes").DataTypeGroup);
            Assert.Equal((int)DataTypeGroupEnum.dtBoolean, loColumns.Item("IsActive").DataTypeGroup);
            var laIndexes = new List<string>();
            foreach (DbIndex loIndex in loEmpty.Tables().Item("tblItem").Indexes)
                laIndexes.Add(loIndex.IndexName + ":" + loIndex.PrimaryKey + ":" + loIndex.Unique);
            laIndexes.Sort();
            Assert.Equal(new[] { "IX_Name:False:False", "PRIMARY:True:True" }, laIndexes);
        }

        // A query on tblItem with one literal condition.
        static DbQuery ItemQuery(string psAttribute, DbConditionOperatorEnum peOperator, DataTypeGroupEnum peType, object pvValue)
        {
            var loQuery = new DbQuery();
            loQuery.TableName = "tblItem";
            var loExpr = new DbConditionExpression();
            var loCondition = new DbCondition();
            loCondition.AttributeName = psAttribute;
            loCondition.Operator = peOperator;
            loCondition.AttributeDataType = peType;
            loCondition.ValueType = DbConditionValueTypeEnum.dcvLiteral;
            loCondition.Value = pvValue;
            loExpr.Conditions.Add(loCondition);
            loQuery.Criteria = loExpr;
            return loQuery;
        }

        [Fact]
        public void ExportDataByQuery_ImportData_CopiesFilteredRowsToOtherDatabase()
        {
            DbCatalog loSource = Open(moDb.Source);
            DbCatalog loTarget = Open(moDb.Target);

            // as CDataDBCompact copies the rows created since a date
            DbQuery loQuery = ItemQuery("CreatedDate", DbConditionOperatorEnum.dcoGreaterThan, DataTypeGroupEnum.dtgDateTime, MariaDbFixture.Since);

            DbDataSet loData = loSource.ExportDataByQuery(loQuery);
            Assert.Equal(2, loData.Rows.Count);

            loTarget.ClearData("tblItem");
            Assert.True(loTarget.ImportData("tblItem", loData));

            DataTable loRS = MariaDbFixture.Query(moDb.Target, "SELECT ItemID, Name, CreatedDate, Notes, IsActive FROM tblItem ORDER BY ItemID");
            Assert.Equal(2, loRS.Rows.Count);
            Assert.Equal(2, Convert.ToInt32(loRS.Rows[0]["ItemID"]));
            Assert.Equal("beta, gamma", loRS.Rows[0]["Name"]);
            Assert.Equal(new DateTime(2024, 3, 2, 9, 15, 5), Convert.ToDateTime(loRS.Rows[0]["CreatedDate"]));
            Assert.Equal(DBNull.Value, loRS.Rows[0]["Notes"]);
            Assert.Equal(0, Convert.ToInt32(loRS.Rows[0]["IsActive"]));
            Assert.Equal("o'brien", loRS.Rows[1]["Name"]);
            Assert.Equal("line one; line two", loRS.Rows[1]["Notes"]);
            Assert.Equal(1, Convert.ToInt32(loRS.Rows[1]["IsActive"]));
        }

        [Fact]
        public void UpdateDataByAttribute_WritesChangedRowByPrimaryKey()
        {
            DbCatalog loSource = Open(moDb.Source);
            DbCatalog loTarget = Open(moDb.Target);
            MariaDbFixture.Run(moDb.Target, "DELETE FROM tblItem WHERE ItemID = ?", 3);
            MariaDbFixture.Run(moDb.Target, "INSERT INTO tblItem (ItemID, Name, CreatedDate, Notes, IsActive) VALUES (?, ?, ?, ?, ?)",
                3, "stale", new DateTime(2020, 1, 1), "stale notes", 0);

            // as CDataDBCompact writes each changed row to the target by its primary key
            DbQuery loQuery = ItemQuery("ItemID", DbConditionOperatorEnum.dcoEqual, DataTypeGroupEnum.dtgNumber, 3);
            DbDataSet loData = loSource.ExportDataByQuery(loQuery);
            foreach (DbDataRow loRow in loData.Rows)
                Assert.True(loTarget.UpdateDataByAttribute("tblItem", loData, loRow, "ItemID", Convert.ToString(loRow["ItemID"])));

            DataTable loRS = MariaDbFixture.Query(moDb.Target, "SELECT Name, CreatedDate, Notes, IsActive FROM tblItem WHERE ItemID = 3");
            Assert.Equal("o'brien", loRS.Rows[0]["Name"]);
            Assert.Equal(new DateTime(2024, 5, 6, 23, 59, 59), Convert.ToDateTime(loRS.Rows[0]["CreatedDate"]));
            Assert.Equal("line one; line two", loRS.Rows[0]["Notes"]);
            Assert.Equal(1, Convert.ToInt32(loRS.Rows[0]["IsActive"]));
        }

        [Fact]
        public void RollbackTransaction_UndoesClearAndImport()
        {
            DbCatalog loTarget = Open(moDb.Target);
            MariaDbFixture.Run(moDb.Target, "DELETE FROM tblItem WHERE ItemID = ?", 9);
            MariaDbFixture.Run(moDb.Target, "INSERT INTO tblItem (ItemID, Name, IsActive) VALUES (?, ?, ?)", 9, "kept", 1);

            // as CDataDBCompact.Resync copies a table and rolls back on an error
            loTarget.BeginTransaction();
            loTarget.ClearData("tblItem");
            loTarget.ImportData("tblItem", Open(moDb.Source).ExportData("tblItem"));
            loTarget.RollbackTransaction();

            DataTable loRS = MariaDbFixture.Query(moDb.Target, "SELECT Name FROM tblItem WHERE ItemID IN (1, 9)");
            Assert.Equal(1, loRS.Rows.Count);
            Assert.Equal("kept", loRS.Rows[0]["Name"]);
        }

        [Fact]
        public void ExportDataByQuery_IntegerContains_SelectsRowsWithThatBit()
        {
            DbCatalog loSource = Open(moDb.Source);

            DbQuery loQuery = ItemQuery("ItemID", DbConditionOperatorEnum.dcoContains, DataTypeGroupEnum.dtgNumber, 2);

            // ItemID 2 and 3 have the bit of 2 set, ItemID 1 has not
            Assert.Equal(2, loSource.ExportDataByQuery(loQuery).Rows.Count);
        }

        [Fact]
        public void ExportDataByQuery_IntegerBeyondInt32_BuildsCondition()
        {
            DbCatalog loSource = Open(moDb.Source);

            DbQuery loQuery = ItemQuery("ItemID", DbConditionOperatorEnum.dcoLessThan, DataTypeGroupEnum.dtgNumber, 3000000000L);

            Assert.Equal(3, loSource.ExportDataByQuery(loQuery).Rows.Count);
        }

        [Fact]
        public void MapExpression_DateColumnPlusOneDay_GivesNextDay()
        {
            DbColumn loCreated = Open(moDb.Source).Tables().Item("tblItem").Columns.Item("CreatedDate");
            var loRow = new DbDataRow();
            loRow.Init(((int)DataTypeGroupEnum.dtDateTime).ToString("00") + "CreatedDate");
            loRow["CreatedDate"] = new DateTime(2024, 3, 2, 9, 15, 5);

            var loExpression = new DbMapExpression();
            loExpression.Variables.Add(new DbMapVariable { VariableType = DbMapVariable.MapVariableTypeEnum.mtColumnValue, Value = loCreated });
            loExpression.Variables.Add(new DbMapVariable { VariableType = DbMapVariable.MapVariableTypeEnum.mtConstantValue, Value = 1.0 });

            Assert.Equal(new DateTime(2024, 3, 3, 9, 15, 5), loExpression.GetValue(loRow, DataTypeGroupEnum.dtDateTime));
        }

        [Fact]
        public void MapExpression_Multiply_GivesProduct()
        {
            var loRow = new DbDataRow();
            loRow.Init("");
            var loExpression = new DbMapExpression();
            loExpression.ExpressionOperator = DbMapExpression.DbExpressionOperatorEnum.oMultiply;
            loExpression.Variables.Add(new DbMapVariable { VariableType = DbMapVariable.MapVariableTypeEnum.mtConstantValue, Value = 3m });
            loExpression.Variables.Add(new DbMapVariable { VariableType = DbMapVariable.MapVariableTypeEnum.mtConstantValue, Value = 4.5m });

            Assert.Equal(13.5m, loExpression.GetValue(loRow, DataTypeGroupEnum.dtCurrency));
        }

        [Fact]
        public void Tables_OfDatabaseWithoutTables_IsEmpty()
        {
            string lsDb = "mrgtest_nil_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            MariaDbFixture.Run(null, "CREATE DATABASE " + lsDb);
            try
            {
                DbCatalog loCatalog = Open(lsDb);

                Assert.Equal(0, loCatalog.Tables().Count);
                Assert.False(loCatalog.Tables().Exist("tblItem"));
            }
            finally
            {
                MariaDbFixture.Run(null, "DROP DATABASE IF EXISTS " + lsDb);
            }
        }

        [Fact]
        public void ExportData_WithRefusedLogin_RaisesConnectionError()
        {
            var loCatalog = new DbCatalog();
            loCatalog.Init(moDb.CatalogAttributes(moDb.Source).Replace("password=renrato", "password=wrong"));

            var loError = Assert.Throws<mrgException>(() => loCatalog.ExportData("tblItem"));
            Assert.Equal(unchecked((int)0x8004F001), loError.HResult);
            Assert.False(string.IsNullOrEmpty(loError.Message));
        }

        [Fact]
        public void ExportData_OfMissingTable_Throws()
        {
            DbCatalog loSource = Open(moDb.Source);

            Assert.False(loSource.Tables().Exist("tblMissing"));
            Assert.Throws<OdbcException>(() => loSource.ExportData("tblMissing"));
        }
    }
}
