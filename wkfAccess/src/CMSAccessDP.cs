using WkfHelper;

namespace wkfAccess {
	/// <summary>
	/// The core DataProvider class for the MS Access provider. Implements all functionality delegated to the IDPorvider
	/// INterface, which is returned to the core engine for it to use the any arbitraty backend DataProvider
	/// functionality.
	/// </summary>
	public class CMSAccessDP : IWkfDataHandler, wkflib.IDataProvider {
		private const string PROVIDER_TYPE = "MSACCESS";
		private IConnection moConn;

		public string Type {
			get => PROVIDER_TYPE;
		}

		/// <summary> Returns the IDataSource instance as per calling agent defined datasource type</summary>
		/// <param name="peDataSource">The data soruce as called for by the caller</param>
		/// <returns>The specific data class handling that data sources demands</returns>
		public object GetDataSource(DataSourceEnum peDataSource) {
			IDataSource RetVal = null;

			if (peDataSource == DataSourceEnum.DS_WORKITEMS) {
				RetVal = new CWorkitemsDP();
			} else if (peDataSource == DataSourceEnum.DS_WORKFLOWDEF) {
				RetVal = new CWkfDefinitionsDP();
			} else if (peDataSource == DataSourceEnum.DS_PROCESSPARAMS) {
				RetVal = new CProcessParamsDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_WKFENGINE) {
				RetVal = new CWkfEngineDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_ACTIVITYINSTANCE) {
				RetVal = new CActivityInstanceDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_ACTIVITIES) {
				RetVal = new CActivitiesDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_ATTACHMENTS) {
				RetVal = new CAttachmentDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_MESSAGES) {
				RetVal = new CMessageDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_ACTIVITYINSTANCEDATA) {
				RetVal = new CActivityInstanceDataDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_ACTIVITYPARAMBAG) {
				RetVal = new CActivityParamBagDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_PROCESSINSTANCERELEVANTDATA) {
				RetVal = new CPIReleventDataDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_PROCESSINSTANCEDATA) {
				RetVal = new CProcInstDataDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_PATHINSTANCE) {
				RetVal = new CPathInstanceDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_PROCESSINSTANCE) {
				RetVal = new CProcInstanceDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_ACTIVITYPROPERTYDATA) {
				RetVal = new CAIPropertyDataDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_ACTIVITYPROPERTYBAG) {
				RetVal = new CActivityPropertyBagDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_SPLITINSTANCE) {
				RetVal = new CSplitInstanceDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_SWITCHES) {
				RetVal = new CSwitchesDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_THREADINSTANCE) {
				RetVal = new CThreadInstanceDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_TRANSITIONS) {
				RetVal = new CTransitionsDP();
			} else if (peDataSource == DataSourceEnum.DS_TABLE_CACHEITEMS) {
				RetVal = new CCacheItemsDP();
			}
			RetVal.Init(moConn);
			return RetVal;
		}

		/// <summary>
		/// Initialise the connection context string (location, name and password of the MS Access DB )
		/// </summary>
		/// <param name="poDPConnector">The DP Context object containing database location and file name</param>
		public void Init(wkflib.IDPConnector poDPConnector) {
			var sDBLocation = poDPConnector.DBLocation + "\\" + poDPConnector.DBName;
			var sPassword = poDPConnector.Password;
			var oConnection = new CConnection();
			oConnection.Init(sDBLocation, sPassword);
			moConn = oConnection;
		}

		/// <summary>Start database session i.e. tell database to start logging your sessions</summary>
		/// <remarks>Mapped on to the database connection object.</remarks>
		public void StartSession() {
			moConn.StartSession();
		}

		/// <summary>End database session i.e. tell database to stop logging your sessions</summary>
		/// <remarks>Mapped onto the database connection object </remarks>
		public void EndSession(bool pbCommit) {
			moConn.EndSession(pbCommit);
		}
	}
}
