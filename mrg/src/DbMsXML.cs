/*
 * Runs a database session whose whole catalog lives in one XML file, held in memory as an
 * XmlDocument. Connect appends semicolon-separated name=value attributes, and AttributeValue and
 * GetConnectionString derive the file path (dblocation\dbname) from them. OpenConnection loads the
 * file once into moDOM, and CloseConnection writes it back only when mbIsDirty is set. A nesting
 * counter turns both calls into no-ops inside a transaction, so changes made between the outermost
 * BeginTransaction and EndTransaction are saved together, and RollbackTransaction drops the loaded
 * document instead. ExecuteNoQuery reads an XML command document and copies the table, column and
 * index definitions in it into the catalog's schema section.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using xml = System.Xml;
using Renrato.Sdk.Base;

namespace mrg
{
    public class DbMsXML : IDBSession
    {
        private const int DBTYPE_ID = 3; //XML

        /// <summary>
        /// Semicolon-separated name=value pairs. AttributeValue re-parses this string on every
        /// call, and a later entry with the same name overrides an earlier one.
        /// </summary>
        private string msAttribute = String.Empty;
        /// <summary>
        /// File path cached by Connect and used by OpenConnection to load the document.
        /// CloseConnection computes the path again when saving.
        /// </summary>
        private string msConnStr = String.Empty;
        /// <summary>
        /// Empty catalog written by CreateDB. The Save*Schema methods look up its schema/tables,
        /// schema/columns and schema/indexes sections as parents for imported nodes, so the file
        /// must keep them.
        /// </summary>
        private const string TEMPLATE_XML_DB_SCHEMA = "<?xml version=\"1.0\" encoding=\"utf-8\"?><catalog><schema><tables/><columns/><indexes/><keys/></schema><Data/></catalog>";
        /// <summary>
        /// Loaded by the first OpenConnection and reused by every later call. Only
        /// RollbackTransaction sets it back to null, which forces the next open to reload it from
        /// the file.
        /// </summary>
        private XmlDocument moDOM;
        /// <summary>
        /// Transaction nesting depth. While it is above zero, OpenConnection and CloseConnection
        /// return at once, so the document is neither reloaded nor saved.
        /// </summary>
        private int mlTransaction;
        private bool mbIsConnected;
        /// <summary>
        /// Set when the in-memory document differs from the file. CloseConnection saves only while
        /// this is true.
        /// </summary>
        private bool mbIsDirty;
        private DbMsXMLReader moDBReader;

        public DbMsXML()
        {
            // Seeds the attribute string so that AttributeValue("dbtypeid") answers even before
            // Connect. Connect appends its own pairs after this entry.
            msAttribute = "dbtypeid=" + DBTYPE_ID;
        }

        #region "IDBSession interface implementation"

        /// <summary>
        /// Creates the reader on the first call and caches it, so each session hands out a single
        /// reader. Init gives the reader this session, and the reader reads the file path from
        /// ConnectionString.
        /// </summary>
        public IDBReader DbReader()
        {
            if (moDBReader == null)
            {
                moDBReader = new DbMsXMLReader();
                moDBReader.Init(this);
            }

            return moDBReader;
        }

        /// <summary>
        /// Returns a new builder on each call; nothing is cached.
        /// </summary>
        public IDbSqlBuilder DbSqlBuilder()
        {
            return new DbMsXMLSQLBuilder();
        }

        /// <summary>
        /// Needs dblocation and dbname to be present already (for example through Connect). With
        /// dblocation=data and dbname=cat.xml, the target is data\cat.xml. The method refuses to
        /// overwrite an existing file; if RaiseError returns, it reports false.
        /// </summary>
        public bool CreateDB()
        {
            bool CreateDBRet = false;
            string sFolderName = String.Empty;
            string sFileName = String.Empty;

            sFolderName = AttributeValue("dblocation");
            sFileName = AttributeValue("dbname");

            if (System.IO.File.Exists(sFolderName + @"\" + sFileName))
            {
                modErrorHandling.RaiseError(modErrorNumbers.SYS_ERR_CREAT_DB_FAILED,
                                            "DbMsXML:CreateDB");
                return CreateDBRet;
            }

            // The result is whatever modGeneral.CopyToFile reports for writing the empty template
            // to the target path.
            CreateDBRet = modGeneral.CopyToFile(TEMPLATE_XML_DB_SCHEMA, sFolderName + @"\" + sFileName);

            return CreateDBRet;
        }

        /// <summary>
        /// Returns true whether or not a file was there to delete. It does not touch moDOM or the
        /// connection and transaction state.
        /// </summary>
        public bool DropDB()
        {
            string sFolderName = String.Empty;
            string sFileName = String.Empty;

            sFolderName = AttributeValue("dblocation");
            sFileName = AttributeValue("dbname");

            if (System.IO.File.Exists(sFolderName + @"\" + sFileName))
            {
                System.IO.File.Delete(sFolderName + @"\" + sFileName);
            }

            return true;
        }

        /// <summary>
        /// Example: with "dbtypeid=3;dblocation=data;dbname=cat.xml", asking for "dbname" gives
        /// "cat.xml", and a name that is not present gives an empty string.
        /// </summary>
        public string AttributeValue(string psAttribute)
        {
            Dictionary<string, string> oDictHelper = new Dictionary<string, string>();

            char[] cDelim = new char[] { ';' };
            foreach (var item in msAttribute.Split(cDelim, StringSplitOptions.RemoveEmptyEntries))
            {
                char[] cMixDelim = new char[] { '=' };
                // Splitting with a limit of 2 keeps any further '=' inside the value. Every item
                // must contain at least one '=', or sDict[1] throws IndexOutOfRangeException.
                string[] sDict = item.Split(cMixDelim, 2);
                oDictHelper[sDict[0]] = sDict[1];
            }

            if (oDictHelper.ContainsKey(psAttribute))
            {
                return oDictHelper[psAttribute];
            }

            return string.Empty;
        }

        /// <summary>
        /// Only the outermost call opens, which loads the file into moDOM if needed. Two calls
        /// leave the depth at 2, and the file is saved only when EndTransaction brings the depth
        /// back to 0.
        /// </summary>
        public void BeginTransaction()
        {
            if (mlTransaction == 0)
            {
                OpenConnection();
            }

            ++mlTransaction;
        }

        /// <summary>
        /// Computed again on each read, so it reflects attributes appended after Connect cached
        /// msConnStr.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return GetConnectionString(false);
            }
        }

        /// <summary>
        /// Each call appends to the existing attributes rather than replacing them, so repeated
        /// Connects build up entries and the latest value of a name wins. A null argument throws on
        /// Length.
        /// </summary>
        public void Connect(string psAttributes)
        {
            if (psAttributes.Length != 0)
            {
                this.msAttribute = this.msAttribute + ";" + psAttributes;
            }

            msConnStr = GetConnectionString(false);

            mbIsConnected = true;
            // Clears the dirty flag but keeps any moDOM already loaded, so a later OpenConnection
            // reuses that document instead of reading the file again.
            mbIsDirty = false;
        }

        /// <summary>
        /// Resets the depth without saving. Connect later clears mbIsDirty, so pending in-memory
        /// changes are written only if another change marks the session dirty again.
        /// </summary>
        public void Disconnect()
        {
            mlTransaction = 0;
            mbIsConnected = false;
        }

        /// <summary>
        /// The guard stops the depth from going negative. An extra call at depth 0 only attempts a
        /// close, which saves if the session is dirty.
        /// </summary>
        public void EndTransaction()
        {
            if(mlTransaction >= 1)
            {
                mlTransaction -= 1;
            }

            if (mlTransaction == 0)
            {
                CloseConnection();
            }
        }

        public DataTable Execute(string psSQL)
        {
            OpenConnection();
            moDOM.SelectNodes(psSQL);

            DataTable ResultSet = new DataTable();

            CloseConnection();

            return null;
        }

        /// <summary>
        /// psSQL is an XML command whose first sql element carries the type, sql_type and entity
        /// attributes used to route the request.
        /// </summary>
        public int ExecuteNoQuery(string psSQL)
        {
            int ExecuteNoQueryRet = 0;
            XmlDocument oDOMSql = null;
            XmlNode oNodeSql = null;
            
            // Empty or null input returns 0 before any XML parsing or connection work.
            if(string.IsNullOrEmpty(psSQL))
            {
                return ExecuteNoQueryRet;
            }

            oDOMSql = new XmlDocument();
            // Malformed XML throws XmlException here, before the catalog is opened.
            oDOMSql.LoadXml(psSQL);

            oNodeSql = oDOMSql.SelectSingleNode("//sql");

            if(oNodeSql == null)
            {
                return ExecuteNoQueryRet;
            }
            
            try
            {
                OpenConnection();

                // Each attribute read in this switch must exist, since GetNamedItem returns null
                // for a missing one. Because the reads sit inside the try block, the finally still
                // runs CloseConnection.
                switch(oNodeSql.Attributes.GetNamedItem("type").InnerText)
                {
                    case "ddl":
                        switch (oNodeSql.Attributes.GetNamedItem("sql_type").InnerText)
                        {
                            case "insert":
                                switch (oNodeSql.Attributes.GetNamedItem("entity").InnerText)
                                {
                                    case "table":
                                        // A table insert also imports the column and index nodes
                                        // carried in the same command, through SaveTableSchema.
                                        SaveTableSchema(oDOMSql, "insert");
                                        break;
                                    case "index":
                                        SaveIndexSchema(oDOMSql, "insert");
                                        break;
                                    case "column":
                                        SaveColumnSchema(oDOMSql, "insert");
                                        break;
                                }
                                break;
                            case "modify":
                                switch (oNodeSql.Attributes.GetNamedItem("entity").InnerText)
                                {
                                    case "table":
                                        SaveTableSchema(oDOMSql, "modify");
                                        break;
                                    case "index":
                                        SaveIndexSchema(oDOMSql, "modify");
                                        break;
                                    case "column":
                                        SaveColumnSchema(oDOMSql, "modify");
                                        break;
                                }
                                break;
                            case "delete":
                                switch (oNodeSql.Attributes.GetNamedItem("entity").InnerText)
                                {
                                    case "table":
                                        DropTableSchema(oDOMSql, "delete");
                                        break;
                                    case "index":
                                        DropIndexSchema(oDOMSql, "delete");
                                        break;
                                    case "column":
                                        DropColumnSchema(oDOMSql, "delete");
                                        break;
                                }
                                break;
                        }
                        break;
                    case "dml":
                        switch (oNodeSql.Attributes.GetNamedItem("sql_type").InnerText)
                        {
                            case "insert":
                                switch (oNodeSql.Attributes.GetNamedItem("entity").InnerText)
                                {
                                    case "table_rows":
                                        break;
                                }
                                break;
                            case "modify":
                            case "delete":
                                switch (oNodeSql.Attributes.GetNamedItem("entity").InnerText)
                                {
                                    case "table_rows":
                                        break;
                                }
                                break;
                        }
                        break;
                }
            }
            finally
            {
                // Outside a transaction, this saves the changes that the Save*Schema calls flagged
                // as dirty. Inside a transaction, the save waits for the outermost EndTransaction.
                CloseConnection();
            }

            // Set after the finally block's close has run, so the next CloseConnection outside a
            // transaction writes the file again.
            mbIsDirty = true;

            // The result is 0 on every path, not a count of affected nodes.
            ExecuteNoQueryRet = 0;

            return ExecuteNoQueryRet;
        }

        public int ExecuteNoQueryEx(string psSQL, System.Collections.Specialized.OrderedDictionary poParameters)
        {
            int ExecuteNoQueryExRet = 0;

            try
            {

            }
            finally
            {
                CloseConnection();
            }

            return ExecuteNoQueryExRet;
        }

        /// <summary>
        /// psSQL is treated as an XPath expression over the in-memory catalog.
        /// </summary>
        public string ExecuteScalar(string psSQL, string psDefault)
        {
            string ExecuteScalarRet = String.Empty;
            xml.XmlNodeList moNodelist = null;

            try
            {
                this.OpenConnection();
                moNodelist = moDOM.SelectNodes(psSQL);

                if (moNodelist != null)
                {
                    if (moNodelist.Count != 0)
                    {
                        // Returns the text of the first match in document order. When nothing
                        // matches, the result stays an empty string.
                        ExecuteScalarRet = moNodelist.Item(0).InnerText;
                    }

                    moNodelist = null;
                }

                CloseConnection();
            }
            finally
            {
                CloseConnection();
            }

            return ExecuteScalarRet;
        }

        /// <summary>
        /// Acts only inside a transaction. Clearing moDOM discards the in-memory edits and forces a
        /// reload from the file, and the dirty flag is cleared first so the following
        /// CloseConnection writes nothing.
        /// </summary>
        public void RollbackTransaction()
        {
            if (mlTransaction > 0)
            {
                mlTransaction = 0;
                mbIsDirty = false;
                moDOM = null;
                CloseConnection();
            }
        }

        /// <summary>
        /// The comparison is case-insensitive. Only "bulk_load_preffered" yields true; the listed
        /// features and any unknown name yield false.
        /// </summary>
        public bool IsFeatureSupported(string psFeature)
        {
            bool IsFeatureSupportedRet = false;

            switch (psFeature.ToLower())
            {
                case "full_text_search":
                case "fts":
                case "connection_pooling":
                case "create_index_in_create_table":
                case "multi_row_insert":
                    IsFeatureSupportedRet = false;
                    break;

                case "bulk_load_preffered":
                    IsFeatureSupportedRet = true;
                    break;
            }

            return IsFeatureSupportedRet;
        }

        /// <summary>
        /// This method and the full-text methods below return fixed values without touching the
        /// catalog, and DisableFTS reports success.
        /// </summary>
        public bool CanEnableFTS()
        {
            return false;
        }

        public bool IsFTSEnabledFor(string psCatalogName, string psTableName, string psColumnName)
        {
            return false;
        }

        public bool EnableFTS(string psCatalogName, string psTableName, string psColumnName)
        {
            return false;
        }

        public bool DisableFTS(string psCatalogName, string psTableName, string psColumnName, bool pbKeepIndex)
        {
            return true;
        }

        public int FTSCatalogStatus(string psCatalogName)
        {
            return 0;
        }

        public float FTSCatalogSize(string psCatalogName)
        {
            return 0;
        }

        #endregion

        #region "Session private routines"

        /// <summary>
        /// Inside a transaction, the document that BeginTransaction already loaded is used as is.
        /// </summary>
        private void OpenConnection()
        {
            if (mlTransaction > 0)
            {
                return;
            }

            if (mbIsConnected == false)
            {
                // If RaiseError returns instead of throwing, nothing is loaded and moDOM may still
                // be null.
                modErrorHandling.RaiseError(modErrorNumbers.SYS_ERR_DB_NOT_MOUNTED,
                                            "DbMsXML:OpenConnection");
                return;
            }

            // The file is read only when no document is cached, so repeated opens outside a
            // transaction reuse the same in-memory catalog.
            if (moDOM == null)
            {
                moDOM = new xml.XmlDocument();
                moDOM.Load(msConnStr);
            }
        }

        /// <summary>
        /// Writes only when connected and dirty, and never while the depth is above zero.
        /// </summary>
        private void CloseConnection()
        {
            string sConnStr = String.Empty;

            if (mlTransaction != 0)
            {
                return;
            }

            if (mbIsConnected == true && mbIsDirty == true)
            {
                // Saves to the path computed from the current attributes, which can differ from
                // msConnStr if attributes were appended after Connect.
                moDOM.Save(GetConnectionString());
                mbIsDirty = false;
            }
        }

        /// <summary>
        /// Joins the two attributes with a backslash: dblocation=data and dbname=cat.xml give
        /// "data\cat.xml". A missing attribute contributes an empty string.
        /// </summary>
        private string GetConnectionString(bool pbConnectToServer = false)
        {
            string sDatabaseName;
            string sDBLocation;
            string GetConnectionStringRet;

            sDBLocation = this.AttributeValue("dblocation");
            sDatabaseName = this.AttributeValue("dbname");

            GetConnectionStringRet = sDBLocation + "\\" + sDatabaseName;

            return GetConnectionStringRet;
        }

        #endregion
        #region "Schema Maintenance"

        /// <summary>
        /// Only the "insert" type changes the catalog. Any other type passes through the switch and
        /// returns 0 after the list checks.
        /// </summary>
        private int SaveTableSchema(XmlDocument poDOM, string psSQLType)
        {
            int SaveTableSchemaRet = 0;
            XmlNodeList moNodelist = null;
            XmlNode oParentNode = null;

            moNodelist = poDOM.SelectNodes("//sql/tables/table");

            if (moNodelist == null)
            {
                return SaveTableSchemaRet;
            }

            if (moNodelist.Count == 0)
            {
                return SaveTableSchemaRet;
            }

            // The parent comes from the live catalog document, not from the command document.
            oParentNode = moDOM.SelectSingleNode("//catalog/schema/tables");

            switch (psSQLType)
            {
                case "insert":
                    foreach (XmlNode node in moNodelist)
                    {
                        // ImportNode makes a deep copy owned by moDOM. AppendChild would reject a
                        // node that belongs to the command document.
                        oParentNode.AppendChild(moDOM.ImportNode(node, true));
                        mbIsDirty = true;
                    }

                    // Columns and indexes are imported after the table, from the same command
                    // document.
                    SaveColumnSchema(poDOM, psSQLType);
                    SaveIndexSchema(poDOM, psSQLType);

                    break;
            }

            return 0;
        }

        /// <summary>
        /// Copies every index node in the command into the catalog's indexes section on "insert".
        /// The returned 0 is not a count.
        /// </summary>
        private int SaveIndexSchema(XmlDocument poDOM, string psSQLType)
        {
            int SaveIndexSchemaRet = 0;
            XmlNodeList moNodelist = null;
            XmlNode oParentNode = null;

            moNodelist = poDOM.SelectNodes("//sql/indexes/index");

            if (moNodelist == null)
            {
                return SaveIndexSchemaRet;
            }

            if (moNodelist.Count == 0)
            {
                return SaveIndexSchemaRet;
            }

            oParentNode = moDOM.SelectSingleNode("//catalog/schema/indexes");

            switch (psSQLType)
            {
                case "insert":
                    foreach (XmlNode node in moNodelist)
                    {
                        oParentNode.AppendChild(moDOM.ImportNode(node, true));
                        mbIsDirty = true;
                    }

                    break;
            }

            return 0;
        }

        /// <summary>
        /// Unlike the table and index variants, this has no empty-list check: an empty list loops
        /// zero times and leaves mbIsDirty as it was.
        /// </summary>
        private int SaveColumnSchema(XmlDocument poDOM, string psSQLType)
        {
            int SaveColumnSchemaRet = 0;
            XmlNodeList moNodelist = null;
            XmlNode oParentNode = null;

            moNodelist = poDOM.SelectNodes("//sql/columns/column");

            if (moNodelist == null)
            {
                return SaveColumnSchemaRet;
            }

            oParentNode = moDOM.SelectSingleNode("//catalog/schema/columns");

            switch (psSQLType)
            {
                case "insert":
                    foreach (XmlNode node in moNodelist)
                    {
                        oParentNode.AppendChild(moDOM.ImportNode(node, true));
                        mbIsDirty = true;
                    }

                    break;
            }

            return 0;
        }

        private int DropTableSchema(XmlDocument poDOM, string psSQLType)
        {
            int DropTableSchemaRet = 0;
            XmlNodeList moNodelist = null;

            moNodelist = poDOM.SelectNodes("//sql/table");

            if (moNodelist == null)
            {
                return DropTableSchemaRet;
            }

            if (moNodelist.Count == 0)
            {
                return DropTableSchemaRet;
            }

            return DropTableSchemaRet;
        }

        private int DropIndexSchema(XmlDocument poDOM, string psSQLType)
        {
            int DropIndexSchemaRet = 0;
            XmlNodeList moNodelist = null;

            moNodelist = poDOM.SelectNodes("//sql/index");

            if (moNodelist == null)
            {
                return DropIndexSchemaRet;
            }

            if (moNodelist.Count == 0)
            {
                return DropIndexSchemaRet;
            }

            return DropIndexSchemaRet;
        }

        private int DropColumnSchema(XmlDocument poDOM, string psSQLType)
        {
            int DropColumnSchemaRet = 0;
            XmlNodeList moNodelist = null;

            moNodelist = poDOM.SelectNodes("//sql/column");

            if (moNodelist == null)
            {
                return DropColumnSchemaRet;
            }

            if (moNodelist.Count == 0)
            {
                return DropColumnSchemaRet;
            }

            return DropColumnSchemaRet;
        }

        #endregion

    }
}
