/*
 * Reads the schema of a MySQL database and returns each part as a DataTable in a layout built by
 * modGeneral: its base tables, each table's columns, indexes, index columns and foreign keys. Init
 * must run first, since every public member and GetVersion throw NullReferenceException while no
 * session is set. Tables, TableColumns and Keys query information_schema over a short-lived
 * connection opened from the session. Indexes, IndexColumns and PrimaryKeyIndex run SHOW INDEX
 * through the session and choose their filter by the server's major version from GetVersion.
 * TableColumns also calls PrimaryKeyIndex and IndexColumns to force primary-key columns to
 * non-nullable, and results are cached per table, or per index and table, until Refresh clears
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Text;
using Renrato.Common;

namespace mrg
{
  /// <summary>Schema Reader for MySQL Databases</summary>
  public class DbMySQLReader : IDBReader
  {
    #region Constants

    /// <summary>
    /// GetVersion falls back to this when the server reports no version; its major part "4" sends
    /// the SHOW INDEX callers down the older path, which filters rows on the client.
    /// </summary>
    private const string MYSQL_VERSION_4_1 = "4.1";
    // The schema facts that OdbcConnection.GetSchema reports, read from information_schema under
    // the same column names (GetSchema is not available with every ODBC runtime).
    private const string SCHEMA_TABLES = "SELECT TABLE_NAME, CASE TABLE_TYPE WHEN 'BASE TABLE' THEN 'TABLE' ELSE TABLE_TYPE END AS TABLE_TYPE " +
                                         "FROM information_schema.TABLES WHERE TABLE_SCHEMA = ?";
    /// <summary>
    /// COALESCE takes the first non-null of character length, numeric precision and datetime
    /// precision. LEAST caps the result at Int32.MaxValue so that Convert.ToInt32 in TableColumns
    /// cannot overflow; for example, a reported length of 4294967295 becomes 2147483647. Lowercase
    /// names used later still find these aliases because DataRow column lookup falls back to a
    /// case-insensitive match.
    /// </summary>
    private const string SCHEMA_COLUMNS = "SELECT TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION, " +
                                          "LEAST(COALESCE(CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, DATETIME_PRECISION), 2147483647) AS COLUMN_SIZE, " +
                                          "NUMERIC_SCALE AS DECIMAL_DIGITS, DATA_TYPE AS TYPE_NAME, IS_NULLABLE " +
                                          "FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = ? AND TABLE_NAME = ?";
    /// <summary>
    /// Joining KEY_COLUMN_USAGE to REFERENTIAL_CONSTRAINTS keeps only columns that belong to
    /// foreign keys, since primary and unique keys have no referential constraint row. One row
    /// comes back per key column, numbered by ORDINAL. The two ? placeholders are positional, so
    /// the database name must be passed before the table name.
    /// </summary>
    private const string SCHEMA_FOREIGN_KEYS = "SELECT k.REFERENCED_TABLE_NAME AS PK_TABLE_NAME, k.REFERENCED_COLUMN_NAME AS PK_COLUMN_NAME, " +
                                               "k.TABLE_NAME AS FK_TABLE_NAME, k.COLUMN_NAME AS FK_COLUMN_NAME, k.ORDINAL_POSITION AS ORDINAL, " +
                                               "r.UPDATE_RULE, r.DELETE_RULE, r.UNIQUE_CONSTRAINT_NAME AS PK_NAME, k.CONSTRAINT_NAME AS FK_NAME " +
                                               "FROM information_schema.KEY_COLUMN_USAGE k JOIN information_schema.REFERENTIAL_CONSTRAINTS r " +
                                               "ON r.CONSTRAINT_SCHEMA = k.CONSTRAINT_SCHEMA AND r.CONSTRAINT_NAME = k.CONSTRAINT_NAME " +
                                               "WHERE k.TABLE_SCHEMA = ? AND k.TABLE_NAME = ?";

    #endregion

    #region Private Fields

    /// <summary>
    /// Set by Init; queries go through it, and it is handed to modGeneral to open the schema
    /// connections.
    /// </summary>
    private IDBSession moDBSession = null;
    /// <summary>
    /// Server version text cached by GetVersion; empty means not yet read, and Refresh does not
    /// reset it.
    /// </summary>
    private string msVersion = string.Empty;
    /// <summary>
    /// Base-table rows cached by the Tables getter; null until the first read and again after
    /// Refresh, which disposes it.
    /// </summary>
    private DataTable moRSTables;
    /// <summary>
    /// Per-table caches keyed by table name, except moIndexColumns, which is keyed by index name
    /// followed by table name. Each dictionary stays null until its AddTo method first stores a
    /// result, and Refresh only clears them.
    /// </summary>
    private Dictionary<string, DataTable> moTableColumns;
    private Dictionary<string, DataTable> moIndexColumns;
    private Dictionary<string, DataTable> moIndexes;
    private Dictionary<string, DataTable> moForeignKeys;

    #endregion

    /// <summary>Initializes Schema Reader with a DB Session object</summary>
    /// <param name="poSession">DB Session</param>
    public void Init(DbMySqlDB poSession)
    {
      // Only stores the session; no query runs until a member is read.
      moDBSession = poSession;
    }

    #region Public Functions

    /// <summary>Returns a recordset containing the columns of the index passed</summary>
    /// <param name="psIndexName">Index name</param>
    /// <param name="psTableName">Table name</param>
    /// <returns>DataTable</returns>
    /// <remarks><para>Rowset has following columns</para>
    /// <para>table_name, index_name, column_name, ordinal_position, sort_order</para></remarks>
    public DataTable IndexColumns(string psIndexName, string psTableName)
    {
      if (moDBSession == null)
      {
        // Thrown whenever Init has not stored a session; the same guard opens each public member.
        throw new NullReferenceException("DBSession object not set.");
      }

      DataTable loRS = null;

      // A cache hit returns without touching the server; the key is the index name concatenated
      // with the table name, the same key AddToIndexColumnsCollection stores under.
      if ((moIndexColumns != null) && (moIndexColumns.ContainsKey(psIndexName + psTableName) == true))
      {
        loRS = moIndexColumns[psIndexName + psTableName];
      }
      else
      {
        // Only the major part decides the query form, e.g. "5.7.44" gives "5" and "4.1" gives "4".
        string lsVersion = GetVersion().Split('.')[0];
        DataRow[] loRows = null;

        //MySQL version has different "SHOW INDEX" parameter implementation
        if (Convert.ToDouble(lsVersion) >= 5)
        {
          // From major version 5 on, SHOW INDEX accepts a WHERE clause, so only the named index's
          // rows come back. The index name is escaped as a quoted string literal and the table
          // name as a backtick-quoted identifier.
          loRows = moDBSession.Execute("SHOW INDEX FROM `" + EscapeIdentifier(psTableName) + "` WHERE key_name = '" + EscapeLiteral(psIndexName) + "'").Select();
        }
        else
        {
          // Older servers return every index row, and DataTable.Select filters them; a filter
          // expression needs only quote doubling, hence EscapeFilterValue rather than
          // EscapeLiteral.
          loRows = moDBSession.Execute("SHOW INDEX FROM `" + EscapeIdentifier(psTableName) + "`").Select("key_name = '" + EscapeFilterValue(psIndexName) + "'");
        }

        // An index with no rows yields this empty table.
        loRS = modGeneral.IdxColumnRS();

        if ((loRows != null) && (loRows.Length > 0))
        {
          foreach (DataRow loRow in loRows)
          {
            DataRow loNewRow = loRS.NewRow();

            loNewRow["table_name"] = psTableName;
            loNewRow["index_name"] = psIndexName;
            // Seq_in_index is the 1-based position of the column within the index, and it becomes
            // ordinal_position.
            loNewRow["column_name"] = loRow["column_name"];
            loNewRow["ordinal_position"] = loRow["Seq_in_index"];

            // Collation maps to sort_order: NULL gives 0, "A" gives 1, and any other value such as
            // "D" gives 2.
            if (loRow["COLLATION"] == System.DBNull.Value)
            {
              loNewRow["sort_order"] = 0;
            }
            else
            {
              if (Convert.ToString(loRow["COLLATION"]) == "A")
              {
                loNewRow["sort_order"] = 1;
              }
              else
              {
                loNewRow["sort_order"] = 2;
              }
            }
            loRS.Rows.Add(loNewRow);
          }

          // Sorting the view leaves the cached rows in server order; the sorted copy is produced
          // at return.
          loRS.DefaultView.Sort = "ordinal_position";
          // Only non-empty results are cached, so an index that returns no rows is queried again
          // on every call.
          AddToIndexColumnsCollection(psIndexName + psTableName, loRS);
        }
      }

      // ToTable builds a new table in ordinal_position order, so callers never hold the cached
      // instance.
      return loRS.DefaultView.ToTable();
    }

    /// <summary>Returns a recordset containing indexes of a table</summary>
    /// <param name="psTableName">Table name</param>
    /// <returns>DataTable</returns>
    /// <remarks><para>Rowset has following columns</para>
    /// <para>table_name, index_name, primary_key, unique</para></remarks>
    public DataTable Indexes(string psTableName)
    {
      if (moDBSession == null)
      {
        throw new NullReferenceException("DBSession object not set.");
      }

      DataTable loRS = null;

      // Unlike IndexColumns, this returns the cached table itself, so changes a caller makes
      // remain in the cache.
      if ((moIndexes != null) && (moIndexes.ContainsKey(psTableName) == true))
      {
        loRS = moIndexes[psTableName];
      }
      else
      {
        DataTable loTR = null;
        bool bIsPrimaryKey = false;
        string lsVersion = GetVersion().Split('.')[0];
        DataRow[] loRows = null;

        //MySQL version has different "SHOW INDEX" parameter implementation
        if (Convert.ToDouble(lsVersion) >= 5)
        {
          // Seq_in_index = 1 keeps one row per index, the row for its first column. On version 5
          // and later, fulltext indexes are also dropped on the server, while the older path below
          // keeps them.
          loTR = moDBSession.Execute("SHOW INDEX FROM `" + EscapeIdentifier(psTableName) + "` WHERE Seq_in_index = 1 AND index_type <> 'fulltext'");
          loRows = loTR.Select();
        }
        else
        {
          loTR = moDBSession.Execute("SHOW INDEX FROM `" + EscapeIdentifier(psTableName) + "`");
          loRows = loTR.Select("Seq_in_index = 1");
        }

        loRS = modGeneral.IndexRS();

        if ((loRows != null) && (loRows.Length > 0))
        {
          // The flag is true for the first row only, so an index is marked primary_key only when
          // it is named PRIMARY and is the first row returned.
          bIsPrimaryKey = true;

          foreach (DataRow loRow in loRows)
          {
            DataRow moNewRow = loRS.NewRow();

            moNewRow["table_name"] = psTableName;

            if (loTR.Columns["Key_name"].DataType.GetType() == typeof(Byte[]))
            {
              moNewRow["index_name"] = ByteArrayToString((Byte[])loRow["Key_name"]);
            }
            else
            {
              moNewRow["index_name"] = loRow["Key_name"];
            }

            // For example, rows PRIMARY then idx_a give true then false, while rows idx_a then
            // PRIMARY give false for both.
            moNewRow["primary_key"] = bIsPrimaryKey && Convert.ToString(moNewRow["index_name"]) == "PRIMARY";

            if (bIsPrimaryKey == true)
            {
              bIsPrimaryKey = false;
            }

            // Non_unique is 0 for unique indexes, so unique is its negation.
            moNewRow["unique"] = !Convert.ToBoolean(loRow["Non_unique"]);

            loRS.Rows.Add(moNewRow);
          }
        }

        // Cached even when empty, so a table without indexes is not queried again until Refresh.
        AddToIndexesCollection(psTableName, loRS);
      }

      return loRS;
    }

    /// <summary>Returns a recordset containing foreign keys in table</summary>
    /// <param name="psTableName">Table name</param>
    /// <returns>DataTable</returns>
    /// <remarks><para>Rowset has following columns</para>
    /// <para>pk_table_name, pk_column_name, fk_table_name, fk_column_name</para>
    /// <para>ordinal, update_rule, delete_rule, pk_name, fk_name</para></remarks>
    public DataTable Keys(string psTableName)
    {
      if (moDBSession == null)
      {
        throw new NullReferenceException("DBSession object not set.");
      }

      DataTable loRS = null;

      if ((moForeignKeys != null) && (moForeignKeys.ContainsKey(psTableName) == true))
      {
        loRS = moForeignKeys[psTableName];
      }
      else
      {
        // Foreign keys come from information_schema over a new connection built from the MySQL
        // provider factory and opened through modGeneral with the session. The connection is
        // closed and disposed as soon as the rows are filled, before they are reshaped.
        DbConnection moSchemaConnection = AdoFactoryManager.GetFactory(PEnum.AdoNetData.MySQL.ToString()).CreateConnection();
        modGeneral.OpenConnection_DB(moSchemaConnection, moDBSession);

        // The session's dbname fills the first placeholder and the table name the second.
        DataTable loSchemaRS = SchemaQuery(moSchemaConnection, SCHEMA_FOREIGN_KEYS, moDBSession.AttributeValue("dbname"), psTableName);

        modGeneral.CloseConnection(moSchemaConnection);
        moSchemaConnection.Dispose();

        loRS = modGeneral.KeyRS();

        if (loSchemaRS.Rows.Count > 0)
        {
          // Only the first column of each foreign key is kept, so a two-column key yields one row
          // holding its first column pair and ordinal 1.
          foreach (DataRow loSchemaRow in loSchemaRS.Select("ORDINAL = 1"))
          {
            DataRow loNewRow = loRS.NewRow();

            loNewRow["pk_table_name"] = loSchemaRow["PK_TABLE_NAME"];
            loNewRow["pk_column_name"] = loSchemaRow["PK_COLUMN_NAME"];
            loNewRow["fk_table_name"] = loSchemaRow["FK_TABLE_NAME"];
            loNewRow["fk_column_name"] = loSchemaRow["FK_COLUMN_NAME"];
            loNewRow["ordinal"] = loSchemaRow["ORDINAL"];
            loNewRow["update_rule"] = loSchemaRow["UPDATE_RULE"];
            loNewRow["delete_rule"] = loSchemaRow["DELETE_RULE"];
            loNewRow["pk_name"] = loSchemaRow["PK_NAME"];
            loNewRow["fk_name"] = loSchemaRow["FK_NAME"];

            loRS.Rows.Add(loNewRow);
          }
        }
        // Cached even when the table has no foreign keys, and the cached table itself is returned.
        AddToForeignKeysCollection(psTableName, loRS);
      }

      return loRS;
    }

    /// <summary>Returns the name of an index that forms the primary key if there is one.</summary>
    /// <param name="psTableName">Table name</param>
    /// <returns>String - name of unique index that forms primary key of table</returns>
    private string PrimaryKeyIndex(string psTableName)
    {
      if (moDBSession == null)
      {
        throw new NullReferenceException("DBSession object not set.");
      }

      DataTable loTR = null;
      string lsPrimaryKey = string.Empty;
      string lsVersion = GetVersion().Split('.')[0];
      DataRow[] loRows = null;

      //MySQL version has different "SHOW INDEX" parameter implementation
      if (int.Parse(lsVersion) >= 5)
      {
        loTR = moDBSession.Execute("SHOW INDEX FROM `" + EscapeIdentifier(psTableName) + "` WHERE Seq_in_index = 1 AND index_type <> 'fulltext'");
        // Both paths end with the row of the index named PRIMARY at its first column, or with no
        // rows when the table has no primary key.
        loRows = loTR.Select("Key_name = 'PRIMARY'");
      }
      else
      {
        loTR = moDBSession.Execute("SHOW INDEX FROM `" + EscapeIdentifier(psTableName) + "`");
        loRows = loTR.Select("Seq_in_index = 1 AND Key_name = 'PRIMARY'");
      }
      
      
      // Takes the first matching Key_name as text. With no match the result stays empty, and
      // IndexColumns then returns an empty table for it.
      if ((loRows != null) && (loRows.Length > 0))
      {
        foreach (DataRow loRow in loRows)
        {
          if (loTR.Columns["Key_name"].DataType.GetType() == typeof(Byte[]))
          {
            lsPrimaryKey = loRow["Key_name"].ToString();
            break;
          }
          else
          {
            lsPrimaryKey = loRow["Key_name"].ToString();
            break;
          }
        }
      }

      return lsPrimaryKey;
    }


    /// <summary>Resets the reader clearing all cached values</summary>
    public void Refresh()
    {
      // Disposes the cached table list and clears each dictionary, so the next call of any public
      // member queries the server again; the cached version is kept.
      if (moRSTables != null)
      {
        moRSTables.Dispose();
        moRSTables = null;
      }

      if (moTableColumns != null)
      {
        moTableColumns.Clear();
      }

      if (moIndexColumns != null)
      {
        moIndexColumns.Clear();
      }

      if (moIndexes != null)
      {
        moIndexes.Clear();
      }

      if (moForeignKeys != null)
      {
        moForeignKeys.Clear();
      }
    }

    /// <summary>Returns a recordset containing the columns of the table passed</summary>
    /// <param name="psTableName">Table name</param>
    /// <returns>DataTable</returns>
    /// <remarks><para>Rowset has following columns</para>
    /// <para>table_name, column_name, ordinal_position, numeric_precision, numeric_scale</para>
    /// <para>data_type, has_default, column_default, character_maximum_length, is_nullable</para></remarks>
    public DataTable TableColumns(string psTableName)
    {
      if (moDBSession == null)
      {
        throw new NullReferenceException("DBSession object not set.");
      }

      DataTable loRS = null;

      // The cached table is stored unsorted; the sorted copy is made at return.
      if ((moTableColumns != null) && (moTableColumns.ContainsKey(psTableName) == true))
      {
        loRS = moTableColumns[psTableName];
      }
      else
      {
        // Uses the same short-lived information_schema connection as Keys, closed before any row
        // is processed.
        DbConnection moSchemaConnection = AdoFactoryManager.GetFactory(PEnum.AdoNetData.MySQL.ToString()).CreateConnection();
        modGeneral.OpenConnection_DB(moSchemaConnection, moDBSession);

        DataTable loSchemaRS = SchemaQuery(moSchemaConnection, SCHEMA_COLUMNS, moDBSession.AttributeValue("dbname"), psTableName);

        modGeneral.CloseConnection(moSchemaConnection);
        moSchemaConnection.Dispose();

        // Keeps only rows for the requested table; the quote is doubled because the name sits
        // inside a filter string literal.
        DataRow[] loSchemaRows = loSchemaRS.Select("TABLE_NAME = '" + EscapeFilterValue(psTableName) + "'");

        // The major version decides how column_size is scaled below.
        int liVersion = int.Parse((GetVersion().Split('.')[0]));

        loRS = modGeneral.ColumnRS();

        if ((loSchemaRows != null) && (loSchemaRows.Length > 0))
        {
          // Columns of the primary-key index, used after the loop to force those columns
          // non-nullable. With no primary key, PrimaryKeyIndex gives an empty name and this table
          // has no rows.
          DataTable loIndexRS = IndexColumns(PrimaryKeyIndex(psTableName), psTableName);          

          foreach (DataRow loSchemaRow in loSchemaRows)
          {
            // Scale starts at -1 to mean no scale was reported; it is written out as 0 below.
            int lsPrecision = 0;
            int lsScale = -1;
            DataRow loNewRow = loRS.NewRow();

            loNewRow["table_name"] = psTableName;
            loNewRow["column_name"] = loSchemaRow["column_name"];
            loNewRow["ordinal_position"] = loSchemaRow["ordinal_position"];

            if (loSchemaRow["column_size"] != DBNull.Value)
            {
              // Before version 5, the reported size is divided by 3 with integer division, e.g.
              // 765 gives 255 and 10 gives 3.
              if (liVersion < 5)
              {
                lsPrecision = Convert.ToInt32(loSchemaRow["column_size"]) / 3;
              }
              else
              {
                lsPrecision = Convert.ToInt32(loSchemaRow["column_size"]);
              }
            }
            else
            {
              lsPrecision = 0;
            }

            loNewRow["numeric_precision"] = lsPrecision;

            if (loSchemaRow["decimal_digits"] != DBNull.Value)
            {
              lsScale = Convert.ToInt32(loSchemaRow["decimal_digits"]);
            }

            // A DECIMAL(10,2) column reports 2 and keeps it, while a column with a NULL scale gets
            // 0.
            if (lsScale >= 0)
            {
              loNewRow["numeric_scale"] = loSchemaRow["decimal_digits"];
            }
            else
            {
              loNewRow["numeric_scale"] = 0;
            }

            // data_type and data_type_group receive the same group, mapped from type name, size
            // and scale.
            loNewRow["data_type"] = GetDataTypeGroup(Convert.ToString(loSchemaRow["type_name"]), lsPrecision, lsScale);
            // Defaults are not read from the schema, so every column reports no default and an
            // empty default text.
            loNewRow["has_default"] = false;
            loNewRow["column_default"] = "";
            // Reuses the same size value, so numeric columns hold their precision here and string
            // columns their character length.
            loNewRow["character_maximum_length"] = lsPrecision;
            if (loSchemaRow["is_nullable"] != DBNull.Value)
            {
              // Only "no", in any letter case, makes a column non-nullable; NULL or any other text
              // counts as nullable.
              loNewRow["is_nullable"] = (loSchemaRow["is_nullable"].ToString().ToLower() == "no" ? false : true);
            }
            else
            {
              loNewRow["is_nullable"] = true;
            }
            loNewRow["data_type_group"] = GetDataTypeGroup(Convert.ToString(loSchemaRow["type_name"]), lsPrecision, lsScale);
            loRS.Rows.Add(loNewRow);
          }

          if (loIndexRS.Rows.Count > 0)
          {
            // Each primary-key column is matched by exact, case-sensitive name and set
            // non-nullable; the inner loop stops at the first match.
            foreach (DataRow loIndexRow in loIndexRS.Rows)
            {
              for (int i = 0; i < loRS.Rows.Count; i++)
              {
                DataRow loRow = loRS.Rows[i];
                if (Convert.ToString(loRow["column_name"]) == Convert.ToString(loIndexRow["column_name"]))
                {
                  loRow["is_nullable"] = false;
                  break;
                }
              }
            }
          }

          loRS.DefaultView.Sort = "ordinal_position";
          // The index table is a copy made by ToTable in IndexColumns, so disposing it leaves that
          // cache intact.
          loIndexRS.Dispose();
        }

        // Cached even when empty, so a table that was not found is not read again until Refresh.
        AddToTableColumnsCollection(psTableName, loRS);
      }
      return loRS.DefaultView.ToTable();
    }

    /// <summary>Returns a recordset containing tables in source database</summary>
    /// <remarks><para>Rowset has following columns</para>
    /// <para>table_name, type</para></remarks>
    public DataTable Tables
    {
      get
      {
        if (moDBSession == null)
        {
          throw new NullReferenceException("DBSession object not set.");
        }

        // The table list is fetched once and kept in moRSTables; each call still builds a fresh
        // result table from it.
        if (moRSTables == null)
        {
          DbConnection moSchemaConnection = AdoFactoryManager.GetFactory(PEnum.AdoNetData.MySQL.ToString()).CreateConnection();
          modGeneral.OpenConnection_DB(moSchemaConnection, moDBSession);

          DataTable loSchemaRS = SchemaQuery(moSchemaConnection, SCHEMA_TABLES, moDBSession.AttributeValue("dbname"));

          // The query maps 'BASE TABLE' to 'TABLE', so this filter keeps base tables and drops
          // views.
          DataRow[] loSchemaRows = loSchemaRS.Select("TABLE_TYPE = 'TABLE'");

          if (loSchemaRows != null)
          {
            // CopyToDataTable throws on an empty row sequence, so a schema with no tables gets an
            // empty DataTable instead.
            moRSTables = (loSchemaRows.Length > 0) ? loSchemaRows.CopyToDataTable<DataRow>() : new DataTable();
          }

          modGeneral.CloseConnection(moSchemaConnection);
          moSchemaConnection.Dispose();
        }

        DataTable loRS = modGeneral.TableRS();

        if (moRSTables.Rows.Count > 0)
        {
          foreach (DataRow loTableRow in moRSTables.Rows)
          {
            DataRow loNewRow = loRS.NewRow();

            // table_name finds the TABLE_NAME column through case-insensitive column lookup.
            loNewRow["table_name"] = loTableRow["table_name"];
            loNewRow["type"] = "TABLE";

            loRS.Rows.Add(loNewRow);
          }
        }
        return loRS;
      }
    }

    #endregion

    #region Private Functions
    /// <summary>
    /// Maps a lowercased MySQL type name, with its size and scale, to a DataTypeGroupEnum value;
    /// any name not listed gives dtUnknown.
    /// </summary>
    private int GetDataTypeGroup(string psAdoDataTypeName, int plSize, int plScale)
    {
      int lsDataTypeGroup = 0;
      lsDataTypeGroup = 0;

      switch (psAdoDataTypeName.ToLower())
      {
        case "bool":
          if (plSize >= 1 && plSize <= 3)
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtBoolean;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
          }
          break;
        case "boolean":
          if (plSize >= 1 && plSize <= 3)
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtBoolean;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
          }
          break;
        // For bool, boolean and tinyint, a size from 1 to 3 counts as a flag: size 3 gives
        // dtBoolean, while size 4 gives dtInteger.
        case "tinyint":
          if (plSize >= 1 && plSize <= 3)
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtBoolean;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
          }
          break;
        case "int":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
          break;
        case "integer":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
          break;
        case "double":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtDouble;
          break;
        case "currency":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtCurrency;
          break;
        // Only precision 19 with scale 4 counts as currency: DECIMAL(19,4) gives dtCurrency, while
        // DECIMAL(19,2) or DECIMAL(18,4) gives dtDecimal.
        case "decimal":
          if ((plSize == 19) && (plScale == 4))
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtCurrency;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtDecimal;
          }
          break;
        case "numeric":
          if ((plSize == 19) && (plScale == 4))
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtCurrency;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtDecimal;
          }
          break;
        case "bit":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtBoolean;
          break;
        case "datetime":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtDateTime;
          break;
        case "date":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtDate;
          break;
        case "time":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtTime;
          break;
        // Sizes up to 255 count as short strings: VARCHAR(255) gives dtVarChar, while VARCHAR(256)
        // gives dtCharBLOB.
        case "char":
          if (plSize <= 255)
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtVarChar;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
          }
          break;
        case "varchar":
          if (plSize <= 255)
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtVarChar;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
          }
          break;
        case "text":
          // A size of -1 goes straight to dtCharBLOB; otherwise the same 255 limit as char
          // applies.
          if (plSize == -1)
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
          }
          else if (plSize <= 255)
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtVarChar;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
          }
          break;
        case "longtext":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
          break;
        case "blob":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtBinaryBLOB;
          break;
        case "mediumblob":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtBinaryBLOB;
          break;
        case "longblob":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtBinaryBLOB;
          break;
        case "binary":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtBinaryBLOB;
          break;
        case "varbinary":
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtBinaryBLOB;
          break;
        default:
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtUnknown;
          break;
      }
      return lsDataTypeGroup;
    }

    /// <summary>
    /// Same grouping, keyed by an OdbcType value. There is no default case, so an unlisted type
    /// returns 0. OdbcType.Date maps to dtDateTime, and NText and NVarChar go to dtCharBLOB
    /// whatever their size.
    /// </summary>
    private int GetDataTypeGroup(int plAdoDataType, int plSize, int plScale)
    {
      int lsDataTypeGroup = 0;
      lsDataTypeGroup = 0;

      switch ((OdbcType)plAdoDataType)
      {
        case OdbcType.TinyInt:
          if (plSize >= 1 && plSize <= 3)
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtBoolean;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
          }
          break;
        case OdbcType.SmallInt:
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
          break;
        case OdbcType.Int:
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
          break;
        case OdbcType.BigInt:
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
          break;
        case OdbcType.Double:
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtDouble;
          break;
        case OdbcType.Decimal:
          if ((plSize == 19) && (plScale == 4))
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtCurrency;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtDecimal;
          }
          break;
        case OdbcType.Numeric:
          if ((plSize == 19) && (plScale == 4))
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtCurrency;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtDecimal;
          }
          break;
        case OdbcType.Bit:
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtBoolean;
          break;
        case OdbcType.Date:
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtDateTime;
          break;

        case OdbcType.Char:
          if (plSize <= 255)
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtVarChar;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
          }
          break;
        case OdbcType.VarChar:
          if (plSize <= 255)
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtVarChar;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
          }
          break;
        case OdbcType.Text:
          if (plSize <= 255)
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtVarChar;
          }
          else
          {
            lsDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
          }
          break;
        case OdbcType.NText:
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
          break;

        case OdbcType.NVarChar:
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
          break;

        case OdbcType.Binary:
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtBinaryBLOB;
          break;
        case OdbcType.VarBinary:
          lsDataTypeGroup = (int)DataTypeGroupEnum.dtBinaryBLOB;
          break;

      }
      return lsDataTypeGroup;
    }

    /// <summary>
    /// Reads and caches the server version string; callers split it on '.' and use only the first
    /// part.
    /// </summary>
    private string GetVersion()
    {
      if (moDBSession == null)
      {
        throw new NullReferenceException("DBSession object not set.");
      }

      if (string.IsNullOrEmpty(msVersion) == true)
      {
        string lsVersion = string.Empty;

        // Set before querying, so a result with no rows or an empty value leaves 4.1. Because
        // msVersion is then no longer empty, later calls return it without asking the server
        // again.
        msVersion = MYSQL_VERSION_4_1;

        DataTable loTR = moDBSession.Execute("SHOW VARIABLES LIKE 'version'");

        if (loTR.Rows.Count > 0)
        {
          // The value may come back as bytes, which ByteArrayToString decodes.
          if (loTR.Rows[0]["value"].GetType() == typeof(Byte[]))
          {
            lsVersion = ByteArrayToString((Byte[])loTR.Rows[0]["value"]);
          }
          else
          {
            lsVersion = Convert.ToString(loTR.Rows[0]["value"]);
          }

          if (lsVersion.Length != 0)
          {
            msVersion = lsVersion;
          }
        }
      }

      return msVersion;
    }

    /// <summary>
    /// Runs a parameterised query on an already open connection and returns all rows. Parameters
    /// are unnamed and added in psValues order, matching the positional ? placeholders.
    /// </summary>
    private DataTable SchemaQuery(DbConnection poConnection, string psSQL, params string[] psValues)
    {
      DataTable loRS = new DataTable();
      DbCommand loCmd = poConnection.CreateCommand();
      loCmd.CommandText = psSQL;
      foreach (string lsValue in psValues)
      {
        System.Data.Common.DbParameter loParameter = loCmd.CreateParameter();
        loParameter.Value = lsValue;
        loCmd.Parameters.Add(loParameter);
      }
      // The adapter comes from the same MySQL provider factory as the connection.
      DbDataAdapter loAdapter = AdoFactoryManager.GetFactory(PEnum.AdoNetData.MySQL.ToString()).CreateDataAdapter();
      loAdapter.SelectCommand = loCmd;
      loAdapter.Fill(loRS);
      return loRS;
    }

    private String ByteArrayToString(Byte[] poByteArray)
    {
      // Encoding.Unicode reads the bytes as UTF-16 little-endian, two bytes per character.
      return Encoding.Unicode.GetString(poByteArray);
    }

    /// <summary>
    /// Doubles backticks so a name can sit inside backtick quotes, e.g. a`b becomes a``b; null
    /// becomes empty.
    /// </summary>
    private string EscapeIdentifier(string psName)
    {
      return (psName ?? string.Empty).Replace("`", "``");
    }

    private string EscapeLiteral(string psValue)
    {
      // Prepares a value for single-quoted SQL literals by doubling backslashes, then quotes, e.g.
      // O'Brien\x becomes O''Brien\\x; null becomes empty.
      return (psValue ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''");
    }

    private string EscapeFilterValue(string psValue)
    {
      // DataTable filter literals treat a backslash as plain text, so only quotes are doubled.
      return (psValue ?? string.Empty).Replace("'", "''");
    }

    private void AddToIndexColumnsCollection(string psKey, DataTable poValue)
    {
      // Creates the dictionary on first use. Dictionary.Add throws on a duplicate key, which
      // callers avoid by checking ContainsKey before querying.
      if (moIndexColumns == null)
      {
        moIndexColumns = new Dictionary<string, DataTable>();
      }
      moIndexColumns.Add(psKey, poValue);
    }

    private void AddToTableColumnsCollection(string psKey, DataTable poValue)
    {
      // Created lazily like moIndexColumns; stores each table's column result once per table name.
      if (moTableColumns == null)
      {
        moTableColumns = new Dictionary<string, DataTable>();
      }
      moTableColumns.Add(psKey, poValue);
    }

    private void AddToIndexesCollection(string psKey, DataTable poValue)
    {
      // Created lazily; each table's index list is stored once, including empty ones.
      if (moIndexes == null)
      {
        moIndexes = new Dictionary<string, DataTable>();
      }
      moIndexes.Add(psKey, poValue);
    }

    private void AddToForeignKeysCollection(string psKey, DataTable poValue)
    {
      // Created lazily; each table's foreign-key result is stored once, including empty ones.
      if (moForeignKeys == null)
      {
        moForeignKeys = new Dictionary<string, DataTable>();
      }
      moForeignKeys.Add(psKey, poValue);
    }
    #endregion
  }
}
