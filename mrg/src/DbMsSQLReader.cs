/*
 * Reads schema metadata from a SQL Server database through OLE DB and copies it into fixed table
 * layouts built by modGeneral: tables, columns, indexes, index columns and foreign keys. Init
 * stores the session that the public queries need. Each query opens a new connection from the
 * "SQLServer" factory, casts it to OleDbConnection, reads one OLE DB schema rowset with
 * restrictions, closes and disposes the connection, and copies selected fields into a new result
 * table. TableColumns calls PrimaryKeyIndex and IndexColumns so that primary-key columns come back
 * as not nullable. The table list is cached across reads of Tables until Refresh drops it.
 */
#pragma warning disable 1591
namespace mrg
{
    using System;
    using System.Data;
    using System.Linq;
    
    /// <summary>
    /// Implements IDBReader for SQL Server. Init must run before any query, otherwise each public
    /// query throws NullReferenceException.
    /// </summary>
    public class DbMsSQLReader : IDBReader
    {
        /// <summary>
        /// Session handed in by Init. It supplies the connection settings to OpenConnection_DB and
        /// runs the version query. It stays null until Init is called.
        /// </summary>
        private IDBSession moDBSession;

        /// <summary>
        /// Cached copy of the TABLE rows from the Tables schema rowset, filled on the first read of
        /// Tables and kept until Refresh disposes it. It becomes an empty DataTable when no tables
        /// match, so an empty database is not queried again.
        /// </summary>
        private DataTable moRSTables;

        /// <summary>
        /// Only stores the session, so a bad session shows up on the first query. It does not clear
        /// moRSTables, so a table list cached under an earlier session stays until Refresh.
        /// </summary>
        public void Init(IDBSession poSession)
        {
            this.moDBSession = poSession;
        }

        /// <summary>
        /// Returns the columns of one index on one table, ordered by key position. psIndexName is
        /// placed inside single quotes in a DataTable.Select filter. TableColumns passes the
        /// primary-key name here, or string.Empty when the table has none, in which case the filter
        /// looks for an index with an empty name.
        /// </summary>
        public DataTable IndexColumns(string psIndexName, string psTableName)
        {
            if (this.moDBSession == null)
            {
                throw new System.NullReferenceException("DBSession object not set.");
            }
            // The factory's connection must be an OleDbConnection, because the cast below is
            // needed for GetOleDbSchemaTable; any other connection type throws
            // InvalidCastException.
            System.Data.Common.DbConnection loCon = Renrato.Common.AdoFactoryManager.GetFactory("SQLServer").CreateConnection();
            modGeneral.OpenConnection_DB(loCon, this.moDBSession);
            // The fifth restriction of the OLE DB Indexes rowset is TABLE_NAME. All indexes of
            // psTableName come back, one row per index column, and the index name is filtered
            // afterwards in memory.
            System.Data.DataTable loRSSchema = ((System.Data.OleDb.OleDbConnection)(loCon)).GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Indexes, new object[] {
                        null,
                        null,
                        null,
                        null,
                        psTableName});
            // The connection is closed and disposed as soon as the rowset is read; the rest of the
            // work uses the detached DataTable.
            modGeneral.CloseConnection(loCon);
            loCon.Dispose();
            // The result layout comes from modGeneral.IdxColumnRS, so every column name assigned
            // below must exist in it.
            DataTable loRS = modGeneral.IdxColumnRS();
            DataRow[] loRows = loRSSchema.Select(("INDEX_NAME = \'"
                            + (psIndexName + "\'")));
            // When no row matches, the empty layout is returned without a sort.
            if ((loRows.Length > 0))
            {
                foreach (DataRow loRow in loRows)
                {
                    DataRow loNew = loRS.NewRow();

                    loNew["table_name"] = psTableName;
                    loNew["index_name"] = psIndexName;
                    loNew["column_name"] = loRow["column_name"];
                    loNew["ordinal_position"] = loRow["ordinal_position"];
                    // The rowset's COLLATION value goes into sort_order, which records each key
                    // column's sort direction.
                    loNew["sort_order"] = loRow["COLLATION"];

                    loRS.Rows.Add(loNew);
                }
                // Example: an index on (B, A) yields B with ordinal 1 and A with ordinal 2, and
                // this sort keeps that key order whatever order the provider returned. ToTable
                // then copies the rows in view order, so the returned table is physically sorted.
                loRS.DefaultView.Sort = "ordinal_position";
            }

            return loRS.DefaultView.ToTable();
        }

        /// <summary>
        /// Returns one row per index on psTableName with its name and its primary-key and unique
        /// flags. A table with no indexes gives the empty IndexRS layout.
        /// </summary>
        public DataTable Indexes(string psTableName)
        {

            if (this.moDBSession == null)
            {
                throw new System.NullReferenceException("DBSession object not set.");
            }
            
            System.Data.Common.DbConnection loCon = Renrato.Common.AdoFactoryManager.GetFactory("SQLServer").CreateConnection();
            modGeneral.OpenConnection_DB(loCon, this.moDBSession);
            System.Data.DataTable dtResult = ((System.Data.OleDb.OleDbConnection)(loCon)).GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Indexes, new object[] {
                        null,
                        null,
                        null,
                        null,
                        psTableName});
            modGeneral.CloseConnection(loCon);
            loCon.Dispose();
            DataTable loRS = modGeneral.IndexRS();

            if ((dtResult.Rows.Count > 0))
            {
                // Each index has one rowset row per column, so keeping only ORDINAL_POSITION 1
                // lists each index once. Example: an index on (A, B) yields rows with ordinals 1
                // and 2, and only the first becomes a result row. That first row carries the
                // per-index flags copied below.
                DataRow[] rsPrimaryIndex = dtResult.Select("ORDINAL_POSITION = 1");
                foreach (DataRow rowPrimaryIndex in rsPrimaryIndex)
                {
                    DataRow loNew = loRS.NewRow();

                    loNew["table_name"] = psTableName;
                    loNew["index_name"] = rowPrimaryIndex["index_name"];
                    loNew["primary_key"] = rowPrimaryIndex["primary_key"];
                    loNew["unique"] = rowPrimaryIndex["Unique"];

                    loRS.Rows.Add(loNew);
                }
            }
   

            return loRS;
        }

        /// <summary>
        /// Returns the foreign keys defined on psTableName, with one row per key rather than one
        /// per column.
        /// </summary>
        public DataTable Keys(string psTableName)
        {
            if (this.moDBSession == null)
            {
                throw new System.NullReferenceException("DBSession object not set.");
            }

            System.Data.Common.DbConnection loCon = Renrato.Common.AdoFactoryManager.GetFactory("SQLServer").CreateConnection();
            modGeneral.OpenConnection_DB(loCon, this.moDBSession);
            // In the Foreign_Keys rowset the sixth restriction is FK_TABLE_NAME. This finds keys
            // where psTableName is the referencing table, not keys in other tables that point at
            // it.
            System.Data.DataTable dtResult = ((System.Data.OleDb.OleDbConnection)(loCon)).GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Foreign_Keys, new object[] {
                        null,
                        null,
                        null,
                        null,
                        null,
                        psTableName});
            modGeneral.CloseConnection(loCon);
            loCon.Dispose();
            DataTable loRS = modGeneral.KeyRS();

            if ((dtResult.Rows.Count > 0))
            {
                // Keeping ORDINAL 1 gives one row per foreign key. For a key over several columns,
                // only the first column pair appears in pk_column_name and fk_column_name.
                DataRow[] rows = dtResult.Select("ORDINAL = 1");
                foreach (DataRow row in rows)
                {
                    DataRow loNew = loRS.NewRow();

                    loNew["pk_table_name"] = row["PK_TABLE_NAME"];
                    loNew["pk_column_name"] = row["PK_COLUMN_NAME"];
                    loNew["fk_table_name"] = row["FK_TABLE_NAME"];
                    loNew["fk_column_name"] = row["FK_COLUMN_NAME"];
                    loNew["ordinal"] = row["ORDINAL"];
                    loNew["update_rule"] = row["UPDATE_RULE"];
                    loNew["delete_rule"] = row["DELETE_RULE"];
                    loNew["pk_name"] = row["PK_NAME"];
                    loNew["fk_name"] = row["FK_NAME"];

                    loRS.Rows.Add(loNew);
                }
            }

            return loRS;
        }

        /// <summary>
        /// Returns the primary-key constraint name for psTableName, or string.Empty when the
        /// Primary_Keys rowset has no row for it. The third restriction is TABLE_NAME. Every row of
        /// a composite key carries the same PK_NAME, so reading row 0 is enough.
        /// </summary>
        private string PrimaryKeyIndex(string psTableName)
        {
            if (this.moDBSession == null)
            {
                throw new System.NullReferenceException("DBSession object not set.");
            }
            string lsPK = string.Empty;

            System.Data.Common.DbConnection loCon = Renrato.Common.AdoFactoryManager.GetFactory("SQLServer").CreateConnection();
            modGeneral.OpenConnection_DB(loCon, this.moDBSession);
            System.Data.DataTable dtvalue = ((System.Data.OleDb.OleDbConnection)(loCon)).GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Primary_Keys, new object[] { 
                    null,
                    null,
                    psTableName
            });

            modGeneral.CloseConnection(loCon);
            loCon.Dispose();

            if (dtvalue.Rows.Count > 0)
            {
                lsPK = Convert.ToString(dtvalue.Rows[0]["PK_NAME"]);
            }

            return lsPK;
        }

        /// <summary>
        /// Returns the column definitions of psTableName sorted by ordinal_position, with a derived
        /// data_type_group, encoded defaults, and 0 or true in place of DBNull. Through
        /// PrimaryKeyIndex and IndexColumns it opens two more connections after the first is
        /// closed.
        /// </summary>
        public DataTable TableColumns(string psTableName)
        {
            if (this.moDBSession == null)
            {
                throw new System.NullReferenceException("DBSession object not set.");
            }
            int lnSize = 0;

            System.Data.Common.DbConnection loCon = Renrato.Common.AdoFactoryManager.GetFactory("SQLServer").CreateConnection();
            modGeneral.OpenConnection_DB(loCon, this.moDBSession);
            // In the Columns rowset the third restriction is TABLE_NAME. The fourth, COLUMN_NAME,
            // is null, so every column of the table is returned.
            System.Data.DataTable dtResult = ((System.Data.OleDb.OleDbConnection)(loCon)).GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Columns, new object[] {
                        null,
                        null,
                        psTableName,
                        null});
            modGeneral.CloseConnection(loCon);
            loCon.Dispose();
            DataTable loRS = modGeneral.ColumnRS();

            if ((dtResult.Rows.Count > 0))
            {
                // Primary-key columns are fetched only when the table has columns, so an unknown
                // table costs one query and returns the empty layout.
                DataTable rsIndexColumns = this.IndexColumns(this.PrimaryKeyIndex(psTableName), psTableName);

                foreach (DataRow row in dtResult.Rows)
                {
                    DataRow loNew = loRS.NewRow();

                    loNew["table_name"] = psTableName;
                    loNew["column_name"] = row["column_name"];
                    loNew["ordinal_position"] = row["ordinal_position"];

                    // lnSize feeds GetDataTypeGroup: numeric precision takes priority, then
                    // character length, otherwise 0. Example: a character column with DBNull
                    // precision and character_maximum_length 300 gets size 300, which maps to
                    // dtCharBLOB, while 255 would map to dtVarChar.
                    if ((row["numeric_precision"] != System.DBNull.Value))
                    {
                        lnSize = Convert.ToInt32(row["numeric_precision"]);
                    }
                    else
                    {
                        if ((row["character_maximum_length"] != System.DBNull.Value))
                        {
                            lnSize = Convert.ToInt32(row["character_maximum_length"]);
                        }
                        else
                        {
                            lnSize = 0;
                        }
                    }
                    loNew["data_type"] = row["data_type"];
                    loNew["data_type_group"] = this.GetDataTypeGroup(Convert.ToInt32(row["data_type"]), lnSize);
                    loNew["has_default"] = row["column_hasdefault"];
                    if ((row["column_default"] != System.DBNull.Value))
                    {
                        // For boolean columns the default text has all parentheses removed and is
                        // trimmed before encoding, so "((1))" becomes "1". Defaults of other types
                        // are encoded exactly as stored, parentheses included.
                        if ((Convert.ToInt32(loNew["data_type_group"]) == (int)DataTypeGroupEnum.dtBoolean))
                        {
                            string lsTemp = (Convert.ToString(row["column_default"]).Replace(")", ""));
                            lsTemp = lsTemp.Replace("(", "");
                            loNew["column_default"] = modGeneral.Encode(lsTemp.Trim());
                        }
                        else
                        {
                            loNew["column_default"] = modGeneral.Encode(Convert.ToString(row["column_default"]));
                        }
                    }
                    else
                    {
                        // A DBNull default becomes an empty string, so column_default never holds
                        // DBNull.
                        loNew["column_default"] = "";
                    }
                    loNew["numeric_precision"] = ((row["numeric_precision"] != System.DBNull.Value) ? row["numeric_precision"] : 0);

                    // Currency columns always get scale 4, whatever the provider reports in
                    // numeric_scale.
                    if ((Convert.ToInt32(loNew["data_type_group"]) == (int)DataTypeGroupEnum.dtCurrency))
                    {
                        loNew["numeric_scale"] = 4;
                    }
                    else
                    {
                        loNew["numeric_scale"] = ((row["numeric_scale"] != System.DBNull.Value) ? row["numeric_scale"] : 0);
                    }
                    loNew["character_maximum_length"] = ((row["character_maximum_length"] != System.DBNull.Value) ? row["character_maximum_length"] : 0);
                    // A DBNull is_nullable is taken as nullable. The primary-key pass below can
                    // still set it to false.
                    loNew["is_nullable"] = ((row["is_nullable"] != System.DBNull.Value) ? row["is_nullable"] : true);

                    loRS.Rows.Add(loNew);
                }

                // Each primary-key column is set to not nullable. The inner loop stops at the
                // first row whose name matches and that is still nullable; a column already false
                // is left as it is. Names are compared case-sensitively with ==.
                if ((rsIndexColumns.Rows.Count > 0))
                {
                    foreach (DataRow rsRow in rsIndexColumns.Rows)
                    {
                        string lsColumn = Convert.ToString(rsRow["column_name"]);

                        for (int i = 0; (i < loRS.Rows.Count); i++)
                        {
                            DataRow row = loRS.Rows[i];
                            if ((Convert.ToString(row["column_name"]) == lsColumn) && Convert.ToBoolean(row["is_nullable"]))
                            {
                                row["is_nullable"] = false;
                                break;
                            }
                        }
                    }
                }

                // The sort is set only when rows exist. ToTable always returns a new copy, so
                // callers never receive loRS itself.
                loRS.DefaultView.Sort = "ordinal_position";
            }

            return loRS.DefaultView.ToTable();
        }

        /// <summary>
        /// Returns the database's tables as table_name plus a fixed type of "TABLE". The schema is
        /// read only while moRSTables is null; later reads rebuild the result from the cache, so
        /// tables created in the meantime appear only after Refresh.
        /// </summary>
        public DataTable Tables
        {
            get
            {
                if (this.moDBSession == null)
                {
                    throw new System.NullReferenceException("DBSession object not set.");
                }

                if (this.moRSTables == null)
                {
                    System.Data.Common.DbConnection loCon = Renrato.Common.AdoFactoryManager.GetFactory("SQLServer").CreateConnection();
                    modGeneral.OpenConnection_DB(loCon, this.moDBSession);

                    // The fourth restriction of the Tables rowset is TABLE_TYPE. The Select then
                    // keeps only rows whose TABLE_TYPE is TABLE.
                    DataRow[] loRows = ((System.Data.OleDb.OleDbConnection)(loCon)).GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, new object[] {
                        null,
                        null,
                        null,
                        "TABLE"}).Select("TABLE_TYPE = \'TABLE\'");
                    // CopyToDataTable throws InvalidOperationException on an empty array, so zero
                    // matches store a new empty DataTable instead. Its Rows.Count of 0 stops the
                    // loop below from reading a table_name column that does not exist there.
                    moRSTables = (loRows.Length > 0) ? loRows.CopyToDataTable() : new DataTable();

                    modGeneral.CloseConnection(loCon);
                    loCon.Dispose();
                }

                // A new result table is built on every read, so changes a caller makes to it do
                // not reach the cache.
                DataTable loRS = modGeneral.TableRS();

                if (moRSTables.Rows.Count > 0)
                {
                    foreach (DataRow loRow in moRSTables.Rows)
                    {
                        DataRow loNew = loRS.NewRow();

                        loNew["table_name"] = loRow["table_name"];
                        loNew["type"] = "TABLE";

                        loRS.Rows.Add(loNew);
                    }
                }

                return loRS;
            }
        }

        /// <summary>
        /// Drops the cached table list so the next read of Tables queries the database again. When
        /// nothing is cached, it does nothing.
        /// </summary>
        public void Refresh()
        {
            if (this.moRSTables != null)
            {
                this.moRSTables.Dispose();
                this.moRSTables = null;
            }
        }

        /// <summary>
        /// Maps an OleDbType code from the Columns rowset to a DataTypeGroupEnum value returned as
        /// int. plSize matters only for the four sized character types. Unlisted types, and listed
        /// cases whose block is only a break, return 0.
        /// </summary>
        private int GetDataTypeGroup(int plAdoDataType, int plSize)
        {
            int lnDataTypeGroup = 0;
            lnDataTypeGroup = 0;

            switch (plAdoDataType)
            {
                case (int)System.Data.OleDb.OleDbType.TinyInt:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.SmallInt:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.Integer:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.BigInt:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtInteger;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.UnsignedTinyInt:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtUnsignedInteger;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.UnsignedSmallInt:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtUnsignedInteger;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.UnsignedInt:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtUnsignedInteger;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.UnsignedBigInt:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtUnsignedInteger;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.Single:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtSingle;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.Double:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtDouble;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.Currency:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtCurrency;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.Decimal:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtDecimal;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.Numeric:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtDecimal;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.Boolean:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtBoolean;
                        break;
                    }
                // Date and DBTimeStamp both group as dtDateTime, while DBDate groups as dtDate and
                // DBTime as dtTime.
                case (int)System.Data.OleDb.OleDbType.Date:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtDateTime;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.DBDate:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtDate;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.DBTime:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtTime;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.DBTimeStamp:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtDateTime;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.BSTR:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtVarChar;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.Char:
                    {
                        // Fixed and varying character types, narrow or wide, group as dtVarChar up
                        // to 255 characters and as dtCharBLOB above that. Example: a size of 255
                        // gives dtVarChar and 256 gives dtCharBLOB. A size of 0, which
                        // TableColumns passes when precision and length are both DBNull, also
                        // gives dtVarChar.
                        if ((plSize <= 255))
                        {
                            lnDataTypeGroup = (int)DataTypeGroupEnum.dtVarChar;
                        }
                        else
                        {
                            lnDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
                        }
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.VarChar:
                    {
                        if ((plSize <= 255))
                        {
                            lnDataTypeGroup = (int)DataTypeGroupEnum.dtVarChar;
                        }
                        else
                        {
                            lnDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
                        }
                        break;
                    }
                // Long character types are dtCharBLOB whatever their size.
                case (int)System.Data.OleDb.OleDbType.LongVarChar:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.WChar:
                    {
                        if ((plSize <= 255))
                        {
                            lnDataTypeGroup = (int)DataTypeGroupEnum.dtVarChar;
                        }
                        else
                        {
                            lnDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
                        }
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.VarWChar:
                    {
                        if ((plSize <= 255))
                        {
                            lnDataTypeGroup = (int)DataTypeGroupEnum.dtVarChar;
                        }
                        else
                        {
                            lnDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
                        }
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.LongVarWChar:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtCharBLOB;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.Binary:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtBinaryBLOB;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.VarBinary:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtBinaryBLOB;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.LongVarBinary:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtBinaryBLOB;
                        break;
                    }
                // VarNumeric groups as dtDouble, unlike Decimal and Numeric, which group as
                // dtDecimal.
                case (int)System.Data.OleDb.OleDbType.VarNumeric:
                    {
                        lnDataTypeGroup = (int)DataTypeGroupEnum.dtDouble;
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.IDispatch:
                    {
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.Error:
                    {
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.Variant:
                    {
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.IUnknown:
                    {
                        break;
                    }
                case 15:
                    {
                        break;
                    }
                case 132:
                    {
                        break;
                    }
                case 136:
                    {
                        break;
                    }
                case 137:
                    {
                        break;
                    }
                case (int)System.Data.OleDb.OleDbType.PropVariant:
                    {
                        break;
                    }
            }

            return lnDataTypeGroup;
        }

        /// <summary>
        /// Cached server version for GetVersion. It stays empty until a query returns a non-empty
        /// string.
        /// </summary>
        private string msVersion = string.Empty;

        /// <summary>
        /// Returns the server's ProductVersion string through the session, querying only while
        /// msVersion is null or empty. If the query yields an empty string, it runs again on the
        /// next call. The second argument is passed to ExecuteScalar as given.
        /// </summary>
        private string GetVersion()
        {
            if (string.IsNullOrEmpty(this.msVersion))
            {
                this.msVersion = Convert.ToString(this.moDBSession.ExecuteScalar("SELECT SERVERPROPERTY(\'ProductVersion\')", "8.00.2039"));
            }

            return this.msVersion;
        }

    }
}
#pragma warning restore 1591
