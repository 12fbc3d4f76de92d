/*
 * Wraps one database session behind a catalog that exports, imports and updates table data, and
 * copies table structure, columns and indexes into the connected database. Init must run first: it
 * builds the session from an attribute string and connects it, and every other member calls
 * through that session. SQL text comes from the session's SQL builder, which receives comma-joined
 * column lists where each name carries its two-digit data type group as a prefix. The import
 * methods choose between literal statements, multi-row batches capped by a character limit, and
 * parameterized inserts for binary and memo columns, depending on the dataset's row mode and the
 * provider's features.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Renrato.Common;
using Renrato.Sdk.Base;
using System.Collections.Specialized;

namespace mrg {
	public class DbCatalog {
		/// <summary>
		/// Row count at or above which exports use the snapshot organization, whatever the provider
		/// prefers.
		/// </summary>
		private const int LARGE_DATASET = 100000;
		private const int MULTI_INSERT_ROW_COUNT = 200;
		/// <summary>
		/// Character budget for one multi-row insert batch (512 × 1024); a single row whose text
		/// reaches it is inserted alone through parameters.
		/// </summary>
		private const int SQL_STATEMENT_LIMIT = 524288;
		/// <summary>
		/// Created and connected by Init and null until then, so every other member needs Init to
		/// have run.
		/// </summary>
		private IDBSession moDBSession;

		/// <summary>
		/// Applies the optional langId attribute as the error-message locale, then asks the adaptor
		/// factory for a session matching the attributes and connects it with the same attribute
		/// string.
		/// </summary>
		public void Init(string psAttributes) {
			string lsLangId;

			lsLangId = modGeneral.AttributeValue(psAttributes, "langId");
			if (lsLangId.Length > 0) {
				modErrorHandling.SetLocale(lsLangId);
			}

			DbAdaptorFactory loFactory = new DbAdaptorFactory();
			moDBSession = loFactory.GetDbSessionAdaptor(psAttributes);
			moDBSession.Connect(psAttributes);
		}

		public IDBSession Session {
			get {
				return moDBSession;
			}
		}
		/// <summary>
		/// Name, CatalogType and Location read the session attributes dbname, dbtype and
		/// dblocation; dbtype also selects the ADO.NET factory used for import parameters.
		/// </summary>
		public string Name {
			get {
				return moDBSession.AttributeValue("dbname");
			}
		}
		public string CatalogType {
			get {
				return moDBSession.AttributeValue("dbtype");
			}
		}
		public string Location {
			get {
				return moDBSession.AttributeValue("dblocation");
			}
		}

		// drops database
		public bool Drop() {
			// Drop and Create return true whenever the session call returns, so a failure can only
			// show up as an exception from the session.
			moDBSession.DropDB();
			return true;
		}

		// Creates the database
		public bool Create() {
			moDBSession.CreateDB();
			return true;
		}

		// Returns database attribute value
		public string DBProperty(string psString) {
			return moDBSession.AttributeValue(psString);
		}

		// Returns a reference to DbTables object
		public DbTables Tables() {
			// Builds a new DbTables bound to this catalog on every call; keep the returned object
			// to reuse it.
			DbTables loTables = new DbTables();
			loTables.Init(this);
			return loTables;
		}

		// returns the no of rows in a table
		public int GetDataRowCount(string psTableName) {
			// Runs the builder's count statement with "0" as the fallback value; Int32.Parse
			// throws if the scalar is not an integer.
			return Int32.Parse(moDBSession.ExecuteScalar(moDBSession.DbSqlBuilder().CountSql(psTableName), "0"));
		}

		// Checks if the DB provider supports the specified feature
		public bool IsFeatureSupported(string psFeature) {
			return moDBSession.IsFeatureSupported(psFeature);
		}

		/*
		 *
		 * Provider specific routines
		 *
		 *
		 */

		// Full Text Support
		public bool CanEnableFTS() {
			return moDBSession.CanEnableFTS();
		}

		// checks if the Full text search is enabled for the specified column
		public bool IsFTSEnabledFor(string psCatalogName, string psTableName, string psColumnName) {
			return moDBSession.IsFTSEnabledFor(psCatalogName, psTableName, psColumnName);
		}

		// enables the Full text search for the specified column
		public bool EnableFTS(string psCatalogName, string psTableName, string psColumnName) {
			return moDBSession.EnableFTS(psCatalogName, psTableName, psColumnName);
		}

		// disables the Full text search for the specified column
		public bool DisableFTS(string psCatalogName, string psTableName, string psColumnName, bool pbKeepIndex) {
			return moDBSession.DisableFTS(psCatalogName, psTableName, psColumnName, pbKeepIndex);
		}

		// Returns the fts catalog status
		public int FTSCatalogStatus(string psCatalogName) {
			return moDBSession.FTSCatalogStatus(psCatalogName);
		}

		// Returns the fts catalog size
		public float FTSCatalogSize(string psCatalogName) {
			return moDBSession.FTSCatalogSize(psCatalogName);
		}

		/*
		 *
		 * Data Routines
		 *
		 *
		 */

		// Returns a reference to DbDataSet object
		public DbDataSet ExportData(string psTableName) {
			DbDataSet loDataSet = null;

			  loDataSet = new DbDataSet();
			// Tables with LARGE_DATASET rows or more use BY_SNAPSHOT; smaller ones use BY_TABLE
			// only when the provider reports bulk_load_preffered. For example, 150000 rows gives
			// BY_SNAPSHOT, while 2000 rows on a bulk-load provider gives BY_TABLE.
			if (GetDataRowCount(psTableName) >= LARGE_DATASET) {
				// if dataset is big use snap shot approach
				loDataSet.Init(this, psTableName, "","", DbDataObject.DataOrganization.BY_SNAPSHOT);
			}
			else
				// if bulk load is the prefferd method
				if (moDBSession.IsFeatureSupported("bulk_load_preffered")) {
					loDataSet.Init(this, psTableName, "", "", DbDataObject.DataOrganization.BY_TABLE);
				} else {
					loDataSet.Init(this, psTableName, "", "", DbDataObject.DataOrganization.BY_SNAPSHOT);
				}
			return loDataSet;
		}

		// Returns a reference to DbDataSet object. Rows retreived are as per the specified criteria.
		public DbDataSet ExportDataByQuery(DbQuery poQuery) {
			DbDataSet loDataSet = null;
			DbConditionBuilder loBuilder = new DbConditionBuilder();
			// Turns the query's criteria and parameters into one condition string for the table;
			// that string filters both the row count below and the dataset itself.
			string lsCriteria = loBuilder.ToStringHashCode(moDBSession.DbSqlBuilder(), poQuery.Criteria, poQuery.Parameters, poQuery.TableName);

			loDataSet = new DbDataSet();
			string lsQuery = moDBSession.DbSqlBuilder().SelectSql(poQuery.TableName, "", lsCriteria);
			// Converts the generated SELECT into a count over the same criteria, so the size test
			// is made on the rows that will be exported.
			lsQuery = lsQuery.Replace("*", "COUNT(*)");
			// Same threshold rule as ExportData, applied to the filtered count and carrying the
			// query's column set.
			if (Int32.Parse(moDBSession.ExecuteScalar(lsQuery, "0")) >= LARGE_DATASET) {
				// if dataset is big use snap shot approach
				loDataSet.Init(this, poQuery.TableName,poQuery.ColumnSet, lsCriteria, DbDataObject.DataOrganization.BY_SNAPSHOT);
			}
			else
				// if bulk load is the prefferd method
				if (moDBSession.IsFeatureSupported("bulk_load_preffered")) {
					loDataSet.Init(this, poQuery.TableName, poQuery.ColumnSet, lsCriteria, DbDataObject.DataOrganization.BY_TABLE);
				} else {
					loDataSet.Init(this, poQuery.TableName, poQuery.ColumnSet, lsCriteria, DbDataObject.DataOrganization.BY_SNAPSHOT);
				}
			return loDataSet;
		}

		// Deletes all rows from the specified table.
		// pass an empty table name ("") to refresh the schema reader.
		public bool ClearData(string psTableName) {
			string lsSQL = string.Empty;

			// A null or empty name deletes nothing and only refreshes the schema reader; otherwise
			// every row goes through the builder's delete statement. Either way the result is
			// true.
			if (String.IsNullOrEmpty(psTableName)) {
				moDBSession.DbReader().Refresh();
			} else {
				lsSQL = moDBSession.DbSqlBuilder().DeleteSql(psTableName);
				moDBSession.ExecuteNoQuery(lsSQL);
			}
			return true;
		}

		/// <summary>
		/// The check finds "select" anywhere in the lowercased text, so any statement containing
		/// that word takes the scalar path, where success means the returned value is exactly "1".
		/// Other statements succeed when they report at least one affected row.
		/// </summary>
		public bool PassThroughQuery(string psSQL) {
			bool lbSuccess = false;

			// may be user has supplied a scalar query
			if (psSQL.ToLower().Contains("select")) {
				lbSuccess = moDBSession.ExecuteScalar(psSQL, "") == "1";
			} else {	// it may be a non query type ie. alter etc.
				lbSuccess = moDBSession.ExecuteNoQuery(psSQL) > 0;
			}
			return lbSuccess;
		}

		// Transfers the dataset source to this shema.
		// Uses bulk insert method.
		public bool ImportDataEx(string psTableName, DbDataSet poDataSet, DbColumnMap poColumnMap) {
			// BeginTransaction and EndTransaction bracket all the inserts. An exception before
			// EndTransaction leaves the transaction open, and the caller can then call
			// RollbackTransaction.
			string lsSQL = string.Empty,
				   lsColumnLst = string.Empty,
				   lsValues = string.Empty;
			DbColumn loColumn = null;
			DbColumn loMapColumn = null;
			DbBlob loBlob = null;
			System.Data.Common.DbParameter loParameter = null;
			StringBuilder lsValueLst = null;
			int lParameterSize = 0,
				liValueLen = 0,
				liRowCount = 0,
				liMaxLength = 0;
			string lsCharToken = string.Empty;

			// begin transaction
			moDBSession.BeginTransaction();

			// create parameters
			OrderedDictionary loParameters = new OrderedDictionary();
			// get the column list
			foreach (DbMap loMap in poColumnMap) {
				// Each map adds its source column to the column list as a two-digit type group
				// followed by the name; group 5 with name Notes gives "05Notes". Only
				// column-to-column maps with a binary or memo source also get a parameter, named
				// after the target column.
				loColumn = loMap.MapFrom;
				lsColumnLst += "," + ((int)loColumn.DataTypeGroup).ToString("00") + loColumn.ColumnName;
				switch (loMap.MapType) {
				case DbMap.MapTypeEnum.mtColumn:
					loMapColumn = (DbColumn)loMap.MapTo;
					if (loColumn.DataTypeGroup == DbColumn.DataTypeGroups.DT_BINARY ||
						loColumn.DataTypeGroup == DbColumn.DataTypeGroups.DT_MEMOTEXT) {
						// The parameter comes from the ADO.NET factory named for the session's
						// dbtype, so it matches the provider. Keys are the lowercased target
						// names, so two targets that differ only in case make
						// OrderedDictionary.Add throw.
						loParameter = AdoFactoryManager.GetFactory(DbAdaptorFactory.GetFactoryName(moDBSession.AttributeValue("dbtype"))).CreateParameter();
						loParameter.ParameterName = loMapColumn.ColumnName;
						if (loColumn.DataTypeGroup == DbColumn.DataTypeGroups.DT_BINARY) {
							loParameter.DbType = DbType.Binary;
						} else {
							loParameter.DbType = DbType.String;
						}
						loParameters.Add(loParameter.ParameterName.ToLower(), loParameter);
						loParameter = null;
					}
					loMapColumn = null;
					break;
				}
				loColumn = null;
			}

			// Drops the leading comma; a column map with no entries leaves an empty string, and
			// Substring(1) then throws.
			lsColumnLst = lsColumnLst.Substring(1);

			// create the insert sql.
			IDbSqlBuilder loSQLBuilder = moDBSession.DbSqlBuilder();

			// for a table manually generate DML
			if (poDataSet.Rows.Mode == DbDataObject.DataOrganization.BY_TABLE ||
				poDataSet.Rows.Mode == DbDataObject.DataOrganization.BY_SNAPSHOT) {
				// Reached for BY_TABLE and BY_SNAPSHOT rows, whose values are written into the SQL
				// as literals with the "=" marker; other row modes use the per-row parameterized
				// branch further down.
				if (moDBSession.IsFeatureSupported("multi_row_insert")) {
					// Batch separator: "%" plus the hex code of ';', which gives "%3B".
					lsCharToken = "%" + ((int)';').ToString("X");
					lsValueLst = new StringBuilder();
					liRowCount = 0;
					liValueLen = 0;
					foreach (DbDataRow loRow in poDataSet.Rows) {
						lsValues = basUtility.MappedValueString(loRow, poColumnMap, ",", "=");
						// Rewrites any separator inside the row text to "%3%B", so the only "%3B"
						// sequences in a batch are those appended between rows.
						lsValues = lsValues.Replace(lsCharToken, "%3%B");
						liMaxLength = lsValues.Length;
						liRowCount++;
						// make sure only limited nos of rows are created per multi-row insert
						// do not compare at 64,000 b'cos, if the table has memotext
						// column the statement maybe larger!
						if ((liValueLen + liMaxLength) >= SQL_STATEMENT_LIMIT) {	
							if (liValueLen > 0) {
								lsSQL = loSQLBuilder.BulkInsertSql(psTableName, lsColumnLst, lsValueLst.ToString(), "=");
								moDBSession.ExecuteNoQuery(lsSQL);
								liRowCount = 0;
								liValueLen = 0;
								lsValueLst.Remove(0, lsValueLst.Length);
							}

							// The oversized row is rebuilt with "?" markers, and its binary and
							// memo values are bound through the parameters built above.
							if (liMaxLength >= SQL_STATEMENT_LIMIT) {	// use parameters insert
								lsValues = basUtility.MappedValueString(loRow, poColumnMap, ",", "?");
								lsSQL = loSQLBuilder.InsertSql(psTableName, lsColumnLst, lsValues, "?");
								foreach (System.Data.Common.DbParameter loPar in loParameters.Values) {
									lParameterSize = 0;
									// A null value binds as null with size 4; a text blob binds
									// its text at the blob size, and a binary blob binds its bytes
									// at size plus one. Every parameter is reassigned for each
									// row, so no value carries over from an earlier row.
									if (loRow.Isnullvalue(loPar.ParameterName)) {
										lParameterSize = "NULL".Length;
										loPar.Size = lParameterSize;
										loPar.Value = null;
									} else {
										loBlob = (DbBlob)loRow[loPar.ParameterName];
										if (loBlob.IsBinary == false) {
											loPar.Size = loBlob.size;
											loPar.Value = loBlob.text;
										} else {
											loPar.Size = loBlob.size + 1;
											loPar.Value = loBlob.DataBytes;
										}
										loBlob = null;
									}
								}
								loParameter = null;
								// Resetting the counters makes the next row start a fresh batch
								// with no separator in front of it.
								moDBSession.ExecuteNoQueryEx(lsSQL, loParameters);
								liRowCount = 0;
								liValueLen = 0;
							} else {
								lsValueLst.Append(lsValues);
								liRowCount++;
								liValueLen = liMaxLength;
							}
						} else {
							// The separator goes before every row except the first of a batch;
							// that first row already has liRowCount 1 because of the increment
							// above.
							if (liRowCount > 1) { // save additional comma!
								lsValueLst.Append(lsCharToken);
							}
							lsValueLst.Append(lsValues);
							liValueLen += liMaxLength;
						}
					}
					// Sends the batch left over after the last row; an empty dataset sends
					// nothing.
					if (liRowCount > 0) {
						lsSQL = loSQLBuilder.BulkInsertSql(psTableName, lsColumnLst, lsValueLst.ToString(), "=");
						moDBSession.ExecuteNoQuery(lsSQL);
					}
					lsValueLst = null;
				} else {	// does not support multirow
					// Without multi-row support each row is its own insert. When binary or memo
					// parameters exist, a row whose literal text reaches SQL_STATEMENT_LIMIT is
					// sent through "?" parameters instead.
					if (loParameters.Count > 0) { // has extra parameters to deal
						// dynamically build the insert string per row
						foreach (DbDataRow loRow in poDataSet.Rows) {
							lsValues = basUtility.MappedValueString(loRow, poColumnMap, ",", "=");
							if (lsValues.Length < DbCatalog.SQL_STATEMENT_LIMIT) { // no extra parameters
								lsSQL = loSQLBuilder.InsertSql(psTableName, lsColumnLst, lsValues, "=");
								moDBSession.ExecuteNoQuery(lsSQL);
							}
							 else { // has memotext values
								lsValues = basUtility.MappedValueString(loRow, poColumnMap, ",", "?");
								lsSQL = loSQLBuilder.InsertSql(psTableName, lsColumnLst, lsValues, "?");
								foreach (System.Data.Common.DbParameter loPar in loParameters.Values) {
									lParameterSize = 0;
									if (loRow.Isnullvalue(loPar.ParameterName)) {
										lParameterSize = "NULL".Length;
										loPar.Size = lParameterSize;
										loPar.Value = null;
									} else {
										loBlob = (DbBlob)loRow[loPar.ParameterName];
										if (loBlob.IsBinary == false) {
											loPar.Size = loBlob.size;
											loPar.Value = loBlob.text;
										} else {
											loPar.Size = loBlob.size + 1;
											loPar.Value = loBlob.DataBytes;
										}
										loBlob = null;
									}
								}
								loParameter = null;
								// execute the sql statement
								moDBSession.ExecuteNoQueryEx(lsSQL, loParameters);
							}
						}
					} else { // no memotext  values
						// preapre the sql for reuse
						foreach (DbDataRow loRow in poDataSet.Rows) {
							// With no binary or memo columns, every row becomes a literal insert
							// whatever its size.
							lsValues = basUtility.MappedValueString(loRow, poColumnMap, ",", "=");
							lsSQL = loSQLBuilder.InsertSql(psTableName, lsColumnLst, lsValues, "=");
							moDBSession.ExecuteNoQuery(lsSQL);
						}
					}
				}
			} else {	// has parameterized values
				// Row modes other than BY_TABLE and BY_SNAPSHOT bind parameters for every row, one
				// ExecuteNoQueryEx per row, reusing the same parameter objects.
				foreach (DbDataRow loRow in poDataSet.Rows) {
					lsValues = basUtility.MappedValueString(loRow, poColumnMap, ",", "?");
					lsSQL = loSQLBuilder.InsertSql(psTableName, lsColumnLst, lsValues, "?");
					// clear parameter values
					foreach (System.Data.Common.DbParameter loPar in loParameters.Values) {
						lParameterSize = 0;
						if (loRow.Isnullvalue(loPar.ParameterName)) {
							lParameterSize = "NULL".Length;
							loPar.Size = lParameterSize;
							loPar.Value = null;
						} else {
							loBlob = (DbBlob)loRow[loPar.ParameterName];
							if (loBlob.IsBinary == false) {
								loPar.Size = loBlob.size;
								loPar.Value = loBlob.text;
							} else {
								loPar.Size = loBlob.size + 1;
								loPar.Value = loBlob.DataBytes;
							}
							loBlob = null;
						}
					}
					loParameter = null;
					// execute the sql statement
					moDBSession.ExecuteNoQueryEx(lsSQL, loParameters);
				}
			}
			// Reaching this point always yields true; failures surface as exceptions from the
			// session.
			bool lbSuccess = true;

			loSQLBuilder = null;
			loParameters = null;
			// commit transaction
			moDBSession.EndTransaction();
			return lbSuccess;
		}

		/// <summary>
		/// Follows the same transaction, batching and parameter rules as ImportDataEx, except that
		/// columns come directly from the dataset and row text from the row's own GetString, with
		/// no column map; every binary or memo column gets a parameter under its own name.
		/// </summary>
		public bool ImportData(string psTableName, DbDataSet poDataSet) {
			string lsSQL = string.Empty,
				   lsColumnLst = string.Empty,
				   lsValues = string.Empty;
			DbBlob loBlob = null;
			System.Data.Common.DbParameter loParameter = null;
			StringBuilder lsValueLst = null;
			int lParameterSize = 0,
				liValueLen = 0,
				liRowCount = 0,
				liMaxLength = 0;
			string lsCharToken = string.Empty;

			// begin transaction
			moDBSession.BeginTransaction();

			// create parameters
			OrderedDictionary loParameters = new OrderedDictionary();
			// get the column list
			foreach (DbDataColumn loColumn in poDataSet.Columns) {
				lsColumnLst += "," + ((int)loColumn.DataTypeGroup).ToString("00") + loColumn.ColumnName;
				if (loColumn.DataTypeGroup == DbColumn.DataTypeGroups.DT_BINARY ||
					loColumn.DataTypeGroup == DbColumn.DataTypeGroups.DT_MEMOTEXT) {
					loParameter = AdoFactoryManager.GetFactory(DbAdaptorFactory.GetFactoryName(moDBSession.AttributeValue("dbtype"))).CreateParameter();
					loParameter.ParameterName = loColumn.ColumnName;
					if (loColumn.DataTypeGroup == DbColumn.DataTypeGroups.DT_BINARY) {
						loParameter.DbType = DbType.Binary;
					} else {
						loParameter.DbType = DbType.String;
					}
					loParameters.Add(loParameter.ParameterName.ToLower(), loParameter);
					loParameter = null;
				}
			}

			lsColumnLst = lsColumnLst.Substring(1);

			// create the insert sql.
			IDbSqlBuilder loSQLBuilder = moDBSession.DbSqlBuilder();

			// for a table manually generate DML
			if (poDataSet.Rows.Mode == DbDataObject.DataOrganization.BY_TABLE ||
				poDataSet.Rows.Mode == DbDataObject.DataOrganization.BY_SNAPSHOT) {
				// Batches exactly as ImportDataEx does: "%3B" separators, a flush before a batch
				// would reach SQL_STATEMENT_LIMIT, and oversized rows inserted alone with
				// parameters.
				if (moDBSession.IsFeatureSupported("multi_row_insert")) {
					lsCharToken = "%" + ((int)';').ToString("X");
					lsValueLst = new StringBuilder();
					liRowCount = 0;
					liValueLen = 0;
					foreach (DbDataRow loRow in poDataSet.Rows) {
						// The "=" form writes the values into the statement as literals; the "?"
						// form used for oversized rows goes with the parameter set.
						lsValues = loRow.GetString(",", "=");
						lsValues = lsValues.Replace(lsCharToken, "%3%B");
						liMaxLength = lsValues.Length;
						liRowCount++;
						// make sure only limited nos of rows are created per multi-row insert
						// do not compare at 64,000 b'cos, if the table has memotext
						// column the statement maybe larger!
						if ((liValueLen + liMaxLength) >= SQL_STATEMENT_LIMIT) {	
							if (liValueLen > 0) {
								lsSQL = loSQLBuilder.BulkInsertSql(psTableName, lsColumnLst, lsValueLst.ToString(), "=");
								moDBSession.ExecuteNoQuery(lsSQL);
								liRowCount = 0;
								liValueLen = 0;
								lsValueLst.Remove(0, lsValueLst.Length);
							}
							if (liMaxLength >= SQL_STATEMENT_LIMIT) {	// use parameters insert
								lsValues = loRow.GetString(",", "?");
								lsSQL = loSQLBuilder.InsertSql(psTableName, lsColumnLst, lsValues, "?");
								foreach (System.Data.Common.DbParameter loPar in loParameters.Values) {
									lParameterSize = 0;
									if (loRow.Isnullvalue(loPar.ParameterName)) {
										lParameterSize = "NULL".Length;
										loPar.Size = lParameterSize;
										loPar.Value = null;
									} else {
										loBlob = (DbBlob)loRow[loPar.ParameterName];
										if (loBlob.IsBinary == false) {
											loPar.Size = loBlob.size;
											loPar.Value = loBlob.text;
										} else {
											loPar.Size = loBlob.size + 1;
											loPar.Value = loBlob.DataBytes;
										}
										loBlob = null;
									}
								}
								loParameter = null;
								moDBSession.ExecuteNoQueryEx(lsSQL, loParameters);
								liRowCount = 0;
								liValueLen = 0;
							} else {
								lsValueLst.Append(lsValues);
								liRowCount++;
								liValueLen = liMaxLength;
							}
						} else {
							if (liRowCount > 1) { // save additional comma!
								lsValueLst.Append(lsCharToken);
							}
							lsValueLst.Append(lsValues);
							liValueLen += liMaxLength;
						}
					}
					if (liRowCount > 0) {
						lsSQL = loSQLBuilder.BulkInsertSql(psTableName, lsColumnLst, lsValueLst.ToString(), "=");
						moDBSession.ExecuteNoQuery(lsSQL);
					}
					lsValueLst = null;
				} else {	// does not support multirow
					if (loParameters.Count > 0) { // has extra parameters to deal
						// dynamically build the insert string per row
						foreach (DbDataRow loRow in poDataSet.Rows) {
							lsValues = loRow.GetString(",", "=");
							if (lsValues.Length < DbCatalog.SQL_STATEMENT_LIMIT) { // no extra parameters
								lsSQL = loSQLBuilder.InsertSql(psTableName, lsColumnLst, lsValues, "=");
								moDBSession.ExecuteNoQuery(lsSQL);
							}
							 else { // has memotext values
								lsValues = loRow.GetString(",", "?");
								lsSQL = loSQLBuilder.InsertSql(psTableName, lsColumnLst, lsValues, "?");
								foreach (System.Data.Common.DbParameter loPar in loParameters.Values) {
									lParameterSize = 0;
									if (loRow.Isnullvalue(loPar.ParameterName)) {
										lParameterSize = "NULL".Length;
										loPar.Size = lParameterSize;
										loPar.Value = null;
									} else {
										loBlob = (DbBlob)loRow[loPar.ParameterName];
										if (loBlob.IsBinary == false) {
											loPar.Size = loBlob.size;
											loPar.Value = loBlob.text;
										} else {
											loPar.Size = loBlob.size + 1;
											loPar.Value = loBlob.DataBytes;
										}
										loBlob = null;
									}
								}
								loParameter = null;
								// execute the sql statement
								moDBSession.ExecuteNoQueryEx(lsSQL, loParameters);
							}
						}
					} else { // no memotext  values
						// preapre the sql for reuse
						foreach (DbDataRow loRow in poDataSet.Rows) {
							lsValues = loRow.GetString(",", "=");
							lsSQL = loSQLBuilder.InsertSql(psTableName, lsColumnLst, lsValues, "=");
							moDBSession.ExecuteNoQuery(lsSQL);
						}
					}
				}
			} else {	// has parameterized values
				foreach (DbDataRow loRow in poDataSet.Rows) {
					lsValues = loRow.GetString(",", "?");
					lsSQL = loSQLBuilder.InsertSql(psTableName, lsColumnLst, lsValues, "?");
					// clear parameter values
					foreach (System.Data.Common.DbParameter loPar in loParameters.Values) {
						lParameterSize = 0;
						if (loRow.Isnullvalue(loPar.ParameterName)) {
							lParameterSize = "NULL".Length;
							loPar.Size = lParameterSize;
							loPar.Value = null;
						} else {
							loBlob = (DbBlob)loRow[loPar.ParameterName];
							if (loBlob.IsBinary == false) {
								loPar.Size = loBlob.size;
								loPar.Value = loBlob.text;
							} else {
								loPar.Size = loBlob.size + 1;
								loPar.Value = loBlob.DataBytes;
							}
							loBlob = null;
						}
					}
					loParameter = null;
					// execute the sql statement
					moDBSession.ExecuteNoQueryEx(lsSQL, loParameters);
				}
			}
			bool lbSuccess = true;

			loSQLBuilder = null;
			loParameters = null;
			// commit transaction
			moDBSession.EndTransaction();
			return lbSuccess;
		}

		/// <summary>
		/// Sends one update statement inside its own transaction. poDataRow supplies the new
		/// values, while psAttributes names the identifying columns and psAttributeValue is the
		/// value passed for them to the builder's UpdateByAttributeSql.
		/// </summary>
		public bool UpdateDataByAttribute(string psTableName,
								 DbDataSet poDataSet,
								 DbDataRow poDataRow,
								 string psAttributes,
								 string psAttributeValue
		) {
			string lsSQL = string.Empty;
			DbColumn loColumn = null;
			DbDataColumn loDataColumn = null;
			DbBlob loBlob = null;
			System.Data.Common.DbParameter loParameter = null;

			// begin transaction
			moDBSession.BeginTransaction();

			// create parameters
			OrderedDictionary loParameters = new OrderedDictionary();
			string columnLst = string.Empty;
			// The column list and the binary and memo parameters come from the dataset's columns,
			// as in ImportData.
			foreach (object loCol in poDataSet.Columns) {
				loDataColumn = (DbDataColumn)loCol;
				columnLst += "," + ((int)loDataColumn.DataTypeGroup).ToString("00") + loDataColumn.ColumnName;
				if (loDataColumn.DataTypeGroup == DbColumn.DataTypeGroups.DT_BINARY ||
					loDataColumn.DataTypeGroup == DbColumn.DataTypeGroups.DT_MEMOTEXT) {
					loParameter = AdoFactoryManager.GetFactory(DbAdaptorFactory.GetFactoryName(moDBSession.AttributeValue("dbtype"))).CreateParameter();
					loParameter.ParameterName = loDataColumn.ColumnName;
					if (loDataColumn.DataTypeGroup == DbColumn.DataTypeGroups.DT_BINARY) {
						loParameter.DbType = DbType.Binary;
					} else {
						loParameter.DbType = DbType.String;
					}
					loParameters.Add(loParameter.ParameterName.ToLower(), loParameter);
				}
			}
			columnLst = columnLst.Substring(1);


			// create attributes lst
			string[] asAttributes = psAttributes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			// get the column list
			string lsAttributeLst = string.Empty;
			// Attribute names are split on commas with empty entries dropped, then looked up in
			// the table's columns through a newly built DbTables; each one gets a type-group
			// prefix like the column list. With no names, the list stays empty.
			DbColumns loColumns = this.Tables().Item(psTableName).Columns;
			foreach (string lsAttribute in asAttributes) {
				loColumn = loColumns.Item(lsAttribute);
				lsAttributeLst += "," + ((int)loColumn.DataTypeGroup).ToString("00") + loColumn.ColumnName;
			}
			lsAttributeLst = String.IsNullOrEmpty(lsAttributeLst) ? lsAttributeLst : lsAttributeLst.Substring(1);

			// create the update sql.
			IDbSqlBuilder loSQLBuilder = moDBSession.DbSqlBuilder();
			// for a table manually generate DML
			if (poDataSet.Rows.Mode == DbDataObject.DataOrganization.BY_TABLE ||
				poDataSet.Rows.Mode == DbDataObject.DataOrganization.BY_SNAPSHOT) {
				// Literal modes write the row's values into the statement; other modes bind binary
				// and memo values through the parameters.
				lsSQL = loSQLBuilder.UpdateByAttributeSql(psTableName, columnLst, poDataRow.GetString(",", "="), "=", lsAttributeLst, psAttributeValue);
				moDBSession.ExecuteNoQuery(lsSQL);
			} else {	// has parameterized values
				lsSQL = loSQLBuilder.UpdateByAttributeSql(psTableName, columnLst, poDataRow.GetString(",", "?"), "?", lsAttributeLst, psAttributeValue);
				// clear parameter values
				foreach (System.Data.Common.DbParameter loPar in loParameters.Values) {
					if (poDataRow.Isnullvalue(loPar.ParameterName)) {
						loPar.Size = "NULL".Length;
						loPar.Value = null;
					} else {
						loBlob = (DbBlob)poDataRow[loPar.ParameterName];
						if (loBlob.IsBinary == false) {
							loPar.Size = loBlob.size;
							loPar.Value = loBlob.text;
						} else {
							loPar.Size = loBlob.size + 1;
							loPar.Value = loBlob.DataBytes;
						}
					}
				}
				// execute the sql statement
				moDBSession.ExecuteNoQueryEx(lsSQL, loParameters);
			}

			bool lbSuccess = true;

			// commit transaction
			moDBSession.EndTransaction();
			return lbSuccess;
		}

		/// <summary>
		/// Inserts one row without a transaction of its own, so callers can group several rows with
		/// BeginTransaction and EndTransaction. The statement form follows the dataset's row mode,
		/// as in ImportData.
		/// </summary>
		public bool ImportDataRow(string psTableName,
								 DbDataSet poDataSet,
								 DbDataRow poDataRow 
		) {
			string lsSQL = string.Empty;
			DbBlob loBlob = null;
			System.Data.Common.DbParameter loParameter = null;

			// create parameters
			OrderedDictionary loParameters = new OrderedDictionary();
			string columnLst = string.Empty;
			foreach (DbDataColumn loColumn in poDataSet.Columns) {
				columnLst += "," + ((int)loColumn.DataTypeGroup).ToString("00") + loColumn.ColumnName;
				if (loColumn.DataTypeGroup == DbColumn.DataTypeGroups.DT_BINARY ||
					loColumn.DataTypeGroup == DbColumn.DataTypeGroups.DT_MEMOTEXT) {
					loParameter = AdoFactoryManager.GetFactory(DbAdaptorFactory.GetFactoryName(moDBSession.AttributeValue("dbtype"))).CreateParameter();
					loParameter.ParameterName = loColumn.ColumnName;
					if (loColumn.DataTypeGroup == DbColumn.DataTypeGroups.DT_BINARY) {
						loParameter.DbType = DbType.Binary;
					} else {
						loParameter.DbType = DbType.String;
					}
					loParameters.Add(loParameter.ParameterName.ToLower(), loParameter);
				}
			}
			columnLst = columnLst.Substring(1);

			// create the insert sql.
			IDbSqlBuilder loSQLBuilder = moDBSession.DbSqlBuilder();
			// for a table manually generate DML
			if (poDataSet.Rows.Mode == DbDataObject.DataOrganization.BY_TABLE ||
				poDataSet.Rows.Mode == DbDataObject.DataOrganization.BY_SNAPSHOT) {
				lsSQL = loSQLBuilder.InsertSql(psTableName, columnLst, poDataRow.GetString(",", "="), "=");
				moDBSession.ExecuteNoQuery(lsSQL);
			} else {	// has parameterized values
				lsSQL = loSQLBuilder.InsertSql(psTableName, columnLst, poDataRow.GetString(",", "?"), "?");
				// clear parameter values
				foreach (System.Data.Common.DbParameter loPar in loParameters.Values) {
					if (poDataRow.Isnullvalue(loPar.ParameterName)) {
						loPar.Size = "NULL".Length;
						loPar.Value = null;
					} else {
						loBlob = (DbBlob)poDataRow[loPar.ParameterName];
						if (loBlob.IsBinary == false) {
							loPar.Size = loBlob.size;
							loPar.Value = loBlob.text;
						} else {
							loPar.Size = loBlob.size + 1;
							loPar.Value = loBlob.DataBytes;
						}
					}
				}
				// execute the sql statement
				moDBSession.ExecuteNoQueryEx(lsSQL, loParameters);
			}
			return true;
		}

		// Transfers the table columns & attributes to this shema.
		public bool ImportTable(DbTable poTable) {
			bool lbSuccess = false;
			string lsProperty = string.Empty;
			string lsIdxColLst = string.Empty;
			string lsAlterProp = string.Empty;
			DbColumn loIdxCol = null;
			StringBuilder lsIdxLst = null;
			int iProperty = 0;

			IDbSqlBuilder loSQLBuilder = moDBSession.DbSqlBuilder();
			DbColumns loDbCols = poTable.Columns;
			string lsCmn = loDbCols.GetString(",", ";");

			// Providers that accept indexes inside CREATE TABLE receive them in the property
			// string: entries joined by ";", each being the index GetString, then "|", then its
			// column list. Example: a primary index ix on table t over a ascending and b
			// descending gives "t,ix,-1,0|a<,b>".
			if (moDBSession.IsFeatureSupported("create_index_in_create_table")) {
				lsIdxLst = new StringBuilder();
				foreach (DbIndex loIdx in poTable.Indexes) {
					lsIdxLst.Append(";");
					lsIdxLst.Append(loIdx.GetString(","));
					lsIdxLst.Append("|");
					DbIdxColumns loIdxCols = loIdx.Columns;
					lsIdxColLst = string.Empty;
					foreach (DbIdxColumn loIdxColumn in loIdxCols) {
						lsIdxColLst += "," + loIdxColumn.ColumnName;
						if (loIdxColumn.SortOrder == DbIdxColumn.SortOrderEnum.soUnknown ||
							loIdxColumn.SortOrder == DbIdxColumn.SortOrderEnum.soAscending) {
							// An unknown sort order counts as ascending and is marked "<"; any
							// other order is marked ">".
							lsIdxColLst += "<";
						} else {
							lsIdxColLst += ">";
						}
					}
					lsIdxColLst = lsIdxColLst.Substring(1);
					lsIdxLst.Append(lsIdxColLst);
				}
				if (lsIdxLst.Length > 0) {
					// Removes the ';' in front of the first entry; a table with no indexes leaves
					// an empty property string.
					lsIdxLst.Remove(0, 1);
				}
				lsProperty = lsIdxLst.ToString();
			}

			string lsSQL = loSQLBuilder.CreateTableSql(poTable.TableName, lsCmn, lsProperty);
			// Each later statement overwrites lbSuccess, so the result reflects the last statement
			// executed.
			lbSuccess = moDBSession.ExecuteNoQuery(lsSQL) > 0;

			// Otherwise indexes are created one by one after the table. Nullable primary-key
			// columns are altered first, then CreateIndexSql runs with the flag mask.
			if (!moDBSession.IsFeatureSupported("create_index_in_create_table")) {
				foreach (DbIndex loIdx in poTable.Indexes) {
					DbIdxColumns loIdxCols = loIdx.Columns;
					// Starts as null, which string concatenation treats as empty; an index with no
					// columns leaves it null, and Substring then throws.
					lsIdxColLst = null;
					foreach (DbIdxColumn loIdxColumn in loIdxCols) {
						lsIdxColLst += "," + loIdxColumn.ColumnName;
						if (loIdxColumn.SortOrder == DbIdxColumn.SortOrderEnum.soUnknown ||
							loIdxColumn.SortOrder == DbIdxColumn.SortOrderEnum.soAscending) {
							lsIdxColLst += "<";
						} else {
							lsIdxColLst += ">";
						}

						if (loIdx.PrimaryKey) { // change the column to not null
							loIdxCol = loDbCols.Item(loIdxColumn.ColumnName);
							// IsNullable of -1 marks a nullable column. The alter sends the
							// column's whole definition as eleven comma-separated fields, the last
							// being draft type dtNone.
							if (loIdxCol.IsNullable == -1) {
								lsAlterProp = poTable.TableName + "," +
											  loIdxCol.ColumnName + "," +
											  loIdxCol.ListOrder.ToString() + "," +
											  loIdxCol.DataType.ToString() + "," +
											  loIdxCol.DataTypeGroup.ToString() + "," +
											  (loIdxCol.HasDefault ? -1 : 0).ToString() + "," +
											  loIdxCol.Default + "," +
											  loIdxCol.NumericPrecision.ToString() + "," +
											  loIdxCol.NumericScale.ToString() + "," +
											  loIdxCol.MaxCharLength.ToString() + "," +
											  ((int)DbColumn.DraftTypes.dtNone).ToString();
								lsSQL = loSQLBuilder.AlterColumnSql(poTable.TableName, lsAlterProp);
								lbSuccess = moDBSession.ExecuteNoQuery(lsSQL) > 0;
							}
						}
					}
					lsIdxColLst = lsIdxColLst.Substring(1);

					// Flags combine by bitwise OR: primary key 1 and unique 2, so a unique primary
					// key passes 3.
					iProperty = 0;
					if (loIdx.PrimaryKey) {
						iProperty = iProperty | ((int)DbIndex.IndexPropertyOptions.pmPrimaryKey);
					}
					if (loIdx.Unique) {
						iProperty = iProperty | ((int)DbIndex.IndexPropertyOptions.pmUnique);
					}
					lsSQL = loSQLBuilder.CreateIndexSql(loIdx.IndexName, poTable.TableName, lsIdxColLst, iProperty);
					lbSuccess = moDBSession.ExecuteNoQuery(lsSQL) > 0;
				}
			}

			// The schema reader is refreshed only after success, so it then reflects the new
			// table.
			if (lbSuccess) {
				moDBSession.DbReader().Refresh();
			}
			return lbSuccess;
		}

		// Transfers the columns &  to a table in this schema.
		public bool ImportColumns(DbColumns poColumns) {
			return false;
		}

		// Transfers a column to a table in this schema.
		public bool ImportColumn(string psTableName, DbColumn poColumn) {
			// Adds one column from its comma-delimited GetString through AddColumnSql, and
			// refreshes the schema reader when the statement reports a positive count.
			IDbSqlBuilder loSQLBuilder = moDBSession.DbSqlBuilder();
			string lsColumn = poColumn.GetString(",");

			string lsSQL = loSQLBuilder.AddColumnSql(psTableName, lsColumn);
			bool lbSuccess = moDBSession.ExecuteNoQuery(lsSQL) > 0;
			if (lbSuccess) {
				moDBSession.DbReader().Refresh();
			}
			return lbSuccess;
		}

		// Transfers the index of a column to this shema.
		public bool ImportIndex(string psTableName, DbColumn poColumn, DbIndex poIndex) {
			// Builds the index column list in the same "name<" / "name>" form as ImportTable, then
			// creates the index with the primary-key and unique flags.
			DbColumn loIdxCol = poColumn;
			string lsIdxColLst = string.Empty;
			string lsAlterProp = string.Empty;
			int iProperty = 0;

			IDbSqlBuilder loSQLBuilder = moDBSession.DbSqlBuilder();
			DbIdxColumns loIdxCols = poIndex.Columns;
			lsIdxColLst = null;
			foreach (DbIdxColumn loIdxColumn in loIdxCols) {
				lsIdxColLst += "," + loIdxColumn.ColumnName;
				if (loIdxColumn.SortOrder == DbIdxColumn.SortOrderEnum.soUnknown ||
					loIdxColumn.SortOrder == DbIdxColumn.SortOrderEnum.soAscending) {
					lsIdxColLst += "<";
				} else {
					lsIdxColLst += ">";
				}

				// The alter always describes poColumn rather than the loop's column, and it
				// repeats once per index column while the index is primary and poColumn is
				// nullable.
				if (poIndex.PrimaryKey && poColumn.IsNullable == -1) { // change the column to not null
					lsAlterProp = psTableName + "," +
								  loIdxCol.ColumnName + "," +
								  loIdxCol.ListOrder.ToString() + "," +
								  loIdxCol.DataType.ToString() + "," +
								  loIdxCol.DataTypeGroup.ToString() + "," +
								  (loIdxCol.HasDefault ? -1 : 0).ToString() + "," +
								  loIdxCol.Default + "," +
								  loIdxCol.NumericPrecision.ToString() + "," +
								  loIdxCol.NumericScale.ToString() + "," +
								  loIdxCol.MaxCharLength.ToString() + "," +
								  ((int)DbColumn.DraftTypes.dtNone).ToString();
					string lsSQL = loSQLBuilder.AlterColumnSql(psTableName, lsAlterProp);
					moDBSession.ExecuteNoQuery(lsSQL);
				}
			}
			lsIdxColLst = lsIdxColLst.Substring(1);

			iProperty = 0;
			if (poIndex.PrimaryKey) {
				iProperty = iProperty | ((int)DbIndex.IndexPropertyOptions.pmPrimaryKey);
			}
			if (poIndex.Unique) {
				iProperty = iProperty | ((int)DbIndex.IndexPropertyOptions.pmUnique);
			}
			string sqlCreateIdx = loSQLBuilder.CreateIndexSql(poIndex.IndexName, psTableName, lsIdxColLst, iProperty);
			// Success and the reader refresh depend only on the create-index statement; the
			// results of the alters are not checked.
			bool lbSuccess = moDBSession.ExecuteNoQuery(sqlCreateIdx) > 0;
			if (lbSuccess) {
				moDBSession.DbReader().Refresh();
			}
			return lbSuccess;
		}

		/// <summary>
		/// Pass-throughs to the session's transaction calls; ImportDataRow opens no transaction of
		/// its own, so callers use these to group rows.
		/// </summary>
		public void BeginTransaction() {
			moDBSession.BeginTransaction();
		}
		public void EndTransaction() {
			moDBSession.EndTransaction();
		}
		public void RollbackTransaction() {
			moDBSession.RollbackTransaction();
		}
	}
}
