/*
 * A session on an MS Access (Jet) database file reached through the "Access" ADO.NET factory
 * (OLE DB): connection and transaction handling as the other sessions, the OLE DB schema reader
 * (DbMsSQLReader), and DbMsXMLSQLBuilder, whose DML and criteria are the Access dialect.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using Renrato.Common;
using Renrato.Sdk.Base;

namespace mrg
{
    public class DbMsAccessDB: IDBSession, IDisposable
    {
        #region variables
        DbConnection moDBConn;
        DbTransaction moDBTrans;
        int mlTransaction;

        private string msAttribute = string.Empty;
        private string msConnStr = string.Empty;
        private bool mbIsConnected = false;

        private const int DBTYPE_ID= 0;

        DbMsSQLReader moDBReader;
        private const string JET_PROVIDER = "Microsoft.Jet.OLEDB.4.0";
        
        #endregion

        #region Construction/Destruction

        public DbMsAccessDB()
        {
            msAttribute = "dbtypeid=" + DBTYPE_ID.ToString();
        }
        #endregion

        #region IDBSession Members

        public IDBReader DbReader()
        {
            if (moDBReader == null)
            {
                moDBReader = new DbMsSQLReader();
                moDBReader.Init(this);
            }
            return moDBReader;
        }

        public IDbSqlBuilder DbSqlBuilder()
        {
            return new DbMsXMLSQLBuilder();
        }

        public bool CreateDB()
        {
            // An Access database is a file; it is created through the ADOX catalogue of the Jet provider.
            Type loCatalogType = Type.GetTypeFromProgID("ADOX.Catalog");
            if (loCatalogType == null)
            {
                modErrorHandling.RaiseError((int)modGeneral.ReturnValues.DB_NO_SESSION_AVAILABLE, "DbMsAccessDB:CreateDB");
                return false;
            }
            object loCatalog = Activator.CreateInstance(loCatalogType);
            loCatalogType.InvokeMember("Create", System.Reflection.BindingFlags.InvokeMethod, null, loCatalog, new object[] { GetConnectionString() });
            return true;
        }

        public bool DropDB()
        {
            Disconnect();
            System.IO.File.Delete(GetDatabaseFile());
            return true;
        }

        public string AttributeValue(string psAttribute)
        {
            var loDictAttrib = new Dictionary<string, string>();
            string[] laAttrs = msAttribute.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string lsAttr in laAttrs)
            {
                string[] laAttrSet = lsAttr.Split(new string[] { "=" }, 2, StringSplitOptions.None);
                loDictAttrib[laAttrSet[0]] = laAttrSet[1];
            }
            if (loDictAttrib.ContainsKey(psAttribute))
            {
                return loDictAttrib[psAttribute];
            }
            return string.Empty;
        }

        public void BeginTransaction()
        {
            if (mlTransaction == 0)
            {
                OpenConnection();
                moDBTrans = moDBConn.BeginTransaction();
            }
            mlTransaction += 1;
        }
        
        public string ConnectionString
        {
            get
            {
                return GetConnectionString();
            }
        }

        public void Connect(string psAttributes)
        {
            if (psAttributes.Length != 0)
            {
                this.msAttribute = this.msAttribute + ";" + psAttributes;
            }
            this.msConnStr = GetConnectionString();
            mbIsConnected = true;
        }

        public void Disconnect()
        {
            if (moDBConn != null)
            {
                if (moDBConn.State == ConnectionState.Open)
                {
                    moDBConn.Close();
                }
                moDBConn.Dispose();
                moDBConn = null;
                moDBTrans = null;
                mlTransaction = 0;
            }
            mbIsConnected = false;
        }

        public void EndTransaction()
        {
            if (mlTransaction > 1)
            {
                mlTransaction -= 1;
            }
            else if (mlTransaction == 1)
            {
                moDBTrans.Commit(); moDBTrans = null;
                mlTransaction -= 1; CloseConnection();
            }
        }

        public DataTable Execute(string psSQL)
        {
            DataTable loDT = null;

            string lsCallSQL = string.Empty;
            try
            {

                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|SQL Received=" + modGeneral.HexEncodeStr(psSQL, " "));


                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|OpenConnection");
                this.OpenConnection();

                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Connection Opened");

                loDT = new DataTable();

                DbCommand loCmd = moDBConn.CreateCommand();
                loCmd.Transaction = moDBTrans;
                loCmd.CommandText = lsCallSQL;

                DbDataAdapter lodataAdapter = AdoFactoryManager.GetFactory("Access").CreateDataAdapter();
                lodataAdapter.SelectCommand = loCmd;
                if (psSQL.StartsWith("!"))
                    lsCallSQL = psSQL.Substring(1);
                else
                    lsCallSQL = psSQL;
                loCmd.CommandText = lsCallSQL;
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Executing SQL=" + modGeneral.HexEncodeStr(lsCallSQL, " "));
                lodataAdapter.Fill(loDT);

            }
            catch (System.Exception ex)
            {
                SDKException.PreserveStackTrace(ex);
                modGeneral.Log(LogHelper.LogType.ERROR, null, ex, "MsAccessDB|Error=" + ex.Message);                

                throw ex;
            }
            finally
            {
                this.CloseConnection();
            }

            return loDT;
        }

        public int ExecuteNoQuery(string psSQL)
        {
            int llRecords = 0;
            try
            {
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Opening connection...");
                this.OpenConnection();
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Connection Opened.");
                DbCommand loCmd = moDBConn.CreateCommand();
                loCmd.Transaction = moDBTrans;
                loCmd.CommandText = psSQL;
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Executing SQL=" + modGeneral.HexEncodeStr(psSQL, " "));
                llRecords = loCmd.ExecuteNonQuery();
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Records affected=" + string.Format("{0}", llRecords));
            }
            catch (System.Exception ex)
            {
                SDKException.PreserveStackTrace(ex);
                modGeneral.Log(LogHelper.LogType.ERROR, null, ex, "MsAccessDB|Error=" + ex.Message);                

                throw ex;
            }
            finally
            {
                this.CloseConnection();
            }
            return llRecords;
        }

        public int ExecuteNoQueryEx(string psSQL, System.Collections.Specialized.OrderedDictionary poParameters)
        {
            int llAffectedRecord = 0;
            try
            {
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Opening Connection...");

                this.OpenConnection();
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Connection Opened.");
                
               
                if (poParameters != null)
                {
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Parameters available=true");

                    DbCommand loCmd = moDBConn.CreateCommand();
                    loCmd.Transaction = moDBTrans;
                    loCmd.CommandType = CommandType.Text;
                    loCmd.CommandText = psSQL;
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Executing SQL=" + modGeneral.HexEncodeStr(psSQL, " "));
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Parameters found=" + string.Format("{0}", poParameters.Count));

                    loCmd.Prepare();

                    for (int i = 0; i < poParameters.Count; i++)
                    {
                        System.Data.Common.DbParameter loDBAttributes = (System.Data.Common.DbParameter)poParameters[i];
                        loCmd.Parameters.Add(loCmd.CreateParameter());
                        loCmd.Parameters[i].DbType = loDBAttributes.DbType;
                        loCmd.Parameters[i].Size= loDBAttributes.Size;
                        loCmd.Parameters[i].Value = loDBAttributes.Value;
                    }

                    llAffectedRecord = loCmd.ExecuteNonQuery();
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Affected Records=" + string.Format("{0}", llAffectedRecord));
                }
                else
                {
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Parameters available=false");
                    DbCommand loCmd = moDBConn.CreateCommand();
                    loCmd.Transaction = moDBTrans;
                    loCmd.CommandText = psSQL;
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Executing SQL=" + modGeneral.HexEncodeStr(psSQL, " "));
                    llAffectedRecord = loCmd.ExecuteNonQuery();
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Affected Records=" + string.Format("{0}", llAffectedRecord));
                }
            }
            catch (System.Exception ex)
            {
                SDKException.PreserveStackTrace(ex);
                modGeneral.Log(LogHelper.LogType.ERROR, null, ex, "MsAccessDB|Error=" + ex.Message);                

                throw ex;
            }
            finally
            {
                this.CloseConnection();
            }
            return llAffectedRecord;
        }

        public string ExecuteScalar(string psSQL, string psDefault)
        {
            object loRetValue = null;
            string lsScalarValue = string.Empty;
            try
            {
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Opening Connection...");

                this.OpenConnection();
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Connection Opened.");
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsAccessDB|Executing SQL=" + modGeneral.HexEncodeStr(psSQL, " "));
                DbCommand loCmd = moDBConn.CreateCommand();
                loCmd.Transaction = moDBTrans;
                loCmd.CommandText = psSQL;
                loCmd.CommandType = CommandType.Text;
                loRetValue = loCmd.ExecuteScalar();
                lsScalarValue = (loRetValue == DBNull.Value || loRetValue == null) ? psDefault : Convert.ToString(loRetValue);
            }
            catch (System.Exception ex)
            {
                SDKException.PreserveStackTrace(ex);
                modGeneral.Log(LogHelper.LogType.ERROR, null, ex, "MsAccessDB|Error=" + ex.Message);                

                throw ex;
            }
            finally
            {
                this.CloseConnection();
            }
            return lsScalarValue;
        }

        public void RollbackTransaction()
        {
            if (mlTransaction > 0)
            {
                moDBTrans.Rollback(); moDBTrans = null;
                mlTransaction = 0;
                CloseConnection();
            }
        }

        public bool IsFeatureSupported(string psFeature)
        {
            // Jet has no full-text search, no pooled connections and no multi-row insert; indexes
            // are created after the table.
            return false;
        }

        public bool CanEnableFTS()
        {
            return IsFeatureSupported("fts");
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
            return false;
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

        #region Private Functions
        private void OpenConnection()
        {
            if (mlTransaction > 0)
            {
                return;
            }
            if (!mbIsConnected)
            {
                modErrorHandling.RaiseError((int)modGeneral.ReturnValues.DB_NO_SESSION_AVAILABLE, "DbMsAccessDB:OpenConnection");
                return;
            }
            try
            {
                if (moDBConn == null)
                {

                    moDBConn = AdoFactoryManager.GetFactory("Access").CreateConnection();
                    moDBConn.ConnectionString = msConnStr;
                    moDBConn.Open();
                }
                else
                {
                    if (moDBConn.State == ConnectionState.Closed)
                        moDBConn.Open();
                }
            }
            catch (System.Data.OleDb.OleDbException ex)
            {
                int llErrNumber = 0;
                string lsErrDescription = string.Empty;
                string lsDetailedErrDescription = string.Empty;

                llErrNumber = ex.ErrorCode;
                lsErrDescription = ex.Message;

                if (moDBConn != null)
                {
                    if (ex.Errors.Count > 0)
                    {
                        foreach (System.Data.OleDb.OleDbError loErr in ex.Errors)
                        {
                            lsDetailedErrDescription = lsDetailedErrDescription + "[" + loErr.SQLState + "#"+ loErr.NativeError + "]["+loErr.Source+"] " + loErr.Message + Environment.NewLine;
                        }
                    }
                }

                if (lsDetailedErrDescription.Length == 0)
                {
                    if (ex.Source.IndexOf("dmsMrg") >= 0)
                    {
                        throw new mrgException(llErrNumber, lsErrDescription);
                    }
                    else
                    {
                        lsErrDescription = Migrator.Strings.ResourceManager.GetString("str61441").Replace("%1", ("ErrNo:" + llErrNumber.ToString() + Environment.NewLine + " Details:" + lsErrDescription));
                    }
                }
                else
                {
                    lsErrDescription = Migrator.Strings.ResourceManager.GetString("str61441").Replace("%1", ("ErrNo:" + llErrNumber.ToString() + Environment.NewLine + " Details:" + lsDetailedErrDescription));
                }
                lsErrDescription = lsErrDescription.Replace("%0",this.AttributeValue("dbname"));

                this.CloseConnection();

                throw new mrgException((int)ErrorControlValues.CtlOBJDBFailed, lsErrDescription);
            }

            return;
        }

        private void CloseConnection()
        {
            if (mlTransaction != 0)
            {
                return;
            }
            if (moDBConn != null)
            {
                if (moDBConn.State == ConnectionState.Open)
                {
                    moDBConn.Close();
                }
                moDBConn.Dispose();
                moDBConn = null;
            }
        }

        private string GetDatabaseFile()
        {
            return this.AttributeValue("dblocation") + "\\" + this.AttributeValue("dbname");
        }

        private string GetConnectionString()
        {
            return "Provider=" + JET_PROVIDER + ";Data Source=" + GetDatabaseFile() + ";Persist Security Info=False;Jet OLEDB:Database Password=" +
                   this.AttributeValue("password").Trim('\0') + ";";
        }





        #endregion

        public void Dispose()
        {
           if (moDBConn != null)
            {
                if (moDBConn.State == ConnectionState.Open)
                {
                    moDBConn.Close();
                }
                moDBConn.Dispose();
                moDBConn = null;
            }
        }
    }
}
