/*
 * Reads the schema catalog of the XML database file and returns it as DataTables describing
 * tables, columns, indexes, index columns and keys. Init stores the owning session, whose
 * ConnectionString gives the file path. Each query loads a fresh XmlDocument from that path, runs
 * an XPath over the catalog/schema section, and copies node attributes into a row shape supplied
 * by modGeneral. Because the reader reads the file and not the session's in-memory document, it
 * sees only changes the session has already saved. TableColumns combines three reads—the columns,
 * the primary-key index name and that index's columns—to mark key columns as not nullable.
 */
using System;
using System.Data;
using System.Xml;
using xml = System.Xml;
using Renrato.Sdk.Base;

namespace mrg
{
    public class DbMsXMLReader : IDBReader
    {
        /// <summary>
        /// Set by Init. Every public query throws NullReferenceException while it is null, and only
        /// its ConnectionString is used.
        /// </summary>
        private IDBSession moDBSession;
        /// <summary>
        /// Filled by the first Tables call and reused afterwards, so files saved later do not
        /// change what Tables returns.
        /// </summary>
        private xml.XmlNodeList moTablesList;

        public void Init(DbMsXML poSession)
        {
            moDBSession = poSession;
        }

        #region "Session private routines"

        /// <summary>
        /// Fills the caller's document from the session's file path. Load failures, such as a
        /// missing file or malformed XML, are rethrown after the CloseConnection hook, so callers
        /// never receive false.
        /// </summary>
        private bool OpenConection(XmlDocument poDOM)
        {
            bool OpenConnectionRet = false;

            try
            {
                poDOM.Load(moDBSession.ConnectionString);
                OpenConnectionRet = true;
            }
            catch (Exception ex)
            {
                SDKException.PreserveStackTrace(ex);
                CloseConnection(poDOM);
                throw ex;
            }

            return OpenConnectionRet;
        }

        /// <summary>
        /// Has no work to do: Load reads the whole file and closes it before returning.
        /// </summary>
        private void CloseConnection(XmlDocument poDOM)
        {
        }
        #endregion

        #region "DB Reader interface Implementation"
        public DataTable Tables
        {
            get
            {
                if (moDBSession == null)
                {
                    throw new NullReferenceException("DBSession object not set.");
                }

                DataTable oRS = null;

                // The file is read only when the cache is empty. An empty result list is cached
                // too, because SelectNodes returns a list rather than null.
                if (moTablesList == null)
                {
                    xml.XmlDocument oDOM = new xml.XmlDocument();
                    OpenConection(oDOM);

                    moTablesList = oDOM.SelectNodes("//catalog/schema/tables/table");
                    CloseConnection(oDOM);
                }

                // The empty table shape is returned even when the catalog has no tables.
                oRS = modGeneral.TableRS();

                if (moTablesList != null)
                {
                    if (moTablesList.Count > 0)
                    {
                        foreach (XmlNode oTblNode in moTablesList)
                        {
                            DataRow loRow = oRS.NewRow();

                            // Each table node must carry a table_name attribute, or GetNamedItem
                            // returns null and InnerText throws.
                            loRow["table_name"] = oTblNode.Attributes.GetNamedItem("table_name").InnerText;
                            loRow["type"] = "TABLE";

                            oRS.Rows.Add(loRow);
                        }
                    }
                }

                return oRS;
            }
        }

        public DataTable TableColumns(string psTableName)
        {
            if (moDBSession == null)
            {
                throw new NullReferenceException("DBSession object not set.");
            }

            xml.XmlDocument oDOM = new xml.XmlDocument();
            OpenConection(oDOM);

            // The table name goes inside a double-quoted XPath literal, so it must not contain a
            // double quote. Matching is exact and case-sensitive.
            xml.XmlNodeList oColList = oDOM.SelectNodes("//catalog/schema/columns/column[@table_name=\"" + psTableName + "\"]");
            CloseConnection(oDOM);

            DataTable oRS = modGeneral.ColumnRS();

            if (oColList != null)
            {
                if (oColList.Count > 0)
                {
                    // The key columns are fetched once, before the loop, and used afterwards to
                    // clear the nullable flag.
                    DataTable oPkRs = IndexColumns(PrimaryKeyIndex(psTableName), psTableName);
                    foreach (XmlNode oColNode in oColList)
                    {
                        int llSize = 0;
                        DataRow loRow = oRS.NewRow();

                        loRow["table_name"] = psTableName;
                        // Each column node must carry every attribute read below, even if it is
                        // empty. A missing one makes GetNamedItem return null, and InnerText then
                        // throws.
                        loRow["column_name"] = oColNode.Attributes.GetNamedItem("column_name").InnerText;
                        loRow["ordinal_position"] = oColNode.Attributes.GetNamedItem("ordinal_position").InnerText;

                        if (oColNode.Attributes.GetNamedItem("numeric_precision").InnerText.Length != 0)
                        {
                            llSize = int.Parse(oColNode.Attributes.GetNamedItem("numeric_precision").InnerText);
                        }
                        else if (oColNode.Attributes.GetNamedItem("character_maximum_length").InnerText.Length != 0)
                        {
                            llSize = int.Parse(oColNode.Attributes.GetNamedItem("character_maximum_length").InnerText);
                        }

                        loRow["data_type"] = oColNode.Attributes.GetNamedItem("data_type").InnerText;
                        // The group column receives the raw data_type text, so data_type must hold
                        // an integer for the Convert.ToInt32 comparison below.
                        loRow["data_type_group"] = oColNode.Attributes.GetNamedItem("data_type").InnerText;

                        loRow["has_default"] = oColNode.Attributes.GetNamedItem("has_default").InnerText;
                        loRow["column_default"] = (oColNode.Attributes.GetNamedItem("column_default").InnerText.Length != 0 ? oColNode.Attributes.GetNamedItem("column_default").InnerText : string.Empty);
                        loRow["numeric_precision"] = (oColNode.Attributes.GetNamedItem("numeric_precision").InnerText.Length != 0 ? int.Parse(oColNode.Attributes.GetNamedItem("numeric_precision").InnerText) : 0);

                        // Currency columns get a fixed scale of 4, whatever numeric_scale the file
                        // stores.
                        if (Convert.ToInt32(loRow["data_type_group"]) == (int)DataTypeGroupEnum.dtCurrency)
                        {
                            loRow["numeric_scale"] = 4;
                        }
                        else
                        {
                            loRow["numeric_scale"] = (oColNode.Attributes.GetNamedItem("numeric_scale").InnerText.Length != 0 ? int.Parse(oColNode.Attributes.GetNamedItem("numeric_scale").InnerText) : 0);
                        }

                        loRow["character_maximum_length"] = (oColNode.Attributes.GetNamedItem("character_maximum_length").InnerText.Length != 0 ? int.Parse(oColNode.Attributes.GetNamedItem("character_maximum_length").InnerText) : 0);

                        if (oColNode.Attributes.GetNamedItem("is_nullable").InnerText.Length != 0)
                        {
                            bool isBool = false;
                            string isNullable = oColNode.Attributes.GetNamedItem("is_nullable").InnerText;
                            // Accepts either boolean words or integers: "True" or "false" parse
                            // directly, while "1" fails TryParse, goes through int.Parse and
                            // becomes true. Any other text throws FormatException.
                            loRow["is_nullable"] = bool.TryParse(isNullable, out isBool) ? isBool : Convert.ToBoolean(int.Parse(isNullable));
                        }
                        else
                        {
                            // An empty is_nullable attribute means the column allows nulls.
                            loRow["is_nullable"] = true;
                        }

                        oRS.Rows.Add(loRow);
                    }

                    // adjust the nullable bit for PK columns to make them NOT NULL
    
                    if (oPkRs.Rows.Count>0)
                    {
                        // For each key column, the first matching row that still allows nulls is
                        // set to false, and the break stops the search for that name.
                        foreach (var poPkRow in oPkRs.Rows)
                        {
                            string vPkColumn = Convert.ToString(((DataRow)poPkRow)["column_name"]);
                            for (int rowIndex=0;rowIndex<oRS.Rows.Count;rowIndex++)
                            {
                                DataRow poRow = oRS.Rows[rowIndex];
                                if (Convert.ToString(poRow["column_name"]) == vPkColumn && Convert.ToBoolean(poRow["is_nullable"]))
                                {
                                    poRow["is_nullable"] = false;
                                    break;
                                }
                            }
                        }
                    }

                    // Sorting is set only when columns were found; an empty result comes back as
                    // an empty copy.
                    oRS.DefaultView.Sort = "ordinal_position";
                }
            }

            // ToTable turns the view's sort order into a new table, so callers receive rows in
            // ordinal order, not file order.
            return oRS.DefaultView.ToTable();
        }

        /// <summary>
        /// Returns the columns of one named index on one table, sorted by ordinal_position.
        /// </summary>
        public DataTable IndexColumns(string psIndexName, string psTableName)
        {
            if (moDBSession == null)
            {
                throw new NullReferenceException("DBSession object not set.");
            }

            xml.XmlDocument oDOM = new xml.XmlDocument();
            OpenConection(oDOM);

            // Both the table name and the index name must match for idx_column children to be
            // returned. Each name goes into a double-quoted literal.
            xml.XmlNodeList oIdxColList = oDOM.SelectNodes("//catalog/schema/indexes/index[@table_name=\"" + psTableName + "\" and @index_name=\"" + psIndexName + "\"]/idx_column");
            CloseConnection(oDOM);

            DataTable oRS = modGeneral.IdxColumnRS();

            if (oIdxColList != null)
            {
                if (oIdxColList.Count > 0)
                {
                    foreach (XmlNode oColNode in oIdxColList)
                    {
                        DataRow loRow = oRS.NewRow();

                        loRow["table_name"] = psTableName;
                        loRow["index_name"] = psIndexName;
                        loRow["column_name"] = oColNode.Attributes.GetNamedItem("column_name").InnerText;
                        // Each idx_column node must carry column_name, ordinal_position and
                        // sort_order attributes.
                        loRow["ordinal_position"] = oColNode.Attributes.GetNamedItem("ordinal_position").InnerText;
                        loRow["sort_order"] = oColNode.Attributes.GetNamedItem("sort_order").InnerText;

                        oRS.Rows.Add(loRow);
                    }

                    oRS.DefaultView.Sort = "ordinal_position";
                }
            }

            return oRS.DefaultView.ToTable();
        }

        /// <summary>
        /// Rows follow document order and are not sorted. The primary_key and unique flags are
        /// copied as raw attribute text.
        /// </summary>
        public DataTable Indexes(string psTableName)
        {
            if (moDBSession == null)
            {
                throw new NullReferenceException("DBSession object not set.");
            }

            xml.XmlDocument oDOM = new xml.XmlDocument();
            OpenConection(oDOM);

            xml.XmlNodeList oIdxColList = oDOM.SelectNodes("//catalog/schema/indexes/index[@table_name=\"" + psTableName + "\"]");
            CloseConnection(oDOM);

            DataTable oRS = modGeneral.IndexRS();

            if (oIdxColList != null)
            {
                if (oIdxColList.Count > 0)
                {
                    foreach (XmlNode oIdxNode in oIdxColList)
                    {
                        DataRow loRow = oRS.NewRow();

                        loRow["table_name"] = psTableName;
                        loRow["index_name"] = oIdxNode.Attributes.GetNamedItem("index_name").InnerText;
                        loRow["primary_key"] = oIdxNode.Attributes.GetNamedItem("primary_key").InnerText;
                        loRow["unique"] = oIdxNode.Attributes.GetNamedItem("unique").InnerText;

                        oRS.Rows.Add(loRow);
                    }
                }
            }

            return oRS;
        }

        public DataTable Keys(string psTableName)
        {
            if (moDBSession == null)
            {
                throw new NullReferenceException("DBSession object not set.");
            }

            xml.XmlDocument oDOM = new xml.XmlDocument();
            OpenConection(oDOM);

            // The predicate @ordinal=1 compares numerically, so only key entries whose ordinal
            // attribute reads as the number 1 are returned; entries with other ordinals are left
            // out.
            xml.XmlNodeList oKeyList = oDOM.SelectNodes("//catalog/schema/keys/key[@table_name=\"" + psTableName + "\" and @ordinal=1]");
            CloseConnection(oDOM);

            DataTable oRS = modGeneral.KeyRS();
            if (oKeyList != null)
            {
                if (oKeyList.Count > 0)
                {
                    foreach (XmlNode oKeyNode in oKeyList)
                    {
                        DataRow loRow = oRS.NewRow();

                        loRow["pk_table_name"] = oKeyNode.Attributes.GetNamedItem("pk_table_name").InnerText;
                        loRow["pk_column_name"] = oKeyNode.Attributes.GetNamedItem("pk_column_name").InnerText;
                        loRow["fk_table_name"] = oKeyNode.Attributes.GetNamedItem("fk_table_name").InnerText;
                        loRow["fk_column_name"] = oKeyNode.Attributes.GetNamedItem("fk_column_name").InnerText;
                        // The ordinal text must parse as an integer. The predicate already
                        // guarantees it equals 1 numerically, but a form such as "1.0" would still
                        // fail int.Parse.
                        loRow["ordinal"] = int.Parse(oKeyNode.Attributes.GetNamedItem("ordinal").InnerText);
                        loRow["update_rule"] = oKeyNode.Attributes.GetNamedItem("update_rule").InnerText;
                        loRow["delete_rule"] = oKeyNode.Attributes.GetNamedItem("delete_rule").InnerText;
                        loRow["pk_name"] = oKeyNode.Attributes.GetNamedItem("pk_name").InnerText;
                        loRow["fk_name"] = oKeyNode.Attributes.GetNamedItem("fk_name").InnerText;

                        oRS.Rows.Add(loRow);
                    }
                }
            }

            return oRS;
        }

        /// <summary>
        /// Returns the name of the table's primary-key index, or an empty string when none is
        /// marked.
        /// </summary>
        private string PrimaryKeyIndex(string psTableName)
        {
            if (moDBSession == null)
            {
                throw new NullReferenceException("DBSession object not set.");
            }

            string PrimaryKeyIndexRet = String.Empty;

            xml.XmlDocument oDOM = new xml.XmlDocument();
            OpenConection(oDOM);

            // The numeric comparison @primary_key=1 matches "1" but not "true". When several
            // indexes qualify, the first in document order wins.
            xml.XmlNode oIdxNode = oDOM.SelectSingleNode("//catalog/schema/indexes/index[@table_name=\"" + psTableName + "\" and @primary_key=1]");
            CloseConnection(oDOM);


            if (oIdxNode != null)
            {
                PrimaryKeyIndexRet = oIdxNode.Attributes.GetNamedItem("index_name").InnerText;
                oIdxNode = null;
            }

            return PrimaryKeyIndexRet;
        }

        public void Refresh()
        {
        }
        #endregion

        int GetDataTypeGroup(int plAdoDataType, int plSize)
        {
            int GetDataTypeGroupRet = 0;
            GetDataTypeGroupRet = 0;

            switch ((System.Data.OleDb.OleDbType)plAdoDataType)
            {
                case System.Data.OleDb.OleDbType.SmallInt:
                case System.Data.OleDb.OleDbType.Integer:
                case System.Data.OleDb.OleDbType.BigInt:
                case System.Data.OleDb.OleDbType.TinyInt:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtInteger;
                    break;

                case System.Data.OleDb.OleDbType.UnsignedTinyInt:
                case System.Data.OleDb.OleDbType.UnsignedSmallInt:
                case System.Data.OleDb.OleDbType.UnsignedInt:
                case System.Data.OleDb.OleDbType.UnsignedBigInt:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtUnsignedInteger;
                    break;

                case System.Data.OleDb.OleDbType.Single:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtSingle;
                    break;

                case System.Data.OleDb.OleDbType.Double:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtDouble;
                    break;

                case System.Data.OleDb.OleDbType.Currency:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtCurrency;
                    break;

                case System.Data.OleDb.OleDbType.Decimal:
                case System.Data.OleDb.OleDbType.Numeric:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtDecimal;
                    break;

                case System.Data.OleDb.OleDbType.Boolean:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtBoolean;
                    break;

                case System.Data.OleDb.OleDbType.Date:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtDateTime;
                    break;

                case System.Data.OleDb.OleDbType.DBDate:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtDate;
                    break;

                case System.Data.OleDb.OleDbType.DBTime:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtTime;
                    break;

                case System.Data.OleDb.OleDbType.DBTimeStamp:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtDateTime;
                    break;

                case System.Data.OleDb.OleDbType.BSTR:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtVarChar;
                    break;

                case System.Data.OleDb.OleDbType.Char:
                    if (plSize <= 255)
                    {
                        GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtVarChar;
                    }
                    else
                    {
                        GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtCharBLOB;
                    }
                    break;

                case System.Data.OleDb.OleDbType.VarChar:
                    if (plSize == 0)
                    {
                        GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtCharBLOB;
                    }
                    else
                    {
                        GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtVarChar;
                    }
                    break;

                case System.Data.OleDb.OleDbType.LongVarChar:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtCharBLOB;
                    break;

                case System.Data.OleDb.OleDbType.WChar:
                    if (plSize == 0)
                    {
                        GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtCharBLOB;
                    }
                    else
                    {
                        GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtVarChar;
                    }
                    break;

                case System.Data.OleDb.OleDbType.VarWChar:
                    if (plSize <= 255)
                    {
                        GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtVarChar;
                    }
                    else
                    {
                        GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtCharBLOB;
                    }
                    break;

                case System.Data.OleDb.OleDbType.LongVarWChar:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtCharBLOB;
                    break;

                case System.Data.OleDb.OleDbType.Binary:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtBinaryBLOB;
                    break;

                case System.Data.OleDb.OleDbType.VarBinary:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtBinaryBLOB;
                    break;

                case System.Data.OleDb.OleDbType.LongVarBinary:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtBinaryBLOB;
                    break;

                case System.Data.OleDb.OleDbType.VarNumeric:
                    GetDataTypeGroupRet = (int)DataTypeGroupEnum.dtDouble;
                    break;

                case System.Data.OleDb.OleDbType.IDispatch:
                case System.Data.OleDb.OleDbType.Error:
                case System.Data.OleDb.OleDbType.Variant:
                case System.Data.OleDb.OleDbType.IUnknown:
                case (System.Data.OleDb.OleDbType)15:
                case (System.Data.OleDb.OleDbType)132:
                case (System.Data.OleDb.OleDbType)136:
                case (System.Data.OleDb.OleDbType)137:
                case System.Data.OleDb.OleDbType.PropVariant:
                    break;
            }

            return GetDataTypeGroupRet;
        }
    }
}
