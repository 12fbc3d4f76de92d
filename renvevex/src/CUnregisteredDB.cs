/*
 * Gives the document management system access to one unregistered document database through the
 * IPersistContext contract. Mount attaches a connector, picks an adaptor, sets the state to open,
 * reads the schema version and notes whether a file-based database is read-only. Unmount undoes
 * these steps. Queries and blob transfers go through Open and Close. Those two calls share a
 * nesting counter, mlTransaction, so an outer BeginTrans keeps one connection open across many
 * calls. Owner, group and identifier settings are read from the registry table the first time one
 * of those properties is asked for, and then kept.
 */
namespace renvevex
{
	using System;
	using System.IO;
	using System.Data;
	using System.Data.Common;
	using dmsHelper;
	using Renrato.Common;
	using static modGeneral;

	internal class CUnregisteredDB : IPersistContext
	{
		private ObjectStatus meDBStatus;
		private int mlOwnerID;
		private int mlOwningGroupID;

		private bool mbMetadataCached;

		private string msGUID = String.Empty;
		private string msMDbGUID = String.Empty;
		private string msDBVersion = String.Empty;
		private string msMasterDBVersion = String.Empty;

		private bool mbIsReadOnly;
		private DBStateEnum meState;

		/// <summary>
		/// Reads all registry keys in one query and stores them in the fields. It needs a numeric
		/// msDBVersion, because Convert.ToInt32 throws FormatException on an empty or non-numeric
		/// string. The version picks the table name. At or below 3700 it reads Registry and does
		/// not ask for the owning group key, so mlOwningGroupID keeps the value it already has. The
		/// constructor sets that value to 1. Keys with no matching row also leave their fields
		/// unchanged.
		/// </summary>
		private void CacheMetadata()
		{

			IQuery loQuery = new CPassThroughQuery();

			int fldDBVersion = Convert.ToInt32(msDBVersion);
			int v3700 = Convert.ToInt32("3700");
			if (fldDBVersion <= v3700)
			{
				((CPassThroughQuery)loQuery).SQL = "SELECT RegistryKey,RegistryValue FROM Registry WHERE RegistryKey = " + this.moDBAdaptor.DBStringW("AssociateGUID", false, 255);
				((CPassThroughQuery)loQuery).SQL = ((CPassThroughQuery)loQuery).SQL + " OR RegistryKey = " + this.moDBAdaptor.DBStringW("MasterDBGUID", false, 255);
				((CPassThroughQuery)loQuery).SQL = ((CPassThroughQuery)loQuery).SQL + " OR RegistryKey = " + this.moDBAdaptor.DBStringW("DQDOwnerID", false, 255);
			}
			else
			{
				((CPassThroughQuery)loQuery).SQL = "SELECT RegistryKey,RegistryValue FROM tblRegistry WHERE RegistryKey = " + this.moDBAdaptor.DBStringW("AssociateGUID", false, 255);
				((CPassThroughQuery)loQuery).SQL = ((CPassThroughQuery)loQuery).SQL + " OR RegistryKey = " + this.moDBAdaptor.DBStringW("MasterDBGUID", false, 255);
				((CPassThroughQuery)loQuery).SQL = ((CPassThroughQuery)loQuery).SQL + " OR RegistryKey = " + this.moDBAdaptor.DBStringW("DQDOwnerID", false, 255);
				((CPassThroughQuery)loQuery).SQL = ((CPassThroughQuery)loQuery).SQL + " OR RegistryKey = " + this.moDBAdaptor.DBStringW("DQDOwningGroupID", false, 255);

			}

			// The keys are matched ignoring case, so rows come back whatever the stored key casing
			// is. The flag is set even when the table is empty, so a failed lookup is not tried
			// again until Mount or Unmount clears it.
			DataTable loRes = ((IPersistContext)this).Execute(loQuery);
			if (loRes != null && loRes.Rows.Count > 0)
			{
				foreach (DataRow row in loRes.Rows)
				{
					if (String.Compare(System.Convert.ToString(row["RegistryKey"]), "ASSOCIATEGUID", true) == 0)
					{
						msGUID = row["RegistryValue"]?.ToString() ?? "";
					}
					else if (String.Compare(System.Convert.ToString(row["RegistryKey"]), "MasterDBGUID", true) == 0)
					{
						msMDbGUID = row["RegistryValue"]?.ToString() ?? "";
					}
					else if (String.Compare(System.Convert.ToString(row["RegistryKey"]), "DQDOwnerID", true) == 0)
					{
						mlOwnerID = System.Convert.ToInt32(row["RegistryValue"]);
					}
					else if (String.Compare(System.Convert.ToString(row["RegistryKey"]), "DQDOwningGroupID", true) == 0)
					{
						mlOwningGroupID = System.Convert.ToInt32(row["RegistryValue"]);
					}
				}
			}

			mbMetadataCached = true;
		}

		public int OwningGroupID
		{
			get
			{
				// These four properties share one lazy load: the first read of any of them fills
				// all four, and later reads return the cached values.
				if (!mbMetadataCached)
				{
					CacheMetadata();
				}
				return mlOwningGroupID;
			}
		}

		public int OwnerID
		{
			get
			{
				if (!mbMetadataCached)
				{
					CacheMetadata();
				}
				return mlOwnerID;
			}
		}

		public string DBGUID
		{
			get
			{
				if (!mbMetadataCached)
				{
					CacheMetadata();
				}
				return msGUID;
			}
		}

		public string MasterDBGuid
		{
			get
			{
				if (!mbMetadataCached)
				{
					CacheMetadata();
				}
				return msMDbGUID;
			}
		}
		/// <summary>
		/// Both version values are set only by GetDBVersion during Mount. Nothing loads them
		/// lazily.
		/// </summary>
		public string MasterDBVersion
		{
			get
			{
				return msMasterDBVersion;
			}
		}

		public string DBVersion
		{
			get
			{
				return msDBVersion;
			}
		}

		public string Description
		{
			get
			{
				return moConnector.DBDescription;
			}
		}

		public CDBConnector DBConnector
		{
			get
			{
				return (CDBConnector)moConnector;
			}
		}

		public DBStateEnum State
		{
			get
			{
				return meState;
			}
		}

		public ObjectStatus Status
		{
			get
			{
				return meDBStatus;
			}
		}
		/// <summary>
		/// Decides which schema is present by checking for tables. The tblRegistry set found means
		/// the newer schema, and Registry plus FieldList means the older one. If neither set is
		/// found, it raises 12315 and returns an empty string. ExecuteScalar returns its default
		/// when the key is missing or empty. For example, if tblRegistry has no Version row, the
		/// result is "3820".
		/// </summary>
		private string GetDBVersion()
		{

			CPassThroughQuery loQuery = null;
			string lsResult = string.Empty;

			string[] TableList = new string[] { "tblRegistry", "tblSecurityLabel", "tblStamp" };

			//Determine database version : 3.7 or 3.8 schema
			if (!IsValidDBSchema(this, (IPersistContext)this, TableList, ErrorModeEnum.LogAndContinue))
			{
				string[] TableList35 = new string[] { "Registry", "FieldList" };
				if (!IsValidDBSchema(this, (IPersistContext)this, TableList35, ErrorModeEnum.LogAndContinue))
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_DB, "CUnregisteredDB:GetDBVersion ", moConnector.DisplayName);
					return lsResult;
				}
				//3.7 compatible schema
				loQuery = new CPassThroughQuery();
				loQuery.SQL = "SELECT RegistryValue FROM Registry WHERE RegistryKey = " + this.moDBAdaptor.DBStringW("Version", false, 255);
				lsResult = ((IPersistContext)this).ExecuteScalar(loQuery, "3700").Trim();
				// In this branch the same Version query runs again, and "3900" is used only when
				// that value is empty.
				msMasterDBVersion = ((IPersistContext)this).ExecuteScalar(loQuery, "3900").Trim();

			}
			else
			{
				//3.8 onwards
				loQuery = new CPassThroughQuery();
				loQuery.SQL = "SELECT RegistryValue FROM tblRegistry WHERE RegistryKey = " + this.moDBAdaptor.DBStringW("Version", false, 255);
				lsResult = ((IPersistContext)this).ExecuteScalar(loQuery,"3820").Trim();

				loQuery.SQL = "SELECT RegistryValue FROM tblRegistry WHERE RegistryKey = " + this.moDBAdaptor.DBStringW("MasterDBVersion", false, 255);
				msMasterDBVersion = ((IPersistContext)this).ExecuteScalar(loQuery, "4017").Trim();
			}

			return lsResult;
		}

		/// <summary>
		/// Accepts exactly one version. Any msDBVersion other than 3820 raises an error and returns
		/// false. For example, "3810" raises 61452 and "3830" raises 61453. An empty version raises
		/// 61454 before any numeric conversion is tried.
		/// </summary>
		public bool CheckDBVersion()
		{

			bool lbResult = false;

			if (string.IsNullOrEmpty(msDBVersion))
			{
				modErrorHandling.RaiseError(modErrorNumbers.SYS_DB_INVALID_VERSION, "CUnregisteredDB:CheckDBVersion", moConnector.DisplayName);
				return lbResult;
			}

			//Check for recommended version
			//Cannot work with this version of database	
			if (System.Convert.ToInt32(msDBVersion) < System.Convert.ToInt32("3820"))
			{
				modErrorHandling.RaiseError(modErrorNumbers.SYS_DB_IS_OF_OLDER_VERSION, "CUnregisteredDB:CheckDBVersion", moConnector.DisplayName);
				return lbResult;
			}

			if (System.Convert.ToInt32(msDBVersion) > System.Convert.ToInt32("3820"))
			{
				modErrorHandling.RaiseError(modErrorNumbers.SYS_DB_IS_OF_NEWER_VERSION, "CUnregisteredDB:CheckDBVersion", moConnector.DisplayName);
				return lbResult;
			}
			return true;
		}

		/// <summary>
		/// Resync and Compact make the same compaction call. The flag is true here and false there,
		/// and only Compact returns the resulting DateTime.
		/// </summary>
		public void Resync(CMasterDB poMasterDB)
		{

			CDataDBCompact loCompact = new CDataDBCompact();
			loCompact.CompactUnregisteredDB(poMasterDB, this, true);
		}

		public DateTime Compact(CMasterDB poMasterDB)
		{

			CDataDBCompact loCompact = new CDataDBCompact();
			return loCompact.CompactUnregisteredDB(poMasterDB, this, false);
		}

		/// <summary>
		/// The order matters. The adaptor must exist before the pooling check and before the
		/// version queries build their SQL. meState must be open before the first Open, or Open
		/// raises 12290. The cached metadata is marked stale so the properties reload it for this
		/// database.
		/// </summary>
		public void Mount(IDBConnector poConnector)
		{

			moConnector = poConnector;

			CAdaptorFactory AdaptorFactory = new CAdaptorFactory();
			moDBAdaptor = AdaptorFactory.GetDBAdaptor((CDBConnector)moConnector);

			mbDBCanPoolConnection = moDBAdaptor.IsSupported(DBFeatureEnum.dbCanPoolConnection);

			mbMetadataCached = false;
			meState = DBStateEnum.dbStateOpen;

			// Set up Transaction
			if (!mbDBCanPoolConnection)
			{
				((IPersistContext)this).BeginTrans();
			}

			try
			{
				msDBVersion = GetDBVersion();
			}
			catch (Exception)
			{
				((IPersistContext)this).EndTrans(TransactionEnum.dbEnd);
				((IPersistContext)this).Close();
				meState = DBStateEnum.dbStateClosed;
				throw;
			}

			///CHECK IF FILE IS READ ONLY
			if (moDBAdaptor.DBAttributes(DBAttributeEnum.dbAtrFileDB))
			{

				CDBConnector loConnDsn = (CDBConnector)moConnector;

				basFileManagement.CheckIfFileExists(loConnDsn.DBLocation + "\\" + loConnDsn.DBName, FileAttribute.Normal, ErrorModeEnum.ThrowException);

				FileInfo loFile = new FileInfo(loConnDsn.DBLocation + "\\" + loConnDsn.DBName);
				mbIsReadOnly = loFile.IsReadOnly;

			}

		}

		/// <summary>
		/// EndTrans decrements the counter only once. Setting mlTransaction to 0 afterwards makes
		/// Close really close the connection, even when BeginTrans was called more than once.
		/// msDBVersion returns to "0", and mbIsReadOnly is not reset.
		/// </summary>
		public void Unmount()
		{
			((IPersistContext)this).EndTrans(TransactionEnum.dbEnd);

			mlTransaction = 0;
			((IPersistContext)this).Close();

			//Reset Attributes
			msGUID = String.Empty;
			msDBVersion = "0";
			mbMetadataCached = false;
			moDBConn = null;
			moConnector = null;
			meState = DBStateEnum.dbStateClosed;

		}

		/// <summary>
		/// Sets the values a new instance starts with. The owner and group default to 1, and the
		/// version "0" is still numeric for CacheMetadata.
		/// </summary>
		private void SetDefaultPropertyValues()
		{
			//Reset object variables
			meState = DBStateEnum.dbStateClosed;
			msDBVersion = "0";

			mlOwnerID = 1;
			mlOwningGroupID = 1;
		}
		/// <summary>
		/// Runs the adaptor's stored procedure 16 once for each table name. The first exception it
		/// meets makes the result false and stops the loop, and the exception itself is discarded.
		/// An empty list returns true.
		/// </summary>
		private bool IsValidDBSchema(CUnregisteredDB poSender, IPersistContext poPersistCtx, string[] pTableList, ErrorModeEnum pRaiseErr)
		{
			bool lResult = true;
			CTableInfoArg loArg = new CTableInfoArg();

			foreach (string TableName in pTableList)
			{
				try
				{
					loArg.TableName = TableName;
					poPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, 16, (object)poSender, loArg);
				}
				catch
				{
					lResult = false;
					break;
				}
			}
			return lResult;
		}
		private bool IsValidDBSchema(CUnregisteredDB poSender, IPersistContext poPersistCtx, string[] pTableList)
		{
			return IsValidDBSchema(poSender, poPersistCtx, pTableList, ErrorModeEnum.ThrowException);
		}
		#region Implements IPersistContext

		/// <summary>
		/// These fields are shared by every IPersistContext member below. mlTransaction counts
		/// nested BeginTrans calls. mbDBCanPoolConnection decides whether Close drops the
		/// connection object.
		/// </summary>
		private DbConnection moDBConn;
		private IDBConnector moConnector;
		private IDBAdaptor moDBAdaptor;
		private int mlTransaction;
		private bool mbDBCanPoolConnection;

		//Constructor
		public CUnregisteredDB()
		{
			this.SetDefaultPropertyValues();
			moDBConn = null;
		}


		/// <summary>
		/// Does nothing while a transaction is counted, because the connection is already held
		/// open. The first time, it creates the connection from the provider factory named for the
		/// connector's DBType. After that it reopens the same object while it is still kept.
		/// </summary>
		void IPersistContext.Open()
		{

			if (mlTransaction > 0) { return; }

			if (meState == DBStateEnum.dbStateClosed)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_DB_NOT_MOUNTED, "CUnregisteredDB:Open");
				return;
			}

			if (moDBConn == null)
			{
                moDBConn = AdoFactoryManager.GetFactory(GetFactoryName(moConnector.DBType)).CreateConnection();
				moDBConn.ConnectionString = moConnector.ConnectionString;
			}

			if (moDBConn.State == ConnectionState.Closed)
			{
				moDBConn.Open();
			}
		}

		/// <summary>
		/// Closes only when no transaction is counted. With pooling, the object is also released,
		/// so the next Open builds a new connection from the connection string.
		/// </summary>
		void IPersistContext.Close()
		{
			if (moDBConn != null && moDBConn.State == ConnectionState.Open && mlTransaction == 0)
			{
				moDBConn.Close();
			}

			if (mbDBCanPoolConnection && mlTransaction == 0)
			{
				moDBConn = null;
			}
		}

		/// <summary>
		/// Every call wraps its own Open and Close, so outside a transaction each query gets a
		/// connection of its own. A query with no rows returns an empty DataTable, not null.
		/// </summary>
		DataTable IPersistContext.Execute(IQuery poQuery)
		{

			string lsSQLString = this.GetQueryString(poQuery).Trim();
			((IPersistContext)this).Open();

			DataTable loDataTable = new DataTable();

			DbCommand loCommand = moDBConn.CreateCommand();
			loCommand.CommandType = System.Data.CommandType.Text;

            DbDataAdapter loDataAdapter = AdoFactoryManager.GetFactory(GetFactoryName(moConnector.DBType)).CreateDataAdapter();
			loDataAdapter.SelectCommand = loCommand;
			loCommand.CommandText = lsSQLString;
			modGeneral.BindParameters(loCommand, poQuery, moConnector.DBType);
			loDataAdapter.Fill(loDataTable);

			((IPersistContext)this).Close();
			return loDataTable;
		}

		/// <summary>
		/// On a read-only file it returns 0 without running the SQL, so callers cannot tell this
		/// from a statement that matched no rows.
		/// </summary>
		int IPersistContext.ExecuteNonQuery(IQuery poQuery)
		{
			if (mbIsReadOnly)
			{
				return 0;
			}

			string lsSQLString = this.GetQueryString(poQuery);
			((IPersistContext)this).Open();
			DbCommand loCommand = moDBConn.CreateCommand();
			loCommand.CommandText = lsSQLString;
			modGeneral.BindParameters(loCommand, poQuery, moConnector.DBType);
			int llRecords = loCommand.ExecuteNonQuery();
			((IPersistContext)this).Close();

			return llRecords;
		}

		/// <summary>
		/// Uses only the first column of the first row. A missing row, or a null or empty value,
		/// returns psDefaultValue. Convert.ToString turns DBNull into an empty string, so a null
		/// value also gets the default.
		/// </summary>
		string IPersistContext.ExecuteScalar(IQuery poQuery, string psDefaultValue)
		{

			string lsResult = string.Empty;
			string lsSQLString = this.GetQueryString(poQuery);
			((IPersistContext)this).Open();

			DataTable loTable = new DataTable();

			DbCommand loCommand = moDBConn.CreateCommand();
			loCommand.CommandType = System.Data.CommandType.Text;
			loCommand.CommandText = lsSQLString;
			modGeneral.BindParameters(loCommand, poQuery, moConnector.DBType);

            DbDataAdapter loAdapter = AdoFactoryManager.GetFactory(GetFactoryName(moConnector.DBType)).CreateDataAdapter();
			loAdapter.SelectCommand = loCommand;
			loAdapter.Fill(loTable);
			((IPersistContext)this).Close();

			if (loTable.Rows.Count > 0)
			{
				lsResult = System.Convert.ToString(loTable.Rows[0][0]);
				if (string.IsNullOrEmpty(lsResult))
				{
					lsResult = psDefaultValue;
				}
			}
			else
			{
				lsResult = psDefaultValue;
			}

			return lsResult;
		}

		/// <summary>
		/// The identity members below return fixed values: user and group ID 1 and empty names.
		/// </summary>
		int IPersistContext.UserID
		{
			get
			{
				return 1;
			}
		}

		string IPersistContext.UserName
		{
			get
			{
				return string.Empty;
			}
		}

		int IPersistContext.PrincipalType
		{
			get
			{
				return (int)SecGrpTypeEnum.secGrpTypeUser;
			}
		}

		int IPersistContext.PrimaryGroupID
		{
			get
			{
				return 1;
			}
		}

		string IPersistContext.PrimaryGroupName
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Only the outermost call opens. Nested calls just raise the counter, which Open and Close
		/// then use to hold the connection.
		/// </summary>
		void IPersistContext.BeginTrans()
		{
			if (mlTransaction == 0)
			{
				((IPersistContext)this).Open();
			}
			mlTransaction = mlTransaction + 1;
		}



		/// <summary>
		/// Decrements without closing until the counter reaches 1, so only the outermost EndTrans
		/// closes. When the counter is already 0, nothing happens, and peTransState is not looked
		/// at.
		/// </summary>
		void IPersistContext.EndTrans(TransactionEnum peTransState)
		{

			if (mlTransaction > 1)
			{
				mlTransaction = mlTransaction - 1;
				return;
			}

			if (mlTransaction == 1)
			{
				mlTransaction = mlTransaction - 1;
				((IPersistContext)this).Close();
			}
		}

		IDBAdaptor IPersistContext.Adaptor()
		{
			return moDBAdaptor;
		}

		int IPersistContext.UserAuditID
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// Reads column 0 of each row in 100-unit chunks. It keeps reading while a full chunk comes
		/// back and then writes the last partial chunk. For example, 250 bytes are read as 100, 100
		/// and 50. At exactly 200 bytes, the third read returns 0 and writes nothing. Each row is
		/// loaded into the same oImage, and the image is left for the caller to use.
		/// </summary>
		void IPersistContext.RetriveBlob(IQuery poQuery, object poBlob, BlobTypeEnum peBlobType)
		{

			const int CHUNK_SIZE = 100;
			long lLength;
			int lPosition = 0;
			CImage oImage = (CImage)poBlob;

			((IPersistContext)this).Open();

			byte[] byteContent = new byte[0];

			DbCommand loCommand = moDBConn.CreateCommand();
			loCommand.Connection = moDBConn;
			loCommand.CommandType = System.Data.CommandType.Text;
			loCommand.CommandText = this.GetQueryString(poQuery);
			DbDataReader loReader = loCommand.ExecuteReader();
			try
			{
			while (loReader.Read())
			{ // more , if we have multiple image field record we should loop
				lPosition = 0;
				lLength = 0;

				if (peBlobType == BlobTypeEnum.blobPicture) //for image field
				{
					using (MemoryStream memoryStream = new MemoryStream())
					{
						using (BinaryWriter oOutStream = new BinaryWriter(memoryStream))
						{
							byteContent = new byte[CHUNK_SIZE];
							lLength = loReader.GetBytes(0, lPosition, byteContent, 0, CHUNK_SIZE);
							while (lLength == CHUNK_SIZE)
							{
								oOutStream.Write(byteContent);
								oOutStream.Flush();
								lPosition = lPosition + CHUNK_SIZE;
								lLength = loReader.GetBytes(0, lPosition, byteContent, 0, CHUNK_SIZE);
							}
							// The cast to int is safe here because lLength is at most CHUNK_SIZE.
							oOutStream.Write(byteContent, 0, (int)lLength);
							oOutStream.Flush();
							oOutStream.Close();
						}
						oImage.FromArray(memoryStream.ToArray(), "", ""); //Convert memory stream to CImage
						memoryStream.Close();
					}
				}
				else//for memo field
				{
					using (MemoryStream memoryStream = new MemoryStream())
					{
						using (StreamWriter oOutStream = new StreamWriter(memoryStream))
						{
							char[] charContent = new char[CHUNK_SIZE];
							// A null memo gives length 0. The loop is skipped and the image is
							// loaded from empty text.
							lLength = loReader.IsDBNull(0) ? 0 : loReader.GetChars(0, lPosition, charContent, 0, CHUNK_SIZE);
							while (lLength == CHUNK_SIZE)
							{
								oOutStream.Write(charContent);
								oOutStream.Flush();
								lPosition = lPosition + CHUNK_SIZE;
								lLength = loReader.GetChars(0, lPosition, charContent, 0, CHUNK_SIZE);
							}

							oOutStream.Write(charContent, 0, (int)lLength);
							oOutStream.Flush();

							using (StreamReader oStreamReader = new StreamReader(memoryStream))
							{
								// The writer leaves the stream positioned at its end, so the
								// position is reset to 0 before ReadToEnd.
								memoryStream.Position = 0;
								if (peBlobType == BlobTypeEnum.blobBase64) //imRead base64
								{
									oImage.FromBase64(oStreamReader.ReadToEnd(), "", "");
								}
								else
								{
									oImage.FromText(oStreamReader.ReadToEnd(), "", "");
								}

								oStreamReader.Close();
							}

							oOutStream.Close();
						}

						memoryStream.Close();
					}
				}

			}
			}
			finally
			{
				loReader.Close();
				((IPersistContext)this).Close();
			}

		}

		/// <summary>
		/// Binds one unnamed parameter, so the query text must hold the single placeholder the
		/// provider binds it to. An image of size 0 sets the value to a database null. A memo whose image did
		/// not come from text is stored as binary instead of a string. The image is disposed after
		/// the write.
		/// </summary>
		void IPersistContext.SaveBlob(IQuery poQuery, object poBlob, BlobTypeEnum peBlobType)
		{

			if (mbIsReadOnly)
			{
				return;
			}
			CImage oImage = (CImage)poBlob;

			((IPersistContext)this).Open();

			DbCommand oCmd = moDBConn.CreateCommand();
			oCmd.Connection = moDBConn;
			oCmd.CommandType = System.Data.CommandType.Text;
			oCmd.CommandText = this.GetQueryString(poQuery);

			DbParameter oParam = oCmd.CreateParameter();
			oParam.DbType = peBlobType == BlobTypeEnum.blobPicture ? DbType.Binary : DbType.String;

			if (oImage.ImageSize == 0)
			{
				oParam.Value = DBNull.Value;
			}
			else if (peBlobType == BlobTypeEnum.blobMemo)
			{
				if (oImage.FileSource == FileSourceEnum.fsText)
				{
					oParam.Value = oImage.ToText();
				}
				else
				{
					oParam.DbType = DbType.Binary;
					oParam.Value = oImage.ToArray();
				}

			}
			else if (peBlobType == BlobTypeEnum.blobBase64)
			{
				oParam.Value = oImage.ToBase64();
			}
			else
			{//imImageBinary
				oParam.Value = oImage.ToArray();
			}

			oCmd.Parameters.Add(oParam);

			oCmd.ExecuteNonQuery();

			oImage.Dispose();
			((IPersistContext)this).Close();

		}

		/// <summary>
		/// Pass-through SQL and status query SQL are used as written. A CQuery is turned into SQL
		/// by the adaptor. Any other IQuery type fails the CStatusQuery cast with
		/// InvalidCastException.
		/// </summary>
		private string GetQueryString(IQuery poQuery)
		{
			string returnText = string.Empty;

			if (poQuery is CPassThroughQuery)
			{
				returnText = ((CPassThroughQuery)poQuery).SQL.Trim();
			}
			else if (poQuery is CQuery)
			{
				returnText = moDBAdaptor.PrepareSQL(this, poQuery).Trim();
			}
			else
			{
				returnText = ((CStatusQuery)poQuery).SQL.Trim();
			}
			return returnText;
		}
		#endregion
	}



}
